/*
 * Holds one aggregated row of the article turnover statistic. For one article, colour and size
 * combination it carries the summed invoiced quantity, the total buying and selling amounts,
 * reference unit prices, and descriptive article and supplier data. Instances are built only from
 * an open SafeDataReader: FetchObject hands the reader to the CSLA data portal as a child fetch,
 * and the portal runs Child_Fetch to copy the current row's columns by position into the
 * registered properties. The caller must position the reader on a row and owns advancing and
 * disposing it.
 */
using Csla;
using Beldelin.PromotionalOffice.Common;
using Csla.Data;
using System;
using System.Data;

namespace Beldelin.PromotionalOffice.Library.Models.StatisticManagement
{
    /// <summary>
    /// Each property is a CSLA managed property backed by a static PropertyInfo registration, so
    /// its value lives in the framework's field manager rather than in an ordinary field and
    /// setting it marks the object as changed.
    /// </summary>
    [Serializable]
    public class TurnoverOnArticleInvoiceItem : DisposableBusinessBase<TurnoverOnArticleInvoiceItem>
    {
        #region Business Methods

        private static readonly PropertyInfo<long> ArticleIdProperty = RegisterProperty<long>(p => p.ArticleId);

        public long ArticleId
        {
            get { return GetProperty<long>(ArticleIdProperty); }
            set { SetProperty<long>(ArticleIdProperty, value); }
        }

        /// <summary>
        /// Summed invoiced quantity of the group, with the amount and the unit read together from
        /// two reader columns.
        /// </summary>
        private static readonly PropertyInfo<Quantity> QuantityProperty = RegisterProperty<Quantity>(p => p.Quantity);

        public Quantity Quantity
        {
            get { return GetProperty<Quantity>(QuantityProperty); }
            set { SetProperty<Quantity>(QuantityProperty, value); }
        }

        private static readonly PropertyInfo<string> ArticleNameProperty = RegisterProperty<string>(p => p.ArticleName);

        public string ArticleName
        {
            get { return GetProperty<string>(ArticleNameProperty); }
            set { SetProperty<string>(ArticleNameProperty, value); }
        }

        /// <summary>
        /// Total buying amount for the whole group, already scaled by currency factor and base
        /// quantity in the query, not a unit price.
        /// </summary>
        private static readonly PropertyInfo<decimal> BuyingPricePositionProperty = RegisterProperty<decimal>(p => p.BuyingPricePosition);

        public decimal BuyingPricePosition
        {
            get { return GetProperty<decimal>(BuyingPricePositionProperty); }
            set { SetProperty<decimal>(BuyingPricePositionProperty, value); }
        }

        /// <summary>
        /// Total selling amount after discount for the whole group, scaled to the invoiced quantity
        /// in the same way.
        /// </summary>
        private static readonly PropertyInfo<decimal> SellingPricePositionProperty = RegisterProperty<decimal>(p => p.SellingPricePosition);

        public decimal SellingPricePosition
        {
            get { return GetProperty<decimal>(SellingPricePositionProperty); }
            set { SetProperty<decimal>(SellingPricePositionProperty, value); }
        }

        private static readonly PropertyInfo<Quantity> SellingPriceBaseQuantityProperty = RegisterProperty<Quantity>(p => p.SellingPriceBaseQuantity);

        public Quantity SellingPriceBaseQuantity
        {
            get { return GetProperty<Quantity>(SellingPriceBaseQuantityProperty); }
            set { SetProperty<Quantity>(SellingPriceBaseQuantityProperty, value); }
        }

        private static readonly PropertyInfo<string> ArticleNumberProperty = RegisterProperty<string>(p => p.ArticleNumber);

        public string ArticleNumber
        {
            get { return GetProperty<string>(ArticleNumberProperty); }
            set { SetProperty<string>(ArticleNumberProperty, value); }
        }

        private static readonly PropertyInfo<string> MyArticleNumberProperty = RegisterProperty<string>(p => p.MyArticleNumber);

        public string MyArticleNumber
        {
            get { return GetProperty<string>(MyArticleNumberProperty); }
            set { SetProperty<string>(MyArticleNumberProperty, value); }
        }

        /// <summary>
        /// Reference price for a quantity of one, taken from the buying relay data; it is 0 when no
        /// relay matches, because the outer-joined column is then NULL and SafeDataReader returns
        /// the default.
        /// </summary>
        private static readonly PropertyInfo<decimal> BuyingPriceFromRootDataForOnePiceProperty = RegisterProperty<decimal>(p => p.BuyingPriceFromRootDataForOnePice);

