/*
 * Editable child list of one role's end-user action relations. It is filled either by its own
 * query on the role id or from a reader supplied by the caller. List-changed events are off while
 * loading, so bound views are not notified once per row. Items added through data binding come
 * from RoleEndUserRelation.New and get temporary Ids. GetEndUserAction finds an item by action id.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Security
{
    [Serializable]
    public class RoleEndUserRelationCollection : BusinessBindingListBase<RoleEndUserRelationCollection, RoleEndUserRelation>
    {
        #region CodeGen: Roles business object collection definition
#pragma warning disable 1591
        private RoleEndUserRelationCollection()
        {
            AllowEdit = true;
            AllowRemove = true;
            AllowNew = true;
        }

        /// <summary>
        /// Called when a bound view adds a row. The item gets a negative temporary Id, but its
        /// EndUserActionId stays 0 until it is edited.
        /// </summary>
        protected override object AddNewCore()
        {
            var item = RoleEndUserRelation.New();
            Add(item);
            return item;
        }
        #endregion

        #region Data Access
        /// <summary>
        /// Used by Load(RoleEdit). MarkAsChild makes the list count as a child of the role even
        /// though it is fetched through the root data portal.
        /// </summary>
        private void DataPortal_Fetch(SingleCriteria<RoleEndUserRelationCollection, int> criteria)
        {
            MarkAsChild();
            RaiseListChangedEvents = false;

            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    // The column order matters because RoleEndUserRelation.Child_Fetch reads
                    // positions 0 and 2.
                    cmd.CommandText =
                      "SELECT UserRoles_EndUserActionsId, RoleId, EndUserActionId " +
                      "FROM UserRoles_EndUserActions WHERE RoleId = @roleId";
                    cmd.Parameters.Add("@roleId", Devart.Data.SqlServer.SqlType.Int).Value = criteria.Value;

                    var dataReader = cmd.ExecuteSafeReader();
                    while (dataReader.Read())
                    {
                        Add(RoleEndUserRelation.Load(dataReader));
                    }
                }
            }
            RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Reads every remaining row of the reader. The reader must therefore hold only this role's
        /// relations, in the layout that RoleEndUserRelation.Child_Fetch expects.
        /// </summary>
        private void Child_Fetch(Csla.Data.SafeDataReader dataReader)
        {
            RaiseListChangedEvents = false;
            while (dataReader.Read())
            {
                Add(RoleEndUserRelation.Load(dataReader));
            }
            RaiseListChangedEvents = true;
        }
        #endregion
#pragma warning restore 1591

        #region Factory Methods
        internal static RoleEndUserRelationCollection CreateNew()
        {
            return DataPortal.CreateChild<RoleEndUserRelationCollection>();
        }

        internal static RoleEndUserRelationCollection Load(Csla.Data.SafeDataReader dataReader)
        {
            Guard.IsNotNull(dataReader, "dataReader");

            return DataPortal.FetchChild<RoleEndUserRelationCollection>(dataReader);
        }

        internal static RoleEndUserRelationCollection Load(RoleEdit roleEdit)
        {
            Guard.IsNotNull(roleEdit, "roleEdit");
            return DataPortal.Fetch<RoleEndUserRelationCollection>(new SingleCriteria<RoleEndUserRelationCollection, int>(roleEdit.RoleId));
        }

        /// <summary>
        /// Linear search that returns the first item with the given action id, or null when none
        /// matches.
        /// </summary>
        public RoleEndUserRelation GetEndUserAction(long endUserActionId)
        {
            using (var it = GetEnumerator())
            {
                while (it.MoveNext())
                {
                    var item = it.Current;
                    if (item.EndUserActionId.Equals(endUserActionId))
                    {
                        return item;
                    }
                }
            }
            return null;
        }
        #endregion
    }
}
