/*
 * Holds one aggregated row of the tender turnover statistic: per article, color and size, the
 * summed quantity, buying and selling totals, root-data unit prices and descriptive text. The
 * list's Fetch loop advances the reader and then calls FetchObject, which hands the current row to
 * Child_Fetch through the CSLA data portal. Child_Fetch reads every column by ordinal, so the
 * property mapping depends on the exact SELECT column order of the list's query.
 */
using System;
using System.Text;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Csla.Data;
using System.Data;

namespace Beldelin.PromotionalOffice.Library.Models.StatisticManagement
{
    /// <summary>
    /// Serializable so the CSLA data portal can move the fetched object; the class defines no save
    /// methods of its own and is only filled from a reader.
    /// </summary>
    [Serializable]
    public class TurnoverOnArticleTenderItem : DisposableBusinessBase<TurnoverOnArticleTenderItem>
    {

        #region Properties

        private static readonly PropertyInfo<Int64> ArticleIdProperty = RegisterProperty<Int64>(p => p.ArticleId);
        public Int64 ArticleId
        {
            get { return GetProperty(ArticleIdProperty); }
            set { SetProperty(ArticleIdProperty, value); }
        }

        /// <summary>
        /// Total amount of all grouped tender positions, paired with the largest unit value among
        /// them, as the query sums column 1 and takes MAX of column 2.
        /// </summary>
        private static readonly PropertyInfo<Quantity> QuantityProperty = RegisterProperty<Quantity>(p => p.Quantity);
        public Quantity Quantity
        {
            get { return GetProperty(QuantityProperty); }
            set { SetProperty(QuantityProperty, value); }
        }

        private static readonly PropertyInfo<string> ArticleNameProperty = RegisterProperty<string>(p => p.ArticleName);
        public string ArticleName
        {
            get { return GetProperty(ArticleNameProperty); }
            set { SetProperty(ArticleNameProperty, value); }
        }

        /// <summary>
        /// Sum over the grouped positions of buying price times supplier currency factor times
        /// quantity over buying base quantity; e.g. price 4, factor 1.1, 50 pieces on a base of 10
        /// gives 4 × 1.1 × 5 = 22.
        /// </summary>
        private static readonly PropertyInfo<Decimal> BuyingPricePositionProperty = RegisterProperty<Decimal>(p => p.BuyingPricePosition);
        public Decimal BuyingPricePosition
        {
            get { return GetProperty(BuyingPricePositionProperty); }
            set { SetProperty(BuyingPricePositionProperty, value); }
        }

        /// <summary>
        /// Discounted selling total of the group, computed in the query; positions whose selling
        /// price is 0 add nothing to it.
        /// </summary>
        private static readonly PropertyInfo<Decimal> SellingPricePositionProperty = RegisterProperty<Decimal>(p => p.SellingPricePosition);
        public Decimal SellingPricePosition
        {
            get { return GetProperty(SellingPricePositionProperty); }
            set { SetProperty(SellingPricePositionProperty, value); }
        }

        /// <summary>
        /// Base quantity the selling price refers to; it is a grouping key, so positions with
        /// different bases end up in separate rows.
        /// </summary>
        private static readonly PropertyInfo<Quantity> SellingPriceBaseQuantityProperty = RegisterProperty<Quantity>(p => p.SellingPriceBaseQuantity);
        public Quantity SellingPriceBaseQuantity
        {
            get { return GetProperty(SellingPriceBaseQuantityProperty); }
            set { SetProperty(SellingPriceBaseQuantityProperty, value); }
        }

        private static readonly PropertyInfo<String> ArticleNumberProperty = RegisterProperty<String>(p => p.ArticleNumber);
        public String ArticleNumber
        {
            get { return GetProperty(ArticleNumberProperty); }
            set { SetProperty(ArticleNumberProperty, value); }
        }

        private static readonly PropertyInfo<String> MyArticleNumberProperty = RegisterProperty<String>(p => p.MyArticleNumber);
        public String MyArticleNumber
        {
            get { return GetProperty(MyArticleNumberProperty); }
            set { SetProperty(MyArticleNumberProperty, value); }
        }

        /// <summary>
        /// Highest buying price, scaled by the currency buying factor, among buying relays for
        /// quantity 1 that target this LinkArticleColorSizeId; 0 when no relay matches, because
        /// SafeDataReader returns defaults for nulls.
        /// </summary>
        private static readonly PropertyInfo<Decimal> BuyingPriceFromRootDataForOnePiceProperty = RegisterProperty<Decimal>(p => p.BuyingPriceFromRootDataForOnePice);
        public Decimal BuyingPriceFromRootDataForOnePice
        {
            get { return GetProperty(BuyingPriceFromRootDataForOnePiceProperty); }
            set { SetProperty(BuyingPriceFromRootDataForOnePiceProperty, value); }
        }

