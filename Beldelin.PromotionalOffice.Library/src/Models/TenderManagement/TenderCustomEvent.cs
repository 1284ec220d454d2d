/*
 * Defines a timeline event for tenders, and the list that loads all such events from the
 * TenderCustomEvent table and saves them back. Each event reads its row by column position, and
 * writes it with a timestamp check for concurrent changes. An event may point at another event
 * through VisibleAfterEventId. The list saves its children in passes, so an event that references
 * an unsaved event is written only after its target has a stored id. It then deletes removed
 * events, deleting those fetched with a reference first. Removing an event from the list clears
 * references to it, and a category filter decides which events a category shows.
 */
using System;
using System.Linq;
using Csla;
using Csla.Core;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Common;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
    /// <summary>
    /// Ein kundenspezifische Zeitbandelement im Tendering
    /// </summary>
    [Serializable]
    public class TenderCustomEvent : TenderIndentCustomEventBase<TenderCustomEvent>, Interfaces.ITenderIndentCustomEvent
    {
        /// <summary>
        /// Wahrscheinlichkeit, dass die Anfrage in einen Auftrag umgewandelt wird.
        /// Einheit [0-100%]
        /// </summary>
        private static readonly PropertyInfo<int?> IndentProbabilityProperty =
            RegisterProperty<int?>(p => p.IndentProbability);

        public int? IndentProbability
        {
            get { return GetProperty(IndentProbabilityProperty); }
            set { SetProperty(IndentProbabilityProperty, value); }
        }

        /// <summary>
        /// Same value as PrimaryId, so it changes when Child_Insert assigns the stored id.
        /// </summary>
        public long TenderCustomEventId => PrimaryId;

        /// <summary>
        /// Created as a child through the data portal, so it is saved only through its owning list;
        /// CreateUniqueId runs before it is returned.
        /// </summary>
        public static TenderCustomEvent CreateNewObject()
        {
            var newTCE = DataPortal.CreateChild<TenderCustomEvent>();
            newTCE.CreateUniqueId();
            return newTCE;
        }

        #region Fetch

        /// <summary>
        /// Expects the reader to be already positioned on a row, as the list's fetch loops do.
        /// </summary>
        internal static TenderCustomEvent FetchItem(SafeDataReader reader)
        {
            return DataPortal.FetchChild<TenderCustomEvent>(reader);
        }

        private void Child_Fetch(SafeDataReader reader)
        {
            // BypassPropertyChecks lets the loaded values be set without running business rules or
            // authorization checks.
            using (BypassPropertyChecks)
            {
                // Columns are read by ordinal, so they depend on the column order of the SELECT in
                // the list's fetch methods; ordinals 3, 4 and 14 together form the assignee.
                PrimaryId = reader.GetInt64(0);
                // For a fetched row the old id equals the stored id; the list matches references
                // against OldPrimaryId.
                OldPrimaryId = PrimaryId;
                SortNumber = reader.GetInt32(1);
                Name = reader.GetString(2);
                Assignee = EventAssigneeFactory.Create(reader, 3, 4, 14);
                EventDateType = (EventDateTypeEnum)reader.GetInt32(5);
                EventDateDays = reader.GetInt32(6);
                _timestamp = (byte[])reader.GetValue(9);
                IndentProbability = (int?)reader.GetValue(10);
                // The type is read back as text and parsed by enum name; a name that is no member
                // of the enum throws ArgumentException.
                CustomEventType = (CustomEventTypeEnum)Enum.Parse(typeof(CustomEventTypeEnum), reader.GetString(11));
                VisibleAfterEventId = (long?)reader.GetValue(12);
                CategorieIdString = reader.GetString(13);

                // Records that the row was fetched with a reference; the list uses this flag to
                // delete such events before the others.
                if (VisibleAfterEventId.HasValue)
                {
                    HasStoredReferenceValue = true;
                }
            }
        }

        #endregion

        #region Insert

        private void Child_Insert()
        {
            
            using (var ctx = Database.GetConnectionManager())
            {
                using (var command = ctx.Connection.CreateCommand())
                {
                    using (BypassPropertyChecks)
                    {
                        command.CommandType = System.Data.CommandType.Text;
                        // The SELECT after the INSERT reads the new row back through
                        // SCOPE_IDENTITY and returns its generated id and timestamp in the two
                        // output parameters.
                        command.CommandText = @"
INSERT INTO [TenderCustomEvent]
        ( [SortNumber] ,
          [Name] ,
          [DirectAssignedUserId] ,
          [AssignType] ,
          [EventDateType] ,
          [EventDateDays] ,
          [IndentProbability] ,
          [CustomEventType] ,
          [VisibleAfterEventId],
          [CategorieIdString],
          [DirectAssignedCalendarGroupId]
        )
VALUES  ( @SortNumber , -- SortNumber - int
          @Name , -- Name - varchar(50)
          @DirectAssignedUserId , -- DirectAssignedUserId - bigint
          @AssignType , -- AssignType - varchar(50)
          @EventDateType , -- EventDateType - int
          @EventDateDays , -- EventDateDays - int
          @IndentProbability ,  -- IndentProbability - int
          @CustomEventType ,
          @VisibleAfterEventId ,
          @CategorieIdString ,
          @DirectAssignedCalendarGroupId
        )
        
SELECT 
	@NewTenderCustomEventId = [TenderCustomEventId],
	@NewTimestamp = [TIMESTAMP]
FROM   
	[dbo].[TenderCustomEvent]
WHERE  
	[TenderCustomEventId] = SCOPE_IDENTITY()";
                        command.Parameters.Add("SortNumber", SqlType.Int).Value = SortNumber;
                        command.Parameters.Add("Name", SqlType.VarChar, 50).Value = Name;
                        command.Parameters.Add("EventDateType", SqlType.Int).Value = (int)EventDateType;
                        command.Parameters.Add("EventDateDays", SqlType.Int).Value = EventDateDays;
                        command.Parameters.Add("CustomEventType", SqlType.VarChar, 255).Value = CustomEventType;
                        command.Parameters.Add("CategorieIdString", SqlType.VarChar, 255).Value = CategorieIdString;
                        // The assignee fills its three parameters, user id, assign type and
                        // calendar group id, in one call.
                        EventAssigneeFactory.FillCommand(command, Assignee, "DirectAssignedUserId", "AssignType", "DirectAssignedCalendarGroupId");
                        // A null probability or reference is sent as DBNull, so the column stores
                        // NULL.
                        command.Parameters.Add("IndentProbability", SqlType.Int).Value = IndentProbability ?? (object)DBNull.Value;
                        command.Parameters.Add("VisibleAfterEventId", SqlType.BigInt).Value = (VisibleAfterEventId ?? (object)DBNull.Value);
                        command.Parameters.Add("NewTimestamp", SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;
                        command.Parameters.Add("NewTenderCustomEventId", SqlType.BigInt).Direction =
                            System.Data.ParameterDirection.Output;

                        command.ExecuteNonQuery();
                        // PrimaryId now holds the stored id, while OldPrimaryId is left unchanged,
                        // so the list can still match references made to the earlier id.
                        _timestamp = (byte[])command.Parameters["NewTimestamp"].Value;
                        PrimaryId = (Int64)command.Parameters["NewTenderCustomEventId"].Value;
                    }
                }
            }
        }

        #endregion

        

        #region Update

        private void Child_Update()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var command = ctx.Connection.CreateCommand())
                {
                    using (BypassPropertyChecks)
                    {
                        command.CommandType = System.Data.CommandType.Text;
                        // The row is updated only if its TIMESTAMP still equals the one last read
                        // or written; the new timestamp is then read back for the next save.
                        command.CommandText = @"
UPDATE [TenderCustomEvent]
   SET [SortNumber] = @SortNumber
      ,[Name] = @Name
      ,[DirectAssignedUserId] = @DirectAssignedUserId
      ,[AssignType] = @AssignType
      ,[EventDateType] = @EventDateType
      ,[EventDateDays] = @EventDateDays
      ,[IndentProbability] = @IndentProbability
      ,[CustomEventType] = @CustomEventType
      ,[VisibleAfterEventId] = @VisibleAfterEventId
      ,[CategorieIdString] = @CategorieIdString
      ,[DirectAssignedCalendarGroupId] = @DirectAssignedCalendarGroupId
 WHERE
		[TenderCustomEventId] = @TenderCustomEventId
	AND
		[TIMESTAMP] = @Timestamp

SELECT 
	@NewTimestamp = [TIMESTAMP]
FROM   
	[dbo].[TenderCustomEvent]
WHERE  
	[TenderCustomEventId] = @TenderCustomEventId";
                        command.Parameters.Add("Timestamp", SqlType.Timestamp).Value = _timestamp;
                        command.Parameters.Add("TenderCustomEventId", SqlType.BigInt).Value = PrimaryId;
                        command.Parameters.Add("SortNumber", SqlType.Int).Value = SortNumber;
                        command.Parameters.Add("Name", SqlType.VarChar, 50).Value = Name;
                        command.Parameters.Add("EventDateType", SqlType.Int).Value = (int)EventDateType;
                        command.Parameters.Add("EventDateDays", SqlType.Int).Value = EventDateDays;
                        command.Parameters.Add("CustomEventType", SqlType.VarChar, 255).Value = CustomEventType;
                        command.Parameters.Add("CategorieIdString", SqlType.VarChar, 255).Value = CategorieIdString;
                        command.Parameters.Add("IndentProbability", SqlType.Int).Value = IndentProbability ?? (object)DBNull.Value;
                        EventAssigneeFactory.FillCommand(command, Assignee, "DirectAssignedUserId", "AssignType", "DirectAssignedCalendarGroupId");
                        command.Parameters.Add("VisibleAfterEventId", SqlType.BigInt).Value = (VisibleAfterEventId ?? (object)DBNull.Value);
                        command.Parameters.Add("NewTimestamp", SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;

                        if (command.ExecuteNonQuery() == 0)
                        {
                            throw new System.Data.DBConcurrencyException("The event was changed or removed by another user.");
                        }
                        // Stored so that the next update or delete passes the timestamp check.
                        _timestamp = (byte[])command.Parameters["NewTimestamp"].Value;
                    }
                }
            }
        }

        #endregion

        #region Delete

        private void Child_DeleteSelf()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var command = ctx.Connection.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    // The delete uses the same timestamp check, so a row changed since it was last
                    // read or saved is not deleted and DBConcurrencyException is thrown.
                    command.CommandText = @"
