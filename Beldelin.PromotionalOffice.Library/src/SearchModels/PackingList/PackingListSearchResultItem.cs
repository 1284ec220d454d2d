using System;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Csla.Data;
using Beldelin.PromotionalOffice.Module.Report;

namespace Beldelin.PromotionalOffice.Library.SearchModels.PackingList
{
	/// <summary>
	/// PackingListSearchResultItem (read only object).<br/>
	/// </summary>
	/// <remarks>
	/// This class contains the result of searching the <see cref="PackingListOverview" /> list object.
	/// </remarks>
	[ReportType(ReportType.PackingListOverview)]
	[Serializable()]
	public class PackingListSearchResultItem : DisposableReadOnlyBase<PackingListSearchResultItem>
	{
		#region Bussiness Methods

        #region Properties

            #region PackingListId

            /// <summary>
            /// Holds the PackingListId field value
            /// </summary>
            private long packingListId;

            /// <summary>
            /// Gets the PackingListId value.
            /// </summary>
            /// <value>The PackingListId.</value>
            public long PackingListId
            {
                get { return packingListId; }
            }

            #endregion

            #region PackingListNumber

            /// <summary>
            /// Holds the PackingListNumber field value
            /// </summary>
            private long packingListNumber;

            /// <summary>
            /// Gets the PackingListNumber value.
            /// </summary>
            /// <value>The PackingListNumber.</value>
            public long PackingListNumber
            {
                get { return packingListNumber; }
            }

            #endregion

            #region DateInsert

            /// <summary>
            /// Holds the DateInsert field value
            /// </summary>
            private SmartDate dateInsert = new SmartDate(DateTime.Today);

            /// <summary>
            /// Gets the DateInsert value.
            /// </summary>
            /// <value>The DateInsert.</value>
            public DateTime DateInsert
            {
                get { return dateInsert.Date; }
            }

            #endregion

            #region IsClosed

            /// <summary>
            /// Holds the IsClosed field value
            /// </summary>
            private bool isClosed;

            /// <summary>
            /// Gets the IsClosed value.
            /// </summary>
            /// <value>The IsClosed.</value>
            public bool IsClosed
            {
                get { return isClosed; }
            }

            #endregion

            #region WishDeliveryDate

            /// <summary>
            /// Holds the WishDeliveryDate field value
            /// </summary>
            private PODate wishDeliveryDate = new PODate(DateTime.Today);

            /// <summary>
            /// Gets the WishDeliveryDate value.
            /// </summary>
            /// <value>The WishDeliveryDate.</value>
            public DateTime WishDeliveryDate
            {
                get { return wishDeliveryDate.Date; }
            }

            #endregion

            #region StorageLocationId

            /// <summary>
            /// Holds the StorageLocationId field value
            /// </summary>
            private int storageLocationId;

            /// <summary>
            /// Gets the StorageLocationId value.
            /// </summary>
            /// <value>The StorageLocationId.</value>
            public int StorageLocationId
            {
                get { return storageLocationId; }
            }

            #endregion

            #region StorageLocationNameBackup

            /// <summary>
            /// Holds the StorageLocationNameBackup field value
            /// </summary>
            private string storageLocationNameBackup = string.Empty;

            /// <summary>
            /// Gets the StorageLocationNameBackup value.
            /// </summary>
            /// <value>The StorageLocationNameBackup.</value>
            public string StorageLocationNameBackup
            {
                get { return storageLocationNameBackup; }
            }

            #endregion

            #region PackerName

            /// <summary>
            /// Holds the PackerName field value
            /// </summary>
            private string packerName = string.Empty;

            /// <summary>
            /// Gets the PackerName value.
            /// </summary>
            /// <value>The PackerName.</value>
            public string PackerName
            {
                get { return packerName; }
            }

            #endregion

            #region HasBeenPrinted

            /// <summary>
            /// Gets the Has been printed value.
            /// </summary>
            /// <value>The HasBeenPrinted.</value>
            private bool hasBeenPrinted = false;

