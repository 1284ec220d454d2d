/*
 * Holds one delivery-correction row as a CSLA child business object that a tree view binds to,
 * with the row's own sub-positions nested beneath it. Values live in CSLA managed fields
 * registered through static PropertyInfo objects. The Create factory goes through the data portal
 * to Child_Create, which sets four quantities to zero in a given unit before CSLA's default create
 * logic runs the business rules. The rules keep QuantityToDeliverNow non-negative and compare it
 * with QuantityPackable, and a change to either property re-checks QuantityToDeliverNow.
 * RestQuantity is derived on each read rather than stored.
 */
using System;
using System.Linq;
using Csla;
using Beldelin.PromotionalOffice.Common;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Csla.Rules.CommonRules;
using NHibernate;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination;

namespace Beldelin.PromotionalOffice.Library.Models.DeliveryCorrection
{
    /// <summary>
    /// sub position wrapper for tree view component
    /// </summary>
    [Serializable]
    public class DeliveryCorrectionPartialPositionItem : BusinessBase<DeliveryCorrectionPartialPositionItem>
    {
        #region properties

        /// <summary>
        /// Each property pairs a static PropertyInfo with accessors that go through GetProperty and
        /// SetProperty, so CSLA's field manager stores the value, SetProperty raises change
        /// notification and runs the rules attached to that property, and the value takes part in
        /// dirty tracking and serialization.
        /// </summary>
        private static readonly PropertyInfo<string> MyArticleNumberProperty = RegisterProperty<string>(p => p.MyArticleNumber);
        public string MyArticleNumber
        {
            get { return GetProperty(MyArticleNumberProperty); }
            set { SetProperty(MyArticleNumberProperty, value); }
        }

        private static readonly PropertyInfo<string> ArticleNameProperty = RegisterProperty<string>(p => p.ArticleName);
        public string ArticleName
        {
            get { return GetProperty(ArticleNameProperty); }
            set { SetProperty(ArticleNameProperty, value); }
        }

        private static readonly PropertyInfo<Quantity> IndentQuantityProperty = RegisterProperty<Quantity>(p => p.IndentQuantity);
        public Quantity IndentQuantity
        {
            get { return GetProperty(IndentQuantityProperty); }
            set { SetProperty(IndentQuantityProperty, value); }
        }

        private static readonly PropertyInfo<Quantity> DeliveredQuantityProperty = RegisterProperty<Quantity>(p => p.DeliveredQuantity);
        public Quantity DeliveredQuantity
        {
            get { return GetProperty(DeliveredQuantityProperty); }
            set { SetProperty(DeliveredQuantityProperty, value); }
        }

        private static readonly PropertyInfo<Quantity> QuantityToDeliverNowProperty = RegisterProperty<Quantity>(p => p.QuantityToDeliverNow);
        public Quantity QuantityToDeliverNow
        {
            get { return GetProperty(QuantityToDeliverNowProperty); }
            set { SetProperty(QuantityToDeliverNowProperty, value); }
        }

        private static readonly PropertyInfo<Quantity> QuantityPackableProperty = RegisterProperty<Quantity>(p => p.QuantityPackable);
        public Quantity QuantityPackable
        {
            get { return GetProperty(QuantityPackableProperty); }
            set { SetProperty(QuantityPackableProperty, value); }
        }

        private static readonly PropertyInfo<long> IndentPositionIdProperty = RegisterProperty<long>(p => p.IndentPositionId);
        public long IndentPositionId
        {
            get { return GetProperty(IndentPositionIdProperty); }
            set { SetProperty(IndentPositionIdProperty, value); }
        }

        private static readonly PropertyInfo<long> ArticleIdProperty = RegisterProperty<long>(p => p.ArticleId);
        public long ArticleId
        {
            get { return GetProperty(ArticleIdProperty); }
            set { SetProperty(ArticleIdProperty, value); }
        }

        private static readonly PropertyInfo<long> LinkArticleColorSizeIdProperty = RegisterProperty<long>(p => p.LinkArticleColorSizeId);
        public long LinkArticleColorSizeId
        {
            get { return GetProperty(LinkArticleColorSizeIdProperty); }
            set { SetProperty(LinkArticleColorSizeIdProperty, value); }
        }

