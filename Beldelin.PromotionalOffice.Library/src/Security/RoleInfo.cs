/*
 * Read-only row for one role, loaded by Roles from a reader positioned on a row that holds RoleId,
 * RoleName, RoleGuid and IsSystemRole.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Security
{
    [Serializable]
    public class RoleInfo : ReadOnlyBase<RoleInfo>
    {
        public int RoleId { get; private set; }
        public string RoleName { get; private set; }
        public bool IsSystemRole { get; private set; }
        public Guid RoleGuid { get; private set; }

        #region Data Access

        /// <summary>
        /// Values are read by column position in the order of the Roles query. RoleGuid is column 2
        /// and IsSystemRole is column 3, which differs from the order the properties are declared.
        /// </summary>
        private void Child_Fetch(Csla.Data.SafeDataReader reader)
        {
            RoleId = reader.GetInt32(0);
            RoleName = reader.GetString(1);
            RoleGuid = reader.GetGuid(2);
            IsSystemRole = reader.GetBoolean(3);
        }
        #endregion

        #region Factory Methods
        internal static RoleInfo Load(Csla.Data.SafeDataReader reader)
        {
            Guard.IsNotNull(reader, "reader");
            return DataPortal.FetchChild<RoleInfo>(reader);
        }
        #endregion
    }
}
