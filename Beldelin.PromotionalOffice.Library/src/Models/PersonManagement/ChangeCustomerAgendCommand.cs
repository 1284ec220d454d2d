/*
 * Moves customers from one agent user to another. For each customer id given, the UPDATE sets
 * AgentUserId to the new user only where it still equals the old user, so customers held by anyone
 * else are left as they are. A static Execute method builds the command, and the data portal then
 * runs the single UPDATE.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class ChangeCustomerAgendCommand : CommandBase<ChangeCustomerAgendCommand>
    {
        /// <summary>
        /// Fields carry the arguments through the data portal; the class is serializable, so they
        /// travel with it.
        /// </summary>
        private readonly List<long> _customerIds;
        private readonly long _oldUserId;
        private readonly long _newUserId;

        private ChangeCustomerAgendCommand(List<long> customerIds, long oldUserId, long newUserId)
        {
            _customerIds = customerIds;
            _oldUserId = oldUserId;
            _newUserId = newUserId;
        }

        protected override void DataPortal_Execute()
        {
            using (var ctx = DataLayer.Database.GetConnectionManager())
            using (var cmd = ctx.CreateCommand())
            {
                // Ids are formatted in the invariant culture and joined into the IN list, for
                // example [3, 17] gives "IN (3,17)"; an empty list gives "IN ()", which SQL Server
                // rejects.
                var ids = string.Join(",",_customerIds.Select(i=>i.ToString(CultureInfo.InvariantCulture)).ToArray());
                cmd.CommandText = string.Format(
                    "UPDATE [Customer] SET [AgentUserId] = @NewUserId WHERE [Customer].[AgentUserId] = @OldUserId AND [Customer].[CustomerId] IN ({0})"
                    ,ids);

                cmd.CommandType = CommandType.Text;
                cmd.Parameters.Add("OldUserId", SqlType.BigInt).Value = _oldUserId;
                cmd.Parameters.Add("NewUserId", SqlType.BigInt).Value = _newUserId;

                cmd.ExecuteNonQuery();
            }
        }

        public static void Execute(List<long> customerIds, long oldUserId, long newUserId)
        {
            var cmd = new ChangeCustomerAgendCommand(customerIds, oldUserId, newUserId);
            DataPortal.Execute(cmd);
        }
    }
}