DELETE
FROM   
	[dbo].[TenderCustomEvent]
WHERE  
		[TenderCustomEventId] = @TenderCustomEventId
	AND
		[TIMESTAMP] = @Timestamp";
                    command.Parameters.AddWithValue("Timestamp", _timestamp);
                    command.Parameters.AddWithValue("TenderCustomEventId", PrimaryId);

                    if (command.ExecuteNonQuery() == 0)
                    {
                        throw new System.Data.DBConcurrencyException("The event was changed or removed by another user.");
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// A null category shows every event, and so does an event with an empty category string;
        /// otherwise the string is split on comma plus space and compared as text, e.g. "3, 12"
        /// shows for 12, but "3,12" is a single entry and does not.
        /// </summary>
        public bool ShownOnCategorieId(int? categorieId)
        {
            if (!categorieId.HasValue)
            {
                return true;
            }

            if (string.IsNullOrEmpty(CategorieIdString))
            {
                return true;
            }

            var list = CategorieIdString.Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries);
            if (list.Contains(categorieId.Value.ToString()))
            {
                return true;
            }

            return false;
        }

    }

    /// <summary>
    /// Holds the tender events and saves them as a group, resolving references between new events
    /// as it goes.
    /// </summary>
    [Serializable]
    public class TenderCustomEventList : DisposableBusinessListBase<TenderCustomEventList, TenderCustomEvent>
    {
        #region Factory Methods

        /// <summary>
        /// New rows come from CreateNewObject, so they get the same setup as events created
        /// directly.
        /// </summary>
        protected override object AddNewCore()
        {
            var tce = TenderCustomEvent.CreateNewObject();
            Add(tce);
            return tce;
        }

        /// <summary>
        /// Reads every row; the SELECT column order must match the ordinals used in Child_Fetch.
        /// </summary>
        protected void DataPortal_Fetch()
        {
            using (var tx = Database.GetConnectionManager())
            {
                using (var command = tx.Connection.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = @"
SELECT
	[TenderCustomEventId],
	[SortNumber],
	[Name],
	[DirectAssignedUserId],
	[AssignType],
	[EventDateType],
	[EventDateDays],
	[IsMailEvent],
	[MailTemplatePackId],
	[TIMESTAMP],
	[IndentProbability],
    [CustomEventType],
    [VisibleAfterEventId],
    [CategorieIdString],
    [DirectAssignedCalendarGroupId]
FROM 
	[TenderCustomEvent]";
                    var reader = command.ExecuteSafeReader();

                    while (reader.Read())
                    {
                        var tce = TenderCustomEvent.FetchItem(reader);
                        Add(tce);
                    }
                }
            }
        }

        /// <summary>
        /// Loads every row and filters in memory through ShownOnCategorieId, so a null categorieId
        /// yields the full list.
        /// </summary>
        protected void DataPortal_Fetch(int? categorieId)
        {
            using (var tx = Database.GetConnectionManager())
            {
                using (var command = tx.Connection.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = @"
SELECT
	[TenderCustomEventId],
	[SortNumber],
	[Name],
	[DirectAssignedUserId],
	[AssignType],
	[EventDateType],
	[EventDateDays],
	[IsMailEvent],
	[MailTemplatePackId],
	[TIMESTAMP],
	[IndentProbability],
    [CustomEventType],
    [VisibleAfterEventId],
    [CategorieIdString],
    [DirectAssignedCalendarGroupId]
FROM 
	[TenderCustomEvent]";
                    var reader = command.ExecuteSafeReader();

                    while (reader.Read())
                    {
                        var tce = TenderCustomEvent.FetchItem(reader);
                        if (tce.ShownOnCategorieId(categorieId))
                        {
                            Add(tce);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The attribute runs the whole save in one transaction scope, so an exception from any
        /// child, such as DBConcurrencyException, rolls back all writes made so far.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            RaiseListChangedEvents = false;
            // Keeps a connection manager open while all children save.
            using (Database.GetConnectionManager())
            {
                Child_Update();
            }
            RaiseListChangedEvents = true;
        }

        protected override void Child_Update(params object[] parameters)
        {
            // The earlier setting is restored in the finally block, even if a child save throws.
            var raiseChangeEvent = RaiseListChangedEvents;
            RaiseListChangedEvents = false;
            try
            {
                // Repeated until a pass saves nothing, so in a chain of new events each one is
                // saved once the event it references has its stored id.
                var saved = true;
                // E.g. new event A has PrimaryId and OldPrimaryId -1, and new event B has
                // VisibleAfterEventId -1. The first pass saves A, say as 57, holds B back and
                // resolves B's reference to 57. The second pass saves B, and the third saves
                // nothing, which ends the loop.
                while (saved)
                {
                    saved = false;
                    foreach (var item in this)
                    {
                        if (!item.IsDirty)
                        {
                            continue;
                        }

                        // A reference of zero or below points at an event without a stored id, so
                        // this event waits until that reference is resolved.
                        if (item.VisibleAfterEventId != null && item.VisibleAfterEventId.Value <= 0)
                        {
                            continue;
                        }

                        // UpdateChild calls Child_Insert or Child_Update according to whether the
                        // item is new.
                        DataPortal.UpdateChild(item, parameters);
                        saved = true;
                    }

                    // Replaces each temporary reference with the current id of the event whose
                    // OldPrimaryId matches: its stored id once saved, else still its temporary id.
                    // If no event in the list matches, the reference is cleared to null.
                    foreach (var child in this)
                    {
                        if (child.VisibleAfterEventId != null && child.VisibleAfterEventId.Value <= 0)
                        {
                            var matchingEvent = this.FirstOrDefault(c => c.OldPrimaryId == child.VisibleAfterEventId.Value);
                            child.VisibleAfterEventId = matchingEvent== null? default(long?): matchingEvent.PrimaryId;
                        }
                    }
                }

                // Saves the events still held back above, whose references never resolved. Events
                // already saved above are no longer dirty and are skipped.
                foreach (var item in this)
                {
                    if (!item.IsDirty)
                    {
                        continue;
                    }

                    DataPortal.UpdateChild(item, parameters);
                }

                // Deleted events fetched with a reference are deleted first and the rest
                // afterwards, so events pointing at other events go before the events they may
                // point at.
                foreach (var customEvent in this.DeletedList)
                {
                    if (customEvent.HasStoredReferenceValue)
                    {
                        DataPortal.UpdateChild(customEvent, parameters);
                    }
                }

                foreach (var customEvent in this.DeletedList)
                {
                    if (!customEvent.HasStoredReferenceValue)
                    {
                        DataPortal.UpdateChild(customEvent, parameters);
                    }
                }

                // Cleared so these events are not deleted again on the next save.
                DeletedList.Clear();
            }
            finally
            {
                RaiseListChangedEvents = raiseChangeEvent;
            }
        }

        /// <summary>
        /// Before removal, every event whose VisibleAfterEventId equals the removed event's
        /// PrimaryId has it set to null, e.g. removing event 57 clears the reference of an event
        /// that is visible after 57.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            var itemDeleted = this[index];
            foreach (var customEvent in this)
            {
                var deleteVisibleAfterEventId = customEvent.VisibleAfterEventId;
                var deletedPrimaryId = itemDeleted.PrimaryId;

                if (deleteVisibleAfterEventId == deletedPrimaryId)
                {
                    if (deleteVisibleAfterEventId != null)
                    {
                        customEvent.VisibleAfterEventId = null;
                    }
                }
            }

            base.RemoveItem(index);
        }

        /// <summary>
        /// Unwraps the data portal exception so callers see the original exception.
        /// </summary>
        public static TenderCustomEventList GetList()
        {
            try
            {
                return DataPortal.Fetch<TenderCustomEventList>();
            }
            catch (DataPortalException dpe)
            {
                throw dpe.BusinessException;
            }
        }

        /// <summary>
        /// The category is passed on to the filtering fetch; the exception is unwrapped as in the
        /// unfiltered overload.
        /// </summary>
        public static TenderCustomEventList GetList(int? categorieId)
        {
            try
            {
                return DataPortal.Fetch<TenderCustomEventList>(categorieId);
            }
            catch (DataPortalException dpe)
            {
                throw dpe.BusinessException;
            }
        }

        #endregion

        /// <summary>
        /// Scans the current items by id; events already removed from the list are not checked.
        /// </summary>
        public bool ContainsCustomEventId(long customEventId)
        {
            foreach (var tce in this)
            {
                if (tce.TenderCustomEventId == customEventId)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
