/*
 * Keeps the delivery conditions whose optional constraints all match the order criteria. A null
 * constraint on an item places no restriction. The customer and storage-location countries are
 * looked up lazily and reused for the rest of the loop.
 */
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    public class AutomaticDeliveryConditionListFilterByCriteria
    {
        internal IList<AutomaticDeliveryConditionItem> GetFilteredList(IEnumerable<AutomaticDeliveryConditionItem> nonfilteredList, AutomaticDeliveryConditionList.GetFilteredListCriteria criteria)
        {
            return GetFilteredList(nonfilteredList, criteria.ValueOfGoods, criteria.DispatchTypeId, criteria.CalculatedTotalWeight, criteria.CalculatedNumberOfPackages, criteria.CustomerId, criteria.DispatchAddressCountryId,criteria.StorageLocationId);
        }
        private IList<AutomaticDeliveryConditionItem> GetFilteredList(IEnumerable<AutomaticDeliveryConditionItem> nonfilteredList, decimal valueOfGoods,
            long? dispatchTypeId,
            long calculatedTotalWeight,
            long calculatedNumberOfPackages,
            long customerId,
            int dispatchAddressCountryId,
            int storageLocationId)
        {
            int? customerCountryId = null;
            int? storageLocationCountryId = null;
            var returnvalue = new List<AutomaticDeliveryConditionItem>();
            foreach (var item in nonfilteredList)
            {
                // Together with the next check, this makes the goods-value range inclusive.
                // Example: From 100 and To 500 accept a value of 500 and reject 501.
                if (item.ValueOfGoodsFrom != null && item.ValueOfGoodsFrom.Value > valueOfGoods)
                    continue;

                if (item.ValueOfGoodsTo != null && item.ValueOfGoodsTo.Value < valueOfGoods)
                    continue;

                // An item with a dispatch type matches only an equal criteria dispatch type, so
                // criteria without a dispatch type skip such items.
                if (item.DispatchTypeId != null)
                {
                    if (dispatchTypeId == null || item.DispatchTypeId.Value != dispatchTypeId.Value )
                        continue;
                }

                // Weight and package count have only upper bounds here, and a value equal to the
                // bound passes.
                if (item.TotalWeightTo != null && item.TotalWeightTo.Value < calculatedTotalWeight)
                    continue;

                if (item.NumberOfPackagesTo != null && item.NumberOfPackagesTo.Value < calculatedNumberOfPackages)
                    continue; 

                if (item.DeliverCountryEqualsCustomerCountry != null)
                {
                    // The customer is loaded once, on the first item that needs it. This avoids
                    // one lookup per item.
                    if(customerCountryId == null )
                    {
                        var customer = Customer.GetCustomer(customerId);
                        customerCountryId = customer.MainVisitAddress.CountryId; 
                    }
                    // True demands a known customer country equal to the dispatch country. False
                    // rejects only a known country that is equal, so an unknown customer country
                    // passes a false condition.
                    if (item.DeliverCountryEqualsCustomerCountry.Value && (customerCountryId != dispatchAddressCountryId || customerCountryId == null))
                        continue;
                    if (!item.DeliverCountryEqualsCustomerCountry.Value && (customerCountryId == dispatchAddressCountryId && customerCountryId != null))
                        continue; 
                }

                if (item.DeliverCountryEqualsStorageCountry != null)
                {
                    if (storageLocationCountryId == null)
                    {
                        // The storage-location country is cached the same way as the customer
                        // country, and the two checks below apply the same true/false rules to it.
                        storageLocationCountryId = StorageLocation.GetStorageLocationCountry(storageLocationId); 
                    }
                    if (item.DeliverCountryEqualsStorageCountry.Value && (storageLocationCountryId != dispatchAddressCountryId || storageLocationCountryId == null))
                        continue;
                    if (!item.DeliverCountryEqualsStorageCountry.Value && (storageLocationCountryId == dispatchAddressCountryId && storageLocationCountryId != null))
                        continue;
                }

                returnvalue.Add(item);
            }
            return returnvalue; 
        }
    }
}
