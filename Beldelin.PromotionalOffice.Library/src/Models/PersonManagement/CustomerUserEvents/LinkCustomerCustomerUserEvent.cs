/*
 * Loads, creates, saves and deletes one row of the LinkCustomerCustomerUserEvent table as an
 * editable CSLA child object. New objects get a temporary negative id from a process-wide counter.
 * Child_Insert swaps that id for the database identity. Insert and update can then hand the same
 * connection manager to MoveItemToHistory, which copies the stored row into
 * CustomerUserEventHistory and deletes it. Changing CustomerUserEventId copies the matching
 * event's name and description into the two backup properties, so the row keeps its own copy of
 * that text.
 */
using System;
using System.Data;
using System.Linq.Expressions;
using System.Threading;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement.CustomerUserEvents
{
	/// <summary>
	/// Marked serializable so CSLA can move the child between data portal tiers; the static counter
	/// below is not serialized, because static fields never are.
	/// </summary>
	[Serializable]
    public class LinkCustomerCustomerUserEvent : DisposableBusinessBase<LinkCustomerCustomerUserEvent>
	{
		#region Variables

		/// <summary>
		/// Shared by every instance in the process and never reset; Interlocked.Decrement hands out
		/// -1, -2, -3 and so on, so each unsaved object gets a distinct id even when several are
		/// created on different threads.
		/// </summary>
		private static long lastNewId;

		#endregion

		#region Properties

		/// <summary>
		/// Negative while the object is unsaved, the database identity after Child_Insert; the
		/// private setter leaves Child_Create, Child_Fetch and Child_Insert as the only writers.
		/// </summary>
		private static readonly PropertyInfo<long> LinkCustomerCustomerUserEventIdProperty = RegisterProperty(p => p.LinkCustomerCustomerUserEventId);
		public long LinkCustomerCustomerUserEventId
		{
		    get { return GetProperty(LinkCustomerCustomerUserEventIdProperty); }
		    private set { SetProperty(LinkCustomerCustomerUserEventIdProperty, value); }
		}

	    /// <summary>
	    /// Nullable because the row may link to no event; it is stored as DBNull in that case, and
	    /// any change runs the backup-copy logic in OnPropertyChanged.
	    /// </summary>
	    private static readonly PropertyInfo<long?> CustomerUserEventIdProperty = RegisterProperty(p => p.CustomerUserEventId);
		public long? CustomerUserEventId
		{
		    get { return GetProperty(CustomerUserEventIdProperty); }
		    set { SetProperty(CustomerUserEventIdProperty, value); }
		}

	    /// <summary>
	    /// Written on insert but absent from the UPDATE statement, so a changed CustomerId on a
	    /// fetched object is never saved.
	    /// </summary>
	    private static readonly PropertyInfo<long> CustomerIdProperty = RegisterProperty(p => p.CustomerId);
		public long CustomerId
		{
		    get { return GetProperty(CustomerIdProperty); }
		    internal set { SetProperty(CustomerIdProperty, value); }
		}

	    /// <summary>
	    /// The inserted UserId column comes from the current principal, not from this property, and
	    /// UPDATE leaves the column untouched, so setting this property alone does not change the
	    /// row.
	    /// </summary>
	    private static readonly PropertyInfo<long> UserIdProperty = RegisterProperty(p => p.UserId);
	    public long UserId
	    {
		    get { return GetProperty(UserIdProperty); }
           set { SetProperty(UserIdProperty, value); }
        }

        /// <summary>
        /// Defaults to the current user in Child_Create; unlike UserId it is both inserted and
        /// updated from this property.
        /// </summary>
        private static readonly PropertyInfo<long> AgentIdProperty = RegisterProperty(p => p.AgentId);
        public long AgentId
        {
		    get { return GetProperty(AgentIdProperty); }
            set { SetProperty(AgentIdProperty, value); }
        }

        private static readonly PropertyInfo<string> NotizProperty = RegisterProperty(p => p.Notiz);
        public string Notiz
        {
		    get { return GetProperty(NotizProperty); }
            set { SetProperty(NotizProperty, value); }
        }

        /// <summary>
        /// Set only through OnPropertyChanged or Child_Fetch, so the row keeps the event name as it
        /// was when the link was made, even if the event changes later.
        /// </summary>
        private static readonly PropertyInfo<string> CustomerUserEventNameBackupProperty = RegisterProperty(p => p.CustomerUserEventNameBackup);
        public string CustomerUserEventNameBackup
        {
            get { return GetProperty(CustomerUserEventNameBackupProperty); }
            private set { SetProperty(CustomerUserEventNameBackupProperty, value); }
	    }

        private static readonly PropertyInfo<string> CustomerUserEventDescriptionBackupProperty = RegisterProperty(p => p.CustomerUserEventDescriptionBackup);
        public string CustomerUserEventDescriptionBackup
        {
            get { return GetProperty(CustomerUserEventDescriptionBackupProperty); }
            private set { SetProperty(CustomerUserEventDescriptionBackupProperty, value); }
        }

        /// <summary>
        /// The database fills this column with GETDATE() on insert; after Child_Insert only the id
        /// is read back, so a new object keeps its default InsertDate in memory.
        /// </summary>
        private static readonly PropertyInfo<SmartDate> InsertDateProperty = RegisterProperty(p => p.InsertDate);
        public SmartDate InsertDate
        {
		    get { return GetProperty(InsertDateProperty); }
            private set { SetProperty(InsertDateProperty, value); }
	    }

	    /// <summary>
	    /// DateTime? view of SollEndDate: the getter casts the stored PODate, and
	    /// SetPropertyConvert converts the incoming value to PODate before storing it, so both
	    /// properties always show the same date.
	    /// </summary>
	    public DateTime? SollEndDateDate
	    {
		    get { return (DateTime?)GetProperty(SollEndDateProperty); }
            set { SetPropertyConvert(SollEndDateProperty, value); }
        }

	    private static readonly PropertyInfo<PODate> SollEndDateProperty = RegisterProperty(p => p.SollEndDate);
        public PODate SollEndDate
        {
		    get { return GetProperty(SollEndDateProperty); }
            set { SetProperty(SollEndDateProperty, value); }
        }

	    /// <summary>
	    /// Internal setter, so only code in this assembly, such as an owning list, assigns the
	    /// order; the history copy always stores 0 instead of this value.
	    /// </summary>
	    private static readonly PropertyInfo<int> SortNumberProperty = RegisterProperty(p => p.SortNumber);
        public int SortNumber
        {
		    get { return GetProperty(SortNumberProperty); }
            internal set { SetProperty(SortNumberProperty, value); }
        }

	    /// <summary>
	    /// Not a table column: a flag read after a successful insert or update to decide whether
	    /// the row is moved to history and deleted.
	    /// </summary>
	    private static readonly PropertyInfo<bool> MoveToHistoryProperty = RegisterProperty(p => p.MoveToHistory);
        public bool MoveToHistory
        {
		    get { return GetProperty(MoveToHistoryProperty); }
            set { SetProperty(MoveToHistoryProperty, value); }
        }

        /// <summary>
        /// Filled only from ordinal 12 of the fetch reader; no insert or update writes it, so on
        /// new objects it stays at its default.
        /// </summary>
        private static readonly PropertyInfo<string> CustomerNameProperty = RegisterProperty(p => p.CustomerName);
        public string CustomerName
        {
		    get { return GetProperty(CustomerNameProperty); }
            private set { SetProperty(CustomerNameProperty, value); }
        }

	    #endregion

        #region Constructor

	    /// <summary>
	    /// Private so instances come only from CreateNewObject or FetchItem through the CSLA data
	    /// portal, which can call non-public constructors.
	    /// </summary>
	    private LinkCustomerCustomerUserEvent()
	    {
		    
	    }

		#endregion

		#region Factory Methods

		[RunLocal]
		protected override void Child_Create()
		{
			using (BypassPropertyChecks)
			{
				// The first new object gets -1, the second -2, and so on.
				LinkCustomerCustomerUserEventId = Interlocked.Decrement(ref lastNewId);
				// The target end date defaults to today at midnight, converted through PODate's
				// cast.
				SollEndDate = (PODate)DateTime.Today;
                // Both ids start as the logged-in user; the chained assignment stores the same
                // value in AgentId and UserId.
                UserId = AgentId = PromotionalOfficePrincipalBase.User.Id;
			}
			// Called after the defaults are set, inside the same create step the data portal
			// started.
			base.Child_Create();
		}

		/// <summary>
		/// Reads by ordinal, so the caller's SELECT must return columns in exactly this order;
		/// ordinal 10 is skipped and 12 must hold the customer name.
		/// </summary>
		private void Child_Fetch(SafeDataReader dr)
		{
			using (BypassPropertyChecks)
			{
                LinkCustomerCustomerUserEventId = dr.GetInt64(0);// LinkCustomerCustomerUserEventId
                // The as cast yields null for DBNull and for any value that is not a boxed long,
                // such as an int column.
                CustomerUserEventId = dr.GetValue(1) as long?;// CustomerUserEventId
                CustomerId = dr.GetInt64(2);// CustomerId
                UserId = dr.GetInt64(3);// UserId
                AgentId = dr.GetInt64(4);// AgentId
                // SafeDataReader returns an empty string instead of null for NULL text columns, so
                // these properties are never null after a fetch.
                Notiz = dr.GetString(5);// Notiz
                CustomerUserEventNameBackup = dr.GetString(6);// CustomerUserEventNameBackup
                CustomerUserEventDescriptionBackup = dr.GetString(7);// CustomerUserEventDescriptionBackup
                InsertDate = dr.GetSmartDate(8);// InsertDate
                SollEndDate = dr.GetPODate(9);// SollEndDate
                SortNumber = dr.GetInt32(11);// Sortnumber
                CustomerName = dr.GetString(12);// Customer Name
			}
		}

		#region DataPortal_Delete

		/// <summary>
		/// Deletes the row by id only; it does not go through MoveItemToHistory, so no history row
		/// is written.
		/// </summary>
		private void Child_DeleteSelf()
		{
			using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager = Database.GetConnectionManager())
			{
				using (var command = manager.Connection.CreateCommand())
				{
					using (BypassPropertyChecks)
					{
						command.CommandType = CommandType.Text;
						command.CommandText = "DELETE FROM [LinkCustomerCustomerUserEvent] WHERE [LinkCustomerCustomerUserEvent].[LinkCustomerCustomerUserEventId] = @LinkCustomerCustomerUserEventId";
						command.Parameters.Add("LinkCustomerCustomerUserEventId", Devart.Data.SqlServer.SqlType.BigInt).Value = LinkCustomerCustomerUserEventId;
						command.ExecuteNonQuery();
					}
				}
			}
		}

		#endregion

		#region Data Access - Insert

		/// <summary>
		/// The connection manager is opened inside BypassPropertyChecks so the id read back below
		/// and the history move both run with rule checks off.
		/// </summary>
		private void Child_Insert()
		{
			
			using (BypassPropertyChecks)
			{
                using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager = Database.GetConnectionManager())
                {
                    using (var command = manager.Connection.CreateCommand())
                    {

                        command.CommandType = CommandType.Text;
                        // The trailing SELECT looks up the new row by SCOPE_IDENTITY(), which is
                        // limited to this batch, and returns its id through the output parameter.
                        command.CommandText = @"
INSERT INTO [LinkCustomerCustomerUserEvent]
        (
         [CustomerUserEventId],
         [CustomerId],
         [UserId],
         [AgentId],
         [Notiz],
         [CustomerUserEventNameBackup],
         [CustomerUserEventDescriptionBackup],
         [InsertDate],
         [SollEndDate],
         [Sortnumber]
        )
VALUES
        (
         @CustomerUserEventId, -- CustomerUserEventId - bigint
         @CustomerId, -- CustomerId - bigint
         @UserId, -- UserId - bigint
         @AgentId, -- AgentId - bigint
         @Notiz, -- Notiz - varchar(max)
         @CustomerUserEventNameBackup, -- CustomerUserEventNameBackup - varchar(max)
         @CustomerUserEventDescriptionBackup, -- CustomerUserEventDescriptionBackup - varchar(max)
         GETDATE(), -- InsertDate - datetime
         @SollEndDate, -- SollEndDate - datetime
         @Sortnumber -- Sortnumber - int
        )

SELECT 
	@NewLinkCustomerCustomerUserEventId = [LinkCustomerCustomerUserEvent].[LinkCustomerCustomerUserEventId]
FROM   
	[LinkCustomerCustomerUserEvent]
WHERE  
	[LinkCustomerCustomerUserEventId] = SCOPE_IDENTITY()";


                        // A null id must be sent as DBNull.Value; the ternary boxes the long so
                        // both branches have type object.
                        command.Parameters.Add("CustomerUserEventId", Devart.Data.SqlServer.SqlType.BigInt).Value = CustomerUserEventId != null ? CustomerUserEventId.Value : (object)DBNull.Value;
                        command.Parameters.Add("CustomerId", Devart.Data.SqlServer.SqlType.BigInt).Value = CustomerId;
                        // Taken from the principal at save time, so the row records who saved it
                        // even if UserId was set to someone else.
                        command.Parameters.Add("UserId", Devart.Data.SqlServer.SqlType.BigInt).Value = PromotionalOfficePrincipalBase.User.Id;
                        command.Parameters.Add("AgentId", Devart.Data.SqlServer.SqlType.BigInt).Value = AgentId;
                        command.Parameters.Add("Notiz", Devart.Data.SqlServer.SqlType.VarChar).Value = Notiz;
                        command.Parameters.Add("CustomerUserEventNameBackup", Devart.Data.SqlServer.SqlType.VarChar).Value = CustomerUserEventNameBackup;
                        command.Parameters.Add("CustomerUserEventDescriptionBackup", Devart.Data.SqlServer.SqlType.VarChar).Value = CustomerUserEventDescriptionBackup;
                        command.Parameters.Add("InsertDate", Devart.Data.SqlServer.SqlType.DateTime).Value = InsertDate.DBValue;
                        command.Parameters.Add("SollEndDate", Devart.Data.SqlServer.SqlType.DateTime).Value = SollEndDate.DBValue;
                        command.Parameters.Add("Sortnumber", Devart.Data.SqlServer.SqlType.Int).Value = SortNumber;

                        // Output-only; it carries the identity chosen by the INSERT back to the
                        // client.
                        command.Parameters.Add("NewLinkCustomerCustomerUserEventId", Devart.Data.SqlServer.SqlType.BigInt).Direction = ParameterDirection.Output;

                        command.ExecuteNonQuery();

                        // Must run before the history move: MoveItemToHistory finds the row by
                        // this id, and with the temporary negative id it would match nothing.
                        LinkCustomerCustomerUserEventId = (long)command.Parameters["NewLinkCustomerCustomerUserEventId"].Value;

                    }
				    // Reuses the open manager so the history move shares this method's connection
				    // instead of opening a second one.
				    if (MoveToHistory)
				    {
                        MoveItemToHistory(manager);
				    }
                }
			}
		}

		#endregion

		#region MoveToHistory

		/// <summary>
		/// Copies the stored row, not the in-memory values, into CustomerUserEventHistory, saves
		/// the user's and agent's first and last names next to their ids, then deletes the link
		/// row. All steps run as one batch. If no User row matches an id, the name variables stay
		/// NULL, and the history row's Sortnumber is always 0.
		/// </summary>
		private void MoveItemToHistory(ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager)
		{
            using (var command = manager.Connection.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                //  zu löschenden Datensatz auslesen und in Variablen schreiben.
                command.CommandText = @"-- anlegen der History
DECLARE @cuesI BIGINT,
		@cusId BIGINT,
		@usId BIGINT,
		@agId BIGINT,
		@no VARCHAR(MAX),
		@cuenb VARCHAR(MAX),
		@cuedb VARCHAR(MAX),
		@insert DATETIME,
		@sed DATETIME,
		@ed DATETIME;

SELECT
		@cuesI = [LinkCustomerCustomerUserEvent].[CustomerUserEventId],
		@cusId = [LinkCustomerCustomerUserEvent].[CustomerId],
		@usId = [LinkCustomerCustomerUserEvent].[UserId],
		@agId = [LinkCustomerCustomerUserEvent].[AgentId],
		@no = [LinkCustomerCustomerUserEvent].[Notiz],
		@cuenb = [LinkCustomerCustomerUserEvent].[CustomerUserEventNameBackup],
		@cuedb = [LinkCustomerCustomerUserEvent].[CustomerUserEventDescriptionBackup],
		@insert = [LinkCustomerCustomerUserEvent].[InsertDate],
		@sed = [LinkCustomerCustomerUserEvent].[SollEndDate],
		@ed = [LinkCustomerCustomerUserEvent].[EndDate]
FROM
		[LinkCustomerCustomerUserEvent]
WHERE
		[LinkCustomerCustomerUserEvent].[LinkCustomerCustomerUserEventId] = @LinkCustomerCustomerUserEventId

-- Userdaten auslesen

DECLARE @UserName VARCHAR(MAX),
		@userLastName VARCHAR(Max)

SELECT	
		@UserName = [User].[FirstName],
		@userLastName = [User].[LastName]
FROM
		[User]
WHERE
		[User].[UserId] = @usId

-- Agentdaten auslesen

DECLARE @AgentName VARCHAR(MAX),
		@AgentLastName VARCHAR(Max)

SELECT	
		@AgentName = [User].[FirstName],
		@AgentLastName = [User].[LastName]
FROM
		[User]
WHERE
		[User].[UserId] = @agId

-- eintrag in die History
INSERT INTO [CustomerUserEventHistory]
		   ([CustomerUserEventId]
		   ,[CustomerId]
		   ,[UserId]
		   ,[UserNameBackup]
		   ,[UserLastNameBackup]
		   ,[AgentId]
		   ,[AgentNameBackup]
		   ,[AgentLastNameBackup]
		   ,[Notiz]
		   ,[CustomerUserEventNameBackup]
		   ,[CustomerUserEventDescriptionBackup]
		   ,[InsertDate]
		   ,[SollEndDate]
		   ,[EndDate]
		   ,[Sortnumber])
VALUES
		   (@cuesI
		   ,@cusId
		   ,@usId
		   ,@UserName
		   ,@userLastName
		   ,@agId
		   ,@AgentName
		   ,@AgentLastName
		   ,@no
		   ,@cuenb
		   ,@cuedb
		   ,@insert
		   ,@sed
		   ,@ed
		   ,0)

-- löschen des eintrages im Linkuserevent
DELETE FROM 
			[LinkCustomerCustomerUserEvent]
WHERE 
			[LinkCustomerCustomerUserEvent].[LinkCustomerCustomerUserEventId] = @LinkCustomerCustomerUserEventId";

                // The only parameter the batch needs; it must already hold the saved identity.
                command.Parameters.Add("LinkCustomerCustomerUserEventId", Devart.Data.SqlServer.SqlType.BigInt).Value = LinkCustomerCustomerUserEventId;
                command.ExecuteNonQuery();
	        }
		}

        #endregion

		#region DataPortalUpdate

		/// <summary>
		/// Writes the editable columns only; CustomerId, UserId and InsertDate stay as first
		/// inserted.
		/// </summary>
		private void Child_Update()
		{
			using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager = Database.GetConnectionManager())
			{
				using (var command = manager.Connection.CreateCommand())
				{
					using (BypassPropertyChecks)
					{

						command.CommandType = CommandType.Text;
						command.CommandText = @"
UPDATE [dbo].[LinkCustomerCustomerUserEvent]
   SET [CustomerUserEventId] = @CustomerUserEventId
      ,[AgentId] = @AgentId
      ,[Notiz] = @Notiz
      ,[CustomerUserEventNameBackup] = @CustomerUserEventNameBackup
      ,[CustomerUserEventDescriptionBackup] = @CustomerUserEventDescriptionBackup
      ,[SollEndDate] = @SollEndDate
      ,[Sortnumber] = @Sortnumber
 WHERE [LinkCustomerCustomerUserEvent].[LinkCustomerCustomerUserEventId] = @LinkCustomerCustomerUserEventId";

                        command.Parameters.Add("LinkCustomerCustomerUserEventId", Devart.Data.SqlServer.SqlType.BigInt).Value = LinkCustomerCustomerUserEventId;
                        command.Parameters.Add("CustomerUserEventId", Devart.Data.SqlServer.SqlType.BigInt).Value = CustomerUserEventId != null ? CustomerUserEventId.Value : (object)DBNull.Value;
                        command.Parameters.Add("UserId", Devart.Data.SqlServer.SqlType.BigInt).Value = PromotionalOfficePrincipalBase.User.Id;
                        command.Parameters.Add("AgentId", Devart.Data.SqlServer.SqlType.BigInt).Value = AgentId;
                        command.Parameters.Add("Notiz", Devart.Data.SqlServer.SqlType.VarChar).Value = Notiz;
                        command.Parameters.Add("CustomerUserEventNameBackup", Devart.Data.SqlServer.SqlType.VarChar).Value = CustomerUserEventNameBackup;
                        command.Parameters.Add("CustomerUserEventDescriptionBackup", Devart.Data.SqlServer.SqlType.VarChar).Value = CustomerUserEventDescriptionBackup;
                        command.Parameters.Add("InsertDate", Devart.Data.SqlServer.SqlType.DateTime).Value = InsertDate.DBValue;
                        command.Parameters.Add("SollEndDate", Devart.Data.SqlServer.SqlType.DateTime).Value = SollEndDate.DBValue;
                        command.Parameters.Add("Sortnumber", Devart.Data.SqlServer.SqlType.Int).Value = SortNumber;

                        command.ExecuteNonQuery();

                    }
                    // Runs after the UPDATE so the history copy holds the values just saved.
                    if (MoveToHistory)
                    {
                        MoveItemToHistory(manager);
                    }
                }
			}
		}

		#endregion

		#region Factory Methodes
		/// <summary>
		/// Goes through the child data portal, which calls Child_Create for defaults and a
		/// temporary id.
		/// </summary>
		public static LinkCustomerCustomerUserEvent CreateNewObject()
		{
			return DataPortal.CreateChild<LinkCustomerCustomerUserEvent>();
		}

		/// <summary>
		/// The reader must be positioned on a row laid out as Child_Fetch expects; the data portal
		/// passes it on to Child_Fetch.
		/// </summary>
		internal static LinkCustomerCustomerUserEvent FetchItem(SafeDataReader reader)
		{
			return DataPortal.FetchChild<LinkCustomerCustomerUserEvent>(reader);
		}
		#endregion

		#endregion

		/// <summary>
		/// When the linked event id changes, looks the event up in CustomerUserEventList and copies
		/// its name and description into the backups. If the id becomes null or no event matches,
		/// the old backup text is kept. The backups' own change events do not loop back here,
		/// because only CustomerUserEventId is handled.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName)
		{
			base.OnPropertyChanged(propertyName);
			if (propertyName == nameof(CustomerUserEventId))
			{
				var customerUserEventList = CustomerUserEventList.GetList();
				if (CustomerUserEventId != null)
				{
					var item = customerUserEventList.GetItem(CustomerUserEventId.Value);
					if (item != null)
					{
						CustomerUserEventNameBackup = item.Name;
						CustomerUserEventDescriptionBackup = item.Description;
					}
				}
			    
			}
			
		}
	}
}
