/*
 * Holds one betterment row of the indent processing dialog as a CSLA child business object. Each
 * stored value except three auto-properties is a registered managed property, read and written
 * through GetProperty and SetProperty, so writes run the rules and mark the object changed. New
 * rows come from CreateNewObject, which creates the child through the data portal and then stamps
 * a negative temporary id from a process-wide counter. AddBusinessRules links the order,
 * extra-order, reserve and maximum quantities: non-negative checks run first, then two nested
 * rules compare the quantities, and dependencies rerun them when any linked value changes. Action
 * and IndentNumberFull are read-only values derived from other properties.
 */
using Csla;
using Csla.Core;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Translation;
using System;
using System.Collections.Generic;
using System.Threading;


namespace Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing
{
    [Serializable]
    public class IndentProcessDialogObjectBetterment : BusinessBase<IndentProcessDialogObjectBetterment>, IProcessingItemCreation, IIndentProcessDialogBindingObject
    {
        #region private class var
        /// <summary>
        /// Backs the row's own id. It has only a private getter and is written solely by
        /// CreateUniqueId through LoadProperty, so assigning it runs no rules and does not mark the
        /// object dirty.
        /// </summary>
        private static readonly PropertyInfo<long> IndentProcessDialogObjectBettermentIdProperty = RegisterProperty<long>(p => p.IndentProcessDialogObjectBettermentId);
        private static readonly PropertyInfo<long> IndentIdProperty = RegisterProperty<long>(p => p.IndentId);
        private static readonly PropertyInfo<string> OrderNumberProperty = RegisterProperty<string>(p => p.OrderNumber);
        private static readonly PropertyInfo<long> ColorIdProperty = RegisterProperty<long>(p => p.ColorId);
        private static readonly PropertyInfo<string> SupplierColorNameProperty = RegisterProperty<string>(p => p.SupplierColorName);
        private static readonly PropertyInfo<long> SizeIdProperty = RegisterProperty<long>(p => p.SizeId);
        private static readonly PropertyInfo<string> SupplierSizeNameProperty = RegisterProperty<string>(p => p.SupplierSizeName);
        private static readonly PropertyInfo<string> SupplierTextProperty = RegisterProperty<string>(p => p.SupplierText);
        private static readonly PropertyInfo<string> MyArticleNumberProperty = RegisterProperty<string>(p => p.MyArticleNumber);
        private static readonly PropertyInfo<string> ArticleNameProperty = RegisterProperty<string>(p => p.ArticleName);
        private static readonly PropertyInfo<string> SupplierArticleNameProperty = RegisterProperty<string>(p => p.SupplierArticleName);
        private static readonly PropertyInfo<string> SupplierArticleDescriptionProperty = RegisterProperty<string>(p => p.SupplierArticleDescription);
        private static readonly PropertyInfo<Quantity> IndentQuantityProperty = RegisterProperty<Quantity>(p => p.IndentQuantity);
        private static readonly PropertyInfo<Quantity> QuantityOrderedProperty = RegisterProperty<Quantity>(p => p.QuantityOrdered);
        private static readonly PropertyInfo<Quantity> QuantityToOrderProperty = RegisterProperty<Quantity>(p => p.QuantityToOrder);
        private static readonly PropertyInfo<IndentProcessDialogObjectPositionNextStationEnum> NextStationTypeProperty = RegisterProperty<IndentProcessDialogObjectPositionNextStationEnum>(p => p.NextStationType);
        private static readonly PropertyInfo<bool> IsDirectDispatchProperty = RegisterProperty<bool>(p => p.IsDirectDispatch);
        private static readonly PropertyInfo<bool> DeliverToNextStationProperty = RegisterProperty<bool>(p => p.DeliverToNextStation);
        private static readonly PropertyInfo<long> PostTargetIdProperty = RegisterProperty<long>(p => p.PostTargetId);
        private static readonly PropertyInfo<string> PostTargetNameProperty = RegisterProperty<string>(p => p.PostTargetName);
        private static readonly PropertyInfo<PrimaryReferenceType> PostTargetTypeProperty = RegisterProperty<PrimaryReferenceType>(p => p.PostTargetType);
        private static readonly PropertyInfo<long> DispatchTargetIdProperty = RegisterProperty<long>(p => p.DispatchTargetId);
        private static readonly PropertyInfo<PrimaryReferenceType> DispatchTargetTypeProperty = RegisterProperty<PrimaryReferenceType>(p => p.DispatchTargetType);
        private static readonly PropertyInfo<string> DispatchTargetNameProperty = RegisterProperty<string>(p => p.DispatchTargetName);
        private static readonly PropertyInfo<long> LinkArticleColorSizeIdProperty = RegisterProperty<long>(p => p.LinkArticleColorSizeId);
        private static readonly PropertyInfo<long> IndentBettermentIdProperty = RegisterProperty<long>(p => p.IndentBettermentId);
        private static readonly PropertyInfo<int> StorageLocationIdProperty = RegisterProperty<int>(p => p.StorageLocationId);
        private static readonly PropertyInfo<long> BettermentDetailsIdProperty = RegisterProperty<long>(p => p.BettermentDetailsId);
        private static readonly PropertyInfo<long> BettermentPositionIdProperty = RegisterProperty<long>(p => p.BettermentPositionId);
        private static readonly PropertyInfo<string> SetupCostDescriptionProperty = RegisterProperty<string>(p => p.SetupCostDescription);
        private static readonly PropertyInfo<decimal> SetupCostEKProperty = RegisterProperty<decimal>(p => p.SetupCostEK);
        private static readonly PropertyInfo<decimal> SetupCostVKProperty = RegisterProperty<decimal>(p => p.SetupCostVK);
        private static readonly PropertyInfo<decimal> BuyingPriceTotalProperty = RegisterProperty<decimal>(p => p.BuyingPriceTotal);
        private static readonly PropertyInfo<string> SupplierNameProperty = RegisterProperty<string>(p => p.SupplierName);
        private static readonly PropertyInfo<bool> SupplierIsProductionSupplierProperty = RegisterProperty<bool>(p => p.SupplierIsProductionSupplier);
        private static readonly PropertyInfo<DateTime> LatestDeliveryDateProperty = RegisterProperty<DateTime>(p => p.LatestDeliveryDate);
        private static readonly PropertyInfo<bool> NextStationIsProductionSupplierProperty = RegisterProperty<bool>(p => p.NextStationIsProductionSupplier);
        private static readonly PropertyInfo<string> IndentCustomerNameProperty = RegisterProperty<string>(p => p.IndentCustomerName);
        private static readonly PropertyInfo<long> IndentNumberProperty = RegisterProperty<long>(p => p.IndentNumber);
        /// <summary>
        /// Internal rather than private, so code elsewhere in this assembly can use this
        /// PropertyInfo directly.
        /// </summary>
        internal static readonly PropertyInfo<Guid?> IndentManagerBettermentDataIdProperty = RegisterProperty<Guid?>(p => p.IndentManagerBettermentDataId);
        /// <summary>
        /// Counter shared by every instance in the process, not per object. Each call to
        /// CreateUniqueId takes the next lower value, so temporary ids run -1, -2, -3 and so on,
        /// and none repeats while the process runs.
        /// </summary>
        private static long lastNewId = 0;
        private static readonly PropertyInfo<decimal> CurrencyFactorProperty = RegisterProperty<decimal>(p => p.CurrencyFactor);
        private static readonly PropertyInfo<string> CurrencyShowProperty = RegisterProperty<string>(p => p.CurrencyShow);
        private static readonly PropertyInfo<long> CurrencyIdProperty = RegisterProperty<long>(p => p.CurrencyId);
        private static readonly PropertyInfo<bool> OrderAllowedProperty = RegisterProperty<bool>(p => p.OrderAllowed);
        private static readonly PropertyInfo<Quantity> BettermentQuantityOrderableProperty = RegisterProperty<Quantity>(p => p.BettermentQuantityOrderable);
        private static readonly PropertyInfo<Quantity> MaxQuantityToOrderProperty = RegisterProperty<Quantity>(p => p.MaxQuantityToOrder);
        private static readonly PropertyInfo<string> JobReferenceProperty = RegisterProperty<string>(p => p.JobReference);
        private static readonly PropertyInfo<string> DeliveryNoticeProperty = RegisterProperty<string>(p => p.DeliveryNotice);
        private static readonly PropertyInfo<string> ContactNoticeProperty = RegisterProperty<string>(p => p.ContactNotice);
        private static readonly PropertyInfo<Quantity> BuyingPriceBaseQuantityProperty = RegisterProperty<Quantity>(p => p.BuyingPriceBaseQuantity);
        private static readonly PropertyInfo<UnitRatio> RatioToPositionProperty = RegisterProperty<UnitRatio>(p => p.RatioToPosition);
        private static readonly PropertyInfo<ArticleCombination.QuantityTypeEnum> BelongsToQuantityTypeProperty = RegisterProperty<ArticleCombination.QuantityTypeEnum>(p => p.BelongsToQuantityType);
        private static readonly PropertyInfo<int> BelongsToResultRoundDigitsProperty = RegisterProperty<int>(p => p.BelongsToResultRoundDigits);

