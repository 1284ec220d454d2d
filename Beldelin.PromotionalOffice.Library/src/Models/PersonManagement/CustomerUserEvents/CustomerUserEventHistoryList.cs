/*
 * Root list of history entries for one customer's user events, filled through the data portal.
 * GetListByCustomerId runs DataPortal_Fetch, which records the customer id, binds it to a prepared
 * SQL command and passes the reader to Fetch. GetListByCustomerId then attaches a removal handler
 * to the returned list.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement.CustomerUserEvents
{
    [Serializable]
    public class CustomerUserEventHistoryList
        :
            PORootListBase<CustomerUserEventHistoryList,
                CustomerUserEventHistory>
    {
        /// <summary>
        /// Set only by DataPortal_Fetch, from the criteria.
        /// </summary>
        private long customerId;

        public long CustomerId
        {
            get { return this.customerId; }
        }

        protected void DataPortal_Fetch(Models.Criterias.GetByIdCriteria criteria)
        {
            this.customerId = criteria.PrimaryId;

            using (var cnn = Database.GetConnectionManager())
            {
                using (var command = cnn.CreateCommand())
                {
                    SQLLinkCustomerCustomerUserEventList.GetHistoryByCustomerId.PrepareSqlCommand(command);
                    command.Parameters.AddWithValue(
                        Library.Helpers.SQLParams.CreateParamString(Library.TableEnums.CustomerUserEventHistoryViewColumns.CustomerId), criteria.PrimaryId);

                    using (var dr = new SafeDataReader(command.ExecuteReader()))
                    {
                        this.Fetch(dr);
                    }
                }
            }
        }

        protected override void Fetch(SafeDataReader dr)
        {
            // Adds one entry per row, so an empty result leaves the list empty.
            while (dr.Read())
            {
                this.Add(CustomerUserEventHistory.GetObject(dr));
            }
        }


        public static CustomerUserEventHistoryList GetListByCustomerId(long customerId)
        {
            CustomerUserEventHistoryList result = DataPortal.Fetch<CustomerUserEventHistoryList>(new Beldelin.PromotionalOffice.Library.Models.Criterias.GetByIdCriteria(customerId));
            // Only lists obtained through this method get the removal handler.
            result.RemovingItem += result_RemovingItem;

            return result;
        }


        static void result_RemovingItem(object sender, Csla.Core.RemovingItemEventArgs e)
        {
            // Items of any other type are removed unchanged. A LinkCustomerCustomerUserEvent is
            // flagged with MoveToHistory as it is removed.
            LinkCustomerCustomerUserEvent item = e.RemovingItem as LinkCustomerCustomerUserEvent;
            if (item == null)
            {
                return;
            }
            item.MoveToHistory = true;
        }
    }
}
