/*
 * Holds one row of the purchase turnover statistic: per article variant, the ordered quantity and
 * buying cost, root-data unit prices and the supplier name. The list type in this document creates
 * each instance through FetchObject, which hands the open reader to the CSLA data portal. The
 * portal then calls Child_Fetch, which copies the current row's twelve columns by position into
 * the registered properties. The column order read here must stay in step with the SELECT list
 * built by the list's query, or values land in the wrong properties.
 */
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using System;
using System.Data;
using System.Linq.Expressions;

namespace Beldelin.PromotionalOffice.Library.Models.StatisticManagement
{
    /// <summary>
    /// CSLA business object whose values are all registered managed properties, so state lives in
    /// the field manager rather than in backing fields and travels with the object across the data
    /// portal.
    /// </summary>
    [Serializable]
    public class TurnoverOnArticlePurchaseOrderItem : DisposableBusinessBase<TurnoverOnArticlePurchaseOrderItem>
    {
        #region Properties

        #region ArticleId

        private static readonly PropertyInfo<Int64> ArticleIdProperty = RegisterProperty<Int64>(expression: (p) => p.ArticleId);

        public Int64 ArticleId
        {
            get { return GetProperty(ArticleIdProperty); }
            set { SetProperty(ArticleIdProperty, value); }
        }

        #endregion ArticleId.

        #region Quantity

        /// <summary>
        /// Built from two reader columns through QuantitySqlConverter: the summed amount and the
        /// unit the query picks with MAX.
        /// </summary>
        private static readonly PropertyInfo<Quantity> QuantityProperty = RegisterProperty<Quantity>(expression: (p) => p.Quantity);

        public Quantity Quantity
        {
            get { return GetProperty(QuantityProperty); }
            set { SetProperty(QuantityProperty, value); }
        }

        #endregion Quantity.

        #region ArticleName

        private static readonly PropertyInfo<String> ArticleNameProperty = RegisterProperty<String>(expression: (p) => p.ArticleName);

        public String ArticleName
        {
            get { return GetProperty(ArticleNameProperty); }
            set { SetProperty(ArticleNameProperty, value); }
        }

        #endregion ArticleName.

        #region BuyingPricePosition

        /// <summary>
        /// Total buying cost for the row. The query adds, for each order position, BuyingPriceTotal
        /// times the order's CurrencyFactor divided by the base quantity amount, so a position with
        /// total 50, factor 1.2 and base 10 adds 6.
        /// </summary>
        private static readonly PropertyInfo<Decimal> BuyingPricePositionProperty = RegisterProperty<Decimal>(expression: (p) => p.BuyingPricePosition);

        public Decimal BuyingPricePosition
        {
            get { return GetProperty(BuyingPricePositionProperty); }
            set { SetProperty(BuyingPricePositionProperty, value); }
        }

        #endregion BuyingPricePosition.

        #region ArticleNumber

        private static readonly PropertyInfo<String> ArticleNumberProperty = RegisterProperty<String>(expression: (p) => p.ArticleNumber);

        public String ArticleNumber
        {
            get { return GetProperty(ArticleNumberProperty); }
            set { SetProperty(ArticleNumberProperty, value); }
        }

        #endregion ArticleNumber.

        #region BuyingPriceFromRootDataForOnePice

        /// <summary>
        /// Highest single-piece buying price from root data for this variant, already multiplied by
        /// the currency's buying factor in the query; zero when none exists, since the safe reader
        /// turns null into a default.
        /// </summary>
        private static readonly PropertyInfo<Decimal> BuyingPriceFromRootDataForOnePiceProperty = RegisterProperty<Decimal>(expression: (p) => p.BuyingPriceFromRootDataForOnePice);

        public Decimal BuyingPriceFromRootDataForOnePice
        {
            get { return GetProperty(BuyingPriceFromRootDataForOnePiceProperty); }
            set { SetProperty(BuyingPriceFromRootDataForOnePiceProperty, value); }
        }

        #endregion BuyingPriceFromRootDataForOnePice.

        #region SellingPriceFromRootDataForOnePice

