/*
 * Removes one action from one role by deleting the matching row of the role-to-action link table.
 * The static Execute builds the command with both ids and hands it to the CSLA data portal, which
 * calls DataPortal_Execute to run the DELETE.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Security.Authorization
{
	[Serializable]
	public class RemoveEndUserActionFromRoleCommand : CommandBase<RemoveEndUserActionFromRoleCommand>
	{
		/// <summary>
		/// Registered CSLA properties keep the ids in the command's field data, so they travel with
		/// the command when the data portal serializes it.
		/// </summary>
		private static PropertyInfo<long> EndUserActionIdProperty = RegisterProperty<long>(typeof(RemoveEndUserActionFromRoleCommand), new PropertyInfo<long>("EndUserActionId"));

		public long EndUserActionId
		{
			get { return ReadProperty(EndUserActionIdProperty); }
			private set { LoadProperty(EndUserActionIdProperty, value); }
		}

		private static PropertyInfo<int> RoleIdProperty = RegisterProperty<int>(typeof(RemoveEndUserActionFromRoleCommand), new PropertyInfo<int>("RoleId"));

		public int RoleId
		{
			get { return ReadProperty(RoleIdProperty); }
			private set { LoadProperty(RoleIdProperty, value); }
		}

		private RemoveEndUserActionFromRoleCommand()
		{
		}

		private RemoveEndUserActionFromRoleCommand(long endUserActionId, int roleId)
		{
			EndUserActionId = endUserActionId;
			RoleId = roleId;
		}

		/// <summary>
		/// Deletes only rows that match both ids. A pair that is not linked affects no rows and
		/// raises no error, since the affected-row count is not checked.
		/// </summary>
		protected override void DataPortal_Execute()
		{
			using (var ctx = Database.GetConnectionManager())
			{
				using (var cmd = ctx.CreateCommand())
				{
					cmd.CommandText =
						@"DELETE FROM UserRoles_EndUserActions WHERE EndUserActionId = @EndUserActionId AND RoleId = @RoleId;";

					cmd.Parameters.Add("@EndUserActionId", Devart.Data.SqlServer.SqlType.BigInt).Value = EndUserActionId;
					cmd.Parameters.Add("@RoleId", Devart.Data.SqlServer.SqlType.Int).Value = RoleId;

					cmd.ExecuteNonQuery();
				}
			}
		}

		public static void Execute(long endUserActionId, int roleId)
		{
			var cmd = new RemoveEndUserActionFromRoleCommand(endUserActionId, roleId);
			DataPortal.Execute(cmd);
		}
	}
}
