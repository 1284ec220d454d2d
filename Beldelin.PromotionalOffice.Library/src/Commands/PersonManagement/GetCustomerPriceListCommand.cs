/*
 * Builds, for one customer, one price entry per LinkArticleColorSizeId of base, active,
 * non-temporary articles. One SQL query pulls each link's current special price with the largest
 * quantity and the matching selling relay tier. DataPortal_Execute then loads the customer's
 * indent discounts valid today, computes a discount for rows without a special price quantity, and
 * folds the rows into a dictionary with one entry per link. CustomerPriceItem.FetchItem maps
 * result columns by position, so the SELECT list and the reader ordinals must stay in step.
 * Execute routes through the CSLA data portal off the server or runs in process on it.
 */
using System;
using System.Collections.Generic;
using Csla;
using Csla.Data;
using Csla.Serialization;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;

namespace Beldelin.PromotionalOffice.Library.Commands.PersonManagement
{
    [Serializable]
    public class GetCustomerPriceListCommand : CommandBase<GetCustomerPriceListCommand>
    {
        private readonly long _customerId;
        /// <summary>
        /// Filled by DataPortal_Execute and read by Execute from the command after the call. It is
        /// keyed by LinkArticleColorSizeId, so each link appears at most once.
        /// </summary>
        private Dictionary<long, CustomerPriceItem> _result;

        private GetCustomerPriceListCommand(long customerId)
        {
            _customerId = customerId;
        }

        public static Dictionary<long, CustomerPriceItem> Execute(long customerId)
        {
            var command = new GetCustomerPriceListCommand(customerId);
            if (ApplicationContext.LogicalExecutionLocation != ApplicationContext.LogicalExecutionLocations.Server)
            {
                try
                {
                    command = DataPortal.Execute(command);
                }
                catch (DataPortalException ex)
                {
                    throw ex.BusinessException;
                }
            }
            else
            {
                command.DataPortal_Execute();
            }
            return command._result;
        }

