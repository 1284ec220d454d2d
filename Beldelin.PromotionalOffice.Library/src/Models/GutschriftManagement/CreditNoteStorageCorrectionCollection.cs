/*
 * Holds the storage correction rows of a credit note as a CSLA child list. CreateNew makes an
 * empty list, and Fetch passes an already executed reader to the data portal, which calls
 * Child_Fetch to turn each remaining row into an item.
 */
#region

using System;
using System.Data.Common;
using Csla;
using Csla.Data;
using Csla.Serialization;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Lists;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;

#endregion

namespace Beldelin.PromotionalOffice.Library.Models.GutschriftManagement
{
    [Serializable]
    public class CreditNoteStorageCorrectionCollection : DisposableBusinessListBase<CreditNoteStorageCorrectionCollection, CreditNoteStorageCorrectionItem>
    {
        #region Factory Methods

        /// <summary>
        ///     Factory method. Creates an empty collection.
        /// </summary>
        /// <returns>A reference to the created collection.</returns>
        public static CreditNoteStorageCorrectionCollection CreateNew()
        {
            return DataPortal.CreateChild<CreditNoteStorageCorrectionCollection>();
        }

        /// <summary>
        /// This runs as a child fetch, so the caller owns the reader and its connection and must
        /// have it on the correction result set.
        /// </summary>
        public static CreditNoteStorageCorrectionCollection Fetch(SafeDataReader dr)
        {
            return DataPortal.FetchChild<CreditNoteStorageCorrectionCollection>(dr);
        }

        #endregion

        #region DataAccess

        /// <summary>
        ///     Loads all <see cref="CreditNoteStorageCorrectionItem" /> objects from the database.
        /// </summary>
        private void Child_Fetch(SafeDataReader dr)
        {
            // Reads until the reader is exhausted, so an empty result gives an empty list; each
            // row goes to the item, which reads it by column position.
            while (dr.Read())
                Add(CreditNoteStorageCorrectionItem.Fetch(dr));
        }

        #endregion
    }
}
