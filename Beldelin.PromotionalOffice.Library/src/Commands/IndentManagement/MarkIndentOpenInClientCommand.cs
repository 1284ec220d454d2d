/*
 * Inserts an IndentOpenInClient row that links the given indent id to the current principal's user
 * id under a newly generated Guid, and returns that Guid for a later
 * MarkIndentClosedInClientCommand.Execute call. Execute sends the command through the CSLA data
 * portal when off the server and runs DataPortal_Execute directly on the server. Either way, the
 * Guid is read from the command afterwards.
 */
using System;
using Csla;
using Csla.Serialization;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement
{
    [Serializable]
    public class MarkIndentOpenInClientCommand : POCommandBase<MarkIndentOpenInClientCommand>
    {
        private readonly long _indentId;

        private MarkIndentOpenInClientCommand(long indentId)
        {
            _indentId = indentId;
        }

        private Guid IndentOpenInClientIdentifier { get; set; }

        public static Guid Execute(long indentId)
        {
            var command = new MarkIndentOpenInClientCommand(indentId);
            if (ApplicationContext.LogicalExecutionLocation != ApplicationContext.LogicalExecutionLocations.Server)
            {
                // The instance the portal hands back is kept, because IndentOpenInClientIdentifier
                // is read from it after the call.
                command = DataPortal.Execute(command);
            }
            else
            {
                command.DataPortal_Execute();
            }
            return command.IndentOpenInClientIdentifier;
        }

        protected override void DataPortal_Execute()
        {
            // The Guid is generated before the id check, so an indent id of zero or less still
            // returns a fresh Guid even though no row is written. Closing that Guid later deletes
            // nothing.
            IndentOpenInClientIdentifier = Guid.NewGuid();

            if (_indentId <= 0) return;

            using (var dbm = Database.GetConnectionManager())
            {
                using (var cmd = dbm.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;

                    cmd.CommandText =
                        @"
INSERT INTO [IndentOpenInClient]
        ( [IndentOpenInClientId] ,
          [IndentId] ,
          [UserId]
        )
VALUES  ( @IndentOpenInClientId , -- IndentOpenInClientId - uniqueidentifier
          @IndentId , -- IndentId - bigint
          @UserId  -- UserId - bigint
        )";
                    cmd.Parameters.Add("IndentOpenInClientId", Devart.Data.SqlServer.SqlType.UniqueIdentifier).Value =
                        IndentOpenInClientIdentifier;
                    cmd.Parameters.Add("IndentId", Devart.Data.SqlServer.SqlType.BigInt).Value = _indentId;
                    // UserId comes from the current principal, so a user must be set on the side
                    // where DataPortal_Execute runs.
                    cmd.Parameters.Add("UserId", Devart.Data.SqlServer.SqlType.BigInt).Value =
                        PromotionalOfficePrincipalBase.User.Id;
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
