/*
 * Writes an export state and message onto one Indent, Delivery or DeliveryCorrection row
 * identified by its primary id. Execute builds the immutable command and, on the client, sends it
 * through the CSLA data portal; elsewhere it calls DataPortal_Execute in the current process.
 * DataPortal_Execute builds the UPDATE text from the reference type name and passes the values as
 * parameters.
 */
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using System;
using System.Data;

namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    [Serializable]
    public class SetExportDataCommand :
        POCommandBase<SetExportDataCommand>
    {
        public static void Execute(PrimaryReferenceType type, long primaryId, ExportStateEnum state, string message)
        {
            var command = new SetExportDataCommand(type, primaryId, state, message);
            // On the client the call goes through the data portal, and a DataPortalException is
            // replaced by the business exception it wraps, so callers see the inner error type.
            if (ApplicationContext.ExecutionLocation == ApplicationContext.ExecutionLocations.Client)
            {
                try
                {
                    DataPortal.Execute(command);
                }
                catch (DataPortalException ex)
                {
                    throw ex.BusinessException;
                }
            }
            else
            {
                command.DataPortal_Execute();
            }
        }

        private readonly PrimaryReferenceType _type;
        private readonly long _primaryId;
        private readonly ExportStateEnum _state;
        private readonly string _message;

        private SetExportDataCommand(PrimaryReferenceType type, long primaryId, ExportStateEnum state, string message)
        {
            _type = type;
            _primaryId = primaryId;
            _state = state;
            _message = message;
        }

        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Execute()
        {
            using (var connectionManager = Database.GetConnectionManager())
            using (var command = connectionManager.CreateCommand())
            {
                // Table and key column come from the enum name: Delivery gives UPDATE [Delivery]
                // ... WHERE [DeliveryId] = @PrimaryId. Any other reference type throws before the
                // command runs.
                switch(_type)
                {
                    case PrimaryReferenceType.Indent:
                    case PrimaryReferenceType.Delivery:
                    case PrimaryReferenceType.DeliveryCorrection:
                        command.CommandText = string.Format(@"UPDATE [{0}] SET [ExportState] = @ExportState, [ExportMessage]=@ExportMessage WHERE [{0}Id] = @PrimaryId", _type);
                        break;
                    default:
                        throw new NotImplementedException(string.Format("Undefined to Mark as {1}: {0}", _type, _state.ToString()));
                }
                command.CommandType = CommandType.Text;
                // The state is stored as its enum name in a 50-character parameter; the message
                // parameter is declared with size 500.
                command.Parameters.Add("ExportState", SqlType.NVarChar, 50).Value = _state.ToString();
                command.Parameters.Add("ExportMessage", SqlType.NVarChar, 500).Value = _message;
                command.Parameters.Add("PrimaryId", SqlType.BigInt).Value = _primaryId;
                command.ExecuteNonQuery();
            }
        }
    }
}
