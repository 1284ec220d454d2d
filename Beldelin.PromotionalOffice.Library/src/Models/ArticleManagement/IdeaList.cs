/*
 * IdeaList is a CSLA list of Idea children. It can be loaded as a root through DataPortal.Fetch,
 * which opens its own connection and runs the GetList query, or as a child from a reader supplied
 * by a parent. Saving deletes removed items first, then inserts new ones and updates existing ones
 * over one connection, then publishes IdeaListUpdatedEvent. When items are added, removed or
 * changed, the list counts Show values and sets each idea's HasDuplicates flag, which the idea's
 * rule turns into an error. Checking only runs when enabled by a setting.
 */
using Csla;
using Csla.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.ServiceBus;
using Beldelin.PromotionalOffice.Servicebus.Messages;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    /// <summary cref="IdeaList">
    /// This is the business object for a idealist
    /// </summary>
    [Serializable]
    public class IdeaList : PromoBaseLinkList<IdeaList, Idea>
    {
	    #region Constructor

        /// <summary>
        /// Re-entry guard: setting HasDuplicates runs rules on the idea, and the resulting
        /// notifications can lead back into CheckListForDuplicates while it is still working.
        /// </summary>
        private bool checkDuplicatesRunning;
        /// <summary>
        /// Set only in DataPortal_Fetch from the DisallowDuplicateShowValues setting; lists built
        /// by the other factories keep it false and skip the check.
        /// </summary>
        private bool checkDuplicatesEnabled;

        private IdeaList()
		{ /* Require use of factory methods */ }

        /// <summary>
        /// Loads a <see cref="IdeaList"/> collection from the database
        /// </summary>
        /// <param name="dr">The data record containing all required data fields.</param>
        private IdeaList(SafeDataReader dr)
		{
            MarkAsChild();
            Fetch(dr);
            MarkOld();
        }

	    #endregion

        /// <summary>
        /// The new idea has a negative temporary id and goes through InsertItem, so child marking
        /// and the duplicate check apply to it.
        /// </summary>
        protected override object AddNewCore()
        {
            var newItem = Idea.NewIdea();
            Add(newItem);
            return newItem;
        }

	    #region Factory Methods

        internal static IdeaList NewIdeaList()
        {
            return new IdeaList();
        }

        internal static IdeaList NewChildList()
        {
            return DataPortal.CreateChild<IdeaList>();
        }

        internal static IdeaList GetIdeaList(SafeDataReader dr)
        {
            return DataPortal.FetchChild<IdeaList>(dr);
        }

        /// <summary>
        /// Loads a <see cref="IdeaList"/> collection from the database
        /// </summary>
        protected void DataPortal_Fetch()
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    SQLIdea.GetList.PrepareSqlCommand(cmd);

                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        Fetch(dr);
                    }
                }
            }

            // The setting is read after loading, so the Add calls during a first Fetch skip the
            // check, and the next line checks all loaded items in one pass.
            checkDuplicatesEnabled = POSettings.GetSettingObject(false).GetSettingBool("DefaultValues", "DisallowDuplicateShowValues");    
            CheckListForDuplicates();
        }

        /// <summary>
        /// Updates all changes to a <see cref="IdeaList"/> collection in the database,
        /// including any deleted <see cref="Idea"/> objects.
        /// </summary>
        protected override void DataPortal_Update()
        {
            // Change events stay off for the whole save and are only switched back on if no
            // exception occurs.
            RaiseListChangedEvents = false;
            using (var cm = Beldelin.PromotionalOffice.DataLayer.Database.GetConnectionManager())
            {
                // update (thus deleting) any deleted child objects
                foreach (var imFeed in DeletedList)
                {
                    imFeed.DeleteSelf(cm.Connection);
                }

                // now that they are deleted, remove them from memory too
                DeletedList.Clear();

                // add/update any current child objects
                foreach (var imFeed in this)
                {
                    // IsNew decides between insert and update; both methods skip items that are
                    // not dirty.
                    if (imFeed.IsNew)
                    {
                        imFeed.Insert(cm.Connection);
                    }
                    else
                    {
                        imFeed.Update(cm.Connection);
                    }
                }
            }

            // Published after the connection has been disposed and only when every child was saved
            // without an exception.
            var updatedEvent = ServiceBusEventFactory.CreateEvent<IdeaListUpdatedEvent>();
            ServiceBusHelper.Publish(updatedEvent);
            RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Loads all <see cref="IdeaList"/> collection items from the given SafeDataReader.
        /// </summary>
        /// <param name="dr">The SafeDataReader to use.</param>
        private void Child_Fetch(SafeDataReader dr)
        {
            Fetch(dr);
        }

        /// <summary>
        /// Loads a <see cref="IdeaList"/> collection from the given SafeDataReader.
        /// </summary>
        private void Fetch(SafeDataReader dr)
        {
            // Each row becomes an Idea through GetIdea. InsertItem marks items new when the list
            // is a child, and the MarkOld below resets every item to old, so loaded rows are not
            // inserted again.
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                Add(Idea.GetIdea(dr));
            }
            MarkOld();
            RaiseListChangedEvents = true;
        }
        #endregion

        #region Factory Methods

        public static IdeaList GetList()
        {
            return DataPortal.Fetch<IdeaList>();
        }

        #endregion

        /// <summary>
        /// An item whose IdeaId is already present is silently ignored. In a child list the added
        /// item is made a child and marked new, so the next save treats it as new.
        /// </summary>
        protected override void InsertItem(int index, Idea item)
        {
            if (Contains(item)) return;
            base.InsertItem(index, item);
            if (IsChild)
            {
                item.MakeChild();
                item.MakeNew();
            }
            CheckListForDuplicates();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            CheckListForDuplicates();
        }

        public void MarkOld()
        {
            foreach (var idea in this)
            {
                idea.MakeOld();
            }
        }

        /// <summary>
        /// Joins ShortShowString values with "; ", e.g. "A", "B", "C" gives "A; B; C"; an empty
        /// list gives an empty string. The last-item test compares references.
        /// </summary>
        public override string ToString()
        {
            var ideaStringBuilder = new System.Text.StringBuilder();

            // Loop through each item
            foreach (var idea in this)
            {
                ideaStringBuilder.Append(idea.ShortShowString);

                // Append delimeter for non last element
                if (idea != this[Count - 1])
                {
                    ideaStringBuilder.Append("; ");
                }
            }

            return ideaStringBuilder.ToString();
        }

        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            // Flags are refreshed before the base class raises the event, so handlers see current
            // duplicate state.
            CheckListForDuplicates();
            base.OnChildChanged(e);
        }

        /// <summary>
        /// Two passes: count each Show value, then flag ideas whose count exceeds one. With Show
        /// values "X", "Y", "X", the counts are X=2 and Y=1, so the first and third ideas are
        /// flagged. The dictionary's default comparer is case-sensitive.
        /// </summary>
        private void CheckListForDuplicates()
        {
            if (checkDuplicatesRunning || !checkDuplicatesEnabled) return;
            checkDuplicatesRunning = true;
            
            var dictionary = new Dictionary<string, int>();

            foreach (var idea in this)
            {
                if (dictionary.ContainsKey(idea.Show))
                {
                    dictionary[idea.Show]++;
                }
                else
                {
                    dictionary.Add(idea.Show, 1);
                }
            }

            foreach (var idea in this)
            {
                idea.HasDuplicates = dictionary[idea.Show] > 1;
            }

            checkDuplicatesRunning = false;
        }

        /// <summary>
        /// Returns the first idea with the given id, or null when none matches.
        /// </summary>
        public Idea GetItem(long ideaId)
        {
            foreach (var item in this.Where(item => item.IdeaId == ideaId))
            {
                return item;
            }

            return null;
        }
    }
}
