/*
 * Holds the rows of a customer search and can refresh a chosen subset of them in place. Search and
 * CreateFromSearch build lists from a search command. RefreshItems reruns the search restricted to
 * the selected customer ids, then removes, appends and updates items so the list matches the fresh
 * result for those ids.
 */
using System;using System.Collections.Generic;using Csla.Data;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Customer
{
    [Serializable]public class CustomerSearchResultList : List<CustomerSearchResultItem>
    {

        private CustomerSearchResultList()
        {}

        /// <summary>
        /// Set only from the counter passed to CreateFromSearch, independently of how many rows the
        /// reader yields, so it can differ from Count.
        /// </summary>
        public int OrignalRowCount { get; private set; }
        
        public static CustomerSearchResultList Search(CustomerSearchArgument argument)
        {
            return CustomerSearchCommand.Execute(argument);
        }

        public static CustomerSearchResultList CreateNew()
        {
            return new CustomerSearchResultList();
        }

        /// <summary>
        /// The reader is wrapped in a SafeDataReader and disposed when the loop ends, and each row
        /// becomes one item in reader order.
        /// </summary>
        internal static CustomerSearchResultList CreateFromSearch(SqlCommand cm, int counter)
        {
            var returnValue = new CustomerSearchResultList();
            returnValue.OrignalRowCount = counter;
            using (var dr = new SafeDataReader(cm.ExecuteReader()))
            {
                while (dr.Read())
                {
                    returnValue.Add(CustomerSearchResultItem.GetObject(dr));
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Example: the selected ids are 5 and 7 and the fresh search returns only 7, so item 5 is
        /// removed and item 7 is updated in place. The id list is cleared at the end so the same
        /// argument can be reused for unrestricted searches, but an exception before that point
        /// leaves the list set.
        /// </summary>
        public void RefreshItems(List<CustomerSearchResultItem> selectedRows, CustomerSearchArgument searchArgument)
        {
            //serch freshed data with selected id

            searchArgument.SetCustomerIdList(selectedRows);
            CustomerSearchResultList freshSearchResult = CustomerSearchResultList.Search(searchArgument);

            foreach(CustomerSearchResultItem customerSearchResultItem in selectedRows)
            {
                if (!freshSearchResult.ContainsId(customerSearchResultItem.CustomerId))
                {
                    Remove(customerSearchResultItem);
                }
            }

            foreach (CustomerSearchResultItem customerSearchResultItem in freshSearchResult)
            {
                if (!ContainsId(customerSearchResultItem.CustomerId))
                {
                    Add(customerSearchResultItem);
                }
            }

            UpdateItems(freshSearchResult);

            searchArgument.ClearCustomerIdList();

        }

 

        private bool ContainsId(long customerId)
        {
            foreach (CustomerSearchResultItem customerSearchResultItem in this)
            {
                if (customerSearchResultItem.CustomerId == customerId)
                {
                    return true;
                }
            }
            return false;
        }

        private void UpdateItems(CustomerSearchResultList itemsWithNewData)
        {
            foreach (CustomerSearchResultItem customerSearchResultItemSource in itemsWithNewData)
            {
                // Because of the break, only the first item with a matching id is refreshed.
                foreach(CustomerSearchResultItem customerSearchResultItem in this)
                    if (customerSearchResultItemSource.CustomerId == customerSearchResultItem.CustomerId)
                    {
                        customerSearchResultItem.RefreshData(customerSearchResultItemSource);
                        break;
                    }
            }
        }
    }
}
