/*
 * Represents one link between a user and a calendar group, matching a row of the
 * User_CalendarGroup table. Links are read as children from a reader that a list has positioned.
 * Link creates and inserts a link in one step. UnLink removes a link through a private criteria
 * class without loading the object first.
 */
using System;
using System.Data;
using System.Linq;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;

using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class UserToCalendarGroup : DisposableBusinessBase<UserToCalendarGroup>
    {
        #region Business Properties

        private static readonly PropertyInfo<long> CalendarGroupIdProperty = RegisterProperty<long>(p => p.CalendarGroupId);
        public long CalendarGroupId
        {
            get { return GetProperty(CalendarGroupIdProperty); }
            set { SetProperty(CalendarGroupIdProperty, value); }
        }

        private static readonly PropertyInfo<long> UserIdProperty = RegisterProperty<long>(p => p.UserId);
        public long UserId
        {
            get { return GetProperty(UserIdProperty); }
            set { SetProperty(UserIdProperty, value); }
        }

        #endregion

        #region Data Access

        /// <summary>
        /// Loads a <see cref="UserToCalendarGroup"/> object from the given data reader.
        /// </summary>
        /// <param name="dr">The data reader positioned on the row to load.</param>
        /// <returns>A reference to the fetched <see cref="UserToCalendarGroup"/> object.</returns>
        public static UserToCalendarGroup Fetch(SafeDataReader dr)
        {
            return DataPortal.FetchChild<UserToCalendarGroup>(dr);
        }

        /// <summary>
        /// Loads a <see cref="UserToCalendarGroup"/> object from the given data reader.
        /// </summary>
        private void Child_Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
        }

        /// <summary>
        /// The column order is fixed: column 0 is the calendar group id and column 1 is the user
        /// id, matching the SELECT in UserToCalendarGroupList. BypassPropertyChecks skips rules and
        /// change tracking while the values load.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                CalendarGroupId = dr.GetInt64(0);
                UserId = dr.GetInt64(1);
            }
        }

        #endregion

        #region Create
        
        /// <summary>
        /// Creates a new object through the data portal, fills in both ids and saves it. Because
        /// the object is new, Save runs DataPortal_Insert. The saved object that Save returns is
        /// discarded.
        /// </summary>
        public static void Link(long userId, long calendarGroupId)
        {
            var link = DataPortal.Create<UserToCalendarGroup>();
            link.UserId = userId;
            link.CalendarGroupId = calendarGroupId;
            link.Save();
        }
        #endregion

        #region Save

        protected override void DataPortal_Insert()
        {
            using (var mgr = Database.GetConnectionManager())
            {
                using (var cmd = mgr.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    // Inserts one row holding the two ids. The object's own values are used, so
                    // both ids must be set before saving.
                    cmd.CommandText = @"
INSERT INTO [User_CalendarGroup]
        ( [CalendarGroupId], [UserId] )
VALUES  ( @CalendarGroupId, -- CalendarGroupId - bigint
          @UserId  -- UserId - bigint
          )";
                    cmd.Parameters.Add("UserId", SqlType.BigInt).Value = UserId;
                    cmd.Parameters.Add("CalendarGroupId", SqlType.BigInt).Value = CalendarGroupId;


                    cmd.ExecuteNonQuery();
                }
            }
        }

        #endregion

        #region Delete

        /// <summary>
        /// Deletes by criteria, so no fetch is needed. A pair that does not exist deletes nothing
        /// and raises no error.
        /// </summary>
        public static void UnLink(long userId, long calendarGroupId)
        {
            DataPortal.Delete<UserToCalendarGroup>(new UserToCalendarGroupDeleteCriteria(userId, calendarGroupId));
        }

        private void DataPortal_Delete(UserToCalendarGroupDeleteCriteria userToCalendarGroupDeleteCriteria)
        {
            using (var mgr = Database.GetConnectionManager())
            {
                using (var cmd = mgr.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    // Removes every row with this user and calendar group pair.
                    cmd.CommandText = "DELETE FROM [User_CalendarGroup] WHERE [User_CalendarGroup].[UserId] = @UserId AND [User_CalendarGroup].[CalendarGroupId] = @CalendarGroupId";
                    cmd.Parameters.Add("UserId", SqlType.BigInt).Value = userToCalendarGroupDeleteCriteria.UserId;
                    cmd.Parameters.Add("CalendarGroupId", SqlType.BigInt).Value = userToCalendarGroupDeleteCriteria.CalendarGroupId;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        #endregion

        /// <summary>
        /// Carries the two key values to the delete on the server side. It is marked Serializable
        /// so the data portal can send it.
        /// </summary>
        [Serializable]
        private class UserToCalendarGroupDeleteCriteria
        {
            public long UserId { get; private set; }
            public long CalendarGroupId { get; private set; }

            public UserToCalendarGroupDeleteCriteria(long userId, long calendarGroupId)
            {
                this.UserId = userId;
                this.CalendarGroupId = calendarGroupId;
            }
        }
    }
}
