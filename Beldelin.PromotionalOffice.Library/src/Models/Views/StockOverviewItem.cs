/*
 * Holds one read-only stock row for an article color size in a storage area of a storage location.
 * GetItem loads it by column position from the reader produced by the query in
 * StockSearchDialogCommand. The two quantities are each built from an amount column and a unit
 * column. Several getters call CanReadProperty before returning, while HandleLacs, EanCode,
 * HasBetterment, ColorId, SizeId and StockPrice return their field directly. After loading, the
 * only change possible is ChangeStockAmountTotal.
 */
using System;
using System.Security;

using Csla;
using Csla.Data;

using Devart.Data.SqlServer;

using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Views.SearchArguments;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.Views
{
    [Serializable]
    public class StockOverviewItem : ReadOnlyBase<StockOverviewItem>
    {
        private int _storageLocationId = 0;
        private string _storageLocationName = string.Empty;
        private int _storageAreaId = 0;
        private string _storageAreaName = string.Empty;
        private string _articleNumber = string.Empty;
        private string _myArticleNumber = string.Empty;
        private string _articleName = string.Empty;
        /// <summary>
        /// Both Quantity fields are null until FetchObject fills them.
        /// </summary>
        private Quantity _stockAmountTotal = null;
        private Quantity _amountInUse = null;
        private bool _stockIsInUse = false;
        private long _linkArticleColorSizeId = 0;
        private long _handleLacs = 0;
        private string _eanCode = string.Empty;
        private bool _hasBetterment = false;
        private string _storageNotice;
        private long _sizeId;
        private long _colorId;
        private decimal? _stockPrice = null;

        public int StorageLocationId
        {
            get
            {
                CanReadProperty("StorageLocationId");
                return _storageLocationId;
            }
        }

        public string StorageLocationName
        {
            get
            {
                CanReadProperty("StorageLocationName");
                return _storageLocationName;
            }
        }

        public int StorageAreaId
        {
            get
            {
                CanReadProperty("StorageAreaId");
                return _storageAreaId;
            }
        }

        public string StorageAreaName
        {
            get
            {
                CanReadProperty("StorageAreaName");
                return _storageAreaName;
            }
        }

        public string ArticleNumber
        {
            get
            {
                CanReadProperty("ArticleNumber");
                return _articleNumber;
            }
        }

        /// <summary>
        /// Read rights are checked under the name "ArticleNumber", so this property and
        /// ArticleNumber share one rule.
        /// </summary>
        public string MyArticleNumber
        {
            get
            {
                CanReadProperty("ArticleNumber");
                return _myArticleNumber;
            }
        }

        public string ArticleName
        {
            get
            {
                CanReadProperty("ArticleName");
                return _articleName;
            }
        }

        public Quantity StockAmountTotal
        {
            get
            {
                CanReadProperty("StockAmountTotal");
                return _stockAmountTotal;
            }
        }

        public Quantity AmountInUse
        {
            get
            {
                CanReadProperty("AmountInUse");
                return _amountInUse;
            }
        }

        public bool StockIsInUse
        {
            get
            {
                CanReadProperty("StockIsInUse");
                return _stockIsInUse;
            }
        }

        public long LinkArticleColorSizeId
        {
            get
            {
                CanReadProperty("LinkArticleColorSizeId");
                return _linkArticleColorSizeId;
            }
        }

        /// <summary>
        /// Unlike most getters above, these expression-bodied properties do not call
        /// CanReadProperty.
        /// </summary>
        public long HandleLacs => _handleLacs;

        public string EanCode => _eanCode;

        public bool HasBetterment => _hasBetterment;

        public string StorageNotice
        {
            get
            {
                CanReadProperty("StorageNotice");
                return _storageNotice;
            }
        }

        public long ColorId => _colorId;

        public long SizeId => _sizeId;

        public decimal? StockPrice => _stockPrice;

        /// <summary>
        /// The key combines location, area and article color size link, for example "3 - 12 - 45".
        /// Each article row in an area therefore has its own id.
        /// </summary>
        protected override object GetIdValue()
        {
            return String.Format("{0} - {1} - {2}", _storageLocationId, _storageAreaId, _linkArticleColorSizeId);
        }

        public static bool CanGetObject()
        {
            return true;
        }

        private StockOverviewItem()
        { }

        /// <summary>
        /// This reads the reader's current row only, and the caller must already have called
        /// Read().
        /// </summary>
        internal static StockOverviewItem GetItem(SafeDataReader rd)
        {
            if (!CanGetObject()) throw new SecurityException("User not authorized to view a SupplierViewInfo");

            var item = new StockOverviewItem();
            item.FetchObject(rd);
            return item;
        }

        /// <summary>
        /// Ordinals follow the SELECT list in StockSearchDialogCommand, from 0 StorageLocationId to
        /// 20 StockPrice. Adding, removing or reordering a column there shifts every later index
        /// here.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            _storageLocationId = dr.GetInt32(0);
            _storageLocationName = dr.GetString(1);
            _storageAreaId = dr.GetInt32(2);
            _storageAreaName = dr.GetString(3);
            _articleNumber = dr.GetString(4);
            _myArticleNumber = dr.GetString(5);
            // Columns 6 and 7 are StockAmountTotalAmount and StockAmountTotalUnit, and they are
            // combined into one Quantity.
            _stockAmountTotal = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 6, 7);
            // Ordinal 8 is the view's Notice column.
            _storageNotice = dr.GetString(8);
            // Columns 9 and 10 are the AmountInUse amount and unit.
            _amountInUse = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 9, 10);
            _stockIsInUse = dr.GetBoolean(11);
            _linkArticleColorSizeId = dr.GetInt64(12);
            _hasBetterment = dr.GetBoolean(13);
            _handleLacs = dr.GetInt64(14);
            _eanCode = dr.GetString(15);
            // Ordinal 16, ArticleId, is selected but not read, so ColorId is read from 17.
            _colorId = dr.GetInt64(17);
            _sizeId = dr.GetInt64(18);
            _articleName = dr.GetString(19);
            // This is an unboxing cast, so the value must come back as a boxed decimal or as null.
            // Any other numeric type raises InvalidCastException.
            _stockPrice = (decimal?)dr.GetValue(20);
        }

        /// <summary>
        /// This replaces only the total. AmountInUse and StockIsInUse keep their loaded values, and
        /// the identity key is unaffected.
        /// </summary>
        public void ChangeStockAmountTotal(Quantity newQuantity)
        {
            _stockAmountTotal = newQuantity;
        }
    }
}
