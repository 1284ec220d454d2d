/*
 * Keeps a bindable list of User objects that is loaded and saved through the CSLA data portal.
 * GetList passes a bool to DataPortal_Fetch, which runs the agent-only or the full query and adds
 * one User per row read. DataPortal_Update writes every user back in one transaction over a shared
 * connection.
 */
using System;
using Beldelin.PromotionalOffice.DataLayer;
using Csla;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
	[Serializable]
	public class UserCollection : BusinessBindingListBase<UserCollection, User>
	{
		/// <summary>
		/// Data binding calls this for a new row: it creates a User and appends it, so the next
		/// save inserts it.
		/// </summary>
		protected override object AddNewCore()
		{
			User lNewUser = User.NewUser();
			this.Add(lNewUser);
			return lNewUser;
		}

		#region Factory Methods

		/// <summary>
		/// All four checks return true, so get, add, edit and delete are never refused.
		/// </summary>
		public static bool CanGetObject()
		{
			return true;
        }

		public static bool CanAddObject()
		{
			return true;
		}

		public static bool CanEditObject()
		{
			return true;
		}

		public static bool CanDeleteObject()
		{
			return true;
		}

		#endregion //Factory Methods

		#region Constructors

		private UserCollection() { /* require use of factory method */ }
		#endregion //Constructors

		public static UserCollection NewUserList()
		{
			return DataPortal.Create<UserCollection>();
		}

		/// <summary>
		/// Fetch all users, or only the agents.
		/// </summary>
		/// <param name="criteria" />
		protected void DataPortal_Fetch(SingleCriteria<UserCollection, bool> criteria)
		{
			using (var lConnectionManager = Database.GetConnectionManager())
			{
				using (var lCommand = lConnectionManager.CreateCommand())
				{
                    // True runs the agent-only query; false runs the full list.
                    if (criteria.Value)
                    {
                        SQLUser.GetAgentList.PrepareSqlCommand(lCommand);
                    }
                    else
                    {
                        SQLUser.GetList.PrepareSqlCommand(lCommand);
                    }
					using (var lData = new SafeDataReader(lCommand.ExecuteReader()))
					{
						// Temporarily disable raising events while we load users. 
						// This prevents the framework from firing (possibly expensive) events
						var lOldValue = this.RaiseListChangedEvents;
						this.RaiseListChangedEvents = false;
						while (lData.Read())
						{
							this.Add(User.GetUser(lData));
						}
						// Puts back the earlier setting instead of forcing true, so a caller that
						// had events off keeps them off.
						this.RaiseListChangedEvents = lOldValue;
					}
				}
			}
		}

		/// <summary>
		/// The TransactionScope makes all inserts and updates commit together, or roll back
		/// together if one throws.
		/// </summary>
		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Update()
		{
			this.RaiseListChangedEvents = false;
			using (var lConnection = Database.GetConnectionManager())
			{
				foreach (User lUser in this)
				{
					// Users never saved are inserted and loaded users are updated.
					if (lUser.IsNew)
					{
						lUser.Insert(lConnection.Connection);
					}
					else
					{
						lUser.Update(lConnection.Connection);
					}
				}
			}
			this.RaiseListChangedEvents = true;
		}

        public static UserCollection GetList(bool onlyAgents)
        {
            return DataPortal.Fetch<UserCollection>(new SingleCriteria<UserCollection, bool>(onlyAgents));
        }

        #region Public Methods

		public bool ContainsKey(long userId)
		{
			foreach (User u in this.Items)
			{
				if (u.Id == userId)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Returns the first User whose Id matches, or null when none does, so callers must check
		/// for null.
		/// </summary>
		public User GetById(long userId)
		{
			foreach (User u in this)
			{
				if (u.Id == userId)
					return u;
			}
			return null;
		}
		#endregion //Public Methods
	}
}