        private static readonly PropertyInfo<Quantity> QuantityToReserveProperty = RegisterProperty<Quantity>(p => p.QuantityToReserve);
        private static readonly PropertyInfo<long?> IndentAdministrativeUserIdProperty = RegisterProperty<long?>(p => p.IndentAdministrativeUserId);
        /// <summary>
        /// Registered as a managed property, unlike QuantityToReserveExtra further down, which is a
        /// plain auto-property. Only this one takes part in the business rules.
        /// </summary>
        private static readonly PropertyInfo<Quantity> QuantityToOrderExtraProperty = RegisterProperty<Quantity>(p => p.QuantityToOrderExtra);
        #endregion


        /// <summary>
        /// Marks the object as a CSLA child, so it is meant to be held and saved through a parent
        /// object or list rather than saved on its own. Creating it with new skips CreateUniqueId,
        /// so its id stays 0.
        /// </summary>
        public IndentProcessDialogObjectBetterment()
        {
            MarkAsChild();
        }

        public Guid? IndentManagerBettermentDataId
        {
            get { return GetProperty(IndentManagerBettermentDataIdProperty); }
            set { SetProperty(IndentManagerBettermentDataIdProperty, value); }
        }
        
        public decimal CurrencyFactor
        {
            get { return GetProperty(CurrencyFactorProperty); }
            set { SetProperty(CurrencyFactorProperty, value); }
        }

