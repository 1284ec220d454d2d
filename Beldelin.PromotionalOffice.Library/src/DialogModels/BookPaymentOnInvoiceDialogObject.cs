/*
 * Backs a dialog for booking a payment against an invoice or an advanced invoice.
 * CreateDialogObject copies the figures from a search result and pre-fills the amount to book with
 * the open remainder. It can also load the invoice's assigned payment modes into a
 * PaymentModeInfoCollection, which then works out a due date and a discount split for each mode. A
 * business rule on AmountToBook reports an error when credit notes, earlier payments and the new
 * booking together exceed the total. The collection's SetInvoiceDate and SetInvoiceAmount only
 * update items already in it, so they run after the collection is filled.
 */
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.AdvancedInvoice;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;
using Beldelin.PromotionalOffice.Library.SearchModels.Invoice;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.DialogModels
{
    [Serializable]
    public class BookPaymentOnInvoiceDialogObject : DisposableBusinessBase<BookPaymentOnInvoiceDialogObject>
    {
        #region Business Methods

        private static readonly Csla.PropertyInfo<PrimaryReferenceType> InvoiceTypeProperty =
            RegisterProperty(p => p.InvoiceType);

        public PrimaryReferenceType InvoiceType
        {
            get => GetProperty(InvoiceTypeProperty);
            set => SetProperty(InvoiceTypeProperty, value);
        }

        private static readonly Csla.PropertyInfo<bool> CloseInvoiceAfterBookingProperty =
            RegisterProperty<bool>(p => p.CloseInvoiceAfterBooking);

        public bool CloseInvoiceAfterBooking
        {
            get => GetProperty(CloseInvoiceAfterBookingProperty);
            set => SetProperty(CloseInvoiceAfterBookingProperty, value);
        }

        private static readonly Csla.PropertyInfo<decimal> AmountToBookProperty =
            RegisterProperty<decimal>(p => p.AmountToBook);

        public decimal AmountToBook
        {
            get => GetProperty(AmountToBookProperty);
            set => SetProperty(AmountToBookProperty, value);
        }

        private static readonly Csla.PropertyInfo<DateTime> PaymentDateProperty =
            RegisterProperty(p => p.PaymentDate);

        public DateTime PaymentDate
        {
            get => GetProperty(PaymentDateProperty);
            set => SetProperty(PaymentDateProperty, value);
        }

        /// <summary>
        /// These figures are plain fields with private setters rather than registered properties.
        /// They are set once in CreateDialogObject, and changing them does not trigger rule checks.
        /// </summary>
        private long invoiceId;
        private string invoiceNumberFull;
        private decimal totalAmount;
        private decimal creditNoteAmount;
        private decimal alreadyPayedAmount;

        /// <summary>
        /// Resolves the translator on every read and uses the enum member's name as the language
        /// key.
        /// </summary>
        public string InvoiceTypeTranslated
        {
            get
            {
                var service = DefaultApplicationContext.Current.GetService<ITranslatorModule>();
                return service.GetLanguageString(InvoiceType.ToString());
            }
        }

        public decimal AlreadyPayedAmount
        {
            get => alreadyPayedAmount;
            private set => alreadyPayedAmount = value;
        }

        public decimal CreditNoteAmount
        {
            get => creditNoteAmount;
            private set => creditNoteAmount = value;
        }

        public decimal TotalAmount
        {
            get => totalAmount;
            private set => totalAmount = value;
        }

        public string InvoiceNumberFull
        {
            get => invoiceNumberFull;
            private set => invoiceNumberFull = value;
        }

        public long InvoiceId
        {
            get => invoiceId;
            private set => invoiceId = value;
        }

        public PaymentModeInfoCollection PaymentModeInfos { get; set; }

        /// <summary>
        /// The private constructor forces callers to create instances through CreateDialogObject.
        /// </summary>
        private BookPaymentOnInvoiceDialogObject()
        {
        }

        public static BookPaymentOnInvoiceDialogObject CreateDialogObject(InvoiceSearchResultItem invoiceSearchResultItem, bool withPaymentModes = true)
        {
            var dialogObject = new BookPaymentOnInvoiceDialogObject();
            dialogObject.InvoiceType = invoiceSearchResultItem.PrimaryReferenceType;
            dialogObject.InvoiceId = invoiceSearchResultItem.PrimaryId;
            dialogObject.InvoiceNumberFull = invoiceSearchResultItem.InvoiceNumber;
            dialogObject.TotalAmount = invoiceSearchResultItem.SellingPriceWithTax;
            // When the search result has no credit note amount, CreditNoteAmount keeps its default
            // of 0.
            if (invoiceSearchResultItem.CreditNoteAmountWithTax != null)
                dialogObject.CreditNoteAmount = invoiceSearchResultItem.CreditNoteAmountWithTax.Value;
            dialogObject.AlreadyPayedAmount = invoiceSearchResultItem.AlreadyPaid;
            // The amount fields are assigned above before this line because setting AmountToBook
            // runs CheckAmountRule, which reads them. Example: total 1,190.00, credit note 190.00
            // and already paid 300.00 give 700.00 to book.
            dialogObject.AmountToBook = dialogObject.TotalAmount - dialogObject.CreditNoteAmount - dialogObject.AlreadyPayedAmount;
            dialogObject.CloseInvoiceAfterBooking = false;
            dialogObject.PaymentDate = DateTime.Today;

            // When withPaymentModes is false, PaymentModeInfos is left unassigned by this method.
            if(withPaymentModes)
            {
                // Only the Invoice and AdvancedInvoice types load payment modes, and each fetches
                // the full object by id to read its assigned modes.
                if (dialogObject.InvoiceType == PrimaryReferenceType.Invoice)
                {
                    var invoice = Invoice.GetByPrimaryId(dialogObject.InvoiceId);
                    dialogObject.PaymentModeInfos = PaymentModeInfoCollection.Create<InvoicePaymentModeList, InvoicePaymentMode>(invoice.InvoicePaymentModes);
                }
                else if (dialogObject.InvoiceType == PrimaryReferenceType.AdvancedInvoice)
                {
                    var advancedInvoice = AdvancedInvoice.GetByPrimaryId(dialogObject.InvoiceId);
                    dialogObject.PaymentModeInfos = PaymentModeInfoCollection.Create<AdvancedInvoicePaymentModeList, AdvancedInvoicePaymentMode>(advancedInvoice.PaymentModeArray);
                }

                // Due dates count from the search result's insert date, and the cast requires
                // DateInsert to have a value. Discount amounts are based on the pre-filled
                // AmountToBook, not on any value edited later in the dialog.
                dialogObject.PaymentModeInfos.SetInvoiceDate((DateTime)invoiceSearchResultItem.DateInsert);
                dialogObject.PaymentModeInfos.SetInvoiceAmount(dialogObject.AmountToBook);
            }

            return dialogObject;
        }

        #endregion

        #region BusinessRules

        /// <summary>
        /// Checks that the booking does not push the invoice past its total.
        /// </summary>
        private class CheckAmountRule : Csla.Rules.BusinessRule
        {
            public CheckAmountRule(Csla.Core.IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<Csla.Core.IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(Csla.Rules.RuleContext context)
            {
                // Does nothing if the rule is attached to an object of another type.
                var target = context.Target as BookPaymentOnInvoiceDialogObject;
                if (target == null)
                {
                    return;
                }

                // Example: total 1,000, credit note 100, paid 200 and booking 750 sum to 1,050,
                // which is an error. A booking of 700 sums exactly to the total and passes,
                // because only a strictly higher sum fails.
                var aggregatedAmount = target.CreditNoteAmount + target.AlreadyPayedAmount + target.AmountToBook;
                if (target.TotalAmount < aggregatedAmount)
                {
                    // The message comes from the business-rules context's translator, not from the
                    // application context used by InvoiceTypeTranslated.
                    var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    var msg = translator.GetLanguageString("AmountToBookHigherThanOpenAmount");
                    context.AddErrorResult(PrimaryProperty, msg);
                }
            }
        }
        #endregion

        protected override void AddBusinessRules()
        {
            BusinessRules.AddRule(new CheckAmountRule(AmountToBookProperty));
        }
    }

    /// <summary>
    /// Per-mode payment information shown in the booking dialog, derived from an invoice's assigned
    /// payment modes.
    /// </summary>
    public class PaymentModeInfoCollection : DisposableBusinessListBase<PaymentModeInfoCollection, PaymentModeInfoItem>
    {
        /// <summary>
        /// The generic constraints let one factory take either the invoice or the advanced-invoice
        /// payment mode list. Each assigned mode becomes one info item, in enumeration order.
        /// </summary>
        public static PaymentModeInfoCollection Create<T, TC>(AssignedPaymentModeList<T, TC> assignedPaymentModeList)
            where T : AssignedPaymentModeList<T, TC>
            where TC : AssignedPaymentMode<TC>
        {
            var paymentModeInfoCollection = new PaymentModeInfoCollection();
            foreach (var paymentModeItem in assignedPaymentModeList)
                paymentModeInfoCollection.Add(PaymentModeInfoItem.Create(paymentModeItem));

            return paymentModeInfoCollection;
        }

        public void SetInvoiceDate(DateTime dateInsert)
        {
            foreach (var paymentModeInfoItem in this)
                paymentModeInfoItem.PaymentTargetDate = dateInsert.AddDays(paymentModeInfoItem.PaymentTarget);
        }

        public void SetInvoiceAmount(decimal amountToBook)
        {
            foreach (var paymentModeInfoItem in this)
            {
                // Skonto is a whole-number percentage. Example: 700.00 at 3 gives 21.00 discount
                // and 679.00 rest. At 333.50 and 3 percent the raw 10.005 rounds away from zero to
                // 10.01, where banker's rounding would give 10.00.
                paymentModeInfoItem.SkontoAmount = Math.Round(amountToBook * paymentModeInfoItem.Skonto / 100, 2, MidpointRounding.AwayFromZero);
                // RestAmount uses the rounded discount, so the discount and the rest always add up
                // to amountToBook exactly.
                paymentModeInfoItem.RestAmount = amountToBook - paymentModeInfoItem.SkontoAmount;
            }
        }
    }

    /// <summary>
    /// One payment mode's terms plus the due date and amounts derived from them by
    /// PaymentModeInfoCollection.
    /// </summary>
    public class PaymentModeInfoItem : DisposableBusinessBase<PaymentModeInfoItem>
    {
        private static readonly Csla.PropertyInfo<int> PaymentTargetProperty = RegisterProperty<int>(p => p.PaymentTarget);
        private static readonly Csla.PropertyInfo<byte> SkontoProperty = RegisterProperty<byte>(p => p.Skonto);
        private static readonly Csla.PropertyInfo<DateTime> PaymentTargetDateProperty = RegisterProperty(p => p.PaymentTargetDate);
        private static readonly Csla.PropertyInfo<decimal> SkontoAmountProperty = RegisterProperty(p => p.SkontoAmount);
        private static readonly Csla.PropertyInfo<decimal> RestAmountProperty = RegisterProperty(p => p.RestAmount);

        public PaymentModeInfoItem()
        {
            // Marks each item as a child of its collection.
            MarkAsChild();
        }
        
        public int PaymentTarget
        {
            get => GetProperty(PaymentTargetProperty);
            set => SetProperty(PaymentTargetProperty, value);
        }

        public byte Skonto
        {
            get => GetProperty(SkontoProperty);
            set => SetProperty(SkontoProperty, value);
        }

        public DateTime PaymentTargetDate
        {
            get => GetProperty(PaymentTargetDateProperty);
            set => SetProperty(PaymentTargetDateProperty, value);
        }

        public decimal SkontoAmount
        {
            get => GetProperty(SkontoAmountProperty);
            set => SetProperty(SkontoAmountProperty, value);
        }

        public decimal RestAmount
        {
            get => GetProperty(RestAmountProperty);
            set => SetProperty(RestAmountProperty, value);
        }

        /// <summary>
        /// Copies only the target days and the discount percentage. PaymentTargetDate, SkontoAmount
        /// and RestAmount keep their defaults until the collection's setters run.
        /// </summary>
        public static PaymentModeInfoItem Create<TC>(AssignedPaymentMode<TC> assignedPaymentModeItem)
           where TC : AssignedPaymentMode<TC>
        {
            return new PaymentModeInfoItem
            {
                PaymentTarget = assignedPaymentModeItem.PaymentTarget,
                Skonto = assignedPaymentModeItem.Skonto
            };
        }
    }
}