        public decimal BuyingPriceFromRootDataForOnePice
        {
            get { return GetProperty<decimal>(BuyingPriceFromRootDataForOnePiceProperty); }
            set { SetProperty<decimal>(BuyingPriceFromRootDataForOnePiceProperty, value); }
        }

        private static readonly PropertyInfo<decimal> SellingPriceFromRootDataForOnePiceProperty = RegisterProperty<decimal>(p => p.SellingPriceFromRootDataForOnePice);

        public decimal SellingPriceFromRootDataForOnePice
        {
            get { return GetProperty<decimal>(SellingPriceFromRootDataForOnePiceProperty); }
            set { SetProperty<decimal>(SellingPriceFromRootDataForOnePiceProperty, value); }
        }

        private static readonly PropertyInfo<long> SizeIdProperty = RegisterProperty<long>(p => p.SizeId);

        public long SizeId
        {
            get { return GetProperty<long>(SizeIdProperty); }
            set { SetProperty<long>(SizeIdProperty, value); }
        }

        private static readonly PropertyInfo<long> ColorIdProperty = RegisterProperty<long>(p => p.ColorId);

        public long ColorId
        {
            get { return GetProperty<long>(ColorIdProperty); }
            set { SetProperty<long>(ColorIdProperty, value); }
        }

        private static readonly PropertyInfo<long> LinkArticleColorSizeIdProperty = RegisterProperty<long>(p => p.LinkArticleColorSizeId);

        public long LinkArticleColorSizeId
        {
            get { return GetProperty<long>(LinkArticleColorSizeIdProperty); }
            set { SetProperty<long>(LinkArticleColorSizeIdProperty, value); }
        }

        private static readonly PropertyInfo<string> SupplierNameProperty = RegisterProperty<string>(p => p.SupplierName);

        public string SupplierName
        {
            get { return GetProperty<string>(SupplierNameProperty); }
            set { SetProperty<string>(SupplierNameProperty, value); }
        }

        private static readonly PropertyInfo<decimal> SaleTaxPercentProperty = RegisterProperty<decimal>(p => p.SaleTaxPercent);

        public decimal SaleTaxPercent
        {
            get { return GetProperty<decimal>(SaleTaxPercentProperty); }
            set { SetProperty<decimal>(SaleTaxPercentProperty, value); }
        }

        #endregion Business Methods

        #region Factory Methods

        /// <summary>
        /// Calls DataPortal.FetchChild, which creates the object as a child and invokes the private
        /// Child_Fetch with the same reader; only the current row is read and Read is never called
        /// here.
        /// </summary>
        public static TurnoverOnArticleInvoiceItem FetchObject(SafeDataReader dr) { return DataPortal.FetchChild<TurnoverOnArticleInvoiceItem>(dr); }

        #endregion Factory Methods

        #region Data Access

        private void Child_Fetch(SafeDataReader dr)
        {
            // Lets the setters store values without running authorization and business rule checks
            // while the object is loaded from the database.
            using (BypassPropertyChecks)
            {
                // Column indexes follow the select list of the turnover query in
                // TurnoverOnArticleInvoiceList, so any change to the column order there must be
                // matched here.
                this.ArticleId = dr.GetInt64(0);
                // Columns 1 and 2 hold the summed quantity amount and its unit, and
                // QuantitySqlConverter combines them into one Quantity value.
                this.Quantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 1, 2);
                this.BuyingPricePosition = dr.GetDecimal(3);

                this.ColorId = dr.GetInt64(4);
                this.SizeId = dr.GetInt64(5);
                this.LinkArticleColorSizeId = dr.GetInt64(6);
                // The name comes from an outer join, so with no matching language row the column
                // is NULL and SafeDataReader yields an empty string instead of throwing.
                this.ArticleName = dr.GetString(7);

                // These two are assigned out of column order: column 9 holds the buying reference
                // price and column 8 the selling one, matching the query's select order.
                this.BuyingPriceFromRootDataForOnePice = dr.GetDecimal(9);
                this.SellingPriceFromRootDataForOnePice = dr.GetDecimal(8);

                this.SellingPricePosition = dr.GetDecimal(10);
                // Columns 11 and 12 hold the base quantity amount and unit that the selling price
                // refers to.
                this.SellingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 11, 12);

                this.ArticleNumber = dr.GetString(13);
                this.MyArticleNumber = dr.GetString(14);
                this.SupplierName = dr.GetString(15);

                // Column 16 is the invoice position's SalePercent.
                this.SaleTaxPercent = dr.GetDecimal(16);
            }
        }

        #endregion Data Access
    }
}
