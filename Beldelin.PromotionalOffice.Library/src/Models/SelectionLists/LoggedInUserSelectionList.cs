/*
 * Loads a read-only list of users who have a workstation registration, leaving out system accounts
 * and users not allowed to log in. GetList calls the data portal, which runs DataPortal_Fetch.
 * That method unlocks the list, adds one LoggedInUserSelectionItem per row, and then locks the
 * list again.
 */
#region

using System;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;

#endregion

namespace Beldelin.PromotionalOffice.Library.Models.SelectionLists
{
    /// <summary>
    ///   Description résumée pour LoggedInUserSelectionList.
    /// </summary>
    [Serializable]
    public class LoggedInUserSelectionList : ReadOnlyListBase<LoggedInUserSelectionList, LoggedInUserSelectionItem>
    {
        #region Datenen

        public static LoggedInUserSelectionList GetList() { return LoadList(); }

        private static LoggedInUserSelectionList LoadList()
        {
            try
            {
                return DataPortal.Fetch<LoggedInUserSelectionList>();
            }
            catch (DataPortalException ex)
            {
                // Unwraps the portal exception so callers see the exception raised during the
                // fetch.
                throw ex.BusinessException;
            }
        }

        #endregion

        protected void DataPortal_Fetch()
        {
            // The read-only flag has to be off while rows are added, and list-change events stay
            // muted during the load. Both are restored at the end, so bound controls see one
            // finished list.
            IsReadOnly = false;
            RaiseListChangedEvents = false;

            using (var dataContext = DataLayer.Database.GetConnectionManager())
            {
                using (var cm = dataContext.Connection.CreateCommand())
                {
                    cm.CommandType = System.Data.CommandType.Text;
                    // The inner join returns one row per matching registration, so a user
                    // registered at several workstations appears several times. The column order
                    // matches the ordinals that LoggedInUserSelectionItem reads.
                    cm.CommandText = "SELECT  u.UserId, u.LoginName, u.FirstName, u.LastName FROM [User] u \r\ninner join WorkstationRegistration wsr on u.UserId = wsr.RegisteredUserId\r\nwhere u.IsSystemAccount = 0 and [LoginAllowed] = 1";

                    SafeDataReader dr = cm.ExecuteSafeReader();
                    while (dr.Read())
                    {
                        Add(LoggedInUserSelectionItem.FetchItem(dr));
                    }
                }
            }
            RaiseListChangedEvents = true;
            IsReadOnly = true;
        }
    }
}