        public string CurrencyShow
        {
            get { return GetProperty(CurrencyShowProperty); }
            set { SetProperty(CurrencyShowProperty, value); }
        }

        public long CurrencyId
        {
            get { return GetProperty(CurrencyIdProperty); }
            set { SetProperty(CurrencyIdProperty, value); }
        }

        public bool OrderAllowed
        {
            get { return GetProperty(OrderAllowedProperty); }
            set { SetProperty(OrderAllowedProperty, value); }
        }

        public Quantity BettermentQuantityOrderable
        {
            get { return GetProperty(BettermentQuantityOrderableProperty); }
            set { SetProperty(BettermentQuantityOrderableProperty, value); }
        }

        /// <summary>
        /// Upper limit in CheckQuantityMaxRule for QuantityToReserve plus QuantityToOrder. It must
        /// itself be non-negative and carries the same maximum check, so a limit that drops below
        /// the current sum is flagged on this property as well.
        /// </summary>
        public Quantity MaxQuantityToOrder
        {
            get { return GetProperty(MaxQuantityToOrderProperty); }
            set { SetProperty(MaxQuantityToOrderProperty, value); }
        }

        public string JobReference
        {
            get { return GetProperty(JobReferenceProperty); }
            set { SetProperty(JobReferenceProperty, value); }
        }

        public string DeliveryNotice
        {
            get { return GetProperty(DeliveryNoticeProperty); }
            set { SetProperty(DeliveryNoticeProperty, value); }
        }

        public string ContactNotice
        {
            get { return GetProperty(ContactNoticeProperty); }
            set { SetProperty(ContactNoticeProperty, value); }
        }

