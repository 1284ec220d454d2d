/*
 * Represents one invoice cost line for an assignment list, splitting its ordered quantity into
 * what was already charged and what should be charged now. These values live in four registered
 * CSLA properties, while article data and the tax percentage are read from or written into a
 * private InvoicePosition. Two rules keep the CalculateNow flag and QuantityNowToCalculate in
 * step, each writing the property the other watches. A third rule rejects amounts above the
 * remainder or below zero. New instances come from CreateNew, which goes through the data portal
 * to Child_Create.
 */
using System;
using System.ComponentModel;
using Csla;
using Csla.Core;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.Models.InvoiceManagement
{
    [Serializable]
    public class InvoiceCostAssignItem : DisposableBusinessBase<InvoiceCostAssignItem>
    {
        /// <summary>
        /// Created with the item and never replaced; ArticleName, ArticleNumber, SaleTaxPercentage
        /// and the identity from GetIdValue all read through to it.
        /// </summary>
        private readonly InvoicePosition costPosition = InvoicePosition.NewPosition();

        private static readonly PropertyInfo<Quantity> IndentQuantityProperty =
            RegisterProperty<Quantity>(p => p.IndentQuantity);

        private static readonly PropertyInfo<Quantity> AlreadyCalculatedQuantityProperty =
            RegisterProperty<Quantity>(p => p.AlreadyCalculatedQuantity);

        /// <summary>
        /// Defaults to true, so a fresh item starts marked for calculation.
        /// </summary>
        private static readonly PropertyInfo<bool> CalculateNowProperty =
            RegisterProperty<bool>(p => p.CalculateNow, "CalculateNow", true);

        private static readonly PropertyInfo<Quantity> QuantityNowToCalculateProperty =
            RegisterProperty<Quantity>(p => p.QuantityNowToCalculate);

        public InvoiceCostAssignItem()
        {
        }

        #region Property

        public Quantity IndentQuantity
        {
            get { return GetProperty(IndentQuantityProperty); }
            set { SetProperty(IndentQuantityProperty, value); }
        }

        public Quantity AlreadyCalculatedQuantity
        {
            get { return GetProperty(AlreadyCalculatedQuantityProperty); }
            set { SetProperty(AlreadyCalculatedQuantityProperty, value); }
        }

        public bool CalculateNow
        {
            get { return GetProperty(CalculateNowProperty); }
            set { SetProperty(CalculateNowProperty, value); }
        }

        public Quantity QuantityNowToCalculate
        {
            get { return GetProperty(QuantityNowToCalculateProperty); }
            set { SetProperty(QuantityNowToCalculateProperty, value); }
        }

        public InvoicePosition CostPosition
        {
            get
            {
                return costPosition;
            }
        }

        public string ArticleName
        {
            get
            {
                return costPosition.ArticleText1;
            }
        }

        public string ArticleNumber
        {
            get
            {
                return costPosition.ArticleNumber;
            }
        }

        /// <summary>
        /// Overridden only to add Browsable(true), so designers and property grids can show the
        /// validity state; the value is the base result.
        /// </summary>
        [Browsable(true)]
        public override bool IsValid
        {
            get { return base.IsValid; }
        }

        /// <summary>
        /// Not a registered property: reads and writes go straight to the cost position's
        /// SalePercent, so the rules on this item do not see them.
        /// </summary>
        public decimal SaleTaxPercentage
        {
            get
            {
                return costPosition.SalePercent;
            }
            set
            {
                costPosition.SalePercent = value;
            }
        }
        #endregion

        #region BusinessRules
        protected override void AddBusinessRules()
        {
            BusinessRules.AddRule(new CheckQuantityRule(QuantityNowToCalculateProperty));
            BusinessRules.AddRule(new CalculateNowChangedRule(CalculateNowProperty));
            BusinessRules.AddRule(new QuantityNowToCalculateChangedRule(QuantityNowToCalculateProperty));
            // Re-runs the QuantityNowToCalculate rules, including the range check, whenever
            // CalculateNow changes.
            BusinessRules.AddRule(new Dependency(CalculateNowProperty, QuantityNowToCalculateProperty));
        }



        private class CalculateNowChangedRule : BusinessRule
        {
            public CalculateNowChangedRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new System.Collections.Generic.List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var target = context.Target as InvoiceCostAssignItem;

                if (target == null)
                    return;

                // Unchecking clears the quantity to zero but keeps its unit.
                if (!target.CalculateNow)
                    target.QuantityNowToCalculate = new Quantity(0, target.QuantityNowToCalculate.Unit);
                else
                {
                    // Checking with a zero quantity fills in the remainder: ordered 10 and already
                    // charged 4 give 6. A nonzero amount the user typed is left alone.
                    if (target.QuantityNowToCalculate.Amount == 0)
                        target.QuantityNowToCalculate = target.IndentQuantity - target.AlreadyCalculatedQuantity;
                }
            }
        }

        private class QuantityNowToCalculateChangedRule : BusinessRule
        {
            public QuantityNowToCalculateChangedRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new System.Collections.Generic.List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var target = context.Target as InvoiceCostAssignItem;
                if (target == null)
                    return;

                // Any nonzero amount, negative ones included, switches CalculateNow on; zero
                // switches it off.
                target.CalculateNow = target.QuantityNowToCalculate.Amount != 0;

            }
        }

        private class CheckQuantityRule : BusinessRule
        {
            public CheckQuantityRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new System.Collections.Generic.List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var target = context.Target as InvoiceCostAssignItem;
                if (target == null)
                    return;

                // Compares against the remaining amount returned by Quantity.SaveSub. Exceeding it
                // is reported first, so the negative check runs only when the amount fits within
                // the remainder. Error texts are looked up by key through the translator service
                // of the current rules context.
                if (Beldelin.PromotionalOffice.Common.Quantity.SaveSub(target.IndentQuantity, target.AlreadyCalculatedQuantity) < target.QuantityNowToCalculate)
                {
                    var translatorModule = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    var languageString = translatorModule.GetLanguageString("CantCalculateMoreThanInIndent");
                    context.AddErrorResult(PrimaryProperty, languageString);
                }
                else if (target.QuantityNowToCalculate.Amount < 0)
                {
                    var translatorModule = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    var languageString = translatorModule.GetLanguageString("CantCalculateNegativeQuantity");
                    context.AddErrorResult(PrimaryProperty, languageString);
                }
            }
        }
        #endregion


        /// <summary>
        /// Identity follows the private cost position rather than a property of this item.
        /// </summary>
        protected override object GetIdValue()
        {
            return costPosition.PrimaryId;
        }

        /// <summary>
        /// The unit is passed through the data portal to Child_Create, which gives every quantity
        /// that unit.
        /// </summary>
        public static InvoiceCostAssignItem CreateNew(Beldelin.PromotionalOffice.Common.Unit unit)
        {
            return DataPortal.CreateChild<InvoiceCostAssignItem>(unit);
        }

        protected void Child_Create(Beldelin.PromotionalOffice.Common.Unit unit)
        {
            // Property checks are bypassed so the three zero quantities are set without triggering
            // the rules above.
            using (BypassPropertyChecks)
            {
                AlreadyCalculatedQuantity = new Quantity(0, unit);
                IndentQuantity = new Quantity(0, unit);
                QuantityNowToCalculate = new Quantity(0, unit);
            }

            base.Child_Create();
        }
    }
}