        /// <summary>
        /// Highest selling relay price for quantity 1 on the same LinkArticleColorSizeId, or 0 when
        /// there is none.
        /// </summary>
        private static readonly PropertyInfo<Decimal> SellingPriceFromRootDataForOnePiceProperty = RegisterProperty<Decimal>(p => p.SellingPriceFromRootDataForOnePice);
        public Decimal SellingPriceFromRootDataForOnePice
        {
            get { return GetProperty(SellingPriceFromRootDataForOnePiceProperty); }
            set { SetProperty(SellingPriceFromRootDataForOnePiceProperty, value); }
        }

        private static readonly PropertyInfo<Int64> SizeIdProperty = RegisterProperty<Int64>(p => p.SizeId);
        public Int64 SizeId
        {
            get { return GetProperty(SizeIdProperty); }
            set { SetProperty(SizeIdProperty, value); }
        }

        private static readonly PropertyInfo<Int64> ColorIdProperty = RegisterProperty<Int64>(p => p.ColorId);
        public Int64 ColorId
        {
            get { return GetProperty(ColorIdProperty); }
            set { SetProperty(ColorIdProperty, value); }
        }

        private static readonly PropertyInfo<Int64> LinkArticleColorSizeIdProperty = RegisterProperty<Int64>(p => p.LinkArticleColorSizeId);
        public Int64 LinkArticleColorSizeId
        {
            get { return GetProperty(LinkArticleColorSizeIdProperty); }
            set { SetProperty(LinkArticleColorSizeIdProperty, value); }
        }

        private static readonly PropertyInfo<String> SupplierNameProperty = RegisterProperty<String>(p => p.SupplierName);
        public String SupplierName
        {
            get { return GetProperty(SupplierNameProperty); }
            set { SetProperty(SupplierNameProperty, value); }
        }

        /// <summary>
        /// Read from the SalePercent column of the position, which is also part of the grouping
        /// key.
        /// </summary>
        private static readonly PropertyInfo<Decimal> SaleTaxPercentProperty = RegisterProperty<Decimal>(p => p.SaleTaxPercent);
        public Decimal SaleTaxPercent
        {
            get { return GetProperty(SaleTaxPercentProperty); }
            set { SetProperty(SaleTaxPercentProperty, value); }
        }

        #endregion


        #region Factory Methods

        /// <summary>
        /// The caller must already have positioned the reader on a row; FetchChild creates the
        /// child instance and passes the reader on to Child_Fetch.
        /// </summary>
        public static TurnoverOnArticleTenderItem FetchObject(SafeDataReader dr)
        {
            return DataPortal.FetchChild<TurnoverOnArticleTenderItem>(dr);
        }

        #endregion


        #region Data Access

        private void Child_Fetch(SafeDataReader dr)
        {
            // BypassPropertyChecks lets the setters store values without running authorization or
            // business rules while the object is being loaded.
            using (BypassPropertyChecks)
            {
                this.ArticleId = dr.GetInt64(0);
                // Amount comes from ordinal 1 and unit from ordinal 2 of the query.
                this.Quantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 1, 2);
                this.BuyingPricePosition = dr.GetDecimal(3);
                this.ColorId = dr.GetInt64(4);
                this.SizeId = dr.GetInt64(5);
                this.LinkArticleColorSizeId = dr.GetInt64(6);
                // The name comes from a left join on the requested language, so an article with no
                // name in that language yields a null, which SafeDataReader reads as an empty
                // string.
                this.ArticleName = dr.GetString(7);
                // Ordinal 9 is the root buying price and 8 the root selling price, so these two
                // reads run against the column order; swapping the ordinals would swap the prices.
                this.BuyingPriceFromRootDataForOnePice = dr.GetDecimal(9);
                this.SellingPriceFromRootDataForOnePice = dr.GetDecimal(8);
                this.SellingPricePosition = dr.GetDecimal(10);
                this.SellingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 11, 12);
                this.ArticleNumber = dr.GetString(13);
                this.MyArticleNumber = dr.GetString(14);
                this.SupplierName = dr.GetString(15);
                this.SaleTaxPercent = dr.GetDecimal(16);
            }
        }

        #endregion
    }
}
