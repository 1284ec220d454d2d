using System;
using System.Collections.Generic;
using System.ComponentModel;
using Csla;
using Csla.Core;
using Csla.Rules;
using Beldelin.PromotionalOffice.Common;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Module.Translator;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;

namespace Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptSimulationDialog
{
    /// <summary>
    /// Contains the posiitons used by the StockReceiptSimulationDialog.
    /// </summary>
    [Serializable]
    public class StockReceiptSimulationDialogObject : DisposableBusinessBase<StockReceiptSimulationDialogObject>
    {
        #region Properties

        private readonly long primaryId;
        public StockReceiptSimulationDialogPositionList PositionList
        {
            get { return GetProperty(PositionListProperty); }
        }

        private readonly List<long> stockReceiptCollectionIdList = new List<long>();

        /// <summary>
        /// Property for containing the id of the indent - this is use for
        /// marking an indent position as book if possible after the stock receipt
        /// was finished.
        /// </summary>
        public long IndentId { get; set; }

        #endregion

        #region Business Methods

        /// <summary>
        /// Default constructor.
        /// </summary>
        public StockReceiptSimulationDialogObject()
        {
            // Each instance takes the next lower id, starting at 0 and going to -1, -2 and so on,
            // so instances in one process get distinct ids. The static counter is not thread-safe,
            // so two instances created at the same time can get the same id.
            primaryId = lastCreatedId--;	       
            LoadProperty(PositionListProperty, new StockReceiptSimulationDialogPositionList());
        }

      
        /// <summary>
        /// True if there is a PositionList set in this dialog object.
        /// </summary>
        public bool HasPositions
        {
            get { return PositionList.Count > 0; }
        }


        /// <summary>
        /// The list of stock receipt collections in which the positions for this IndentId are.
        /// </summary>
        public List<long> StockReceiptCollectionIdList
        {
            get { return stockReceiptCollectionIdList; }
        }

        #endregion


        #region Overrides

        protected override object GetIdValue()
        {
            return primaryId;
        }

        #endregion

        #region Static fields and properties

        private static long lastCreatedId;

        private static readonly PropertyInfo<StockReceiptSimulationDialogPositionList> PositionListProperty =
            RegisterProperty(p => p.PositionList, RelationshipTypes.Child);


        #endregion

        #region ChangeState Methods


        [Browsable(true)]
        public override bool IsValid
        {
            get
            {
                // Child validity is combined in by hand, so invalid position items make the whole
                // dialog invalid.
                return base.IsValid && PositionList.IsValid;
            }
        }

        #endregion



        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);

            // Re-raises the change on PositionListProperty so rules on that property, such as the
            // at-least-one-quantity check, run again when any item changes.
            if (e.ChildObject == PositionList || e.ChildObject is StockReceiptSimulationDialogPositionItem)
            {
                PropertyHasChanged(PositionListProperty);
            }
        }



        #region Adding all custom business rules

        private void AddCustomRules()
        {
            // quantity setting check rule
            BusinessRules.AddRule(new CheckQuantityRule(PositionListProperty));
        }

        /// <summary>Check that a quantity greater than zero
        /// is set for at least one position.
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
                StockReceiptSimulationDialogObject target =
                   context.Target as StockReceiptSimulationDialogObject;

                if (target == null)
                    return;

                // One position with a positive amount is enough. An empty list always fails, as
                // does a list where every amount is null or zero.
                foreach(StockReceiptSimulationDialogPositionItem item in target.PositionList)
                {
                    if (item.WantedDeliverQuantityToCustomer != null && item.WantedDeliverQuantityToCustomer.Amount > 0)
                        return;
                }

                string errorMessage = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("NoQuantitySet");

                context.AddErrorResult(PrimaryProperty, errorMessage);

            }
        }

        /// <summary>
        /// Checks all business rules of this object.
        /// </summary>
        public void CheckValidationRules()
        {
            // Rules on PositionList only run when that property changes, so this call is needed to
            // show the "NoQuantitySet" error on a fresh dialog.
            BusinessRules.CheckRules();
        }

        #endregion

        protected override void AddBusinessRules()
        {
            AddCustomRules();
        }
    }
}
