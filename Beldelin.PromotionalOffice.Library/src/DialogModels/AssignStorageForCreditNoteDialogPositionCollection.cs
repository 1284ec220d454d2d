/*
 * Child list of credit note dialog position items, created empty through the data portal as a
 * child object.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Library.Models;

namespace Beldelin.PromotionalOffice.Library.DialogModels
{
    [Serializable()]
    public class AssignStorageForCreditNoteDialogPositionCollection : DisposableBusinessListBase<AssignStorageForCreditNoteDialogPositionCollection, AssignStorageForCreditNoteDialogPositionItem>
    {

        /// <summary>
        /// No setup is needed because the list starts empty, and RunLocal keeps creation on the
        /// calling side.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
        }

        public static AssignStorageForCreditNoteDialogPositionCollection CreateNew()
        {
            return DataPortal.CreateChild<AssignStorageForCreditNoteDialogPositionCollection>();
        }
    }
}