        public Quantity BuyingPriceBaseQuantity
        {
            get { return GetProperty(BuyingPriceBaseQuantityProperty); }
            set { SetProperty(BuyingPriceBaseQuantityProperty, value); }
        }

        public UnitRatio RatioToPosition
        {
            get { return GetProperty(RatioToPositionProperty); }
            set { SetProperty(RatioToPositionProperty, value); }
        }

        public ArticleCombination.QuantityTypeEnum BelongsToQuantityType
        {
            get {return GetProperty(BelongsToQuantityTypeProperty);}
            set { SetProperty(BelongsToQuantityTypeProperty,value);}
        }
        public int BelongsToResultRoundDigits
        {
            get {return GetProperty(BelongsToResultRoundDigitsProperty);}
            set { SetProperty(BelongsToResultRoundDigitsProperty,value);}
        }

        /// <summary>
        /// Counts toward the limit in CheckQuantityMaxRule together with QuantityToOrder. It has no
        /// maximum check of its own; a change here reruns the check on QuantityToOrder through the
        /// dependency, and the error appears there.
        /// </summary>
        public Quantity QuantityToReserve
        {
            get { return GetProperty(QuantityToReserveProperty); }
            set { SetProperty(QuantityToReserveProperty, value); }
        }

        public long? IndentAdministrativeUserId {
            get { return GetProperty(IndentAdministrativeUserIdProperty); }
            set { SetProperty(IndentAdministrativeUserIdProperty, value); }
        }

        #region accessor properties
        /// <summary>
        /// Private and get-only, so the temporary id set by CreateUniqueId can't be changed from
        /// outside the class.
        /// </summary>
        private long IndentProcessDialogObjectBettermentId
        {
            get { return GetProperty(IndentProcessDialogObjectBettermentIdProperty); }
        }

        public long IndentId
        {
            get { return GetProperty(IndentIdProperty); }
            set { SetProperty(IndentIdProperty, value); }
        }

        public string OrderNumber
        {
            get { return GetProperty(OrderNumberProperty); }
            set { SetProperty(OrderNumberProperty, value); }
        }

        public long ColorId
        {
            get { return GetProperty(ColorIdProperty); }
            set { SetProperty(ColorIdProperty, value); }
        }

        public string SupplierColorName
        {
            get { return GetProperty(SupplierColorNameProperty); }
            set { SetProperty(SupplierColorNameProperty, value); }
        }

        public long SizeId
        {
            get { return GetProperty(SizeIdProperty); }
            set { SetProperty(SizeIdProperty, value); }
        }

        public string SupplierSizeName
        {
            get { return GetProperty(SupplierSizeNameProperty); }
            set { SetProperty(SupplierSizeNameProperty, value); }
        }

        public string SupplierText
        {
            get { return GetProperty(SupplierTextProperty); }
            set { SetProperty(SupplierTextProperty, value); }
        }

        public string MyArticleNumber
        {
            get { return GetProperty(MyArticleNumberProperty); }
            set { SetProperty(MyArticleNumberProperty, value); }
        }

        public string ArticleName
        {
            get { return GetProperty(ArticleNameProperty); }
            set { SetProperty(ArticleNameProperty, value); }
        }

        /// <summary>
        /// FreeStockQuantity, QuantityReserved and QuantityToReserveExtra are plain
        /// auto-properties, not managed properties. Setting them runs no business rule, raises no
        /// property-changed notification and leaves the dirty state unchanged.
        /// </summary>
        public Quantity FreeStockQuantity
        {
            get;
            set;
        }

        public Quantity QuantityReserved
        {
            get;
            set;
        }

        public Quantity QuantityToReserveExtra
        {
            get;
            set;
        }
        /// <summary>
        /// Must stay zero while QuantityToOrder is zero, which CheckExtraOrderQuantityRule
        /// enforces. It is not part of the sum that CheckQuantityMaxRule compares with
        /// MaxQuantityToOrder.
        /// </summary>
        public Quantity QuantityToOrderExtra
        {
            get { return GetProperty(QuantityToOrderExtraProperty); }
            set { SetProperty(QuantityToOrderExtraProperty, value); }
        }