        /// <summary>
        /// Highest single-piece selling price from root data for this variant, read with no
        /// currency factor applied.
        /// </summary>
        private static readonly PropertyInfo<Decimal> SellingPriceFromRootDataForOnePiceProperty = RegisterProperty<Decimal>(expression: (p) => p.SellingPriceFromRootDataForOnePice);

        public Decimal SellingPriceFromRootDataForOnePice
        {
            get { return GetProperty(SellingPriceFromRootDataForOnePiceProperty); }
            set { SetProperty(SellingPriceFromRootDataForOnePiceProperty, value); }
        }

        #endregion SellingPriceFromRootDataForOnePice.

        #region SizeId

        private static readonly PropertyInfo<Int64> SizeIdProperty = RegisterProperty<Int64>(expression: (p) => p.SizeId);

        public Int64 SizeId
        {
            get { return GetProperty(SizeIdProperty); }
            set { SetProperty(SizeIdProperty, value); }
        }

        #endregion SizeId.

        #region ColorId

        private static readonly PropertyInfo<Int64> ColorIdProperty = RegisterProperty<Int64>(expression: (p) => p.ColorId);

        public Int64 ColorId
        {
            get { return GetProperty(ColorIdProperty); }
            set { SetProperty(ColorIdProperty, value); }
        }

        #endregion ColorId.

        #region LinkArticleColorSizeId

        /// <summary>
        /// Grouping key of the query, but rows are unique only together with the supplier and
        /// base-quantity keys, so the same value can appear on more than one row.
        /// </summary>
        private static readonly PropertyInfo<Int64> LinkArticleColorSizeIdProperty = RegisterProperty<Int64>(expression: (p) => p.LinkArticleColorSizeId);

        public Int64 LinkArticleColorSizeId
        {
            get { return GetProperty(LinkArticleColorSizeIdProperty); }
            set { SetProperty(LinkArticleColorSizeIdProperty, value); }
        }

        #endregion LinkArticleColorSizeId.

        #region SupplierName

        /// <summary>
        /// Produced by a database function from the order's reference type and target; orders from
        /// different suppliers give separate rows for the same variant.
        /// </summary>
        private static readonly PropertyInfo<String> SupplierNameProperty = RegisterProperty<String>(expression: (p) => p.SupplierName);

        public String SupplierName
        {
            get { return GetProperty(SupplierNameProperty); }
            set { SetProperty(SupplierNameProperty, value); }
        }

        #endregion SupplierName.

        #endregion Properties.

        #region Child_Fetch

        /// <summary>
        /// Expects the reader to sit on a row already; the list advances it with Read before each
        /// call, and this method only consumes the current row.
        /// </summary>
        public static TurnoverOnArticlePurchaseOrderItem FetchObject(SafeDataReader dr)
        {
            return DataPortal.FetchChild<TurnoverOnArticlePurchaseOrderItem>(dr);
        }

        /// <summary>
        /// Called by the data portal as the child-fetch handler for FetchObject, not directly.
        /// Reads by ordinal, so renaming SQL aliases has no effect but reordering the selected
        /// columns does.
        /// </summary>
        private void Child_Fetch(SafeDataReader dr)
        {
            // Skips the authorization and business-rule checks that SetProperty would otherwise
            // run on each assignment during loading.
            using (BypassPropertyChecks)
            {
                ArticleId = dr.GetInt64(0);
                // Columns 1 and 2 hold the summed quantity amount and its unit.
                Quantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 1, 2);
                BuyingPricePosition = dr.GetDecimal(3);
                ColorId = dr.GetInt64(4);
                SizeId = dr.GetInt64(5);
                LinkArticleColorSizeId = dr.GetInt64(6);
                ArticleName = dr.GetString(7);
                // The query selects the root selling price at 8 and the root buying price at 9, so
                // these two indexes are swapped relative to the property order.
                BuyingPriceFromRootDataForOnePice = dr.GetDecimal(9);
                SellingPriceFromRootDataForOnePice = dr.GetDecimal(8);
                ArticleNumber = dr.GetString(10);
                SupplierName = dr.GetString(11);
            }
        }
        #endregion Child_Fetch.
    }
}
