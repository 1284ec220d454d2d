/*
 * Builds a read-only list of id and description pairs for every automatic delivery condition,
 * sorted by description. Each row becomes a lookup item through FetchChild.
 */
using System;
using System.Data.SqlClient;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Views;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class AutomaticDeliveryConditionLookupList : DisposableReadOnlyListBase<AutomaticDeliveryConditionLookupList, AutomaticDeliveryConditionLookupItem>
    {
        #region  Data Access

        private void DataPortal_Fetch()
        {
            using (var manager = Database.GetConnectionManager())
            {
                using (var command = manager.Connection.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = @"
SELECT 
    [AutomaticDeliveryCondition].[AutomaticDeliveryConditionId],
    [AutomaticDeliveryCondition].[Description]
FROM 
    [AutomaticDeliveryCondition]
ORDER BY 
    [Description]";
                    using (var reader = command.ExecuteSafeReader())
                    {
                        {
                            // A read-only list rejects Add, so the flag is lowered while rows are
                            // loaded and restored afterwards to keep callers from changing the
                            // list.
                            IsReadOnly = false;
                            while (reader.Read())
                            {
                                this.Add(AutomaticDeliveryConditionLookupItem.FetchItem(reader));
                            }
                            IsReadOnly = true;
                        }
                    }
                }
            }
        }
        #endregion

        #region Factory methods
        /// <summary>
        /// Fetches through the DataPortal. A DataPortalException is unwrapped so the caller
        /// receives the business exception it carries instead of the portal wrapper.
        /// </summary>
        public static AutomaticDeliveryConditionLookupList GetList()
        {
            try
            {
                return DataPortal.Fetch<AutomaticDeliveryConditionLookupList>();

            }
            catch (DataPortalException e)
            {
                throw e.BusinessException;
            }
        }
        #endregion
    }
}
