/*
 * Loads, filters and saves automatic delivery conditions as an editable list backed by SQL Server.
 * The parameterless fetch reads every condition row. The criteria fetch first reads the conditions
 * linked to the customer and filters them by the criteria; only when none survive does it fall
 * back to the conditions linked to a pair of countries. It then drops duplicates and keeps the
 * cheapest options for the customer before adding them to the list. Both fetch paths turn Devart
 * SQL exceptions into DataLayerException, and saving updates the child items in a transaction
 * before publishing a list-updated event on the service bus.
 */
using System;
using System.Collections.Generic;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Servicebus.Messages;
using Beldelin.PromotionalOffice.ServiceBus;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class AutomaticDeliveryConditionList : DisposableBusinessListBase<AutomaticDeliveryConditionList, AutomaticDeliveryConditionItem>
    {
        #region Constructors
        /// <summary>
        /// Private, so outside code gets instances only through the static GetList factories, which
        /// go through the DataPortal.
        /// </summary>
        private AutomaticDeliveryConditionList()
        {
        }
        #endregion

        #region Custom methods 
        /// <summary>
        /// Runs when a new row is requested through the list's AddNew path. It builds a fresh item
        /// with AutomaticDeliveryConditionItem.Create, appends it so it becomes part of the list's
        /// child updates, and returns it to the caller.
        /// </summary>
        protected override object AddNewCore()
        {
            AutomaticDeliveryConditionItem item = AutomaticDeliveryConditionItem.Create();
            Add(item);
            return item;
        }

        /// <summary>
        /// Unfiltered fetch used by the parameterless GetList, which adds one item per condition
        /// row in the table.
        /// </summary>
        private void DataPortal_Fetch()
        {
            try
            {
                using (var manager = Database.GetConnectionManager())
                {
                    using (var command = manager.Connection.CreateCommand())
                    {
                        command.CommandType = System.Data.CommandType.Text;
                        // The LEFT OUTER JOINs keep a condition row even when it has no expense
                        // article; the two Article columns are then null for that row. The same
                        // fifteen columns, in the same order, are selected by
                        // GetCountyCounditionList and GetCustomerCounditionList, because every
                        // reader goes to the same AutomaticDeliveryConditionItem.FetchItem. A
                        // column change must be made in all three queries.
                        command.CommandText = @"
SELECT 
    [AutomaticDeliveryCondition].[AutomaticDeliveryConditionId],
    [AutomaticDeliveryCondition].[Description],
    [AutomaticDeliveryCondition].[ValueOfGoodsFrom],
    [AutomaticDeliveryCondition].[ValueOfGoodsTo],
    [AutomaticDeliveryCondition].[DeliverCountryEqualsCustomerCountry],
    [AutomaticDeliveryCondition].[DeliverCountryEqualsStorageCountry],
    [AutomaticDeliveryCondition].[DispatchTypeId],
    [AutomaticDeliveryCondition].[TotalWeightTo],
    [AutomaticDeliveryCondition].[NumberOfPackagesTo],
    [AutomaticDeliveryCondition].[DeliveryTermId],
    [AutomaticDeliveryCondition].[ExpenseLinkArticleColorSizeId],
    [AutomaticDeliveryCondition].[SpecialPriceForExpense],
    [AutomaticDeliveryCondition].[SpecialPriceForArticle],
    [Article].[BuyingPriceBaseQuantityAmount],
    [Article].[BuyingPriceBaseQuantityUnit]
FROM 
    [AutomaticDeliveryCondition]
    LEFT OUTER JOIN [LinkArticleColorSize] ON [AutomaticDeliveryCondition].[ExpenseLinkArticleColorSizeId] = [LinkArticleColorSize].[LinkArticleColorSizeId]
    LEFT OUTER JOIN [Article] ON [LinkArticleColorSize].[ArticleId] = [Article].[ArticleId]";

                        using (var reader = command.ExecuteSafeReader())
                        {
                            while (reader.Read())
                            {
                                Add(AutomaticDeliveryConditionItem.FetchItem(reader));
                            }
                        }
                    }
                }
            }
            catch (Devart.Data.SqlServer.SqlException e)
            {
                // Only the message is carried over: the original SqlException is not attached, and
                // other exception types pass through unchanged.
                throw new DataLayerException(e.Message);
            }
        }

        /// <summary>
        /// Filtered fetch used by the criteria GetList. It runs the customer query and, when
        /// needed, the country query on the same connection manager before any items are added to
        /// this list.
        /// </summary>
        private void DataPortal_Fetch(GetFilteredListCriteria criteria)
        {
            try
            {
                using (var manager = Database.GetConnectionManager())
                {
                    var automaticDeliveryConditionItemListForCustomer = GetCustomerCounditionList(criteria, manager);

                    var filterByCriteria = new AutomaticDeliveryConditionListFilterByCriteria();
                    var filteredCounditionList = filterByCriteria.GetFilteredList(automaticDeliveryConditionItemListForCustomer, criteria);
                    // Fallback rule: country-linked conditions are used only when no
                    // customer-linked condition passes the filter. For example, a customer with 3
                    // linked conditions of which 0 match still gets the country conditions. If 1
                    // matches, the country list is never queried.
                    if (filteredCounditionList.Count == 0)
                    {
                        var listForCountry = GetCountyCounditionList(criteria, manager);
                        filteredCounditionList = filterByCriteria.GetFilteredList(listForCountry, criteria);
                    }

                    // Dedupes before the price filter, so equivalent conditions are compared only
                    // once.
                    var filteredCounditionListWithoutDoubles = CreateListWithoutDoubles(filteredCounditionList);

                    // The customer is loaded once here and passed to the cheapest-option filter
                    // together with the goods value and package count from the criteria.
                    Customer cachedCustomer = Customer.GetCustomer(criteria.CustomerId);
                    var filterListForLowestPrize = new AutomaticDeliveryConditionListCheapestItemsFilter();

                    var cheapestDeliveryOptions =
                        filterListForLowestPrize.GetFilteredList(
                            filteredCounditionListWithoutDoubles,
                            criteria.ValueOfGoods, criteria.CalculatedNumberOfPackages,
                            cachedCustomer,
                            criteria.CalculatedNumberOfPackages);

                    // Only the options returned by the cheapest filter become members of this
                    // list; all other fetched conditions are dropped.
                    foreach (var cheapestDeliveryOption in cheapestDeliveryOptions)
                    {
                        Add(cheapestDeliveryOption);
                    }
                }
            }
            catch (Devart.Data.SqlServer.SqlException e)
            {
                throw new DataLayerException(e.Message);
            }
        }

        /// <summary>
        /// Keeps the first occurrence of each condition and preserves input order. Each item is
        /// compared with every item already kept, so the cost grows with the square of the count.
        /// For example, the input [A, B, A2], where A.IsDuplicateOf(A2) is true, gives [A, B]. The
        /// call is made on the kept item, so the result depends on the direction of IsDuplicateOf.
        /// An empty input gives an empty list.
        /// </summary>
        private IEnumerable<AutomaticDeliveryConditionItem> CreateListWithoutDoubles(IList<AutomaticDeliveryConditionItem> filteredCounditionList)
        {
            var withoutDoubles = new List<AutomaticDeliveryConditionItem>();
            bool isDuplicate;
            foreach (var conditionItem in filteredCounditionList)
            {
                isDuplicate = false;
                foreach (var withoutDoublesItem in withoutDoubles)
                {
                    if (withoutDoublesItem.IsDuplicateOf(conditionItem))
                    {
                        isDuplicate = true;
                        break;
                    }
                }
                if (!isDuplicate)
                {
                    withoutDoubles.Add(conditionItem);
                }
            }
            return withoutDoubles;
        }

        /// <summary>
        /// Reads the conditions linked to a country pair in LinkCountryAutomaticDeliveryCondition,
        /// using the caller's open connection manager. The storage location's country is looked up
        /// first, before the command is built.
        /// </summary>
        private static IEnumerable<AutomaticDeliveryConditionItem> GetCountyCounditionList(GetFilteredListCriteria criteria, ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager)
        {
            List<AutomaticDeliveryConditionItem> listForCountry = new List<AutomaticDeliveryConditionItem>();
            var storageLocationCountryId = StorageLocation.GetStorageLocationCountry(criteria.StorageLocationId);

            using (var command = manager.Connection.CreateCommand())
            {
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = @"
SELECT 
    [AutomaticDeliveryCondition].[AutomaticDeliveryConditionId],
    [AutomaticDeliveryCondition].[Description],
    [AutomaticDeliveryCondition].[ValueOfGoodsFrom],
    [AutomaticDeliveryCondition].[ValueOfGoodsTo],
    [AutomaticDeliveryCondition].[DeliverCountryEqualsCustomerCountry],
    [AutomaticDeliveryCondition].[DeliverCountryEqualsStorageCountry],
    [AutomaticDeliveryCondition].[DispatchTypeId],
    [AutomaticDeliveryCondition].[TotalWeightTo],
    [AutomaticDeliveryCondition].[NumberOfPackagesTo],
    [AutomaticDeliveryCondition].[DeliveryTermId],
    [AutomaticDeliveryCondition].[ExpenseLinkArticleColorSizeId],
    [AutomaticDeliveryCondition].[SpecialPriceForExpense],
    [AutomaticDeliveryCondition].[SpecialPriceForArticle],
    [Article].[BuyingPriceBaseQuantityAmount],
    [Article].[BuyingPriceBaseQuantityUnit]
FROM 
    [AutomaticDeliveryCondition]
    LEFT OUTER JOIN [LinkArticleColorSize] ON [AutomaticDeliveryCondition].[ExpenseLinkArticleColorSizeId] = [LinkArticleColorSize].[LinkArticleColorSizeId]
    LEFT OUTER JOIN [Article] ON [LinkArticleColorSize].[ArticleId] = [Article].[ArticleId]
WHERE
    [AutomaticDeliveryCondition].[AutomaticDeliveryConditionId] IN
    (
        SELECT [LinkCountryAutomaticDeliveryCondition].[AutomaticDeliveryConditionId] 
        FROM [LinkCountryAutomaticDeliveryCondition] 
        WHERE 
            [LinkCountryAutomaticDeliveryCondition].[CountryIdPostAddress] = @CountryIdPostAddress
            AND
            [LinkCountryAutomaticDeliveryCondition].[CountryIdDeliveryAddress] = @CountryIdDeliveryAddress
    )";
                // The post-address parameter is bound to the storage location's country looked up
                // above, not to criteria.PostAddressCountryId. The delivery-address parameter
                // takes the dispatch address country from the criteria.
                command.Parameters.Add("CountryIdPostAddress", Devart.Data.SqlServer.SqlType.Int).Value = storageLocationCountryId;
                command.Parameters.Add("CountryIdDeliveryAddress", Devart.Data.SqlServer.SqlType.Int).Value = criteria.DispatchAddressCountryId;

                using (var reader = command.ExecuteSafeReader())
                {
                    while (reader.Read())
                    {
                        listForCountry.Add(AutomaticDeliveryConditionItem.FetchItem(reader));
                    }
                }
            }
            return listForCountry;
        }

        /// <summary>
        /// Reads the conditions linked to criteria.CustomerId in
        /// LinkCustomerAutomaticDeliveryCondition and returns them unfiltered. A customer with no
        /// links gives an empty list, which leads the caller to the country fallback.
        /// </summary>
        private static IEnumerable<AutomaticDeliveryConditionItem> GetCustomerCounditionList(GetFilteredListCriteria criteria, ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager)
        {
            List<AutomaticDeliveryConditionItem> customerCache = new List<AutomaticDeliveryConditionItem>();
            using (var command = manager.Connection.CreateCommand())
            {
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = @"
SELECT 
    [AutomaticDeliveryCondition].[AutomaticDeliveryConditionId],
    [AutomaticDeliveryCondition].[Description],
    [AutomaticDeliveryCondition].[ValueOfGoodsFrom],
    [AutomaticDeliveryCondition].[ValueOfGoodsTo],
    [AutomaticDeliveryCondition].[DeliverCountryEqualsCustomerCountry],
    [AutomaticDeliveryCondition].[DeliverCountryEqualsStorageCountry],
    [AutomaticDeliveryCondition].[DispatchTypeId],
    [AutomaticDeliveryCondition].[TotalWeightTo],
    [AutomaticDeliveryCondition].[NumberOfPackagesTo],
    [AutomaticDeliveryCondition].[DeliveryTermId],
    [AutomaticDeliveryCondition].[ExpenseLinkArticleColorSizeId],
    [AutomaticDeliveryCondition].[SpecialPriceForExpense],
    [AutomaticDeliveryCondition].[SpecialPriceForArticle],
    [Article].[BuyingPriceBaseQuantityAmount],
    [Article].[BuyingPriceBaseQuantityUnit]
FROM 
    [AutomaticDeliveryCondition]
    LEFT OUTER JOIN [LinkArticleColorSize] ON [AutomaticDeliveryCondition].[ExpenseLinkArticleColorSizeId] = [LinkArticleColorSize].[LinkArticleColorSizeId]
    LEFT OUTER JOIN [Article] ON [LinkArticleColorSize].[ArticleId] = [Article].[ArticleId]
WHERE
    [AutomaticDeliveryCondition].[AutomaticDeliveryConditionId] IN
    (
        SELECT [LinkCustomerAutomaticDeliveryCondition].[AutomaticDeliveryConditionId] 
        FROM [LinkCustomerAutomaticDeliveryCondition] 
        WHERE [LinkCustomerAutomaticDeliveryCondition].[CustomerId] = @CustomerId
    )";
                command.Parameters.Add("CustomerId", Devart.Data.SqlServer.SqlType.Int).Value = criteria.CustomerId;

                using (var reader = command.ExecuteSafeReader())
                {
                    while (reader.Read())
                    {
                        customerCache.Add(AutomaticDeliveryConditionItem.FetchItem(reader));
                    }
                }
            }

            return customerCache;
        }
        #endregion

        #region Update
        /// <summary>
        /// The event is published only after Child_Update returns without throwing. An exception
        /// from either call leaves the transaction scope incomplete.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            Child_Update();
            ServiceBusHelper.Publish(new AutomaticDeliveryConditionListUpdatedEvent());
        }
        #endregion

        #region Factory methods
        /// <summary>
        /// Returns every automatic delivery condition, through the parameterless DataPortal_Fetch.
        /// </summary>
        public static AutomaticDeliveryConditionList GetList()
        {
            return DataPortal.Fetch<AutomaticDeliveryConditionList>();
        }

        /// <summary>
        /// Carries the filter values through the DataPortal to
        /// DataPortal_Fetch(GetFilteredListCriteria), so it is marked Serializable. The private
        /// setters make it unchangeable after construction.
        /// </summary>
        [Serializable]
        internal class GetFilteredListCriteria
        {
            public int DispatchAddressCountryId { get; private set; }
            public long CustomerId { get; private set; }
            public int StorageLocationId { get; private set; }
            public long? DispatchTypeId { get; private set; }
            public long CalculatedTotalWeight { get; private set; }
            public long CalculatedNumberOfPackages { get; private set; }
            public decimal ValueOfGoods { get; private set; }
            public int PostAddressCountryId { get; private set; }

            internal GetFilteredListCriteria(int dispatchAddressCountryId, long customerId, int storageLocationId, long? dispatchTypeId, long calculatedTotalWeight, long calculatedNumberOfPackages, decimal valueOfGoods, int postAddressCountryId)
            {
                DispatchAddressCountryId = dispatchAddressCountryId;
                CustomerId = customerId;
                StorageLocationId = storageLocationId;
                DispatchTypeId = dispatchTypeId;
                CalculatedTotalWeight = calculatedTotalWeight;
                CalculatedNumberOfPackages = calculatedNumberOfPackages;
                ValueOfGoods = valueOfGoods;
                PostAddressCountryId = postAddressCountryId;
            }
        }

        /// <summary>
        /// Packs the arguments into a GetFilteredListCriteria and fetches the customer- or
        /// country-based cheapest delivery options described on
        /// DataPortal_Fetch(GetFilteredListCriteria).
        /// </summary>
        public static AutomaticDeliveryConditionList GetList(int dispatchAddressCountryId, long customerId, int storageLocationId, long? dispatchTypeId, long calculatedTotalWeight, long calculatedNumberOfPackages, decimal valueOfGoods, int postAddressCountryId)
        {
            var filterCriteria = new GetFilteredListCriteria(dispatchAddressCountryId, customerId, storageLocationId, dispatchTypeId, calculatedTotalWeight, calculatedNumberOfPackages, valueOfGoods, postAddressCountryId);

            return DataPortal.Fetch<AutomaticDeliveryConditionList>(filterCriteria);
        }

        /// <summary>
        /// Linear scan that returns the first item with a matching id, or null when the list holds
        /// no such id.
        /// </summary>
        public AutomaticDeliveryConditionItem GetById(Guid automaticDeliveryConditionId)
        {
            foreach (var item in this)
            {
                if (item.AutomaticDeliveryConditionId == automaticDeliveryConditionId) return item;
            }
            return null;
        }
        #endregion
    }
}
