/*
 * Loads, creates and saves a custom event attached to a tender as a CSLA editable child object
 * backed by one database row. New events come from CreateNewObject, or from CreateObject, which
 * copies the settings of a TenderCustomEvent template. Stored events come from FetchItem, which
 * bundles the reader and the tender's insert and delivery dates into a private criteria object
 * that the data portal hands to Child_Fetch. Child_Insert and Child_Update need the parent to be a
 * TenderAssignedCustomEventList, take the TenderId from it and write through parameterized SQL.
 * The row timestamp kept in _timestamp is refreshed after each write and must match the stored row
 * for update and delete to succeed.
 */
namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
    using System;
    using System.Data;
    using Csla;
    using Csla.Data;
    using Devart.Data.SqlServer;
    using Beldelin.PromotionalOffice.Library.Models.Base;
    using Beldelin.PromotionalOffice.Library.Models.Common;
    using Beldelin.PromotionalOffice.DataLayer;
    using Beldelin.PromotionalOffice.Common;
    using Beldelin.PromotionalOffice.Library.Interfaces;

    /// <summary>
    /// TenderAssignedCustomEvent - A custom event assigned to a tender.
    /// This is an editable child object.<br/>
    /// This class is a representation of the TenderAssignedCustomEvent table in the database.
    /// </summary>
    [Serializable()]
    public class TenderAssignedCustomEvent : TenderIndentAssignedCustomEventBase<TenderAssignedCustomEvent>, ITenderIndentAssignedCustomEvent
    {
        /// <summary>
        /// Storage for TenderCustomEvent id
        /// </summary>
        private static readonly PropertyInfo<long?> TenderCustomEventIdProperty = RegisterProperty<long?>(p => p.TenderCustomEventId);

        /// <summary>
        /// Storage for IndentProbability property.
        /// </summary>
        private static readonly PropertyInfo<int?> IndentProbabilityProperty = RegisterProperty<int?>(p => p.IndentProbability);

        /// <summary>
        /// Gets or sets the TenderCustomEventId value.
        /// </summary>
        /// <value>The TenderCustomEvent value.</value>
        public long? TenderCustomEventId
        {
            get
            {
                return this.GetProperty(TenderCustomEventIdProperty);
            }

            set
            {
                this.SetProperty(TenderCustomEventIdProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the IndentProbability value.
        /// </summary>
        /// <value>The IndentProbability value.</value>
        public int? IndentProbability
        {
            get
            {
                return this.GetProperty(IndentProbabilityProperty);
            }

            set
            {
                this.SetProperty(IndentProbabilityProperty, value);
            }
        }

        /// <summary>
        /// Gets the base (origin) event id.
        /// </summary>
        public long? BaseEventId
        {
            get
            {
                // Returns the template link unchanged, so an event copied by CreateObject reports
                // its TenderCustomEvent's id, and an event with no template reports null.
                return this.TenderCustomEventId;
            }
        }

        #region Factory Methods

        /// <summary>
        /// Factory method. Creates a new <see cref="TenderAssignedCustomEvent"/> object.
        /// </summary>
        /// <returns>A reference to the created <see cref="TenderAssignedCustomEvent"/> object.</returns>
        public static TenderAssignedCustomEvent CreateNewObject()
        {
            // CreateChild runs the CSLA child-create path, so the object starts out new and marked
            // as a child. CreateUniqueId is then called on every new instance, including each one
            // built by CreateObject.
            TenderAssignedCustomEvent tenderAssignedCustomEvent = DataPortal.CreateChild<TenderAssignedCustomEvent>();
            tenderAssignedCustomEvent.CreateUniqueId();
            return tenderAssignedCustomEvent;
        }

        /// <summary>
        /// Creates a <see cref="TenderAssignedCustomEvent"/> object from an <see cref="TenderCustomEvent"/> object.
        /// </summary>
        /// <param name="tenderCustomEvent">The source.</param>
        /// <returns>A <see cref="TenderAssignedCustomEvent"/> object.</returns>
        public static TenderAssignedCustomEvent CreateObject(TenderCustomEvent tenderCustomEvent)
        {
            // Builds on CreateNewObject, so a copy is also a new child with a unique id. Only the
            // template fields below are copied. Completion state, dates, notice and position keep
            // the values they got on creation.
            TenderAssignedCustomEvent tenderAssignedCustomEvent = CreateNewObject();

            // Keeps the link to the source template; BaseEventId reads it back, and both writes
            // store it in the TenderCustomEventId column.
            tenderAssignedCustomEvent.TenderCustomEventId = tenderCustomEvent.TenderCustomEventId;

            tenderAssignedCustomEvent.Name = tenderCustomEvent.Name;
            tenderAssignedCustomEvent.EventDateType = tenderCustomEvent.EventDateType;
            tenderAssignedCustomEvent.EventDateDays = tenderCustomEvent.EventDateDays;
            tenderAssignedCustomEvent.Assignee = tenderCustomEvent.Assignee;

            tenderAssignedCustomEvent.SortNumber = tenderCustomEvent.SortNumber;
            tenderAssignedCustomEvent.IndentProbability = tenderCustomEvent.IndentProbability;

            // Copied as it stands from the template. HasStoredReferenceValue is set only in
            // Child_Fetch, not here.
            tenderAssignedCustomEvent.VisibleAfterEventId = tenderCustomEvent.VisibleAfterEventId;

            return tenderAssignedCustomEvent;
        }

        /// <summary>
        /// Factory method. Loads a <see cref="TenderAssignedCustomEvent"/> object from the database row.
        /// </summary>
        /// <param name="reader">The <see cref="SafeDataReader"/> to get the data from.</param>
        /// <param name="tenderInsertDate">The tender insert date used to calculate the due date.</param>
        /// <param name="tenderDeliveryDate">The tender delivery date used to calculate the due date.</param>
        /// <returns>A reference to the fetched <see cref="TenderAssignedCustomEvent"/>.</returns>
        internal static TenderAssignedCustomEvent FetchItem(SafeDataReader reader, SmartDate tenderInsertDate, PODate tenderDeliveryDate)
        {
            // FetchChild passes a single argument to Child_Fetch, which the data portal matches by
            // parameter type. The reader and both tender dates are therefore wrapped in one
            // criteria object. Only the reader's current row is read, so the caller must position
            // it before each call.
            var criteria = new TenderAssignedCustomEventCriteria(reader, tenderInsertDate, tenderDeliveryDate);
            return DataPortal.FetchChild<TenderAssignedCustomEvent>(criteria);
        }

        #endregion

        /// <summary>
        /// The criteria.
        /// </summary>
        private class TenderAssignedCustomEventCriteria
        {
            /// <summary>
            /// Initializes a new instance of the 'TenderAssignedCustomEventCriteria' class.
            /// </summary>
            /// <param name="reader">The <see cref="SafeDataReader"/> to get the data from.</param>
            /// <param name="tenderInsertDate">The tender insert date used to calculate the due date.</param>
            /// <param name="tenderDeliveryDate">The tender delivery date used to calculate the due date.</param>
            internal TenderAssignedCustomEventCriteria(SafeDataReader reader, SmartDate tenderInsertDate, PODate tenderDeliveryDate)
            {
                // Holds references only. Child_Fetch reads from the same reader, so it must run
                // while the reader is still on the intended row. The data portal calls it
                // synchronously inside FetchChild.
                this.Reader = reader;
                this.TenderInsertDate = tenderInsertDate;
                this.TenderDeliveryDate = tenderDeliveryDate;
            }

            /// <summary>
            /// Gets the reader from which to retrieve values
            /// </summary>
            public SafeDataReader Reader { get; private set; }

            /// <summary>
            /// The tender insert date. Used to calculate the due date
            /// </summary>
            public SmartDate TenderInsertDate { get; private set; }

            /// <summary>
            /// The tender delivery date. Used to calculate the due date
            /// </summary>
            public PODate TenderDeliveryDate { get; private set; }
        }

        /// <summary>
        /// Called when the object is being loaded
        /// </summary>
        /// <param name="criteria">The "object which specifies the criteria the be used to load the entity
        /// The object is created in the "FetchItem" method
        /// of the entities which are the parent of this child</param>
        private void Child_Fetch(TenderAssignedCustomEventCriteria criteria)
        {
            // Properties are set inside BypassPropertyChecks so loading is not subject to the
            // authorization and rule checks that SetProperty applies.
            using (this.BypassPropertyChecks)
            {
                // Columns are read by ordinal, so this mapping depends on the column order of the
                // parent's query; ordinals 2, 9, 10 and 17 are not read. Copying the id into
                // OldPrimaryId records the id the row was loaded with.
                this.PrimaryId = criteria.Reader.GetInt64(0);
                this.OldPrimaryId = this.PrimaryId;
                // SafeDataReader.GetValue returns null for a database NULL, so the cast gives a
                // null id. Unboxing to long? works only if the column value is exactly a long
                // (bigint).
                this.TenderCustomEventId = (long?)criteria.Reader.GetValue(1);
                this.SortNumber = criteria.Reader.GetInt32(3);
                this.Name = criteria.Reader.GetString(4);
                // The assignee comes from three columns, the last one (23) out of sequence. On
                // save, FillCommand writes it back through the DirectAssignedUserId, AssignType
                // and DirectAssignedCalendarGroupId parameters.
                this.Assignee = EventAssigneeFactory.Create(criteria.Reader, 5, 6, 23);
                // The stored int is cast directly, so a number with no matching EventDateTypeEnum
                // member still loads as that raw value.
                this.EventDateType = (EventDateTypeEnum)criteria.Reader.GetInt32(7);
                this.EventDateDays = criteria.Reader.GetInt32(8);
                this.ShouldBeCompletedDate = criteria.Reader.GetPODate(11);
                this.IsComplete = criteria.Reader.GetBoolean(12);
                this.DateOfCompletition = criteria.Reader.GetPODate(13);
                this.IsCurrentEvent = criteria.Reader.GetBoolean(14);
                // Saved as the concurrency token that Child_Update and Child_DeleteSelf send as
                // @Timestamp.
                this._timestamp = (byte[])criteria.Reader.GetValue(15);
                this.Notice = criteria.Reader.GetString(16);
                // Same null rule as the id above; the boxed value must be exactly an int, so the
                // column has to be int.
                this.IndentProbability = (int?)criteria.Reader.GetValue(18);
                this.BelongsToPositionId = (long?)criteria.Reader.GetValue(19);
                this.BelongsToPositionOwnProductNumber = criteria.Reader.GetString(20);
                this.VisibleAfterEventId = (long?)criteria.Reader.GetValue(21);
                // The flag is only set to true, and only for rows that carry a value; loading a
                // row with a null never clears it here.
                if (this.VisibleAfterEventId.HasValue)
                {
                    this.HasStoredReferenceValue = true;
                }

                this.VisibleInCalender = criteria.Reader.GetBoolean(22);

                // These dates are not in the row. They come from the owning tender through the
                // criteria and are kept for the due-date calculation.
                this.OwnerInsertDate = criteria.TenderInsertDate;
                this.OwnerDeliveryDate = criteria.TenderDeliveryDate;
            }
        }

        /// <summary>
        /// Inserts a new <see cref="TenderAssignedCustomEvent"/> object in the database.
        /// </summary>
        private void Child_Insert()
        {
            // The TenderId for the row comes from the parent list. An event that is not in a
            // TenderAssignedCustomEventList cannot be inserted and throws
            // InvalidOperationException("ParentNotFound").
            var tenderAssignedCustomEventList = this.Parent as TenderAssignedCustomEventList;
            if (tenderAssignedCustomEventList == null)
            {
                throw new InvalidOperationException("ParentNotFound");
            }

            // The connection, the command and the bypass scope are all disposed when the insert
            // finishes, whether it succeeds or throws.
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.Connection.CreateCommand())
                {
                    using (this.BypassPropertyChecks)
                    {
                        cmd.CommandType = CommandType.Text;
                        // The INSERT and the SELECT run as one batch, so SCOPE_IDENTITY() finds
                        // the row just inserted. The SELECT returns the new identity and the
                        // server-generated timestamp through the two output parameters.
                        cmd.CommandText =
@"
INSERT INTO [TenderAssignedCustomEvent]
        ( [TenderCustomEventId] ,
          [TenderId] ,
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
          [IndentProbability] ,
          [TenderPositionId] ,
          [VisibleAfterEventId] ,
          [VisibleInCalender] ,
          [DirectAssignedCalendarGroupId]
        )
VALUES  ( @TenderCustomEventId , -- TenderCustomEventId - bigint
          @TenderId , -- TenderId - bigint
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
          @IndentProbability , -- IndentProbability - int
          @BelongsToPositionId,
          @VisibleAfterEventId,
          @VisibleInCalender,
          @DirectAssignedCalendarGroupId
        )

SELECT 
	@NewTenderAssignedCustomEventId = [TenderAssignedCustomEventId],
	@NewTimestamp = [TIMESTAMP]
FROM   
	[dbo].[TenderAssignedCustomEvent]
WHERE  
	[TenderAssignedCustomEventId] = SCOPE_IDENTITY()";
                        // TenderId is taken from the parent list and is never stored on the event
                        // itself.
                        cmd.Parameters.Add("TenderId", SqlType.BigInt).Value = tenderAssignedCustomEventList.TenderId;
                        cmd.Parameters.Add("SortNumber", SqlType.Int).Value = this.SortNumber;
                        // The size 50 matches the varchar(50) that the SQL comment gives for the
                        // Name column.
                        cmd.Parameters.Add("Name", SqlType.VarChar, 50).Value = this.Name;
                        // The enum is passed as the parameter value without conversion, to the Int
                        // parameter that EventDateType is read back from in Child_Fetch.
                        cmd.Parameters.Add("EventDateType", SqlType.Int).Value = this.EventDateType;
                        cmd.Parameters.Add("EventDateDays", SqlType.Int).Value = this.EventDateDays;
                        cmd.Parameters.Add("ShouldBeCompletedDate", SqlType.DateTime).Value = this.ShouldBeCompletedDate.DBValue;
                        cmd.Parameters.Add("IsComplete", SqlType.Bit).Value = this.IsComplete;
                        cmd.Parameters.Add("DateOfCompletition", SqlType.DateTime).Value = this.DateOfCompletition.DBValue;
                        cmd.Parameters.Add("IsCurrent", SqlType.Bit).Value = this.IsCurrentEvent;
                        cmd.Parameters.Add("Notice", SqlType.VarChar).Value = this.Notice;
                        cmd.Parameters.Add("VisibleInCalender", SqlType.Bit).Value = this.VisibleInCalender;
                        // Adds the three assignee parameters under the names the SQL uses, so
                        // these strings must stay in step with the SQL text.
                        EventAssigneeFactory.FillCommand(cmd, this.Assignee, "DirectAssignedUserId", "AssignType", "DirectAssignedCalendarGroupId");
                        // A null parameter value would not be sent as SQL NULL, so an empty
                        // nullable is passed as DBNull.Value. The ?? form on the
                        // VisibleAfterEventId line has the same effect.
                        cmd.Parameters.Add("TenderCustomEventId", SqlType.BigInt).Value = this.TenderCustomEventId.HasValue ? (object)this.TenderCustomEventId : DBNull.Value;
                        cmd.Parameters.Add("IndentProbability", SqlType.Int).Value = this.IndentProbability.HasValue ? (object)this.IndentProbability : DBNull.Value;
                        cmd.Parameters.Add("BelongsToPositionId", SqlType.BigInt).Value = this.BelongsToPositionId.HasValue ? (object)this.BelongsToPositionId : DBNull.Value;
                        cmd.Parameters.Add("VisibleAfterEventId", SqlType.BigInt).Value = this.VisibleAfterEventId ?? (object)DBNull.Value;

                        // Both output parameters must be added before execution; their values can
                        // only be read after ExecuteNonQuery returns.
                        var timestampOutput = cmd.Parameters.Add("NewTimestamp", SqlType.Timestamp);
                        timestampOutput.Direction = ParameterDirection.Output;

                        var newIdOutput = cmd.Parameters.Add("NewTenderAssignedCustomEventId", SqlType.BigInt);
                        newIdOutput.Direction = ParameterDirection.Output;

                        cmd.ExecuteNonQuery();
                        // The new timestamp replaces the old one so that the next update or delete
                        // matches the stored row. PrimaryId becomes the identity the database
                        // assigned, which Child_Update and Child_DeleteSelf use in their WHERE
                        // clauses.
                        this._timestamp = (byte[])cmd.Parameters["NewTimestamp"].Value;
                        this.PrimaryId = (long)cmd.Parameters["NewTenderAssignedCustomEventId"].Value;
                    }
                }
            }
        }

        /// <summary>
        /// Updates in the database all changes made to the <see cref="TenderAssignedCustomEvent"/> object.
        /// </summary>
        private void Child_Update()
        {
            // Same parent requirement as Child_Insert, because the UPDATE also rewrites TenderId
            // from the list's current TenderId.
            var tenderAssignedCustomEventList = this.Parent as TenderAssignedCustomEventList;
            if (tenderAssignedCustomEventList == null)
            {
                throw new InvalidOperationException("ParentNotFound");
            }

            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.Connection.CreateCommand())
                {
                    using (this.BypassPropertyChecks)
                    {
                        cmd.CommandType = CommandType.Text;
                        // The UPDATE matches on both the id and the timestamp read last. The
                        // SELECT after it reads the row's current timestamp by id alone, and it
                        // runs whether or not the UPDATE matched.
                        cmd.CommandText =
@"
UPDATE [TenderAssignedCustomEvent]
   SET [TenderCustomEventId] = @TenderCustomEventId
      ,[TenderId] = @TenderId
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
      ,[IndentProbability] = @IndentProbability
      ,[TenderPositionId] = @BelongsToPositionId
      ,[VisibleAfterEventId] = @VisibleAfterEventId
      ,[VisibleInCalender] = @VisibleInCalender
      ,[DirectAssignedCalendarGroupId] = @DirectAssignedCalendarGroupId
 WHERE
		[TenderAssignedCustomEventId] = @TenderAssignedCustomEventId
	AND
		[TIMESTAMP] = @Timestamp	

	SELECT 
		@NewTimestamp = [TIMESTAMP]
	FROM   
		[TenderAssignedCustomEvent]
	WHERE  
		[TenderAssignedCustomEventId] = @TenderAssignedCustomEventId";
                        // The token comes from Child_Fetch or from the last successful insert or
                        // update of this object.
                        cmd.Parameters.Add("Timestamp", SqlType.Timestamp).Value = this._timestamp;
                        cmd.Parameters.Add("TenderAssignedCustomEventId", SqlType.BigInt).Value = this.PrimaryId;

                        // The remaining parameters are the same as in Child_Insert, so a column
                        // added to one statement must be added to both.
                        cmd.Parameters.Add("TenderId", SqlType.BigInt).Value = tenderAssignedCustomEventList.TenderId;
                        cmd.Parameters.Add("SortNumber", SqlType.Int).Value = this.SortNumber;
                        cmd.Parameters.Add("Name", SqlType.VarChar, 50).Value = this.Name;
                        cmd.Parameters.Add("EventDateType", SqlType.Int).Value = this.EventDateType;
                        cmd.Parameters.Add("EventDateDays", SqlType.Int).Value = this.EventDateDays;
                        cmd.Parameters.Add("ShouldBeCompletedDate", SqlType.DateTime).Value = this.ShouldBeCompletedDate.DBValue;
                        cmd.Parameters.Add("IsComplete", SqlType.Bit).Value = this.IsComplete;
                        cmd.Parameters.Add("DateOfCompletition", SqlType.DateTime).Value = this.DateOfCompletition.DBValue;
                        cmd.Parameters.Add("IsCurrent", SqlType.Bit).Value = this.IsCurrentEvent;
                        cmd.Parameters.Add("Notice", SqlType.VarChar).Value = this.Notice;
                        cmd.Parameters.Add("VisibleInCalender", SqlType.Bit).Value = this.VisibleInCalender;
                        // FillCommand uses the same parameter names here as in Child_Insert, and
                        // the UPDATE refers to them by those names.
                        EventAssigneeFactory.FillCommand(cmd, this.Assignee, "DirectAssignedUserId", "AssignType", "DirectAssignedCalendarGroupId");
                        cmd.Parameters.Add("TenderCustomEventId", SqlType.BigInt).Value = this.TenderCustomEventId.HasValue ? (object)this.TenderCustomEventId : DBNull.Value;
                        cmd.Parameters.Add("IndentProbability", SqlType.Int).Value = this.IndentProbability.HasValue ? (object)this.IndentProbability : DBNull.Value;
                        cmd.Parameters.Add("BelongsToPositionId", SqlType.BigInt).Value = this.BelongsToPositionId.HasValue ? (object)this.BelongsToPositionId : DBNull.Value;
                        cmd.Parameters.Add("VisibleAfterEventId", SqlType.BigInt).Value = this.VisibleAfterEventId ?? (object)DBNull.Value;

                        var timestampOutput = cmd.Parameters.Add("NewTimestamp", SqlType.Timestamp);
                        timestampOutput.Direction = ParameterDirection.Output;

                        // No row updated means another session changed or removed the row; its
                        // current version, which the SELECT still reads, must not be taken.
                        if (cmd.ExecuteNonQuery() == 0)
                        {
                            throw new DBConcurrencyException("The row was changed or removed by another session.");
                        }

                        // Reached only when a row matched, so the token it stores is the one the
                        // matched update produced.
                        this._timestamp = (byte[])cmd.Parameters["NewTimestamp"].Value;
                    }
                }
            }
        }

        /// <summary>
        /// Self deletes the <see cref="TenderAssignedCustomEvent"/> object from database.
        /// </summary>
        private void Child_DeleteSelf()
        {
            // Deletion needs only PrimaryId and _timestamp. Unlike insert and update, it does not
            // look at the parent and does not set properties, so it uses no BypassPropertyChecks
            // scope.
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.Connection.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    // The DELETE also matches on the timestamp, so a row whose TIMESTAMP differs
                    // from the value held in _timestamp is not removed.
                    cmd.CommandText =
@"
DELETE FROM   
    [TenderAssignedCustomEvent]
WHERE  
	[TenderAssignedCustomEventId] = @TenderAssignedCustomEventId
AND
	[TIMESTAMP] = @Timestamp";
                    cmd.Parameters.Add("Timestamp", SqlType.Timestamp).Value = this._timestamp;
                    cmd.Parameters.Add("TenderAssignedCustomEventId", SqlType.BigInt).Value = this.PrimaryId;
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
