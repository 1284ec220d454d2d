/*
 * DutyList is the editable collection of Duty children, loaded by one query and saved as a unit.
 * GetList goes through the data portal to DataPortal_Fetch, which turns every row into a Duty and
 * then reads a setting deciding whether duplicate Show values are checked. DataPortal_Update first
 * deletes removed children, then inserts new ones and updates existing ones on one connection, and
 * finally publishes DutyListUpdatedEvent. Duplicate checking reruns on every child change and
 * removal and writes its result into each child's HasDuplicates flag.
 */
#region

using System;
using System.Collections.Generic;
using Csla;
using Csla.Core;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.ServiceBus;
using Beldelin.PromotionalOffice.Servicebus.Messages;

#endregion

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement {
    [Serializable]
    public class DutyList : PromoBaseLinkList<DutyList, Duty> {
        /// <summary>
        /// Used by data-binding AddNew; the new duty carries a temporary negative id until it is
        /// inserted.
        /// </summary>
        protected override object AddNewCore() {
            Duty dty = Duty.NewDuty();
            Add(dty);
            return dty;
        }

        #region Factory Methods

        internal static DutyList NewDutyList() {
            return new DutyList();
        }

        internal static DutyList GetDutyList(SafeDataReader dr) {
            return new DutyList(dr);
        }

        /// <summary>
        /// Root list for GetList; the reader constructor additionally marks the list as a child for
        /// use inside a parent.
        /// </summary>
        private DutyList() {}

        private DutyList(SafeDataReader dr) {
            MarkAsChild();
            Fetch(dr);
        }

        #endregion

        #region Data Access

        #region Data Access - Fetch

        protected void DataPortal_Fetch() {
            using(ConnectionManager<SqlConnection> cn = Database.GetConnectionManager()) {
                using(SqlCommand cm = cn.CreateCommand()) {
                    SQLDuty.GetList.PrepareSqlCommand(cm);
                    using(SafeDataReader dr = new SafeDataReader(cm.ExecuteReader())) {
                        Fetch(dr);
                    }
                }
            }

            // The setting is read after loading, so no check runs while rows are added. Lists
            // built through GetDutyList never set it, so checking stays off for them.
            checkDuplicatesEnabled = POSettings.GetSettingObject(false).GetSettingBool("DefaultValues",
                "DisallowDuplicateShowValues");
            CheckListForDuplicates();
        }

        #endregion

        #region Data Access - Update

        protected override void DataPortal_Update() {
            // List change events are off during the save and turned back on at the end.
            RaiseListChangedEvents = false;
            using(ConnectionManager<SqlConnection> dbManager = Database.GetConnectionManager()) {
                // Deletes run before inserts and updates; DeletedList is then cleared so a second
                // save does not delete again.
                foreach(Duty child in DeletedList) {
                    child.DeleteSelf(dbManager.Connection);
                }
                DeletedList.Clear();
                foreach(Duty child in this) {
                    if(child.IsNew) {
                        child.Insert(dbManager.Connection);
                    }
                    else {
                        child.Update(dbManager.Connection);
                    }
                }

            }
            // Published after the connection is released, and only when no child save threw.
            ServiceBusHelper.Publish(new DutyListUpdatedEvent());
            RaiseListChangedEvents = true;
        }

        #endregion

        #endregion

        #region Common Data Access

        private void Fetch(SafeDataReader dr) {
            RaiseListChangedEvents = false;
            while(dr.Read()) {
                Add(Duty.GetDuty(dr));
            }
            RaiseListChangedEvents = true;
        }

        #endregion

        #region Factory Methods

        public static DutyList GetList() {
            return DataPortal.Fetch<DutyList>();
        }

        #endregion

        #region Duplicates

        /// <summary>
        /// Set while the flags are being written, so change events raised meanwhile do not start
        /// another pass.
        /// </summary>
        private bool checkDuplicatesRunning;
        private bool checkDuplicatesEnabled;

        protected override void RemoveItem(int index) {
            base.RemoveItem(index);
            CheckListForDuplicates();
        }

        protected override void OnChildChanged(ChildChangedEventArgs e) {
            CheckListForDuplicates();
            base.OnChildChanged(e);
        }

        /// <summary>
        /// Counts each Show value, then flags every child whose value occurs more than once.
        /// Example: Show values "A", "B", "A" give A=2 and B=1, so the first and third are flagged
        /// and the second cleared. The dictionary compares case-sensitively, so "a" and "A" count
        /// apart.
        /// </summary>
        private void CheckListForDuplicates() {
            if(checkDuplicatesRunning || !checkDuplicatesEnabled) return;
            checkDuplicatesRunning = true;
            var dic = new Dictionary<string, int>();
            foreach(var duty in this) {
                if(dic.ContainsKey(duty.Show)) {
                    dic[duty.Show]++;
                } else {
                    dic.Add(duty.Show, 1);
                }
            }
            foreach(var duty in this) {
                if(dic[duty.Show] > 1) {
                    duty.HasDuplicates = true;
                } else {
                    duty.HasDuplicates = false;
                }
            }
            checkDuplicatesRunning = false;
        }

        #endregion

        /// <summary>
        /// Linear search by id; returns null when no child matches. Unsaved children are found by
        /// their negative temporary id.
        /// </summary>
        public Duty GetById(long dutyId) {
            foreach(Duty duty in this) {
                if(duty.DutyId == dutyId) return duty;
            }
            return null;
        }
    }
}
