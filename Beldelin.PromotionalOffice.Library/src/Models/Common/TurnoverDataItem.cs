/*
 * Holds one read-only row of turnover data: the row id, the insert date, the source type, id and
 * number, the buying and selling price, and the customer. TurnoverDataList builds each item
 * through FetchItem while it iterates a reader over the turnover stored procedures. The data
 * portal then runs the private Child_Fetch, which copies columns 0 to 7 by position into the
 * registered properties. The three margin properties are not stored; each read computes them from
 * the two prices.
 */
using System;
using System.Text;
using Csla.Data;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using System.Data;
using Beldelin.PromotionalOffice.Library.Models.Common.Queries;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    [Serializable]
    public class TurnoverDataItem : ReadOnlyBase<TurnoverDataItem>
    {
        #region Properties

        private static PropertyInfo<long> TurnoverDataIdProperty = RegisterProperty<long>(p => p.TurnoverDataId);
        public long TurnoverDataId
        {
            get { return GetProperty(TurnoverDataIdProperty); }
        }

        private static PropertyInfo<SmartDate> DateInsertProperty = RegisterProperty<SmartDate>(p => p.DateInsert);
        /// <summary>
        /// The value is stored as a SmartDate but exposed as a DateTime, so the getter relies on
        /// SmartDate converting to DateTime.
        /// </summary>
        public DateTime DateInsert
        {
            get{ return this.GetProperty(DateInsertProperty);}
        }


        private static PropertyInfo<int> TurnoverSourceTypeIdProperty = RegisterProperty<int>(p => p.TurnoverSourceTypeId);
        public Beldelin.PromotionalOffice.Common.PrimaryReferenceType TurnoverSourceTypeId
        {
            // The stored int is cast to PrimaryReferenceType without a range check, so a column
            // value outside the enum yields an unnamed enum value.
            get { return (PrimaryReferenceType)GetProperty(TurnoverSourceTypeIdProperty); }
        }


        private static PropertyInfo<long> TurnoverSourceIdProperty = RegisterProperty<long>(p => p.TurnoverSourceId);
        public long TurnoverSourceId
        {
            get { return GetProperty(TurnoverSourceIdProperty); }
        }

        private static PropertyInfo<string> TurnoverSourceNumberProperty = RegisterProperty<string>(p => p.TurnoverSourceNumber);
        public string TurnoverSourceNumber
        {
            get { return GetProperty(TurnoverSourceNumberProperty); }
        }

        private static PropertyInfo<decimal> BuyingPriceProperty = RegisterProperty<decimal>(p => p.BuyingPrice);
        public decimal BuyingPrice
        {
            get { return GetProperty(BuyingPriceProperty); }
        }

        private static PropertyInfo<decimal> SellingPriceProperty = RegisterProperty<decimal>(p => p.SellingPrice);
        public decimal SellingPrice
        {
            get { return GetProperty(SellingPriceProperty); }
        }

        private static PropertyInfo<long> CustomerIdProperty = RegisterProperty<long>(p => p.CustomerId);
        public long CustomerId
        {
            get { return GetProperty(CustomerIdProperty); }
        }

        public decimal Margin
        {
            get { return Calculation.GetMargin(SellingPrice, BuyingPrice); }
        }

        public decimal MarginPercent
        {
            get { return Calculation.GetMarginPercent(SellingPrice, BuyingPrice); }
        }

        /// <summary>
        /// This is the plain difference of the prices: selling 120 and buying 100 gives 20. Unlike
        /// Margin, it does not go through Calculation.
        /// </summary>
        public decimal MarginEuro
        {
            get { return SellingPrice - BuyingPrice; }
        }
        #endregion

        #region Create
        public static TurnoverDataItem CreateNewObject()
        {
            return DataPortal.CreateChild<TurnoverDataItem>();
        }
        #endregion
        #region Load
        /// <summary>
        /// TurnoverDataList calls this once per row, after Read has positioned the reader on that
        /// row.
        /// </summary>
        internal static TurnoverDataItem FetchItem(SafeDataReader reader)
        {
            return DataPortal.FetchChild<TurnoverDataItem>(reader);
        }

        private void Child_Fetch(SafeDataReader reader)
        {
            // Columns are read by ordinal, so both stored procedures must return these eight
            // columns in exactly this order and with these types.
            LoadProperty<long>(TurnoverDataIdProperty, reader.GetInt64(0));
            LoadProperty<SmartDate>(DateInsertProperty, reader.GetSmartDate(1));
            LoadProperty<int>(TurnoverSourceTypeIdProperty, reader.GetInt32(2));
            LoadProperty<long>(TurnoverSourceIdProperty, reader.GetInt64(3));
            LoadProperty<string>(TurnoverSourceNumberProperty, reader.GetString(4));
            LoadProperty<decimal>(BuyingPriceProperty, reader.GetDecimal(5));
            LoadProperty<decimal>(SellingPriceProperty, reader.GetDecimal(6));
            LoadProperty<long>(CustomerIdProperty, reader.GetInt64(7));
        }

        #endregion
    }
}