        private static readonly PropertyInfo<DateTime> IndentPositionEarlyDeliveryDateProperty = RegisterProperty<DateTime>(p => p.IndentPositionEarlyDeliveryDate);
        public DateTime IndentPositionEarlyDeliveryDate
        {
            get { return GetProperty(IndentPositionEarlyDeliveryDateProperty); }
            set { SetProperty(IndentPositionEarlyDeliveryDateProperty, value); }
        }

        private static readonly PropertyInfo<int> StorageLocationIdProperty = RegisterProperty<int>(p => p.StorageLocationId);
        public int StorageLocationId
        {
            get { return GetProperty(StorageLocationIdProperty); }
            set { SetProperty(StorageLocationIdProperty, value); }
        }

        private static readonly PropertyInfo<bool> IsProductionArticleProperty = RegisterProperty<bool>(p => p.IsProductionArticle);
        public bool IsProductionArticle
        {
            get { return GetProperty(IsProductionArticleProperty); }
            set { SetProperty(IsProductionArticleProperty, value); }
        }

        /// <summary>
        /// Registered as a child relationship, so CSLA takes the nested list into account when it
        /// works out whether this item is dirty or valid. The property has no setter, so callers
        /// change the list's contents but cannot replace the list.
        /// </summary>
        private static readonly PropertyInfo<DeliveryCorrectionPartialPositionList> SubPositionsProperty = RegisterProperty<DeliveryCorrectionPartialPositionList>(p => p.SubPositions, RelationshipTypes.Child);
        public DeliveryCorrectionPartialPositionList SubPositions
        {
            get
            {
                // The list is created lazily on first read, so an item that never has
                // sub-positions does not allocate one.
                if (!FieldManager.FieldExists(SubPositionsProperty))
                {
                    // LoadProperty stores the empty list without raising change notification or
                    // running rules, so reading SubPositions does not mark a freshly loaded item
                    // as changed.
                    LoadProperty(SubPositionsProperty, DeliveryCorrectionPartialPositionList.CreateNew());
                }

                return GetProperty(SubPositionsProperty);
            }
        }

        /// <summary>
        /// So we could sort all the parents with its children in one list again
        /// </summary>
        private static readonly PropertyInfo<Nullable<long>> BelongsToPositionProperty = RegisterProperty<Nullable<long>>(p => p.BelongsToPosition);
        public Nullable<long> BelongsToPosition
        {
            get { return GetProperty(BelongsToPositionProperty); }
            set { SetProperty(BelongsToPositionProperty, value); }
        }

        /// <summary>
        /// To calculate the Quantity to deliver now from sub positions
        /// </summary>
        private static readonly PropertyInfo<Quantity> BelongsToQuantityNumeratorProperty = RegisterProperty<Quantity>(p => p.BelongsToQuantityNumerator);
        public Quantity BelongsToQuantityNumerator
        {
            get { return GetProperty(BelongsToQuantityNumeratorProperty); }
            set { SetProperty(BelongsToQuantityNumeratorProperty, value); }
        }

        /// <summary>
        /// To calculate the Quantity to deliver now from sub positions
        /// </summary>
        private static readonly PropertyInfo<Quantity> BelongsToQuantityDenominatorProperty = RegisterProperty<Quantity>(p => p.BelongsToQuantityDenominator);
        public Quantity BelongsToQuantityDenominator
        {
            get { return GetProperty(BelongsToQuantityDenominatorProperty); }
            set { SetProperty(BelongsToQuantityDenominatorProperty, value); }
        }

        private static readonly PropertyInfo<int> BelongsToResultRoundDigitsProperty = RegisterProperty<int>(p => p.BelongsToResultRoundDigits);
        public int BelongsToResultRoundDigits
        {
            get { return GetProperty(BelongsToResultRoundDigitsProperty); }
            set { SetProperty(BelongsToResultRoundDigitsProperty, value); }
        }

