/*
 * Holds one row of a customer's special prices for display in a dialog: the customer, the article
 * with its colour and size, the price type, the unit amount, the price, the validity dates and the
 * article texts. Fetch runs a CSLA child fetch, which calls Child_Fetch to copy the reader's
 * current row into the properties by column position. Each property is backed by a static
 * PropertyInfo, so its value lives in CSLA's field manager rather than in a plain field. The
 * caller owns the reader and must have positioned it on a row first.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.DialogModels.SpecialPrices
{
    [Serializable]
    public class SpecialPriceForCustomerDialogItem : BusinessBase<SpecialPriceForCustomerDialogItem>
    {
        /// <summary>
        /// Does not advance the reader; the list's loop calls Read before each call, so one call
        /// yields one object for the current row.
        /// </summary>
        public static SpecialPriceForCustomerDialogItem Fetch(Csla.Data.SafeDataReader reader)
        {
            return DataPortal.FetchChild<SpecialPriceForCustomerDialogItem>(reader);
        }

        /// <summary>
        /// Invoked by the data portal for FetchChild, which also marks the new object as a child,
        /// so it is saved through its parent and not on its own.
        /// </summary>
        protected void Child_Fetch(Csla.Data.SafeDataReader reader)
        {
            // Suspends property checks while loading, so the assignments in this block skip
            // authorization and business rules that would otherwise run for each value coming from
            // storage.
            using (BypassPropertyChecks)
            {
                // Columns are read by ordinal, so the query feeding this reader must return them
                // in exactly this order, 0 to 16; moving or inserting a column shifts every later
                // value or fails with a cast error where the type differs.
                DebitorNumber = reader.GetInt64(0);
                CustomerName = reader.GetString(1);
                ArticleId = reader.GetInt64(2);
                OwnArticleNumber = reader.GetString(3);
                ArticleOrderNumber = reader.GetString(4);
                ColorId = reader.GetInt64(5);
                SizeId = reader.GetInt64(6);
                // The column holds the enum member's name as text; Enum.Parse matches it
                // case-sensitively and throws ArgumentException for any name not defined in
                // SpecialPriceTypeEnum, which aborts the fetch of this row.
                SpecialPriceType = (SpecialPriceTypeEnum) Enum.Parse(typeof(SpecialPriceTypeEnum), reader.GetString(7));
                CustomerId = reader.GetInt64(8);
                PriceGroupSignId = reader.GetInt64(9);
                AmountOfUnits = reader.GetInt64(10);
                Price = reader.GetDecimal(11);
                IsCompletePrice = reader.GetBoolean(12);
                ValidFrom = reader.GetPODate(13);
                ValidTill = reader.GetPODate(14);
                // ArticleName is read at column 15 and ArticleDescription at 16, the reverse of
                // the order in which the properties are declared below; the ordinal, not the
                // declaration order, decides which value lands where.
                ArticleName = reader.GetString(15);
                ArticleDescription = reader.GetString(16);
            }
        }

        #region property: DebitorNumber

        /// <summary>
        /// Registers the property's metadata once per type; the lambda names the property, and the
        /// same PropertyInfo must be passed to GetProperty and SetProperty for the field manager to
        /// find the value.
        /// </summary>
        private static readonly PropertyInfo<long> DebitorNumberProperty = RegisterProperty(p => p.DebitorNumber);

        public long DebitorNumber
        {
            get { return GetProperty(DebitorNumberProperty); }
            // Outside a load, SetProperty checks write authorization, stores the value and, if it
            // changed, marks the object dirty and runs the property's rules.
            set { SetProperty(DebitorNumberProperty, value); }
        }

        #endregion

        #region property: CustomerName

        private static readonly PropertyInfo<string> CustomerNameProperty = RegisterProperty(p => p.CustomerName);

        public string CustomerName
        {
            get { return GetProperty(CustomerNameProperty); }
            set { SetProperty(CustomerNameProperty, value); }
        }

        #endregion

        #region property: ArticleId

        private static readonly PropertyInfo<long> ArticleIdProperty = RegisterProperty(p => p.ArticleId);

        public long ArticleId
        {
            get { return GetProperty(ArticleIdProperty); }
            set { SetProperty(ArticleIdProperty, value); }
        }

        #endregion

        #region property: OwnArticleNumber

        private static readonly PropertyInfo<string> OwnArticleNumberProperty = RegisterProperty(p => p.OwnArticleNumber);

        public string OwnArticleNumber
        {
            get { return GetProperty(OwnArticleNumberProperty); }
            set { SetProperty(OwnArticleNumberProperty, value); }
        }

        #endregion

        #region property: ArticleOrderNumber

        private static readonly PropertyInfo<string> ArticleOrderNumberProperty = RegisterProperty(p => p.ArticleOrderNumber);

        public string ArticleOrderNumber
        {
            get { return GetProperty(ArticleOrderNumberProperty); }
            set { SetProperty(ArticleOrderNumberProperty, value); }
        }

        #endregion

        #region property: ColorId

        private static readonly PropertyInfo<long> ColorIdProperty = RegisterProperty(p => p.ColorId);

        public long ColorId
        {
            get { return GetProperty(ColorIdProperty); }
            set { SetProperty(ColorIdProperty, value); }
        }

        #endregion

        #region property: SizeId

        private static readonly PropertyInfo<long> SizeIdProperty = RegisterProperty(p => p.SizeId);

        public long SizeId
        {
            get { return GetProperty(SizeIdProperty); }
            set { SetProperty(SizeIdProperty, value); }
        }

        #endregion

        #region property: SpecialPriceType

        private static readonly PropertyInfo<SpecialPriceTypeEnum> SpecialPriceTypeProperty =
            RegisterProperty(p => p.SpecialPriceType);

        public SpecialPriceTypeEnum SpecialPriceType
        {
            get { return GetProperty(SpecialPriceTypeProperty); }
            set { SetProperty(SpecialPriceTypeProperty, value); }
        }

        #endregion

        #region property: CustomerId

        private static readonly PropertyInfo<long> CustomerIdProperty = RegisterProperty(p => p.CustomerId);

        public long CustomerId
        {
            get { return GetProperty(CustomerIdProperty); }
            set { SetProperty(CustomerIdProperty, value); }
        }

        #endregion

        #region property: PriceGroupSignId
        
        private static readonly PropertyInfo<long> PriceGroupSignIdProperty = RegisterProperty(p => p.PriceGroupSignId);

        public long PriceGroupSignId
        {
            get { return GetProperty(PriceGroupSignIdProperty); }
            set { SetProperty(PriceGroupSignIdProperty, value); }
        }

        #endregion

        #region property: AmountOfUnits 

        private static readonly PropertyInfo<long> AmountOfUnitsProperty = RegisterProperty(p => p.AmountOfUnits);

        public long AmountOfUnits
        {
            get { return GetProperty(AmountOfUnitsProperty); }
            set { SetProperty(AmountOfUnitsProperty, value); }
        }

        #endregion

        #region property: Price

        /// <summary>
        /// Kept as decimal so that prices are held without binary floating-point rounding.
        /// </summary>
        private static readonly PropertyInfo<decimal> PriceProperty = RegisterProperty(p => p.Price);

        public decimal Price
        {
            get { return GetProperty(PriceProperty); }
            set { SetProperty(PriceProperty, value); }
        }

        #endregion

        #region property: IsCompletePrice

        private static readonly PropertyInfo<bool> IsCompletePriceProperty = RegisterProperty(p => p.IsCompletePrice);

        public bool IsCompletePrice
        {
            get { return GetProperty(IsCompletePriceProperty); }
            set { SetProperty(IsCompletePriceProperty, value); }
        }

        #endregion

        #region property: ValidFrom

        private static readonly PropertyInfo<PODate> ValidFromProperty = RegisterProperty(p => p.ValidFrom);

        public PODate ValidFrom
        {
            get { return GetProperty(ValidFromProperty); }
            set { SetProperty(ValidFromProperty, value); }
        }

        #endregion

        #region property: ValidTill

        private static readonly PropertyInfo<PODate> ValidTillProperty = RegisterProperty(p => p.ValidTill);

        public PODate ValidTill
        {
            get { return GetProperty(ValidTillProperty); }
            set { SetProperty(ValidTillProperty, value); }
        }

        #endregion

        #region property: ArticleDescription

        private static readonly PropertyInfo<string> ArticleDescriptionProperty = RegisterProperty(p => p.ArticleDescription);

        public string ArticleDescription
        {
            get { return GetProperty(ArticleDescriptionProperty); }
            set { SetProperty(ArticleDescriptionProperty, value); }
        }

        #endregion

        #region property: ArticleName

        /// <summary>
        /// The order in which the properties are registered has no effect on loading, which follows
        /// the reader ordinals in Child_Fetch.
        /// </summary>
        private static readonly PropertyInfo<string> ArticleNameProperty = RegisterProperty(p => p.ArticleName);

        public string ArticleName
        {
            get { return GetProperty(ArticleNameProperty); }
            set { SetProperty(ArticleNameProperty, value); }
        }

        #endregion
    }
}
