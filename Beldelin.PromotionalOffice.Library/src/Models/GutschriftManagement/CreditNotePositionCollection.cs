 /*
  * Holds the positions of a credit note as a child list, filled from one data reader that carries
  * three result sets in a fixed order. The sets are positions, then betterments, then storage
  * corrections. Each betterment and storage correction is attached to the position whose
  * CreditNotePositionId matches its own. Newly inserted positions get a sort number, and positions
  * can be looked up by id.
  */
 #region

using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;

#endregion

namespace Beldelin.PromotionalOffice.Library.Models.GutschriftManagement
{
    [Serializable]
    public class CreditNotePositionCollection : DisposableBusinessListBase<CreditNotePositionCollection, CreditNotePositionItem>
    {
        private CreditNotePositionCollection()
        {
        }

        /// <summary>
        /// The reader must be positioned on the positions result set, and its next two result sets
        /// must be betterments and then storage corrections, because each NextResult call assumes
        /// that order.
        /// </summary>
        private void Child_Fetch(SafeDataReader dr)
        {
            while (dr.Read())
            {
                Add(CreditNotePositionItem.Fetch(dr));
            }
            dr.NextResult();
            CreditNoteBettermentCollection creditNoteBettermentCollection = CreditNoteBettermentCollection.Fetch(dr);
            // Each betterment goes only to the first position with the same id. A betterment whose
            // id matches no position is not attached to any position.
            foreach (CreditNoteBettermentItem creditNoteBettermentItem in creditNoteBettermentCollection)
            {
                foreach (CreditNotePositionItem creditNotePositionItem in this)
                {
                    if (creditNoteBettermentItem.CreditNotePositionId == creditNotePositionItem.CreditNotePositionId)
                    {
                        creditNotePositionItem.CreditNoteBetterments.Add(creditNoteBettermentItem);
                        break;
                    }
                }
            }
            // Moves on to the storage corrections, which are matched to positions the same way as
            // the betterments.
            dr.NextResult();
            CreditNoteStorageCorrectionCollection storageCorrectionCollection = CreditNoteStorageCorrectionCollection.Fetch(dr);
            foreach (CreditNoteStorageCorrectionItem creditNoteStorageCorrectionItem in storageCorrectionCollection)
            {
                foreach (CreditNotePositionItem creditNotePositionItem in this)
                {
                    if (creditNoteStorageCorrectionItem.CreditNotePositionId == creditNotePositionItem.CreditNotePositionId)
                    {
                        creditNotePositionItem.StorageCorrections.Add(creditNoteStorageCorrectionItem);
                        break;
                    }
                }
            }
        }

        protected override void InsertItem(int index, CreditNotePositionItem item)
        {
            // The sort number comes from the count before insertion, not from the index: with two
            // items already present, a new item gets 3 even if it is inserted at index 0.
            item.SortNumber = Count + 1;
            base.InsertItem(index, item);
        }

        public static CreditNotePositionCollection CreateNew()
        {
            return DataPortal.CreateChild<CreditNotePositionCollection>();
        }

        public static CreditNotePositionCollection Fetch(SafeDataReader dr)
        {
            return DataPortal.FetchChild<CreditNotePositionCollection>(dr);
        }

        public CreditNotePositionItem GetItem(Guid creditNotePositionId)
        {
            foreach (CreditNotePositionItem creditNotePositionItem in this)
            {
                if (creditNotePositionItem.CreditNotePositionId == creditNotePositionId)
                {
                    return creditNotePositionItem;
                }
            }
            // A missing id throws instead of returning null, so callers should be sure the id
            // exists.
            throw new DataNotFoundException(string.Format("CreditNoteHasNoPositionWithId: {0}", creditNotePositionId));
        }

        public CreditNote GetParent()
        {
            // Gives null when the parent is not a CreditNote.
            return Parent as CreditNote;
        }
    }
}
