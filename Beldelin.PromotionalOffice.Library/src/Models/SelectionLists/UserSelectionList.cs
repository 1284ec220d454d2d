/*
 * Loads a read-only list of users, leaving out system accounts by default, and offers lookups over
 * it. These count the users who may log in, read the licensed user limit, find a user by id and
 * derive a list of agents. GetList passes the system-account flag through the data portal to
 * DataPortal_Fetch, which fills the list while it is unlocked and locks it afterwards. The lookups
 * work on the rows already loaded, except MaxNumberOfUsers, which reads the license.
 */
#region

using System;
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Licensing;

#endregion

namespace Beldelin.PromotionalOffice.Library.Models.SelectionLists
{
    /// <summary>
    ///   Summary description for UserSelectionList.
    /// </summary>
    [Serializable]
    public class UserSelectionList : ReadOnlyListBase<UserSelectionList,UserSelectionItem>
    {
        #region Datenen

        public static UserSelectionList GetList() { return LoadList(false); }

        /// <summary>
        /// Pass true to include system accounts; the parameterless overload leaves them out.
        /// </summary>
        public static UserSelectionList GetList(bool retrieveAlsoSystemAccounts) { return LoadList(retrieveAlsoSystemAccounts); }

        private static UserSelectionList LoadList(bool retrieveAlsoSystemAccounts)
        {
            try
            {
                return DataPortal.Fetch<UserSelectionList>(retrieveAlsoSystemAccounts);
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        #endregion


        protected void DataPortal_Fetch(bool retrieveAlsoSystemAccounts)
        {
            IsReadOnly = false;
            RaiseListChangedEvents = false;

            using (var dataContext = DataLayer.Database.GetConnectionManager())
            {
                using (var cm = dataContext.Connection.CreateCommand())
                {
                    cm.CommandType = System.Data.CommandType.Text;
                    // The trailing space after [User] keeps the appended WHERE clause apart from
                    // the table name. The column order here has to match the ordinals that
                    // UserSelectionItem reads.
                    cm.CommandText = @"
                                            SELECT  UserId,         LoginName, 
                                                    FirstName,      LastName, 
                                                    IsAgent,        LoginAllowed, 
                                                    IsSystemAccount, ShortName
                                            FROM 
	                                        [User] ";
                    if (!retrieveAlsoSystemAccounts)
                    {
                        cm.CommandText += "WHERE IsSystemAccount = 0";
                    }

                    var dr = cm.ExecuteSafeReader();
                    while (dr.Read())
                    {
                        Add(UserSelectionItem.FetchItem(dr));
                    }
                }
            }
            RaiseListChangedEvents = true;
            IsReadOnly = true;
        }

        /// <summary>
        /// Counts entries that are not system accounts and have login allowed. Example: a list
        /// holds a system account allowed to log in, a normal user with login blocked and a normal
        /// user allowed; the result is 1. If the list was loaded without system accounts, those
        /// rows never take part.
        /// </summary>
        public int NumberOfActiveUsers
        {
            get
            {
                int nrActUsr = 0;
                foreach (UserSelectionItem user in this)
                {
                    if (!user.IsSystemAccount && user.LoginAllowed)
                        nrActUsr++;
                }

                return nrActUsr;
            }
        }

        /// <summary>
        /// Loads the license again on every call, keyed by the database identifier of the current
        /// principal, and returns its licensed user count. The result does not depend on the list's
        /// contents.
        /// </summary>
        public int MaxNumberOfUsers()
        {
            return LicenseManager.LoadLicense(PromotionalOfficePrincipalBase.User.DatabaseIdentifier).LicensedUsers;
        }

        /// <summary>
        /// Scans the list and returns the first entry with that id. It returns null if no such
        /// entry is loaded, for example a system account when the list was loaded without them.
        /// </summary>
        public UserSelectionItem GetById(long userId)
        {
            foreach (UserSelectionItem item in this)
            {
                if (item.UserId == userId)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a new list holding the same item objects for users flagged as agents, in their
        /// original order, and leaves the source list unchanged. As in the fetch, the new list is
        /// unlocked while items are added and locked before it is returned.
        /// </summary>
        public UserSelectionList GetAgentsFilteredList()
        {
            var filteredList = new UserSelectionList();
            filteredList.IsReadOnly = false;
            filteredList.RaiseListChangedEvents = false;

            foreach(var item in this)
            {
                if(item.IsAgent)
                {
                    filteredList.Add(item);
                }
            }

            filteredList.RaiseListChangedEvents = true;
            filteredList.IsReadOnly = true;
            return filteredList;
        }
    }
}