        protected override void DataPortal_Execute()
        {
            _result  = new Dictionary<long, CustomerPriceItem>();
            var resultRaw = new List<CustomerPriceItem>();

            using (var dbm = Database.GetConnectionManager())
            {
                using (var cmd = dbm.Connection.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    // The LEFT JOIN to Article only matches when HandleLacs is 0, but the WHERE
                    // clause tests Article columns, so links with another HandleLacs or without an
                    // article drop out. SpecialPrice1 is a currently valid special price of this
                    // customer for the link. SpecialPrice2 looks for a valid one with a larger
                    // Quantity, and requiring SpecialPrice2 IS NULL keeps only the
                    // largest-quantity rows. SpecialPrice3 and SpecialPrice4 repeat this for
                    // special prices reached through the customer's Customer_PriceGroupSign links,
                    // and the COALESCE columns prefer SpecialPrice1 over SpecialPrice3.
                    cmd.CommandText = @"
SELECT 
    [LinkArticleColorSize].[LinkArticleColorSizeId],
    [LinkArticleColorSize].[ColorId],
    [LinkArticleColorSize].[SizeId],
    [LinkArticleColorSize].[ArticleId],
    [Article].[MyArticleNumber] + [LinkArticleColorSize].[additionalVk],
    COALESCE([SpecialPrice1].[Quantity], [SpecialPrice3].[Quantity]) AS SpecialPriceQuantity,
    COALESCE([SpecialPrice1].[Price], [SpecialPrice3].[Price]) AS SpecialPricePrice,
    COALESCE([SpecialPrice1].[IsCompletePrice], [SpecialPrice3].[IsCompletePrice]) AS SpecialPriceIsCompletePrice,
    [SellingPrice3].[Quantity],
    [SellingPrice3].[Price],
    [SellingPrice3].[AllRoundPrice],
    [Article_ProductGroup].[ProductGroupId] AS ArticleGroupId,
    [Article].[DiscountArticle]
FROM 
    [LinkArticleColorSize] WITH (NOLOCK)
    LEFT OUTER JOIN [Article] WITH (NOLOCK)
        ON [LinkArticleColorSize].[ArticleId] = [Article].[ArticleId] AND [LinkArticleColorSize].[HandleLacs] = 0
        					
    -- VK Preisstaffel mit der größten Menge aus den direkten Spezialpreisen holen
	LEFT OUTER JOIN [SpecialPrice] AS SpecialPrice1 WITH (NOLOCK)
		ON 
				[SpecialPrice1].[LacsId] = [LinkArticleColorSize].[LinkArticleColorSizeId]
			AND
			    ([SpecialPrice1].[ValidTill] IS NULL OR [SpecialPrice1].[ValidTill] > CURRENT_TIMESTAMP)
			AND
			    ([SpecialPrice1].[ValidFrom] IS NULL OR [SpecialPrice1].[ValidFrom] < CURRENT_TIMESTAMP)
			AND
			    [SpecialPrice1].[CustomerId] = @CustomerId
	LEFT OUTER JOIN [SpecialPrice] AS SpecialPrice2 WITH (NOLOCK)
		ON
				[SpecialPrice2].[LacsId] = [LinkArticleColorSize].[LinkArticleColorSizeId]
			AND
			    ([SpecialPrice2].[ValidTill] IS NULL OR [SpecialPrice2].[ValidTill] > CURRENT_TIMESTAMP)
			AND
			    ([SpecialPrice2].[ValidFrom] IS NULL OR [SpecialPrice2].[ValidFrom] < CURRENT_TIMESTAMP)
			AND
			    [SpecialPrice2].[CustomerId] = @CustomerId
			AND 
			   [SpecialPrice1].[Quantity] < [SpecialPrice2].[Quantity] 

    -- VK Preisstaffel mit der größten Menge aus den gruppen Spezialpreisen holen
	LEFT OUTER JOIN [SpecialPrice] AS SpecialPrice3 WITH (NOLOCK) CROSS JOIN [PriceGroupSign] WITH (NOLOCK) CROSS JOIN [Customer_PriceGroupSign] WITH (NOLOCK)
		ON 
				[SpecialPrice3].[LacsId] = [LinkArticleColorSize].[LinkArticleColorSizeId]
			AND
			    ([SpecialPrice3].[ValidTill] IS NULL OR [SpecialPrice3].[ValidTill] > CURRENT_TIMESTAMP)
			AND
			    ([SpecialPrice3].[ValidFrom] IS NULL OR [SpecialPrice3].[ValidFrom] < CURRENT_TIMESTAMP)
		    AND 
		        [SpecialPrice3].[PriceGroupSignId] = [PriceGroupSign].[PriceGroupSignId]
		    AND
		        [PriceGroupSign].[PriceGroupSignId] = [Customer_PriceGroupSign].[PriceGroupSignId]
			AND
			    [Customer_PriceGroupSign].[CustomerId] = @CustomerId
	LEFT OUTER JOIN [SpecialPrice] AS SpecialPrice4 WITH (NOLOCK) CROSS JOIN [PriceGroupSign] AS PriceGroupSign2 WITH (NOLOCK) CROSS JOIN [Customer_PriceGroupSign] AS Customer_PriceGroupSign2 WITH (NOLOCK)
		ON
				[SpecialPrice4].[LacsId] = [LinkArticleColorSize].[LinkArticleColorSizeId]
			AND
			    ([SpecialPrice4].[ValidTill] IS NULL OR [SpecialPrice4].[ValidTill] > CURRENT_TIMESTAMP)
			AND
			    ([SpecialPrice4].[ValidFrom] IS NULL OR [SpecialPrice4].[ValidFrom] < CURRENT_TIMESTAMP)
		    AND 
		        [SpecialPrice4].[PriceGroupSignId] = PriceGroupSign2.[PriceGroupSignId]
		    AND
		        PriceGroupSign2.[PriceGroupSignId] = Customer_PriceGroupSign2.[PriceGroupSignId]
			AND
			    Customer_PriceGroupSign2.[CustomerId] = @CustomerId
			AND 
			   [SpecialPrice3].[Quantity] < [SpecialPrice4].[Quantity] 
    

    -- VK Preisstaffel bei der Menge aus dem Spezialpreisen
	LEFT OUTER JOIN [Relay] AS SellingPrice3 WITH (NOLOCK)
		ON 
				[SellingPrice3].[TargetId] = [LinkArticleColorSize].[LinkArticleColorSizeId]
			AND
				[SellingPrice3].[IsSellingRelay] = 1
			AND 
				[SellingPrice3].[Quantity] <= COALESCE([SpecialPrice1].[Quantity], [SpecialPrice3].[Quantity], 5000000000)
	LEFT OUTER JOIN [Relay] AS SellingPrice4 WITH (NOLOCK)
		ON
				[SellingPrice4].[TargetId] = [LinkArticleColorSize].[LinkArticleColorSizeId]
			AND
				[SellingPrice4].[IsSellingRelay] = 1
			AND 
				[SellingPrice4].[Quantity] <= COALESCE([SpecialPrice1].[Quantity], [SpecialPrice3].[Quantity], 5000000000)
			AND 
				[SellingPrice3].[Quantity] < [SellingPrice4].[Quantity]

    -- Noch die Artikelgruppen des Artikels dazuladen für den Abgleich bei den Rabatten
    LEFT OUTER JOIN [Article_ProductGroup]
        ON
                [LinkArticleColorSize].[ArticleId] = [Article_ProductGroup].[ArticleId]            
WHERE 
    [Article].[IsBase] = 1 
AND 
    [Article].[IsActive] = 1
AND 
    [Article].[IsTemp] = 0
AND
	[SpecialPrice2].[SpecialPriceId] IS NULL
AND
	[SpecialPrice4].[SpecialPriceId] IS NULL
AND
	[SellingPrice4].[RelayId] IS NULL
AND
    [LinkArticleColorSize].[ArticleId] != 9223372036854775807
AND
    (
        [SpecialPrice1].[Quantity] IS NOT NULL
    OR
        [SellingPrice3].[Quantity] IS NOT NULL
    )";

                    // In the query, SellingPrice3 is the link's selling relay (IsSellingRelay = 1)
                    // with the largest Quantity not above COALESCE of the two special price
                    // quantities, or not above 5000000000 when neither exists. SellingPrice4
                    // excludes smaller tiers the way SpecialPrice2 does. For example, a special
                    // quantity of 250 with relay tiers 1, 100 and 500 selects the 100 tier. A row
                    // is returned only if SpecialPrice1 or SellingPrice3 matched.
                    cmd.Parameters.Add("CustomerId", Devart.Data.SqlServer.SqlType.BigInt).Value = _customerId;

                    using (var reader = cmd.ExecuteSafeReader())
                    {
                        while (reader.Read())
                        {
                            resultRaw.Add(CustomerPriceItem.FetchItem(reader));
                        }
                    }
                }
            }
            Customer customer = Customer.GetCustomer(_customerId);

            var discountList = DiscountList.GetIndentDiscountList(customer.Discounts, DateTime.Today);

            // The product group join yields one row per group of the article, and equal largest
            // quantities also survive side by side, so a link can arrive several times; the checks
            // below collapse these rows.
            foreach (var item in resultRaw)
            {
                // Only rows without a special price quantity get a discount. For the others,
                // DiscountValue stays at its default of 0.
                if (!item.SpecialPriceQuantity.HasValue)
                {
                    var articleGroupList = new List<long>();
                    if (item.ArticleGroupId != null)
                    {
                        articleGroupList.Add(item.ArticleGroupId.Value);
                    }

                    // The discount is looked up with the relay tier quantity and the tier total:
                    // 100 units at 2.50 pass 100 and 250. A row missing either value keeps
                    // DiscountValue 0.
                    if (item.RelayAmountOfUnits != null && item.RelayPrice != null)
                        item.DiscountValue = DiscountList.GetDiscountValue(articleGroupList, item.DiscountArticle, discountList, item.RelayAmountOfUnits.Value,
                        item.RelayAmountOfUnits.Value * item.RelayPrice.Value);
                }

                // The first row seen for a link is kept. A later row with a special price replaces
                // it only when the stored row also has one and the new price is strictly lower, so
                // 9.00 followed by 7.50 leaves 7.50. A later row without a special price replaces
                // it only with a strictly higher DiscountValue, so discounts of 5 and then 8 leave
                // the 8 row.
                if (!_result.ContainsKey(item.LinkArticleColorSizeId))
                {
                    _result.Add(item.LinkArticleColorSizeId, item);
                }
                else if (item.SpecialPricePrice.HasValue)
                {
                    if (item.SpecialPricePrice < _result[item.LinkArticleColorSizeId].SpecialPricePrice
                    && item.SpecialPricePrice.HasValue && _result[item.LinkArticleColorSizeId].SpecialPricePrice.HasValue)
                    {
                        _result[item.LinkArticleColorSizeId] = item;
                    }
                }
                else if (item.DiscountValue > _result[item.LinkArticleColorSizeId].DiscountValue)
                {
                    _result[item.LinkArticleColorSizeId] = item;
                }
            }
        }
    }