        /// <summary>
        /// Constant with no backing property, so it is never stored or tracked and is Betterment
        /// for every instance.
        /// </summary>
        public PrimaryReferenceType BindingType
        {
            get { return PrimaryReferenceType.Betterment; }
        }

        public string SupplierArticleName
        {
            get { return GetProperty(SupplierArticleNameProperty); }
            set { SetProperty(SupplierArticleNameProperty, value); }
        }

        public string SupplierArticleDescription
        {
            get { return GetProperty(SupplierArticleDescriptionProperty); }
            set { SetProperty(SupplierArticleDescriptionProperty, value); }
        }

        public Quantity IndentQuantity
        {
            get { return GetProperty(IndentQuantityProperty); }
            set { SetProperty(IndentQuantityProperty, value); }
        }

        public Quantity QuantityOrdered
        {
            get { return GetProperty(QuantityOrderedProperty); }
            set { SetProperty(QuantityOrderedProperty, value); }
        }

        public Quantity QuantityToOrder
        {
            get { return GetProperty(QuantityToOrderProperty); }
            set { SetProperty(QuantityToOrderProperty, value); }
        }

        /// <summary>
        /// Derived on each read from QuantityToOrder, which must be set for this to work. An amount
        /// of 3 gives Order, while an amount of 0 gives Nothing, as would any value below zero.
        /// </summary>
        public IndentProcessDialogObjectPositionActionEnum Action
        {
            get { return (QuantityToOrder.Amount > 0) ? IndentProcessDialogObjectPositionActionEnum.Order : IndentProcessDialogObjectPositionActionEnum.Nothing; }
        }

        public IndentProcessDialogObjectPositionNextStationEnum NextStationType
        {
            get { return GetProperty(NextStationTypeProperty); }
            set { SetProperty(NextStationTypeProperty, value); }
        }

        public bool IsDirectDispatch
        {
            get { return GetProperty(IsDirectDispatchProperty); }
            set { SetProperty(IsDirectDispatchProperty, value); }
        }

        public bool DeliverToNextStation
        {
            get { return GetProperty(DeliverToNextStationProperty); }
            set { SetProperty(DeliverToNextStationProperty, value); }
        }

        public long PostTargetId
        {
            get { return GetProperty(PostTargetIdProperty); }
            set { SetProperty(PostTargetIdProperty, value); }
        }

        public string PostTargetName
        {
            get { return GetProperty(PostTargetNameProperty); }
            set { SetProperty(PostTargetNameProperty, value); }
        }

        public PrimaryReferenceType PostTargetType
        {
            get { return GetProperty(PostTargetTypeProperty); }
            set { SetProperty(PostTargetTypeProperty, value); }
        }

        public long DispatchTargetId
        {
            get { return GetProperty(DispatchTargetIdProperty); }
            set { SetProperty(DispatchTargetIdProperty, value); }
        }

        public PrimaryReferenceType DispatchTargetType
        {
            get { return GetProperty(DispatchTargetTypeProperty); }
            set { SetProperty(DispatchTargetTypeProperty, value); }
        }

        public string DispatchTargetName
        {
            get { return GetProperty(DispatchTargetNameProperty); }
            set { SetProperty(DispatchTargetNameProperty, value); }
        }

        public long LinkArticleColorSizeId
        {
            get { return GetProperty(LinkArticleColorSizeIdProperty); }
            set { SetProperty(LinkArticleColorSizeIdProperty, value); }
        }

        public long IndentBettermentId
        {
            get { return GetProperty(IndentBettermentIdProperty); }
            set { SetProperty(IndentBettermentIdProperty, value); }
        }

        public int StorageLocationId
        {
            get { return GetProperty(StorageLocationIdProperty); }
            set { SetProperty(StorageLocationIdProperty, value); }
        }

        public long BettermentDetailsId
        {
            get { return GetProperty(BettermentDetailsIdProperty); }
            set { SetProperty(BettermentDetailsIdProperty, value); }
        }

        public long BettermentPositionId
        {
            get { return GetProperty(BettermentPositionIdProperty); }
            set { SetProperty(BettermentPositionIdProperty, value); }
        }

