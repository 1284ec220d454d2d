/*
 * Editable list of the non-system roles, built on CSLA's DynamicBindingListBase, where each
 * RoleEdit is saved on its own as its edit is committed. GetRoles fetches the list through the
 * data portal, and AddNewCore lets a bound grid append blank roles created by RoleEdit.New.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Module.Translator;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using System.Linq;

namespace Beldelin.PromotionalOffice.Library.Security
{
    [Serializable]
    public class DynamicRoles : DynamicBindingListBase<RoleEdit>
    {
        protected override object AddNewCore()
        {
            var newRole = RoleEdit.New();
            Add(newRole);
            return newRole;
        }

        public static DynamicRoles GetRoles()
        {
            return DataPortal.Fetch<DynamicRoles>();
        }

        #region server side code

        private DynamicRoles()
        {
            AllowNew = true;
        }

        // called to load data from the database
        private void DataPortal_Fetch()
        {
            // List-changed events are switched off while rows are added, which would otherwise
            // raise one per row, and the earlier setting is restored afterwards.
            var rlce = RaiseListChangedEvents;
            RaiseListChangedEvents = false;

            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    // Column order must match the ordinals RoleEdit reads from the reader: 0
                    // RoleId, 1 RoleName, 2 RoleGuid, 3 IsSystemRole.
                    cmd.CommandText = "SELECT RoleId, RoleName, RoleGuid, IsSystemRole from Roles where IsSystemRole=0";

                    using (var reader = cmd.ExecuteSafeReader())
                    {
                        while (reader.Read())
                        {
                            Add(RoleEdit.Load(reader));
                        }
                    }
                }
            }

            RaiseListChangedEvents = rlce;
        }

        #endregion
    }
}
