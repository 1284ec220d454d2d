using System;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Common;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Module.Report;
using Csla;

namespace Beldelin.PromotionalOffice.Library.SearchModels.StockReceipt
{
	/// <summary>
	/// StockReceiptSearchResultItem (read only object).<br/>
	/// This is a generated <see cref="StockReceiptSearchResultItem" /> object.
	/// </summary>
	/// <remarks>
	/// This class contains the result of searching the <see cref="StockReceiptOverview" /> list object.
	/// </remarks>
	[ReportType(ReportType.StockReceiptOverview)]
	[Serializable()]
	public class StockReceiptSearchResultItem : DisposableReadOnlyBase<StockReceiptSearchResultItem>
	{
		#region Bussiness Methods

        #region Properties

            #region StockReceiptId

            /// <summary>
            /// Holds the StockReceiptId field value
            /// </summary>
            private long stockReceiptId;

            /// <summary>
            /// Gets the StockReceiptId value.
            /// </summary>
            /// <value>The StockReceiptId.</value>
            public long StockReceiptId
            {
                // Identity of the item, returned by GetIdValue.
                get { return stockReceiptId; }
            }

            #endregion

            #region Quantity

            /// <summary>
            /// Holds the Quantity field value
            /// </summary>
            private Quantity quantity;

            /// <summary>
            /// Gets the Quantity value.
            /// </summary>
            /// <value>The Quantity.</value>
            public Quantity Quantity
            {
                get { return quantity; }
            }

            #endregion

            #region Notice

            /// <summary>
            /// Holds the Notice field value
            /// </summary>
            private string notice = string.Empty;

            /// <summary>
            /// Gets the Notice value.
            /// </summary>
            /// <value>The Notice.</value>
            public string Notice
            {
                get { return notice; }
            }

            #endregion

            #region DeliveryReceiptNummer

            /// <summary>
            /// Holds the DeliveryReceiptNummer field value
            /// </summary>
            private string deliveryReceiptNummer = string.Empty;

            /// <summary>
            /// Gets the DeliveryReceiptNummer value.
            /// </summary>
            /// <value>The DeliveryReceiptNummer.</value>
            public string DeliveryReceiptNummer
            {
                get { return deliveryReceiptNummer; }
            }

            #endregion

            #region Date

            /// <summary>
            /// Holds the Date field value
            /// </summary>
            private SmartDate date = new SmartDate(DateTime.Now);

            /// <summary>
            /// Gets the Date value.
            /// </summary>
            /// <value>The Date.</value>
            public SmartDate Date
            {
                // Returned as a SmartDate, unlike the DateTime properties of the other search
                // items, so callers can tell an empty date apart.
                get { return date; }
            }

            #endregion

            #region ArticleId

            /// <summary>
            /// Holds the ArticleId field value
            /// </summary>
            private long articleId;

            /// <summary>
            /// Gets the ArticleId value.
            /// </summary>
            /// <value>The ArticleId.</value>
            public long ArticleId
            {
                get { return articleId; }
            }

            #endregion

            #region CopyArticleText1

            /// <summary>
            /// Holds the CopyArticleText1 field value
            /// </summary>
            private string copyArticleText1 = string.Empty;

            /// <summary>
            /// Gets the CopyArticleText1 value.
            /// </summary>
            /// <value>The CopyArticleText1.</value>
            public string CopyArticleText1
            {
                get { return copyArticleText1; }
            }

            #endregion

            #region CopyArticleText2

            /// <summary>
            /// Holds the CopyArticleText2 field value
            /// </summary>
            private string copyArticleText2 = string.Empty;

            /// <summary>
            /// Gets the CopyArticleText2 value.
            /// </summary>
            /// <value>The CopyArticleText2.</value>
            public string CopyArticleText2
            {
                get { return copyArticleText2; }
            }

            #endregion

            #region SizeId

            /// <summary>
            /// Holds the SizeId field value
            /// </summary>
            private long sizeId;

