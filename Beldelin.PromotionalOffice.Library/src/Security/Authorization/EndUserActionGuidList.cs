/*
 * Reads the id and Guid of every EndUserAction row into a read-only name/value list, keyed by the
 * Int64 id with the Guid as the value. GetList goes through the data portal, which calls
 * DataPortal_Fetch.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Security.Authorization
{
    [Serializable]
    public class EndUserActionGuidList : NameValueListBase<Int64, Guid>
    {
        private EndUserActionGuidList()
        {

        }

        private void DataPortal_Fetch()
        {

            // The list is unlocked and its change events are muted while rows are added, and both
            // are restored once loading ends.
            this.IsReadOnly = false;
            this.RaiseListChangedEvents = false;
            using (var manager = Database.GetConnectionManager())
            {
                using (var cmd = manager.Connection.CreateCommand())
                {
                    cmd.CommandText = "SELECT EndUserActionId, EndUserActionGuid FROM EndUserAction";

                    // Columns are read by position, so index 0 and index 1 must stay in the order
                    // of the SELECT.
                    Devart.Data.SqlServer.SqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                        Add(new NameValuePair(reader.GetInt64(0), reader.GetGuid(1)));
                }
            }

            this.IsReadOnly = true;
            this.RaiseListChangedEvents = true;
        }

        public static EndUserActionGuidList GetList()
        {
            return DataPortal.Fetch<EndUserActionGuidList>();
        }
    }
}
