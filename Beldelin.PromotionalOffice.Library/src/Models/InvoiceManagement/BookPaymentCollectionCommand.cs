/*
 * Books a batch of payments by invoice number. Each item is looked up in invoices, then advanced
 * invoices, then credit notes, and is then passed to the payment command for its type. Results are
 * written back onto the same items: the resolved type, id and amount already paid, plus an error
 * code for closed, unknown, overpaid or cancelled documents. The synchronous Execute goes through
 * the data portal on the client and runs in-process anywhere else. The async overload always goes
 * through the portal.
 */
using System;
using System.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.AdvancedInvoice;
using Csla;
using Csla.Data;
using Csla.Core;

namespace Beldelin.PromotionalOffice.Library.Models.InvoiceManagement
{
    /// <summary>
    /// Command object to book a collection of payments against invoices, advanced invoices and credit notes
    /// </summary>
    [Serializable]
    public class BookPaymentCollectionCommand : CommandBase<BookPaymentCollectionCommand>
    {
        /// <summary>
        /// The items are updated in place with lookup results and error codes, so this list is both
        /// the input and the output of the command.
        /// </summary>
        private readonly PaymentBookingCollection _myPaymentBookingList;

        private BookPaymentCollectionCommand(PaymentBookingCollection myPaymentBookingList)
        {
            _myPaymentBookingList = myPaymentBookingList;
        }

        public PaymentBookingCollection MyPaymentBookingList => _myPaymentBookingList;

        /// <summary>
        /// Executes the DataPortal operation
        /// </summary>
        public static PaymentBookingCollection Execute(PaymentBookingCollection myPaymentBookingList)
        {
            var cmd = new BookPaymentCollectionCommand(myPaymentBookingList);
            // On the client the call goes through the data portal, and the wrapping
            // DataPortalException is replaced by its business exception; anywhere else the server
            // logic runs directly in this process.
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    cmd = DataPortal.Execute(cmd);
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
            // Reads the list from the command the portal returned, so callers should use the
            // returned list to see the booking results.
            return cmd._myPaymentBookingList;
        }

        /// <summary>
        /// Executes the async.
        /// Callback called when done.
        /// </summary>
        /// <param name="myPaymentBookingList">The my payment booking list.</param>
        /// <param name="callback">The callback.</param>
        public static void Execute(PaymentBookingCollection myPaymentBookingList, EventHandler<DataPortalResult<BookPaymentCollectionCommand>> callback)
        {
            var cmd = new BookPaymentCollectionCommand(myPaymentBookingList);
            // This overload always uses the portal, and the business exception is not unwrapped
            // here.
            DataPortal.BeginExecute(cmd, callback);
        }