            public bool HasBeenPrinted
            {
                get { return hasBeenPrinted; }
            }

            #endregion

            #region LieferscheinId

            /// <summary>
            /// Holds the LieferscheinId field value
            /// </summary>
            private long lieferscheinId = 0;

            /// <summary>
            /// Gets the LieferscheinId value.
            /// </summary>
            /// <value>The LieferscheinId.</value>
            public long LieferscheinId
            {
                get { return lieferscheinId; }
            }
            #endregion

            #region IndentId

            /// <summary>
            /// Holds the IndentId field value
            /// </summary>
            private long indentId = 0;

            /// <summary>
            /// Gets the IndentId value.
            /// </summary>
            /// <value>The IndentId.</value>
            public long IndentId
            {
                get { return indentId; }
            }
            #endregion

            #region IsCanceled
            private bool isCanceled;
            public bool IsCanceled
            {
                get { return this.isCanceled; }
            }
            #endregion

            #region Methods

            /// <summary>
            /// Returns the value of the <see cref="PackingListId" /> property.
            /// </summary>
            /// <returns>The <see cref="PackingListId" /> property value.</returns>
            protected override object GetIdValue()
            {
                // Identity of the item for CSLA equality.
                return packingListId;
            }

            #endregion

        #endregion

        #region Factory Methods
        /// <summary>
        /// Instances are created only through GetObject.
        /// </summary>
        private PackingListSearchResultItem (){}
		/// <summary>
		/// Factory method. Loads a <see cref="PackingListSearchResultItem" /> object from the given SafeDataReader.
		/// </summary>
		/// <param name="rd">The SafeDataReader to use.</param>
		/// <returns>A <see cref="PackingListSearchResultItem" /> object.</returns>
		internal static PackingListSearchResultItem GetObject(SafeDataReader rd)
		{
			// Unlike the order item, the packing-list item has no single-row fetch; it is built
			// only from a reader that a search already has open.
			PackingListSearchResultItem obj = new PackingListSearchResultItem();
			obj.FetchObject(rd);
			return obj;
		}

        #endregion

        #region Data Access

        #region FetchObject
        /// <summary>
        /// Loads a <see cref="PackingListSearchResultItem" /> object from the given SafeDataReader, based on given criteria.
        /// </summary>
        /// <param name="dr">The SafeDataReader to use.</param>
        private void FetchObject(SafeDataReader dr)
        {
            // packingListId
            packingListId = dr.GetInt64(PackingListListViewColumns.PackingListId.ToString());
            // packingListNumber
            packingListNumber = dr.GetInt64(PackingListListViewColumns.PackingListNumber.ToString());
            // dateInsert
            dateInsert = dr.GetSmartDate(PackingListListViewColumns.DateInsert.ToString());
            // isClosed
            isClosed = dr.GetBoolean(PackingListListViewColumns.IsClosed.ToString());
            // wishDeliveryDate
            wishDeliveryDate = dr.GetPODate(PackingListListViewColumns.WishDeliveryDate.ToString());
            // storageLocationId
            storageLocationId = dr.GetInt32(PackingListListViewColumns.StorageLocationId.ToString());
            // storageLocationNameBackup
            storageLocationNameBackup = dr.GetString(PackingListListViewColumns.StorageLocationNameBackup.ToString());
            // packerName
            packerName = dr.GetString(PackingListListViewColumns.PackerName.ToString());
            // hasBeenPrinted
            hasBeenPrinted = dr.GetBoolean(PackingListListViewColumns.hasBeenPrinted.ToString());
            // lieferscheinId
            lieferscheinId = dr.GetInt64(PackingListListViewColumns.LieferscheinId.ToString());
            // indentId
            indentId = dr.GetInt64(PackingListListViewColumns.IndentId.ToString());
            // isCanceled
            isCanceled = dr.GetBoolean(PackingListListViewColumns.IsCanceled.ToString());
        }

        #endregion

		#endregion
		#endregion

	}
}