            /// <summary>
            /// Gets the SizeId value.
            /// </summary>
            /// <value>The SizeId.</value>
            public long SizeId
            {
                get { return sizeId; }
            }

            #endregion

            #region SizeNameBackup

            /// <summary>
            /// Holds the SizeNameBackup field value
            /// </summary>
            private string sizeNameBackup = string.Empty;

            /// <summary>
            /// Gets the SizeNameBackup value.
            /// </summary>
            /// <value>The SizeNameBackup.</value>
            public string SizeNameBackup
            {
                get { return sizeNameBackup; }
            }

            #endregion

            #region ColorId

            /// <summary>
            /// Holds the ColorId field value
            /// </summary>
            private long colorId;

            /// <summary>
            /// Gets the ColorId value.
            /// </summary>
            /// <value>The ColorId.</value>
            public long ColorId
            {
                get { return colorId; }
            }

            #endregion

            #region ColorNameBackup

            /// <summary>
            /// Holds the ColorNameBackup field value
            /// </summary>
            private string colorNameBackup = string.Empty;

            /// <summary>
            /// Gets the ColorNameBackup value.
            /// </summary>
            /// <value>The ColorNameBackup.</value>
            public string ColorNameBackup
            {
                get { return colorNameBackup; }
            }

            #endregion

            #region PrimaryReferenceTypeId

            /// <summary>
            /// Holds the PrimaryReferenceTypeId field value
            /// </summary>
            private int primaryReferenceTypeId;

            /// <summary>
            /// Gets the PrimaryReferenceTypeId value.
            /// </summary>
            /// <value>The PrimaryReferenceTypeId.</value>
            public int PrimaryReferenceTypeId
            {
                get { return primaryReferenceTypeId; }
            }

            #endregion

            #region TargetId

            /// <summary>
            /// Holds the TargetId field value
            /// </summary>
            private long targetId;

            /// <summary>
            /// Gets the TargetId value.
            /// </summary>
            /// <value>The TargetId.</value>
            public long TargetId
            {
                get { return targetId; }
            }

            #endregion

            #region SupplierNameBackup

            /// <summary>
            /// Holds the SupplierNameBackup field value
            /// </summary>
            private string supplierNameBackup = string.Empty;

            /// <summary>
            /// Gets the SupplierNameBackup value.
            /// </summary>
            /// <value>The SupplierNameBackup.</value>
            public string SupplierNameBackup
            {
                get { return supplierNameBackup; }
            }
            #endregion

            #region SupplierCreditNumber

            /// <summary>
            /// Holds the SupplierCreditNumber field value
            /// </summary>
            private string supplierCreditNumber = string.Empty;

            /// <summary>
            /// Gets the SupplierCreditNumber value.
            /// </summary>
            /// <value>The SupplierCreditNumber.</value>
            public string SupplierCreditNumber
            {
                get { return supplierCreditNumber; }
            }

            #endregion
           
            #region StorageLocationId
            private int storageLocationId;
            /// <summary>
            /// Gets the StorageLocationId value.
            /// </summary>
            /// <value>The StorageLocationId.</value>
            public int StorageLocationId
            {
                get { return this.storageLocationId; }
            }
            #endregion

            #region StorageLocationNameBackup
            private string storageLocationNameBackup = string.Empty;
            /// <summary>
            /// Gets the StorageLocationNameBackup value.
            /// </summary>
            /// <value>The StorageLocationNameBackup.</value>
            public string StorageLocationNameBackup
            {
                get { return this.storageLocationNameBackup; }
            }
            #endregion

            #region IsCanceled
            /// <summary>
            /// Set from the IsCanceled column, the same column that the StockReceipt filter options
            /// test against 0 and 1.
            /// </summary>
            private bool isCanceled;
            public bool IsCanceled
            {
                get { return this.isCanceled; }
            }
            #endregion

            #region Methods

