/*
 * Offsets a credit note against an invoice. Create obtains the object from the data portal, then
 * LoadData copies numbers and amounts from the two selected search items, picks a default offset
 * and checks the rules. Setting AmountToOffset recomputes both after-offset amounts, which the
 * rules then bound. On save, DataPortal_Insert lowers the credit note's uncleared amount and books
 * the same amount as a payment on the invoice, both inside one transaction scope.
 */
using System;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.SearchModels.Invoice;
using Csla;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.GutschriftManagement;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.DialogModels
{
    /// <summary>
    /// Model zum Verrechnen von Gutschrift und Rechnung
    /// </summary>
    [Serializable]
    public class OffsetCreditNoteWithInvoiceDialogObject : DisposableBusinessBase<OffsetCreditNoteWithInvoiceDialogObject>
    {
        private static PropertyInfo<InvoiceSearchResultItem> CreditNoteItemProperty = RegisterProperty<InvoiceSearchResultItem>(p => p.CreditNoteItem);
        public InvoiceSearchResultItem CreditNoteItem
        {
            get { return GetProperty(CreditNoteItemProperty); }
            set { SetProperty(CreditNoteItemProperty, value); }
        }

        private static PropertyInfo<InvoiceSearchResultItem> InvoiceItemProperty = RegisterProperty<InvoiceSearchResultItem>(p => p.InvoiceItem);
        public InvoiceSearchResultItem InvoiceItem
        {
            get { return GetProperty(InvoiceItemProperty); }
            set { SetProperty(InvoiceItemProperty, value); }
        }

        private static PropertyInfo<string> InvoiceNumberProperty = RegisterProperty<string>(p => p.InvoiceNumber);
        public string InvoiceNumber
        {
            get { return GetProperty(InvoiceNumberProperty); }
            set { SetProperty(InvoiceNumberProperty, value); }
        }

        private static PropertyInfo<decimal> InvoiceSellingPriceWithTaxProperty = RegisterProperty<decimal>(p => p.InvoiceSellingPriceWithTax);
        public decimal InvoiceSellingPriceWithTax
        {
            get { return GetProperty(InvoiceSellingPriceWithTaxProperty); }
            set { SetProperty(InvoiceSellingPriceWithTaxProperty, value); }
        }

        private static PropertyInfo<decimal> InvoiceOpenAmountProperty = RegisterProperty<decimal>(p => p.InvoiceOpenAmount);
        public decimal InvoiceOpenAmount
        {
            get { return GetProperty(InvoiceOpenAmountProperty); }
            set { SetProperty(InvoiceOpenAmountProperty, value); }
        }

        private static PropertyInfo<string> CreditNoteNumberProperty = RegisterProperty<string>(p => p.CreditNoteNumber);
        public string CreditNoteNumber
        {
            get { return GetProperty(CreditNoteNumberProperty); }
            set { SetProperty(CreditNoteNumberProperty, value); }
        }

        private static PropertyInfo<decimal> CreditNoteSellingPriceWithTaxProperty = RegisterProperty<decimal>(p => p.CreditNoteSellingPriceWithTax);
        public decimal CreditNoteSellingPriceWithTax
        {
            get { return GetProperty(CreditNoteSellingPriceWithTaxProperty); }
            set { SetProperty(CreditNoteSellingPriceWithTaxProperty, value); }
        }

        private static PropertyInfo<decimal> CreditNoteOpenAmountProperty = RegisterProperty<decimal>(p => p.CreditNoteOpenAmount);
        public decimal CreditNoteOpenAmount
        {
            get { return GetProperty(CreditNoteOpenAmountProperty); }
            set { SetProperty(CreditNoteOpenAmountProperty, value); }
        }

        private static PropertyInfo<decimal> InvoiceOpenAmountAfterOffsetProperty = RegisterProperty<decimal>(p => p.InvoiceOpenAmountAfterOffset);
        public decimal InvoiceOpenAmountAfterOffset
        {
            get { return GetProperty(InvoiceOpenAmountAfterOffsetProperty); }
            set { SetProperty(InvoiceOpenAmountAfterOffsetProperty, value); }
        }

        private static PropertyInfo<decimal> CreditNoteOpenAmountAfterOffsetProperty = RegisterProperty<decimal>(p => p.CreditNoteOpenAmountAfterOffset);
        public decimal CreditNoteOpenAmountAfterOffset
        {
            get { return GetProperty(CreditNoteOpenAmountAfterOffsetProperty); }
            set { SetProperty(CreditNoteOpenAmountAfterOffsetProperty, value); }
        }

        private static PropertyInfo<decimal> AmountToOffsetProperty = RegisterProperty<decimal>(p => p.AmountToOffset);
        public decimal AmountToOffset
        {
            get { return GetProperty(AmountToOffsetProperty); }
            set
            {
                SetProperty(AmountToOffsetProperty, value);
                // The after-offset values are derived from the open amounts, so those must already
                // be set. For example, invoice open 100 and credit note open -60 with offset 60
                // give 40 and 0.
                InvoiceOpenAmountAfterOffset = InvoiceOpenAmount - value;
                // Adding, not subtracting, because a credit note's open amount is negative here
                // and the offset moves it toward zero.
                CreditNoteOpenAmountAfterOffset = CreditNoteOpenAmount + value;
            }
        }

        private static PropertyInfo<PODate> DateForOffsetProperty = RegisterProperty<PODate>(p => p.DateForOffset);
        /// <summary>
        /// Stored as a PODate but exposed as a DateTime, so the getter relies on PODate converting
        /// to DateTime and the setter wraps each value in a new PODate.
        /// </summary>
        public DateTime DateForOffset
        {
            get { return GetProperty(DateForOffsetProperty); }
            set { SetProperty(DateForOffsetProperty, new PODate(value)); }
        }

        public static OffsetCreditNoteWithInvoiceDialogObject Create(InvoiceSearchResultItem selectedCreditNote, InvoiceSearchResultItem selectedInvoice)
        {
            var model = Csla.DataPortal.Create<OffsetCreditNoteWithInvoiceDialogObject>();
            model.LoadData(selectedCreditNote, selectedInvoice);
            return model;
        }

        /// <summary>
        /// The open amounts are set before AmountToOffset because its setter derives the
        /// after-offset values from them.
        /// </summary>
        private void LoadData(InvoiceSearchResultItem selectedCreditNote, InvoiceSearchResultItem selectedInvoice)
        {
            using (BypassPropertyChecks)
            {
                CreditNoteItem = selectedCreditNote;
                InvoiceItem = selectedInvoice;
                InvoiceNumber = selectedInvoice.InvoiceNumber;
                InvoiceSellingPriceWithTax = selectedInvoice.SellingPriceWithTax;
                InvoiceOpenAmount = selectedInvoice.OffenerBetrag;
                CreditNoteNumber = selectedCreditNote.InvoiceNumber;
                CreditNoteSellingPriceWithTax = selectedCreditNote.SellingPriceWithTax;
                CreditNoteOpenAmount = selectedCreditNote.OffenerBetrag;
                DateForOffset = DateTime.Today;
                // Flips the credit note's negative open amount into a positive sum still available
                // to offset.
                var creditnoteOpenToPay = CreditNoteOpenAmount * -1;
                // The default offset is the smaller of the two open sums. Invoice 30 with credit
                // note -60 gives 30, leaving the invoice at 0 and the credit note at -30; invoice
                // 100 gives 60, leaving 40 and 0.
                if (InvoiceOpenAmount < creditnoteOpenToPay)
                {
                    AmountToOffset = InvoiceOpenAmount;
                }
                else
                {
                    AmountToOffset = creditnoteOpenToPay;
                }
            }
            // Rules were skipped while loading, so they are checked here to show broken values at
            // once. For example, a positive credit note open amount of 20 yields an offset of -20,
            // which breaks the minimum rule.
            BusinessRules.CheckRules();
        }

        /// <summary>
        /// Runs on the client and does only the base create work; the two items are not used here.
        /// </summary>
        [RunLocal]
        protected void DataPortal_Create(InvoiceSearchResultItem selectedCreditNote, InvoiceSearchResultItem selectedInvoice)
        {
            base.DataPortal_Create();
        }

        /// <summary>
        /// Both writes below run in one TransactionScope, so they commit or roll back together.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Insert()
        {
            // The second argument is the credit note's full amount minus its open amount, both
            // sign-flipped: a selling price of -100 with -60 open gives 100 - 60 = 40. It reads
            // the search item, not the copied dialog properties.
            CreditNote.ChangeUnclearedAmount(CreditNoteItem.PrimaryId, CreditNoteItem.SellingPriceWithTax * new decimal(-1) - CreditNoteItem.OffenerBetrag * new decimal(-1), AmountToOffset, DateForOffset);
            // Builds the invoice payment object and fills it with the offset amount and date, so
            // the invoice side is booked like a normal payment.
            var customerInvoice = BookPaymentOnInvoiceDialogObject.CreateDialogObject(InvoiceItem, true);
            customerInvoice.AmountToBook = AmountToOffset;
            customerInvoice.PaymentDate = DateForOffset;
            InvoiceFactory.BookPayment(customerInvoice);
        }

        protected override void AddBusinessRules()
        {
            // The offset may be zero but not negative.
            BusinessRules.AddRule(new MinValue<decimal>(AmountToOffsetProperty, 0));
            // The credit note may reach zero but must not turn positive, so the offset cannot
            // exceed what the credit note still has open.
            BusinessRules.AddRule(new MaxValue<decimal>(CreditNoteOpenAmountAfterOffsetProperty, 0));
            // The invoice may reach zero but must not go negative, so the offset cannot exceed the
            // invoice's open amount.
            BusinessRules.AddRule(new MinValue<decimal>(InvoiceOpenAmountAfterOffsetProperty, 0));
            base.AddBusinessRules();
        }
    }
}
