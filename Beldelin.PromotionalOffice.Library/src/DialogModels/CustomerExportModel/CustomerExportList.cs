/*
 * Builds the customer export rows in stages. The constructor turns each main-data record into a
 * CustomerExportItem. CalculateTurnover adds summed selling prices for two date ranges, and
 * FillAddressIn copies post, dispatch and invoice addresses onto the matching rows. Both fill
 * methods match rows by CustomerId and do not depend on each other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.Models.Common;

namespace Beldelin.PromotionalOffice.Library.DialogModels.CustomerExportModel
{
    [Serializable]
    public class CustomerExportList: BindingList<CustomerExportItem>
    {

        /// <summary>
        /// Keeps the input order and makes one item per record, so repeated CustomerIds become
        /// separate rows.
        /// </summary>
        public CustomerExportList(List<CustomerExportMainDataItem> customerMainData)
        {
            foreach (CustomerExportMainDataItem customerExportMainDataItem in customerMainData)
            {
                this.Add(CustomerExportItem.GetItem(customerExportMainDataItem));
            }
        }

        /// <summary>
        /// A customer with no turnover rows in a range gets 0 for it, so every row ends with both
        /// values set.
        /// </summary>
        public void CalculateTurnover(CustomerExportFactory.CustomerExportOptions options)
        {
            var turnoverDataListSecondRange = GetTurnoverByDate(options.SecondRangeStartDate, options.SecondRangeEndDate);
            var turnoverDataListFirstRange = GetTurnoverByDate(options.FirstRangeStartDate, options.FirstRangeEndDate);
            
            foreach (CustomerExportItem customerExportItem in this)
            {
                if (turnoverDataListFirstRange.ContainsKey(customerExportItem.CustomerId))
                {
                    customerExportItem.TurnoverFirstRange = turnoverDataListFirstRange[customerExportItem.CustomerId];
                }
                else
                {
                    customerExportItem.TurnoverFirstRange = 0;
                }
                if (turnoverDataListSecondRange.ContainsKey(customerExportItem.CustomerId))
                {
                    customerExportItem.TurnoverSecondRange = turnoverDataListSecondRange[customerExportItem.CustomerId];
                }
                else
                {
                    customerExportItem.TurnoverSecondRange = 0;
                }
            }
        }

        /// <summary>
        /// Sums SellingPrice per CustomerId across every row that TurnoverDataList.GetListByDate
        /// returns for the two dates. For example, rows of 100 and 50 for customer 7 give 7 → 150.
        /// </summary>
        private static Dictionary<Int64, decimal> GetTurnoverByDate(DateTime startDateTime, DateTime endDateTime)
        {
            var parameters = new TurnoverDataList.TurnoverDataListGetListByDateParameter();
            parameters.StartDate = (PODate)startDateTime;
            parameters.EndDate = (PODate)endDateTime;
            var turnoverDataList = TurnoverDataList.GetListByDate(parameters);
            var result = new Dictionary<Int64, decimal>();
            foreach (TurnoverDataItem turnoverDataItem in turnoverDataList)
            {
                if (result.ContainsKey(turnoverDataItem.CustomerId))
                {
                    result[turnoverDataItem.CustomerId] = result[turnoverDataItem.CustomerId] + turnoverDataItem.SellingPrice;    
                }
                else
                {
                    result.Add(turnoverDataItem.CustomerId, turnoverDataItem.SellingPrice);    
                }
            }
            return result;
        }

        /// <summary>
        /// Groups the addresses by CustomerId first so each row looks up only its own. Addresses
        /// for customers not in the list are ignored, and a row with none keeps its defaults.
        /// </summary>
        public void FillAddressIn(IEnumerable<CustomerExportAddressResult> addressResult)
        {
            var addressResults = new Dictionary<Int64, List<CustomerExportAddressResult>>();
            foreach (CustomerExportAddressResult customerExportAddressResult in addressResult)
            {
                if (!addressResults.ContainsKey(customerExportAddressResult.CustomerId))
                {
                    addressResults.Add(customerExportAddressResult.CustomerId, new List<CustomerExportAddressResult>());
                }
                addressResults[customerExportAddressResult.CustomerId].Add(customerExportAddressResult);
            }
            foreach (CustomerExportItem customerExportItem in this)
            {
                // Addresses are applied in input order, so if a customer has two of the same type,
                // the later one wins.
                foreach (CustomerExportAddressResult customerExportAddressResult in addressResults.ContainsKey(customerExportItem.CustomerId) ? addressResults[customerExportItem.CustomerId] : new List<CustomerExportAddressResult>())
                {
                    customerExportItem.SetAddressData(customerExportAddressResult);
                }
            }
        }
    }
}