        public string SetupCostDescription
        {
            get { return GetProperty(SetupCostDescriptionProperty); }
            set { SetProperty(SetupCostDescriptionProperty, value); }
        }
        public decimal SetupCostEK
        {
            get { return GetProperty(SetupCostEKProperty); }
            set { SetProperty(SetupCostEKProperty, value); }
        }
        public decimal SetupCostVK
        {
            get { return GetProperty(SetupCostVKProperty); }
            set { SetProperty(SetupCostVKProperty, value); }
        }

        public decimal BuyingPriceTotal
        {
            get { return GetProperty(BuyingPriceTotalProperty); }
            set { SetProperty(BuyingPriceTotalProperty, value); }
        }

        public string SupplierName
        {
            get { return GetProperty(SupplierNameProperty); }
            set { SetProperty(SupplierNameProperty, value); }
        }
        

        public bool SupplierIsProductionSupplier
        {
            get { return GetProperty(SupplierIsProductionSupplierProperty); }
            set { SetProperty(SupplierIsProductionSupplierProperty, value); }
        }
        
        public DateTime LatestDeliveryDate
        {
            get { return GetProperty(LatestDeliveryDateProperty); }
            set { SetProperty(LatestDeliveryDateProperty, value); }
        }

        public bool NextStationIsProductionSupplier
        {
            get { return GetProperty(NextStationIsProductionSupplierProperty); }
            set { SetProperty(NextStationIsProductionSupplierProperty, value); }
        }

        /// <summary>
        /// Returns null for every instance, meaning neither true nor false. The row carries no
        /// stock-article flag of its own.
        /// </summary>
        public Nullable<bool> IsStockArticle
        {
            get { return null; }
        }

        public string IndentCustomerName
        {
            get { return GetProperty(IndentCustomerNameProperty); }
            set { SetProperty(IndentCustomerNameProperty, value); }
        }


        public long IndentNumber
        {
            get { return GetProperty(IndentNumberProperty); }
            set { SetProperty(IndentNumberProperty, value); }
        }

        /// <summary>
        /// Derived on each read and never stored. An IndentNumber of 0 yields the translated
        /// "Preview" text instead of a number. Otherwise prefix, number and suffix are joined
        /// without separators, so prefix "A", number 1234 and suffix "-X" give "A1234-X". A null
        /// prefix or suffix adds nothing, since string.Format writes null arguments as empty.
        /// </summary>
        public string IndentNumberFull
        {
            get
            {
                if (IndentNumber == 0)
                {
                    return TranslatorClass.GetLanguageString("Preview");
                }
                return string.Format("{0}{1}{2}", IndentNumberPrefix, IndentNumber, IndentNumberSuffix);
            }
        }

        /// <summary>
        /// Prefix and suffix are registered here beside their properties, and both are internal
        /// like IndentManagerBettermentDataIdProperty. IndentNumberFull is their only reader in
        /// this class.
        /// </summary>
        internal static readonly PropertyInfo<string> IndentNumberPrefixProperty = RegisterProperty<string>(p => p.IndentNumberPrefix);
        public string IndentNumberPrefix
        {
            get { return GetProperty(IndentNumberPrefixProperty); }
            set { SetProperty(IndentNumberPrefixProperty, value); }
        }

        internal static readonly PropertyInfo<string> IndentNumberSuffixProperty = RegisterProperty<string>(p => p.IndentNumberSuffix);
        public string IndentNumberSuffix
        {
            get { return GetProperty(IndentNumberSuffixProperty); }
            set { SetProperty(IndentNumberSuffixProperty, value); }
        }
        #endregion

