/*
 * Editable list of the customer defined field settings for indent position states, loaded in full
 * from one table and saved back through the data portal. GetList starts the fetch.
 * DataPortal_Fetch turns each row into an item through the item's GetItem. DataPortal_Update saves
 * the children inside a transaction scope, and GetByName looks up one setting by its name.
 */
using System;
using System.Data;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.SettingsManagement
{
    [Serializable]
    public class IndentPositionStateCustomerDefinedFieldSettingCollection : DisposableBusinessListBase<IndentPositionStateCustomerDefinedFieldSettingCollection, IndentPositionStateCustomerDefinedFieldSettingItem>
    {
        /// <summary>
        /// Reads every row with no filter. The column order here must match the indexes the item's
        /// Child_Fetch reads: Name 0, Title 1, Description 2, SettingsType 3, AdditionalSettings 4.
        /// </summary>
        protected void DataPortal_Fetch()
        {
            using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> ctx = (Database.GetConnectionManager()))
            {
                using (var cmd = ctx.Connection.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = @"
SELECT 
    [IndentPositionStateCustomerDefinedFieldSettings].[Name] ,
    [IndentPositionStateCustomerDefinedFieldSettings].[Title] ,
    [IndentPositionStateCustomerDefinedFieldSettings].[Description] ,
    [IndentPositionStateCustomerDefinedFieldSettings].[SettingsType] ,
    [IndentPositionStateCustomerDefinedFieldSettings].[AdditionalSettings]
FROM 
    [IndentPositionStateCustomerDefinedFieldSettings]";
                    SafeDataReader dr = cmd.ExecuteSafeReader();
                    while (dr.Read())
                    {
                        Add(IndentPositionStateCustomerDefinedFieldSettingItem.GetItem(dr));
                    }
                }
            }

        }

        /// <summary>
        /// All child updates run in one TransactionScope, so they commit or roll back together.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            RaiseListChangedEvents = false;
            // The connection manager is not used directly here; it is held open while the children
            // save.
            using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> ctx = (Beldelin.PromotionalOffice.DataLayer.Database.GetConnectionManager()))
            {
                // The base list's Child_Update calls the save method of each child, which for
                // changed items is the item's Child_Update.
                Child_Update();
            }
            RaiseListChangedEvents = true;
        }


        public static IndentPositionStateCustomerDefinedFieldSettingCollection GetList() 
        {
            IndentPositionStateCustomerDefinedFieldSettingCollection ret = null;
            try
            {
                ret = DataPortal.Fetch<IndentPositionStateCustomerDefinedFieldSettingCollection>();
            }
            catch (DataPortalException ex)
            {
                // Rethrows the inner business exception instead of the portal wrapper.
                throw ex.BusinessException;
            }

            return ret;
        }

        /// <summary>
        /// Exact, case-sensitive match on Name. A missing name throws IndexOutOfRangeException
        /// rather than returning null.
        /// </summary>
        public IndentPositionStateCustomerDefinedFieldSettingItem GetByName(string name )
        {
            foreach (IndentPositionStateCustomerDefinedFieldSettingItem item in this)
            {
                if (item.Name == name)
                    return item;
            }
            throw new IndexOutOfRangeException("Setting Not found");
        }
    }
}
