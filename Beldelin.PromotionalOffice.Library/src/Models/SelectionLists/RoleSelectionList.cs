/*
 * Loads a read-only list of roles, leaving out system roles by default. Both GetList overloads
 * pass a flag through the data portal to DataPortal_Fetch. That method builds the query, adds one
 * RoleSelectionItem per row while the list is unlocked, and then locks the list.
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
    ///   Summary description for RoleSelectionList.
    /// </summary>
    [Serializable]
    public class RoleSelectionList : ReadOnlyListBase<RoleSelectionList, RoleSelectionItem>
    {
        #region Datenen

        /// <summary>
        /// The parameterless overload leaves system roles out; pass true to the other overload to
        /// include them.
        /// </summary>
        public static RoleSelectionList GetList() { return LoadList(false); }

        public static RoleSelectionList GetList(bool retrieveAlsoSystemRoles) { return LoadList(retrieveAlsoSystemRoles); }

        private static RoleSelectionList LoadList(bool retrieveAlsoSystemRoles)
        {
            try
            {
                return DataPortal.Fetch<RoleSelectionList>(retrieveAlsoSystemRoles);
            }
            catch (DataPortalException ex)
            {
                // Rethrows the inner business exception rather than the portal wrapper.
                throw ex.BusinessException;
            }
        }

        #endregion

        protected void DataPortal_Fetch(bool retrieveAlsoSystemRoles)
        {
            IsReadOnly = false;
            RaiseListChangedEvents = false;

            using (ConnectionManager<SqlConnection> dataContext = DataLayer.Database.GetConnectionManager())
            {
                using (SqlCommand cm = dataContext.Connection.CreateCommand())
                {
                    cm.CommandType = System.Data.CommandType.Text;
                    // The text ends with a space after [Roles] so the optional WHERE clause
                    // appended below stays separate from the table name. When the flag is set, no
                    // filter is added and every role is returned.
                    cm.CommandText = @"
                        SELECT  RoleId, RoleName, IsSystemRole
                        FROM 
	                    [Roles] ";
                    if (!retrieveAlsoSystemRoles)
                    {
                        cm.CommandText += "WHERE IsSystemRole = 0";
                    }

                    // Rows are added in the order the database returns them, because the query
                    // gives no ORDER BY.
                    SafeDataReader dr = cm.ExecuteSafeReader();
                    while (dr.Read())
                    {
                        Add(RoleSelectionItem.FetchItem(dr));
                    }
                }
            }
            RaiseListChangedEvents = true;
            IsReadOnly = true;
        }
    }
}
