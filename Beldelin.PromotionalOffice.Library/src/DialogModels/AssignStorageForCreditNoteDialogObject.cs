/*
 * Dialog model that lists the credit note positions needing a warehouse storage assignment and
 * flags storage areas claimed by different articles. Create runs the data portal with the credit
 * note, and DataPortal_Create adds one item per qualifying position. Every child change reruns the
 * conflict check, which writes IsUsedDouble on each storage assignment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Csla;
using Csla.Core;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.GutschriftManagement;

namespace Beldelin.PromotionalOffice.Library.DialogModels
{
    /// <summary>
    /// Represents an object to use data establish the assignment between CreditNotePosition and Warehouse.
    /// </summary>
    [Serializable()]
    public class AssignStorageForCreditNoteDialogObject : DisposableBusinessBase<AssignStorageForCreditNoteDialogObject>
    {

        private static readonly PropertyInfo<AssignStorageForCreditNoteDialogPositionCollection> AssignStorageForCreditNoteDialogPositionsProperty = RegisterProperty<AssignStorageForCreditNoteDialogPositionCollection>(p => p.AssignStorageForCreditNoteDialogPositions, RelationshipTypes.Child);

        public AssignStorageForCreditNoteDialogPositionCollection AssignStorageForCreditNoteDialogPositions
        {
            get {
                // The child collection is created on first read, so DataPortal_Create can add to
                // it without setting it up first.
                if (!FieldManager.FieldExists(AssignStorageForCreditNoteDialogPositionsProperty))
                {
                    LoadProperty(AssignStorageForCreditNoteDialogPositionsProperty, AssignStorageForCreditNoteDialogPositionCollection.CreateNew());
                }
                return GetProperty(AssignStorageForCreditNoteDialogPositionsProperty);

            }
        }

        public static AssignStorageForCreditNoteDialogObject Create(CreditNote creditNote)
        {
            return DataPortal.Create<AssignStorageForCreditNoteDialogObject>(creditNote);
        }
            
        /// <summary>
        /// RunLocal keeps this create on the calling side instead of sending it through the data
        /// portal to a server.
        /// </summary>
        [RunLocal]
        private void DataPortal_Create(CreditNote creditNote){
            foreach (var creditNotePosition in creditNote.CreditNotePositions)
            {
                // for non expense positions without Betterment needs to display AssignStorageForCreditNoteDialogPosition
                if (!creditNotePosition.IsExpense && !creditNotePosition.IsProductionArticle && creditNotePosition.CreditNoteBetterments.Count == 0)
                {
                    AssignStorageForCreditNoteDialogPositions.Add(AssignStorageForCreditNoteDialogPositionItem.Create(creditNotePosition));
                }
            }
        }

        /// <summary>
        /// Calling base first keeps CSLA's child-changed handling; the check then runs over all
        /// positions after every child edit, so the flags follow the latest quantities.
        /// </summary>
        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);
            CheckStorageAreaUsedTwiceWithDifferentArticle();
        }

        /// <summary>
        /// Store area used as double is not allowed. Only with same article and same LinkArticleColorSize and Hla
        /// </summary>
        private void CheckStorageAreaUsedTwiceWithDifferentArticle()
        {
            Dictionary<Int64, AssignStorageForCreditNoteDialogPositionItem> storageArea2Position = new Dictionary<Int64, AssignStorageForCreditNoteDialogPositionItem>();
            List<Int64> listStorageAreaUsedTwice = new List<Int64>();
            foreach (AssignStorageForCreditNoteDialogPositionItem position in AssignStorageForCreditNoteDialogPositions)
            {
                foreach (AssignStorageForCreditNoteDialogStorageAssignItem storageAssign in position.AssignStorageForCreditNoteDialogStorageAssigns)
                {
                    // Only free storage areas with a non-zero assigned amount are registered;
                    // every other assignment still has its flag reset in the second pass.
                    if (storageAssign.FreeStorageArea && storageAssign.AssignedQuantity.Amount != 0)
                    {
                        if (storageArea2Position.ContainsKey(storageAssign.StorageAreaId))
                        {
                            AssignStorageForCreditNoteDialogPositionItem item = storageArea2Position[storageAssign.StorageAreaId];
                            // Each area is compared only with the first position registered for
                            // it. Example: P1 (LinkArticleColorSizeId 10) and P2 (20) both assign
                            // quantities to area 5, so 5 is listed. If P2 also had 10 and the same
                            // HandleLacsId, nothing would be listed.
                            if (item.LinkArticleColorSizeId != position.LinkArticleColorSizeId || item.HandleLacsId != position.HandleLacsId)
                            {
                                listStorageAreaUsedTwice.Add(storageAssign.StorageAreaId);
                            }
                        }
                        else
                        {
                            storageArea2Position.Add(storageAssign.StorageAreaId, position);
                        }
                    }
                }
            }

            foreach (AssignStorageForCreditNoteDialogPositionItem position in AssignStorageForCreditNoteDialogPositions)
            {
                foreach (AssignStorageForCreditNoteDialogStorageAssignItem storageAssign in position.AssignStorageForCreditNoteDialogStorageAssigns)
                {
                    // The flag is set on every assignment of a listed area, including those of the
                    // first position, and cleared on all others. An area may appear in the list
                    // more than once, which Contains handles.
                    storageAssign.IsUsedDouble = listStorageAreaUsedTwice.Contains(storageAssign.StorageAreaId);
                }
            }
        }

    }
}
