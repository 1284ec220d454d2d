/*
 * Editable CSLA root list of all collective invoices, loaded and saved through the data portal. A
 * fetch reads every row, then reads the DisallowDuplicateShowValues setting and flags duplicates.
 * A save deletes removed items first, then inserts new items and updates existing ones, then
 * publishes an update event on the service bus. Duplicate flags are recalculated when an item is
 * removed, when any child changes, or through ForceDuplicateCheck. Each recalculation counts the
 * Show values and sets every item's HasDuplicates, which drives the item's validation rule.
 */
using System;
using System.Collections.Generic;
using Csla;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.DataLayer;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.ServiceBus;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class CollectiveInvoiceList : PromoBaseLinkList<CollectiveInvoiceList, CollectiveInvoice>
    {
        #region Factory Methods

        /// <summary>
        /// Creates an item with a temporary negative id, adds it and returns it, as a binding
        /// source expects.
        /// </summary>
        protected override object AddNewCore()
        {
            var collectiveInvoice = CollectiveInvoice.NewCollectiveInvoice();
            Add(collectiveInvoice);
            return collectiveInvoice;
        }

        private CollectiveInvoiceList() { }

        /// <summary>
        /// An empty list starts with duplicate checking off, until ForceDuplicateCheck is called.
        /// </summary>
        internal static CollectiveInvoiceList NewCollectiveInvoiceList()
        {
            return new CollectiveInvoiceList();
        }

        internal static CollectiveInvoiceList GetCollectiveInvoiceList(Csla.Data.SafeDataReader dr)
        {
            return new CollectiveInvoiceList(dr);
        } 
        #endregion

        #region Constructors
        /// <summary>
        /// Builds the list as a child of another object. The duplicate setting is not read on this
        /// path, so checks stay off.
        /// </summary>
        private CollectiveInvoiceList(Csla.Data.SafeDataReader dr)
        {
            MarkAsChild();
            Fetch(dr);
        } 
        #endregion

        #region Data Access
        /// <summary>
        /// The setting is read only after all rows are loaded. Adding rows therefore triggers no
        /// check, and one check then runs over the full list.
        /// </summary>
        protected void DataPortal_Fetch()
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    SQLCollectiveInvoice.GetList.PrepareSqlCommand(cmd);
                    using (Csla.Data.SafeDataReader dr = new Csla.Data.SafeDataReader(cmd.ExecuteReader()))
                    {
                        Fetch(dr);
                    }
                }
            }
            _checkDuplicatesEnabled =
                SettingsManagement.POSettings.GetSettingObject(false).GetSettingBool("DefaultValues",
                                                                                "DisallowDuplicateShowValues");
            CheckListForDuplicates();
        }

        #region Update
        /// <summary>
        /// Updates without parents
        /// </summary>
        protected override void DataPortal_Update()
        {
            RaiseListChangedEvents = false;
            using (var ctx = Database.GetConnectionManager())
            {
                // Deletions run first. DeletedList is then cleared so those rows are not deleted a
                // second time.
                foreach (CollectiveInvoice deletedInvoice in DeletedList)
                {
                    deletedInvoice.DeleteSelf(ctx.Connection);
                }
                DeletedList.Clear();

                // add/update any current child objects
                foreach (CollectiveInvoice collectiveInvoice in this)
                {
                    // New items are inserted and the rest updated. Each call itself skips clean
                    // items.
                    if (collectiveInvoice.IsNew)
                    {
                        collectiveInvoice.Insert(ctx.Connection);
                    }
                    else
                    {
                        collectiveInvoice.Update(ctx.Connection);
                    }
                }
            }
            RaiseListChangedEvents = true;
            // Reached only if every write succeeded, after the connection has been disposed.
            ServiceBusHelper.Publish(new Servicebus.Messages.CollectiveInvoiceListUpdatedEvent());
        } 
        #endregion
        #endregion

        /// <summary>
        /// Adds one item per row until the reader is exhausted. List change events stay silent
        /// while loading.
        /// </summary>
        private void Fetch(Csla.Data.SafeDataReader dr)
        {
            RaiseListChangedEvents = false;

            while (dr.Read())
            {
                Add(CollectiveInvoice.GetCollectiveInvoice(dr));
            }
            RaiseListChangedEvents = true;
        }

        #region Lists

        /// <summary>
        /// Fetches the list and appends two entries with ids -1 and -2 and translated text. Each
        /// NewCollectiveInvoice call also moves the shared negative id counter before SetId
        /// overwrites the id.
        /// </summary>
        public static CollectiveInvoiceList GetListWithAnyFilter()
        {
            var list = GetList();
            var translator = DefaultApplicationContext.Current.GetService<Module.Translator.ITranslatorModule>();
            
            CollectiveInvoice collectiveInvoice = CollectiveInvoice.NewCollectiveInvoice();
            collectiveInvoice.Description = translator.GetLanguageString("AnyCollectiveInvoice");
            collectiveInvoice.SetId = -1;
            collectiveInvoice.Show = translator.GetLanguageString("AnyCollectiveInvoice");
            list.Add(collectiveInvoice);

            collectiveInvoice = CollectiveInvoice.NewCollectiveInvoice();
            collectiveInvoice.Description = translator.GetLanguageString("NoCollectiveInvoice");
            collectiveInvoice.SetId = -2;
            collectiveInvoice.Show = translator.GetLanguageString("NoCollectiveInvoice");
            list.Add(collectiveInvoice);
            return list;
        }

        public static CollectiveInvoiceList GetList()
        {
            return DataPortal.Fetch<CollectiveInvoiceList>();
        }

        #endregion

        #region Specific Stuff

        /// <summary>
        /// Re-entry guard. While a check runs, nested calls, for example from OnChildChanged,
        /// return at once.
        /// </summary>
        bool _checkDuplicatesRunning;
        /// <summary>
        /// False by default. It is set from the setting on fetch, or permanently by
        /// ForceDuplicateCheck.
        /// </summary>
        bool _checkDuplicatesEnabled;

        /// <summary>
        /// Rechecks after removal, so an item that has lost its twin is cleared.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            CheckListForDuplicates();
        }

        /// <summary>
        /// Rechecks on every child change, so editing one Show can set or clear flags on other
        /// items.
        /// </summary>
        protected override void OnChildChanged(Csla.Core.ChildChangedEventArgs e)
        {
            // Force a recheck
            CheckListForDuplicates();

            base.OnChildChanged(e);
        }

        /// <summary>
        /// Example: Show values "A", "B", "A" and null give counts A:2 and B:1. Both "A" items are
        /// flagged, and "B" and the null item are not. The dictionary's default string comparison
        /// is case-sensitive, so "a" and "A" do not count as duplicates.
        /// </summary>
        private void CheckListForDuplicates()
        {
            // Prevent loop passing thru code twice
            if (_checkDuplicatesRunning || !_checkDuplicatesEnabled) return;
            _checkDuplicatesRunning = true;

            //Create a list to determine how often the value is present.
            Dictionary<string, int> occurrencesList = new Dictionary<string, int>();
            foreach (var collectiveInvoice in this)
            {
                if (collectiveInvoice.Show == null) continue;
                if (occurrencesList.ContainsKey(collectiveInvoice.Show))
                {
                    occurrencesList[collectiveInvoice.Show]++;
                }
                else
                {
                    occurrencesList.Add(collectiveInvoice.Show,1);
                }
            }

            //Run though the list and set the HasDuplicate if the value if > 1
            foreach (var collectiveInvoice in this)
            {
                // Testing for null first avoids a dictionary lookup with a null key, which would
                // throw.
                collectiveInvoice.HasDuplicates = collectiveInvoice.Show != null && occurrencesList[collectiveInvoice.Show] > 1;
            }
            _checkDuplicatesRunning = false;
        }

        /// <summary>
        /// Returns the first item whose Show is exactly equal, or null if none is. Passing null
        /// matches the first item whose Show is null.
        /// </summary>
        public CollectiveInvoice GetItemByShow(string show)
        {
            foreach (var collectiveInvoice in this)
            {
                if (collectiveInvoice.Show == show) return collectiveInvoice;
            }
            return null;
        }

        /// <summary>
        /// Turns checking on for this instance for good, even when the setting is off.
        /// </summary>
        public void ForceDuplicateCheck()
        {
            _checkDuplicatesEnabled = true;
            CheckListForDuplicates();
        }
        #endregion

    }
}
