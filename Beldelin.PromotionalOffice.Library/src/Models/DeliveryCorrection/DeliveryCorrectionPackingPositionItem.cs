/*
 * Holds one packing position of a delivery correction as a CSLA child business object: article
 * identity, the quantities involved (indent, delivered, delivery, removal, free stock) and the
 * ratio data that ties a child position to its parent. Instances come from Create, which goes
 * through the data portal to Child_Create; that method zeroes six quantities in the caller's unit
 * before CSLA checks the rules. The rules keep DeliveryQuantity and RemovalQuantity non-negative
 * and, for non-production articles, stop delivery from exceeding removal, and the two properties
 * re-run each other's rules. GetChildQuantityForParentQuantity turns a parent quantity into a
 * child quantity using the BelongsTo fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Csla;
using Csla.Core;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.DialogModels;
using Beldelin.PromotionalOffice.Library.DialogModels.AddCombinationDialogModel;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.Models.DeliveryCorrection
{
    /// <summary>
    /// Serializable lets CSLA serialize the object, as its data portal and n-level undo require; as
    /// a BusinessBase child it is created with CreateChild and is not saved on its own.
    /// </summary>
    [Serializable]
    public class DeliveryCorrectionPackingPositionItem : BusinessBase<DeliveryCorrectionPackingPositionItem>
    {
        /// <summary>
        /// Each private static PropertyInfo registers a managed property with CSLA, so GetProperty
        /// and SetProperty in the accessors store the value in CSLA's field manager, track
        /// dirtiness and run any rules bound to that property.
        /// </summary>
        private static readonly PropertyInfo<String>
            MyArticleNumberProperty =
                RegisterProperty<String>(
                    p => p.MyArticleNumber);

        /// <inheritdoc cref="MyArticleNumber"/>
        public String MyArticleNumber
        {
            get
            {
                return GetProperty(MyArticleNumberProperty);
            }
            set
            {
                SetProperty(MyArticleNumberProperty, value);
            }
        }

        private static readonly PropertyInfo<string>
            ArticleNameProperty =
                RegisterProperty<string>(
                    p => p.ArticleName);

        /// <inheritdoc cref="ArticleName"/>
        public string ArticleName
        {
            get
            {
                return GetProperty(ArticleNameProperty);
            }
            set
            {
                SetProperty(ArticleNameProperty, value);
            }
        }

        private static readonly PropertyInfo<Quantity>
            IndentQuantityProperty =
                RegisterProperty<Quantity>(
                    p => p.IndentQuantity);

        /// <inheritdoc cref="IndentQuantity"/>
        public Quantity IndentQuantity
        {
            get
            {
                return this.GetProperty(IndentQuantityProperty);
            }
            set
            {
                this.SetProperty(IndentQuantityProperty, value);
            }
        }

        /// <summary>
        /// How much has been delivered from the position
        /// </summary>
        private static readonly PropertyInfo<Quantity>
            DeliveredQuantityProperty =
                RegisterProperty<Quantity>(
                    p => p.DeliveredQuantity);

        /// <inheritdoc cref="DeliveredQuantity"/>
        public Quantity DeliveredQuantity
        {
            get
            {
                return this.GetProperty(DeliveredQuantityProperty);
            }
            set
            {
                this.SetProperty(DeliveredQuantityProperty, value);
            }
        }

        /// <summary>
        /// Gets the indent delivery quantity.
        /// </summary>
        /// <value>
        ///   The indent delivery quantity.
        /// </value>
        private static readonly PropertyInfo<Quantity>
            IndentDeliveryQuantityProperty =
                RegisterProperty<Quantity>(
                    p => p.IndentDeliveryQuantity);

        /// <inheritdoc cref="IndentDeliveryQuantity"/>
        public Quantity IndentDeliveryQuantity
        {
            get
            {
                return this.GetProperty(IndentDeliveryQuantityProperty);
            }
            set
            {
                this.SetProperty(IndentDeliveryQuantityProperty, value);
            }
        }

        /// <summary>
        /// RemovalQuantity is bound to the non-negative rule, to CheckQuantityMaxRule and to a
        /// Dependency on DeliveryQuantity, so it is one half of the delivery-versus-removal check.
        /// </summary>
        private static readonly PropertyInfo<Quantity>
            RemovalQuantityProperty =
                RegisterProperty<Quantity>(
                    p => p.RemovalQuantity);

        /// <inheritdoc cref="RemovalQuantity"/>
        public Quantity RemovalQuantity
        {
            get
            {
                return this.GetProperty(RemovalQuantityProperty);
            }
            set
            {
                // Setting this outside BypassPropertyChecks runs the RemovalQuantity rules and,
                // through the Dependency rule, the DeliveryQuantity rules too, so an error on
                // either side can appear or clear here.
                this.SetProperty(RemovalQuantityProperty, value);
            }
        }

        /// <summary>
        /// DeliveryQuantity is validated against RemovalQuantity; for a non-production article a
        /// delivery of 5 against a removal of 3 marks the object invalid.
        /// </summary>
        private static readonly PropertyInfo<Quantity>
            DeliveryQuantityProperty =
                RegisterProperty<Quantity>(
                    p => p.DeliveryQuantity);

        /// <inheritdoc cref="DeliveryQuantity"/>
        public Quantity DeliveryQuantity
        {
            get
            {
                return this.GetProperty(DeliveryQuantityProperty);
            }
            set
            {
                // Assigning here triggers the DeliveryQuantity rules and, via Dependency, the
                // RemovalQuantity rules, keeping the error state of both properties consistent.
                this.SetProperty(DeliveryQuantityProperty, value);
            }
        }

        /// <inheritDoc />
        private static readonly PropertyInfo<Quantity>
            FreeStockQuantityProperty =
                RegisterProperty<Quantity>(
                    p => p.FreeStockQuantity
                );

        /// <inheritDoc />
        public Quantity FreeStockQuantity
        {
            get
            {
                return GetProperty(FreeStockQuantityProperty);
            }
            set
            {
                SetProperty(FreeStockQuantityProperty, value);
            }
        }

        private static readonly PropertyInfo<long>
            IndentPositionIdProperty =
                RegisterProperty<long>(
                    p => p.IndentPositionId
                );

        /// <inheritdoc cref="IndentPositionId"/>
        public long IndentPositionId
        {
            get
            {
                return GetProperty(IndentPositionIdProperty);
            }
            set
            {
                SetProperty(IndentPositionIdProperty, value);
            }
        }

        private static readonly PropertyInfo<long>
            ArticleIdProperty =
                RegisterProperty<long>(
                    p => p.ArticleId
                );

        /// <inheritdoc cref="ArticleId"/>
        public long ArticleId
        {
            get
            {
                return GetProperty(ArticleIdProperty);
            }
            set
            {
                SetProperty(ArticleIdProperty, value);
            }
        }

        private static readonly PropertyInfo<long>
            LinkArticleColorSizeIdProperty =
                RegisterProperty<long>(
                    p => p.LinkArticleColorSizeId
                );

        /// <inheritdoc cref="LinkArticleColorSizeId"/>
        public long LinkArticleColorSizeId
        {
            get
            {
                return GetProperty(LinkArticleColorSizeIdProperty);
            }
            set
            {
                SetProperty(LinkArticleColorSizeIdProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the indent position early delivery date.
        /// </summary>
        /// <value>
        /// The indent position early delivery date.
        /// </value>
        private static readonly PropertyInfo<DateTime>
            IndentPositionEarlyDeliveryDateProperty =
                RegisterProperty<DateTime>(
                    p => p.IndentPositionEarlyDeliveryDate
                );

        /// <inheritDoc />
        public DateTime IndentPositionEarlyDeliveryDate
        {
            get
            {
                return GetProperty(IndentPositionEarlyDeliveryDateProperty);
            }
            set
            {
                SetProperty(IndentPositionEarlyDeliveryDateProperty, value);
            }
        }

        /// <summary>
        /// QuantityPackable is not set by Child_Create, so it keeps its registered default until a
        /// caller assigns it.
        /// </summary>
        private static readonly
            PropertyInfo<Quantity>
            QuantityPackableProperty = RegisterProperty<Quantity>(
                p => p.QuantityPackable
                );

        /// <inheritdoc cref="Position.QuantityPackable"/>
        public Quantity QuantityPackable
        {
            get
            {
                return GetProperty(QuantityPackableProperty);
            }
            set
            {
                SetProperty(QuantityPackableProperty, value);
            }
        }

        private static readonly
            PropertyInfo<int>
            StorageLocationIdProperty = RegisterProperty<int>(
                p => p.StorageLocationId
                );

        /// <inheritDoc />
        public int StorageLocationId
        {
            get
            {
                return GetProperty(StorageLocationIdProperty);
            }
            set
            {
                SetProperty(StorageLocationIdProperty, value);
            }
        }

        /// <summary>
        /// FreeStockQuantityOriginal is a separate stored value from FreeStockQuantity;
        /// Child_Create zeroes FreeStockQuantity but leaves this one at its default.
        /// </summary>
        private static readonly
            PropertyInfo<Quantity>
            FreeStockQuantityOriginalProperty = RegisterProperty<Quantity>(
                p => p.FreeStockQuantityOriginal);

        /// <inheritdoc cref="Position.FreeStockQuantity"/>
        public Quantity FreeStockQuantityOriginal
        {
            get { return GetProperty(FreeStockQuantityOriginalProperty); }
            set { SetProperty(FreeStockQuantityOriginalProperty, value); }
        }

        /// <summary>
        /// When true, CheckQuantityMaxRule skips its comparison, so a production article may
        /// deliver more than is removed from storage.
        /// </summary>
        private static readonly PropertyInfo<bool>
            IsProductionArticleProperty =
                RegisterProperty<bool>(
                    p => p.IsProductionArticle
                );

        /// <inheritdoc cref="IsProductionArticle"/>
        public bool IsProductionArticle
        {
            get
            {
                return GetProperty(IsProductionArticleProperty);
            }
            set
            {
                SetProperty(IsProductionArticleProperty, value);
            }
        }

        /// <summary>
        /// BelongsToPosition and the BelongsToQuantityNumerator, BelongsToQuantityDenominator,
        /// BelongsToResultRoundDigits and BelongsToQuantityType values that follow are the inputs
        /// GetChildQuantityForParentQuantity reads; none of them is set by Child_Create.
        /// </summary>
        private static readonly PropertyInfo<long?>
            BelongsToPositionProperty =
                RegisterProperty<long?>(
                    p => p.BelongsToPosition
                );

        /// <summary>
        /// Begrenzung, 
        /// wenn das stammposition anteil raussucht.
        /// </summary>
        public long? BelongsToPosition
        {
            get
            {
                return GetProperty(BelongsToPositionProperty);
            }
            set
            {
                SetProperty(BelongsToPositionProperty, value);
            }
        }

        /// <summary>
        /// Begrenzung,
        /// wenn das stammposition anteil raussucht.
        /// </summary>
        private static readonly PropertyInfo<Quantity>
            BelongsToQuantityNumeratorProperty =
                RegisterProperty<Quantity>(
                    p => p.BelongsToQuantityNumerator
                );

        /// <inheritdoc cref="BelongsToQuantityNumerator"/>
        public Quantity BelongsToQuantityNumerator
        {
            get
            {
                return GetProperty(BelongsToQuantityNumeratorProperty);
            }
            set
            {
                SetProperty(BelongsToQuantityNumeratorProperty, value);
            }
        }

        /// <summary>
        /// Begrenzung, 
        /// wenn das stammposition anteil raussucht.
        /// </summary>
        private static readonly PropertyInfo<Quantity>
            BelongsToQuantityDenominatorProperty =
                RegisterProperty<Quantity>(
                    p => p.BelongsToQuantityDenominator
                );

        /// <inheritdoc cref="BelongsToQuantityDenominator"/>
        public Quantity BelongsToQuantityDenominator
        {
            get
            {
                return GetProperty(BelongsToQuantityDenominatorProperty);
            }
            set
            {
                SetProperty(BelongsToQuantityDenominatorProperty, value);
            }
        }

        /// <summary>
        /// Begrenzung,
        /// wenn das stammposition anteil raussucht.
        /// </summary>
        private static readonly PropertyInfo<int>
            BelongsToResultRoundDigitsProperty =
                RegisterProperty<int>(
                    p => p.BelongsToResultRoundDigits
                );

        /// <inheritdoc cref="BelongsToResultRoundDigits"/>
        public int BelongsToResultRoundDigits
        {
            get
            {
                return GetProperty(BelongsToResultRoundDigitsProperty);
            }
            set
            {
                SetProperty(BelongsToResultRoundDigitsProperty, value);
            }
        }

        /// <summary>
        /// Begrenzung, 
        /// wenn das stammposition anteil raussucht.
        /// </summary>
        private static readonly PropertyInfo<QuantityTypeEnum>
            BelongsToQuantityTypeProperty =
                RegisterProperty<QuantityTypeEnum>(
                    p => p.BelongsToQuantityType
                );

        /// <inheritdoc cref="BelongsToQuantityType"/>
        public QuantityTypeEnum BelongsToQuantityType
        {
            get
            {
                return GetProperty(BelongsToQuantityTypeProperty);
            }
            set
            {
                SetProperty(BelongsToQuantityTypeProperty, value);
            }
        }

        private static readonly PropertyInfo<long?>
            RootIdProperty =
                RegisterProperty<long?>(
                    p => p.RootId
                );

        /// <summary>
        /// Gets the root identifier.
        /// </summary>
        /// <value>
        /// The root identifier.
        /// </value>
        public long? RootId
        {
            get
            {
                return GetProperty(RootIdProperty);
            }
            set
            {
                SetProperty(RootIdProperty, value);
            }
        }

        private static readonly PropertyInfo<bool>
            HasBettermentProperty =
                RegisterProperty<bool>(
                    p => p.HasBetterment
                );

        /// <summary>
        /// Gets or sets a value indicating whether [is betterment].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is betterment]; otherwise, <c>false</c>.
        /// </value>
        public bool HasBetterment
        {
            get
            {
                return GetProperty(HasBettermentProperty);
            }
            set
            {
                SetProperty(HasBettermentProperty, value);
            }
        }

        /// <inheritdoc cref="Position.IndentRestQuantity"/>
        public Quantity IndentRestQuantity
        {
            // Not a registered property: the value is recomputed on each read from IndentQuantity
            // and DeliveredQuantity through Quantity.SaveSub, and it raises no change notification
            // of its own when either input changes.
            get
            {
                return Quantity.SaveSub(IndentQuantity, DeliveredQuantity);
            }
        }

        private static readonly PropertyInfo<bool>
            IsExpenseProperty =
                RegisterProperty<bool>(
                    p => p.IsExpense
                );

        /// <inheritdoc cref="IsExpense"/>
        public bool IsExpense
        {
            get
            {
                return GetProperty(IsExpenseProperty);
            }
            set
            {
                SetProperty(IsExpenseProperty, value);
            }
        }

        /// <summary>
        /// Prüft, ob die Position eine Auskunftsposition ist und die Entnahmemenge somit geblockt ist.
        /// </summary>
        private static readonly PropertyInfo<bool>
            RemovalQuantityBlockedProperty =
                RegisterProperty<bool>(
                    p => p.RemovalQuantityBlocked
                );

        /// <inheritdoc cref="RemovalQuantityBlocked"/>
        public bool RemovalQuantityBlocked
        {
            get
            {
                return GetProperty(RemovalQuantityBlockedProperty);
            }
            set
            {
                SetProperty(RemovalQuantityBlockedProperty, value);
            }
        }

        /// <summary>
        /// CSLA runs rules in ascending Priority; with its default processing-through priority of
        /// zero, the priority-1 max check is skipped for a property whose priority-0 non-negative
        /// rule has already failed.
        /// </summary>
        protected override void AddBusinessRules()
        {
            // Priority 0 keeps the non-negative check first, so a negative delivery never reaches
            // the comparison with removal.
            BusinessRules.AddRule(
                new NonNegativeQuantityRequiredRule(
                    DeliveryQuantityProperty
                )
                {
                    Priority = 0
                }
            );
            BusinessRules.AddRule(
                new NonNegativeQuantityRequiredRule(
                    RemovalQuantityProperty
                )
                {
                    Priority = 0
                }
            );

            // CheckQuantityMaxRule is added once per side so that the same
            // delivery-exceeds-removal error is shown on whichever property the user is editing.
            BusinessRules.AddRule(
                new CheckQuantityMaxRule(DeliveryQuantityProperty)
                {
                    Priority = 1
                }
            );

            BusinessRules.AddRule(
                new CheckQuantityMaxRule(RemovalQuantityProperty)
                {
                    Priority = 1
                }
            );

            // Dependency makes a change to DeliveryQuantity also re-run the rules of
            // RemovalQuantity; without it, fixing one side would leave a stale error on the other.
            BusinessRules.AddRule(
                new Dependency
                (
                    DeliveryQuantityProperty,
                    RemovalQuantityProperty
                )
            );

            // The reverse Dependency; with both in place, raising RemovalQuantity from 3 to 5
            // against a delivery of 5 clears the error on DeliveryQuantity as well.
            BusinessRules.AddRule(
                new Dependency
                (
                    RemovalQuantityProperty,
                    DeliveryQuantityProperty
                )
            );
        }

        /// <summary>
        /// Creates the specified initialize unit.
        /// </summary>
        /// <param name="initializeUnit">The initialize unit.</param>
        /// <returns></returns>
        public static DeliveryCorrectionPackingPositionItem Create(Unit initializeUnit)
        {
            // CreateChild calls the Child_Create overload whose parameter matches initializeUnit,
            // so the unit reaches the quantity initialisation below.
            var dao = DataPortal.CreateChild<DeliveryCorrectionPackingPositionItem>(
                    initializeUnit
                );


            return dao;
        }

        /// <summary>
        /// Runs only through the data portal from Create; it gives the main quantities a defined
        /// zero value so rules and arithmetic do not meet unset quantities.
        /// </summary>
        protected void Child_Create(Unit initializeUnit)
        {
            // BypassPropertyChecks suppresses rule checks and change notification while the
            // initial values are written, so no rule runs against half-initialised state.
            using (BypassPropertyChecks)
            {
                // All six quantities get the same unit, so later comparisons such as delivery
                // against removal are made between quantities in one unit.
                this.DeliveredQuantity = new Quantity(0, initializeUnit);
                this.DeliveryQuantity = new Quantity(0, initializeUnit);
                this.IndentQuantity = new Quantity(0, initializeUnit);
                this.IndentDeliveryQuantity = new Quantity(0, initializeUnit);
                this.RemovalQuantity = new Quantity(0, initializeUnit);
                this.FreeStockQuantity = new Quantity(0, initializeUnit);
            }
            // base.Child_Create comes after the assignments because in CSLA it checks the business
            // rules; with delivery and removal both zero, the non-negative rules pass and 0 > 0 is
            // false, so a new item starts valid.
            base.Child_Create();
        }

        /// <summary>
        /// Calculates the quantity the given child would require if it's 'assigned' quantity
        /// was the given parent quantity.
        /// </summary>
        public static Quantity GetChildQuantityForParentQuantity(
            DeliveryCorrectionPackingPositionItem position,
            Quantity parentQuantity
        )
        {
            // The caller must pass a non-null position, since its BelongsTo fields are read
            // without a check.
            Quantity quantity;
            // A Unique quantity type makes the child quantity fixed: the numerator is returned and
            // parentQuantity is ignored.
            if (position.BelongsToQuantityType == QuantityTypeEnum.Unique)
            {
                quantity = position.BelongsToQuantityNumerator;
            }
            else
            {
                // Every other type delegates to ChildElement.CalculateRoundetQuantity; note that
                // the denominator is passed before the numerator, and the round digits and type go
                // through unchanged.
                quantity = ChildElement.CalculateRoundetQuantity(
                    parentQuantity,
                    position.BelongsToQuantityDenominator,
                    position.BelongsToQuantityNumerator,
                    position.BelongsToResultRoundDigits,
                    position.BelongsToQuantityType
                );
            }

            return quantity;
        }

        #region Rule classes

        /// <summary>
        /// Compares DeliveryQuantity with RemovalQuantity regardless of which property it is
        /// attached to; the primary property only decides where the error is shown.
        /// </summary>
        private class CheckQuantityMaxRule
            : Csla.Rules.BusinessRule
        {
            public CheckQuantityMaxRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                // Declaring the primary property as input makes CSLA supply its current value to
                // the rule context when the rule runs.
                this.InputProperties = new List<IPropertyInfo> { this.PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                // The rule is written for this class only; any other target type is ignored
                // instead of failing.
                var target = context.Target as DeliveryCorrectionPackingPositionItem;
                if (target == null)
                {
                    return;
                }

                // Production articles are exempt; for others, a delivery of 4 against a removal of
                // 4 passes, and only a strictly larger delivery is an error.
                if (!target.IsProductionArticle && target.DeliveryQuantity > target.RemovalQuantity)
                {
                    // The message text comes from the translator service registered in the current
                    // business-rules context, so that service must be available whenever the rule
                    // fires.
                    var translatorModule = DefaultBusinessRulesContext.Current
                        .GetService<ITranslatorModule>();
                    var message = translatorModule.GetLanguageString("CantDeliverMoreThanTakenFromStorage");
                    // The error goes on the primary property, so with both rules registered a
                    // single violation marks both DeliveryQuantity and RemovalQuantity as broken.
                    context.AddErrorResult(this.PrimaryProperty, message);
                }
            }
        }

        #endregion
    }
}
