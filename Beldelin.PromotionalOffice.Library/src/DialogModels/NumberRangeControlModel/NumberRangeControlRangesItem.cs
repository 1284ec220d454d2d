/*
 * Holds the editable numbering settings of one number range in a CSLA child object. For each
 * document type it keeps either the range's own last used number or the id of another range to
 * borrow numbers from, and credit notes can instead reuse invoice numbering. Data arrives either
 * through Fetch, which copies counters from a NumberRangeItem, or through CreateNew, which fills
 * in defaults. Business rules added in AddBusinessRules keep each number and its borrowed range
 * mutually exclusive whenever a value is set later, and limit the length of Name.
 */
using Csla;
using Csla.Core;
using Csla.Rules;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Models.AdminstrationManagement;
using System;
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Library.DialogModels.NumberRangeControlModel
{
    [Serializable]
    public class NumberRangeControlRangesItem : BusinessBase<NumberRangeControlRangesItem>
    {
        private static readonly PropertyInfo<Guid> NumberRangeIdProperty = RegisterProperty<Guid>(p => p.NumberRangeId);

        private static readonly PropertyInfo<string> NameProperty = RegisterProperty<string>(p => p.Name);

        /// <summary>
        /// Each document type has a pair of properties: a long? last used number and a Guid? range
        /// to borrow from. The rules below allow only one of the two to be set at a time.
        /// </summary>
        private static readonly PropertyInfo<long?> OfferNumberProperty = RegisterProperty<long?>(p => p.OfferNumber);

        private static readonly PropertyInfo<Guid?> OfferNumberUseOtherRangeProperty = RegisterProperty<Guid?>(p => p.OfferNumberUseOtherRange);

        private static readonly PropertyInfo<long?> SalesOrderNumberProperty = RegisterProperty<long?>(p => p.SalesOrderNumber);

        private static readonly PropertyInfo<Guid?> SalesOrderNumberUseOtherRangeProperty = RegisterProperty<Guid?>(p => p.SalesOrderNumberUseOtherRange);

        private static readonly PropertyInfo<long?> PackingListNumberProperty = RegisterProperty<long?>(p => p.PackingListNumber);
        private static readonly PropertyInfo<Guid?> PackingListNumberUseOtherRangeProperty = RegisterProperty<Guid?>(p => p.PackingListNumberUseOtherRange);

        private static readonly PropertyInfo<long?> DeliveryNoteNumberProperty = RegisterProperty<long?>(p => p.DeliveryNoteNumber);
        private static readonly PropertyInfo<Guid?> DeliveryNoteNumberUseOtherRangeProperty = RegisterProperty<Guid?>(p => p.DeliveryNoteNumberUseOtherRange);

        private static readonly PropertyInfo<long?> InvoiceNumberProperty = RegisterProperty<long?>(p => p.InvoiceNumber);
        private static readonly PropertyInfo<Guid?> InvoiceNumberUseOtherRangeProperty = RegisterProperty<Guid?>(p => p.InvoiceNumberUseOtherRange);

        private static readonly PropertyInfo<long?> CreditNoteNumberProperty = RegisterProperty<long?>(p => p.CreditNoteNumber);
        /// <summary>
        /// Credit notes have no borrowed-range id. This flag takes its place and is mutually
        /// exclusive with CreditNoteNumber.
        /// </summary>
        private static readonly PropertyInfo<bool> CreditNoteUseInvoiceNumberProperty = RegisterProperty<bool>(p => p.CreditNoteUseInvoiceNumber);


        /// <summary>
        /// Set to true during fetch if any counter of the range has been used. Fetch and create
        /// never set it back to false.
        /// </summary>
        private static readonly PropertyInfo<bool> CounterUsedProperty = RegisterProperty<bool>(p => p.CounterUsed);

        #region Properties

        public Guid NumberRangeId
        {
            get { return GetProperty(NumberRangeIdProperty); }
            set { SetProperty(NumberRangeIdProperty, value); }
        }


        public String Name
        {
            get { return GetProperty(NameProperty); }
            set { SetProperty(NameProperty, value); }
        }

        public long? OfferNumber
        {
            get { return GetProperty(OfferNumberProperty); }
            set { SetProperty(OfferNumberProperty, value); }
        }

        public Guid? OfferNumberUseOtherRange
        {
            get { return GetProperty(OfferNumberUseOtherRangeProperty); }
            set { SetProperty(OfferNumberUseOtherRangeProperty, value); }
        }

        public long? SalesOrderNumber
        {
            get { return GetProperty(SalesOrderNumberProperty); }
            set { SetProperty(SalesOrderNumberProperty, value); }
        }

        public Guid? SalesOrderNumberUseOtherRange
        {
            get { return GetProperty(SalesOrderNumberUseOtherRangeProperty); }
            set { SetProperty(SalesOrderNumberUseOtherRangeProperty, value); }
        }

        public long? PackingListNumber
        {
            get { return GetProperty(PackingListNumberProperty); }
            set { SetProperty(PackingListNumberProperty, value); }
        }

        public Guid? PackingListNumberUseOtherRange
        {
            get { return GetProperty(PackingListNumberUseOtherRangeProperty); }
            set { SetProperty(PackingListNumberUseOtherRangeProperty, value); }
        }

        public long? DeliveryNoteNumber
        {
            get { return GetProperty(DeliveryNoteNumberProperty); }
            set { SetProperty(DeliveryNoteNumberProperty, value); }
        }

        public Guid? DeliveryNoteNumberUseOtherRange
        {
            get { return GetProperty(DeliveryNoteNumberUseOtherRangeProperty); }
            set { SetProperty(DeliveryNoteNumberUseOtherRangeProperty, value); }
        }

        public long? InvoiceNumber
        {
            get { return GetProperty(InvoiceNumberProperty); }
            set { SetProperty(InvoiceNumberProperty, value); }
        }

        public Guid? InvoiceNumberUseOtherRange
        {
            get { return GetProperty(InvoiceNumberUseOtherRangeProperty); }
            set { SetProperty(InvoiceNumberUseOtherRangeProperty, value); }
        }

        public long? CreditNoteNumber
        {
            get { return GetProperty(CreditNoteNumberProperty); }
            set { SetProperty(CreditNoteNumberProperty, value); }
        }

        public bool CreditNoteUseInvoiceNumber
        {
            get { return GetProperty(CreditNoteUseInvoiceNumberProperty); }
            set { SetProperty(CreditNoteUseInvoiceNumberProperty, value); }
        }

        public bool CounterUsed
        {
            get { return GetProperty(CounterUsedProperty); }
            set { SetProperty(CounterUsedProperty, value); }
        }

        #endregion

        /// <summary>
        /// The dictionary is forwarded to Child_Fetch, which uses it to translate each counter's
        /// UseOtherRangeId into the id stored in the *UseOtherRange properties.
        /// </summary>
        public static NumberRangeControlRangesItem Fetch(NumberRangeItem numberRange, Dictionary<Guid, Guid> myIdDictionary)
        {
            return DataPortal.FetchChild<NumberRangeControlRangesItem>(numberRange, myIdDictionary);
        }

        /// <summary>
        /// Copies the range's name and id, then takes the last used number from each counter and,
        /// where present, the translated id of the range it borrows from.
        /// </summary>
        protected void Child_Fetch(NumberRangeItem numberRange, Dictionary<Guid, Guid> myIdDictionary)
        {
            // Rules do not run while values load. So if a counter carries both a number and a
            // borrowed range, both stay set here instead of one clearing the other.
            using (BypassPropertyChecks)
            {
                Name = numberRange.Name;
                NumberRangeId = numberRange.NumberRangeId;
                // Counters are matched by type only. If two counters share a type, the later one
                // overwrites the earlier one's values.
                foreach (var item in numberRange.NumberRangeCounters)
                {
                    // A single used counter is enough to mark the whole range as used.
                    if (item.Used)
                        CounterUsed = true;

                    switch (item.CounterType)
                    {
                        case NumberRangeCounterTypeEnum.Offer:
                            OfferNumber = item.LastUsedNumber;
                            if (item.UseOtherRangeId != null)
                            {
                                // The Dictionary indexer throws KeyNotFoundException when the
                                // referenced range id has no entry. Every borrowed id must
                                // therefore be present in myIdDictionary.
                                OfferNumberUseOtherRange = myIdDictionary[item.UseOtherRangeId.Value];
                            }
                            break;
                        case NumberRangeCounterTypeEnum.SalesOrder:
                            SalesOrderNumber = item.LastUsedNumber;
                            if (item.UseOtherRangeId != null)
                            {
                                SalesOrderNumberUseOtherRange = myIdDictionary[item.UseOtherRangeId.Value];
                            }
                            break;
                        case NumberRangeCounterTypeEnum.PackingList:
                            PackingListNumber = item.LastUsedNumber;
                            if (item.UseOtherRangeId != null)
                            {
                                PackingListNumberUseOtherRange = myIdDictionary[item.UseOtherRangeId.Value];
                            }
                            break;
                        case NumberRangeCounterTypeEnum.DeliveryNote:
                            DeliveryNoteNumber = item.LastUsedNumber;
                            if (item.UseOtherRangeId != null)
                            {
                                DeliveryNoteNumberUseOtherRange = myIdDictionary[item.UseOtherRangeId.Value];
                            }
                            break;
                        case NumberRangeCounterTypeEnum.Invoice:
                            InvoiceNumber = item.LastUsedNumber;
                            if (item.UseOtherRangeId != null)
                            {
                                InvoiceNumberUseOtherRange = myIdDictionary[item.UseOtherRangeId.Value];
                            }
                            break;
                        case NumberRangeCounterTypeEnum.CreditNote:
                            CreditNoteNumber = item.LastUsedNumber;
                            // For credit notes the borrowed id is not stored or translated. Its
                            // presence only turns on reuse of the invoice number.
                            if (item.UseOtherRangeId != null)
                            {
                                CreditNoteUseInvoiceNumber = true;
                            }
                            break;
                        // Counter types outside these six are skipped, and their numbers are not
                        // copied.
                        default:
                            break;
                    }
                }
            }

        }


        /// <summary>
        /// Builds a new range with a fresh id. By default every document type borrows from the
        /// default range, and credit notes reuse invoice numbers.
        /// </summary>
        protected override void Child_Create()
        {
            // Values are set with checks bypassed, so none of the rules fire one by one while the
            // defaults go in.
            using (BypassPropertyChecks)
            {
                Name = String.Empty;
                NumberRangeId = Guid.NewGuid();

                var defaultGuid = NumberRangeList.DefaultNumberRangeId;
                OfferNumberUseOtherRange = defaultGuid;
                SalesOrderNumberUseOtherRange = defaultGuid;
                PackingListNumberUseOtherRange = defaultGuid;
                DeliveryNoteNumberUseOtherRange = defaultGuid;
                InvoiceNumberUseOtherRange = defaultGuid;
                CreditNoteUseInvoiceNumber = true;
            }
            // Runs all rules once after the defaults are in place. The empty Name is checked
            // against the minimum length here. CreditNoteUseInvoiceNumber being true also clears
            // CreditNoteNumber, which is already null.
            BusinessRules.CheckRules();

        }

        /// <summary>
        /// Uses the data portal child create, which ends in Child_Create.
        /// </summary>
        public static NumberRangeControlRangesItem CreateNew()
        {
            return DataPortal.CreateChild<NumberRangeControlRangesItem>();
        }


        /// <summary>
        /// Registers each rule twice, once per side of a pair. Setting either the number or the
        /// borrowed range clears the other one.
        /// </summary>
        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();



            // For example, typing 100 into OfferNumber sets OfferNumberUseOtherRange to null.
            // Picking a range afterwards sets OfferNumber back to null.
            BusinessRules.AddRule(new OnSetFirstSetOtherToNullChangedRule(OfferNumberProperty, OfferNumberUseOtherRangeProperty));
            BusinessRules.AddRule(new OnSetFirstSetOtherToNullChangedRule(OfferNumberUseOtherRangeProperty, OfferNumberProperty));

            BusinessRules.AddRule(new OnSetFirstSetOtherToNullChangedRule(SalesOrderNumberProperty, SalesOrderNumberUseOtherRangeProperty));
            BusinessRules.AddRule(new OnSetFirstSetOtherToNullChangedRule(SalesOrderNumberUseOtherRangeProperty, SalesOrderNumberProperty));

            BusinessRules.AddRule(new OnSetFirstSetOtherToNullChangedRule(PackingListNumberProperty, PackingListNumberUseOtherRangeProperty));
            BusinessRules.AddRule(new OnSetFirstSetOtherToNullChangedRule(PackingListNumberUseOtherRangeProperty, PackingListNumberProperty));

            BusinessRules.AddRule(new OnSetFirstSetOtherToNullChangedRule(DeliveryNoteNumberProperty, DeliveryNoteNumberUseOtherRangeProperty));
            BusinessRules.AddRule(new OnSetFirstSetOtherToNullChangedRule(DeliveryNoteNumberUseOtherRangeProperty, DeliveryNoteNumberProperty));

            BusinessRules.AddRule(new OnSetFirstSetOtherToNullChangedRule(InvoiceNumberProperty, InvoiceNumberUseOtherRangeProperty));
            BusinessRules.AddRule(new OnSetFirstSetOtherToNullChangedRule(InvoiceNumberUseOtherRangeProperty, InvoiceNumberProperty));

            // The credit note pair uses its own two rules because one side is a bool: false, not
            // null, means "not in use".
            BusinessRules.AddRule(new CreditNoteNumberChangedRule(CreditNoteNumberProperty));
            BusinessRules.AddRule(new CreditNoteUseInvoiceNumberChangedRule(CreditNoteUseInvoiceNumberProperty));



            // Name must be between 5 and 255 characters. Priority 0 places these checks among the
            // earliest rules run for Name.
            BusinessRules.AddRule(new POMinLength(NameProperty, 5) { Priority = 0 });
            BusinessRules.AddRule(new POMaxLength(NameProperty, 255) { Priority = 0 });

        }
        /// <summary>
        /// Clears the second property whenever the primary property is set to a non-null value.
        /// Setting the primary to null leaves the second untouched.
        /// </summary>
        private class OnSetFirstSetOtherToNullChangedRule : BusinessRule
        {
            private readonly IPropertyInfo _secondProperty;

            public OnSetFirstSetOtherToNullChangedRule(IPropertyInfo primaryProperty, IPropertyInfo secondProperty)
                : base(primaryProperty)
            {
                _secondProperty = secondProperty;
                // Only the primary value is read, so only it is listed as input. The second
                // property is written, not read.
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var primary = context.InputPropertyValues[PrimaryProperty];

                if (primary != null)
                {
                    // LoadProperty writes the value without running the second property's own
                    // rules. Because of this the paired rule does not fire back and undo the
                    // change.
                    LoadProperty(context.Target, _secondProperty, null);
                }
            }

        }

        /// <summary>
        /// When a credit note number is entered, this turns off reuse of the invoice number.
        /// </summary>
        private class CreditNoteNumberChangedRule : BusinessRule
        {

            public CreditNoteNumberChangedRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var primary = context.Target as NumberRangeControlRangesItem;
                if (primary == null)
                {
                    return;
                }
                // Writing through the property setter runs the rule for
                // CreditNoteUseInvoiceNumber. Since the new value is false, that rule changes
                // nothing further.
                if (primary.CreditNoteNumber != null)
                {
                    primary.CreditNoteUseInvoiceNumber = false;
                }
            }

        }
        /// <summary>
        /// When invoice number reuse is switched on, this clears any credit note number of the
        /// range's own.
        /// </summary>
        private class CreditNoteUseInvoiceNumberChangedRule : BusinessRule
        {

            public CreditNoteUseInvoiceNumberChangedRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var primary = context.Target as NumberRangeControlRangesItem;
                if (primary == null)
                {
                    return;
                }
                // Switching the flag off leaves CreditNoteNumber unchanged. In that case neither
                // credit note option may be set.
                if (primary.CreditNoteUseInvoiceNumber)
                {
                    primary.CreditNoteNumber = null;
                }
            }

        }


        /// <summary>
        /// Gives NumberRangeId to CSLA as the identity value of this object.
        /// </summary>
        protected override object GetIdValue()
        {
            return NumberRangeId;
        }
    }
}
