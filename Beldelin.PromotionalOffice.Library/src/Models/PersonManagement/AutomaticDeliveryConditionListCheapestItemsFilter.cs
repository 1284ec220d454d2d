/*
 * Narrows a set of automatic delivery conditions to the ones with the lowest computed price, and
 * keeps every item that ties at that price. The price of each item is a goods part plus an
 * optional expense part, computed by GetPriceOfItem.
 */
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    public class AutomaticDeliveryConditionListCheapestItemsFilter
    {

        public List<AutomaticDeliveryConditionItem> GetFilteredList(IEnumerable<AutomaticDeliveryConditionItem> nonFilteredList, decimal? valueOfGoods, long calculatedNumberofPackages, Customer customer, long quantityOfPackages)
        {
            // Starting at decimal.MaxValue makes the first item always set the minimum. Empty
            // input returns an empty list.
            decimal cheapestPrice = decimal.MaxValue;
            var itemsWithCheapestPrice = new List<AutomaticDeliveryConditionItem>();
           

            foreach (var item in nonFilteredList)
            {
                decimal priceForCurrentItem = GetPriceOfItem(item, valueOfGoods, calculatedNumberofPackages, customer, quantityOfPackages);

                if (priceForCurrentItem < cheapestPrice)
                {
                    cheapestPrice = priceForCurrentItem;
                    // A lower price throws away the earlier winners, and the check below then adds
                    // the current item. Example: prices 12, 9, 9 give [A], then [B], then [B, C].
                    itemsWithCheapestPrice = new List<AutomaticDeliveryConditionItem>();
                }

                if (priceForCurrentItem == cheapestPrice)
                    itemsWithCheapestPrice.Add(item); 
            }

            return itemsWithCheapestPrice; 
        }

        private decimal GetPriceOfItem(AutomaticDeliveryConditionItem automaticDeliveryConditionItem,
            decimal? valueOfGoods, long calculatedNumberofPackages, Customer customer, long quantityOfPackages)
        {
            decimal returnValue = 0;

            // An article special price, per package times quantityOfPackages, replaces
            // valueOfGoods. If neither is present, the goods part is 0.
            if (automaticDeliveryConditionItem.SpecialPriceForArticle != null)
            {
                returnValue += (automaticDeliveryConditionItem.SpecialPriceForArticle.Value*quantityOfPackages);
            }
            else if (valueOfGoods != null)
            {
                returnValue += valueOfGoods.Value;
            }

            // The expense part is added only when the item links an expense article. It uses the
            // first of three sources that applies: the item's own special price, then the
            // customer's date-valid special prices for today, then the relay price list. Each
            // price is multiplied by calculatedNumberofPackages. customer is dereferenced only in
            // the second source.
            if (automaticDeliveryConditionItem.ExpenseLinkArticleColorSizeId != null)
            {
                if (automaticDeliveryConditionItem.SpecialPriceForExpense != null)
                {
                    returnValue += (automaticDeliveryConditionItem.SpecialPriceForExpense.Value*
                                         calculatedNumberofPackages);
                }
                else
                {
                    var specialPricesForExpenses =
                        SpecialPriceList.GetForCalculation(automaticDeliveryConditionItem.ExpenseLinkArticleColorSizeId.Value, customer.CustomerId, customer.CustomerAssignedPriceGroupSigns.GetIdList());
                    var expenseSpecialPriceItem = specialPricesForExpenses.GetDateDependentList(DateTime.Today);
                    if (expenseSpecialPriceItem.HasSpeacialPrices)
                    {
                        returnValue += (expenseSpecialPriceItem.GetPrice(calculatedNumberofPackages)*
                                             calculatedNumberofPackages);
                    }
                    else
                    {
                        var listWithFuture =
                            RelayList.GetListWithFuture(
                                automaticDeliveryConditionItem.ExpenseLinkArticleColorSizeId.Value,
                                DateTime.Today);

                        returnValue += (listWithFuture.GetPrice(calculatedNumberofPackages, true)*
                                             calculatedNumberofPackages);
                    }
                }
            }
            return returnValue;
        }
    }
}
