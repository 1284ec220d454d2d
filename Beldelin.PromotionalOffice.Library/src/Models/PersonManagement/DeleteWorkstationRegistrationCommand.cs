/*
 * Deletes, through the CSLA data portal, a user's rows in WorkstationRegistration and
 * IndentOpenInClient. DeleteRegistration builds the command for one user id and executes it, and
 * DataPortal_Execute sends both DELETE statements in one batch.
 */
using System;
using Csla;
using Csla.Core;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement {
	[Serializable]
	public class DeleteWorkstationRegistrationCommand : CommandBase<DeleteWorkstationRegistrationCommand> {
		private static PropertyInfo<Int64> UserIdProperty = RegisterProperty(typeof(DeleteWorkstationRegistrationCommand), new PropertyInfo<Int64>("UserId"));

		public DeleteWorkstationRegistrationCommand (long userId ) {
			UserId = userId;
		}

		public Int64 UserId
		{
			get { return ReadProperty(UserIdProperty); }
			// LoadProperty sets the value without rule or authorization checks.
			set { LoadProperty(UserIdProperty, value); }
		}
		
		protected override void DataPortal_Execute () {
			using (var manager = Database.GetConnectionManager()) {
				using (var cmd = manager.CreateCommand()) {
					// Both statements share the one @userId parameter; deleting no rows is not
					// treated as an error.
					cmd.CommandText = @"
DELETE FROM [WorkstationRegistration] WHERE [WorkstationRegistration].[RegisteredUserId] = @userId
DELETE FROM [IndentOpenInClient] WHERE [IndentOpenInClient].[UserId] = @userId";
					cmd.Parameters.Add("@userId", Devart.Data.SqlServer.SqlType.BigInt).Value = UserId;

					cmd.ExecuteNonQuery();
				}
			}
		}

		public static void DeleteRegistration(long selectedUserId)
		{
			var cmd = new DeleteWorkstationRegistrationCommand(selectedUserId);
			DataPortal.Execute(cmd);
			
		}
	}
}
