/*
 * One stock entry for a LinkArticleColorSizeId and StorageLocationId pair. It holds the free
 * quantity read from the database and the used quantity that the parent dialog object computes.
 * The two ids are read-only and set only by the fetch. The quantities have setters, through which
 * the parent's UpdateFreeQuantities writes its totals.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.DialogModels
{
    using Csla;
    using Csla.Data;
    using Common;

    [Serializable()]
    public class MassReservationDialogObjectStorageInfoItem : BusinessBase<MassReservationDialogObjectStorageInfoItem>
    {
        #region Properties

        #region LinkArticleColorSizeId

        private static readonly PropertyInfo<Int64> LinkArticleColorSizeIdProperty = RegisterProperty<Int64>(p => p.LinkArticleColorSizeId);

        public Int64 LinkArticleColorSizeId
        {
            get { return GetProperty(LinkArticleColorSizeIdProperty); }
        }

        #endregion

        #region StorageLocationId

        private static readonly PropertyInfo<Int32> StorageLocationIdProperty = RegisterProperty<Int32>(p => p.StorageLocationId);

        public Int32 StorageLocationId
        {
            get { return GetProperty(StorageLocationIdProperty); }
        }

        #endregion

        #region ArticleQuantityFree

        private static readonly PropertyInfo<Quantity> ArticleQuantityFreeProperty = RegisterProperty<Quantity>(p => p.ArticleQuantityFree);
        /// <summary>
        /// Gets or sets the article quantity free.
        /// </summary>
        /// <value>The article quantity free.</value>
        public Quantity ArticleQuantityFree
        {
            get { return GetProperty(ArticleQuantityFreeProperty); }
            set { SetProperty(ArticleQuantityFreeProperty, value); }
        }

        #endregion

        #region ArticleQuantityUsed

        /// <summary>
        /// Not loaded by Child_Fetch; it gets a value only when the parent's UpdateFreeQuantities
        /// resets it to zero and adds the missing quantities of reserving positions.
        /// </summary>
        private static readonly PropertyInfo<Quantity> ArticleQuantityUsedProperty = RegisterProperty<Quantity>(p => p.ArticleQuantityUsed);
        /// <summary>
        /// Gets or sets the article quantity used for reservation.
        /// </summary>
        /// <value>The article quantity used.</value>
        public Quantity ArticleQuantityUsed
        {
            get { return GetProperty(ArticleQuantityUsedProperty); }
            set { SetProperty(ArticleQuantityUsedProperty, value); }
        }

        #endregion

        #endregion

        #region DataAccess

        #region Data Access - Fetch

        /// <summary>
        /// Reads the current row by column position: 0 is LinkArticleColorSizeId, 1 is
        /// StorageLocationId, and columns 2 and 3 together form the free quantity through
        /// QuantitySqlConverter, so the query's column order must match.
        /// </summary>
        private void Child_Fetch(SafeDataReader dr)
        {
            LoadProperty<Int64>(LinkArticleColorSizeIdProperty, dr.GetInt64(0));
            LoadProperty<Int32>(StorageLocationIdProperty, dr.GetInt32(1));
            LoadProperty<Quantity>(ArticleQuantityFreeProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, 2, 3));
        }

        /// <summary>
        /// Called by the collection once per row, so the reader must already be on that row.
        /// </summary>
        public static MassReservationDialogObjectStorageInfoItem Fetch(SafeDataReader dr)
        {
            return DataPortal.FetchChild<MassReservationDialogObjectStorageInfoItem>(dr);
        }

        #endregion

        #endregion
    }
}