        /// <summary>
        /// Server side logic
        /// </summary>
        protected override void DataPortal_Execute()
        {
            using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> cm = Database.GetConnectionManager())
            using (var command = cm.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                // The batch returns at most one row: the table name, id, amount already paid and
                // closed flag. For a credit note, the amount already paid is the gross amount
                // minus the uncleared amount; for example, 100 gross with 30 uncleared gives 70.
                command.CommandText = @"
DECLARE @InvoiceId BIGINT
DECLARE @AlreadyPayed DECIMAL (14,4)
DECLARE @IsClosed BIT

SELECT @InvoiceId = [Invoice].[InvoiceId], @AlreadyPayed = [Invoice].[BereitsBezahlt], @IsClosed = [Invoice].[IsClosed] FROM [Invoice] WHERE [Invoice].[InvoiceNumber] = @InvoiceNumber
IF @InvoiceId IS NOT NULL
BEGIN
    SELECT 'Invoice', @InvoiceId, @AlreadyPayed, @IsClosed;
END
ELSE
    BEGIN
        SELECT @InvoiceId = [AdvancedInvoice].[AdvancedInvoiceId], @AlreadyPayed = [AdvancedInvoice].[InvoiceBereitsBezahlt], @IsClosed = [AdvancedInvoice].[IsClosed] FROM [AdvancedInvoice] WHERE [AdvancedInvoice].[InvoiceNumber] = @InvoiceNumber
        IF @InvoiceId IS NOT NULL
        BEGIN
            SELECT 'AdvancedInvoice', @InvoiceId, @AlreadyPayed, @IsClosed;
        END
    ELSE
    BEGIN
        SELECT @InvoiceId = [Gutschrift].[GutschriftId], @AlreadyPayed = [Gutschrift].[BetragBrutto] - [Gutschrift].[UnclearedAmount], @IsClosed = [Gutschrift].[IsClosed] FROM [Gutschrift] WHERE [Gutschrift].[GutschriftNumber] = @InvoiceNumber
        IF @InvoiceId IS NOT NULL
        BEGIN
            SELECT 'Gutschrift', @InvoiceId, @AlreadyPayed, @IsClosed;
        END
    END
END";
                // Invoice numbers are long values, so the parameter is typed BigInt.
                command.Parameters.Add("InvoiceNumber", Devart.Data.SqlServer.SqlType.BigInt);

                // One command and one parameter are reused for every item; only the parameter
                // value changes on each pass.
                foreach (var paymentBookingItem in _myPaymentBookingList)
                {
                    command.Parameters["InvoiceNumber"].Value = paymentBookingItem.InvoiceNumber;

                    using (var r = command.ExecuteReader())
                    {
                        if (r.Read())
                        {
                            // The first column holds the table name, which is parsed as a
                            // PrimaryReferenceType member name.
                            paymentBookingItem.Type = (PrimaryReferenceType)Enum.Parse(typeof(PrimaryReferenceType), r.GetString(0));
                            paymentBookingItem.Id = r.GetInt64(1);
                            paymentBookingItem.AlreadyPayed = r.GetDecimal(2);
                            // A closed document gets an error code and is skipped without booking.
                            if (r.GetBoolean(3))
                            {
                                paymentBookingItem.ErrorMessage = "AlreadyClosed";
                                continue;
                            }
                        }
                    }

                    ICommandObject paymentCommand;

                    // If the lookup returned no row, Type keeps its earlier value; any value other
                    // than the three handled types ends in InvoiceNotFound.
                    switch (paymentBookingItem.Type)
                    {
                        case PrimaryReferenceType.Invoice:
                            paymentCommand = new PayInvoiceCommand(paymentBookingItem.Id, paymentBookingItem.AlreadyPayed, paymentBookingItem.AmountPayed, paymentBookingItem.CloseAfterPayment, paymentBookingItem.PaymentDate);
                            break;
                        case PrimaryReferenceType.AdvancedInvoice:
                            paymentCommand = new PayAdvancedInvoiceCommand(paymentBookingItem.Id, paymentBookingItem.AlreadyPayed, paymentBookingItem.AmountPayed, paymentBookingItem.CloseAfterPayment, paymentBookingItem.PaymentDate);
                            break;
                        case PrimaryReferenceType.Gutschrift:
                            // Credit notes take no close-after-payment flag.
                            paymentCommand = new PayCreditNoteCommand(paymentBookingItem.Id, paymentBookingItem.AlreadyPayed, paymentBookingItem.AmountPayed, paymentBookingItem.PaymentDate);
                            break;
                        default:
                            paymentBookingItem.ErrorMessage = "InvoiceNotFound";
                            continue;
                    }
                    try
                    {
                        DataPortal.Execute(paymentCommand);
                    }
                    catch (DataPortalException ex)
                    {
                        Exception exception = ex.BusinessException;
                        // Known failures are matched by error code or keyword in the message and
                        // stored on the item, so the loop moves on to the next item. Any other
                        // exception is rethrown and stops processing of the remaining items.
                        if (exception.Message.Contains("60011") || exception.Message.Contains("SellingPriceNotSoHigh"))
                        {
                            paymentBookingItem.ErrorMessage = "PaymentHigherThanOpenAmount";
                        }
                        else if (exception.Message.Contains("60004") || exception.Message.Contains("AlreadyCanceled"))
                        {
                            paymentBookingItem.ErrorMessage = "AlreadyCanceled";
                        }
                        else
                        {
                            throw exception;
                        }
                    }
                }
            }
        }
    }
}
