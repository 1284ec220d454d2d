/*
 * Loads the special price tiers for one article/color/size and customer and turns them into a unit
 * price for a quantity. GetForCalculation loads rows through DataPortal_Fetch: it queries by
 * customer first and, only if that finds nothing, by price group sign ids. GetPrice(amount, date)
 * keeps the items valid on the date and merges several price groups into one list with the
 * cheapest price per quantity. It then drops duplicate quantities and picks the largest tier that
 * does not exceed the amount. Saving runs DataPortal_Update, which updates the child items inside
 * one connection-manager scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement.Queries;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Helpers;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
	/// <summary>
	/// Editable list of SpecialPriceItem children; the working lists built while pricing are
	/// separate instances of this same type, made through the private constructor.
	/// </summary>
	[Serializable]
    public class SpecialPriceList : DisposableBusinessListBase<SpecialPriceList, SpecialPriceItem>
    {
        #region Constructors

        private SpecialPriceList()
        {

        }

        #endregion

        #region Overrides

        /// <summary>
        /// Used by AddNew, including when CombinePriceGroupsToOneList builds merged tiers; the new
        /// item comes from SpecialPriceItem.CreateNew and is added before it is returned.
        /// </summary>
        protected override object AddNewCore()
        {
            SpecialPriceItem item = SpecialPriceItem.CreateNew();
            Add(item);
            return item;
        }

        #endregion

        #region Properties

        public bool HasSpeacialPrices
        {
            get
            {
                return Count > 0;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Linear search that returns the first item with the given id, or null when none matches.
        /// </summary>
        public SpecialPriceItem GetItem(long specialPriceId)
        {
            foreach (var item in this)
            {
                if (item.SpecialPriceId == specialPriceId)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Passes the shared connection manager and this list to Child_Update so that all child
        /// items are saved within one connection scope.
        /// </summary>
        protected override void DataPortal_Update()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                Child_Update(ctx, this);
            }
        }

        #endregion

        #region Criteria

        [Serializable]
        public class SpecialPriceListGetForCalculationCriteria : CriteriaBase<SpecialPriceListGetForCalculationCriteria>
        {
            public long LinkArticleColorSizeId { get; set; }
            public long CustomerId { get; set; }
            public List<long> PriceGroupSigns { get; set; }

            public SpecialPriceListGetForCalculationCriteria(long linkArticleColorSizeId, long customerId, List<long> priceGroupSigns)
            {
                LinkArticleColorSizeId = linkArticleColorSizeId;
                CustomerId = customerId;
                PriceGroupSigns = priceGroupSigns;
            }
        }

        #endregion

        #region DataPortal

        /// <summary>
        /// Runs two queries in sequence on the same connection manager. The second query runs only
        /// when the first added no rows and at least one price group sign was given, so
        /// customer-specific prices take precedence over group prices.
        /// </summary>
        private void DataPortal_Fetch(SpecialPriceListGetForCalculationCriteria criteria)
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var command = ctx.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = @"
SELECT 
	[SpecialPriceId],
	[LacsId],
	[CustomerId],
	[Quantity],
	[Price],
	[UpdateTime],
	[TIMESTAMP],
	[IsCompletePrice],
    [ValidFrom],
    [ValidTill],
    [PriceGroupSignId]
FROM 
	[SpecialPrice] 
WHERE
		[LacsId] = @LinkArticleColorSizeId
	AND
		[CustomerId] = @CustomerId";
                    // The customer-specific lookup matches both the LacsId and the CustomerId
                    // columns.
                    command.Parameters.Add("@CustomerId", SqlType.BigInt).Value = criteria.CustomerId;
                    command.Parameters.Add("@LinkArticleColorSizeId", SqlType.BigInt).Value = criteria.LinkArticleColorSizeId;

                    using (var dataReader = command.ExecuteSafeReader())
                    {
                        while (dataReader.Read())
                        {
                            Add(SpecialPriceItem.FetchObject(dataReader));
                        }
                    }
                }

                if (this.Count == 0 && criteria.PriceGroupSigns != null && criteria.PriceGroupSigns.Count != 0)
                {
                    using (var command = ctx.CreateCommand())
                    {
                        command.CommandType = System.Data.CommandType.Text;
                        // Builds a comma-separated id list for the IN clause; for example, signs
                        // [3, 7] give "3,7". The list is numeric because the ids are long values.
                        string priceGroupSigns = string.Empty;
                        foreach (var item in criteria.PriceGroupSigns)
                        {
                            if (string.IsNullOrEmpty(priceGroupSigns))
                            {
                                priceGroupSigns += item;
                            }
                            else
                            {
                                priceGroupSigns += ",";
                                priceGroupSigns += item;
                            }
                        }
                        // This WHERE clause matches the LacsId and the PriceGroupSignId against
                        // the joined ids.
                        command.CommandText = string.Format(@"
SELECT 
	[SpecialPriceId],
	[LacsId],
	[CustomerId],
	[Quantity],
	[Price],
	[UpdateTime],
	[TIMESTAMP],
	[IsCompletePrice],
    [ValidFrom],
    [ValidTill],
    [PriceGroupSignId]
FROM 
	[SpecialPrice] 
WHERE
		[LacsId] = @LinkArticleColorSizeId
	AND
		[PriceGroupSignId] IN ({0})", priceGroupSigns);
                        command.Parameters.Add("@CustomerId", SqlType.BigInt).Value = criteria.CustomerId;
                        command.Parameters.Add("@LinkArticleColorSizeId", SqlType.BigInt).Value = criteria.LinkArticleColorSizeId;

                        using (var dataReader = command.ExecuteSafeReader())
                        {
                            while (dataReader.Read())
                            {
                                Add(SpecialPriceItem.FetchObject(dataReader));
                            }
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Selects the tier with the largest Quantity that is still at or below amountOfUnits; for
        /// example, tiers 1, 100 and 500 with an amount of 250 select the 100 tier. Returns 0 when
        /// no tier qualifies.
        /// </summary>
        public decimal GetPrice(long amountOfUnits, DateTime insertDate)
        {
            SpecialPriceItem matchingItem = null;
            
            var dateDependentPricingList = this.GetDateDependentList(insertDate);
            // Deduplication runs after the date filter and the group merge, so that each quantity
            // appears only once when the tiers are compared.
            dateDependentPricingList = dateDependentPricingList.GetListWithSingleAmounts();

            foreach (var item in dateDependentPricingList)
            {
                if (item.Quantity <= amountOfUnits)
                {
                    if (matchingItem == null || (item.Quantity > matchingItem.Quantity))
                    {
                        matchingItem = item;
                        // No tier can be closer than an exact match, so the search stops early.
                        if (matchingItem.Quantity == amountOfUnits)
                        {
                            break;
                        }
                    }
                }
            }
            if (matchingItem != null)
            {
                var price = matchingItem.Price;
                // A complete price is a total for the amount and is spread over the units; for
                // example, a price of 800 for an amount of 250 gives 3.2.
                if (matchingItem.IsCompletePrice)
                {
                    price = price / amountOfUnits;
                }
                return price;
            }
            return 0;
        }

        /// <summary>
        /// For each group of items that share a quantity, keeps the cheaper item; on equal prices,
        /// the earlier item stays. For example, quantity 100 at 8 and then at 7 keeps the 7 item.
        /// </summary>
        private SpecialPriceList GetListWithSingleAmounts()
        {
            var newSpecialPriceList = new SpecialPriceList();
            // remove double amounts
            foreach (var item in this)
            {
                var otherItemWithSameAmount = newSpecialPriceList.GetItemWithAmount(item.Quantity);
                if (otherItemWithSameAmount == null)
                {
                    newSpecialPriceList.Add(item);
                    continue;
                }

                // if there is another item found with same amount, compare the price 
                // and use the item with cheaper price
                if (item.Price < otherItemWithSameAmount.Price)
                {
                    newSpecialPriceList.Remove(otherItemWithSameAmount);
                    newSpecialPriceList.Add(item);
                }

            }

            return newSpecialPriceList;

        }

        /// <summary>
        /// Returns the first item whose Quantity equals the amount exactly, or null.
        /// </summary>
        private SpecialPriceItem GetItemWithAmount(long amountOfUnits)
        {
            foreach (var item in this)
            {
                if (item.Quantity == amountOfUnits)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Applies the same largest-tier-at-or-below rule as the public GetPrice, but without date
        /// filtering or deduplication. CombinePriceGroupsToOneList calls it on a single price
        /// group's list.
        /// </summary>
        internal decimal GetPrice(long quantity)
        {
            SpecialPriceItem matchingItem = null;
            foreach (var item in this)
            {
                if (item.Quantity <= quantity)
                {
                    if (matchingItem == null || (item.Quantity > matchingItem.Quantity))
                    {
                        matchingItem = item;
                        if (matchingItem.Quantity == quantity)
                        {
                            break;
                        }
                    }
                }
            }

            if (matchingItem != null)
            {
                var price = matchingItem.Price;
                if (matchingItem.IsCompletePrice)
                {
                    price = price / quantity;
                }
                return price;
            }
            return 0;
        }
        
        /// <summary>
        /// Wraps the arguments in criteria for the data portal. If the portal throws a
        /// DataPortalException, the inner business exception is rethrown in its place.
        /// </summary>
        public static SpecialPriceList GetForCalculation(long linkArticleColorSizeId, long customerId, List<long> priceGroupSigns)
        {
            try
            {
                return DataPortal.Fetch<SpecialPriceList>(new SpecialPriceListGetForCalculationCriteria(linkArticleColorSizeId, customerId, priceGroupSigns));
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        public static SpecialPriceList CreateNew()
        {
            return DataPortal.Create<SpecialPriceList>();
        }

        /// <summary>
        /// Copies the items whose IsValidForDate accepts the date into a new list, then merges the
        /// price groups. The original list is not changed.
        /// </summary>
        public SpecialPriceList GetDateDependentList(DateTime insertDateForPriceCalculation)
        {
            var result = new SpecialPriceList();
            foreach (var item in this)
            {
                if (item.IsValidForDate(insertDateForPriceCalculation))
                {
                    result.Add(item);
                }
            }
            return result.CombinePriceGroupsToOneList();
        }

        /// <summary>
        /// There can only be one special Price group per quantity and available list.
        /// If there are more pricegroups then combine them in a acceptable single list.
        /// </summary>
        /// <returns></returns>
        private SpecialPriceList CombinePriceGroupsToOneList()
        {
            // The dictionary groups the items by PriceGroupSignId; availableQuantities collects
            // each distinct quantity in the order it first appears.
            var priceGroupLists = new Dictionary<long, SpecialPriceList>();
            var availableQuantities = new List<long>();
            foreach (var priceItem in this)
            {
                // If any item has no price group sign, the whole list is returned unmerged.
                if (!priceItem.PriceGroupSignId.HasValue)
                {
                    return this;
                }
                if (!priceGroupLists.ContainsKey(priceItem.PriceGroupSignId.Value))
                {
                    priceGroupLists.Add(priceItem.PriceGroupSignId.Value, new SpecialPriceList());
                }
                priceGroupLists[priceItem.PriceGroupSignId.Value].Add(priceItem);

                if (!availableQuantities.Contains(priceItem.Quantity))
                {
                    availableQuantities.Add(priceItem.Quantity);
                }
            }
            // With one group, there is nothing to merge. An empty list gives zero groups and falls
            // through to return a new, empty result.
            if (priceGroupLists.Count == 1)
            {
                return this;
            }
            var resultList = new SpecialPriceList();
            // Every quantity came from some group's item, so at least one group has a tier at or
            // below it, and price is set before the cast below. Example: group A has tiers 1→10
            // and 100→7, and group B has 1→9 and 50→8. This yields 1→9, 100→7 and 50→8.
            foreach (var quantity in availableQuantities)
            {
                decimal? price = null;
                foreach (var priceGroupList in priceGroupLists)
                {
                    // A group with no tier at or below this quantity offers no price for it and
                    // is skipped.
                    if (!priceGroupList.Value.Any(i => i.Quantity <= quantity))
                    {
                        continue;
                    }
                    var priceGroupPrice = priceGroupList.Value.GetPrice(quantity);
                    // Keeps the lowest price across groups; on a tie, the first group's price
                    // stays.
                    if (price.HasValue && !(priceGroupPrice < price))
                    {
                        continue;
                    }
                    price = priceGroupPrice;
                }
                // The merged item gets only a Quantity and a Price; it takes no group sign from
                // its source items.
                var newItem = resultList.AddNew();
                if (newItem != null)
                {
                    newItem.Quantity = quantity;
                    newItem.Price = (decimal)price;
                }
            }

            return resultList;
        }
    }
}
