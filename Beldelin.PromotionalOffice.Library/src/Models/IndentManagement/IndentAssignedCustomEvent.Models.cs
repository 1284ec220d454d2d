/*
 * A business object for one custom event assigned to an indent, built on CSLA child objects. It is
 * made in one of three ways: blank, copied from an IndentCustomEvent template, or loaded from a
 * data-reader row through FetchChild. When the owning IndentAssignedCustomEventList is saved, the
 * CSLA data portal calls Child_Insert, Child_Update or Child_DeleteSelf on each child. Insert and
 * update take the IndentId from that parent list. The row version in _timestamp is read on fetch,
 * refreshed by insert and update, and sent back in the WHERE clause of update and delete for
 * optimistic concurrency.
 */
using System;
using System.Data;
using System.Text;
using Csla;
using Csla.Core;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Common;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    /// <summary>
    /// Represents an event for order processing
    /// </summary>
    [Serializable]
    public class IndentAssignedCustomEvent : TenderIndentAssignedCustomEventBase<IndentAssignedCustomEvent>, ITenderIndentAssignedCustomEvent
    {
        #region Properties

        /// <summary>
        /// Nullable because an event need not come from a template. Insert and update write DBNull
        /// for the column when it has no value.
        /// </summary>
        private static readonly PropertyInfo<long?> IndentCustomEventIdProperty = RegisterProperty<long?>(p => p.IndentCustomEventId);
        /// <summary>
        /// Gets a value that identifies the IndentCustomEvent.
        /// </summary>
        public long? IndentCustomEventId {
            get { return GetProperty<long?>(IndentCustomEventIdProperty); }
            set { SetProperty<long?>(IndentCustomEventIdProperty, value); }
        }

        public Int32? IndentProbability
        {
            get { return null; }
            set { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Mirrors IndentCustomEventId, so it is null for events that were not copied from a
        /// template.
        /// </summary>
        public long? BaseEventId => IndentCustomEventId;
        #endregion

        #region Factory methods
        /// <summary>
        /// Factory method. Creates a new <see cref="IndentAssignedCustomEvent"/> object.
        /// </summary>
        public static IndentAssignedCustomEvent CreateNewObject() {
            // CreateChild runs CSLA child creation, so the object is marked new and the parent
            // list's save routes it to Child_Insert.
            IndentAssignedCustomEvent returnValue = DataPortal.CreateChild<IndentAssignedCustomEvent>();
            returnValue.CreateUniqueId();
            return returnValue;
        }

        /// <summary>
        /// Copies only the template's definition fields and keeps the template id as a link. Due
        /// date, completion state, notice and position keep the defaults of a newly created object.
        /// </summary>
        public static IndentAssignedCustomEvent CreateObject(IndentCustomEvent indentCustomEvent) {
            IndentAssignedCustomEvent ev = CreateNewObject();

            ev.IndentCustomEventId = indentCustomEvent.IndentCustomEventId;
            ev.Name = indentCustomEvent.Name;
            ev.EventDateType = indentCustomEvent.EventDateType;
            ev.EventDateDays = indentCustomEvent.EventDateDays;
            ev.Assignee = indentCustomEvent.Assignee;
            ev.SortNumber = indentCustomEvent.SortNumber;
            ev.VisibleAfterEventId = indentCustomEvent.VisibleAfterEventId;
            return ev;
        }

        /// <summary>
        /// The reader must already be positioned on a row. The owner's insert and delivery dates
        /// come from the parent indent, not from the row, so they travel alongside the reader.
        /// </summary>
        internal static IndentAssignedCustomEvent FetchItem(SafeDataReader reader, SmartDate indentInsertDate, PODate indentDeliveryDate) {
            return DataPortal.FetchChild<IndentAssignedCustomEvent>(new IndentAssignedCustomEventCriteria(reader, indentInsertDate, indentDeliveryDate));
        }
        #endregion

        #region DataAccess

        /// <summary>
        /// FetchChild passes one argument to Child_Fetch, so the reader and the owner dates are
        /// bundled into this single criteria object.
        /// </summary>
        private class IndentAssignedCustomEventCriteria {
            public SafeDataReader Reader { get; private set; }
            public SmartDate IndentInsertDate { get; private set; }
            public PODate IndentDeliveryDate { get; private set; }

            internal IndentAssignedCustomEventCriteria(SafeDataReader reader, SmartDate indentInsertDate, PODate indentDeliveryDate) {
                Reader = reader;
                IndentInsertDate = indentInsertDate;
                IndentDeliveryDate = indentDeliveryDate;
            }
        }

        #region Child_Fetch

        /// <summary>
        /// Columns are read by ordinal, so the query feeding the reader must keep this column
        /// order. Ordinals 2, 9, 10 and 17 are not read here.
        /// </summary>
        private void Child_Fetch(IndentAssignedCustomEventCriteria criteria) {
            // Suspends CSLA authorization and rule checks while loading, so setting properties
            // from stored data is not rejected or validated.
            using (BypassPropertyChecks) {
                PrimaryId = criteria.Reader.GetInt64(0);
                OldPrimaryId = PrimaryId;
                // CSLA's SafeDataReader.GetValue returns null for a DBNull column, so a row
                // without a template id yields a null IndentCustomEventId instead of failing the
                // cast.
                IndentCustomEventId = (long?)criteria.Reader.GetValue(1);
                SortNumber = criteria.Reader.GetInt32(3);
                Name = criteria.Reader.GetString(4);
                // Ordinals 5, 6 and 22 hold the direct user id, the assign type and the calendar
                // group id, the same three columns that FillCommand writes on insert and update.
                Assignee = EventAssigneeFactory.Create(criteria.Reader, 5, 6, 22);
                EventDateType = (EventDateTypeEnum) criteria.Reader.GetInt32(7);
                EventDateDays = criteria.Reader.GetInt32(8);
                ShouldBeCompletedDate = criteria.Reader.GetPODate(11);
                IsComplete = criteria.Reader.GetBoolean(12);
                DateOfCompletition = criteria.Reader.GetPODate(13);
                IsCurrentEvent = criteria.Reader.GetBoolean(14);
                _timestamp = (byte[]) criteria.Reader.GetValue(15);
                // SafeDataReader.GetString gives an empty string for a NULL column, so Notice and
                // the product number are never null after a fetch.
                Notice = criteria.Reader.GetString(16);
                BelongsToPositionId = (long?) criteria.Reader.GetValue(18);
                BelongsToPositionOwnProductNumber = criteria.Reader.GetString(19);
                VisibleAfterEventId = (long?) criteria.Reader.GetValue(20);
                // The flag is only set here, never cleared. Events without a stored visibility
                // reference keep whatever value the flag already had.
                if (VisibleAfterEventId.HasValue) {
                    HasStoredReferenceValue = true;
                }
                VisibleInCalender = criteria.Reader.GetBoolean(21);
                // Both dates are copied from the criteria, so every event in one fetch shares its
                // parent indent's dates.
                OwnerInsertDate = criteria.IndentInsertDate;
                OwnerDeliveryDate = criteria.IndentDeliveryDate;
            }
        }
        #endregion

        #region Child_Insert
        /// <summary>
        /// Only a child of an IndentAssignedCustomEventList can be inserted, because the row's
        /// IndentId comes from that list.
        /// </summary>
        private void Child_Insert() {
            IndentAssignedCustomEventList list = Parent as IndentAssignedCustomEventList;
            if (list == null) {
                throw new InvalidOperationException("ParentNotFound");
            }

            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager()) {
                using (SqlCommand cmd = cm.Connection.CreateCommand()) {
                    using (BypassPropertyChecks) {
                        cmd.CommandType = CommandType.Text;
                        // The SELECT runs in the same batch, so SCOPE_IDENTITY() finds the row
                        // just inserted. It returns the new identity and row version through
                        // output parameters.
                        cmd.CommandText = @"
INSERT INTO [IndentAssignedCustomEvent]
        ( [IndentCustomEventId] ,
          [IndentId] ,
          [SortNumber] ,
          [Name] ,
          [DirectAssignedUserId] ,
          [AssignType] ,
          [EventDateType] ,
          [EventDateDays] ,
          [ShouldBeCompletedDate] ,
          [IsComplete] ,
          [DateOfCompletition] ,
          [IsCurrent] ,
          [Notice] ,
          [IndentPositionId] ,
          [VisibleAfterEventId] ,
          [VisibleInCalender] ,
          [DirectAssignedCalendarGroupId]
        )
VALUES  ( @IndentCustomEventId , -- IndentCustomEventId - bigint
          @IndentId , -- IndentId - bigint
          @SortNumber , -- SortNumber - int
          @Name , -- Name - varchar(50)
          @DirectAssignedUserId , -- DirectAssignedUserId - bigint
          @AssignType , -- AssignType - varchar(50)
          @EventDateType , -- EventDateType - int
          @EventDateDays , -- EventDateDays - int
          @ShouldBeCompletedDate , -- ShouldBeCompletedDate - datetime
          @IsComplete , -- IsComplete - bit
          @DateOfCompletition , -- DateOfCompletition - datetime
          @IsCurrent , -- IsCurrent - bit
          @Notice , -- Notice - varchar(max)
          @BelongsToPositionId,
          @VisibleAfterEventId,
          @VisibleInCalender,
          @DirectAssignedCalendarGroupId
        )

SELECT 
	@NewIndentAssignedCustomEventId = [IndentAssignedCustomEventId],
	@NewTimestamp = [TIMESTAMP]
FROM   
	[dbo].[IndentAssignedCustomEvent]
WHERE  
	[IndentAssignedCustomEventId] = SCOPE_IDENTITY()";

                        // Parameters are bound by name, so the order of these Add calls does not
                        // have to match the SQL. Name is capped at varchar(50).
                        cmd.Parameters.Add("IndentId", SqlType.BigInt).Value = list.IndentId;
                        cmd.Parameters.Add("SortNumber", SqlType.Int).Value = SortNumber;
                        cmd.Parameters.Add("Name", SqlType.VarChar, 50).Value = Name;
                        cmd.Parameters.Add("EventDateType", SqlType.Int).Value = EventDateType;
                        cmd.Parameters.Add("EventDateDays", SqlType.Int).Value = EventDateDays;
                        cmd.Parameters.Add("ShouldBeCompletedDate", SqlType.DateTime).Value = ShouldBeCompletedDate.DBValue;
                        cmd.Parameters.Add("IsComplete", SqlType.Bit).Value = IsComplete;
                        cmd.Parameters.Add("DateOfCompletition", SqlType.DateTime).Value = DateOfCompletition.DBValue;
                        cmd.Parameters.Add("IsCurrent", SqlType.Bit).Value = IsCurrentEvent;
                        cmd.Parameters.Add("Notice", SqlType.VarChar).Value = Notice;
                        cmd.Parameters.Add("VisibleInCalender", SqlType.Bit).Value = VisibleInCalender;

                        // Adds the three assignee parameters. The names passed here must match the
                        // @DirectAssignedUserId, @AssignType and @DirectAssignedCalendarGroupId
                        // placeholders.
                        EventAssigneeFactory.FillCommand(cmd, Assignee, "DirectAssignedUserId", "AssignType", "DirectAssignedCalendarGroupId");

                        // A missing id is sent as DBNull.Value so the column is written as SQL
                        // NULL. For example, an event created with CreateNewObject and never
                        // linked to a template stores NULL here.
                        cmd.Parameters.Add("IndentCustomEventId", SqlType.BigInt).Value = IndentCustomEventId.HasValue ? (object) IndentCustomEventId : DBNull.Value;
                        cmd.Parameters.Add("BelongsToPositionId", SqlType.BigInt).Value = BelongsToPositionId.HasValue ? (object) BelongsToPositionId : DBNull.Value;
                        cmd.Parameters.Add("VisibleAfterEventId", SqlType.BigInt).Value = VisibleAfterEventId ?? (object) DBNull.Value;

                        // Both output parameters are filled by the trailing SELECT, not by the
                        // INSERT itself.
                        SqlParameter timeStampParameter =
                            cmd.Parameters.Add("NewTimestamp", SqlType.Timestamp);
                        timeStampParameter.Direction = ParameterDirection.Output;

                        SqlParameter guidParameter =
                            cmd.Parameters.Add("NewIndentAssignedCustomEventId", SqlType.BigInt);
                        guidParameter.Direction = ParameterDirection.Output;

                        cmd.ExecuteNonQuery();
                        // The new row version becomes the value that a later Child_Update or
                        // Child_DeleteSelf must match. PrimaryId now holds the database identity.
                        _timestamp = (byte[])cmd.Parameters["NewTimestamp"].Value;
                        PrimaryId = (Int64) cmd.Parameters["NewIndentAssignedCustomEventId"].Value;
                    }
                }
            }
        }

        #endregion

        #region Child_Update
        /// <summary>
        /// Sends the same field parameters as Child_Insert, plus the id and the last known row
        /// version for the guarded WHERE clause.
        /// </summary>
        private void Child_Update() {
            IndentAssignedCustomEventList list = Parent as IndentAssignedCustomEventList;
            if (list == null) {
                throw new InvalidOperationException("ParentNotFound");
            }

            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager()) {
                using (SqlCommand cmd = cm.Connection.CreateCommand()) {
                    using (BypassPropertyChecks) {
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = @"
UPDATE [IndentAssignedCustomEvent]
   SET [IndentCustomEventId] = @IndentCustomEventId
      ,[IndentId] = @IndentId
      ,[SortNumber] = @SortNumber
      ,[Name] = @Name
      ,[DirectAssignedUserId] = @DirectAssignedUserId
      ,[AssignType] = @AssignType
      ,[EventDateType] = @EventDateType
      ,[EventDateDays] = @EventDateDays
      ,[ShouldBeCompletedDate] = @ShouldBeCompletedDate
      ,[IsComplete] = @IsComplete
      ,[DateOfCompletition] = @DateOfCompletition
      ,[IsCurrent] = @IsCurrent
      ,[Notice] = @Notice
      ,[IndentPositionId] = @BelongsToPositionId
      ,[VisibleAfterEventId] = @VisibleAfterEventId
      ,[VisibleInCalender] = @VisibleInCalender
      ,[DirectAssignedCalendarGroupId] = @DirectAssignedCalendarGroupId
 WHERE
		[IndentAssignedCustomEventId] = @IndentAssignedCustomEventId
	AND
		[TIMESTAMP] = @Timestamp	

	SELECT 
		@NewTimestamp = [TIMESTAMP]
	FROM   
		[IndentAssignedCustomEvent]
	WHERE  
		[IndentAssignedCustomEventId] = @IndentAssignedCustomEventId";

                        // The WHERE clause matches both id and row version. If someone else
                        // changed or deleted the row, zero rows are updated and an error is raised
                        // below.
                        cmd.Parameters.Add("Timestamp", SqlType.Timestamp).Value = _timestamp;
                        // PrimaryId must be the database identity set by Child_Fetch or
                        // Child_Insert, or the WHERE clause matches no row.
                        cmd.Parameters.Add("IndentAssignedCustomEventId", SqlType.BigInt).Value = PrimaryId;

                        // IndentId is taken from the parent list on every update rather than from
                        // the stored row.
                        cmd.Parameters.Add("IndentId", SqlType.BigInt).Value = list.IndentId;
                        cmd.Parameters.Add("SortNumber", SqlType.Int).Value = SortNumber;
                        cmd.Parameters.Add("Name", SqlType.VarChar, 50).Value = Name;
                        cmd.Parameters.Add("EventDateType", SqlType.Int).Value = EventDateType;
                        cmd.Parameters.Add("EventDateDays", SqlType.Int).Value = EventDateDays;
                        cmd.Parameters.Add("ShouldBeCompletedDate", SqlType.DateTime).Value = ShouldBeCompletedDate.DBValue;
                        cmd.Parameters.Add("IsComplete", SqlType.Bit).Value = IsComplete;
                        cmd.Parameters.Add("DateOfCompletition", SqlType.DateTime).Value = DateOfCompletition.DBValue;
                        cmd.Parameters.Add("IsCurrent", SqlType.Bit).Value = IsCurrentEvent;
                        cmd.Parameters.Add("Notice", SqlType.VarChar).Value = Notice;
                        cmd.Parameters.Add("VisibleInCalender", SqlType.Bit).Value = VisibleInCalender;

                        EventAssigneeFactory.FillCommand(cmd, Assignee, "DirectAssignedUserId", "AssignType", "DirectAssignedCalendarGroupId");

                        cmd.Parameters.Add("IndentCustomEventId", SqlType.BigInt).Value = IndentCustomEventId.HasValue ? (object) IndentCustomEventId : DBNull.Value;
                        cmd.Parameters.Add("BelongsToPositionId", SqlType.BigInt).Value = BelongsToPositionId.HasValue ? (object) BelongsToPositionId : DBNull.Value;
                        cmd.Parameters.Add("VisibleAfterEventId", SqlType.BigInt).Value = VisibleAfterEventId ?? (object) DBNull.Value;

                        SqlParameter timeStampParameter =
                            cmd.Parameters.Add("NewTimestamp", SqlType.Timestamp);
                        timeStampParameter.Direction = ParameterDirection.Output;

                        // The follow-up SELECT reads the row's current version. It is stored only
                        // when the guarded update matched the row.
                        if (cmd.ExecuteNonQuery() == 0) {
                            // When the update fails this way, _timestamp keeps the old version, so
                            // repeating the save fails the same way until the object is reloaded.
                            throw new DBConcurrencyException("The event was changed or deleted by another user.");
                        }
                        // Replacing the version is what lets a second save of the same object
                        // match the row again.
                        _timestamp = (byte[])cmd.Parameters["NewTimestamp"].Value;
                    }

                }
            }

        }
        #endregion

        #region Child_DeleteSelf
        /// <summary>
        /// Needs no parent list, because the delete uses only the row's id and its last known
        /// version.
        /// </summary>
        private void Child_DeleteSelf() {
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager()) {
                using (SqlCommand cmd = cm.Connection.CreateCommand()) {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = @"
DELETE FROM   
    [IndentAssignedCustomEvent]
WHERE  
	[IndentAssignedCustomEventId] = @IndentAssignedCustomEventId
AND
	[TIMESTAMP] = @Timestamp";

                    // The version comes from the last fetch, insert or update of this object. If
                    // the row changed since then, the DELETE matches no row.
                    cmd.Parameters.Add("Timestamp", SqlType.Timestamp).Value = _timestamp;
                    cmd.Parameters.Add("IndentAssignedCustomEventId", SqlType.BigInt).Value = PrimaryId;

                    cmd.ExecuteNonQuery();
                }
            }

        }
        #endregion

        #endregion
    }
}
