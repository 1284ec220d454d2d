/*
 * Loads every row of the IndentCustomEvent table into an editable list. It can keep only the rows
 * that ShownOnCategorieId accepts for a category, and it saves the list back in one batch. Saving
 * must store an event before any event that points at it through VisibleAfterEventId. Unsaved
 * references hold a non-positive temporary key, which is swapped for the referenced item's key
 * after each pass. Deleted items then go through the data portal, and RemoveItem clears references
 * to an item before the item leaves the list.
 */
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using System;
using System.Linq;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    [Serializable]
    public class IndentCustomEventList : DisposableBusinessListBase<IndentCustomEventList, IndentCustomEvent>
    {
        /// <summary>
        /// Both fetch overloads use this column list. It has no WHERE clause, so category filtering
        /// happens in memory after each row is read.
        /// </summary>
        private const string SelectAllCommand =
            "\r\nSELECT\r\n\t[IndentCustomEventId],\r\n\t[SortNumber],\r\n\t[Name],\r\n\t[DirectAssignedUserId]," +
            "\r\n\t[AssignType],\r\n\t[EventDateType],\r\n\t[EventDateDays],\r\n\t[IsMailEvent]," +
            "\r\n\t[MailTemplatePackId],\r\n\t[TIMESTAMP],\r\n    [CustomEventType],\r\n    [VisibleAfterEventId]," +
            "\r\n    [CategorieIdString],\r\n    [DirectAssignedCalendarGroupId]\r\nFROM \r\n\t[IndentCustomEvent]";

        /// <summary>
        /// Runs when a bound view or AddNew asks for a row. The new event comes from
        /// IndentCustomEvent.CreateNewObject and is added to the list before it is returned.
        /// </summary>
        protected override object AddNewCore()
        {
            IndentCustomEvent item = IndentCustomEvent.CreateNewObject();
            Add(item);
            return item;
        }

        #region Data Access & Factory Methods

        protected void DataPortal_Fetch()
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = SelectAllCommand;

                    using (var dr = cmd.ExecuteSafeReader())
                    {
                        while (dr.Read())
                        {
                            var item = IndentCustomEvent.FetchItem(dr);
                            Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same query as the parameterless fetch, but keeps each event only if
        /// ShownOnCategorieId accepts the given category, so every row is still read from the
        /// database.
        /// </summary>
        protected void DataPortal_Fetch(int? categorieId)
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = SelectAllCommand;

                    using (var dr = cmd.ExecuteSafeReader())
                    {
                        while (dr.Read())
                        {
                            var item = IndentCustomEvent.FetchItem(dr);
                            if (item.ShownOnCategorieId(categorieId))
                                Add(item);
                        }
                    }
                }
            }
        }

        #endregion

        #region Update (batch)

        /// <summary>
        /// The TransactionScope attribute puts the whole batch, inserts, updates and deletes alike,
        /// inside one transaction.
        /// </summary>
        [Transactional(Csla.TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            // List change notifications are off during the save, so bound views do not react to
            // each child's state change. They are turned on again after Child_Update returns.
            RaiseListChangedEvents = false;
            // The connection manager is held open for the whole of Child_Update.
            using (var cm = Database.GetConnectionManager())
            {
                Child_Update();
            }
            RaiseListChangedEvents = true;
        }

        protected override void Child_Update(params object[] parameters)
        {
            // The previous setting is restored in the finally block, so a caller that already
            // turned notifications off, such as DataPortal_Update, keeps them off.
            bool oldRLCE = this.RaiseListChangedEvents;
            this.RaiseListChangedEvents = false;

            try
            {
                // Repeated until a pass saves nothing, so in a chain of new events each one is
                // saved once the event it references has its stored key.
                bool saved = true;
                while (saved)
                {
                    saved = false;
                    //Save all new events without VisibleAfterEventReference
                    foreach (var child in this)
                    {
                        if (!child.IsDirty)
                            continue;

                        // An event whose VisibleAfterEventId is still non-positive points at an
                        // unsaved event, so it is held back until the loop below replaces that
                        // key. Example: item B has VisibleAfterEventId -3 and item A has
                        // OldPrimaryId -3. In the first pass A is saved and B is skipped, then B's
                        // reference is set to A.PrimaryId, and the next pass saves B.
                        if (child.VisibleAfterEventId != null && child.VisibleAfterEventId <= 0)
                            continue;
                        //If IndentCustomEvent is dirty insert/update entry
                        Csla.DataPortal.UpdateChild(child, parameters);
                        saved = true;
                    }
                    //Update childs with VisisbleAfterEventReference
                    foreach (var child in this)
                    {
                        if (child.VisibleAfterEventId != null && child.VisibleAfterEventId <= 0)
                        {
                            // A non-positive VisibleAfterEventId matches the OldPrimaryId of
                            // another item in this list; once that item is saved, its PrimaryId
                            // holds the stored key, else still its temporary key. If no item
                            // matches, the reference is cleared to null.
                            IndentCustomEvent found = this.FirstOrDefault(c => c.OldPrimaryId == child.VisibleAfterEventId.Value);
                            child.VisibleAfterEventId = found == null ? default(long?) : found.PrimaryId;
                        }
                    }
                }

                // Third pass: saves the events still held back above, whose references never
                // resolved, plus anything still dirty.
                foreach (var child in this)
                {
                    if (!child.IsDirty)
                        continue;

                    //If IndentCustomEvent is dirty insert/update entry
                    Csla.DataPortal.UpdateChild(child, parameters);
                }

                // Deleted items with HasStoredReferenceValue set are sent to the data portal
                // first, and those without it follow in the second loop.
                foreach (var item in this.DeletedList)
                {
                    if (item.HasStoredReferenceValue)
                        Csla.DataPortal.UpdateChild(item, parameters);
                }
                foreach (var item in this.DeletedList)
                {
                    if (!item.HasStoredReferenceValue)
                        Csla.DataPortal.UpdateChild(item, parameters);
                }
                // removes all previous deleted items
                DeletedList.Clear();
            }
            finally
            {
                this.RaiseListChangedEvents = oldRLCE;
            }
        }

        /// <summary>
        /// Before the base removal, every event whose VisibleAfterEventId equals the removed item's
        /// PrimaryId gets a null reference. For example, removing an item with PrimaryId 12 clears
        /// VisibleAfterEventId 12 on every event that held it.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            var item = this[index];
            foreach (var child in this)
            {
                if (child.VisibleAfterEventId == item.PrimaryId)
                    child.VisibleAfterEventId = default(long?);
            }
            base.RemoveItem(index);
        }
        #endregion

        #region Methods

        /// <summary>
        /// A linear scan that compares IndentCustomEventId, not PrimaryId. It returns false for an
        /// empty list.
        /// </summary>
        public bool ContainsCustomEventId(long customEventId)
        {
            foreach (var item in this)
            {
                if (item.IndentCustomEventId == customEventId)
                    return true;
            }
            return false;
        }
        #endregion
        /// <summary>
        /// Both GetList overloads unwrap DataPortalException and rethrow its BusinessException, so
        /// callers see the exception raised inside the fetch instead of the portal wrapper.
        /// </summary>
        public static IndentCustomEventList GetList()
        {
            try
            {
                return Csla.DataPortal.Fetch<IndentCustomEventList>();
            }
            catch (Csla.DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }
        public static IndentCustomEventList GetList(int categorieId)
        {
            try
            {
                return Csla.DataPortal.Fetch<IndentCustomEventList>(categorieId);
            }
            catch (Csla.DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }
    }
}
