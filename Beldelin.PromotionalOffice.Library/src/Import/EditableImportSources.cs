/*
 * Holds the editable list of import sources, loaded from the ImportSource table in one query and
 * bound to editing UIs. New rows come from ImportSourceEdit.CreateNew, and removing a system
 * source throws before the item leaves the list.
 */
using System;

using Csla;

using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.Import
{
    [Serializable]
    public class EditableImportSources : DynamicBindingListBase<ImportSourceEdit>
    {
        /// <summary>
        /// Private so the list is built only by the data portal through GetImportSources.
        /// </summary>
        private EditableImportSources()
        {
            AllowNew = true;
            AllowRemove = true;
            AllowEdit = true;
        }
        protected override object AddNewCore()
        {
            var newCompany = ImportSourceEdit.CreateNew();
            Add(newCompany);
            return newCompany;
        }
        protected override void RemoveItem(int index)
        {
            if (this[index].IsSystemSource)
            {
                throw new InvalidOperationException(DefaultApplicationContext.Current.GetService<ITranslatorModule>().GetLanguageString("CannotDeleteSystemSource"));
            }

            base.RemoveItem(index);
        }
        public static EditableImportSources GetImportSources()
        {
            return DataPortal.Fetch<EditableImportSources>();
        }

        private void DataPortal_Fetch()
        {
            // List-changed events are switched off during the bulk load so bound controls aren't
            // notified once per row, then set back to their previous value.
            var rlce = RaiseListChangedEvents;
            RaiseListChangedEvents = false;
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    cmd.CommandText = "SELECT [ImportSourceId], [Name], [ImportSourceIdentifier], [SystemSource] FROM [ImportSource]";
                    var reader = cmd.ExecuteSafeReader();
                    while (reader.Read())
                    {
                        // Load reads the row the reader currently points at without moving the
                        // reader.
                        Add(ImportSourceEdit.Load(reader));
                    }
                }
            }

            RaiseListChangedEvents = rlce;
        }
    }
}
