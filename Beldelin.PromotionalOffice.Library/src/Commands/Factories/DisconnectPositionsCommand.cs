/*
 * Detaches order positions from indent positions for every entry marked ShouldBeDisconnected,
 * inside one transaction. DataPortal_Execute builds a single batch that deletes the link rows and
 * reads the distinct indent ids of the affected indent positions. It then moves each disconnected
 * amount from ordered back to missing on the position's indent manager data and refreshes the
 * states of every indent found. Execute is the only entry point: it goes through the data portal
 * when called on the client and runs directly otherwise.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.DialogModels.OrderPositionChanges;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    [Serializable]
    internal class DisconnectPositionsCommand : CommandBase<DisconnectPositionsCommand>
    {
        private readonly List<DisconnectablePosition> _positions;

        /// <summary>
        /// Private, so instances are only made by Execute.
        /// </summary>
        private DisconnectPositionsCommand(List<DisconnectablePosition> positions) {
            _positions = positions;
        }

        /// <summary>
        /// Delete, quantity updates and state refreshes all run in one TransactionScope, so a
        /// failure in any of them leaves no partial change.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Execute() {
            using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> cmgr = Database.GetConnectionManager()) {
                var toDelete = new StringBuilder();
                var linkOrderPositionData = new StringBuilder();
                var parameterValues = new Dictionary<string, object>();
                var indentIdList = new List<long>();
                // Shared counter that gives both parameter lists the same suffix for one position.
                int parameterIndex = 0;

                foreach (DisconnectablePosition position in _positions) {
                    if(position.ShouldBeDisconnected) {
                        // The index advances only for selected positions: if entries 0 and 2 are
                        // selected, the names are @IndentPositionId0 and @IndentPositionId1, so
                        // names never repeat and Dictionary.Add cannot clash.
                        string indentPositionParameter = "@IndentPositionId" + parameterIndex;
                        string linkParameter = "@LinkOrderPositionIndentManagementDataId" + parameterIndex;
                        parameterIndex++;

                        if(toDelete.Length > 0)
                            toDelete.Append(',');
                        toDelete.Append(indentPositionParameter);
                        parameterValues.Add(indentPositionParameter, position.IndentPositionId);

                        if(linkOrderPositionData.Length > 0)
                            linkOrderPositionData.Append(',');
                        linkOrderPositionData.Append(linkParameter);
                        parameterValues.Add(linkParameter, position.LinkOrderPositionIndentManagementDataId);
                    }
                }

                // Nothing selected means no SQL is sent and no quantities or states change.
                if(linkOrderPositionData.Length == 0)
                    return;

                using (var cmd = cmgr.CreateCommand()) {
                    cmd.CommandType = System.Data.CommandType.Text;
                    // Both IN lists are filled from the same positions; the rows read below are
                    // the indent ids from the SELECT, with DISTINCT keeping each indent once.
                    cmd.CommandText = string.Format(
                        "DELETE FROM [LinkOrderPositionIndentManagementData] WHERE [LinkOrderPositionIndentManagementData].[LinkOrderPositionIndentManagementDataId] IN ({0});" +
                        @"SELECT DISTINCT [IndentId] FROM [IndentPosition] WHERE [IndentPositionId] IN ({1});",
                        linkOrderPositionData, toDelete);

                    foreach (var parameter in parameterValues)
                        cmd.Parameters.AddWithValue(parameter.Key, parameter.Value);

                    using (var dr = new Csla.Data.SafeDataReader(cmd.ExecuteReader())) {
                        while (dr.Read())
                            indentIdList.Add(dr.GetInt64(IndentPositionColumns.IndentId.ToString()));
                    }

                    // Runs after the delete and for the same positions. Example: ordered 10,
                    // missing 0, amount for this indent 4 gives ordered 6 and missing 4.
                    foreach (DisconnectablePosition position in _positions) {
                        if(position.ShouldBeDisconnected) {
                            var positionData = IndentManagerPositionDataItem.GetById(position.IndentManagerPositionDataId);
                            positionData.ArticleQuantityOrdered -= position.OrderedAmountForThisIndent;
                            positionData.ArticleQuantityMissing += position.OrderedAmountForThisIndent;
                            positionData.Save();
                        }
                    }

                    // Runs last, once per distinct indent, so the refresh sees the removed links
                    // and the saved quantities.
                    foreach (long indentId in indentIdList) {
                        Indent.RefreshAllStatesFromIndent(indentId);
                    }
                }
            }
        }

        public static void Execute(List<DisconnectablePosition> indentId) {
            var cmd = new DisconnectPositionsCommand(indentId);
            // On the client the command is serialized to the data portal; on the server it runs in
            // place without another portal hop.
            if(ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client) {
                try {
                    DataPortal.Execute(cmd);
                }
                catch(DataPortalException ex) {
                    // Callers receive the inner business exception instead of the portal wrapper.
                    throw ex.BusinessException;
                }
            }
            else
                cmd.DataPortal_Execute();
        }
    }
}
