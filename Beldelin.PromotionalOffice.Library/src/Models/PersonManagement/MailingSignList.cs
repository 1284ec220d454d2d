/*
 * Keeps an editable list of MailingSign items for one PrimaryReferenceType. The list is filled
 * either from a reader supplied by a parent object, in which case the list is a child, or through
 * DataPortal by reference type. Saving deletes the removed items, then inserts the new items and
 * updates the others over one connection, and afterwards publishes a MailingSignListUpdatedEvent.
 * When the DisallowDuplicateShowValues setting is on, every item is flagged if another item in the
 * list shares its Show value, and this is recomputed after each removal and each child change.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;

using Beldelin.PromotionalOffice.Servicebus.Messages;
using ServiceBus = Beldelin.PromotionalOffice.ServiceBus;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable()]
    public class MailingSignList : Beldelin.PromotionalOffice.Library.Models.Base.PromoBaseLinkList<MailingSignList, MailingSign>
    {
        /// <summary>
        /// checkDuplicatesRunning guards CheckListForDuplicates against re-entry.
        /// checkDuplicatesEnabled is set only in DataPortal_Fetch, so lists built by
        /// NewMailingSignList or GetMailingSignList never run the duplicate check.
        /// </summary>
        private bool checkDuplicatesRunning, checkDuplicatesEnabled;
        private PrimaryReferenceType referenceType;

        /// <summary>
        /// New items get the list's reference type. That type is only assigned in DataPortal_Fetch,
        /// so on other lists it is the enum's default value.
        /// </summary>
        protected override object AddNewCore()
        {
            var item = MailingSign.NewMailingSign();
            item.PrimaryReferenceTypeId = (int)this.ReferenceType;
            this.Add(item);
            return item;
        }

        internal static MailingSignList NewMailingSignList(bool asChild)
        {
            MailingSignList result = new MailingSignList();
            if (asChild)
                result.MarkAsChild();
            return result;
        }

        #region Factory Methods

        internal static MailingSignList GetMailingSignList(Csla.Data.SafeDataReader dr)
        {
            return new MailingSignList(dr);
        }

        #endregion

        #region Constructor

        private MailingSignList()
        { /* require use of factory method */ }

        /// <summary>
        /// MarkAsChild must come before Fetch so that InsertItem marks each loaded item as a new
        /// child. MarkOld then turns the items back into existing rows, so a later save updates
        /// them instead of inserting them.
        /// </summary>
        private MailingSignList(Csla.Data.SafeDataReader dr)
        {
            MarkAsChild();
            this.Fetch(dr);
            this.MarkOld();
        }

        /// <summary>
        /// Consumes every remaining row of the caller's reader. List-changed events are suppressed
        /// while the bulk add runs.
        /// </summary>
        private void Fetch(Csla.Data.SafeDataReader dr)
        {
            this.RaiseListChangedEvents = false;
            while (dr.Read())
            {
                this.Add(MailingSign.GetMailingSign(dr));
            }
            this.RaiseListChangedEvents = true;
        }

        #endregion //Constructor

        /// <summary>
        /// Carries the owner reference type from GetList to DataPortal_Fetch.
        /// </summary>
        [Serializable()]
        protected class PrimaryCriteria
        {
            public PrimaryReferenceType OwnerReferenceType;


            public PrimaryCriteria(PrimaryReferenceType ownerReferenceType)
            {
                OwnerReferenceType = ownerReferenceType;
            }
        }

        protected void DataPortal_Fetch(PrimaryCriteria crit)
        {
            // Stored so that AddNewCore and the update event can use the type later.
            ReferenceType = crit.OwnerReferenceType;

            this.Fetch(crit.OwnerReferenceType);

            checkDuplicatesEnabled = POSettings.GetSettingObject(false).GetSettingBool("DefaultValues", "DisallowDuplicateShowValues");
            CheckListForDuplicates();
        }

        private PrimaryReferenceType ReferenceType
        {
            get { return referenceType; }
            set { referenceType = value; }
        }

        /// <summary>
        /// Deleted items go first, and DeletedList is cleared so a second save does not delete them
        /// again. Each remaining item is inserted when IsNew and updated otherwise. The event is
        /// published only after the connection has been disposed.
        /// </summary>
        protected override void DataPortal_Update()
        {
            this.RaiseListChangedEvents = false;
            using (var ctx = Database.GetConnectionManager())
            {
                foreach (var item in base.DeletedList)
                    item.DeleteSelf(ctx.Connection);

                base.DeletedList.Clear();

                foreach (var item in this)
                {
                    if (item.IsNew)
                       item.Insert(ctx.Connection);
                    else
                        item.Update(ctx.Connection);
                }
            }

            ServiceBus.ServiceBusHelper.Publish(new MailingSignListUpdatedEvent()
            {
                PriRefType = (int)ReferenceType
            });

            this.RaiseListChangedEvents = true;
        }

        private void Fetch(PrimaryReferenceType type)
        {
            this.RaiseListChangedEvents = false;

            using(var ctx = Database.GetConnectionManager())
            {
                using(var command = ctx.CreateCommand())
                {
                    SQLMailingSign.GetList.PrepareSqlCommand(command);
                    command.Parameters.AddWithValue("@OwnerReferenceType", (int)type);

                    using(var reader = new SafeDataReader(command.ExecuteReader()))
                    {
                        while (reader.Read())
                        {
                            this.Add(MailingSign.GetMailingSign(reader));
                        }
                    }
                }
            }

            this.RaiseListChangedEvents = true;
        }

        /// <summary>
        /// DataPortal.Fetch creates the list and runs DataPortal_Fetch with this criteria. That
        /// load reads the items and then evaluates duplicates.
        /// </summary>
        public static MailingSignList GetList(PrimaryReferenceType reference)
        {
            return DataPortal.Fetch<MailingSignList>(new PrimaryCriteria(reference));
        }

        public void MarkOld()
        {
            foreach (var item in this)
                item.MakeOld();
        }

        /// <summary>
        /// Only a child list forces each added item to be a new child. On root lists, items are
        /// added unchanged.
        /// </summary>
        protected override void InsertItem(int index, MailingSign item)
        {
            if (this.IsChild)
            {
                item.MakeChild();
                item.MakeNew();
            }
            base.InsertItem(index, item);
        }

        /// <summary>
        /// Gets the item with the given mailing sign identifier.
        /// </summary>
        /// <param name="mailingSignId">The mailing sign identifier.</param>
        /// <returns></returns>
        public MailingSign GetItem(long mailingSignId)
        {
            foreach (var item in this)
                if (mailingSignId == item.MailingSignId)
                    return item;

            return null;
        }

        /// <summary>
        /// Joins ShortShowString values with "; ". For items X and Y the result is "X; Y", and an
        /// empty list gives an empty string.
        /// </summary>
        public override string ToString()
        {
            string ret = string.Empty;
            foreach (var item in this)
            {
                ret += item.ShortShowString;
                if (item != this[this.Count - 1])
                    ret += "; ";
            }
            return ret;
        }

        protected override void RemoveItem(int index)
        {
            // The duplicates are recounted after the base removal, so the removed item no longer
            // counts.
            base.RemoveItem(index);
            CheckListForDuplicates();
        }

        protected override void OnChildChanged(Csla.Core.ChildChangedEventArgs e)
        {
            CheckListForDuplicates();

            base.OnChildChanged(e);
        }

        /// <summary>
        /// Counts each Show value, then sets HasDuplicates on every item whose count is above one.
        /// For Show values "A", "B", "A" the counts are A=2 and B=1, so the first and third items
        /// are flagged. The running flag stops nested calls that setting HasDuplicates may raise
        /// through OnChildChanged.
        /// </summary>
        private void CheckListForDuplicates()
        {
            if (checkDuplicatesRunning || !checkDuplicatesEnabled)
                return;
            checkDuplicatesRunning = true;

            Dictionary<string, int> numDuplicateValues = new Dictionary<string, int>();

            foreach (var item in this)
            {
                if (!numDuplicateValues.ContainsKey(item.Show))
                {
                    numDuplicateValues.Add(item.Show, 1);
                }
                else
                {
                    numDuplicateValues[item.Show]++;
                }
            }

            foreach (var item in this)
            {
                item.HasDuplicates = numDuplicateValues[item.Show] > 1;
            }

            checkDuplicatesRunning = false;
        }

        /// <summary>
        /// Gets the item with the given show value.
        /// </summary>
        /// <param name="showValue">The show value.</param>
        /// <returns></returns>
        public MailingSign GetItemWithShowValue(string showValue)
        {
            foreach (var item in this)
                if (item.Show == showValue) return item;

            return null;
        }
    }
}
