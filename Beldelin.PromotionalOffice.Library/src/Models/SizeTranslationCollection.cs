/*
 * Holds the editable list of size translations for one parent and keeps their duplicate-language
 * checks up to date. Rows added through data binding start with the default language and an empty
 * value. Child_Fetch turns every remaining reader row into a SizeTranslation. Any change to a
 * child's LanguageId makes every item run its duplicate check again.
 */
using Beldelin.PromotionalOffice.DataLayer;
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models
{
    [Serializable()]
    public class SizeTranslationCollection : BusinessBindingListBase<SizeTranslationCollection, SizeTranslation>
    {
        private SizeTranslationCollection()
        {
            this.AllowEdit = true;
            this.AllowNew = true;
            this.AllowRemove = true;
        }

        protected override object AddNewCore()
        {
            var child = SizeTranslation.CreateNew(Language.DefaultLanguage,"");
            this.Add(child);
            return child;
        }

        private void Child_Fetch(SafeDataReader reader)
        {
            // Switches list-changed events off during loading so bound controls are not notified
            // once per row, then restores the previous setting.
            bool raiseListChangedEvents = this.RaiseListChangedEvents;
            this.RaiseListChangedEvents = false;
            while (reader.Read())
                Add(SizeTranslation.Load(reader));
            this.RaiseListChangedEvents = raiseListChangedEvents;
        }

        internal static SizeTranslationCollection CreateNew()
        {
            return DataPortal.CreateChild<SizeTranslationCollection>();
        }

        internal static SizeTranslationCollection Load(SafeDataReader reader)
        {
            return DataPortal.FetchChild<SizeTranslationCollection>(reader);
        }

        protected override void OnChildChanged(Csla.Core.ChildChangedEventArgs e)
        {
            // Every item is checked, not only the changed one. For example, with A in de and B in
            // en, changing B to de makes both duplicates; changing B back must clear A as well.
            if (e.PropertyChangedArgs != null && e.PropertyChangedArgs.PropertyName == "LanguageId")
            {
                foreach (SizeTranslation item in this)
                {
                    item.CheckForDuplicates();
                }
            }
            base.OnChildChanged(e);
        }
    }
}
