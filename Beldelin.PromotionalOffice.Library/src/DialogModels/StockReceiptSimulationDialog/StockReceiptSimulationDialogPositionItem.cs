using System;
using System.Collections.Generic;
using Csla;
using Csla.Core;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptSimulationDialog
{
    /// <summary>
    /// Position item inside the StockReceiptSimulationDialog.
    /// </summary>
    [Serializable]
    public class StockReceiptSimulationDialogPositionItem : DisposableBusinessBase<StockReceiptSimulationDialogPositionItem>
    {

        #region Business Methods

        /// <summary>
        /// Property for the quantity of an article which the customer wants to get.
        /// This is modifyable.
        /// </summary>
        private static readonly PropertyInfo<Quantity> WantedDeliverQuantityToCustomerProperty =
            RegisterProperty<Quantity>(p => p.WantedDeliverQuantityToCustomer);
        /// <summary>
        /// Only this property and PutChangedQuantity go through CSLA field management, so only
        /// changes to these two run business rules and mark the item dirty.
        /// </summary>
        public Quantity WantedDeliverQuantityToCustomer
        {
            get { return GetProperty(WantedDeliverQuantityToCustomerProperty); }
            set { SetProperty(WantedDeliverQuantityToCustomerProperty, value); }
        }

        /// <summary>
        /// Plain field: setting it neither re-runs the quantity rules nor marks the item dirty, so
        /// the rules must be re-checked after it changes.
        /// </summary>
        private Quantity _possibleDeliverQuantityToCustomer;
        /// <summary>
        /// Quantity that the customer could deliver.
        /// This depends on the quantity that is on stock and other back bookings.
        /// </summary>
        public Quantity PossibleDeliverQuantityToCustomer
        {
            get { return _possibleDeliverQuantityToCustomer; }
            internal set { _possibleDeliverQuantityToCustomer = value; }
        }

        private string _articleName = string.Empty;
        public string ArticleName
        {
            get { return _articleName; }
            internal set { _articleName = value; }
        }

        internal long LinkArticleColorSizeId
        {
            get { return _linkArticleColorSizeId; }
            set { _linkArticleColorSizeId = value; }
        }

        private long _linkArticleColorSizeId;

        internal long HandleLACS
        {
            get { return _handleLacs; }
            set { _handleLacs = value; }
        }

        private long _handleLacs;

        /// <summary>
        /// The sort-number of the article.
        /// </summary>
        internal int SortNumber
        {
            get { return _sortNumber; }
            set { _sortNumber = value; }
        }

        private int _sortNumber;

        public string ColorSizeName { get; set; }

        /// <summary>
        /// True, if this position is a item for stock.
        /// This can only be true, if the customer is going to bring the goods to stock and not to call the goods because
        /// he wants to have them delivered to another address.
        /// </summary>
        public bool ContainsStockOrder { get; internal set; }

        public bool PutChangedQuantity
        {
            get { return GetProperty(PutChangedQuantityProperty); }
            set { SetProperty(PutChangedQuantityProperty, value); }
        }

        public long IndentPositionId { get; set; }

        public Guid? IndentManagerPositionDataId { get; set; }

        public Guid? IndentManagerBettermentDataId { get; set; }

        public bool BookMoreThanSendNotAllowed { get; set; }

        public string ArticleNumber { get; set; }

        public string MyArticleNumber { get; set; }

        #endregion

        /// <summary>
        /// Default constructor, the item is always a child of the position list.
        /// </summary>
        public StockReceiptSimulationDialogPositionItem()
        {
            MarkAsChild();
        }

        #region Validation Rules

        /// <summary>Check the quantity of the article which the customer wants to get
        /// If it is more than can be delivered, then we
        /// have to change the amount of the order.
        /// </summary>
        private class CheckQuantityRule : BusinessRule
        {
            public CheckQuantityRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo>
                {
                    PrimaryProperty,
                };
            }

            protected override void Execute(RuleContext context)
            {
                StockReceiptSimulationDialogPositionItem target = context.Target as StockReceiptSimulationDialogPositionItem;

                if (target == null)
                    return;

                // If either side is null, the comparison result depends on how the Quantity
                // operator treats null, which is defined outside this class.
                if (target.WantedDeliverQuantityToCustomer > target.PossibleDeliverQuantityToCustomer)
                {
                    // When booking more than was sent is forbidden, the error always stands,
                    // whatever PutChangedQuantity says.
                    if (target.BookMoreThanSendNotAllowed)
                    {
                        string errorMessage = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("MoreQuantityThanDeliveredNotAllowed");

                        context.AddErrorResult(PrimaryProperty, errorMessage);
                    }
                    else
                    {
                        // Otherwise an excess is accepted only if the user agrees to change the
                        // indent amount.
                        if (!target.PutChangedQuantity)
                        {
                            string errorMessage = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("MoreQuantityOnIndentMustChangeIndentAmount");

                            context.AddErrorResult(PrimaryProperty, errorMessage);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Check the rule that the indent amount cannot be changed
        /// if no quantity is set for the article.
        /// </summary>
        private class CheckZeroQuantityRule : BusinessRule
        {
            public CheckZeroQuantityRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo>
                {
                    PrimaryProperty,
                };
            }

            protected override void Execute(RuleContext context)
            {
                StockReceiptSimulationDialogPositionItem target = context.Target as StockReceiptSimulationDialogPositionItem;

                if (target == null)
                    return;

                // A null wanted quantity counts the same as zero.
                if (target.WantedDeliverQuantityToCustomer == null || target.WantedDeliverQuantityToCustomer.Amount == 0)
                {
                    if (target.PutChangedQuantity)
                    {
                        string errorMessage = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("NoQuantityWillNotChangeIndentQuantity");

                        context.AddErrorResult(PrimaryProperty, errorMessage);
                    }
                }
            }
        }

        /// <summary>
        /// Checks the checkbox for changing the indent amount
        /// if more quantity is wanted than can be delivered.
        /// </summary>
        private class ChangePutChangedQuantityRule : BusinessRule
        {
            public ChangePutChangedQuantityRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo>
                {
                    PrimaryProperty,
                };
            }

            protected override void Execute(RuleContext context)
            {
                StockReceiptSimulationDialogPositionItem target = context.Target as StockReceiptSimulationDialogPositionItem;

                if (target == null)
                    return;

                // Sets the checkbox automatically when the wanted quantity exceeds the possible
                // one. Clearing it again while the excess remains brings back the
                // CheckQuantityRule error.
                if (target.WantedDeliverQuantityToCustomer > target.PossibleDeliverQuantityToCustomer)
                {
                    // Setting this property starts the rules on PutChangedQuantity. Through the
                    // Dependency below, that also re-checks the wanted quantity.
                    target.PutChangedQuantity = true;
                }
            }
        }


        /// <summary>
        /// Declared after the rule classes; it is a static field, so it is initialised before any
        /// instance adds rules.
        /// </summary>
        private static readonly PropertyInfo<bool> PutChangedQuantityProperty =
            RegisterProperty<bool>(p => p.PutChangedQuantity);

        #endregion


        protected override void AddBusinessRules()
        {
            AddCustomRules();
        }

        #region Adding all custom business rules

        private void AddCustomRules()
        {
            // quantity setting check rule
            BusinessRules.AddRule(new CheckQuantityRule(WantedDeliverQuantityToCustomerProperty));

            // check rule that the indent amount cannot be changed
            // if no quantity is set for the article
            BusinessRules.AddRule(new CheckZeroQuantityRule(PutChangedQuantityProperty));

            // Added after CheckQuantityRule. It still fixes the flag, because the Dependency on
            // PutChangedQuantity re-runs the check.
            BusinessRules.AddRule(new ChangePutChangedQuantityRule(WantedDeliverQuantityToCustomerProperty));

            // both properties effect each other
            BusinessRules.AddRule(new Dependency(WantedDeliverQuantityToCustomerProperty, PutChangedQuantityProperty));
            // The two Dependency rules make a change to either property re-run the rules of the
            // other. For example, ticking PutChangedQuantity clears the excess error on the
            // quantity.
            BusinessRules.AddRule(new Dependency(PutChangedQuantityProperty, WantedDeliverQuantityToCustomerProperty));
        }
        #endregion
    }
}