            /// <summary>
            /// Returns the value of the <see cref="StockReceiptId" /> property.
            /// </summary>
            /// <returns>The <see cref="StockReceiptId" /> property value.</returns>
            protected override object GetIdValue()
            {
                // Boxed long that CSLA uses for identity.
                return stockReceiptId;
            }

            #endregion

        #endregion

        #region Factory Methods
        /// <summary>
        /// Items come only from GetObject, which reads the row the reader is currently on.
        /// </summary>
        private StockReceiptSearchResultItem (){}
		/// <summary>
		/// Factory method. Loads a <see cref="StockReceiptSearchResultItem" /> object from the given SafeDataReader.
		/// </summary>
		/// <param name="rd">The SafeDataReader to use.</param>
		/// <returns>A <see cref="StockReceiptSearchResultItem" /> object.</returns>
		internal static StockReceiptSearchResultItem GetObject(SafeDataReader rd)
		{
			StockReceiptSearchResultItem obj = new StockReceiptSearchResultItem();
			// The reader must already be on a row; FetchObject does not advance it.
			obj.FetchObject(rd);
			return obj;
		}

        #endregion

        #region Data Access

        #region FetchObject
        /// <summary>
        /// Loads a <see cref="StockReceiptSearchResultItem" /> object from the given SafeDataReader, based on given criteria.
        /// </summary>
        /// <param name="dr">The SafeDataReader to use.</param>
        private void FetchObject(SafeDataReader dr)
        {
            // stockReceiptId
            this.stockReceiptId = dr.GetInt64(StockReceiptOverviewColumns.StockReceiptId.ToString());
            // quantity
            quantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "Quantity");
            // notice
            notice = dr.GetString(StockReceiptOverviewColumns.Notice.ToString());
            // deliveryReceiptNummer
            deliveryReceiptNummer = dr.GetString(StockReceiptOverviewColumns.DeliveryReceiptNummer.ToString());
            // date
            date = dr.GetSmartDate(StockReceiptOverviewColumns.Date.ToString());
            // articleId
            articleId = dr.GetInt64(StockReceiptOverviewColumns.ArticleId.ToString());
            // copyArticleText1
            copyArticleText1 = dr.GetString(StockReceiptOverviewColumns.CopyArticleText1.ToString());
            // copyArticleText2
            copyArticleText2 = dr.GetString(StockReceiptOverviewColumns.CopyArticleText2.ToString());
            // sizeId
            sizeId = dr.GetInt64(StockReceiptOverviewColumns.SizeId.ToString());
            // sizeNameBackup
            sizeNameBackup = dr.GetString(StockReceiptOverviewColumns.SizeNameBackup.ToString());
            // colorId
            colorId = dr.GetInt64(StockReceiptOverviewColumns.ColorId.ToString());
            // colorNameBackup
            colorNameBackup = dr.GetString(StockReceiptOverviewColumns.ColorNameBackup.ToString());
            // primaryReferenceTypeId
            primaryReferenceTypeId = dr.GetInt32(StockReceiptOverviewColumns.PrimaryReferenceTypeId.ToString());
            // targetId
            targetId = dr.GetInt64(StockReceiptOverviewColumns.TargetId.ToString());
            // supplierNameBackup
            supplierNameBackup = dr.GetString(StockReceiptOverviewColumns.SupplierNameBackup.ToString());
            // supplierCreditNumber
            supplierCreditNumber = dr.GetString(StockReceiptOverviewColumns.SupplierCreditNumber.ToString());
            // storageLocationId
            this.storageLocationId = dr.GetInt32(StockReceiptOverviewColumns.StorageLocationId.ToString());
            // storageLocationNameBackup
            this.storageLocationNameBackup = dr.GetString(StockReceiptOverviewColumns.StorageLocationNameBackup.ToString());
            // IsCanceled
            this.isCanceled = dr.GetBoolean(StockReceiptOverviewColumns.IsCanceled.ToString());
        }

        #endregion

		#endregion
		#endregion

	}
}
