using System;
using System.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement.Queries;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Csla;
using Csla.Core;
using Csla.Data;
using System.Linq;
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    /// <summary>
    /// Class for managing the assigned customevents of an Indent
    /// </summary>
    [Serializable]
    public class IndentAssignedCustomEventList : DisposableBusinessListBase<IndentAssignedCustomEventList, IndentAssignedCustomEvent>, ITenderIndentAssignedCustomEventList
    {
        #region Properties

        private long _indentId;
        private PODate _indentWishDeliveryDate;
        private SmartDate _indentInsertDate = new SmartDate(DateTime.Today);
        private byte[] _indentTimestamp;

        private IndentAssignedCustomEventList()
        {
        }

        /// <summary>
        /// Current Event is the event with the IsCurrentEvent Flag set to TRUE
        /// </summary>
        public long? CurrentEventId
        {
            // Returns the first event flagged as current, or null when none is flagged or the list
            // is empty.
            get
            {
                foreach (IndentAssignedCustomEvent customEvent in this)
                {
                    if (customEvent.IsCurrentEvent)
                    {
                        return customEvent.PrimaryId;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the Active IndentId
        /// </summary>
        public long IndentId
        {
            get
            {
                // As a child, the id comes from the owning Indent and the stored field is ignored;
                // a child without an Indent parent throws.
                if (IsChild)
                {
                    if (Parent is Indent indent)
                    {
                        return indent.IndentId;
                    }

                    throw new InvalidOperationException("ParentNotFound");
                }

                return _indentId;
            }
        }

        /// <summary>
        /// The Wish Delivery Date of the Indent Order
        /// </summary>
        public PODate IndentWishDeliveryDate => _indentWishDeliveryDate;

        /// <summary>
        /// The InsertDate of the Indent
        /// </summary>
        public SmartDate IndentInsertDate => _indentInsertDate;

        /// <summary>
        /// The Timestamp of the Indent
        /// </summary>
        public byte[] IndentTimestamp => _indentTimestamp;

        /// <summary>
        /// Categorie ID 
        /// </summary>
        public int CategorieId { get; set; }

        #endregion

        #region Child methods

        /// <summary>
        /// Overrides the Addnew Core method to create a new object
        /// </summary>
        protected override object AddNewCore()
        {
            IndentAssignedCustomEvent indentAssignedCustomEvent = IndentAssignedCustomEvent.CreateNewObject();
            Add(indentAssignedCustomEvent);
            return indentAssignedCustomEvent;
        }

        #endregion

        #region Save

        /// <summary>
        /// Saves the list.
        /// The DataPortalException is used to throw the exact business Exception
        /// </summary>
        public new IndentAssignedCustomEventList Save()
        {
            // Rethrows the inner business exception, so callers see the original error rather than
            // the data portal wrapper.
            try
            {
                return base.Save();
            }
            catch (DataPortalException dataPortalException)
            {
                throw dataPortalException.BusinessException;
            }
        }

        #endregion

        #region Data Access

        /// <summary>
        /// Gets a list of all Indent Assigned Custom Events for the indent order
        /// </summary>
        /// <param name="indentId">Primary ID of the Indent Order</param>
        private void DataPortal_Fetch(long indentId)
        {
            // The given id is replaced by the active indent id before the query runs, so the list
            // always loads the active indent.
            indentId = Indent.GetActiveIndentId(indentId);

            using ConnectionManager<Devart.Data.SqlServer.SqlConnection> cm = Database.GetConnectionManager();
            using Devart.Data.SqlServer.SqlCommand command = cm.Connection.CreateCommand();
            SQLIndentAssignedCustomEvents.GetListByIndentId.PrepareSqlCommand(command);
            command.Parameters.Add("IndentId", Devart.Data.SqlServer.SqlType.BigInt).Value = indentId;

            using (var reader = command.ExecuteSafeReader())
            {
                // The first result set holds the indent header row; ReadListData consumes it and
                // moves to the event rows.
                ReadListData(reader);

                while (reader.Read())
                {
                    Add(IndentAssignedCustomEvent.FetchItem(reader, _indentInsertDate, _indentWishDeliveryDate));
                }
            }
        }

        /// <summary>
        /// Checks that the indent was not changed since loading, then deletes/updates/inserts all Indent Assigned Custom Events
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            // Optimistic concurrency check: if the active id for this id and timestamp differs
            // from IndentId, the indent changed after loading and the save is refused.
            var activeIndentId = Indent.GetActiveIndentId(IndentId, IndentTimestamp);
            if (IndentId != activeIndentId)
            {
                throw new InvalidOperationException("IndentChangedSinceLoadSaveNotPossible");
            }

            RaiseListChangedEvents = false;
            using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> cm = Database.GetConnectionManager())
            {
                // Children are saved first, then the indent row is touched, so the timestamp read
                // afterwards also reflects this save.
                Child_Update();

                // We need the new Timestamp for the indent
                using Devart.Data.SqlServer.SqlCommand command = cm.Connection.CreateCommand();
                command.CommandType = CommandType.Text;
                // This no-op update forces the indent's row version to change, and the select
                // returns a header row in the layout ReadListData expects, which refreshes the
                // stored timestamp for the next save.
                command.CommandText = @"-- Indent ändern und neuen Timestamp abrufen
UPDATE [Indent] SET [CustomerText] = [Indent].[CustomerText] WHERE [Indent].[IndentId] = @indentId
SELECT 
			[WishDeliveryDate],
			[DateInsert],
			[IndentId],
			[Indent].[TIMESTAMP],
			[Indent].[IndentCategoriesId]
		FROM 
			[Indent]
		WHERE 
			[IndentId] = @IndentId";
                command.Parameters.Add("IndentId", Devart.Data.SqlServer.SqlType.BigInt).Value = IndentId;

                using (var reader = command.ExecuteSafeReader())
                {
                    // Only the header is read here; ReadListData refreshes the timestamp and the
                    // dates.
                    ReadListData(reader);
                }
            }
            RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Children are saved in passes because VisibleAfterEventId can point to an event that is
        /// new in this same save.
        /// </summary>
        protected override void Child_Update(params object[] parameters)
        {
            bool savedRaiseListChangedEvents = RaiseListChangedEvents;
            RaiseListChangedEvents = false;

            try
            {
                // Calendar visibility is worked out before anything is saved, so the stored flags
                // match the current completion state.
                UpdateVisibleInCalender();

                foreach (IndentAssignedCustomEvent child in this)
                {
                    if (child.IsDirty)
                    {
                        // First pass: dirty events without a dependency, or with a positive
                        // (already stored) dependency id. An id of zero or less refers to an event
                        // that has not been inserted yet, and those children are held back.
                        if (!child.VisibleAfterEventId.HasValue || child.VisibleAfterEventId.Value > 0)
                        {
                            Csla.DataPortal.UpdateChild(child, parameters);
                        }
                    }
                }

                foreach (IndentAssignedCustomEvent child in this)
                {
                    // A dependency of zero or less is matched against OldPrimaryId, the id the
                    // event had before insert, and is replaced by its new id. If nothing matches,
                    // the dependency becomes null.
                    if (child.VisibleAfterEventId.HasValue && child.VisibleAfterEventId.Value <= 0)
                    {
                        IndentAssignedCustomEvent dependend = this.FirstOrDefault(c => c.OldPrimaryId == child.VisibleAfterEventId.Value);
                        child.VisibleAfterEventId = dependend == null ? null : (long?)dependend.PrimaryId;
                    }
                }

                // Second pass: this saves the children held back above and any that are still
                // dirty.
                foreach (IndentAssignedCustomEvent child in this)
                {
                    if (child.IsDirty)
                    {
                        Csla.DataPortal.UpdateChild(child, parameters);
                    }
                }

                foreach (IndentAssignedCustomEvent child in DeletedList)
                {
                    // Deleted events that have a stored reference value are removed before the
                    // others, so those deletes happen first.
                    if (child.HasStoredReferenceValue)
                    {
                        Csla.DataPortal.UpdateChild(child, parameters);
                    }
                }
                foreach (IndentAssignedCustomEvent child in DeletedList)
                {
                    if (!child.HasStoredReferenceValue)
                    {
                        Csla.DataPortal.UpdateChild(child, parameters);
                    }
                }
                // The deleted list is cleared only after every delete has run; if one throws, the
                // list is kept.
                DeletedList.Clear();
            }
            finally
            {
                RaiseListChangedEvents = savedRaiseListChangedEvents;
            }
        }

        /// <summary>
        /// Updates the VisibleInCalender property for all events
        /// </summary>
        private void UpdateVisibleInCalender()
        {
            foreach (IndentAssignedCustomEvent child in this)
            {
                if (child.VisibleAfterEventId.HasValue)
                {
                    child.VisibleInCalender = ShouldChildBeVisible(child.VisibleAfterEventId.Value);
                }
            }
        }

        /// <summary>
        /// Checks if the child object should be visible in the calender
        /// </summary>
        private bool ShouldChildBeVisible(long parentId)
        {
            // Follows the VisibleAfterEventId chain to its root: an event is shown only if every
            // event before it in the chain is complete. A missing parent counts as visible. A cycle in
            // the chain would recurse without end.
            IndentAssignedCustomEvent parent = GetItemByIndentCustomEventId(parentId);
            if (parent != null)
            {
                if (parent.VisibleAfterEventId.HasValue)
                {
                    return parent.IsComplete && ShouldChildBeVisible(parent.VisibleAfterEventId.Value);
                }

                return parent.IsComplete;
            }
            return true;
        }

        #region Create Child

        /// <summary>
        /// Just to run local
        /// </summary>
        [RunLocal]
        protected override void Child_Create()
        {
            base.Child_Create();
        }
        /// <summary>
        /// Creates a new Indent Assigned Custom Event List for the Indent Custom Events
        /// </summary>
        /// <param name="indentCustomEventList"></param>
        [RunLocal]
        private void Child_Create(IndentCustomEventList indentCustomEventList)
        {
            foreach (var indentCustomEvent in indentCustomEventList)
            {
                // A new list holds only General events; product and position events are added per
                // position by ReloadMissingCustomEvents.
                if (indentCustomEvent.CustomEventType == Common.CustomEventTypeEnum.Unique)
                    Add(IndentAssignedCustomEvent.CreateObject(indentCustomEvent));
            }
            base.Child_Create();
        }

        #endregion

        #region Fetch Child

        /// <summary>
        /// Fetchs a list of Indent Assigned Custom Events by a SafeDataReader
        /// </summary>
        private void Child_Fetch(SafeDataReader reader, Indent parent)
        {
            ReadListData(reader);

            while (reader.Read())
            {
                Add(IndentAssignedCustomEvent.FetchItem(reader, parent.DateInsert, parent.WishDeliveryDate));
            }
        }

        /// <summary>
        /// Reads the List Header values
        /// </summary>
        private void ReadListData(SafeDataReader reader)
        {
            // If the header result set is empty, the fields keep their values and the reader still
            // moves on to the next result.
            if (reader.Read())
            {
                _indentWishDeliveryDate = reader.GetPODate(0);
                _indentInsertDate = reader.GetSmartDate(1);
                _indentId = reader.GetInt64(2);
                // Column order 0 to 4 must match the header row returned by the stored procedure
                // and by the update query above.
                _indentTimestamp = (byte[])reader[3];
                CategorieId = reader.GetInt32(4);
            }
            reader.NextResult();
        }

        /// <summary>
        /// Reload all custom events that are missing.
        /// </summary>
        public void ReloadMissingCustomEvents()
        {
            // Events of the indent's category are checked against the list, and only missing ones
            // are added, so the method can run again without creating duplicates.
            IndentCustomEventList indentCustomEventList = IndentCustomEventList.GetList(CategorieId);

            IndentPositionList indentPositionList = null;

            foreach (var indentCustomEvent in indentCustomEventList)
            {
                if (indentCustomEvent.CustomEventType != CustomEventTypeEnum.Unique)
                {
                    // The position list is loaded only once, and only if a non-General event
                    // exists.
                    if (indentPositionList == null)
                    {
                        indentPositionList = GetPositionList();
                    }
                    foreach (IndentPosition position in indentPositionList)
                    {
                        // Product events apply only to positions whose article type is Product;
                        // any other non-General type applies to every position.
                        if (indentCustomEvent.CustomEventType != CustomEventTypeEnum.Product ||
                            position.ArticleType == PrimaryReferenceType.Article)
                        {
                            if (GetItemByIndentCustomEventIdPositionId(indentCustomEvent.IndentCustomEventId, position.IndentPositionId) == null)
                            {
                                IndentAssignedCustomEvent child = IndentAssignedCustomEvent.CreateObject(indentCustomEvent);
                                child.OwnerInsertDate = _indentInsertDate;
                                child.OwnerDeliveryDate = _indentWishDeliveryDate;
                                child.BelongsToPositionId = position.PrimaryId;
                                child.BelongsToPositionOwnProductNumber = position.MyArticleNumber;
                                Add(child);
                            }
                        }
                    }
                }

                // A General event is added once per indent, not per position.
                if (indentCustomEvent.CustomEventType == CustomEventTypeEnum.Unique && GetItemByIndentCustomEventId(indentCustomEvent.IndentCustomEventId) == null)
                {
                    IndentAssignedCustomEvent child = IndentAssignedCustomEvent.CreateObject(indentCustomEvent);
                    child.OwnerInsertDate = _indentInsertDate;
                    child.OwnerDeliveryDate = _indentWishDeliveryDate;

                    Add(child);
                }
            }
        }

        private IndentPositionList GetPositionList()
        {
            if (IsChild)
            {
                if (Parent is Indent indent)
                {
                    return indent.IndentPositions;
                }

                throw new InvalidOperationException("ParentNotFound");
            }
            else
            {
                // Outside a parent, this loads the whole indent only to get its positions.
                Indent parent = Indent.GetByPrimaryId(IndentId);
                return parent.IndentPositions;
            }
        }

        private IndentAssignedCustomEvent GetItemByIndentCustomEventId(long indentCustomEventId)
        {
            foreach (IndentAssignedCustomEvent compare in this)
            {
                // The HasValue check keeps an event without a template id from matching.
                if (compare.IndentCustomEventId == indentCustomEventId && compare.IndentCustomEventId.HasValue)
                {
                    return compare;
                }
            }
            return null;
        }

        private IndentAssignedCustomEvent GetItemByIndentCustomEventIdPositionId(long tenderCustomEventId, long postitionId)
        {
            foreach (IndentAssignedCustomEvent compare in this)
            {
                if (compare.IndentCustomEventId == tenderCustomEventId && compare.IndentCustomEventId.HasValue)
                {
                    if (compare.BelongsToPositionId == postitionId && compare.BelongsToPositionId.HasValue)
                    {
                        return compare;
                    }
                }
            }
            return null;

        }

        #endregion

        #endregion

        #region Factory Methods

        /// <summary>
        /// Creates a new Indent Assigned Custom Event List from the indent custom events
        /// </summary>
        public static IndentAssignedCustomEventList CreateFromIndentCustomEvents(int indentCategoriesId)
        {
            // The event templates are read by category and handed to Child_Create, which keeps
            // only the General ones.
            return DataPortal.CreateChild<IndentAssignedCustomEventList>(IndentCustomEventList.GetList(indentCategoriesId));
        }

        /// <summary>
        /// Sets the delivery date of the indent on the list and all its events
        /// </summary>
        public void SetIndentDeliveryDate(PODate indentDeliveryDate)
        {
            foreach (IndentAssignedCustomEvent assignedEvent in this)
            {
                assignedEvent.OwnerDeliveryDate = indentDeliveryDate;
            }

            // The list field is also updated, so events added later by ReloadMissingCustomEvents
            // get the new date.
            this._indentWishDeliveryDate = indentDeliveryDate;
        }

        /// <summary>
        /// Fetches a list object from a data reader.
        /// </summary>
        /// <param name="reader">The data reader.</param>
        /// <param name="parent">The owning indent.</param>
        /// <returns>new IndentAssignedCustomEventList</returns>
        public static IndentAssignedCustomEventList FetchList(SafeDataReader reader, Indent parent)
        {
            return DataPortal.FetchChild<IndentAssignedCustomEventList>(reader, parent);
        }

        /// <summary>
        /// Gets a list of all Indent Assigned Custom Events of an Indent Order
        /// </summary>
        /// <param name="indentId">Primary ID of the Indent Order</param>
        public static IndentAssignedCustomEventList GetListByIndentId(long indentId)
        {
            try
            {
                return DataPortal.Fetch<IndentAssignedCustomEventList>(indentId);
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        #endregion

        #region OnChildChanged

        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);
            // When an event becomes current, every other event is cleared. Notifications are
            // switched off while this runs so the clearing does not start this handler again.
            if (e.PropertyChangedArgs.PropertyName == "IsCurrentEvent")
            {
                IndentAssignedCustomEvent changedCustomEvent = e.ChildObject as IndentAssignedCustomEvent;
                if (changedCustomEvent.IsCurrentEvent)
                {
                    // removing property changed events to avoid recursive loop
                    this.RaiseListChangedEvents = false;
                    // all other events are set to IsCurrentEvent = false
                    foreach (IndentAssignedCustomEvent customEvent in this)
                    {
                        if (customEvent != changedCustomEvent)
                        {
                            customEvent.IsCurrentEvent = false;
                        }
                    }
                    // reactivating property changed events
                    this.RaiseListChangedEvents = true;
                }
            }
        }

        #endregion

        #region Helpers
        /// <summary>
        /// Creates the new.
        /// </summary>
        /// <returns></returns>
        public static IndentAssignedCustomEventList CreateNew()
        {
            return DataPortal.CreateChild<IndentAssignedCustomEventList>();
        }

        /// <summary>
        /// Gets the current event.
        /// </summary>
        /// <returns></returns>
        public IndentAssignedCustomEvent GetCurrentEvent()
        {
            foreach (IndentAssignedCustomEvent customEvent in this)
            {
                if (customEvent.IsCurrentEvent)
                {
                    return customEvent;
                }
            }
            return null;
        }

        /// <summary>
        /// Changes the belonging position ids from the Foreign Id to the new part list detail id, saved of these id's.
        /// </summary>
        /// <param name="changedIdList"></param>
        public void ApplyChangedBelongsToPositionIds(Dictionary<long, long> changedIdList)
        {
            foreach (IndentAssignedCustomEvent customEvent in this)
            {
                if (customEvent.BelongsToPositionId.HasValue)
                {
                    if (changedIdList.ContainsKey(customEvent.BelongsToPositionId.Value))
                    {
                        // Ids that are not keys in the map stay as they are. Ids that are keys are
                        // replaced by the mapped value.
                        customEvent.BelongsToPositionId = changedIdList[customEvent.BelongsToPositionId.Value];
                    }
                }
            }
        }

        /// <summary>
        /// Contains the custom event identifier.
        /// </summary>
        /// <param name="indentCustomEventId">The tender custom event identifier.</param>
        /// <returns></returns>
        public bool ContainsCustomEventId(long indentCustomEventId)
        {
            foreach (IndentAssignedCustomEvent iTenderCustomEvent in this)
            {
                if (iTenderCustomEvent.IndentCustomEventId.HasValue &&
                    iTenderCustomEvent.IndentCustomEventId == indentCustomEventId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Contains the custom event identifier for position.
        /// </summary>
        /// <param name="indentCustomEventId">The tender custom event identifier.</param>
        /// <param name="indentPositionId">The tender position identifier.</param>
        /// <returns></returns>
        public bool ContainsCustomEventIdForPosition(long indentCustomEventId, long indentPositionId)
        {
            foreach (IndentAssignedCustomEvent iTenderCustomEvent in this)
            {
                if (iTenderCustomEvent.IndentCustomEventId.HasValue &&
                    iTenderCustomEvent.IndentCustomEventId == indentCustomEventId)
                {
                    if (iTenderCustomEvent.BelongsToPositionId.HasValue &&
                        iTenderCustomEvent.BelongsToPositionId == indentPositionId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the categories identifier.
        /// </summary>
        /// <param name="categoriesId">The categories identifier.</param>
        public void SetCategoriesId(int categoriesId)
        {
            CategorieId = categoriesId;
        }
        #endregion

    }
}
