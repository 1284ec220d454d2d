/*
 * Holds one indent position as an editable CSLA child row of the quick change indent quantity
 * dialog. It carries identifiers, the delivered, reserved and free quantities, and the quantity
 * the user enters in ChangedQuantity. Stored values go through registered PropertyInfo fields so
 * CSLA tracks changes, while MaxQuantity and QuantityDifference are recomputed on each read. A
 * nested rule on ChangedQuantity rejects entries that exceed the available maximum or are not
 * positive, except for production articles. MarkAsOld clears the new and dirty state of rows whose
 * entered quantity equals the delivered one and then evaluates the rule, and a static helper
 * derives a child position's quantity from a parent quantity.
 */
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.DialogModels.AddCombinationDialogModel;
using System;
using System.Collections.Generic;
using Csla;
using Csla.Core;
using Csla.Rules;
using Beldelin.PromotionalOffice.Module.Translator;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination;

namespace Beldelin.PromotionalOffice.Library.DialogModels.QuickChangeIndentQuantityDialog
{
    [Serializable]
    public class QuickChangeIndentQuantityDialogPositionItem : BusinessBase<QuickChangeIndentQuantityDialogPositionItem>
    {
        #region Properties
        public string ArticleNumber
        {
            get { return GetProperty(ArticleNumberProperty); }
            set { SetProperty(ArticleNumberProperty, value); }
        }

        public long HandleLacs
        {
            get { return GetProperty(HandleLacsProperty); }
            set { SetProperty(HandleLacsProperty, value); }
        }

        public long IndentPositionId
        {
            get { return GetProperty(IndentPositionIdProperty); }
            set { SetProperty(IndentPositionIdProperty, value); }
        }

        public long LinkArticleColorSizeId
        {
            get { return GetProperty(LinkArticleColorSizeIdProperty); }
            set { SetProperty(LinkArticleColorSizeIdProperty, value); }
        }

        public string MyArticleNumber
        {
            get { return GetProperty(MyArticleNumberProperty); }
            set { SetProperty(MyArticleNumberProperty, value); }
        }

        public Quantity DeliveryQuantity
        {
            get { return GetProperty(DeliveryQuantityProperty); }
            set { SetProperty(DeliveryQuantityProperty, value); }
        }

        public long BelongsToPosition
        {
            get { return GetProperty(BelongsToPositionProperty); }
            set { SetProperty(BelongsToPositionProperty, value); }
        }

        public long? RootId
        {
            get { return GetProperty(RootIdProperty); }
            set { SetProperty(RootIdProperty, value); }
        }

        public QuantityTypeEnum BelongsToQuantityType
        {
            get { return GetProperty(BelongsToQuantityTypeProperty); }
            set { SetProperty(BelongsToQuantityTypeProperty, value); }
        }

        public bool IsProductionArticle
        {
            get { return GetProperty(IsProductionArticleProperty); }
            set { SetProperty(IsProductionArticleProperty, value); }
        }

        public long IndentPositionBaseId
        {
            get { return GetProperty(IndentPositionBaseIdProperty); }
            set { SetProperty(IndentPositionBaseIdProperty, value); }
        }

        public Quantity QuantityFreeToUse
        {
            get { return GetProperty(QuantityFreeToUseProperty); }
            set { SetProperty(QuantityFreeToUseProperty, value); }
        }

        public Quantity IndentQuantity
        {
            get { return GetProperty(IndentQuantityProperty); }
            set { SetProperty(IndentQuantityProperty, value); }
        }

        public Quantity QuantityToDeliver
        {
            get { return GetProperty(QuantityToDeliverProperty); }
            set { SetProperty(QuantityToDeliverProperty, value); }
        }

        public Quantity QuantityReservated
        {
            get { return GetProperty(QuantityReservatedProperty); }
            set { SetProperty(QuantityReservatedProperty, value); }
        }

        /// <summary>
        /// The user-editable quantity, and the only property with a rule attached, so each set
        /// through this setter re-runs CheckQuantityMaxRule.
        /// </summary>
        public Quantity ChangedQuantity
        {
            get { return GetProperty(ChangedQuantityProperty); }
            set { SetProperty(ChangedQuantityProperty, value); }
        }

