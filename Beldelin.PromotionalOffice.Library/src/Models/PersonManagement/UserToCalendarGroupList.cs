/*
 * Loads every user-to-calendar-group link into a read-only list with one query. Each item is built
 * from the reader by UserToCalendarGroup.Fetch.
 */
using System;
using System.Linq;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class UserToCalendarGroupList : ReadOnlyListBase<UserToCalendarGroupList, UserToCalendarGroup>
    {
        #region Factory Methods

        /// <summary>
        /// Loads all <see cref="UserToCalendarGroup"/> links from the database.
        /// </summary>
        public static UserToCalendarGroupList GetList()
        {
            return DataPortal.Fetch<UserToCalendarGroupList>();
        }

        #endregion

        #region Data Access

        /// <summary>
        /// Transfers data from DataReader into <see cref="UserToCalendarGroupList"/> collection.
        /// </summary>
        private void DataPortal_Fetch()
        {
            // The list is writable, and its change events are muted, only while rows are added.
            // Both are restored at the end.
            this.RaiseListChangedEvents = false;
            IsReadOnly = false;

            using (var mgr = Database.GetConnectionManager())
            {
                using (var cmd = mgr.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    // The column order must match UserToCalendarGroup.FetchObject: group id first,
                    // then user id. The query has no filter, so every row is read.
                    cmd.CommandText = @"
SELECT
    [User_CalendarGroup].[CalendarGroupId] ,
    [User_CalendarGroup].[UserId] 
FROM
    [User_CalendarGroup]";

                    using (SafeDataReader dataReader = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (dataReader.Read())
                        {
                            Add(UserToCalendarGroup.Fetch(dataReader));
                        }
                    }
                }
            }

            IsReadOnly = true;
            this.RaiseListChangedEvents = true;
        }

        #endregion
    }

}
