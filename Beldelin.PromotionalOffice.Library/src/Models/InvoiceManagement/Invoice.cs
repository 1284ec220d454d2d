/*
 * Represents an invoice as a CSLA editable root object. It loads, computes and stores an invoice
 * together with its address, positions, payment modes, links to advance invoices and the indents
 * it bills. A load runs PrepareFetch, FetchObject and FetchChildren over one multi-result reader,
 * and PostFetch then applies the postal address language and the configured minimum date. An
 * insert recalculates the totals and writes the header; PostInsert saves the positions and
 * publishes an event, UpdateChildren links delivery notes and refreshes indents, and AfterInsert
 * raises indent totals and writes turnover rows. Storno turns a loaded invoice into an unsaved
 * cancelling copy that goes through the same insert path. Changes to positions, payment modes or
 * the invoice date recompute the prices or the payment due date.
 */
namespace Beldelin.PromotionalOffice.Library.Models.InvoiceManagement
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    using Csla.Data;
    using Csla.Rules;

    using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
    using Library.Helpers;
    using Library.Interfaces;
    using Library.Models.AdvancedInvoice;
    using Library.Models.Base;
    using Library.Models.Common;
    using Library.Models.Criterias;
    using Library.Models.Exceptions;
    using Library.Models.IndentManagement;
    using Library.Models.PersonManagement;
    using Library.Models.SettingsManagement;
    using Library.Models.StockManagement;
    using Library.SearchModels.DeliveryNote;
    using Library.SearchModels.Indent;
    using Library.TableEnums;

    using Beldelin.PromotionalOffice.Common;
    using Beldelin.PromotionalOffice.Common.Security;
    using Beldelin.PromotionalOffice.DataLayer;
    using Beldelin.PromotionalOffice.Module.Report;
    using Beldelin.PromotionalOffice.Module.Translator;
    using Beldelin.PromotionalOffice.ServiceBus;
    using Beldelin.PromotionalOffice.Servicebus.Messages;

    using Devart.Data.SqlServer;

    using Csla;

    /// <summary>
    /// Beinhaltet alle relevanten Informationen zu einer Rechnung.
    /// </summary>
    [Serializable]
    [ReportType(ReportType.InvoiceAbstract )]
    [ReportType(ReportType.Invoice )]
    [ReportType(ReportType.InvoiceWithoutFreeText )]
    public class Invoice : POTenderIndentInvoiceBase< Invoice >
                         , IOwner
    {
        #region class definitions
        /// <summary>
        ///   Checks that the invoice date is not earlier than the configured minimum date
        /// </summary>
        private class CheckMinimumDateRule : BusinessRule
        {
            /// <summary>
            /// AddCustomRules attaches this rule to InvoiceDateProperty, so CSLA runs it again
            /// whenever the invoice date changes.
            /// </summary>
            public CheckMinimumDateRule(Csla.Core.IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                // The primary property is the only input, so the rule context carries its current
                // value.
                InputProperties = new List<Csla.Core.IPropertyInfo> { PrimaryProperty };
            }

            /// <summary>
            /// Adds an error on the primary property when DateInsert lies before DateInsertMinimum.
            /// It does nothing when the target is not an Invoice or when no minimum is configured.
            /// </summary>
            protected override void Execute(RuleContext context)
            {
                var invoice = context.Target as Invoice;
                if (invoice == null)
                    return;
                
                // DateInsertMinimum is filled from the "Limits"/"MinimumInvoiceCreditNoteDate"
                // setting in DataPortal_Create, PostFetch and Storno. A null value means no lower
                // limit applies.
                if (invoice.DateInsertMinimum == null)
                    return;

                if (invoice.DateInsert < invoice.DateInsertMinimum.Value)
                {
                        // The error text comes from the translator service and has the minimum
                        // date inserted in the current culture's short date pattern ("d").
                        var translatorModule = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                        var message = translatorModule.GetLanguageStringFormat("MinimumInvoiceDate_0", invoice.DateInsertMinimum.Value.ToString("d"));
                        context.AddErrorResult(PrimaryProperty, message);
                }
            }
        }
        #endregion

        #region Property Definitions

        /// <summary>
        /// Object references to the adresses of the invoice.
        /// </summary>
        private static readonly PropertyInfo<InvoiceAddress> AddressProperty = RegisterProperty<InvoiceAddress>(p => p.Address, RelationshipTypes.Child);

        /// <summary>
        /// Sent as a VarChar(20) parameter on insert and read back by FetchObject.
        /// </summary>
        private static readonly PropertyInfo<string> DispatchSalesTaxProperty = RegisterProperty<string>(p => p.DispatchSalesTax);

        #region InvoicePaymentModes

        /// <summary>
        /// Child property. The InvoicePaymentModes getter creates it empty on first access, and
        /// FetchChildren loads it from the reader.
        /// </summary>
        private static readonly PropertyInfo<InvoicePaymentModeList> InvoicePaymentModesProperty = RegisterProperty<InvoicePaymentModeList>(p => p.InvoicePaymentModes, RelationshipTypes.Child);

        #endregion

        #region ExportNumber

        /// <summary>
        /// Only FetchObject sets this value, through the private setter.
        /// </summary>
        private static readonly PropertyInfo<string> ExportNumberProperty = RegisterProperty<string>(p => p.ExportNumber);

        #endregion

        #region PaymentDueDate

        /// <summary>
        /// Recomputed by CalculatePaymentDueDate whenever the invoice date or the payment modes
        /// change.
        /// </summary>
        private static readonly PropertyInfo<PODate> PaymentDueDateProperty = RegisterProperty<PODate>(p => p.PaymentDueDate);

        #endregion

        #region DateInsertMinimum

        /// <summary>
        /// Neither PrepareInsert nor PrepareUpdate writes this value. It is reloaded from the
        /// settings on create, after fetch and in Storno.
        /// </summary>
        private static readonly PropertyInfo<DateTime?> DateInsertMinimumProperty = RegisterProperty<DateTime?>(p => p.DateInsertMinimum);

        #endregion

        #region AlternatePaymentDebitorNumber

        /// <summary>
        /// Nullable: PrepareInsert sends DBNull when no value is set.
        /// </summary>
        private static readonly PropertyInfo<long?> AlternatePaymentDebitorNumberProperty = RegisterProperty<long?>(p => p.AlternatePaymentDebitorNumber);

        #endregion

        #region AlternatePaymentDebitorSalesTax

        private static readonly PropertyInfo<string> AlternatePaymentDebitorSalesTaxProperty = RegisterProperty<string>(p => p.AlternatePaymentDebitorSalesTaxNumber);

        #endregion

        #region InvoiceNumberPrefix

        private static readonly PropertyInfo<string> InvoiceNumberPrefixProperty = RegisterProperty<string>(p => p.InvoiceNumberPrefix);

        #endregion

        #region HasBeenPrinted

        private static readonly PropertyInfo<bool> HasBeenPrintedProperty = RegisterProperty<bool>(p => p.HasBeenPrinted);

        #endregion

        #region InvoiceNumber

        /// <summary>
        /// Zero means the invoice has no number yet. InvoiceNumberString then shows a translated
        /// preview text, and Storno resets the number to zero on the cancelling copy.
        /// </summary>
        private static readonly PropertyInfo<long> InvoiceNumberProperty = RegisterProperty<long>(p => p.InvoiceNumber);

        #endregion

        #region InvoiceNumberSuffix

        private static readonly PropertyInfo<string> InvoiceNumberSuffixProperty = RegisterProperty<string>(p => p.InvoiceNumberSuffix);

        #endregion

        #region StorageLocationId

        private static readonly PropertyInfo<int> StorageLocationIdProperty = RegisterProperty<int>(p => p.StorageLocationId);

        #endregion

        #region InvoicePositions

        /// <summary>
        /// Child list of positions. Every total in this class (SellingPrice, BuyingPrice, the tax
        /// groups) is derived from it.
        /// </summary>
        private static readonly PropertyInfo<InvoicePositionList> InvoicePositionsProperty = RegisterProperty<InvoicePositionList>(p => p.InvoicePositions, RelationshipTypes.Child);

        #endregion

        /// <summary>
        /// Subtracted from the gross total in OffenerBetrag.
        /// </summary>
        private static readonly PropertyInfo<decimal> BereitsBezahltProperty = RegisterProperty<decimal>(p => p.BereitsBezahlt);

        private static readonly PropertyInfo<decimal> GutschriftSummeProperty = RegisterProperty<decimal>(p => p.GutschriftSumme);

        /// <summary>
        /// Gross credit note total. Any non-zero value blocks Storno, and the value is subtracted
        /// in OffenerBetrag.
        /// </summary>
        private static readonly PropertyInfo<decimal> GutschriftSummeBruttoProperty = RegisterProperty<decimal>(p => p.GutschriftSummeBrutto);

        /// <summary>
        /// Gross total: the rounded net sum of the positions plus the rounded tax groups, set by
        /// CalculateSellingPrice.
        /// </summary>
        private static readonly PropertyInfo<decimal> SellingPriceWithTaxProperty = RegisterProperty<decimal>(p => p.SellingPriceWithTax);

        /// <summary>
        /// True only on a cancelling invoice produced by Storno.
        /// </summary>
        private static readonly PropertyInfo<bool> IsStornoProperty = RegisterProperty<bool>(p => p.IsStorno);

        private static readonly PropertyInfo<string> StornoInvoiceNumberStringProperty = RegisterProperty<string>(p => p.StornoInvoiceNumberString);

        /// <summary>
        /// On a cancelling copy this holds the original invoice's id. On the original it is set to
        /// the cancelling invoice's id in UpdateChildren.
        /// </summary>
        private static readonly PropertyInfo<long> StornoInvoiceIdProperty = RegisterProperty<long>(p => p.StornoInvoiceId);

        /// <summary>
        /// Registered so that SetLinkAdvancedInvoiceList can raise a change notification. The
        /// property value itself is computed and never stored.
        /// </summary>
        private static readonly PropertyInfo<decimal> SellingPriceWithTaxAndAdvancedInvoiceProperty = RegisterProperty<decimal>(p => p.SellingPriceWithTaxAndAdvancedInvoice);

        private static readonly PropertyInfo<PODate> InvoiceDateProperty = RegisterProperty<PODate>(p => p.InvoiceDate);
        #endregion

        #region private Datafields

        /// <summary>
        /// Set only in FetchObject and exposed read-only through ExportDate.
        /// </summary>
        private SmartDate exportDate;

        /// <summary>
        /// Makes Dispose release the positions only once.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// Ids of the delivery notes billed by this invoice. They come from the stored string or
        /// from a search in PostFetch, and UpdateChildren relinks them after a new invoice is
        /// saved.
        /// </summary>
        private List<long> lieferscheinIdsList = new List<long>();

        /// <summary>
        /// FetchChildren replaces this list outright, while SetLinkAdvancedInvoiceList only swaps
        /// its contents.
        /// </summary>
        private LinkInvoiceAdvancedInvoiceList myLinkInvoiceAdvancedInvoiceList = LinkInvoiceAdvancedInvoiceList.CreateList();

        /// <summary>
        /// Candidate expense positions. InsertExpensesFromPossibleExpensesList consumes them and
        /// then replaces the list with an empty one.
        /// </summary>
        private InvoiceCostAssignList possibleInvoiceExpenses = new InvoiceCostAssignList();

        /// <summary>
        /// Indents billed by this invoice. This list drives the indent total updates in
        /// AfterInsert, the advance invoice search and the indent refresh in UpdateChildren.
        /// </summary>
        private IndentNumberList indentNumbers = IndentNumberList.CreateNewList();

        /// <summary>
        /// Plain field with no managed property, so replacing it raises no change notification.
        /// </summary>
        private PossibleInvoicePaymentModeIndentList _possibleInvoicePaymentModeIndents = new PossibleInvoicePaymentModeIndentList();

        #endregion

        #region additional Options
        /// <summary>
        /// Gets Ths invoice adress
        /// </summary>
        public InvoiceAddress Address
        {
            get
            {
                // Creates an empty address on first access when none was loaded, so the XML
                // salutation properties always have an Address to read.
                if (!FieldManager.FieldExists(AddressProperty))
                {
                    LoadProperty(AddressProperty, InvoiceAddress.Create());
                }

                return GetProperty(AddressProperty);
            }
        }
        #endregion

        #region Public properties
        #region IndentNumber
        /// <summary>
        /// Plain field rather than a managed property, so FieldManager.UpdateChildren does not save
        /// it. UpdateChildren saves it explicitly, and only for a new invoice.
        /// </summary>
        public IndentNumberList IndentNumbers
        {
            get { return indentNumbers; }
            set { indentNumbers = value; }
        }
        #endregion

        /// <summary>
        /// Steuerwert des Versands (internes Feld).
        /// </summary>
        public string DispatchSalesTax
        {
            get { return GetProperty(Invoice.DispatchSalesTaxProperty); }
            set { SetProperty(Invoice.DispatchSalesTaxProperty, value); }
        }

        public InvoicePaymentModeList InvoicePaymentModes
        {
            get
            {
                // Creates an empty assigned-payment-mode list on first access when FetchChildren
                // has not loaded one.
                if (!FieldManager.FieldExists(InvoicePaymentModesProperty))
                {
                    LoadProperty(InvoicePaymentModesProperty, AssignedPaymentModeList<InvoicePaymentModeList, InvoicePaymentMode>.NewAssignedPaymentModeList());
                }

                return GetProperty(InvoicePaymentModesProperty);
            }
        }


        /// <summary>
        /// Gets or sets ExportNumber
        /// </summary>
        public string ExportNumber
        {
            get
            {
                return GetProperty(ExportNumberProperty);
            }

            // Private setter: only FetchObject assigns the export number.
            private set
            {
                SetProperty(ExportNumberProperty, value);
            }
        }

        public PODate PaymentDueDate
        {
            get
            {
                return GetProperty(PaymentDueDateProperty);
            }

            set
            {
                SetProperty(PaymentDueDateProperty, value);
            }
        }

        public DateTime? DateInsertMinimum
        {
            get
            {
                return GetProperty(DateInsertMinimumProperty);
            }

            set
            {
                SetProperty(DateInsertMinimumProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets AlternatePaymentDebitorNumber
        /// </summary>
        public long? AlternatePaymentDebitorNumber
        {
            get
            {
                return GetProperty(AlternatePaymentDebitorNumberProperty);
            }

            set
            {
                SetProperty(AlternatePaymentDebitorNumberProperty, value);
            }
        }

        public string AlternatePaymentDebitorSalesTaxNumber
        {
            get
            {
                return GetProperty(AlternatePaymentDebitorSalesTaxProperty);
            }

            set
            {
                SetProperty(AlternatePaymentDebitorSalesTaxProperty, value);
            }
        }

        public string InvoiceNumberPrefix
        {
            get { return GetProperty(Invoice.InvoiceNumberPrefixProperty); }
            set { SetProperty(Invoice.InvoiceNumberPrefixProperty, value); }
        }

        public bool HasBeenPrinted
        {
            get { return GetProperty(Invoice.HasBeenPrintedProperty); }
            set { SetProperty(Invoice.HasBeenPrintedProperty, value); }
        }

        /// <summary>
        /// Rechnungsnummer.
        /// </summary>
        public long InvoiceNumber
        {
            get { return GetProperty(Invoice.InvoiceNumberProperty); }
            // Set from the database in FetchObject and reset to 0 by Storno. PrepareInsert sends
            // no number parameter.
            private set { SetProperty(Invoice.InvoiceNumberProperty, value); }
        }

        public string InvoiceNumberSuffix
        {
            get { return GetProperty(Invoice.InvoiceNumberSuffixProperty); }
            set { SetProperty(Invoice.InvoiceNumberSuffixProperty, value); }
        }

        /// <summary>
        /// Interne Id der Lagerstelle
        /// </summary>
        public override int StorageLocationId
        {
            get { return GetProperty(Invoice.StorageLocationIdProperty); }
            // Once the invoice has positions, the setter ignores new values without any error.
            // With no positions yet, the InvoicePositions getter creates an empty list and the
            // value is stored.
            set
            {
                if (InvoicePositions.Count != 0)
                   return;

                SetProperty(Invoice.StorageLocationIdProperty, value);
            }
        }

        /// <summary>
        /// Liste der Rechnungspositionen.
        /// </summary>
        public InvoicePositionList InvoicePositions
        {
            get
            {
                if (!FieldManager.FieldExists(InvoicePositionsProperty))
                {
                    // A new invoice starts with an empty list. FetchChildren replaces it with the
                    // fetched positions.
                    LoadProperty(InvoicePositionsProperty, InvoicePositionList.GetNewList());
                }

                return GetProperty(InvoicePositionsProperty);
            }
        }

        public decimal BereitsBezahlt
        {
            get { return GetProperty(BereitsBezahltProperty); }
            set { SetProperty(BereitsBezahltProperty, value); }
        }

        public decimal GutschriftSumme
        {
            get { return GetProperty(GutschriftSummeProperty); }
            set { SetProperty(GutschriftSummeProperty, value); }
        }

        public decimal GutschriftSummeBrutto
        {
            get { return GetProperty(GutschriftSummeBruttoProperty); }
            set { SetProperty(GutschriftSummeBruttoProperty, value); }
        }

        /// <summary>
        /// Internes Feld für den Verkaufspreis inklusive Mehrwertsteuer.
        /// </summary>
        public decimal SellingPriceWithTax
        {
            get { return GetProperty(Invoice.SellingPriceWithTaxProperty); }
            // Private setter: assigned by FetchObject and CalculateSellingPrice.
            private set { SetProperty(Invoice.SellingPriceWithTaxProperty, value); }
        }

        public bool IsStorno
        {
            get { return GetProperty(Invoice.IsStornoProperty); }
            private set { SetProperty(Invoice.IsStornoProperty, value); }
        }

        public string StornoInvoiceNumberString
        {
            get { return GetProperty(Invoice.StornoInvoiceNumberStringProperty); }
            private set { SetProperty(Invoice.StornoInvoiceNumberStringProperty, value); }
        }

        public long StornoInvoiceId
        {
            get { return GetProperty(Invoice.StornoInvoiceIdProperty); }
            private set { SetProperty(Invoice.StornoInvoiceIdProperty, value); }
        }

        public decimal SellingPriceWithTaxAndAdvancedInvoice
        {
            // Gross total minus the gross amount already covered by linked advance invoices, e.g.
            // 1190 - 595 = 595.
            get { return SellingPriceWithTax - this.MyLinkInvoiceAdvancedInvoiceList.UsedSellingPriceWithTaxTotal; }
        }

        public override SmartDate DateInsertSmartDate
        {
            // Maps the base class's SmartDate date onto InvoiceDate by casting through DateTime in
            // both directions, so base code that reads or writes DateInsertSmartDate works on
            // InvoiceDate.
            get { return new SmartDate((DateTime)this.InvoiceDate); }
            set { this.InvoiceDate = new PODate((DateTime)value); }
        }

        /// <summary>
        /// Gets or sets InvoiceDate
        /// </summary>
        public PODate InvoiceDate
        {
            get
            {
                return GetProperty(InvoiceDateProperty);
            }

            set
            {
                SetProperty(InvoiceDateProperty, value);
            }
        }


        //Calculated fields

        public long InvoiceId
        {
            // Alias of PrimaryId. The Storno timestamp check and OwnerId use it.
            get { return PrimaryId; }
        }

        /// <summary>
        /// Gets the total of the details of the link advanced invoice list
        /// </summary>
        public decimal BruttoTotalAdvancedInvoiceValues
        {
            get
            {
                // Adds the net used amount and the tax-only amount of every link, then rounds
                // once. Math.Round without a mode uses banker's rounding, e.g. 100.00 + 19.005 =
                // 119.005 becomes 119.00.
                decimal returnvalue = 0;
                foreach (LinkInvoiceAdvancedInvoice linkInvoiceAdvancedInvoice in MyLinkInvoiceAdvancedInvoiceList)
                {
                    returnvalue += linkInvoiceAdvancedInvoice.UsedSellingPrice;
                    returnvalue += linkInvoiceAdvancedInvoice.UsedSellingPriceMwStOnly;
                }

                return Math.Round(returnvalue, 2);
            }
        }

        public decimal NettoTotalAdvancedInvoiceValues
        {
            get
            {
                // Net part only: the sum of UsedSellingPrice over all links, rounded once with
                // banker's rounding.
                decimal returnvalue = 0;
                foreach (LinkInvoiceAdvancedInvoice linkInvoiceAdvancedInvoice in MyLinkInvoiceAdvancedInvoiceList)
                {
                    returnvalue += linkInvoiceAdvancedInvoice.UsedSellingPrice;
                }

                return Math.Round(returnvalue, 2);
            }
        }

        /// <summary>
        /// Gets the string representation of the invoice number
        /// </summary>
        public string InvoiceNumberString
        {
            get 
            {
                // An invoice without a number (new, or a cancelling copy before saving) shows the
                // translated "Preview" text in the customer's language.
                if (this.InvoiceNumber == 0)
                {
                    var translatorModule = DefaultApplicationContext.Current.GetService<ITranslatorModule>();
                    return translatorModule.GetLanguageString("Preview", CustomerLanguageId);
                }

                // Prefix, number and suffix are joined and trimmed. For example "RE", 1234 and
                // "-A" give "RE1234-A", and a null part adds nothing.
                return string.Format("{0}{1}{2}", this.InvoiceNumberPrefix, this.InvoiceNumber, this.InvoiceNumberSuffix).Trim();
            }
        }

        /// <summary>
        /// Gets the margin of this entity round to 2 decimals
        /// </summary>
        public decimal Margin
        {
            // Margin rounded to two decimals by the shared Calculation helper, from the net
            // SellingPrice and BuyingPrice.
            get { return Calculation.GetMarginWith2Decimals(SellingPrice,BuyingPrice); }
        }

        /// <summary>
        /// Gets the margin in Euro of this entity
        /// </summary>
        public decimal MarginEuro
        {
            // Absolute margin as net selling price minus buying price, e.g. 500 - 320 = 180.
            get { return SellingPrice - BuyingPrice; }
        }

        /// <summary>
        /// Gets the margin in percent of this entity
        /// </summary>
        public decimal MarginPercent
        {
            get { return Calculation.GetMarginPercent(SellingPrice, BuyingPrice); }
        }

        /// <summary>
        /// Gets descritpion of the payment modes as a string directly from the textes
        /// </summary>
        public string InvoicePaymentModeString
        {
            // Delegates to the payment mode list's own ToString.
            get { return this.InvoicePaymentModes.ToString(); }
        }

        /// <summary>
        /// Gets the total price over all position.
        /// </summary>
        public decimal GetPrice
        {
            // The same position sum that CalculateSellingPrice uses, but without rounding.
            get { return this.InvoicePositions.SellingPrice; }
        }
        #endregion

        #region IPostable Member

        public PrimaryReferenceType PostPrimaryReferenceType
        {
            get
            {
                // Postings made for an invoice are booked on the customer, and PostTargetId
                // supplies the customer id.
                return PrimaryReferenceType.Customer;
            }
        }

        public long PostTargetId
        {
            get
            {
                return CustomerId;
            }
        }

        #endregion

        public decimal OffenerBetrag
        {
            get 
            {
                // Cancelling invoices, cancelled originals and closed invoices have no open
                // amount.
                if (this.IsStorno || this.StornoInvoiceId != 0 || this.IsClosed)
                    return 0;

                // For example, 1190 gross - 119 credit notes - 500 paid - 200 advance used = 371.
                // The result can become negative.
                return this.SellingPriceWithTax - this.GutschriftSummeBrutto - this.BereitsBezahlt - this.MyLinkInvoiceAdvancedInvoiceList.UsedSellingPriceWithTaxTotal; 
            }
        }

        /// <summary>
        /// Gets the sale tax values grouped by sale tax percent
        /// </summary>
        [Bindable(BindableSupport.Yes)]
        public SaleTaxValueList SaleTaxValueList
        {
            // Recomputed from the positions on every read; nothing is cached.
            get { return GetSaleSaleTaxValueList(); }
        }

        public PrimaryReferenceType ReferenceType
        {
            get { return PrimaryReferenceType.Invoice; }
        }

        /// <summary>
        /// Groups positions with active sales tax by SalePercent. Each group's Value collects the
        /// unrounded tax and its Price collects the net amount. Only Value is rounded at the end,
        /// away from zero. Positions without active tax are left out entirely.
        /// </summary>
        private SaleTaxValueList GetSaleSaleTaxValueList()
        {
            var saleTaxValues = new SaleTaxValueList();

            foreach (InvoicePosition invoicePosition in InvoicePositions)
            {
                if (!invoicePosition.SaleTaxIsActiv)
                    continue;

                // The first position at a given rate creates that rate's group with zero values.
                if (!saleTaxValues.Contains(invoicePosition.SalePercent))
                    saleTaxValues.Add(invoicePosition.SalePercent, 0m, 0m);

                // Example at 19%: positions of 10.05 and 20.10 add 1.9095 and 3.819, so Value
                // reaches 5.7285 and Price reaches 30.15.
                saleTaxValues[invoicePosition.SalePercent].Value += invoicePosition.SellingPrice * invoicePosition.SalePercent / 100m;
                saleTaxValues[invoicePosition.SalePercent].Price += invoicePosition.SellingPrice;
            }

            foreach (SaleTaxValue saleTaxValue in saleTaxValues)
            {
                // Each rate is rounded on its own, so 5.7285 becomes 5.73. CalculateSellingPrice
                // adds up these already rounded values.
                saleTaxValue.Value = Math.Round(saleTaxValue.Value, 2, MidpointRounding.AwayFromZero);
            }

            return saleTaxValues;
        }

        internal List<long> LieferscheinIdsList
        {
            get { return lieferscheinIdsList; }
        }

        /// <summary>
        /// Serialized form of the delivery note ids. PrepareInsert stores it and FetchObject reads
        /// it back through the setter.
        /// </summary>
        internal string LieferscheinIdsString
        {
            get
            {
                var ids = new ArrayList();
                ids.AddRange(lieferscheinIdsList);
                return StringHelper.CreateFromArray(ids);
            }

            set
            {
                // A null or empty string keeps the current list unchanged instead of clearing it.
                if (string.IsNullOrEmpty(value))
                    return;

                var rows = StringHelper.GetArray(value, 1);
                // A non-empty string replaces the list. Only the first column of each row is read
                // and converted with Convert.ToInt64.
                lieferscheinIdsList = new List<long>();

                foreach (ArrayList row in rows)
                {
                    lieferscheinIdsList.Add(Convert.ToInt64(row[0]));
                }
            }
        }

        /// <summary>
        /// Gibt den verfügbaren LinkInvoiceAdvanceList
        /// </summary>
        public LinkInvoiceAdvancedInvoiceList MyLinkInvoiceAdvancedInvoiceList
        {
            // Read-only reference. Callers change the links through SetLinkAdvancedInvoiceList or
            // through the list itself.
            get { return myLinkInvoiceAdvancedInvoiceList; }
        }

        /// <summary>
        /// Gibt die möglichen Rechnungsnebenkosten der Rechnung
        /// </summary>
        public InvoiceCostAssignList PossibleInvoiceExpenses
        {
            get { return possibleInvoiceExpenses; }
        }

        #region XML Properties

        public string ContactPersonReportSalutation
        {
            get
            {
                // Built from Address.PostAddress. The Address getter creates an empty address if
                // none was loaded.
                return
                    StringHelper.CreateReportSalutation(
                                                        Address.PostAddress.Salutation
                                                        , Address.PostAddress.LastName
                                                        , Address.PostAddress.Gender
                                                        , Address.PostAddress.AlternativeSalutation
                                                        , Address.PostAddress.Language);
            }
        }

        public string ContactPersonReportAddressSalutation
        {
            get
            {
                return
                    StringHelper.CreateReportAddressSalutation(
                                                               Address.PostAddress.Salutation
                                                               , Address.PostAddress.FirstName
                                                               , Address.PostAddress.LastName
                                                               , Address.PostAddress.Language);
            }
        }

        public string ContactPersonName
        {
            get
            {
                return StringHelper.CreateFullNameWithoutComma(
                                                               Address.PostAddress.FirstName
                                                               , Address.PostAddress.LastName);
            }
        }

        public string ShortMonthString
        {
            get
            {
                // Month number as plain text without padding, e.g. 3 gives "3".
                var month = UpdateTime.Month.ToString();
                if (month.StartsWith("0"))
                {
                    month = month.Substring(1);
                }

                return month;
            }
        }

        public string SellingPriceXML
        {
            get
            {
                // en-US culture with "F2" always gives a dot and two decimals, whatever the
                // current culture, e.g. 1234.5 gives "1234.50".
                var format = new CultureInfo("en-US");
                return SellingPrice.ToString("F2", format);
            }
        }
        public string SellingPriceWithTaxXML
        {
            get
            {
                var format = new CultureInfo("en-US");
                return SellingPriceWithTax.ToString("F2", format);
            }
        }
        public string BuyingPriceXML
        {
            get
            {
                var format = new CultureInfo("en-US");
                return BuyingPrice.ToString("F2", format);
            }
        }

        public string TaxValueXML
        {
            get
            {
                var format = new CultureInfo("en-US");
                // Tax amount taken as gross minus net, formatted the same way as the other XML
                // prices.
                return (SellingPriceWithTax - SellingPrice).ToString("F2", format);
            }
        }

        public string InvoiceNumberXML
        {
            // The order is prefix, number, suffix, the same as InvoiceNumberString.
            get { return string.Format( "{0}{1}{2}"
                                      ,InvoiceNumberPrefix
                                      ,InvoiceNumber
                                      ,InvoiceNumberSuffix); }
        }

        public string ShortYearString
        {
            get
            {
                var year = UpdateTime.Year.ToString();
                // Only the last digit of the year, e.g. a year ending in 7 gives "7".
                return year.Substring(year.Length - 1, 1);
            }
        }
        /// <summary>
        /// Gets IndentNUmber for backwards compatibility
        /// </summary>
        public string IndentNumberXML
        {
            get
            {
                // Gives a value only when exactly one indent is linked; with none or several it
                // gives an empty string.
                if (indentNumbers.Count == 1)
                    return indentNumbers[0].IndentNumber;
                else
                    return "";
            }
        }

        public string ShortDate
        {
            get
            {
                var returnDate = "";

                // Day, month and year are appended without separators or zero padding, so day 5 in
                // month 3 gives "53" followed by the four-digit year.
                returnDate += this.UpdateTimeSmartDate.Date.Day;
                returnDate += this.UpdateTimeSmartDate.Date.Month;
                returnDate += this.UpdateTimeSmartDate.Date.Year;

                return returnDate;
            }
        }
        #endregion

        #region XML Properties 2

        /// <summary>
        ///   Gets the full Day Number in XML 
        /// </summary>
        public string XMLInsertDateDay
        {
            get
            {
                var postTime = this.DateInsert;
                // "dd" always gives two digits, e.g. day 5 gives "05".
                return postTime.Date.ToString("dd", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        ///   Gets the Single Day Number in XML 
        /// </summary>
        public string XMLInsertDateDaySingle
        {
            get
            {
                var postTime = this.DateInsert;
                // "%d" gives the day without padding, e.g. "5". The "%" makes the single letter a
                // custom specifier instead of the standard short date pattern.
                return postTime.Date.ToString("%d", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        ///   Gets the full Month Number in XML 
        /// </summary>
        public string XMLInsertDateMonth
        {
            get
            {
                var postTime = this.DateInsert;
                // "MM" always gives two digits, e.g. month 3 gives "03".
                return postTime.Date.ToString("MM", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        ///   Gets the Single Month Number in XML 
        /// </summary>
        public string XMLInsertDateMonthSingle
        {
            get
            {
                var postTime = this.DateInsert;
                // "%M" gives the month without padding, e.g. "3". The "%" keeps the single letter
                // from being read as a standard format.
                return postTime.Date.ToString("%M", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        ///   Gets the two digit year in XML 
        /// </summary>
        public string XMLInsertDateYear
        {
            get
            {
                var postTime = this.DateInsert;
                // "yy" gives the year modulo 100 padded to two digits, e.g. "07".
                return postTime.Date.ToString("yy", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        ///   Gets the two digit single year in XML 
        /// </summary>
        public string XMLInsertDateYearSingle
        {
            get
            {
                var postTime = this.DateInsert;
                // "%y" gives the year modulo 100 without padding, e.g. "7" for a year ending in
                // 07.
                return postTime.Date.ToString("%y", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        ///   Gets the four digit year in XML 
        /// </summary>
        public string XMLInsertDateYearFull
        {
            get
            {
                var postTime = this.DateInsert;
                // "yyyy" gives the full four-digit year using the invariant culture.
                return postTime.Date.ToString("yyyy", CultureInfo.InvariantCulture);
            }
        }
        #endregion

        #region Export and Owner

        public SmartDate ExportDate
        {
            // Comes from the fetched row only. Export marking goes through MarkAsExported and
            // MarkAsQueued, not through this property.
            get { return exportDate; }
        }

        public PrimaryReferenceType OwnerType
        {
            get { return PrimaryReferenceType.Invoice; }
        }

        public long OwnerId
        {
            // Same value as InvoiceId and PrimaryId.
            get { return InvoiceId; }
        }

        public PossibleInvoicePaymentModeIndentList PossibleInvoicePaymentModeIndents
        {
            get { return _possibleInvoicePaymentModeIndents; }
            set { _possibleInvoicePaymentModeIndents = value; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Private, so instances come only from NewInvoice through the data portal or from fetch
        /// methods.
        /// </summary>
        private Invoice()
            : base(false)
        {
        }


        #endregion

        #region PORootObject

        /// <summary>
        /// Adds three rules to the base rules: a storage location must be chosen, the invoice date
        /// must not be before the configured minimum, and a number range must be chosen.
        /// </summary>
        protected override void AddCustomRules()
        {
            base.AddCustomRules();
            BusinessRules.AddRule(new NotZeroRule(StorageLocationIdProperty, "PleaseSelectAStorageLocation"));
            BusinessRules.AddRule(new CheckMinimumDateRule(Invoice.InvoiceDateProperty));
            BusinessRules.AddRule(new NotEmptyGuidRule(Invoice.NumberRangeIdProperty, "PleaseSelectANumberRange"));
        }
        
        [Csla.TransactionalAttribute( Csla.TransactionalTypes.TransactionScope )]
        new public Invoice Save()
        {
            // CSLA's Save returns a new instance after the data portal round trip. This one is
            // then replaced again by a fresh fetch.
            var savedInvoice = base.Save();

            // calls GetById again also for adding the AdvancedInvoices to the list
            savedInvoice = POSwitchBase< Invoice >.GetByPrimaryId( savedInvoice.PrimaryId );

            // Callers must continue with the returned object, because the instance Save was called
            // on no longer reflects the stored state.
            return savedInvoice;
        }
        #region New Invoice Creation
        /// <summary>
        /// Creates an instance of a new Invoice
        /// </summary>
        /// <returns>Gibt die Invoice Instanz zurück</returns>
        public static Invoice NewInvoice()
        {
            // Runs DataPortal_Create below.
            return DataPortal.Create< Invoice >();
        }

        #endregion

        /// <summary>
        /// RunLocal keeps creation on the client, so reading the settings and running the rules
        /// needs no server round trip.
        /// </summary>
        [RunLocal]
        protected void DataPortal_Create()
        {
            var settings = POSettings.GetSettingObject();

            // A null minimum date turns CheckMinimumDateRule into a no-op.
            DateInsertMinimum = settings.GetSettingNullableDate("Limits", "MinimumInvoiceCreditNoteDate");

            // Checks the rules right after creation, so an unset storage location and number range
            // appear as broken rules at once.
            BusinessRules.CheckRules();
        }
        #endregion

        #region Get
        #region Fetch
        protected override void PrepareFetch( Devart.Data.SqlServer.SqlCommand cm
                                            , Models.Criterias.GetByIdCriteria criteria)
        {
            // Prepares the detail command and passes only the invoice id. Every result set that
            // FetchChildren reads comes from this one command.
            SQLInvoice.GetDetailById.PrepareSqlCommand(cm);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_GetDetailsByIdParameter.InvoiceId), criteria.PrimaryId);
        }

        /// <summary>
        ///   Fetches the data from a safe data reader and writes it into the object fields. in a slim version, so transactions can be ignored
        /// </summary>
        /// <param name="dr">the reader to be fetched from</param>
        protected override void FetchObject(SafeDataReader dr)
        {
            // BypassPropertyChecks lets the setters below skip authorization and rule checks while
            // the fetched values are loaded.
            using (BypassPropertyChecks)
            {
                AgentFirstName = dr.GetString(InvoiceColumns.AgentFirstName.ToString());
                AgentId = dr.GetInt64(InvoiceColumns.AgentId.ToString());
                AgentLanguageId = Language.GetLanguage(dr.GetString(InvoiceColumns.AgentLanguage.ToString()));
                AgentLastName = dr.GetString(InvoiceColumns.AgentLastName.ToString());
                BuyingPrice = dr.GetDecimal(InvoiceColumns.BuyingPrice.ToString());
                CreatorFirstName = dr.GetString(InvoiceColumns.CreatorFirstName.ToString());
                CreatorId = dr.GetInt64(InvoiceColumns.CreatorId.ToString());
                CreatorLastName = dr.GetString(InvoiceColumns.CreatorLastName.ToString());
                CustomerCreditTotal = dr.GetDecimal(InvoiceColumns.CustomerCreditTotal.ToString());
                CustomerCurrencyId = dr.GetInt64("CustomerCurrencyId");
                CustomerCurrencyFactor = dr.GetDecimal("CustomerCurrencyFactor");
                CustomerId = dr.GetInt64(InvoiceColumns.CustomerId.ToString());
                CustomerLanguageId = Language.GetLanguage(dr.GetString(InvoiceColumns.CustomerLanguage.ToString()));
                CustomerName = dr.GetString(InvoiceColumns.CustomerName.ToString());
                CustomerNameAffex = dr.GetString(InvoiceColumns.CustomerNameAffex.ToString());
                CustomerWarning = dr.GetString("CustomerWarning");
                CustomerNotice = dr.GetString("CustomerNotice");
                CustomerText = dr.GetString(InvoiceColumns.CustomerText.ToString());
                DebitorNumber = dr.GetInt64(InvoiceColumns.DebitorNumber.ToString());
                DeliveryTermDescription = dr.GetString(InvoiceColumns.Description.ToString());
                // The cast handles a null column because SafeDataReader.GetValue returns null for
                // a database null.
                DeliveryTermId = (long?)dr.GetValue(InvoiceColumns.DeliveryTermId.ToString());
                DeliveryTermShow = dr.GetString(InvoiceColumns.Show.ToString());
                // The dispatch type description is not read from the row; it always starts empty
                // after a fetch.
                DispatchTypeDescription = string.Empty;
                DispatchTypeId = dr.GetInt64(InvoiceColumns.DispatchTypeId.ToString());
                EMailContactDetailId = dr.GetInt64(InvoiceColumns.EMailContactDetailId.ToString());
                EMailValue = dr.GetString(InvoiceColumns.EMailValue.ToString());
                FaxContactDetailId = dr.GetInt64(InvoiceColumns.FaxContactDetailId.ToString());
                FaxValue = dr.GetString(InvoiceColumns.FaxValue.ToString());
                FooterText = dr.GetString(InvoiceColumns.FooterText.ToString());
                HeaderText = dr.GetString(InvoiceColumns.HeaderText.ToString());
                HomePageContactDetailId = dr.GetInt64(InvoiceColumns.HomePageContactDetailId.ToString());
                HomePageValue = dr.GetString(InvoiceColumns.HomePageValue.ToString());
                InvoiceNumber = dr.GetInt64(InvoiceColumns.InvoiceNumber.ToString());
                InvoiceNumberPrefix = dr.GetString(InvoiceColumns.InvoiceNumberPrefix.ToString());
                InvoiceNumberSuffix = dr.GetString(InvoiceColumns.InvoiceNumberSuffix.ToString());
                IsClosed = dr.GetBoolean(InvoiceColumns.IsClosed.ToString());
                // Goes through the LieferscheinIdsString setter, which rebuilds the id list unless
                // the stored string is empty.
                LieferscheinIdsString = dr.GetString(InvoiceColumns.LieferscheinIds.ToString());

                MobilContactDetailId = dr.GetInt64(InvoiceColumns.MobilContactDetailId.ToString());
                MobilValue = dr.GetString(InvoiceColumns.MobilValue.ToString());
                OwnText = dr.GetString(InvoiceColumns.OwnText.ToString());
                PhoneContactDetailId = dr.GetInt64(InvoiceColumns.PhoneContactDetailId.ToString());
                PhoneValue = dr.GetString(InvoiceColumns.PhoneValue.ToString());
                PrimaryId = dr.GetInt64(InvoiceColumns.InvoiceId.ToString());
                SkypeContactDetailId = dr.GetInt64(InvoiceColumns.SkypeContactDetailId.ToString());
                SkypeValue = dr.GetString(InvoiceColumns.SkypeValue.ToString());
                // Goes through the overridden setter, which ignores the value when positions
                // already exist.
                StorageLocationId = dr.GetInt32(InvoiceColumns.StorageLocationId.ToString());
                BereitsBezahlt = dr.GetDecimal(InvoiceColumns.BereitsBezahlt.ToString());
                InvoiceDate = dr.GetPODate(InvoiceColumns.DateInsert.ToString());
                DispatchTypeShow = dr.GetString(InvoiceColumns.DispatchTypeShow.ToString());
                GutschriftSumme = dr.GetDecimal(InvoiceColumns.GutschriftSumme.ToString());
                GutschriftSummeBrutto = dr.GetDecimal(InvoiceColumns.GutschriftSummeBrutto.ToString());
                HasBeenPrinted = dr.GetBoolean(InvoiceColumns.hasBeenPrinted.ToString());
                IsStorno = dr.GetBoolean(InvoiceColumns.IsStorno.ToString());
                Warning = dr.GetString("Warning");
                Notice = dr.GetString("Notice");
                SellingPrice = dr.GetDecimal(InvoiceColumns.SellingPrice.ToString());
                SellingPriceWithTax = dr.GetDecimal(InvoiceColumns.SellingPriceWithTax.ToString());
                StornoInvoiceId = dr.GetInt64(InvoiceColumns.stornoInvoiceId.ToString());
                StornoInvoiceNumberString = dr.GetString(InvoiceColumns.stornoInvoiceNumberString.ToString());
                // Row version. PrepareUpdate sends it for the update, and the timestamp check on a
                // Storno insert compares it with the current row.
                this.timestamp = (byte[])dr[InvoiceColumns.TIMESTAMP.ToString()];
                UpdateTimeSmartDate = dr.GetSmartDate(InvoiceColumns.UpdateTime.ToString());
                WishDeliveryDateSmartDate = dr.GetPODate(InvoiceColumns.WishDeliveryDate.ToString());
                this.exportDate = dr.GetSmartDate( InvoiceColumns.ExportDate.ToString());

                this.DispatchSalesTax = dr.GetString("DispatchSalesTax");
                ExportNumber = dr.GetString("ExportNumber");
                PaymentDueDate = dr.GetPODate("PaymentDueDate");
                // Nullable cast of GetValue, which yields null for a database null.
                AlternatePaymentDebitorNumber = (long?)dr.GetValue("AlternatePaymentDebitorNumber");
                AlternatePaymentDebitorSalesTaxNumber = dr.GetString("AlternatePaymentDebitorSalesTax");
                this.CustomerTaxId = dr.GetString("CustomerTaxId");
                NumberRangeId = dr.GetGuid("NumberRangeId");
                this.BankAccountOwner = dr.GetString("BankAccountOwner");
                this.BankAccountIBAN = dr.GetString("BankAccountIBAN");
                this.BankAccountBIC = dr.GetString("BankAccountBIC");
            }
        }

        protected override void PostFetch()
        {
            // Texts on payment modes and betterments follow the postal address language, not
            // CustomerLanguageId.
            var languageToSwitch = Address.PostAddress.Language;

            InvoicePaymentModes.ShowLanguage = languageToSwitch;
            foreach (InvoicePosition invoicePosition in InvoicePositions)
            {
                foreach (InvoiceBetterment invoiceBetterment in invoicePosition.InvoiceBetterments)
                {
                    invoiceBetterment.ShowLanguage = languageToSwitch;
                }
            }

            // Falls back to a delivery note search only when the stored id string gave no ids.
            GetLieferscheinIdsIfNessasary();

            var settings = POSettings.GetSettingObject();
            // Reloads the minimum date because fetch does not store it, so CheckMinimumDateRule
            // still applies to loaded invoices.
            DateInsertMinimum = settings.GetSettingNullableDate("Limits", "MinimumInvoiceCreditNoteDate");
        }

        private void GetLieferscheinIdsIfNessasary()
        {
            // Only runs when the list is empty, so ids parsed from the stored string are never
            // extended by the search.
            if (this.lieferscheinIdsList.Count == 0)
            {
                var lieferscheinSearch = DeliveryNoteSearchResultList.Search(DeliveryNoteSearchArgument.CreateIndentRestricted(PrimaryId, string.Empty));

                foreach (var item in lieferscheinSearch)
                {
                    // The search can return delivery notes of other invoices; only those whose
                    // InvoiceId equals this invoice's id are kept.
                    if (item.InvoiceId == this.PrimaryId)
                        this.lieferscheinIdsList.Add(item.PrimaryId);
                }
            }
        }

        /// <summary>
        ///   Fetches all children and assignes the distinct items to their references
        /// </summary>
        /// <param name="dr">the data reader to fetch the children from</param>
        protected override void FetchChildren(SafeDataReader dr)
        {
            // Each NextResult moves to the next result set of the detail command. The reads here
            // must follow the command's order: address, positions, payment modes, advance invoice
            // links, indent numbers.
            dr.NextResult();
            LoadProperty(AddressProperty, InvoiceAddress.FetchOject(dr));

            dr.NextResult();
            LoadProperty(InvoicePositionsProperty, InvoicePositionList.GetList(dr, true)); // a new list is needed for each fetch on an edited object 

            // Runs right after the positions are loaded, because RootId depends on the full set of
            // fetched positions.
            CreateRootIds();

            dr.NextResult();
            LoadProperty(InvoicePaymentModesProperty, AssignedPaymentModeList<InvoicePaymentModeList, InvoicePaymentMode>.GetAssignedPaymentModeList(dr));

            dr.NextResult();
            // Receives IsStorno, so the link list is built knowing whether this is a cancelling
            // invoice.
            myLinkInvoiceAdvancedInvoiceList = LinkInvoiceAdvancedInvoiceList.GetList(dr, this.IsStorno);

            dr.NextResult();
            this.indentNumbers = IndentNumberList.GetIndentNumberList(dr);
        }

        /// <summary>
        /// Sets RootId on every position. A position without a parent gets null. A position with a
        /// parent gets GetRootId's result for that parent id, resolved against the parent map.
        /// Dictionary.Add throws if two positions share a PrimaryId.
        /// </summary>
        public void CreateRootIds()
        {
            var droot = new Dictionary<long, long?>(); // what position has a parent

            foreach (InvoicePosition invoicePosition in InvoicePositions)
            {
                // Maps each position id to its parent, treating BelongsToPosition 0 as no parent.
                // For example, positions 1, 2 (under 1) and 3 (under 2) give {1: null, 2: 1, 3:
                // 2}.
                droot.Add(invoicePosition.PrimaryId, invoicePosition.BelongsToPosition != 0 ? (long?)invoicePosition.BelongsToPosition : null);
            }

            var dout = new Dictionary<long, long?>(); // the root position for all positions

            foreach (var dnull in droot)
            {
                // Top-level positions keep null here, not their own id.
                dout.Add(dnull.Key, dnull.Value.HasValue ? GetRootId(droot, dnull.Value.Value) : dnull.Value);
            }

            foreach (InvoicePosition item in InvoicePositions)
            {
                // Every position of the list has an entry, because both maps were built from the
                // same list.
                item.RootId = dout[item.PrimaryId];
            }
        }
        #endregion
        #endregion
        #region Save
        [Csla.TransactionalAttribute(Csla.TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Insert()
        {
            // Only cancelling copies are checked. Storno keeps the original's PrimaryId until the
            // insert assigns a new one, so InvoiceId still points to the original row. If that
            // row's TIMESTAMP no longer matches the one loaded, the original changed in the
            // meantime and the cancellation is refused.
            if (this.IsStorno)
            {
                //prüfen ob timestamps übereinstimmen
                var getEntityTimeStamp = new Library.Helpers.Commands.GetValueFromTableCommand.GetValueFromTableCommandParameter("Invoice", "TIMESTAMP", "InvoiceId", InvoiceId);
                var result = Library.Helpers.Commands.GetValueFromTableCommand.Execute(getEntityTimeStamp);

                // If the original row is not found, no comparison takes place and the insert goes
                // ahead.
                if (result.Count == 1)
                {
                    if (!this.Timestamp.SequenceEqual((byte[])result[0]["TIMESTAMP"]))
                        throw new NotCancelableException("InvoiceChangedSinceLoadCancelNotPossible");
                }
            }


            // The base insert runs PrepareInsert, executes the command and then calls PostInsert.
            base.DataPortal_Insert();
        }

        protected override void PrepareInsert(SqlCommand cm)
        {
            // Totals are recomputed first so that the stored SellingPrice, SellingPriceWithTax and
            // BuyingPrice match the current positions. The payment mode text is built before the
            // command is prepared.
            CalculateSellingPrice();
            CalculateBuyingPrice();
            var paymentModeString = this.CreatePaymentModeString();

            SQLInvoice.CreateNew.PrepareSqlCommand(cm);
            
            using (BypassPropertyChecks)
            {
                // Decimal parameters get explicit precision and scale, e.g. BuyingPrice as (16,4)
                // and CustomerCurrencyFactor as (16,6), so the values are not cut to the
                // provider's default scale.
                cm.Parameters.Add(SQLParams.CreateParamString(CSLA_Invoice_InsertParameter.AgentLanguageId), SqlType.VarChar, 15).Value = AgentLanguageId;
                var BuyingPricePrm = cm.Parameters.Add("BuyingPrice", SqlType.Decimal);
                BuyingPricePrm.Value = BuyingPrice;
                BuyingPricePrm.Precision = 16;
                BuyingPricePrm.Scale = 4;
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_InsertParameter.CreatorFirstName), PromotionalOfficePrincipalBase.User.FirstName);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_InsertParameter.CreatorId), PromotionalOfficePrincipalBase.User.Id);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_InsertParameter.CreatorLastName), PromotionalOfficePrincipalBase.User.LastName);
                var CustomerCreditTotalPrm = cm.Parameters.Add("CustomerCreditTotal", Devart.Data.SqlServer.SqlType.Decimal);
                CustomerCreditTotalPrm.Value = CustomerCreditTotal;
                CustomerCreditTotalPrm.Precision = 10;
                CustomerCreditTotalPrm.Scale = 4;
                cm.Parameters.Add("CustomerCurrencyId", Devart.Data.SqlServer.SqlType.BigInt).Value = CustomerCurrencyId;
                var CustomerCurrencyFactorPrm = cm.Parameters.Add("CustomerCurrencyFactor", Devart.Data.SqlServer.SqlType.Decimal);
                CustomerCurrencyFactorPrm.Value = CustomerCurrencyFactor;
                CustomerCurrencyFactorPrm.Precision = 16;
                CustomerCurrencyFactorPrm.Scale = 6;
                cm.Parameters.Add("CustomerId", Devart.Data.SqlServer.SqlType.BigInt).Value = CustomerId;
                cm.Parameters.Add(SQLParams.CreateParamString(CSLA_Invoice_InsertParameter.CustomerLanguageId), Devart.Data.SqlServer.SqlType.VarChar, 15).Value = CustomerLanguageId;
                cm.Parameters.Add("CustomerName", Devart.Data.SqlServer.SqlType.VarChar, 80).Value = CustomerName;
                cm.Parameters.Add("CustomerNameAffex", Devart.Data.SqlServer.SqlType.VarChar, 80).Value = CustomerNameAffex;
                cm.Parameters.Add("CustomerWarning", Devart.Data.SqlServer.SqlType.VarChar).Value = CustomerWarning;
                cm.Parameters.Add("CustomerNotice", Devart.Data.SqlServer.SqlType.VarChar).Value = CustomerNotice;
                cm.Parameters.Add("CustomerText", Devart.Data.SqlServer.SqlType.VarChar).Value = CustomerText;
                cm.Parameters.Add("DebitorNumber", Devart.Data.SqlServer.SqlType.BigInt).Value = DebitorNumber;
                cm.Parameters.Add("DeliveryTermId", Devart.Data.SqlServer.SqlType.BigInt).Value = DeliveryTermId;
                cm.Parameters.Add("Description", Devart.Data.SqlServer.SqlType.VarChar, 200).Value = DeliveryTermDescription;
                cm.Parameters.Add("EMailContactDetailId", Devart.Data.SqlServer.SqlType.BigInt).Value = EMailContactDetailId;
                cm.Parameters.Add("EMailValue", Devart.Data.SqlServer.SqlType.VarChar, 75).Value = EMailValue;
                cm.Parameters.Add("FaxContactDetailId", Devart.Data.SqlServer.SqlType.BigInt).Value = FaxContactDetailId;
                cm.Parameters.Add("FaxValue", Devart.Data.SqlServer.SqlType.VarChar, 75).Value = FaxValue;
                cm.Parameters.Add("HeaderText", Devart.Data.SqlServer.SqlType.VarChar).Value = HeaderText;
                cm.Parameters.Add("FooterText", Devart.Data.SqlServer.SqlType.VarChar).Value = FooterText;
                cm.Parameters.Add("HomePageContactDetailId", Devart.Data.SqlServer.SqlType.BigInt).Value = HomePageContactDetailId;
                cm.Parameters.Add("HomePageValue", Devart.Data.SqlServer.SqlType.VarChar, 75).Value = HomePageValue;
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_InsertParameter.InvoiceNumberPrefix), InvoiceNumberPrefix);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_InsertParameter.InvoiceNumberSuffix), InvoiceNumberSuffix);
                // A new invoice is always stored with no successor and as not printed. Only
                // PrepareUpdate writes the HasBeenPrinted property value.
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_InsertParameter.InvoiceSuccessor), false);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_InsertParameter.IsStorno), IsStorno);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_InsertParameter.LieferscheinIds), this.LieferscheinIdsString);
                cm.Parameters.Add("MobilContactDetailId", Devart.Data.SqlServer.SqlType.BigInt).Value = MobilContactDetailId;
                cm.Parameters.Add("MobilValue", Devart.Data.SqlServer.SqlType.VarChar, 75).Value = MobilValue;
                cm.Parameters.Add("Notice", Devart.Data.SqlServer.SqlType.VarChar).Value = Notice;
                cm.Parameters.Add("Warning", Devart.Data.SqlServer.SqlType.VarChar).Value = Warning;
                cm.Parameters.Add("OwnText", Devart.Data.SqlServer.SqlType.VarChar).Value = OwnText;
                // PaymentTotal is the unrounded net sum of the positions, while SellingPrice is
                // the same sum rounded to two decimals.
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_InsertParameter.PaymentTotal), InvoicePositions.SellingPrice);
                cm.Parameters.Add("PhoneContactDetailId", Devart.Data.SqlServer.SqlType.BigInt).Value = PhoneContactDetailId;
                cm.Parameters.Add("PhoneValue", Devart.Data.SqlServer.SqlType.VarChar, 75).Value = PhoneValue;
                cm.Parameters.Add("Show", Devart.Data.SqlServer.SqlType.VarChar, 10).Value = DeliveryTermShow;
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_InsertParameter.SellingPrice), SellingPrice);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_InsertParameter.SellingPriceWithTax), this.SellingPriceWithTax);
                cm.Parameters.Add("SkypeContactDetailId", Devart.Data.SqlServer.SqlType.BigInt).Value = SkypeContactDetailId;
                cm.Parameters.Add("SkypeValue", Devart.Data.SqlServer.SqlType.VarChar, 75).Value = SkypeValue;
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_InsertParameter.StorageLocationId), StorageLocationId);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_InsertParameter.StorageLocationNameBackup), this.storageLocationNameBackup);
                cm.Parameters.Add("WishDeliveryDate", Devart.Data.SqlServer.SqlType.DateTime).Value = WishDeliveryDateSmartDate.DBValue;
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_InsertParameter.hasBeenPrinted), false);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_InsertParameter.stornoInvoiceId), StornoInvoiceId);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_InsertParameter.stornoInvoiceNumberString), StornoInvoiceNumberString);
                // The gross and net amounts covered by linked advance invoices are stored with the
                // header.
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_InsertParameter.AdvanceInvoiceUsedSellingPriceWithTaxTotal), this.MyLinkInvoiceAdvancedInvoiceList.UsedSellingPriceWithTaxTotal);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_InsertParameter.AdvanceInvoiceUsedSellingPriceTotal), this.MyLinkInvoiceAdvancedInvoiceList.UsedSellingPriceTotal);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_InsertParameter.DateInsert), this.InvoiceDate.DBValue);
                cm.Parameters.AddWithValue( "PaymentDueDate", ReadProperty( PaymentDueDateProperty ).DBValue );
                cm.Parameters.Add("AgentId", Devart.Data.SqlServer.SqlType.BigInt).Value = this.AgentId;
                cm.Parameters.Add("AgentFirstName", SqlType.VarChar, 80).Value = this.AgentFirstName;
                cm.Parameters.Add("AgentLastName", SqlType.VarChar, 80).Value = this.AgentLastName;
                cm.Parameters.Add("AlternatePaymentDebitorSalesTax", SqlType.VarChar, 20).Value = this.AlternatePaymentDebitorSalesTaxNumber;
                // Without a number, DBNull is sent so that the column stays empty.
                cm.Parameters.Add("AlternatePaymentDebitorNumber", SqlType.BigInt).Value = this.AlternatePaymentDebitorNumber.HasValue ? this.AlternatePaymentDebitorNumber.Value : (object)DBNull.Value;
                cm.Parameters.Add("DispatchSalesTax", SqlType.VarChar, 20).Value = this.DispatchSalesTax;
                cm.Parameters.Add("CustomerTaxId", SqlType.VarChar, 30).Value = this.CustomerTaxId;
                cm.Parameters.Add("PaymentModeString", SqlType.VarChar).Value = paymentModeString;
                // Output parameters return the new id and row version. PostInsert reads them by
                // the same parameter names.
                var newInvoiceIdPrm = cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_InsertParameter.NewInvoiceId), PrimaryId);
                newInvoiceIdPrm.Direction = ParameterDirection.Output;
                var newTimestampPrm = cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_InsertParameter.NewTimestamp), timestamp);
                newTimestampPrm.Direction = ParameterDirection.Output;
                newTimestampPrm.SqlType = SqlType.Timestamp;
                cm.Parameters.Add("NumberRangeId", SqlType.UniqueIdentifier).Value = this.NumberRangeId;
                cm.Parameters.Add("BankAccountOwner", SqlType.VarChar, 255).Value = this.BankAccountOwner;
                cm.Parameters.Add("BankAccountIBAN", SqlType.VarChar, 34).Value = this.BankAccountIBAN;
                cm.Parameters.Add("BankAccountBIC", SqlType.VarChar, 11).Value = this.BankAccountBIC;
            }
        }

        /// <summary>
        /// Joins one text per payment mode with ", ", e.g. "Cash" and "Transfer" give "Cash,
        /// Transfer". If the customer language equals the company language, or a mode has no
        /// PaymentModeId, the mode's stored Description is used. Otherwise the payment mode is
        /// loaded and its text in the company language is used, falling back to the mode's own
        /// description when no such text exists.
        /// </summary>
        string CreatePaymentModeString()
        {
            var settings = POSettings.GetSettingObject();
            var companyLanguage = settings.GetLanugage("DefaultValues", "DefaultCompanyLanguage");
            var retVal = new StringBuilder();

            foreach (var item in InvoicePaymentModes)
            {
                //if the customer language equals the company language or no payment mode is assigned, the stored description is used
                if (this.CustomerLanguageId == companyLanguage || item.PaymentModeId == null)
                {
                    retVal.AppendFormat( retVal.Length == 0? "{0}": ", {0}" , item.Description);
                }
                else
                {
                    // Loads the payment mode once per assigned mode, so every entry that takes
                    // this branch costs one fetch.
                    var pme = PaymentModeEdit.GetById(item.PaymentModeId.Value);
                    PaymentModeText paymentModeText;

                    if (pme.TryGetText(out paymentModeText, companyLanguage))
                    {
                        retVal.AppendFormat(retVal.Length == 0 ? "{0}" : ", {0}", paymentModeText.Description);
                    }
                    else
                    {
                        retVal.AppendFormat(retVal.Length == 0 ? "{0}" : ", {0}", pme.Description);
                    }
                }
            }

            return retVal.ToString();
        }

        protected override void PostInsert(SqlConnection con, SqlCommand cm)
        {
            // Takes the new id and row version from the output parameters before anything else
            // runs. The position update and the event below rely on the stored id.
            this.PrimaryId = (long)cm.Parameters[SQLParams.CreateParamString(CSLA_Invoice_InsertParameter.NewInvoiceId)].Value;
            this.timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_Invoice_InsertParameter.NewTimestamp)].Value;

            // Saves the positions on the same connection, passing this invoice as their parent
            // after its new id has been set.
            UpdatePositions(con);

            var invoiceCreatedMessage = Library.Helpers.ServiceBusEventFactory.CreateEvent< InvoiceCreatedEvent >();
            invoiceCreatedMessage.PriId = this.PrimaryId;
            // Publishes an InvoiceCreatedEvent that carries the new invoice id.
            ServiceBusHelper.Publish( invoiceCreatedMessage );
        }

        protected override void AfterInsert()
        {
            // Opens its own connection manager and runs one statement per linked indent. The
            // statement adds the invoice amount to the indent's CalculatedSellingPrice and inserts
            // one turnover row from the stored invoice and that indent.
            using (var cnm = Beldelin.PromotionalOffice.DataLayer.Database.GetConnectionManager())
            {
                using (var cm = cnm.CreateCommand())
                {
                    cm.CommandText = @"
UPDATE 
    [Indent] 
SET 
    [CalculatedSellingPrice] = [Indent].[CalculatedSellingPrice] + @SellingPriceForIndent 
WHERE [Indent].[IndentId] = @IndentId

/*
 * Umsatzdaten schreiben
 */
INSERT INTO [dbo].[TurnoverData] (
	[DateInsert],
	[TurnoverSourceTypeId],
	[TurnoverSourceId],
	[TurnoverSourceNumber],
	[BuyingPrice],
	[SellingPrice],
	[CustomerId],
    [AgentId]
) 
SELECT
	/* DateInsert - datetime */ [Invoice].[DateInsert],
	/* TurnoverSourceTypeId - int */ 11,
	/* TurnoverSourceId - bigint */ @InvoiceId,
	/* TurnoverSourceNumber - varchar(256) */ [Invoice].[InvoiceNumberPrefix]+[Invoice].[InvoiceNumber]+[Invoice].[InvoiceNumberSuffix],
	/* BuyingPrice - decimal(16, 4) */ @BuyingPriceForTurnover,
	/* SellingPrice - decimal(16, 4) */ @SellingPriceForTurnover,
	/* CustomerId - bigint */ [Invoice].[CustomerId],
	/* AgentId - bigint */ [Indent].[AgentId]
FROM [Invoice], [Indent] WHERE [Invoice].[InvoiceId] = @InvoiceId AND [Indent].[IndentId] = @IndentId
";


                    // The parameters are created once and given new values on each pass of the
                    // indent loop.
                    var sellingPriceForIndentPrm = cm.Parameters.Add("SellingPriceForIndent", SqlType.Decimal);
                    sellingPriceForIndentPrm.Precision = 16;
                    sellingPriceForIndentPrm.Scale = 4;

                    var sellingPriceForTurnoverPrm = cm.Parameters.Add("SellingPriceForTurnover", SqlType.Decimal);
                    sellingPriceForTurnoverPrm.Precision = 16;
                    sellingPriceForTurnoverPrm.Scale = 4;

                    var buyingPriceForTurnoverPrm = cm.Parameters.Add("BuyingPriceForTurnover", SqlType.Decimal);
                    buyingPriceForTurnoverPrm.Precision = 16;
                    buyingPriceForTurnoverPrm.Scale = 4;

                    cm.Parameters.Add("IndentId", SqlType.BigInt);
                    // DateInsert is added as a parameter, but the statement takes the turnover
                    // date from the stored Invoice row.
                    cm.Parameters.Add("DateInsert", SqlType.DateTime).Value = this.InvoiceDate.DBValue;
                    cm.Parameters.Add("InvoiceId", SqlType.BigInt).Value = this.PrimaryId;


                    foreach (var item in indentNumbers)
                    {
                        //calculate values
                        decimal priceFromInvoicePositions = 0;
                        decimal invoicePositionsSellingPriceSum = 0;
                        decimal priceBuyingPrice = 0;

                        // Collects the net selling price and the euro buying price of the
                        // positions that belong to the current indent.
                        foreach (InvoicePosition invoicePosition in this.InvoicePositions)
                        {
                            if (invoicePosition.IndentId == item.IndentId)
                            {
                                priceFromInvoicePositions += invoicePosition.SellingPrice;
                                priceBuyingPrice += invoicePosition.BuyingPriceEuro;
                            }
                        }

                        // Turnover uses the full position sum before the advance invoice
                        // deductions below.
                        invoicePositionsSellingPriceSum = priceFromInvoicePositions;

                        // Only the indent total is reduced by the net amounts taken from this
                        // indent's advance invoices. For example, positions of 400 and 100 with
                        // 150 used from an advance give the indent +350 and turnover 500.
                        foreach (var advInvoice in MyLinkInvoiceAdvancedInvoiceList)
                        {
                            if (advInvoice.IndentId == item.IndentId)
                            {
                                priceFromInvoicePositions -= advInvoice.UsedSellingPrice;
                            }
                        }
                        
                        // All three values are rounded to two decimals, away from zero, before
                        // they are sent.
                        sellingPriceForIndentPrm.Value = Math.Round(priceFromInvoicePositions,2,MidpointRounding.AwayFromZero);
                        sellingPriceForTurnoverPrm.Value = Math.Round(invoicePositionsSellingPriceSum, 2, MidpointRounding.AwayFromZero);
                        buyingPriceForTurnoverPrm.Value = Math.Round(priceBuyingPrice, 2, MidpointRounding.AwayFromZero);

                        (cm as SqlCommand).Parameters["IndentId"].Value = item.IndentId;

                        // Runs the update and the insert for one indent, then publishes an
                        // IndentUpdatedEvent for it.
                        cm.ExecuteNonQuery();
                        var indentUpdateEvent = Library.Helpers.ServiceBusEventFactory.CreateEvent< IndentUpdatedEvent >();
                        // The event carries the id of the indent that was updated.
                        indentUpdateEvent.PriId = item.IndentId;
                        ServiceBusHelper.Publish(indentUpdateEvent);
                    }
                }
            }
        }

        [Csla.TransactionalAttribute(Csla.TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            // The transaction scope attribute wraps the base update, which runs PrepareUpdate and
            // then PostUpdate.
            base.DataPortal_Update();
        }

        protected override void PrepareUpdate(SqlCommand cm)
        {
            // Updates only printed state, storno link, customer name, name affix, e-mail contact
            // and bank account. Prices, positions and dates are not sent here.
            SQLInvoice.Update.PrepareSqlCommand(cm);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_UpdateParameter.InvoiceId), PrimaryId);
            // The loaded row version goes to the update command, and the new one comes back
            // through the output parameter below.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_UpdateParameter.Timestamp), timestamp);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_UpdateParameter.hasBeenPrinted), HasBeenPrinted);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_UpdateParameter.stornoInvoiceId), StornoInvoiceId);
            cm.Parameters.Add("CustomerName", Devart.Data.SqlServer.SqlType.VarChar, 80).Value = CustomerName;
            cm.Parameters.Add("CustomerNameAffex", Devart.Data.SqlServer.SqlType.VarChar, 80).Value = CustomerNameAffex;
            cm.Parameters.Add("EMailContactDetailId", Devart.Data.SqlServer.SqlType.BigInt).Value = EMailContactDetailId;
            cm.Parameters.Add("EMailValue", Devart.Data.SqlServer.SqlType.VarChar, 75).Value = EMailValue;
            cm.Parameters.Add("BankAccountOwner", SqlType.VarChar, 255).Value = this.BankAccountOwner;
            cm.Parameters.Add("BankAccountIBAN", SqlType.VarChar, 34).Value = this.BankAccountIBAN;
            cm.Parameters.Add("BankAccountBIC", SqlType.VarChar, 11).Value = this.BankAccountBIC;
            var newTimestampPrm = cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Invoice_UpdateParameter.NewTimestamp), timestamp);
            newTimestampPrm.SqlType = SqlType.Timestamp;
            newTimestampPrm.Direction = ParameterDirection.Output;
        }

        protected override void PostUpdate(SqlCommand cm)
        {
            // Publishes an InvoiceUpdatedEvent that carries the invoice id after each update.
            var invoiceUpdatedMessage = Library.Helpers.ServiceBusEventFactory.CreateEvent<InvoiceUpdatedEvent>();
            invoiceUpdatedMessage.PriId = this.PrimaryId;
            ServiceBusHelper.Publish(invoiceUpdatedMessage);
        }

        private void UpdatePositions(SqlConnection cn)
        {
            // Saves the positions on the given connection with this invoice as parent. PostInsert
            // calls it once the new id is known.
            this.InvoicePositions.Update(cn, this, null);
        }

        protected override void UpdateChildren(SqlConnection cn)
        {
            // Saves the managed child properties (address, positions, payment modes) through
            // CSLA's field manager. The link list is a plain field and is saved explicitly after
            // this.
            FieldManager.UpdateChildren(this);
            this.myLinkInvoiceAdvancedInvoiceList.Update(cn, this);

            // Indents and delivery notes are only relinked when the invoice is being inserted, not
            // on later updates.
            if (this.IsNew)
            {
                this.indentNumbers.Update(cn, this);

                if (!IsStorno)
                {
                    // For a normal invoice, each listed delivery note is loaded on the server,
                    // pointed at this invoice and saved.
                    foreach (var liefId in this.lieferscheinIdsList)
                    {
                        var lief = Lieferschein.GetByPrimaryIdOnServer(liefId);
                        lief.InvoiceId = this.PrimaryId;
                        lief.Save();
                    }
                }
                else
                {
                    // A cancelling invoice releases its delivery notes by setting their InvoiceId
                    // to 0.
                    foreach (var liefId in this.lieferscheinIdsList)
                    {
                        var lief = Lieferschein.GetByPrimaryIdOnServer(liefId);
                        lief.InvoiceId = 0;
                        lief.Save();
                    }

                    // Reloads the original invoice, records this cancelling invoice's id on it and
                    // flags its advance invoice links as cancelled before saving it. OffenerBetrag
                    // then returns 0 for the original.
                    var originalInvoice = POSwitchBase<Invoice>.GetByPrimaryId(this.StornoInvoiceId);
                    originalInvoice.StornoInvoiceId = this.PrimaryId;

                    foreach (LinkInvoiceAdvancedInvoice linkedInvoice in originalInvoice.MyLinkInvoiceAdvancedInvoiceList)
                    {
                        linkedInvoice.InvoiceIsStorno = true;
                    }

                    originalInvoice.Save();
                }

                foreach (var item in indentNumbers)
                {
                    // Every linked indent has its states refreshed. After a cancellation the
                    // indent is also reopened.
                    Indent.RefreshAllStatesFromIndent(item.IndentId);
                    if (this.IsStorno)
                    {
                        Indent.OpenIndent(item.IndentId);
                    }
                }
            }
        }

        /// <summary>
        /// Stornt eine Rechnung
        /// </summary>
        /// <param name="invoiceId"></param>
        public static Invoice Storno( long invoiceId)
        {
            // Loads the invoice and refuses to cancel a cancelling invoice, an already cancelled
            // one, or one with any credit note amount on the header or on a position. Each case
            // throws NotCancelableException with a message key.
            var invoiceToCopyAndStorn = POSwitchBase< Invoice >.GetByPrimaryId( invoiceId );

            if ( invoiceToCopyAndStorn.IsStorno )
                throw new NotCancelableException( "StornoInvoiceNotCancelable" );

            if ( invoiceToCopyAndStorn.StornoInvoiceId != 0 )
                throw new NotCancelableException( "AlreadyCanceled" );

            if ( invoiceToCopyAndStorn.GutschriftSummeBrutto != 0 )
                throw new NotCancelableException( "CreditNoteExists" );

            foreach ( InvoicePosition item in invoiceToCopyAndStorn.InvoicePositions )
            {
                if ( item.AmountOnCreditNotes != 0 || item.QuantityOnCreditNotes.Amount != 0 )
                    throw new NotCancelableException( "CreditNoteExists" );
            }

            // Turns the loaded object itself into the unsaved cancelling copy. Header, address and
            // payment modes are marked new here, and positions, betterments and indent numbers in
            // the loops below, so saving inserts them all as new rows.
            invoiceToCopyAndStorn.MarkAsNew();
            // Points back to the original id while PrimaryId still holds it. The timestamp check
            // in DataPortal_Insert relies on this.
            invoiceToCopyAndStorn.StornoInvoiceId = invoiceToCopyAndStorn.PrimaryId;
            invoiceToCopyAndStorn.StornoInvoiceNumberString = invoiceToCopyAndStorn.InvoiceNumberString;
            // Number 0 makes InvoiceNumberString show the preview text. PrepareInsert sends no
            // number, so the number is not carried over from the original.
            invoiceToCopyAndStorn.InvoiceNumber = 0;
            invoiceToCopyAndStorn.IsStorno = true;
            // The cancellation is dated today. The configured minimum date is loaded right after
            // for the date rule.
            invoiceToCopyAndStorn.InvoiceDate = (PODate)System.DateTime.Now.Date;

            var settings = POSettings.GetSettingObject();
            invoiceToCopyAndStorn.DateInsertMinimum = settings.GetSettingNullableDate("Limits", "MinimumInvoiceCreditNoteDate");


            foreach ( InvoicePosition item in invoiceToCopyAndStorn.InvoicePositions )
            {
                item.MarkAsNew();
                // Negated quantities and setup costs turn every amount of the copy into the
                // opposite sign, so the recalculated totals below come out negative, e.g. 5 × 20
                // becomes -100.
                item.Quantity *= -1;

                foreach ( InvoiceBetterment betterment in item.InvoiceBetterments )
                {
                    betterment.MarkAsNew();
                    betterment.SetupCostEK *= -1;
                    betterment.SetupCostVK *= -1;
                }
            }

            foreach ( var item in invoiceToCopyAndStorn.InvoicePaymentModes )
            {
                item.MarkAsNew();
            }

            // Links to advance invoices are kept but flagged as belonging to a cancelled invoice.
            foreach ( var item in invoiceToCopyAndStorn.MyLinkInvoiceAdvancedInvoiceList )
            {
                item.InvoiceIsStorno = true;
            }

            foreach ( var item in invoiceToCopyAndStorn.IndentNumbers )
            {
                item.MarkAsNew();
            }


            // Totals are recomputed from the negated positions. The returned copy is not saved;
            // the caller has to save it.
            invoiceToCopyAndStorn.CalculateSellingPrice();
            invoiceToCopyAndStorn.CalculateBuyingPrice();
            return invoiceToCopyAndStorn;
        }

        #endregion

        #region additional Execf
        /// <summary>
        /// Adds every candidate expense with CalculateNow set as a new position at the end of the
        /// list, with the quantity chosen for now. Special expenses are then moved up in front of
        /// the first position that belongs to the same indent position. Afterwards the candidate
        /// list is emptied and the totals are recomputed.
        /// </summary>
        public void InsertExpensesFromPossibleExpensesList()
        {
            foreach (var item in this.possibleInvoiceExpenses)
            {
                if (item.CalculateNow == true)
                {
                    // The new position gets the next sort number, e.g. 6 when five positions
                    // exist.
                    item.CostPosition.SortNumber = InvoicePositions.Count + 1;
                    item.CostPosition.Quantity = item.QuantityNowToCalculate;
                    InvoicePositions.Add(item.CostPosition);

                    if (item.CostPosition.IsSpecialExpense)
                    {
                        // If no position belongs to the same indent position, endPos stays 1 and
                        // the expense moves to the top.
                        var endPos = 1;

                        foreach (InvoicePosition invoicePosition in this.InvoicePositions)
                        {
                            if (invoicePosition.BelongsToIndentPostionId ==
                                item.CostPosition.IndentPositionId)
                            {
                                endPos = invoicePosition.SortNumber;
                                break;
                            }
                        }

                        // Relies on each MoveUp lowering the position's SortNumber by one. With
                        // endPos 3, the expense moves from 6 to 3 in three steps.
                        while (item.CostPosition.SortNumber > endPos)
                        {
                            InvoicePositions.MoveUp(item.CostPosition);
                        }
                    }
                }
            }

            // Replacing the list means each candidate can be added only once.
            this.possibleInvoiceExpenses = new InvoiceCostAssignList();
            this.CalculateSellingPrice();
            this.CalculateBuyingPrice();
        }

        internal void CalculateSellingPrice()
        {
            // The net total is rounded to two decimals, while the tax groups below are built from
            // the unrounded position prices.
            var invoicePositionsSum = InvoicePositions.SellingPrice;
            invoicePositionsSum = Math.Round(invoicePositionsSum, 2, MidpointRounding.AwayFromZero);
            SellingPrice = invoicePositionsSum;
            var saleTaxValueList = GetSaleSaleTaxValueList();
            decimal saleTaxSum = 0;

            foreach (SaleTaxValue item in saleTaxValueList)
            {
                saleTaxSum += item.Value;
            }

            // The sum of the rounded groups is rounded again and added, e.g. net 30.15 + tax 5.73
            // = gross 35.88.
            saleTaxSum = Math.Round(saleTaxSum, 2, MidpointRounding.AwayFromZero);
            var price = invoicePositionsSum + saleTaxSum;
            SellingPriceWithTax = price;
        }

        internal void CalculateBuyingPrice()
        {
            // BuyingPrice is the positions' euro buying price total, without rounding.
            var ekPrice = InvoicePositions.BuyingPriceEuro;
            BuyingPrice = ekPrice;
        }
        #endregion

        /// <summary>
        /// Marks the header, the address and every payment mode as new. Positions and other
        /// children are not included here, so Storno marks them separately.
        /// </summary>
        internal override void MarkAsNew()
        {
            this.MarkNew();

            Address.MarkAsNew();

            foreach (var item in InvoicePaymentModes)
            {
                item.MarkAsNew();
            }
        }

        /// <summary>
        /// Lets library code rerun all business rules, e.g. after values were changed with checks
        /// bypassed.
        /// </summary>
        internal void CheckValidationRules()
        {
            BusinessRules.CheckRules();
        }

        protected override void OnChildChanged(Csla.Core.ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);

            // A change anywhere in the position list updates the gross and net totals at once.
            if (e.ChildObject == InvoicePositions)
            {
                PropertyHasChanged(InvoicePositionsProperty);

                this.CalculateSellingPrice();

                MarkAsNew();
            }

            // Changing payment modes changes the payment target, so the due date is recomputed.
            if (e.ChildObject == this.InvoicePaymentModes)
            {
                this.CalculatePaymentDueDate();
            }
        }

        #region IDisposable madness

        protected override void Dispose(bool disposing)
        {
            // Disposes the positions only the first time, and only when called with disposing set.
            // Later calls do nothing.
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    this.InvoicePositions.Dispose();
                }
            }
            this.disposedValue = true;
        }
        #endregion

        #region Advanced Invoice Link
        /// <summary>
        /// Gibt den Vergleich zwischen dem Beleg und dem Anzahlungsbeleg wieder.
        /// </summary>
        /// <returns>LinkInvoiceAdvancedInvoiceList</returns>
        public LinkInvoiceAdvancedInvoiceList GetPossibleLinkInvoiceAdvancedInvoiceList()
        {
            // Collects the possible advance invoices for every linked indent and spreads this
            // invoice's net SellingPrice over them. For indents that are not yet fully delivered,
            // the whole maximum is used first. Any remainder then fills the free amount of the
            // links in list order. The result is a new list; the invoice's own links are not
            // changed.
            var result = LinkInvoiceAdvancedInvoiceList.NewList();

            //if an indent has 2 invoices, the indentlist will contain the same indentnumbers twice!
            foreach (var item in indentNumbers)
            {
                var possibleAdvancedInvoiceForIndents = GetPossibleLinkInvoiceAdvancedInvoiceListCommand.Execute(item.IndentId);
                result.Add(possibleAdvancedInvoiceForIndents);
            }

            // For example, with SellingPrice 1000 and a first link on a partly delivered indent
            // with maximum 300, that link gets 300 and 700 remain.
            decimal indentNumberSellingPrice = this.SellingPrice;

            //A current calc is restricted by an IndentId, so the right calcs for this invoice are already cared for
            foreach (var item in result)
            {
                //Get the latest state to be sure it's the latest
                var indent = IndentSearchResultItem.GetByIndentId(item.IndentId );

                if (indent.IndentDeliveredPositionStateId == 11 //part delivered
                    || indent.IndentDeliveredPositionStateId == 0) //none delivered
                {
                    item.UsedSellingPrice = item.UsedSellingPriceMaximum;
                    indentNumberSellingPrice -= item.UsedSellingPrice;
                }
            }

            // If the not-fully-delivered indents already use up the whole price or more, nothing
            // else is assigned.
            if (indentNumberSellingPrice <= 0)
                return result;

            foreach (var item in result)
            {
                // Continuing the example: a link with maximum 500 and 0 used gets 500, leaving 200
                // for the next link. A link with enough free room takes the rest and the loop
                // stops.
                var differenceBetweenFree = item.UsedSellingPriceMaximum - item.UsedSellingPrice;

                if (differenceBetweenFree >= indentNumberSellingPrice)
                {
                    item.UsedSellingPrice += indentNumberSellingPrice;
                    break;
                }

                item.UsedSellingPrice += differenceBetweenFree;
                indentNumberSellingPrice -= differenceBetweenFree;
            }

            return result;
        }

        /// <summary>
        /// Replaces the contents of the invoice's link list, but only while the invoice is new; a
        /// saved invoice keeps its links. Listeners are then told that the net-of-advance amount
        /// changed.
        /// </summary>
        public void SetLinkAdvancedInvoiceList(LinkInvoiceAdvancedInvoiceList linkAdvancedInvoiceList)
        {
            if (!this.IsNew)
                return;

            this.MyLinkInvoiceAdvancedInvoiceList.Clear();

            foreach (var item in linkAdvancedInvoiceList)
            {
                this.MyLinkInvoiceAdvancedInvoiceList.Add(item);
            }

            PropertyHasChanged(SellingPriceWithTaxAndAdvancedInvoiceProperty);
        }
        #endregion

        /// <summary>
        /// Throws ArgumentNullException for a null list, then marks all given items as exported in
        /// one command.
        /// </summary>
        public static void MarkAsExported(List<ExportedMarkerItem> exportedMarkerItems)
        {
            if (exportedMarkerItems == null)
                throw new ArgumentNullException("exportedMarkerItems");

            MarkAsExportedCommand.Execute(exportedMarkerItems);
        }

        /// <summary>
        /// Sets the export state of the given object to Queued, with an empty text.
        /// </summary>
        public static void MarkAsQueued(PrimaryReferenceType type, long primaryId)
        {
            SetExportDataCommand.Execute(type, primaryId, ExportStateEnum.Queued, string.Empty);
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // A new invoice date moves the payment due date along with it.
            if (propertyName == "InvoiceDate")
            {
                this.CalculatePaymentDueDate();
            }
        }

        /// <summary>
        /// With no payment modes the due date is DateInsert itself. Otherwise it is DateInsert plus
        /// the PaymentTarget days of the payment mode without Skonto; if several have none, the
        /// last one wins. For example, a 14-day target gives DateInsert plus 14 days. If every mode
        /// has Skonto, returnValue stays null and is converted as such.
        /// </summary>
        public void CalculatePaymentDueDate()
        {
            //Wenn kein eintrag in der List
            if (this.InvoicePaymentModes.Count == 0)
            {
                PaymentDueDate = (PODate)this.DateInsert;
                return;
            }
            //suchen nach Skonto 0 (normale zahlungsziel)
            DateTime? returnValue = null;

            foreach (var paymentmode in this.InvoicePaymentModes)
            {
                if (paymentmode.Skonto == 0)
                {
                    returnValue = this.DateInsert.Date.Date.AddDays(paymentmode.PaymentTarget);
                }
            }

            PaymentDueDate = (PODate)returnValue;
        }

        [Serializable]
        private class InvoiceDeleteCriteria : GetByIdCriteria
        {
            /// <summary>
            /// Criteria type that carries only the invoice id into the data portal.
            /// </summary>
            public InvoiceDeleteCriteria(long invoiceId)
                : base(invoiceId)
            {
            }
        }
    }
}
