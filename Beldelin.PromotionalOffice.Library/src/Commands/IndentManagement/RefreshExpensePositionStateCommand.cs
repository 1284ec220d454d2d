/*
 * Runs the stored procedure _BerechnetStatusPosition_Update for a single indent position id and
 * returns nothing. Execute goes through the CSLA data portal when called outside the server and
 * runs DataPortal_Execute in process when already there.
 */
using System;
using Csla;
using Csla.Serialization;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement
{
    [Serializable]
    internal class RefreshExpensePositionStateCommand : POCommandBase<RefreshExpensePositionStateCommand>
    {
        private readonly long _indentIdPositionId;

        private RefreshExpensePositionStateCommand(long indentIdPositionId)
        {
            _indentIdPositionId = indentIdPositionId;
        }

        protected override void DataPortal_Execute()
        {
            using (var dbm = Database.GetConnectionManager())
            {
                using (var cmd = dbm.CreateCommand())
                {
                    // The batch is plain text that calls the procedure with EXECUTE, so
                    // CommandType stays Text. The leading line is only a SQL comment.
                    cmd.CommandText = "-- einfach nur updaten\r\nEXECUTE _BerechnetStatusPosition_Update @IndentPositionId";
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.Parameters.Add("IndentPositionId", Devart.Data.SqlServer.SqlType.BigInt).Value = _indentIdPositionId;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public static void Execute(long indentIdPositionId)
        {
           var command = new RefreshExpensePositionStateCommand(indentIdPositionId);
           if (ApplicationContext.LogicalExecutionLocation != ApplicationContext.LogicalExecutionLocations.Server)
           {
               try
               {
                   DataPortal.Execute(command);
               }
               catch (DataPortalException ex)
               {
                   // Off the server, a failure arrives wrapped in DataPortalException. Rethrowing
                   // its BusinessException gives callers the exception raised inside
                   // DataPortal_Execute.
                   throw ex.BusinessException;
               }
           }
           else
           {
               command.DataPortal_Execute();
           }
        }
    }
}
