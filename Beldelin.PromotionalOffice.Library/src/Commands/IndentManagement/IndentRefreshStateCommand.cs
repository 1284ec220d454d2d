/*
 * Runs the database command described by SQLIndent.RefreshState for one indent, passing its id as
 * the BigInt parameter @indentId. The constructor is private, so callers use the static Execute.
 * On the client, Execute goes through the CSLA data portal and rethrows the portal's
 * BusinessException so callers see the underlying error; elsewhere it calls DataPortal_Execute
 * directly in the current process.
 */
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement
{
    [Serializable()]
    internal class IndentRefreshStateCommand : CommandBase<IndentRefreshStateCommand>
    {
        private readonly long _indentId;

        private IndentRefreshStateCommand(long indentId)
        {
            _indentId = indentId;
        }

        protected override void DataPortal_Execute()
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var command = cm.CreateCommand())
                {
                    SQLIndent.RefreshState.PrepareSqlCommand(command);
                    command.Parameters.Add("@indentId", Devart.Data.SqlServer.SqlType.BigInt).Value = _indentId;

                    try
                    {
                        command.ExecuteNonQuery();
                    }
                    catch (DataPortalException ex)
                    {
                        // Throws the innermost exception in place of the portal wrapper.
                        throw ex.GetBaseException();
                    }
                }
            }
        }

        public static void Execute(long indentId)
        {
            var command = new IndentRefreshStateCommand(indentId);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    DataPortal.Execute(command);
                }
                catch (DataPortalException exception)
                {
                    throw exception.BusinessException;
                }
            }
            else
            {
                command.DataPortal_Execute();
            }
        }
    }
}