        /// <summary>
        /// Sets up the per-type rules that CSLA runs whenever one of these properties is set
        /// through SetProperty. The rules only add broken-rule messages; they never change a value.
        /// </summary>
        protected override void AddBusinessRules()
        {
            // Keeps any rules the base class registers ahead of the ones added here.
            base.AddBusinessRules();
            // The non-negative checks run at priority 0, before the priority 1 comparisons below.
            // Under CSLA's default ProcessThroughPriority of zero, a priority 1 rule is skipped
            // once a priority 0 rule has broken for the same property, so a negative quantity
            // reports only the sign error.
            BusinessRules.AddRule(new BusinessRules.CommonRule.NonNegativeQuantityRequiredRule(QuantityToOrderProperty) { Priority = 0 });
            BusinessRules.AddRule(new BusinessRules.CommonRule.NonNegativeQuantityRequiredRule(QuantityToOrderExtraProperty) { Priority = 0 });
            BusinessRules.AddRule(new BusinessRules.CommonRule.NonNegativeQuantityRequiredRule(QuantityToReserveProperty) { Priority = 0 });
            BusinessRules.AddRule(new BusinessRules.CommonRule.NonNegativeQuantityRequiredRule(QuantityToOrderProperty) { Priority = 0 });
            BusinessRules.AddRule(new BusinessRules.CommonRule.NonNegativeQuantityRequiredRule(MaxQuantityToOrderProperty) { Priority = 0 });
            // The same maximum check is attached to both QuantityToOrder and MaxQuantityToOrder,
            // so an excess is flagged on whichever of the two the user is editing. The
            // dependencies below also rerun it on the other one.
            BusinessRules.AddRule(new CheckQuantityMaxRule(QuantityToOrderProperty) { Priority = 1 });
            BusinessRules.AddRule(new CheckQuantityMaxRule(MaxQuantityToOrderProperty) { Priority = 1 });
            // Attached only to QuantityToOrderExtra, so the zero-order error is shown on the extra
            // quantity even when the change came from QuantityToOrder.
            BusinessRules.AddRule(new CheckExtraOrderQuantityRule(QuantityToOrderExtraProperty) { Priority = 1 });
            // These dependencies make the three properties recheck one another. Changing
            // QuantityToOrder, QuantityToOrderExtra or MaxQuantityToOrder reruns the rules on the
            // other two. Changing QuantityToReserve reruns the maximum check on QuantityToOrder.
            BusinessRules.AddRule(new Dependency(QuantityToReserveProperty, QuantityToOrderProperty));
            BusinessRules.AddRule(new Dependency(QuantityToOrderProperty, QuantityToOrderExtraProperty));
            BusinessRules.AddRule(new Dependency(QuantityToOrderProperty, MaxQuantityToOrderProperty));
            BusinessRules.AddRule(new Dependency(QuantityToOrderExtraProperty, QuantityToOrderProperty));
            BusinessRules.AddRule(new Dependency(QuantityToOrderExtraProperty, MaxQuantityToOrderProperty));
            BusinessRules.AddRule(new Dependency(MaxQuantityToOrderProperty, QuantityToOrderProperty));
            BusinessRules.AddRule(new Dependency(MaxQuantityToOrderProperty, QuantityToOrderExtraProperty));
        }

        /// <summary>
        /// Preferred way to make a new row. The data portal creates the child first, then the
        /// temporary id is loaded. Because the id is set after creation, it is not assigned during
        /// the data portal's create step.
        /// </summary>
        public static IndentProcessDialogObjectBetterment CreateNewObject()
        {
            var betterment = DataPortal.CreateChild<IndentProcessDialogObjectBetterment>();
            betterment.CreateUniqueId();
            return betterment;
        }

        private void CreateUniqueId()
        {
            // Interlocked.Decrement changes the shared counter atomically and returns the new
            // value. Two threads creating rows at the same moment therefore still get different
            // ids, for example -4 and -5.
            LoadProperty(IndentProcessDialogObjectBettermentIdProperty, Interlocked.Decrement(ref lastNewId));
        }

