/*
 * Holds one payment to book, identified by invoice number. The booking command fills in the
 * resolved document type, id, amount already paid and an error code.
 */
using System;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.InvoiceManagement
{
    /// <summary>
    /// Eintrag der Zahlung
    /// </summary>
    [Serializable]
    public class PaymentBookingItem
    {
        public long InvoiceNumber { get; set; }

        public decimal AmountPayed { get; set; }

        public bool CloseAfterPayment { get; set; }

        public DateTime PaymentDate { get; set; }

        /// <summary>
        /// Starts empty; it stays empty unless the booking command sets an error code.
        /// </summary>
        public string ErrorMessage { get; set; }

        public PrimaryReferenceType Type { get; set; }

        public long Id { get; set; }

        public decimal AlreadyPayed { get; set; }

        public PaymentBookingItem(long invoiceNumber, decimal amountPayed, bool closeAfterPayment, DateTime paymentDate)
        {
            InvoiceNumber = invoiceNumber;
            AmountPayed = amountPayed;
            CloseAfterPayment = closeAfterPayment;
            PaymentDate = paymentDate;
            ErrorMessage = string.Empty;
        }
    }
}
