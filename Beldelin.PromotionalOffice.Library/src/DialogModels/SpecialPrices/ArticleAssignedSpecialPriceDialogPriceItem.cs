/*
 * Represents one editable price row: quantity, price, complete-price flag and an optional validity
 * range. It also carries the id of the stored record it came from. FetchItem loads the values
 * without marking the row dirty and then checks rules, so invalid stored data shows errors at
 * once, while CreateNew gives an empty row. Rules require a quantity of at least 1 and forbid
 * ValidFrom after ValidTill. The date rule is attached to both dates and linked by dependencies.
 */
using System;
using System.Collections.Generic;
using Csla;
using Csla.Core;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models;

namespace Beldelin.PromotionalOffice.Library.DialogModels.SpecialPrices
{
    [Serializable]
    public class ArticleAssignedSpecialPriceDialogPriceItem : DisposableBusinessBase<ArticleAssignedSpecialPriceDialogPriceItem>
    {
        /// <summary>
        /// Links an existing row to its record in SpecialPriceList; PrepareForTransfer uses it only
        /// for rows that are not new.
        /// </summary>
        internal static readonly PropertyInfo<long> SpecialPriceIdProperty =
            RegisterProperty<long>(p => p.SpecialPriceId);

        internal static readonly PropertyInfo<long> QuantityProperty =
            RegisterProperty<long>(p => p.Quantity);

        internal static readonly PropertyInfo<decimal> PriceProperty =
            RegisterProperty<decimal>(p => p.Price);

        internal static readonly PropertyInfo<bool> IsCompletePriceProperty =
            RegisterProperty<bool>(p => p.IsCompletePrice);

        internal static readonly PropertyInfo<DateTime?> ValidFromProperty =
            RegisterProperty<DateTime?>(p => p.ValidFrom);

        internal static readonly PropertyInfo<DateTime?> ValidTillProperty =
            RegisterProperty<DateTime?>(p => p.ValidTill);

        public long SpecialPriceId
        {
            get { return GetProperty(SpecialPriceIdProperty); }
            set { SetProperty(SpecialPriceIdProperty, value); }
        }
        public long Quantity
        {
            get { return GetProperty(QuantityProperty); }
            set { SetProperty(QuantityProperty, value); }
        }
        public decimal Price
        {
            get{return GetProperty(PriceProperty) ;}
            set{SetProperty(PriceProperty, value) ;}
        }

        public bool IsCompletePrice
        {
            get { return GetProperty(IsCompletePriceProperty); }
            set { SetProperty(IsCompletePriceProperty, value); }
        }

        public DateTime? ValidFrom
        {
            get { return GetProperty(ValidFromProperty); }
            set { SetProperty(ValidFromProperty, value); }
        }

        public DateTime? ValidTill
        {
            get { return GetProperty(ValidTillProperty); }
            set { SetProperty(ValidTillProperty, value); }
        }

        private ArticleAssignedSpecialPriceDialogPriceItem() { }

        /// <summary>
        /// RunLocal makes the data portal run this creation on the client without a server call.
        /// </summary>
        [RunLocal]
        protected override void Child_Create()
        {
            base.Child_Create();
        }

        /// <summary>
        /// LoadProperty sets values without marking the row dirty or running rules, so a fetched
        /// row starts clean and PrepareForTransfer will not rewrite it unless edited.
        /// </summary>
        [RunLocal]
        private void Child_Fetch(long specialPriceId, long quantity, decimal price,bool isCompletePrice, DateTime? validFrom, DateTime? validTill)
        {
            LoadProperty(SpecialPriceIdProperty, specialPriceId);
            LoadProperty(QuantityProperty, quantity);
            LoadProperty(PriceProperty, price);
            LoadProperty(IsCompletePriceProperty, isCompletePrice);
            LoadProperty(ValidFromProperty, validFrom);
            LoadProperty(ValidTillProperty, validTill);
            // Without this, a loaded row with, say, Quantity 0 would show no error until a field
            // was edited.
            BusinessRules.CheckRules();
        }

        public static ArticleAssignedSpecialPriceDialogPriceItem FetchItem(long specialPriceId, long quantity, decimal price, bool isCompletePrice, DateTime? validFrom, DateTime? validTill)
        {
            return DataPortal.FetchChild<ArticleAssignedSpecialPriceDialogPriceItem>(specialPriceId, quantity, price,
                isCompletePrice, validFrom, validTill);
        }

        public static ArticleAssignedSpecialPriceDialogPriceItem CreateNew()
        {
            return DataPortal.CreateChild<ArticleAssignedSpecialPriceDialogPriceItem>();
        }

        /// <summary>
        /// Fails only when both dates are set and ValidFrom is later than ValidTill. Either date
        /// null passes, and equal dates pass since the test is less-or-equal; from the 10th till
        /// the 1st fails.
        /// </summary>
        private class CheckLatestDeliveryDateRule : BusinessRule
        {
            public CheckLatestDeliveryDateRule(IPropertyInfo primaryProperty) : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { primaryProperty };
            }
            protected override void Execute(RuleContext context)
            {
                var target = context.Target as ArticleAssignedSpecialPriceDialogPriceItem;

                if (target == null)
                    return;

                if (target.ValidFrom == null)
                    return;

                if (target.ValidTill == null)
                    return;

                // GetValueOrDefault only returns the real value here, since ValidTill was checked
                // for null above.
                if (target.ValidFrom.Value <= target.ValidTill.GetValueOrDefault())
                    return;

                // The message comes from the translator service; it is attached to the rule's
                // primary property, so the error shows on whichever date this rule instance
                // guards.
                string message =
                    DefaultBusinessRulesContext.Current.GetService<Module.Translator.ITranslatorModule>()
                        .GetLanguageString("ValidTillDateIsSmallerThanValidFrom");
                context.AddErrorResult(PrimaryProperty, message);
            }
        }

        protected override void AddBusinessRules()
        {
            // Quantities of 0 or below are invalid.
            BusinessRules.AddRule(new MinValue<long>(QuantityProperty, 1));
            // Registered once per date so the error appears on both fields.
            BusinessRules.AddRule(new CheckLatestDeliveryDateRule(ValidTillProperty));
            BusinessRules.AddRule(new CheckLatestDeliveryDateRule(ValidFromProperty));
            // Re-runs the other date's rules when either date changes, so a stale error on the other
            // field is cleared or raised.
            BusinessRules.AddRule(new Dependency(ValidFromProperty, ValidTillProperty));
            BusinessRules.AddRule(new Dependency(ValidTillProperty, ValidFromProperty));
        }
    }
}