        /// <summary>
        /// Rejects an extra order quantity when no normal order quantity is set. It reads
        /// QuantityToOrder and QuantityToOrderExtra straight from the target object rather than
        /// from the rule context's input values.
        /// </summary>
        private class CheckExtraOrderQuantityRule : BusinessRule
        {
            public CheckExtraOrderQuantityRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                // Only the primary property is listed as input, although Execute reads both
                // quantities from the target. The dependencies in AddBusinessRules make changes to
                // the other quantity rerun this rule.
                InputProperties = new List<IPropertyInfo>() { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                // Does nothing when the rule is run against any other type, so it can only report
                // on this class.
                var target = context.Target as IndentProcessDialogObjectBetterment;
                if (target == null) return;
                // Each null check reports its own message and returns at once, so a single run
                // adds at most one error. A missing QuantityToOrder is reported before a missing
                // QuantityToOrderExtra.
                if (target.QuantityToOrder == null)
                {
                    // The translator is fetched from the current rules context's services each
                    // time a message is needed, so that context has to provide it whenever this
                    // rule fails.
                    var translator = DefaultBusinessRulesContext.Current.GetService<Module.Translator.ITranslatorModule>();

                    var translated = translator.GetLanguageString("QuantityToOrderNotSet");

                    context.AddErrorResult(PrimaryProperty, translated);
                    return;
                }
                if (target.QuantityToOrderExtra == null)
                {
                    var translator = DefaultBusinessRulesContext.Current.GetService<Module.Translator.ITranslatorModule>();

                    var translated = translator.GetLanguageString("QuantityToOrderExtraNotSet");

                    context.AddErrorResult(PrimaryProperty, translated);
                    return;
                }
                // Compares only the Amount values. An order of 0 with an extra of 5 fails, an
                // order of 10 with an extra of 5 passes, and an order of 0 with an extra of 0
                // passes.
                if ((target.QuantityToOrder.Amount == 0) && (target.QuantityToOrderExtra.Amount != 0))
                {
                    var translator = DefaultBusinessRulesContext.Current.GetService<Module.Translator.ITranslatorModule>();

                    var translated = translator.GetLanguageString("CantOrderExtraQuantityWithoutNormalQuantity");

                    context.AddErrorResult(PrimaryProperty, translated);
                }
            }

        }

        /// <summary>
        /// Keeps the reserved and ordered quantities together within MaxQuantityToOrder. The extra
        /// order quantity is left out of this sum.
        /// </summary>
        private class CheckQuantityMaxRule : BusinessRule
        {
            public CheckQuantityMaxRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                // As in the other rule, only the primary property is listed, and the values
                // compared are read from the target itself.
                InputProperties = new List<IPropertyInfo>() { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var target = context.Target as IndentProcessDialogObjectBetterment;
                if (target == null) return;
                // All three values must be set before they can be compared. The first null found,
                // in the order reserve, order, maximum, ends the check with its own message.
                if (target.QuantityToReserve == null)
                {
                    var translator = DefaultBusinessRulesContext.Current.GetService<Module.Translator.ITranslatorModule>();

                    var translated = translator.GetLanguageString("QuantityToReserveNotSet");

                    context.AddErrorResult(PrimaryProperty, translated);
                    return;
                }
                if (target.QuantityToOrder == null)
                {
                    var translator = DefaultBusinessRulesContext.Current.GetService<Module.Translator.ITranslatorModule>();

                    var translated = translator.GetLanguageString("QuantityToOrderNotSet");

                    context.AddErrorResult(PrimaryProperty, translated);
                    return;
                }
                if (target.MaxQuantityToOrder == null)
                {
                    var translator = DefaultBusinessRulesContext.Current.GetService<Module.Translator.ITranslatorModule>();

                    var translated = translator.GetLanguageString("MaxQuantityToOrderNotSet");

                    context.AddErrorResult(PrimaryProperty, translated);
                    return;
                }
                // Uses the addition and comparison operators of Quantity. With a reserve of 4 and
                // an order of 7, the sum 11 exceeds a maximum of 10 and the error is added. An
                // order of 6 gives exactly 10, which passes, because only a sum strictly greater
                // than the maximum fails.
                if (target.QuantityToReserve + target.QuantityToOrder > target.MaxQuantityToOrder)
                {
                    var translator = DefaultBusinessRulesContext.Current.GetService<Module.Translator.ITranslatorModule>();

                    var translated = translator.GetLanguageString("CantOrderMoreBettermentsThanAvailableProductsWithoutDirectDispatch");
                    
                    context.AddErrorResult(PrimaryProperty, translated);
                }
            }

        }
    }
}
