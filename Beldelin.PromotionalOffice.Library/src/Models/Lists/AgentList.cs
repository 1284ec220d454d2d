/*
 * Loads users from the User table into a read-only list of AgentInfoItem entries, one per row.
 * GetList sends a UserListMode criteria through the CSLA data portal, and the first fetch overload
 * picks between the short-name and full-name queries; a second overload takes a role id and lists
 * only users in that role. Each fill opens the list for writing, silences change notifications,
 * adds items from a SafeDataReader and then restores both flags, so callers see only the finished,
 * locked list.
 */
using System;
using System.Linq;
using System.Text;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Devart.Data.SqlServer;
using Csla;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Models.Lists
{
	/// <summary>
	/// This list gets agents from database and returns as AgentInfoItem list
	/// </summary>
	[Serializable]
	public class AgentList : ReadOnlyListBase<AgentList, AgentInfoItem>
	{
		#region Constructors

		/// <summary>
		/// Private so that instances come only from the data portal through GetList.
		/// </summary>
		private AgentList() { }

		#endregion

		#region Data Access

		protected void DataPortal_Fetch(SingleCriteria<AgentList, UserListMode> userListMode)
		{
			// One connection manager per fetch; the fill methods run their commands on its
			// connection, which is released when the block ends.
			using (var manager = Database.GetConnectionManager())
			{
				// Any mode other than ShortNames falls through to full names.
				if (userListMode.Value == UserListMode.ShortNames)
				{
					FillShortNames(manager);
				}
				else
				{
					FillFullNames(manager);
				}
			}
		}

		protected void DataPortal_Fetch(SingleCriteria<AgentList, int> roleIdCriteria)
		{
			using (var manager = Database.GetConnectionManager())
			{
					using (var cmd = manager.Connection.CreateCommand())
					{
						// Columns are read by position, so their order matters; column 1 is
						// formatted as LoginName (FirstName LastName).
						cmd.CommandText = @"SELECT 
UserRoles.UserId,
[User].LoginName+' ('+[User].FirstName+' '+ [User].LastName+')', [User].[LoginAllowed] as IsActive, [User].[IsAgent], [User].[LoginName]
FROM UserRoles
INNER JOIN [User] ON [User].UserId = UserRoles.UserId
where UserRoles.RoleId = @roleId";
						cmd.Parameters.Add("@roleId", SqlType.Int).Value = roleIdCriteria.Value;
						using (SafeDataReader dr = cmd.ExecuteSafeReader())
						{
							// ReadOnlyListBase rejects Add while IsReadOnly is true, and turning
							// off ListChanged avoids one event per row; both flags are set back
							// after the loop.
							IsReadOnly = false;
							RaiseListChangedEvents = false;
							while (dr.Read())
							{
								Add(AgentInfoItem.Load(dr.GetInt64(0), dr.GetString(1), dr.GetBoolean(2), dr.GetBoolean(3), dr.GetString(4)));
							}
							IsReadOnly = true;
							RaiseListChangedEvents = true;
						}
					}
			}
		}
		private void FillFullNames(ConnectionManager<SqlConnection> manager)
		{
			using (var cmd = manager.Connection.CreateCommand())
			{
				cmd.CommandText = @"SELECT [User].[UserId], [User].[FirstName], [User].[LastName], [User].[LoginAllowed], [User].[IsAgent], [User].[LoginName] from [User]";
				cmd.CommandType = System.Data.CommandType.Text;
				using (SafeDataReader dr = cmd.ExecuteSafeReader())
				{
					IsReadOnly = false;
					RaiseListChangedEvents = false;
					while (dr.Read())
					{
						// StringHelper.CreateFullNameWithoutComma merges the first and last name
						// columns into the item's display text.
						Add(AgentInfoItem.Load(dr.GetInt64(0), StringHelper.CreateFullNameWithoutComma(dr.GetString(1), dr.GetString(2)), dr.GetBoolean(3), dr.GetBoolean(4), dr.GetString(5)));
					}
					IsReadOnly = true;
					RaiseListChangedEvents = true;
				}
			}
		}

		private void FillShortNames(ConnectionManager<SqlConnection> manager)
		{
			using (var cmd = manager.Connection.CreateCommand())
			{
				cmd.CommandText = @"SELECT UserId, ShortName, LoginAllowed, [User].[IsAgent], [User].[LoginName] from [User]";
				cmd.CommandType = System.Data.CommandType.Text;
				using (SafeDataReader dr = cmd.ExecuteSafeReader())
				{
					IsReadOnly = false;
					RaiseListChangedEvents = false;
					while (dr.Read())
					{
						Add(AgentInfoItem.Load(dr.GetInt64(0), dr.GetString(1), dr.GetBoolean(2), dr.GetBoolean(3), dr.GetString(4)));
					}
					IsReadOnly = true;
					RaiseListChangedEvents = true;
				}
			}
		}

		#endregion

		#region Methods

		public static AgentList GetList(UserListMode listMode)
		{
			return DataPortal.Fetch<AgentList>(new SingleCriteria<AgentList,UserListMode>(listMode));
		}			   
		#endregion
	}
 
}