    /// <summary>
    /// Serializable, which the command's _result dictionary needs whenever the command passes
    /// through the data portal.
    /// </summary>
    [Serializable]
    public class CustomerPriceItem
    {
        /// <summary>
        /// Maps one query row by ordinal, so columns 0 to 12 must match the SELECT order. The
        /// nullable fields use unboxing casts of GetValue, which require null for SQL NULL and
        /// otherwise a value of exactly long, decimal or bool; any other type throws
        /// InvalidCastException. Column 4 is the article number concatenated with additionalVk, and
        /// column 10 is AllRoundPrice.
        /// </summary>
        public static CustomerPriceItem FetchItem(SafeDataReader reader)
        {
            return new CustomerPriceItem
            {
                LinkArticleColorSizeId = reader.GetInt64(0),
                ColorId = reader.GetInt64(1),
                SizeId = reader.GetInt64(2),
                ArticleId = reader.GetInt64(3),
                ArticleCombinationNumber = reader.GetString(4),
                SpecialPriceQuantity = (long?)reader.GetValue(5),
                SpecialPricePrice = (decimal?)reader.GetValue(6),
                SpecialPriceIsCompletePrice = (bool?)reader.GetValue(7),
                RelayAmountOfUnits = (long?)reader.GetValue(8),
                RelayPrice = (decimal?)reader.GetValue(9),
                RelayIsCompletePrice = (bool?)reader.GetValue(10),
                ArticleGroupId = (long?)reader.GetValue(11),
                DiscountArticle = reader.GetBoolean(12),
            };
        }

        public long? ArticleGroupId { get; set; }

        public bool? RelayIsCompletePrice { get; set; }
        public decimal? RelayPrice { get; set; }
        public long? RelayAmountOfUnits { get; set; }

        public bool? SpecialPriceIsCompletePrice { get; set; }
        public decimal? SpecialPricePrice { get; set; }
        public long? SpecialPriceQuantity { get; set; }

        public string ArticleCombinationNumber { get; set; }
        public long ArticleId { get; set; }
        public long SizeId { get; set; }
        public long ColorId { get; set; }
        
        public long LinkArticleColorSizeId { get; set; }
        
        /// <summary>
        /// Computed in DataPortal_Execute rather than read from the query, and compared between
        /// duplicate rows of the same link.
        /// </summary>
        public decimal DiscountValue { get; set; }
        public bool DiscountArticle { get; set; }
    }
}
