/*
 * Reverses the recorded payment on an invoice, advance invoice or credit note, chosen by a
 * reference type, and then re-runs the customer's credit limit check. Execute builds the command
 * and runs DataPortal_Execute directly on the server, or through the CSLA data portal elsewhere.
 * DataPortal_Execute picks one SQL batch per type and binds the id as TargetId. It throws unless
 * the batch reports exactly one affected row.
 */
using System;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    [Serializable]
    class CancelPaymentCommand : POCommandBase<CancelPaymentCommand>
    {
        readonly PrimaryReferenceType _primaryReferenceType;
        readonly long _primaryId;

        CancelPaymentCommand(PrimaryReferenceType primaryReferenceType, long primaryId)
        {
            _primaryReferenceType = primaryReferenceType;
            _primaryId = primaryId;
        }

        protected override void DataPortal_Execute()
        {
            using (ConnectionManager<SqlConnection> connectionManager = Database.GetConnectionManager())
            {
                using (SqlCommand command = connectionManager.CreateCommand())
                {
                    // Each batch reads the customer from the row, then updates that row under the
                    // same filters, so storno records and records tied to a storno are left alone.
                    // If nothing matches, @customerId stays NULL when it is passed to the credit
                    // check.
                    switch (_primaryReferenceType)
                    {
                        case PrimaryReferenceType.Invoice:
                            command.CommandText = @"
-- Zahlung auf Rechnung zurücksetzen
DECLARE @customerId BIGINT

SELECT @customerId = [Invoice].[CustomerId] FROM [Invoice] 
WHERE 
        [Invoice].[InvoiceId] = @TargetId 
    AND 
        [Invoice].[stornoInvoiceId] = 0 
    AND 
        [Invoice].[stornoInvoiceNumberString] = '' 
    AND 
        [Invoice].[IsStorno] = 0
  
UPDATE 
    [Invoice] 
SET 
    [IsClosed] = 0, 
    [BereitsBezahlt] = 0,
    [LastPaymentDate] = null
WHERE 
        [Invoice].[InvoiceId] = @TargetId 
    AND 
        [Invoice].[stornoInvoiceId] = 0 
    AND 
        [Invoice].[stornoInvoiceNumberString] = '' 
    AND 
        [Invoice].[IsStorno] = 0
        
EXEC [dbo].[CSLA_Creditlimit_Check] @customerId";
                            break;
                        // Besides the reset, this batch recalculates the blocked deposit of the
                        // linked indent.
                        case PrimaryReferenceType.AdvancedInvoice:
                            command.CommandText = @"
-- Zahlung auf Anzahlungsechnung zurücksetzen
DECLARE @indentId BIGINT
DECLARE @customerId BIGINT

SELECT @indentId = [AdvancedInvoice].[IndentId],@customerId = [AdvancedInvoice].[CustomerId] FROM [AdvancedInvoice] 
WHERE 
        [AdvancedInvoice].[AdvancedInvoiceId] = @TargetId 
    AND 
        [AdvancedInvoice].[stornoInvoiceId] = 0 
    AND 
        [AdvancedInvoice].[StornoInvoiceNumberFull] = '' 
    AND 
        [AdvancedInvoice].[IsStorno] = 0
        
UPDATE 
    [AdvancedInvoice] 
SET 
    [IsClosed] = 0, 
    [InvoiceBereitsBezahlt] = 0,
    [LastPaymentDate] = null
WHERE 
        [AdvancedInvoice].[AdvancedInvoiceId] = @TargetId 
    AND 
        [AdvancedInvoice].[stornoInvoiceId] = 0 
    AND 
        [AdvancedInvoice].[StornoInvoiceNumberFull] = '' 
    AND 
        [AdvancedInvoice].[IsStorno] = 0

EXEC [Indent_CalculateDepositBlocked] @indentId
        
EXEC [dbo].[CSLA_Creditlimit_Check] @customerId";
                            break;
                        // Credit notes are reopened by restoring UnclearedAmount to the gross
                        // amount. Only notes with something already cleared match: gross 100 with
                        // 40 uncleared is reset to 100, while gross 100 with 100 uncleared updates
                        // no row.
                        case PrimaryReferenceType.Gutschrift:
                            command.CommandText = @"
-- Zahlung auf Gutschrift zurücksetzen
DECLARE @creditNoteId BIGINT
DECLARE @customerId BIGINT

SELECT @creditNoteId = [Gutschrift].[GutschriftId], @customerId = [Gutschrift].[CustomerId] FROM [Gutschrift] 
WHERE 
        [Gutschrift].[GutschriftId] = @TargetId 
    AND 
        [Gutschrift].[StornoGutschriftId] = 0 
    AND 
        [Gutschrift].[StornoGutschriftNumberFull] = '' 
    AND 
        [Gutschrift].[BetragBrutto] != [Gutschrift].[UnclearedAmount]
    AND 
        [Gutschrift].[IsStorno] = 0
        
UPDATE 
    [Gutschrift] 
SET 
    [IsClosed] = 0, 
    [UnclearedAmount] = [Gutschrift].[BetragBrutto],
    [LastPaymentDate] = null
WHERE 
        [Gutschrift].[GutschriftId] = @TargetId 
    AND 
        [Gutschrift].[StornoGutschriftId] = 0 
    AND 
        [Gutschrift].[StornoGutschriftNumberFull] = '' 
    AND 
        [Gutschrift].[BetragBrutto] != [Gutschrift].[UnclearedAmount]
    AND 
        [Gutschrift].[IsStorno] = 0
        
EXEC [dbo].[CSLA_Creditlimit_Check] @customerId";
                            break;
                        default:
                            // Unknown types fail before any SQL is sent.
                            throw new InvalidOperationException($"TypeNotFound:{_primaryReferenceType}");
                    }
                    command.CommandType = System.Data.CommandType.Text;
                    command.Parameters.Add("TargetId", SqlType.BigInt).Value = _primaryId;

                    // The count is what ExecuteNonQuery reports for the whole batch. Any value but
                    // 1, such as 0 when the filters exclude the record, raises InvoiceNotChanged
                    // after the batch has already run.
                    var rowEffected = command.ExecuteNonQuery();
                    if(rowEffected!=1)
                    {
                        throw new InvalidOperationException("InvoiceNotChanged");
                    }
                }
            }
        }

        /// <summary>
        /// Runs in-process on the server, otherwise through the data portal, rethrowing the
        /// business exception held in a DataPortalException.
        /// </summary>
        public static void Execute(PrimaryReferenceType primaryReferenceType, long primaryId)
        {
            CancelPaymentCommand cmd = new CancelPaymentCommand(primaryReferenceType,primaryId);

            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Server)
                cmd.DataPortal_Execute();
            else
            {
                try
                {
                    DataPortal.Execute(cmd);
                }
                catch (DataPortalException ex)
                {
                    throw ex.BusinessException;
                }
            }
        }
    }
}
