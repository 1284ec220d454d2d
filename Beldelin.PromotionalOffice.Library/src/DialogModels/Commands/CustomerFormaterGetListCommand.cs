/*
 * Reads the id, name, name affix and debitor number of every row in the Customer table into a
 * dictionary keyed by customer id. GetList sends a new command through the CSLA data portal, which
 * runs DataPortal_Execute to fill Result, then returns that dictionary to CustomerFormaterList.
 */
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.DataLayer;
using Csla;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.DialogModels.Commands
{
    [Serializable]
    class CustomerFormaterGetListCommand : POCommandBase<CustomerFormaterGetListCommand>
    {
        /// <summary>
        /// Only DataPortal_Execute fills this. GetList reads it from the command instance that
        /// DataPortal.Execute returns, not from the one it passed in.
        /// </summary>
        private Dictionary<Int64, CustomerFormaterItem> Result
        {
            get;
            set;
        }

        public static Dictionary<Int64, CustomerFormaterItem> GetList()
        {
            try
            {
                var command = DataPortal.Execute(new CustomerFormaterGetListCommand());
                return command.Result;
            }
            catch (DataPortalException e)
            {
                // Unwraps the portal's wrapper so callers catch the underlying business exception.
                throw e.BusinessException;
            }
        }

        protected override void DataPortal_Execute()
        {
            Result = new Dictionary<Int64, CustomerFormaterItem>();

            using (var ctm = Database.GetConnectionManager())
            using (var cmd = ctm.Connection.CreateCommand())
            {
                #region SQL
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText = @"SELECT [CustomerId], [Name], [NameAffex], [DebitorNumber] FROM [Customer]";
                #endregion

                var reader = cmd.ExecuteSafeReader();
                while (reader.Read())
                {
                    var item = CustomerFormaterItem.CreateItem(reader);
                    // Dictionary.Add throws on a repeated CustomerId, so each row's id must be
                    // unique.
                    Result.Add(item.CustomerId, item);
                }
            }
        }
    }
}
