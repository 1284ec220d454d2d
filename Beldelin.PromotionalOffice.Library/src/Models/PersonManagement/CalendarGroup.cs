/*
 * A CSLA business object for one CalendarGroup row, holding an id and a name, with each database
 * call written as inline SQL. It loads in one of two ways: as a child from a reader that the list
 * already has open, or on its own by id through the data portal. The data portal routes saving to
 * the insert or update method and routes DeleteById to the delete method. Deleting first unlinks
 * the group from the custom-event tables that point to it and then removes the row.
 */
using System;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;


namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class CalendarGroup : DisposableBusinessBase<CalendarGroup>
    {
        #region Business Properties

        /// <summary>
        /// Key of the row; it is filled from column 0 on fetch or from SCOPE_IDENTITY after insert,
        /// and it stays at its default of 0 on a newly created object until that object is saved.
        /// </summary>
        private static readonly PropertyInfo<Int64> CalendarGroupIdProperty = RegisterProperty<Int64>(p => p.CalendarGroupId);
        public Int64 CalendarGroupId
        {
            get { return GetProperty(CalendarGroupIdProperty); }
            set { SetProperty(CalendarGroupIdProperty, value); }
        }

        private static readonly PropertyInfo<String> NameProperty = RegisterProperty<String>(p => p.Name);
        public String Name
        {
            get { return GetProperty(NameProperty); }
            set { SetProperty(NameProperty, value); }
        }


        public override string ToString()
        {
            return Name;
        }
        #endregion

        #region Validation Rules
        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();

            // Name must be 5 to 255 characters long, for example "Team" (4) breaks the rule and
            // "Sales" (5) passes; the upper bound matches the 255 size given to the VarChar
            // parameter in insert and update.
            BusinessRules.AddRule(new POMinLength(NameProperty, 5));
            BusinessRules.AddRule(new POMaxLength(NameProperty, 255));
        }
        #endregion

        #region Factory Methods
        /// <summary>
        /// Child fetch used by CalendarGroupList; the caller owns the reader and must have it
        /// positioned on a row that has the id in column 0 and the name in column 1.
        /// </summary>
        public static CalendarGroup Fetch(Csla.Data.SafeDataReader dr)
        {
            return DataPortal.FetchChild<CalendarGroup>(dr);
        }
        private void Child_Fetch(Csla.Data.SafeDataReader dr)
        {
            FetchObject(dr);
        }
        private void FetchObject(Csla.Data.SafeDataReader dr)
        {
            // BypassPropertyChecks makes the setters skip rules and dirty tracking, so a freshly
            // loaded object is not seen as changed.
            using (BypassPropertyChecks)
            {
                // Columns are read by position, so the SELECT column order in both fetch queries
                // must stay id first, name second.
                CalendarGroupId = dr.GetInt64(0);
                Name = dr.GetString(1);
            }
        }
        public static CalendarGroup Fetch(Int64 calendarGroupId)
        {
            return DataPortal.Fetch<CalendarGroup>(calendarGroupId);
        }
        /// <summary>
        /// Root fetch by id; it reuses FetchObject on the first row the query returns.
        /// </summary>
        private void DataPortal_Fetch(Int64 calendarGroupId)
        {
            const string storedProcedureName = @"
SELECT 
	[CalendarGroup].[CalendarGroupId] ,
	[CalendarGroup].[Name] 
FROM 
	[CalendarGroup]
WHERE [CalendarGroup].[CalendarGroupId] = @CalendarGroupId";

            using (var ctx = DataLayer.Database.GetConnectionManager())
            using (var cmd = ctx.CreateCommand())
            {
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText = storedProcedureName;

                cmd.Parameters.Add("CalendarGroupId", Devart.Data.SqlServer.SqlType.BigInt).Value = calendarGroupId;
                using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                {
                    dr.Read();
                    FetchObject(dr);
                }
            }
        }
        /// <summary>
        /// Creates a new, unsaved object through the data portal; saving it later goes to
        /// DataPortal_Insert.
        /// </summary>
        public static CalendarGroup Create()
        {
            return DataPortal.Create<CalendarGroup>();
        }
        /// <summary>
        /// The insert reads back the generated id, so CalendarGroupId holds the new key after
        /// saving.
        /// </summary>
        protected override void DataPortal_Insert()
        {
            const string storedProcedureName = @"
INSERT INTO [CalendarGroup]
        ( [Name] )
VALUES  ( @Name  -- Name - varchar(255)
          )
SELECT SCOPE_IDENTITY()";
            using (var ctx = DataLayer.Database.GetConnectionManager())
            using (var cmd = ctx.CreateCommand())
            {
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText = storedProcedureName;

                cmd.Parameters.Add("Name", Devart.Data.SqlServer.SqlType.VarChar, 255).Value = Name;
                // SCOPE_IDENTITY comes back as a numeric value rather than a long, hence
                // Convert.ToInt64; LoadProperty stores the id without running rules or marking the
                // object dirty.
                LoadProperty(CalendarGroupIdProperty, Convert.ToInt64(cmd.ExecuteScalar()));
            }
        }
        /// <summary>
        /// Writes only Name, matched by the current CalendarGroupId.
        /// </summary>
        protected override void DataPortal_Update()
        {
            const string storedProcedureName = @"
UPDATE [CalendarGroup]
SET [Name] = @Name
WHERE [CalendarGroup].[CalendarGroupId] = @CalendarGroupId";

            using (var ctx = DataLayer.Database.GetConnectionManager())
            using (var cmd = ctx.CreateCommand())
            {
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText = storedProcedureName;

                cmd.Parameters.Add("Name", Devart.Data.SqlServer.SqlType.VarChar, 255).Value = Name;
                cmd.Parameters.Add("CalendarGroupId", Devart.Data.SqlServer.SqlType.BigInt).Value = CalendarGroupId;
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Deletes straight from an id without loading the object first.
        /// </summary>
        public static void DeleteById(Int64 calendarGroupId)
        {
            DataPortal.Delete<CalendarGroup>(calendarGroupId);
        }
        /// <summary>
        /// The four UPDATEs run ahead of the DELETE in the same batch, so no event row is left
        /// pointing at the removed group; each such event has its direct group cleared and its
        /// AssignType set back to 'TargetAgent'.
        /// </summary>
        private void DataPortal_Delete(Int64 calendarGroupId)
        {
            const string storedProcedureName = @"
UPDATE [TenderCustomEvent] 
SET [DirectAssignedCalendarGroupId] = NULL, [AssignType] = 'TargetAgent'
WHERE [DirectAssignedCalendarGroupId] = @CalendarGroupId

UPDATE [TenderAssignedCustomEvent] 
SET [DirectAssignedCalendarGroupId] = NULL, [AssignType] = 'TargetAgent'
WHERE [DirectAssignedCalendarGroupId] = @CalendarGroupId

UPDATE [IndentCustomEvent] 
SET [DirectAssignedCalendarGroupId] = NULL, [AssignType] = 'TargetAgent'
WHERE [DirectAssignedCalendarGroupId] = @CalendarGroupId

UPDATE [IndentAssignedCustomEvent] 
SET [DirectAssignedCalendarGroupId] = NULL, [AssignType] = 'TargetAgent'
WHERE [DirectAssignedCalendarGroupId] = @CalendarGroupId

DELETE FROM [CalendarGroup] WHERE [CalendarGroup].[CalendarGroupId] = @CalendarGroupId";

            using (var ctx = DataLayer.Database.GetConnectionManager())
            using (var cmd = ctx.CreateCommand())
            {
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText = storedProcedureName;

                cmd.Parameters.Add("CalendarGroupId", Devart.Data.SqlServer.SqlType.BigInt).Value = calendarGroupId;
                cmd.ExecuteNonQuery();
            }
        }
        #endregion

    }
}
