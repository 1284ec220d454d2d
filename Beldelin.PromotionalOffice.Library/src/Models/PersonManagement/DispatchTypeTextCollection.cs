/*
 * Holds the translations of one dispatch type as an editable CSLA child list for data binding. A
 * new grid row becomes a default-language text with empty values, and Load fills the list by
 * reading every remaining row of a reader.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    /// <summary>
    /// Translations of one dispatch type, edited as a bindable list.
    /// </summary>
    [Serializable]
    public class DispatchTypeTextCollection : BusinessBindingListBase<DispatchTypeTextCollection, DispatchTypeText>
    {
        private DispatchTypeTextCollection()
        {
            AllowEdit = AllowNew = AllowRemove = true;
        }

        protected override object AddNewCore()
        {
            // Empty texts start out invalid under the Required rules, so a row added this way must
            // be filled in before the list is valid.
            var text = DispatchTypeText.CreateNew(Language.DefaultLanguage, string.Empty, string.Empty);
            Add(text);
            return text;
        }

        /// <summary>
        /// Returns the first text in the given language, or null when there is none.
        /// </summary>
        public DispatchTypeText GetText(Language language)
        {
            foreach (var text in Items)
            {
                // When two texts share a language, the earlier one in the list wins.
                if (text.Language.Equals(language))
                {
                    return text;
                }
            }
            return null;
        }

        private void Child_Fetch(SafeDataReader safeDataReader)
        {
            // List-changed events are switched off during the bulk load and the previous setting
            // is restored afterwards, so bound controls are not notified once per row.
            var rlce = RaiseListChangedEvents;
            RaiseListChangedEvents = false;
            while (safeDataReader.Read())
            {
                Add(DispatchTypeText.Load(safeDataReader));
            }
            RaiseListChangedEvents = rlce;
        }

        internal static DispatchTypeTextCollection CreateNew()
        {
            return DataPortal.CreateChild<DispatchTypeTextCollection>();
        }

        internal static DispatchTypeTextCollection Load(SafeDataReader safeDataReader)
        {
            return DataPortal.FetchChild<DispatchTypeTextCollection>(safeDataReader);
        }
    }
}
