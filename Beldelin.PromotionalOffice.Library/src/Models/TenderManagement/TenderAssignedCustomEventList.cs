/*
 * Holds the custom events assigned to one tender, as a CSLA editable list. It is loaded either as
 * a root by tender id or as a child from a reader that the parent Tender passes in. Either way,
 * loading first reads one header row (delivery date, insert date, tender id, category id) and then
 * the event rows from the next result set. Saving works in phases: calendar visibility is
 * recomputed, children are saved so that references to unsaved events can be resolved to real ids,
 * and deleted items are processed. A root save also writes the clamped sum of indent probabilities
 * to the Tender row.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Csla;
using Csla.Core;
using Csla.Data;

using Devart.Data.SqlServer;

using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement.Queries;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
    /// <summary>
    /// Liste mit Items vom Typ <see cref="TenderAssignedCustomEvent"/>
    /// </summary>
    [Serializable]
    public class TenderAssignedCustomEventList : DisposableBusinessListBase<TenderAssignedCustomEventList, TenderAssignedCustomEvent>, ITenderIndentAssignedCustomEventList
    {
        /// <summary>
        /// Filled from the header row by ReadListData and read only when the list is a root.
        /// DataPortal_Update uses this field directly when it writes the indent probability.
        /// </summary>
        private long tenderId;
        private PODate tenderWishDeliveryDate;
        /// <summary>
        /// Starts as today's date, so it keeps that value if the header result set has no row.
        /// </summary>
        private SmartDate tenderInsertDate = new SmartDate(DateTime.Today);
        
        #region Constructors

        /// <summary>
        /// Used by the data portal's create and fetch calls. CreateFromTenderCustomEvents uses the
        /// other constructor to mark the list as a child.
        /// </summary>
        private TenderAssignedCustomEventList()
        {
            
        }

        private TenderAssignedCustomEventList(bool asChild)
        {
            if (asChild)
                MarkAsChild();
        }

        #endregion

        /// <summary>
        /// Enthält das Tenderevent welches aktuell in untenstehendem
        /// Tender aktiv ist. Wird keines gefunden 'null'
        /// </summary>
        public long? CurrentEventId
        {
            get
            {
                // Linear scan that returns the PrimaryId of the first item flagged as current, or
                // null for an empty list or when no item is flagged.
                foreach (TenderAssignedCustomEvent child in this)
                {
                    if (child.IsCurrentEvent)
                        return child.PrimaryId;
                }
                return null;
            }
        }

        /// <summary>
        /// The Id of the Tender to which the list belongs.
        /// </summary>
        public long TenderId
        {
            get
            {
                // As a child, the id always comes from the parent Tender, so it follows the
                // parent's current id. A parent of any other type throws.
                if (IsChild)
                {
                    Tender owner = Parent as Tender;
                    if (owner != null)
                    {
                        return owner.TenderId;
                    }
                    else
                    {
                        throw new InvalidOperationException("ParentNotFound");
                    }
                }
                else
                {
                    return tenderId;
                }
            }
        }

        /// <summary>
        /// Enthält das Lieferdatum des Tenders
        /// </summary>
        public PODate TenderWishDeliveryDate
        {
            get { return tenderWishDeliveryDate; }
        }

        /// <summary>
        /// Enthält das Insertdatum des Tenders
        /// </summary>
        public SmartDate TenderInsertDate
        {
            get { return tenderInsertDate; }
        }

        /// <summary>
        /// Kategorien-Id des übergeordneten Tenders
        /// </summary>
        public int CategorieId
        {
            get;
            set;
        }

        #region Overrides

        /// <summary>
        /// Called by data binding's AddNew. The new item is added to the list before it is
        /// returned, so the binding source sees it as a list member.
        /// </summary>
        protected override object AddNewCore()
        {
            TenderAssignedCustomEvent child = TenderAssignedCustomEvent.CreateNewObject();
            Add(child);
            return child;
        }

        #endregion


        #region DataAccess

        /// <summary>
        /// Füllt die Liste mit zu den Ausschreibungen gehörigen CustomEvent-Items
        /// </summary>
        /// <param name="tenderId">Ausschreibungs-Id</param>
        protected void DataPortal_Fetch(long tenderId)
        {
            // The command returns two result sets: the header row first and the event rows second.
            // ReadListData must consume the header before the loop, so that each FetchItem call
            // receives the tender's insert and delivery dates.
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                using (SqlCommand command = cm.Connection.CreateCommand())
                {
                    SQLTenderAssignedCustomEvents.GetListByTenderId.PrepareSqlCommand(command);

                    command.Parameters.AddWithValue("TenderId", tenderId); // @TenderId

                    SafeDataReader reader = command.ExecuteSafeReader();
                    ReadListData(reader);

                    while (reader.Read())
                    {
                        Add(TenderAssignedCustomEvent.FetchItem(reader, tenderInsertDate, tenderWishDeliveryDate));
                    }
                }
            }
        }

        /// <summary>
        /// Liest die statischen Daten der Liste (Insertdate, Deliverydate)
        /// </summary>
        /// <param name="reader"></param>
        private void ReadListData(SafeDataReader reader)
        {
            // If the header result set is empty, the fields keep their defaults: the insert date
            // stays today, tenderId stays 0 and CategorieId stays 0. NextResult is called in
            // either case, so the caller's Read loop starts on the event rows. The column order is
            // 0 delivery date, 1 insert date, 2 tender id, 3 category id.
            if (reader.Read())
            {
                tenderWishDeliveryDate = reader.GetPODate(0);
                tenderInsertDate = reader.GetSmartDate(1);
                tenderId = reader.GetInt64(2);
                CategorieId = reader.GetInt32(3);
            }
            reader.NextResult();
        }

        /// <summary>
        /// The TransactionScope makes the child saves and the Tender probability update commit or
        /// roll back together.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            RaiseListChangedEvents = false;

            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                // Runs while the connection manager is open, so child saves that obtain the same
                // manager reuse its connection.
                Child_Update();

                // Indent probability
                int? probability = GetIndentProbability();
                if (probability.HasValue)
                {
                    using (SqlCommand update = cm.CreateCommand())
                    {
                        update.CommandType = System.Data.CommandType.Text;
                        update.CommandText =
                            @"
UPDATE 
    [Tender]
SET
    [IndentProbability] = @IndentProbability
WHERE
    [Tender].[TenderId] = @TenderId";


                        update.Parameters.Add("IndentProbability", SqlType.Int).Value = probability.Value;
                        update.Parameters.Add("TenderId", SqlType.BigInt).Value = tenderId;

                        update.ExecuteNonQuery();
                    }
                }



            }
            RaiseListChangedEvents = true;
        }

        protected override void Child_Update(params object[] parameters)
        {
            // The previous flag is restored rather than set to true. When this is called from
            // DataPortal_Update, the flag therefore stays off until the root turns it back on.
            bool oldState = RaiseListChangedEvents;
            RaiseListChangedEvents = false;

            try
            {
                // Visibility is recomputed before any save, so the stored VisibleInCalender
                // matches the completion state of each predecessor chain.
                UpdateVisibleInCalender();

                //parents first
                foreach (TenderAssignedCustomEvent child in this)
                {
                    if (child.IsDirty)
                    {
                        // The first pass saves only dirty items whose VisibleAfterEventId is null
                        // or positive. Items pointing at a non-positive id wait until the item
                        // they reference has been saved and holds its PrimaryId.
                        if (child.VisibleAfterEventId == null || child.VisibleAfterEventId > 0)
                            DataPortal.UpdateChild(child, parameters);
                    }
                }


                foreach (TenderAssignedCustomEvent child in this)
                {
                    // A non-positive VisibleAfterEventId is matched against another item's
                    // OldPrimaryId. For example, a value of -2 finds the item whose OldPrimaryId
                    // is -2 and takes the PrimaryId it received in the first pass. If no item
                    // matches, the reference is set to null.
                    if (child.VisibleAfterEventId != null && child.VisibleAfterEventId <= 0)
                    {
                        var nestedCustomEvent = this.FirstOrDefault(c => c.OldPrimaryId == child.VisibleAfterEventId.Value);
                        child.VisibleAfterEventId = nestedCustomEvent == null ? null : (long?)nestedCustomEvent.PrimaryId;
                    }


                }


                // Saves every item that is still dirty, including those whose references were just
                // rewritten.
                foreach (TenderAssignedCustomEvent child in this)
                {
                    if (child.IsDirty)
                    {
                        DataPortal.UpdateChild(child, parameters);
                    }
                }

                // Deleted items are processed in two passes: those with HasStoredReferenceValue
                // first, then the rest. Because the two conditions are complementary, each deleted
                // item is passed to UpdateChild once.
                foreach (TenderAssignedCustomEvent child in DeletedList)
                {
                    if(child.HasStoredReferenceValue)
                        DataPortal.UpdateChild(child, parameters);
                }
                foreach (TenderAssignedCustomEvent child in DeletedList)
                {
                    if (!child.HasStoredReferenceValue)
                        DataPortal.UpdateChild(child, parameters);
                }
                // Clearing the deleted list after processing keeps a later save from sending the
                // same deletions again.
                DeletedList.Clear();
            }
            finally
            {
                RaiseListChangedEvents = oldState;
            }
        }

        /// <summary>
        /// aktualisiert das VisibleInCalender 
        /// </summary>
        private void UpdateVisibleInCalender()
        {
            // Items without a predecessor keep their current VisibleInCalender value. Only items
            // with a VisibleAfterEventId are recalculated.
            foreach (TenderAssignedCustomEvent child in this)
            {
                if (child.VisibleAfterEventId != null)
                    child.VisibleInCalender = ShouldChildBeVisible(child.VisibleAfterEventId.Value);

            }
        }

        /// <summary>
        /// Ermittelt den Wert für VisibleInCalender
        /// </summary>
        /// <param name="parentId">PrimaryId vom Parent</param>
        /// <returns>true, wenn das Child sichtbar sein soll</returns>
        private  bool ShouldChildBeVisible(long parentId)
        {
            // The predecessor is looked up by TenderCustomEventId. The result is true only if
            // every predecessor up the chain is complete. For example, if C follows B and B
            // follows A, with A complete and B incomplete, C is not visible. A predecessor missing
            // from the list counts as visible.
            TenderAssignedCustomEvent parentChild = GetItemByTenderCustomEventId(parentId);
            if (parentChild != null)
            {
                // The && stops at the first incomplete predecessor, so the recursion only
                // continues past complete items.
                if (parentChild.VisibleAfterEventId != null)
                    return parentChild.IsComplete && ShouldChildBeVisible(parentChild.VisibleAfterEventId.Value);
                return parentChild.IsComplete;
            }
            return true;
        }

        /// <summary>
        /// Ergänzt alle fehlenden CustomEvents
        /// </summary>
        public  void ReloadMissingCustomEvents()
        {
            // The category is taken from CategorieId, which is 0 until a header row is read or
            // SetCategoriesId is called.
            TenderCustomEventList tenderCustomEventList = TenderCustomEventList.GetList(CategorieId);
            TenderPositionList positions = null;

            foreach (TenderCustomEvent newZustomEvent in tenderCustomEventList)
            {
                // Non-Unique events get one copy per position, and Product events only for
                // positions whose ArticleType is Article. A copy is added only if no item already
                // has the same event id and position id.
                if (newZustomEvent.CustomEventType != CustomEventTypeEnum.Unique)
                {
                    // Positions are loaded at most once, and only if the category has a non-Unique
                    // event. For a root list this loads the whole Tender.
                    if (positions == null)
                    {
                        positions = GetPositionList();
                    }
                    {
                        foreach (TenderPosition newPosition in positions)
                        {
                            if (newZustomEvent.CustomEventType != CustomEventTypeEnum.Product || newPosition.ArticleType == PrimaryReferenceType.Article)
                            {
                                if (GetItemByTenderCustomEventIdPositionId(newZustomEvent.TenderCustomEventId, newPosition.TenderPositionId) == null)
                                {
                                    TenderAssignedCustomEvent positionCustomEvent = TenderAssignedCustomEvent.CreateObject(newZustomEvent);
                                    // New items take the list's current dates, including a
                                    // delivery date set earlier through SetTenderDeliveryDate.
                                    positionCustomEvent.OwnerInsertDate = tenderInsertDate;
                                    positionCustomEvent.OwnerDeliveryDate = tenderWishDeliveryDate;
                                    positionCustomEvent.BelongsToPositionId = newPosition.PrimaryId;
                                    positionCustomEvent.BelongsToPositionOwnProductNumber = newPosition.MyArticleNumber;
                                    Add(positionCustomEvent);
                                }
                            }
                        }
                    }
                }
                // This check also finds the position copies added just above, so a non-Unique
                // event gets a global copy only when no position matched. For example, a Product
                // event with one article position and one other position adds a copy for the
                // article position and no global copy. With no article positions, one global copy
                // is added.
                if (GetItemByTenderCustomEventId(newZustomEvent.TenderCustomEventId) == null)
                {
                    TenderAssignedCustomEvent globalCustomEvent = TenderAssignedCustomEvent.CreateObject(newZustomEvent);
                    globalCustomEvent.OwnerInsertDate = tenderInsertDate;
                    globalCustomEvent.OwnerDeliveryDate = tenderWishDeliveryDate;
                    Add(globalCustomEvent);
                }
            }
        }

        /// <summary>
        /// Gibt die Positionen der Tenderposition zurück; Wenn Child der Tenderposition, dann die Daten die im Tender vorhanden sind erwender, ansonsten laden.
        /// </summary>
        /// <returns>Positionen</returns>
        private TenderPositionList GetPositionList()
        {
            Tender owner;
            // As a child, the positions the parent Tender already holds are used, including
            // unsaved changes. A root list has to load the tender itself.
            if (IsChild)
            {
                owner = Parent as Tender;
                if (owner != null)
                {
                    return owner.TenderPositions;
                }
                throw new InvalidOperationException("ParentNotFound");
            }
            else
            {
                Tender tender = POSwitchBase<Tender>.GetByPrimaryId(TenderId);
                return tender.TenderPositions;
            }
        }

        /// <summary>
        /// sucht einen event anhand seiner tenderCustomId
        /// </summary>
        /// <param name="tenderCustomEventId">die id nach guckts werden soll</param>
        /// <returns>bei sucserfolg gefundenes ereignis</returns>
        private TenderAssignedCustomEvent GetItemByTenderCustomEventId(long tenderCustomEventId)
        {
            // Returns the first match only. An item with a null TenderCustomEventId never matches.
            foreach (TenderAssignedCustomEvent child in this)
            {
                if (child.TenderCustomEventId == tenderCustomEventId && child.TenderCustomEventId != null)
                    return child;
            }
            return null;
        }

        /// <summary>
        /// sucht einen event anhand seiner tenderCustomId und positionsId
        /// </summary>
        /// <param name="tenderCustomEventId"></param>
        /// <param name="postitionId"></param>
        /// <returns>bei sucserfolg gefundenes ereignis</returns>
        private TenderAssignedCustomEvent GetItemByTenderCustomEventIdPositionId(long tenderCustomEventId, long postitionId)
        {
            // Both the event id and the position id must match. Global items, which have no
            // position, are never returned.
            foreach (TenderAssignedCustomEvent child in this)
            {
                if (child.TenderCustomEventId == tenderCustomEventId && child.TenderCustomEventId != null)
                    if (child.BelongsToPositionId == postitionId && child.BelongsToPositionId != null)
                        return child;
            }
            return null;
        }

        /// <summary>
        /// Setzte alle CustomEvents anhand der Kategorieid
        /// </summary>
        /// <param name="tenderCategoriesId">KateriegenId</param>
        /// <returns>TenderAssignedCustomEventList</returns>
        public static TenderAssignedCustomEventList CreateFromTenderCustomEvents(int tenderCategoriesId)
        {
            // The new child list contains only Unique events. Non-Unique ones are added per
            // position by ReloadMissingCustomEvents. The list's dates and CategorieId are not set
            // here, so CategorieId stays 0 until SetCategoriesId is called.
            TenderAssignedCustomEventList childList = new TenderAssignedCustomEventList(true);
            TenderCustomEventList tenderCustomEventList = TenderCustomEventList.GetList(tenderCategoriesId);
            foreach (TenderCustomEvent tenderCustomEvent in tenderCustomEventList)
            {
                if (tenderCustomEvent.CustomEventType == CustomEventTypeEnum.Unique)
                {
                    childList.Add(TenderAssignedCustomEvent.CreateObject(tenderCustomEvent));
                }
            }
            return childList;
        }
    
        /// <summary>
        /// Übernimmt den TenderDeliveryDate
        /// </summary>
        /// <param name="tenderDeliveryDate">das Lieferdatum der TenderPosition</param>
        public void SetTenderDeliveryDate(PODate tenderDeliveryDate)
        {
            // Existing items get the new date, and the stored field passes it on to items that
            // ReloadMissingCustomEvents adds later.
            foreach (TenderAssignedCustomEvent child in this)
            {
                child.OwnerDeliveryDate = tenderDeliveryDate;
            }
            tenderWishDeliveryDate = tenderDeliveryDate;
        }

        #region Factory Methods

        private void Child_Fetch(LoadCriteria criteria )
        {
            // The reader is shared with the parent's load and must be positioned at this list's
            // header result set. After ReadListData advances it, the loop reads event rows until
            // that result set ends.
            SafeDataReader reader = criteria.Reader; 
            ReadListData(reader);

            while (reader.Read())
            {
                // Items receive the dates passed in the criteria. The list's own fields hold the
                // values just read from the header row.
                Add(TenderAssignedCustomEvent.FetchItem(reader, criteria.TenderInsertData, criteria.TenderDeliveryDate));
            }
        }

        /// <summary>
        /// Factory Methode, gibt die Liste mit Items vom Typ <see cref="TenderAssignedCustomEvent"/> zurück
        /// </summary>
        /// <param name="reader">Datareader</param>
        /// <param name="tenderInsertDate">das Insertdatum des Tender</param>
        /// <param name="tenderDeliveryDate">das Lieferdatum des Tender</param>
        /// <returns></returns>
        public static TenderAssignedCustomEventList FetchList(SafeDataReader reader, SmartDate tenderInsertDate, PODate tenderDeliveryDate)
        {
            // Wraps the reader and dates in LoadCriteria so the child data portal can route them
            // to Child_Fetch.
            return DataPortal.FetchChild<TenderAssignedCustomEventList>(new LoadCriteria(reader, tenderInsertDate, tenderDeliveryDate));
        }

        /// <summary>
        /// Factory Method. Erzeugt eine Liste aller TenderAssignedCustomEvents anhand des übergebenen Tenders bzw. seiner Positionen
        /// </summary>
        /// <param name="tenderId"></param>
        /// <returns></returns>
        public static TenderAssignedCustomEventList GetListByTenderId(long tenderId)
        {
            try
            {
                // A DataPortalException is unwrapped, so callers receive the business exception
                // raised during the fetch.
                return DataPortal.Fetch<TenderAssignedCustomEventList>(tenderId);
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        /// <summary>
        /// Fängt das OnChildChanged-Ereignis ab und reagiert auf Änderungen von IsCurrentEvent.
        /// </summary>
        /// <param name="e">Event Arguments.</param>
        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);

            // Nur 1 Child kann aktiv sein, daher ggf. den Status auf default setzen.
            if(e.PropertyChangedArgs.PropertyName == "IsCurrentEvent")
            {
                var child = e.ChildObject as TenderAssignedCustomEvent;

                if (child.IsCurrentEvent)
                {
                    // List change events are suppressed while the others are reset. Setting them
                    // to false fires this handler again, but with IsCurrentEvent false, so nothing
                    // further happens.
                    RaiseListChangedEvents = false;

                    foreach (TenderAssignedCustomEvent item in this)
                    {
                        if(!ReferenceEquals(item, child))
                        {
                            item.IsCurrentEvent = false;
                        }
                    }

                    RaiseListChangedEvents = true;
                }
            } 
        }


        public static TenderAssignedCustomEventList NewTenderAssignedCustomEventList()
        {
            // Creates an empty list through the child data portal.
            return DataPortal.CreateChild<TenderAssignedCustomEventList>();
        }

        /// <summary>
        /// Adds up IndentProbability over complete items that have one and clamps the total to -100
        /// through 100. For example, 60 and 70 give 130, which becomes 100, and a single -30 stays
        /// -30. If no item qualifies, the result is null.
        /// </summary>
        public int? GetIndentProbability()
        {
            int? result = null;

            foreach (TenderAssignedCustomEvent custom in this)
            {
                if(!custom.IsComplete)
                    continue;
                if(custom.IndentProbability == null)
                    continue;
                // The first value is assigned directly, because adding to a null int? would keep
                // the result null.
                if(result == null)
                {
                    result = custom.IndentProbability;
                    continue;
                }

                result = result + custom.IndentProbability;

            }
            // The lifted comparisons are false for null, so a null result passes through both
            // checks unchanged.
            if(result > 100) return 100;
            if(result < -100) return -100;
            return result;

        }
        #endregion
        #endregion

        public TenderAssignedCustomEvent GetCurrentEvent()
        {
            // Returns the first item flagged as current, or null. This is the item counterpart of
            // CurrentEventId.
            foreach (TenderAssignedCustomEvent tenderAssignedCustomEvent in this)
            {
                if (tenderAssignedCustomEvent.IsCurrentEvent)
                    return tenderAssignedCustomEvent;
            }

            return null;
        }

        /// <summary>
        /// Maps old position ids to new ones. For example, with {5: 42}, an item with
        /// BelongsToPositionId 5 gets 42. Items without a position, or whose position is not a key,
        /// stay unchanged.
        /// </summary>
        public void ApplyChangedBelongsToPositionIds(Dictionary<long, long> changedIdList)
        {
            foreach (TenderAssignedCustomEvent customEvent in this)
            {
                if(!customEvent.BelongsToPositionId.HasValue)
                    continue;
                if (changedIdList.ContainsKey(customEvent.BelongsToPositionId.Value))
                    customEvent.BelongsToPositionId = changedIdList[customEvent.BelongsToPositionId.Value];
            }
        }

        public bool ContainsCustomEventId(long tenderCustomEventId)
        {
            foreach (TenderAssignedCustomEvent customEvent in this)
            {
                // Matches position copies as well as global items, because the position is not
                // checked.
                if (customEvent.TenderCustomEventId.HasValue && customEvent.TenderCustomEventId == tenderCustomEventId)
                    return true;
            }
            return false;
        }

        public bool ContainsCustomEventIdForPosition(long tenderCustomEventId, long tenderPositionId)
        {
            foreach (TenderAssignedCustomEvent customEvent in this)
            {
                // True only for an item tied to that position. A global item with the same event
                // id does not count.
                if (customEvent.TenderCustomEventId.HasValue && customEvent.TenderCustomEventId == tenderCustomEventId 
                    && customEvent.BelongsToPositionId.HasValue && customEvent.BelongsToPositionId == tenderPositionId)
                    return true;
            }
            return false;
        }


        public void SetCategoriesId(int categoriesId)
        {
            // Sets the category that ReloadMissingCustomEvents uses, which matters for lists built
            // by CreateFromTenderCustomEvents.
            CategorieId = categoriesId;
        }

        /// <summary>
        /// Carries the shared reader and the tender's dates from FetchList to Child_Fetch through
        /// the child data portal.
        /// </summary>
        [Serializable]
        private class LoadCriteria
        {
            private readonly SafeDataReader reader; 
            private readonly SmartDate tenderInsertData;
            private readonly PODate tenderDeliveryDate;
            public LoadCriteria(SafeDataReader reader, SmartDate tenderInsertData, PODate tenderDeliveryDate)
            {
                this.reader = reader;
                this.tenderInsertData = tenderInsertData;
                this.tenderDeliveryDate = tenderDeliveryDate;
            }

            public SafeDataReader Reader
            {
                get { return reader; }
            }

            public SmartDate TenderInsertData
            {
                get { return tenderInsertData; }
            }

            public PODate TenderDeliveryDate
            {
                get { return tenderDeliveryDate; }
            }
        }
    }
}
