/*
 * Entry points for turning delivery notes, indents or a customer's open items into invoices, and
 * for booking or cancelling payments. Each method hands its work to a matching command. Where it
 * calls DataPortal itself, or guards a command call, it rethrows the wrapped business exception
 * instead of the DataPortalException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.DialogModels;
using Beldelin.PromotionalOffice.Library.Models.AdvancedInvoice;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;
using Beldelin.PromotionalOffice.Library.SearchModels.DeliveryNote;
using Beldelin.PromotionalOffice.Library.SearchModels.Indent;
using Beldelin.PromotionalOffice.Library.SearchModels.Invoice;

namespace Beldelin.PromotionalOffice.Library.Factories
{
    public static class InvoiceFactory
    {
        public static List<Invoice> ConvertLieferscheinToInvoice(IEnumerable<DeliveryNoteSearchResultItem> lieferscheinOverviewItems)
        {
            // Only the delivery notes' primary ids are passed on, in input order, duplicates
            // included.
            var deliveryNoteIds = lieferscheinOverviewItems.Select(lieferscheinOverviewItem => lieferscheinOverviewItem.PrimaryId).ToList();

            try 
	        {
                return CreateInvoiceCommand.Execute(deliveryNoteIds);
	        }
	        catch (DataPortalException e)
	        {
                throw e.BusinessException;
	        }
        }

        /// <summary>
        /// The single indent is wrapped in a one-element list, and exceptions are not unwrapped
        /// here.
        /// </summary>
        public static List<Invoice> ConvertIndentToInvoice(long indentId)
        {
            return CreateInvoiceByIndentsCommand.Execute(new List<long> { indentId });
        }

        /// <summary>
        /// Groups indents by customer and runs the command once per group. With indents A and B for
        /// customer 1 and C for customer 2, the command runs twice, with [A, B] and then [C].
        /// Groups keep the order in which each customer first appears.
        /// </summary>
        public static List<Invoice> ConvertIndentsToInvoice(IList<IndentSearchResultItem> indentOverviewItems)
        {
            var customerIds = new List<long>();
            foreach (var indentOverviewItem in indentOverviewItems)
            {
                if (!customerIds.Contains(indentOverviewItem.CustomerId))
                {
                    customerIds.Add(indentOverviewItem.CustomerId);
                }
            }
            var result = new List<Invoice>();

            foreach (var customerId in customerIds)
            {
                var indentIds = new List<long>();
                foreach (var indentOverviewItem in indentOverviewItems)
                {
                    if (indentOverviewItem.CustomerId == customerId)
                    {
                        indentIds.Add(indentOverviewItem.PrimaryId);
                    }
                }

                // A group whose command throws NotSupportedException yields no invoices while the
                // other groups still go through. Any other exception ends the whole call.
                try
                {
                    result.AddRange(CreateInvoiceByIndentsCommand.Execute(indentIds));
                }
                catch (NotSupportedException)
                {
                }
            }

            return result;


        }


        public static List<Invoice> CreateInvoiceForCustomer(long customerId)
        {
            try
            {

                var command = new CreateInvoiceByCustomerIdCommand(customerId);
                // The command object returned by the data portal carries the result, so
                // CreatedInvoices is read from it rather than from the one built above.
                command = DataPortal.Execute(command);
                return command.CreatedInvoices;
            }
            catch (DataPortalException e)
            {

                throw e.BusinessException;
            }

        }


        public static void BookPayment(BookPaymentOnInvoiceDialogObject dialogObject)
        {
            Csla.Core.ICommandObject command;
            // Picks the payment command from the invoice type. Any other type throws before
            // anything is executed.
            switch (dialogObject.InvoiceType)
            {
                case
                    PrimaryReferenceType.Invoice:
                    command = new PayInvoiceCommand(
                        dialogObject.InvoiceId,
                        dialogObject.AlreadyPayedAmount,
                        dialogObject.AmountToBook,
                        dialogObject.CloseInvoiceAfterBooking,
                        dialogObject.PaymentDate
                        );
                    break;
                case
                    PrimaryReferenceType.AdvancedInvoice:
                    command = new PayAdvancedInvoiceCommand(
                        dialogObject.InvoiceId,
                        dialogObject.AlreadyPayedAmount,
                        dialogObject.AmountToBook,
                        dialogObject.CloseInvoiceAfterBooking,
                        dialogObject.PaymentDate
                        );
                    break;
                // Credit note amounts are sign-flipped, so an AmountToBook of -50 becomes 50. The
                // close-after-booking flag is not passed for credit notes.
                case
                    PrimaryReferenceType.Gutschrift:
                    command = new PayCreditNoteCommand(
                        dialogObject.InvoiceId,
                        dialogObject.AlreadyPayedAmount*-1,
                        dialogObject.AmountToBook*-1,
                        dialogObject.PaymentDate
                        );
                    break;
                default:
                    throw new System.IO.InvalidDataException(string.Format("CommandNotFound: {0}", dialogObject.InvoiceType));

            }

            try
            {
                // The returned command is discarded, and failures surface as the business
                // exception.
                DataPortal.Execute(command);
            }
            catch (DataPortalException e)
            {
                throw e.BusinessException;
            }
        }

        public static void CancelPayment(PrimaryReferenceType primaryReferenceType, long primaryId)
        {
            // Delegates directly, without unwrapping exceptions here.
            CancelPaymentCommand.Execute(primaryReferenceType, primaryId);
        }
    }
}
