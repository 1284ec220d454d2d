/*
 * Sets the target end date of a batch of customer events in one SQL UPDATE. The static Execute
 * joins the ids into a comma list and sends the command through the CSLA data portal.
 * DataPortal_Execute then re-parses that list, writes the ids straight into the IN clause and
 * passes the date as a parameter.
 */
namespace Beldelin.PromotionalOffice.Library.Models.Commands {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Csla;
    using Csla.Data;

    using Microsoft.Practices.ObjectBuilder2;

    using Beldelin.PromotionalOffice.Common;
    using Beldelin.PromotionalOffice.DataLayer;

    using SqlCommand = Devart.Data.SqlServer.SqlCommand;
    using SqlConnection = Devart.Data.SqlServer.SqlConnection;

    [Serializable]
    public class MoveCustomerEventsToDateCommand : CommandBase<MoveCustomerEventsToDateCommand> {
        #region Static Methods

        public static void Execute(List<long> idList, PODate targetDate) {
            string idString = idList.JoinStrings(",");
            DataPortal.Execute(new MoveCustomerEventsToDateCommand(idString, targetDate));
        }

        #endregion
        private readonly string _idString;
        private readonly PODate _targetDate;
        private MoveCustomerEventsToDateCommand(string idString, PODate targetDate) {
            _idString = idString;
            _targetDate = targetDate;
        }

        protected override void DataPortal_Execute() {
            // Each entry is trimmed and parsed as long, so only numbers reach the SQL text and a
            // non-numeric entry throws FormatException before any query runs; empty entries are
            // dropped, e.g. " 5,,7" becomes "5,7".
            string safeIdString = string.Join(",", (_idString ?? string.Empty)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(id => long.Parse(id.Trim())));
            using (ConnectionManager<SqlConnection> cmd = Database.GetConnectionManager()) {
                using (SqlCommand command = cmd.CreateCommand()) {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = @"
UPDATE [LinkCustomerCustomerUserEvent]
SET [SollEndDate] = @targetDate
WHERE [LinkCustomerCustomerUserEvent].[LinkCustomerCustomerUserEventId] IN (@idString)
".Replace("@idString", safeIdString);
                    command.Parameters.Add("targetDate", Devart.Data.SqlServer.SqlType.DateTime).Value = _targetDate;
                    command.ExecuteNonQuery();

                }
            }
        }
    }
}
