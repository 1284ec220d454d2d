/*
 * Holds all print groups, saves them as one root list, and keeps each item's HasDuplicates flag in
 * line with the Show values of the whole list. GetList goes through the data portal to
 * DataPortal_Fetch. That method reads every row, then reads the setting that turns duplicate
 * checking on, then runs a first check. After that, removing an item or changing a child reruns
 * the check. DataPortal_Update first deletes the removed items and then inserts or updates the
 * remaining ones, all on one connection.
 */
using Csla;
using Csla.Core;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement {
    [Serializable]
    public class PrintGroupList : PromoBaseLinkList<PrintGroupList, PrintGroup> {
        #region automatic Code

        #region Override methods

        /// <summary>
        /// The item comes from NewPrintGroup, so it gets the next temporary negative id.
        /// </summary>
        protected override object AddNewCore() {
            PrintGroup item = PrintGroup.NewPrintGroup();
            Add(item);
            return item;
        }
        #endregion

        #region Factory Methods

        /// <summary>
        /// Creates an empty child list through the data portal.
        /// </summary>
        internal static PrintGroupList NewPrintGroupList() {
            return DataPortal.CreateChild<PrintGroupList>();
        }

        /// <summary>
        /// Fills the list from a reader through Child_Fetch. This path never reads the setting, so
        /// duplicate checking stays off for such lists.
        /// </summary>
        internal static PrintGroupList GetPrintGroupList(SafeDataReader dr) {
            return DataPortal.FetchChild<PrintGroupList>(dr);
        }

        private PrintGroupList() { }
        #endregion

        #region DataPortal Operations
        /// <summary>
        /// The setting is read only after all rows are loaded, so the first duplicate check runs
        /// over the complete list.
        /// </summary>
        protected void DataPortal_Fetch() {
            using (var cm = Database.GetConnectionManager()) {
                using (var cmd = cm.CreateCommand()) {
                    SQLPrintGroup.GetList.PrepareSqlCommand(cmd);
                    using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader())) Fetch(dr);
                }
            }
            checkDuplicatesEnabled = POSettings.GetSettingObject(false).GetSettingBool("DefaultValues", "DisallowDuplicateShowValues");
            CheckListForDuplicates();
        }

        /// <summary>
        /// List change events are off during the save, so items changing state do not notify bound
        /// controls; they are turned back on at the end.
        /// </summary>
        protected override void DataPortal_Update() {
            RaiseListChangedEvents = false;
            using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> cm = Database.GetConnectionManager()) {
                /* Because after the delete, mark as new must be called, so the IsDirty flag is set again correctly. */
                foreach (PrintGroup item in DeletedList) {
                    item.DeleteSelf(cm.Connection);
                }
                /* After the delete, the list must be cleared directly from the delete collection! */
                DeletedList.Clear();

                // Each remaining item is inserted or updated depending on IsNew; both methods skip
                // items that are not dirty.
                foreach (var item in this) {
                    if (item.IsNew) {
                        item.Insert(cm.Connection);
                    } else {
                        item.Update(cm.Connection);
                    }
                }
            }
            RaiseListChangedEvents = true;
        }
        #endregion

        #region Data Access
        #region fetch

        void Child_Fetch(SafeDataReader dr) {
            this.Fetch(dr);
        }

        /// <summary>
        /// Events are suspended while rows are added, so loading raises no notification for each
        /// row.
        /// </summary>
        private void Fetch(SafeDataReader dr) {
            RaiseListChangedEvents = false;
            while (dr.Read()) {
                Add(PrintGroup.GetPrintGroup(dr));
            }
            RaiseListChangedEvents = true;
        }
        #endregion

        #endregion
        #endregion

        #region Factory
        public static PrintGroupList GetList() {
            return DataPortal.Fetch<PrintGroupList>();
        }
        #endregion

        #region events

        /// <summary>
        /// checkDuplicatesRunning blocks re-entry if setting the flags leads back into the check
        /// through child change notifications. checkDuplicatesEnabled stays false until
        /// DataPortal_Fetch reads the setting.
        /// </summary>
        private bool checkDuplicatesRunning = false;
        private bool checkDuplicatesEnabled = false;

        /// <summary>
        /// Removing one of two equal Show values must clear the flag on the item that remains.
        /// </summary>
        protected override void RemoveItem(int index) {
            base.RemoveItem(index);
            CheckListForDuplicates();
        }

        protected override void OnChildChanged(ChildChangedEventArgs e) {
            CheckListForDuplicates();
            base.OnChildChanged(e);
        }

        /// <summary>
        /// First counts each Show value, then flags the items whose count is above 1. For example,
        /// the values A, B, A give A=2 and B=1, so the first and third items are flagged and the
        /// second is cleared. Matching is exact and case-sensitive, so "a" and "A" are not
        /// duplicates.
        /// </summary>
        private void CheckListForDuplicates() {
            if (checkDuplicatesRunning || !checkDuplicatesEnabled) return;
            checkDuplicatesRunning = true;
            var lookupList = new Dictionary<String, int>();
            foreach (var printGroup in this) {
                if (lookupList.ContainsKey(printGroup.Show)) {
                    lookupList[printGroup.Show] += 1;
                } else {
                    lookupList.Add(printGroup.Show, 1);
                }
            }
            foreach (var printGroup in this) {
                printGroup.HasDuplicates = lookupList[printGroup.Show] > 1;
            }
            checkDuplicatesRunning = false;
        }
        #endregion
    }
}