        public long ArticleId
        {
            get { return GetProperty(ArticleIdProperty); }
            set { SetProperty(ArticleIdProperty, value); }
        }

        /// <summary>
        /// Recomputed on each read from QuantityReservated and QuantityFreeToUse through
        /// Quantity.SaveSum and never stored; the rule handles a null result as a separate error.
        /// </summary>
        public Quantity MaxQuantity
        {
            get { return Quantity.SaveSum(QuantityReservated, QuantityFreeToUse); }
        }

        /// <summary>
        /// For example, ChangedQuantity 7 against DeliveryQuantity 5 yields 2; MarkAsOld treats a
        /// zero Amount here as an untouched row.
        /// </summary>
        public Quantity QuantityDifference
        {
            get { return (ChangedQuantity - DeliveryQuantity); }
        }

        public Quantity BelongsToQuantityNumerator
        {
            get { return GetProperty(BelongsToQuantityNumeratorProperty); }
            set { SetProperty(BelongsToQuantityNumeratorProperty, value); }
        }

        public Quantity BelongsToQuantityDenominator
        {
            get { return GetProperty(BelongsToQuantityDenominatorProperty); }
            set { SetProperty(BelongsToQuantityDenominatorProperty, value); }
        }

        public int BelongsToResultRoundDigits
        {
            get { return GetProperty(BelongsToResultRoundDigitsProperty); }
            set { SetProperty(BelongsToResultRoundDigitsProperty, value); }
        }
        #endregion
        #region Property Definitions
        /// <summary>
        /// These registrations back the GetProperty/SetProperty calls above, and SetProperty lets
        /// CSLA mark the object dirty and run rules tied to that property. Properties without a
        /// field here are computed, not stored.
        /// </summary>
        private static readonly PropertyInfo<string> ArticleNumberProperty = RegisterProperty<string>(p => p.ArticleNumber);
        private static readonly PropertyInfo<string> MyArticleNumberProperty = RegisterProperty<string>(p => p.MyArticleNumber);
        private static readonly PropertyInfo<long> HandleLacsProperty = RegisterProperty<long>(p => p.HandleLacs);
        private static readonly PropertyInfo<long> IndentPositionIdProperty = RegisterProperty<long>(p => p.IndentPositionId);
        private static readonly PropertyInfo<long> LinkArticleColorSizeIdProperty = RegisterProperty<long>(p => p.LinkArticleColorSizeId);
        private static readonly PropertyInfo<long> BelongsToPositionProperty = RegisterProperty<long>(p => p.BelongsToPosition);
        private static readonly PropertyInfo<long?> RootIdProperty = RegisterProperty<long?>(p => p.RootId);
        private static readonly PropertyInfo<Quantity> DeliveryQuantityProperty = RegisterProperty<Quantity>(p => p.DeliveryQuantity);
        private static readonly PropertyInfo<QuantityTypeEnum> BelongsToQuantityTypeProperty = RegisterProperty<QuantityTypeEnum>(p => p.BelongsToQuantityType);
        private static readonly PropertyInfo<bool> IsProductionArticleProperty = RegisterProperty<bool>(p => p.IsProductionArticle);
        private static readonly PropertyInfo<long> IndentPositionBaseIdProperty = RegisterProperty<long>(p => p.IndentPositionBaseId);
        private static readonly PropertyInfo<long> ArticleIdProperty = RegisterProperty<long>(p => p.ArticleId);
        private static readonly PropertyInfo<Quantity> QuantityReservatedProperty = RegisterProperty<Quantity>(p => p.QuantityReservated);
        private static readonly PropertyInfo<Quantity> ChangedQuantityProperty = RegisterProperty<Quantity>(p => p.ChangedQuantity);

        private static readonly PropertyInfo<Quantity> QuantityToDeliverProperty = RegisterProperty<Quantity>(p => p.QuantityToDeliver);
        private static readonly PropertyInfo<Quantity> IndentQuantityProperty = RegisterProperty<Quantity>(p => p.IndentQuantity);
        private static readonly PropertyInfo<Quantity> QuantityFreeToUseProperty = RegisterProperty<Quantity>(p => p.QuantityFreeToUse);
        private static readonly PropertyInfo<Quantity> BelongsToQuantityNumeratorProperty = RegisterProperty<Quantity>(p => p.BelongsToQuantityNumerator);
        private static readonly PropertyInfo<Quantity> BelongsToQuantityDenominatorProperty = RegisterProperty<Quantity>(p => p.BelongsToQuantityDenominator);
        private static readonly PropertyInfo<int> BelongsToResultRoundDigitsProperty = RegisterProperty<int>(p => p.BelongsToResultRoundDigits);
        #endregion

