/*
 * Deletes the IndentOpenInClient row whose id is given, which is the row
 * MarkIndentOpenInClientCommand inserts and whose Guid it returns. Execute sends the command
 * through the CSLA data portal when the code runs outside the server. When it already runs on the
 * server, Execute calls DataPortal_Execute in process.
 */
using System;
using Csla;
using Csla.Serialization;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement
{
    [Serializable]
    public class MarkIndentClosedInClientCommand : POCommandBase<MarkIndentClosedInClientCommand>
    {
        /// <summary>
        /// Guid returned earlier by MarkIndentOpenInClientCommand.Execute. It is a field of the
        /// Serializable command, so it goes with the command through the data portal and tells
        /// DataPortal_Execute which row to delete.
        /// </summary>
        private readonly Guid _indentOpenInClientIdentifier;

        private MarkIndentClosedInClientCommand(Guid indentOpenInClientIdentifier)
        {
            _indentOpenInClientIdentifier = indentOpenInClientIdentifier;
        }

        public static void Execute(Guid indentOpenInClientIdentifier)
        {
            var command = new MarkIndentClosedInClientCommand(indentOpenInClientIdentifier);
            if (ApplicationContext.LogicalExecutionLocation != ApplicationContext.LogicalExecutionLocations.Server)
            {
                DataPortal.Execute(command);
            }
            else
            {
                command.DataPortal_Execute();
            }
        }

        protected override void DataPortal_Execute()
        {
            using (var dbm = Database.GetConnectionManager())
            {
                using (var cmd = dbm.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;

                    // An id that matches no row deletes nothing and raises no error, so closing
                    // the same Guid twice, or a Guid whose insert was skipped, just completes.
                    cmd.CommandText =
                        "DELETE FROM [IndentOpenInClient] WHERE [IndentOpenInClient].[IndentOpenInClientId] = @IndentOpenInClientId";
                    cmd.Parameters.Add("IndentOpenInClientId", Devart.Data.SqlServer.SqlType.UniqueIdentifier).Value =
                        _indentOpenInClientIdentifier;
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (DataPortalException ex)
                    {
                        throw ex.GetBaseException();
                    }
                }
            }
        }
    }
}
