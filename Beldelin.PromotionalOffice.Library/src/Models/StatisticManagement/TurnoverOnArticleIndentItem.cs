/*
 * Holds one row of the article turnover statistic: one article variant's summed quantity, its
 * summed buying and selling totals, per-piece master-data prices and descriptive texts. Each value
 * lives in a CSLA managed property, registered once per type and read or written through
 * GetProperty and SetProperty. Items are built only through FetchObject, which hands the current
 * reader row to the data portal, which in turn calls Child_Fetch. Child_Fetch reads every column
 * by ordinal, so the column order of the query that produces the reader is part of this class's
 * contract.
 */
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.StatisticManagement
{
    [System.Serializable]
    public class TurnoverOnArticleIndentItem : DisposableBusinessBase<TurnoverOnArticleIndentItem>
    {
        #region BusinessPropertys

        #region ArticleId

        /// <summary>
        /// The registration lambda binds the property name to this PropertyInfo; each of the static
        /// fields below follows the same pattern.
        /// </summary>
        private static readonly PropertyInfo<long> ArticleIdProperty = RegisterProperty<long>(p => p.ArticleId);

        /// <summary>
        /// Gets or sets the Id of the article.
        /// </summary>
        public long ArticleId
        {
            get { return this.GetProperty(ArticleIdProperty); }
            set { this.SetProperty(ArticleIdProperty, value); }
        }

        #endregion

        #region Quantity

        /// <summary>
        /// Total ordered amount of the variant and its unit, built from the summed amount and the
        /// highest unit found among the grouped positions.
        /// </summary>
        private static readonly PropertyInfo<Quantity> QuantityProperty = RegisterProperty<Quantity>(p => p.Quantity);

        /// <summary>
        /// Gets or sets the quantity.
        /// </summary>
        public Quantity Quantity
        {
            get { return this.GetProperty(QuantityProperty); }
            set { this.SetProperty(QuantityProperty, value); }
        }

        #endregion

        #region ArticleName

        private static readonly PropertyInfo<string> ArticleNameProperty = RegisterProperty<string>(p => p.ArticleName);

        /// <summary>
        /// Gets or sets the ArticleName
        /// </summary>
        public string ArticleName
        {
            get { return this.GetProperty(ArticleNameProperty); }
            set { this.SetProperty(ArticleNameProperty, value); }
        }

        #endregion

        #region BuyingPricePosition

        /// <summary>
        /// Total buying cost of the variant. The query computes it as buying price times currency
        /// factor times quantity divided by buying base quantity, so a price of 2 per 10 pieces,
        /// factor 1 and 50 pieces gives 10.
        /// </summary>
        private static readonly PropertyInfo<decimal> BuyingPricePositionProperty = RegisterProperty<decimal>(p => p.BuyingPricePosition);

        /// <summary>
        /// Gets or sets the BuyingPricePosition
        /// </summary>
        public decimal BuyingPricePosition
        {
            get { return this.GetProperty(BuyingPricePositionProperty); }
            set { this.SetProperty(BuyingPricePositionProperty, value); }
        }

        #endregion

        #region SellingPricePosition

        /// <summary>
        /// Total selling revenue after discount, scaled by quantity over selling base quantity. For
        /// example, a price of 10 per piece with a 20 percent discount and 3 pieces gives 24, while
        /// a position with a selling price of 0 adds 0.
        /// </summary>
        private static readonly PropertyInfo<decimal> SellingPricePositionProperty = RegisterProperty<decimal>(p => p.SellingPricePosition);

        /// <summary>
        /// Gets or sets the SellingPricePosition
        /// </summary>
        public decimal SellingPricePosition
        {
            get { return this.GetProperty(SellingPricePositionProperty); }
            set { this.SetProperty(SellingPricePositionProperty, value); }
        }

        #endregion

        #region SellingPriceBaseQuantity

        /// <summary>
        /// Base quantity the selling price refers to. It is part of the grouping key, so positions
        /// with different base quantities produce separate items.
        /// </summary>
        private static readonly PropertyInfo<Quantity> SellingPriceBaseQuantityProperty = RegisterProperty<Quantity>(p => p.SellingPriceBaseQuantity);

        /// <summary>
        /// Gets or sets the SellingPriceBaseQuantity.
        /// </summary>
        public Quantity SellingPriceBaseQuantity
        {
            get { return this.GetProperty(SellingPriceBaseQuantityProperty); }
            set { this.SetProperty(SellingPriceBaseQuantityProperty, value); }
        }

        #endregion

        #region ArticleNumber

        private static readonly PropertyInfo<string> ArticleNumberProperty = RegisterProperty<string>(p => p.ArticleNumber);

        /// <summary>
        /// Gets or sets the ArticleNumber
        /// </summary>
        public string ArticleNumber
        {
            get { return GetProperty(ArticleNumberProperty); }
            set { SetProperty(ArticleNumberProperty, value); }
        }

        #endregion ArticleNumber

        # region MyArticleNumber

        private static readonly PropertyInfo<string> MyArticleNumberProperty =
            RegisterProperty<string>(p => p.MyArticleNumber);
        public string MyArticleNumber
        {
            get { return GetProperty(MyArticleNumberProperty); }
            set { SetProperty(MyArticleNumberProperty, value); }
        }
        # endregion

        # region BuyingPriceFromRootDataForOnePice

        /// <summary>
        /// Per-piece buying price from master data entries with quantity 1, multiplied by the
        /// currency buying factor. The highest value is used when several entries match.
        /// </summary>
        private static readonly PropertyInfo<decimal> BuyingPriceFromRootDataForOnePiceProperty =
            RegisterProperty<decimal>(p => p.BuyingPriceFromRootDataForOnePice);
        public decimal BuyingPriceFromRootDataForOnePice
        {
            get { return GetProperty(BuyingPriceFromRootDataForOnePiceProperty); }
            set { SetProperty(BuyingPriceFromRootDataForOnePiceProperty, value); }
        }
        # endregion

        # region SellingPriceFromRootDataForOnePice

        /// <summary>
        /// Per-piece selling price from master data entries with quantity 1. The highest value is
        /// used when several entries match.
        /// </summary>
        private static readonly PropertyInfo<decimal> SellingPriceFromRootDataForOnePiceProperty =
            RegisterProperty<decimal>(p => p.SellingPriceFromRootDataForOnePice);
        public decimal SellingPriceFromRootDataForOnePice
        {
            get { return GetProperty(SellingPriceFromRootDataForOnePiceProperty); }
            set { SetProperty(SellingPriceFromRootDataForOnePiceProperty, value); }
        }
        # endregion

        # region SizeIDProperty

        private static readonly PropertyInfo<long> SizeIdProperty = RegisterProperty<long>(p => p.SizeId);
        /// <summary>
        /// Id of the size
        /// </summary>
        public long SizeId
        {
            get { return GetProperty(SizeIdProperty); }
            set { SetProperty(SizeIdProperty, value); }
        }
        # endregion

        # region ColorIDProperty

        private static readonly PropertyInfo<long> ColorIdProperty = RegisterProperty<long>(p => p.ColorId);
        /// <summary>
        /// Id of the color
        /// </summary>
        public long ColorId
        {
            get { return GetProperty(ColorIdProperty); }
            set { SetProperty(ColorIdProperty, value); }
        }
        # endregion

        # region LinkArticleColorSizeIdProperty

        private static readonly PropertyInfo<long> LinkArticleColorSizeIdProperty =
            RegisterProperty<long>(p => p.LinkArticleColorSizeId);
        /// <summary>
        /// Id of the LinkArticleColorSize
        /// </summary>
        public long LinkArticleColorSizeId
        {
            get { return GetProperty(LinkArticleColorSizeIdProperty); }
            set { SetProperty(LinkArticleColorSizeIdProperty, value); }
        }
        # endregion

        # region SupplierName

        private static readonly PropertyInfo<string> SupplierNameProperty = RegisterProperty<string>(p => p.SupplierName);
        /// <summary>
        /// Gets or sets the NameSupplier
        /// </summary>
        public string SupplierName
        {
            get { return GetProperty(SupplierNameProperty); }
            set { SetProperty(SupplierNameProperty, value); }
        }

        # endregion

        # region SaleTaxPercent

        private static readonly PropertyInfo<decimal> SaleTaxPercentProperty = RegisterProperty<decimal>(p => p.SaleTaxPercent);
        /// <summary>
        /// Gets or sets the SaleTaxPercent
        /// </summary>
        public decimal SaleTaxPercent
        {
            get { return GetProperty(SaleTaxPercentProperty); }
            set { SetProperty(SaleTaxPercentProperty, value); }
        }
        #endregion



        #endregion

        #region Fetch Method's

        /// <summary>
        /// Must be called with the reader already positioned on a row, since it reads the current
        /// row and does not advance the reader.
        /// </summary>
        public static TurnoverOnArticleIndentItem FetchObject(SafeDataReader dr)
        {
            return DataPortal.FetchChild<TurnoverOnArticleIndentItem>(dr);
        }

        private void Child_Fetch(SafeDataReader dr)
        {

            // Suppresses rule and authorization processing while loading, so that setting many
            // properties from stored data does not run validation for each assignment.
            using (BypassPropertyChecks)
            {
                this.ArticleId = dr.GetInt64(0);
                // Amount and unit arrive as two adjacent columns and are combined into one
                // Quantity.
                this.Quantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 1, 2);
                this.BuyingPricePosition = dr.GetDecimal(3);
                this.ColorId = dr.GetInt64(4);
                this.SizeId = dr.GetInt64(5);
                this.LinkArticleColorSizeId = dr.GetInt64(6);
                // The name comes from an outer join, so an article without a text in the requested
                // language yields an empty string rather than null, because SafeDataReader maps
                // database nulls to defaults.
                this.ArticleName = dr.GetString(7);
                // Ordinal 9 holds the buying price and ordinal 8 the selling price, in the order
                // the query selects them. Both come from outer joins, so a variant without master
                // data reads as 0.
                this.BuyingPriceFromRootDataForOnePice = dr.GetDecimal(9);
                this.SellingPriceFromRootDataForOnePice = dr.GetDecimal(8);
                this.SellingPricePosition = dr.GetDecimal(10);
                // Ordinals 11 and 12 hold the selling base quantity amount and unit.
                this.SellingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 11, 12);

                this.ArticleNumber = dr.GetString(13);
                this.MyArticleNumber = dr.GetString(14);
                this.SupplierName = dr.GetString(15);

                // Ordinal 16 is the last column of the query's select list. Any column added to
                // the query must keep the ordinals above in step.
                this.SaleTaxPercent = dr.GetDecimal(16);
            }
        }

        #endregion

    }
}
