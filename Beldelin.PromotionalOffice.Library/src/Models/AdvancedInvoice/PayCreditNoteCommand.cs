/*
 * Applies a payment to a credit note as a CSLA command run inside a transaction scope.
 * DataPortal_Execute reloads the credit note and checks that nobody changed it since the caller
 * read it. It refuses overpayment and cancelled notes, then writes the new uncleared amount,
 * closed flag and payment date in one UPDATE, and recalculates the customer's credit limit.
 * Execute builds the command and runs it through the data portal from the client, or directly on
 * the server.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.DataLayer;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Models.GutschriftManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;


namespace Beldelin.PromotionalOffice.Library.Models.AdvancedInvoice
{
    [Serializable]
    internal class PayCreditNoteCommand : POCommandBase<PayCreditNoteCommand>
    {
        private readonly long _creditNoteId;
        private readonly decimal _oldNotUnclearedAmount;
        private readonly decimal _changeValue;
        private readonly DateTime _paymentDate;
        
        protected internal PayCreditNoteCommand(long creditNoteId, decimal oldNotUnclearedAmount, decimal changeValue, DateTime paymentDate)
        {
            _creditNoteId = creditNoteId;
            _oldNotUnclearedAmount = oldNotUnclearedAmount;
            _changeValue = changeValue;
            _paymentDate = paymentDate;
        }

        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Execute()
        {
            var creditNote = CreditNote.GetByPrimaryId(_creditNoteId);
            // The caller passes the cleared part it saw, BetragBrutto minus UnclearedAmount, and
            // any difference from the stored values aborts. Example: gross 100 with 40 uncleared
            // requires 60.
            if (_oldNotUnclearedAmount != (creditNote.BetragBrutto - creditNote.UnclearedAmount))
            {
                throw new InvalidOperationException("SomeoneElseChangedCreditNote");
            }
            // Example: 40 uncleared with a change of 40 gives 0, which closes the note; a change
            // of 50 gives -10 and throws. Checks run in this order, so a cancelled note that is
            // also overpaid reports the amount error.
            var newNotUnclearedAmount = creditNote.UnclearedAmount - _changeValue;
            if (newNotUnclearedAmount < 0) // negative invoice will cause an error
            {
                throw new InvalidOperationException("CreditNoteSellingPriceNotSoHigh");
            }
            if (creditNote.CancelCreditNoteId != 0)
            {
                throw new InvalidOperationException("AlreadyCanceled");
            }
            var isFullyPaid = (newNotUnclearedAmount == 0);


            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = @"
UPDATE [Gutschrift] 
SET 
    [UnclearedAmount] = @UnclearedAmount,
    [IsClosed] = @IsClosed,
    [LastPaymentDate] = @PaymentDate
WHERE
    [Gutschrift].[GutschriftId] = @CreditNoteId; ";

                    cmd.Parameters.Add("CreditNoteId", SqlType.BigInt).Value = creditNote.CreditNoteId; // ID of the credit note
                    cmd.Parameters.Add("IsClosed", SqlType.Bit).Value = isFullyPaid;
                    // Precision 14 and scale 4 allow ten digits before and four after the decimal
                    // point.
                    var unclearedAmountParameter = cmd.Parameters.Add("@UnclearedAmount", SqlType.Decimal);
                    unclearedAmountParameter.Precision = 14;
                    unclearedAmountParameter.Scale = 4;
                    unclearedAmountParameter.Value = newNotUnclearedAmount;
                    cmd.Parameters.Add("PaymentDate", SqlType.DateTime).Value = _paymentDate;
                    cmd.ExecuteNonQuery();
                }
            }
            // Runs after the UPDATE, for the customer of the reloaded credit note.
            Customer.CalculateCreditLimit(creditNote.CustomerId);
        }

        



        public static void Execute(long creditNoteId,decimal oldNotUnclearedAmount, decimal changeValue, DateTime paymentDate)
        {
            var cmd = new PayCreditNoteCommand(creditNoteId, oldNotUnclearedAmount, changeValue, paymentDate);
            // On the client the command goes through the data portal, and DataPortalException is
            // unwrapped so callers get the InvalidOperationException thrown above; on the server
            // DataPortal_Execute runs directly.
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    DataPortal.Execute<PayCreditNoteCommand>(cmd);
                }
                catch (DataPortalException ex)
                {
                    throw ex.BusinessException;
                }
            }
            else
            {
                cmd.DataPortal_Execute();
            }
        }

    }
}
