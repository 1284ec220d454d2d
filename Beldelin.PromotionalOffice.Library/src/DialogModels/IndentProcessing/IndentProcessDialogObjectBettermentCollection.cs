using System;
using Csla;

namespace Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing {
    /// <summary>
    /// The IndentProcessDialogObjectBetterment-Collection
    /// </summary>
    [Serializable]
    public class IndentProcessDialogObjectBettermentCollection : BusinessBindingListBase<IndentProcessDialogObjectBettermentCollection, IndentProcessDialogObjectBetterment> {
        /// <summary>
        /// Add a new collection object
        /// </summary>
        protected override object AddNewCore() {
            // Runs when a bound grid or BindingSource asks for a new row; the item must be added
            // here and returned so the binding can track and cancel it.
            var newItem = IndentProcessDialogObjectBetterment.CreateNewObject();
            Add(newItem);
            return newItem;
        }
        /// <summary>
        /// Find IndentProcessDialogObjectBetterment in the collection by IndentBettermentId
        /// </summary>
        /// <returns>The IndentProcessDialogObjectBetterment-Object</returns>
        public IndentProcessDialogObjectBetterment GetItemByIndentBettermentId(long indentBettermentId) {
            // Linear scan returning the first match, so with duplicate ids only the earliest entry
            // is found.
            foreach (IndentProcessDialogObjectBetterment item in this) {
                if (item.IndentBettermentId == indentBettermentId) {
                    return item;
                } // if
            } // foreach
            
            // Null means no entry has this id; callers must check for it.
            return null;
        }
    } // class
} // namespace
