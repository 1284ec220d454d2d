/*
 * Holds one combination entry of the article combination dialog as an editable CSLA child object.
 * The entry carries an article reference, combination and quantity type, a link number, a
 * numerator and denominator quantity, and the number of rounding digits for the result. Color and
 * size lists are created on first read, and their column text feeds the read-only Colors and Sizes
 * strings. Each new instance takes a temporary negative id from a counter shared by every instance
 * in the process. Validation is wired in AddBusinessRules and runs through CSLA's rule engine
 * whenever a checked property is set.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Csla;
using Csla.Core;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination
{
    [Serializable]
    public class ArticleCombinationDialogCombinationItem : BusinessBase<ArticleCombinationDialogCombinationItem>
    {
        private static readonly PropertyInfo<string> ArticleNameProperty = RegisterProperty<string>(p => p.ArticleName);
        private static readonly PropertyInfo<CombinationTypeEnum> CombinationTypeProperty = RegisterProperty<CombinationTypeEnum>(p => p.CombinationType);
        private static readonly PropertyInfo<long?> LinkNumberProperty = RegisterProperty<long?>(p => p.LinkNumber);
        private static readonly PropertyInfo<QuantityTypeEnum> QuantityTypeProperty = RegisterProperty<QuantityTypeEnum>(p => p.QuantityType);


        private static readonly PropertyInfo<long> ArticleIdProperty = RegisterProperty<long>(p => p.ArticleId);
        private static readonly PropertyInfo<PrimaryReferenceType> ArticleTypeProperty = RegisterProperty<PrimaryReferenceType>(p => p.ArticleType);
        private static readonly PropertyInfo<long> ArticleCombinationDialogCombinationItemIdProperty = RegisterProperty<long>(p => p.ArticleCombinationDialogCombinationItemId);
        private static readonly PropertyInfo<long?> ArticleCombinationIdProperty = RegisterProperty<long?>(p => p.ArticleCombinationId);
        private static readonly PropertyInfo<int> SortNumberProperty = RegisterProperty<int>(p => p.SortNumber);
        private static readonly PropertyInfo<ArticleCombinationDialogColorOrSizeList> PossibleColorsProperty = RegisterProperty<ArticleCombinationDialogColorOrSizeList>(p => p.PossibleColors);
        private static readonly PropertyInfo<ArticleCombinationDialogColorOrSizeList> PossibleSizesProperty = RegisterProperty<ArticleCombinationDialogColorOrSizeList>(p => p.PossibleSizes);
        /// <summary>
        /// Shared by every instance and starts at 0. Each constructor call lowers it by one, so the
        /// first new item gets -1, the next -2, and so on.
        /// </summary>
        private static long lastNewId;
        private static readonly PropertyInfo<Quantity> QuantityDenominatorProperty = RegisterProperty<Quantity>(p => p.QuantityDenominator);
        private static readonly PropertyInfo<Quantity> QuantityNumeratorProperty = RegisterProperty<Quantity>(p => p.QuantityNumerator);
        private static readonly PropertyInfo<int> ResultRoundDigitsProperty = RegisterProperty<int>(p => p.ResultRoundDigits);

        public Quantity QuantityDenominator
        {
            get { return GetProperty(QuantityDenominatorProperty); }
            set { SetProperty(QuantityDenominatorProperty, value); }
        }

        public Quantity QuantityNumerator
        {
            get { return GetProperty(QuantityNumeratorProperty); }
            set { SetProperty(QuantityNumeratorProperty, value); }
        }

        public int ResultRoundDigits
        {
            get { return GetProperty(ResultRoundDigitsProperty); }
            set { SetProperty(ResultRoundDigitsProperty, value); }
        }


        public ArticleCombinationDialogCombinationItem()
        {
            // Interlocked.Decrement keeps the id unique even when items are built on several
            // threads at once. LoadProperty stores the id without running rules or marking the new
            // object dirty.
            LoadProperty(ArticleCombinationDialogCombinationItemIdProperty, Interlocked.Decrement(ref lastNewId));
            // Marks the object as a child, so it is saved through its parent list and not on its
            // own.
            MarkAsChild();
        }

        public string ArticleName
        {
            get { return GetProperty(ArticleNameProperty); }
            set { SetProperty(ArticleNameProperty, value); }
        }

        public CombinationTypeEnum CombinationType
        {
            get { return GetProperty(CombinationTypeProperty); }
            set { SetProperty(CombinationTypeProperty, value); }
        }

        public long? LinkNumber
        {
            get { return GetProperty(LinkNumberProperty); }
            set { SetProperty(LinkNumberProperty, value); }
        }

        public QuantityTypeEnum QuantityType
        {
            get { return GetProperty(QuantityTypeProperty); }
            set { SetProperty(QuantityTypeProperty, value); }
        }

        public string Colors
        {
            get
            {
                // Reading this also creates PossibleColors if it does not exist yet, so the text
                // never comes from a null list.
                return PossibleColors.GetColumnText();
            }
        }

        public string Sizes
        {
            get
            {
                // Like Colors, this goes through PossibleSizes, which creates an empty list on
                // first access.
                return PossibleSizes.GetColumnText();
            }
        }

        public ArticleCombinationDialogColorOrSizeList PossibleColors
        {
            get
            {
                // The list is created with LoadProperty, so merely reading this property does not
                // mark the item as changed. After the first read, the getter never returns null.
                if (!FieldManager.FieldExists(PossibleColorsProperty))
                    LoadProperty(PossibleColorsProperty, new ArticleCombinationDialogColorOrSizeList());
                return GetProperty(PossibleColorsProperty);
            }
        }

        public ArticleCombinationDialogColorOrSizeList PossibleSizes
        {
            get
            {
                if (!FieldManager.FieldExists(PossibleSizesProperty))
                    LoadProperty(PossibleSizesProperty, new ArticleCombinationDialogColorOrSizeList());
                return GetProperty(PossibleSizesProperty);
            }
        }

        public long ArticleId
        {
            get { return GetProperty(ArticleIdProperty); }
            set { SetProperty(ArticleIdProperty, value); }
        }

        public PrimaryReferenceType ArticleType
        {
            get { return GetProperty(ArticleTypeProperty); }
            set { SetProperty(ArticleTypeProperty, value); }
        }

        /// <summary>
        /// Read-only. Its value is set only in the constructor, so it stays at the temporary
        /// negative number assigned there.
        /// </summary>
        public long ArticleCombinationDialogCombinationItemId
        {
            get { return GetProperty(ArticleCombinationDialogCombinationItemIdProperty); }
        }

        public long? ArticleCombinationId
        {
            get { return GetProperty(ArticleCombinationIdProperty); }
            set { SetProperty(ArticleCombinationIdProperty, value); }
        }

        public int SortNumber
        {
            get { return GetProperty(SortNumberProperty); }
            set { SetProperty(SortNumberProperty, value); }
        }

        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
            // The rule is attached to QuantityType, so it runs when that property is set and
            // during a full rule check. Its outcome also depends on ArticleType.
            BusinessRules.AddRule(new CheckQuantityTypeRule(QuantityTypeProperty));
            // A value of 0 passes and any negative count of rounding digits is a broken rule.
            BusinessRules.AddRule(new MinValue<int>(ResultRoundDigitsProperty, 0));
            // The numerator and denominator are each checked separately by the same rule from
            // CommonRule. A broken result is reported on whichever quantity failed.
            BusinessRules.AddRule(new PositiveQuantityRequiredRule(QuantityDenominatorProperty));
            BusinessRules.AddRule(new PositiveQuantityRequiredRule(QuantityNumeratorProperty));
        }

        /// <summary>
        /// Adds an error to QuantityType when it is Unique and the article is not an expense. For
        /// example, Unique with ArticleType Expense passes, while Unique with any other
        /// PrimaryReferenceType fails. Every other quantity type always passes.
        /// </summary>
        private class CheckQuantityTypeRule : BusinessRule
        {
            public CheckQuantityTypeRule(IPropertyInfo primaryProperty) : base(primaryProperty)
            {
                // Execute reads the values straight from the target object rather than from the
                // input values in the rule context.
                InputProperties = new List<IPropertyInfo> {PrimaryProperty};
            }

            protected override void Execute(RuleContext context)
            {
                var target = context.Target as ArticleCombinationDialogCombinationItem;
                // If the rule is run against another type, it adds no result and so counts as
                // passed.
                if (target == null)
                    return;
                if (target.QuantityType == QuantityTypeEnum.Unique && target.ArticleType != PrimaryReferenceType.Expense)
                {
                    // The message is looked up through the translator service on each failing run,
                    // so it follows the current language.
                    var sTranslation = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("UniqueOnlyAvailableForExpenses");
                    context.AddErrorResult(PrimaryProperty,sTranslation);
                }
            }
        }
        
    }
}