        /// <summary>
        /// Marked as a CSLA child so it is saved as part of a parent object rather than on its own.
        /// </summary>
        public QuickChangeIndentQuantityDialogPositionItem()
        {
            MarkAsChild();
        }

        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();

            // Edits to the other quantities do not re-run this rule by themselves, even though it
            // reads them.
            BusinessRules.AddRule(new CheckQuantityMaxRule(ChangedQuantityProperty));
        }

        public void MarkAsOld()
        {
            // A row whose entered quantity equals the delivered quantity becomes old, that is
            // neither new nor dirty, so it does not count as a change. Rows with any difference
            // keep their current state.
            if (QuantityDifference.Amount == 0)
                MarkOld();

            // Runs on every call, so the broken-rule state reflects the current values even if
            // ChangedQuantity was not set since loading.
            BusinessRules.CheckRules();
        }

        /// <summary>
        /// Reads only the passed position and no instance state. A null position throws
        /// NullReferenceException at the first property access.
        /// </summary>
        public static Quantity GetChildQuantityForParentQuantity(QuickChangeIndentQuantityDialogPositionItem position, Quantity parentQuantity)
        {
            Quantity result;
            // Unique positions ignore parentQuantity and return the numerator as a fixed quantity,
            // so a numerator of 1 stays 1 whether the parent is 10 or 500.
            if (position.BelongsToQuantityType == QuantityTypeEnum.Unique)
            {
                result = position.BelongsToQuantityNumerator;
            }
            else
            {
                // Every other type is handed to ChildElement.CalculateRoundetQuantity with the
                // parent quantity, denominator, numerator, rounding digits and type. The
                // denominator is passed before the numerator.
                result = ChildElement.CalculateRoundetQuantity(parentQuantity, position.BelongsToQuantityDenominator, position.BelongsToQuantityNumerator, position.BelongsToResultRoundDigits, position.BelongsToQuantityType);
            }

            return result;
        }

        private class CheckQuantityMaxRule : BusinessRule
        {
            public CheckQuantityMaxRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                // Only the primary property is listed as input, and the rule reads the other
                // values straight from the target.
                InputProperties = new List<IPropertyInfo>
                {
                    PrimaryProperty
                };
            }

            protected override void Execute(RuleContext context)
            {
                var target = context.Target as QuickChangeIndentQuantityDialogPositionItem;

                // Adds no error when the rule runs against any other object type.
                if (target == null)
                    return;

                // Production articles skip every check, so any quantity is accepted, including
                // zero or one above MaxQuantity.
                if (target.IsProductionArticle)
                    return;

                // The checks run in this order and each returns after adding its error, so at most
                // one message is shown. A missing maximum is reported before the comparison below
                // would run against null.
                if (target.MaxQuantity == null)
                {
                    // The message text is looked up by key through the ITranslatorModule resolved
                    // from DefaultBusinessRulesContext.Current when the rule runs.
                    var text = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("MaxQuantityNot");
                    context.AddErrorResult(PrimaryProperty, text);
                    return;
                }

                // Example: if MaxQuantity comes out as 7 and the user enters 8, this error is
                // raised, while exactly 7 passes.
                if (target.ChangedQuantity > target.MaxQuantity)
                {
                    var text = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("CantUseMoreThanOnStock");
                    context.AddErrorResult(PrimaryProperty, text);
                    return;
                }

                // Reached only when the quantity is within the maximum. Zero or negative entries
                // are rejected, so a row cannot be reduced to nothing in this dialog.
                if (target.ChangedQuantity.Amount <= 0)
                {
                    var text = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("CantDeliveryNothing");
                    context.AddErrorResult(PrimaryProperty, text);
                    return;
                }
            }
        }
    }
}
