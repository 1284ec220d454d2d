/*
 * Loads every end-user action as an EndUserActionInfo into a read-only list and finds one by Guid
 * or by name. GetList reaches DataPortal_Fetch through the data portal, and each row of the reader
 * is turned into a child by EndUserActionInfo.Load. GetEndUserAction first tries to read its
 * argument as a Guid and matches on that, and otherwise compares it with the translated names,
 * ignoring case.
 */
using System;
using System.Linq;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;
using System.Diagnostics;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Security.Authorization
{
    [Serializable]
    public class EndUserActionList : ReadOnlyListBase<EndUserActionList, EndUserActionInfo>
    {
        [Transactional(TransactionalTypes.Manual)]
        private void DataPortal_Fetch()
        {
            this.IsReadOnly = false;
            this.RaiseListChangedEvents = false;
            using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> cmgr = Database.GetConnectionManager())
            {
                using (var cmd = cmgr.CreateCommand())
                {
                    cmd.CommandText = "SELECT EndUserActionId, EndUserActionGuid, EndUserActionName FROM EndUserAction";
                    // The same reader is handed to each child, and each child reads only the row
                    // the loop has just moved to.
                    Csla.Data.SafeDataReader reader = cmd.ExecuteSafeReader();
                    while (reader.Read())
                        Add(EndUserActionInfo.Load(reader));
                }
            }
            this.IsReadOnly = true;
            this.RaiseListChangedEvents = true;
        }

        public EndUserActionInfo GetEndUserAction(String endUserActionIdentifier)
        {
            Guard.IsNotNullOrStringEmpty(endUserActionIdentifier, "endUserActionIdentifier");

            Trace.WriteLine(endUserActionIdentifier);
            Guid endUserActionGuid;
            // A string that parses as a Guid is looked up by Guid alone and is never compared with
            // the names.
            if (endUserActionIdentifier.TryStrToGuid(out endUserActionGuid))
            {
                Trace.WriteLine(endUserActionGuid);
                return GetEndUserAction(endUserActionGuid);
            }

            // The match uses the translated name, so an action with no translation is found only
            // with its trailing asterisk, for example "export*". Single throws when no name or
            // more than one name matches.
            return this.AsQueryable().Single(c=>c.EndUserActionName.ToLowerInvariant().Equals(endUserActionIdentifier.ToLowerInvariant()));
        }

        private EndUserActionInfo GetEndUserAction(Guid endUserActionGuid)
        {
            // Single throws when the Guid is missing from the list.
            return this.AsQueryable().Single(c => c.EndUserActionGuid.Equals(endUserActionGuid));
        }

        public static EndUserActionList GetList()
        {
            return DataPortal.Fetch<EndUserActionList>();
        }
    }
}
