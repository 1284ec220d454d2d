/*
 * Child business object for one custom event definition on indents. It is loaded from a
 * SafeDataReader row, inserted, updated and deleted with inline SQL, and it tracks the row's
 * TIMESTAMP in _timestamp for optimistic concurrency. Insert and update both read the new
 * timestamp back through an output parameter, so a later update or delete matches the current row
 * version. ShownOnCategorieId filters events by the comma-separated category list that is stored
 * with each event.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Csla.Rules;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{

    [Serializable]
    public class IndentCustomEvent : TenderIndentCustomEventBase<IndentCustomEvent>, ITenderIndentCustomEvent
    {
        /// <summary>
        /// Indent events carry no probability: the getter always returns null and the setter always
        /// throws NotSupportedException.
        /// </summary>
        public int? IndentProbability
        {
            get
            {
                return null;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Read-only alias of PrimaryId, which changes after Child_Insert stores the new identity.
        /// </summary>
        public long IndentCustomEventId
        {
            get { return PrimaryId; }
        }

        #region Factory Methods


        /// <summary>
        /// Creates the child through the data portal and then assigns an id with CreateUniqueId
        /// before returning it.
        /// </summary>
        public static IndentCustomEvent CreateNewObject()
        {
            var item = DataPortal.CreateChild<IndentCustomEvent>();
            item.CreateUniqueId();
            return item;
        }


        /// <summary>
        /// Routes the reader to Child_Fetch through the data portal, so the reader must already be
        /// positioned on a row.
        /// </summary>
        internal static IndentCustomEvent FetchItem(SafeDataReader reader)
        {
            return DataPortal.FetchChild<IndentCustomEvent>(reader);
        }


        /// <summary>
        /// Column layout: 0 id, 1 sort number, 2 name, 3, 4 and 13 assignee, 5 date type, 6 days, 9
        /// timestamp, 10 event type name, 11 visible-after id, 12 category string. Columns 7 and 8
        /// are not read. OldPrimaryId starts equal to PrimaryId.
        /// </summary>
        private void Child_Fetch(SafeDataReader reader)
        {
            using (BypassPropertyChecks)
            {
                PrimaryId = reader.GetInt64(0);
                OldPrimaryId = PrimaryId;
                SortNumber = reader.GetInt32(1);
                Name = reader.GetString(2);
                Assignee = EventAssigneeFactory.Create(reader, 3, 4, 13);
                EventDateType = (EventDateTypeEnum)reader.GetInt32(5);
                EventDateDays = reader.GetInt32(6);
                _timestamp = (byte[])reader.GetValue(9);
                // The event type is stored as its enum name, and Enum.Parse matches it
                // case-sensitively. Text that names no member throws ArgumentException.
                CustomEventType = (CustomEventTypeEnum)Enum.Parse(typeof(CustomEventTypeEnum), reader.GetString(10));
                VisibleAfterEventId = (long?)reader.GetValue(11);
                CategorieIdString = reader.GetString(12);

                // HasStoredReferenceValue is set only when a visible-after reference was loaded;
                // it is never cleared here.
                if (VisibleAfterEventId.HasValue)
                {
                    HasStoredReferenceValue = true;
                }
            }
        }



        #endregion

        #region Data Access




        /// <summary>
        /// The insert and the follow-up SELECT run as one batch. SCOPE_IDENTITY picks the row just
        /// inserted, and its id and TIMESTAMP come back through output parameters.
        /// </summary>
        private void Child_Insert()
        {

            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.Connection.CreateCommand())
                {
                    using (BypassPropertyChecks)
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.CommandText = @"
INSERT INTO [IndentCustomEvent]
        ( [SortNumber] ,
          [Name] ,
          [DirectAssignedUserId] ,
          [AssignType] ,
          [EventDateType] ,
          [EventDateDays] ,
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
          @CustomEventType ,
          @VisibleAfterEventId ,
          @CategorieIdString ,
          @DirectAssignedCalendarGroupId
        )
        
SELECT 
	@NewIndentCustomEventId = [IndentCustomEventId],
	@NewTimestamp = [TIMESTAMP]
FROM   
	[dbo].[IndentCustomEvent]
WHERE  
	[IndentCustomEventId] = SCOPE_IDENTITY()";

                        cmd.Parameters.Add("SortNumber", SqlType.Int).Value = SortNumber;

                        cmd.Parameters.Add("Name", SqlType.VarChar, 50).Value = Name;
                        cmd.Parameters.Add("EventDateType", SqlType.Int).Value = (int)EventDateType;
                        cmd.Parameters.Add("EventDateDays", SqlType.Int).Value = EventDateDays;
                        cmd.Parameters.Add("CustomEventType", SqlType.VarChar, 255).Value = CustomEventType;
                        cmd.Parameters.Add("CategorieIdString", SqlType.VarChar, 255).Value = CategorieIdString;


                        // The factory writes the assignee under these three parameter names, which
                        // match the columns read at ordinals 3, 4 and 13 in Child_Fetch.
                        EventAssigneeFactory.FillCommand(cmd, Assignee, "DirectAssignedUserId", "AssignType", "DirectAssignedCalendarGroupId");

                        // A null VisibleAfterEventId is sent as DBNull, so the column is stored as
                        // SQL NULL.
                        cmd.Parameters.Add("VisibleAfterEventId", SqlType.BigInt).Value = ((object)VisibleAfterEventId) ?? DBNull.Value;

                        cmd.Parameters.Add("NewTimestamp", SqlType.Timestamp).Direction = ParameterDirection.Output;
                        cmd.Parameters.Add("NewIndentCustomEventId", SqlType.BigInt).Direction = ParameterDirection.Output;

                        cmd.ExecuteNonQuery();

                        _timestamp = (byte[])cmd.Parameters["NewTimestamp"].Value;
                        PrimaryId = (long)cmd.Parameters["NewIndentCustomEventId"].Value;
                    }
                }
            }
        }




        /// <summary>
        /// Updates only the row whose id and TIMESTAMP both match the loaded values, then reads the
        /// new timestamp.
        /// </summary>
        private void Child_Update()
        {

            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.Connection.CreateCommand())
                {
                    using (BypassPropertyChecks)
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.CommandText = @"
UPDATE [IndentCustomEvent]
   SET [SortNumber] = @SortNumber
      ,[Name] = @Name
      ,[DirectAssignedUserId] = @DirectAssignedUserId
      ,[AssignType] = @AssignType
      ,[EventDateType] = @EventDateType
      ,[EventDateDays] = @EventDateDays
      ,[CustomEventType] = @CustomEventType
      ,[VisibleAfterEventId] = @VisibleAfterEventId
      ,[CategorieIdString] = @CategorieIdString
      ,[DirectAssignedCalendarGroupId] = @DirectAssignedCalendarGroupId
 WHERE
		[IndentCustomEventId] = @IndentCustomEventId
	AND
		[TIMESTAMP] = @Timestamp

SELECT 
	@NewTimestamp = [TIMESTAMP]
FROM   
	[dbo].[IndentCustomEvent]
WHERE  
	[IndentCustomEventId] = @IndentCustomEventId";



                        cmd.Parameters.Add("Timestamp", SqlType.Timestamp).Value = _timestamp;
                        cmd.Parameters.Add("IndentCustomEventId", SqlType.BigInt).Value = PrimaryId;

                        cmd.Parameters.Add("SortNumber", SqlType.Int).Value = SortNumber;


                        cmd.Parameters.Add("Name", SqlType.VarChar, 50).Value = Name;
                        cmd.Parameters.Add("EventDateType", SqlType.Int).Value = (int)EventDateType;
                        cmd.Parameters.Add("EventDateDays", SqlType.Int).Value = EventDateDays;
                        cmd.Parameters.Add("CustomEventType", SqlType.VarChar, 255).Value = CustomEventType;
                        cmd.Parameters.Add("CategorieIdString", SqlType.VarChar, 255).Value = CategorieIdString;

                        EventAssigneeFactory.FillCommand(cmd, Assignee, "DirectAssignedUserId", "AssignType", "DirectAssignedCalendarGroupId");

                        cmd.Parameters.Add("VisibleAfterEventId", SqlType.BigInt).Value = ((object)VisibleAfterEventId) ?? DBNull.Value;

                        cmd.Parameters.Add("NewTimestamp", SqlType.Timestamp).Direction = ParameterDirection.Output;


                        // Zero affected rows means the row was changed or deleted since it was
                        // loaded. The exception fires before _timestamp is overwritten, so the
                        // object keeps its stale version.
                        if (cmd.ExecuteNonQuery() == 0)
                        {
                            throw new DBConcurrencyException("The event was changed or removed by another user.");
                        }

                        _timestamp = (byte[])cmd.Parameters["NewTimestamp"].Value;
                    }
                }
            }
        }




        /// <summary>
        /// The delete also matches on TIMESTAMP. The row count is not read, so a mismatched
        /// timestamp leaves the row in place without an exception.
        /// </summary>
        private void Child_DeleteSelf()
        {
            // perform the database delete operation
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.Connection.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = @"
DELETE
FROM   
	[dbo].[IndentCustomEvent]
WHERE  
		[IndentCustomEventId] = @IndentCustomEventId
	AND
		[TIMESTAMP] = @Timestamp";

                    cmd.Parameters.AddWithValue("Timestamp", _timestamp);
                    cmd.Parameters.AddWithValue("IndentCustomEventId", PrimaryId);


                    cmd.ExecuteNonQuery();
                }
            }
        }

        #endregion Data Access

        #region helpers

        /// <summary>
        /// A null categorieId or an empty category string shows the event everywhere. Otherwise the
        /// string is split on exactly ", ". For example, "3, 7, 12" shows for 7 but not for 5,
        /// while "3,7" splits into one entry, "3,7", so 7 does not match.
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
            var categorieIdAr = CategorieIdString.Split(new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries);
            if (categorieIdAr.Contains(categorieId.ToString()))
            {
                return true;
            }
            return false;
        }
        #endregion helpers

    }
}