        private static readonly PropertyInfo<QuantityTypeEnum> BelongsToQuantityTypeProperty = RegisterProperty<QuantityTypeEnum>(p => p.BelongsToQuantityType);
        public Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination.QuantityTypeEnum BelongsToQuantityType
        {
            get { return GetProperty(BelongsToQuantityTypeProperty); }
            set { SetProperty(BelongsToQuantityTypeProperty, value); }
        }

        private static readonly PropertyInfo<bool> HasBettermentProperty = RegisterProperty<bool>(p => p.HasBetterment);
        public bool HasBetterment
        {
            get { return GetProperty(HasBettermentProperty); }
            set { SetProperty(HasBettermentProperty, value); }
        }

        private static readonly PropertyInfo<Nullable<long>> RootIdProperty = RegisterProperty<Nullable<long>>(p => p.RootId);
        public Nullable<long> RootId
        {
            get { return GetProperty(RootIdProperty); }
            set { SetProperty(RootIdProperty, value); }
        }

        private static readonly PropertyInfo<bool> IsExpenseProperty = RegisterProperty<bool>(p => p.IsExpense);
        public bool IsExpense
        {
            get { return GetProperty(IsExpenseProperty); }
            set { SetProperty(IsExpenseProperty, value); }
        }

        /// <summary>
        /// Computed on each read from the two stored quantities using Quantity's subtraction, and
        /// it is not a registered property, so it raises no change notification of its own. For
        /// example, an indent quantity of 10 and a delivered quantity of 4 give a rest of 6.
        /// </summary>
        public Quantity RestQuantity
        {
            get { return IndentQuantity - DeliveredQuantity; }
        }

        #endregion

        protected override void AddBusinessRules()
        {
            // Priorities 0 and 1 make the non-negative check run before the comparison with
            // QuantityPackable. CSLA does not run a higher-priority rule once an earlier one has
            // failed, so a negative quantity reports only the first broken rule.
            Int32 i = 0;
            BusinessRules.AddRule(new NonNegativeQuantityRequiredRule(QuantityToDeliverNowProperty) { Priority = i++ });
            // Receives QuantityPackable as the primary property, QuantityToDeliverNow as the
            // property it checks against, and "QuantityHigherThanPackable" as its message key.
            BusinessRules.AddRule(new QuantitySmalerThanRule(QuantityPackableProperty, QuantityToDeliverNowProperty, "QuantityHigherThanPackable") { Priority = i++ });

            // CSLA's Dependency rule re-runs the rules of QuantityToDeliverNow whenever
            // QuantityPackable changes. Without it, a packable quantity lowered below the current
            // delivery quantity would leave the item marked valid.
            BusinessRules.AddRule(new Dependency(QuantityPackableProperty, QuantityToDeliverNowProperty));
        }

        #region Factory Methods

        /// <summary>
        /// Uses CreateChild, so the item is marked as a child object and is saved through its
        /// parent rather than on its own. The unit is passed through to Child_Create.
        /// </summary>
        public static DeliveryCorrectionPartialPositionItem Create(Beldelin.PromotionalOffice.Common.Unit initializeUnit)
        {
            return DataPortal.CreateChild<DeliveryCorrectionPartialPositionItem>(initializeUnit);
        }


        /// <summary>
        /// Called by the data portal during CreateChild. The unit argument becomes the unit of all
        /// four starting quantities, so later arithmetic such as RestQuantity works on values in
        /// one unit.
        /// </summary>
        protected void Child_Create(Beldelin.PromotionalOffice.Common.Unit initializeUnit)
        {
            // Suppresses rule checks and change notifications while the starting values are set,
            // so the partly set state is never validated and the new item is not flagged as edited
            // by a user.
            using (BypassPropertyChecks)
            {
                QuantityToDeliverNow = new Quantity(0, initializeUnit);
                DeliveredQuantity = new Quantity(0, initializeUnit);
                IndentQuantity = new Quantity(0, initializeUnit);
                QuantityPackable = new Quantity(0, initializeUnit);
            }

            // Runs CSLA's default child-create logic after all four quantities exist, so the
            // business rules check a complete set of starting values.
            base.Child_Create();
        }


        #endregion
    }
}
