/*
 * Represents one storage area row in the storage assignment dialog: the location and area it
 * belongs to, the quantity the user puts there, and two flags. Rows are built by the parent
 * collection's lookup, copying names and ids from the location and area and starting with a zero
 * quantity. Its own CheckQuantityRule only looks at IsUsedDouble and shows that error on both
 * IsUsedDouble and AssignedQuantity. Edits to AssignedQuantity also reach the parent position
 * through CSLA's child-changed notification, where the total is checked against the position's
 * quantity.
 */
using Csla;
using Csla.Core;
using Csla.Rules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.DialogModels.StorageLocationSelection;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Module.Translator;
using System;
using System.Collections.Generic;
using Csla.Rules.CommonRules;


namespace Beldelin.PromotionalOffice.Library.DialogModels
{
    /// <summary>
    /// CSLA child object with one instance per storage area offered for a credit note position.
    /// </summary>
    [Serializable]
    public class AssignStorageForCreditNoteDialogStorageAssignItem : DisposableBusinessBase<AssignStorageForCreditNoteDialogStorageAssignItem>
    {
        #region Properties



        private static readonly PropertyInfo<Int32> StorageLocationIdProperty = RegisterProperty<Int32>(p => p.StorageLocationId);
        public Int32 StorageLocationId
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

        private static readonly PropertyInfo<String> StorageLocationNameProperty = RegisterProperty<String>(p => p.StorageLocationName);
        public String StorageLocationName
        {
            get
            {
                return GetProperty(StorageLocationNameProperty);
            }
            set
            {
                SetProperty(StorageLocationNameProperty, value);
            }
        }

        private static readonly PropertyInfo<Int32> StorageAreaIdProperty = RegisterProperty<Int32>(p => p.StorageAreaId);
        public Int32 StorageAreaId
        {
            get
            {
                return GetProperty(StorageAreaIdProperty);
            }
            set
            {
                SetProperty(StorageAreaIdProperty, value);
            }
        }

        private static readonly PropertyInfo<String> StorageAreaNameProperty = RegisterProperty<String>(p => p.StorageAreaName);
        public String StorageAreaName
        {
            get
            {
                return GetProperty(StorageAreaNameProperty);
            }
            set
            {
                SetProperty(StorageAreaNameProperty, value);
            }
        }

        private static readonly PropertyInfo<Quantity> AssignedQuantityProperty = RegisterProperty<Quantity>(p => p.AssignedQuantity);
        public Quantity AssignedQuantity
        {
            get
            {
                return GetProperty(AssignedQuantityProperty);
            }
            set
            {
                SetProperty(AssignedQuantityProperty, value);
            }
        }

        /// <summary>
        /// True when the area is linked to no article variant, as worked out in Child_Create.
        /// </summary>
        private static readonly PropertyInfo<Boolean> FreeStorageAreaProperty = RegisterProperty<Boolean>(p => p.FreeStorageArea);
        public Boolean FreeStorageArea
        {
            get
            {
                return GetProperty(FreeStorageAreaProperty);
            }
            set
            {
                SetProperty(FreeStorageAreaProperty, value);
            }
        }

        /// <summary>
        /// While true, CheckQuantityRule marks both this property and AssignedQuantity as invalid.
        /// </summary>
        private static readonly PropertyInfo<Boolean> IsUsedDoubleProperty = RegisterProperty<Boolean>(p => p.IsUsedDouble);
        public Boolean IsUsedDouble
        {
            get
            {
                return GetProperty(IsUsedDoubleProperty);
            }
            set
            {
                SetProperty(IsUsedDoubleProperty, value);
            }
        }
        #endregion

        #region Factory Methods
        [Csla.RunLocal]
        private void Child_Create(StorageLocationSelectionItem locationItem, StorageArea areaItem, Unit inititalUnit)
        {
            LoadProperty(StorageLocationIdProperty, locationItem.StorageLocationId);
            LoadProperty(StorageLocationNameProperty, locationItem.StorageLocationName);
            LoadProperty(StorageAreaIdProperty, areaItem.StorageAreaId);
            LoadProperty(StorageAreaNameProperty, areaItem.Name);
            // An area whose article variant link is 0 counts as free; any other value leaves the
            // flag false.
            LoadProperty(FreeStorageAreaProperty, areaItem.LinkArticlecolorSizeId == 0);
            // Every row starts with nothing assigned, in the unit of the position's quantity, so
            // the parent's sum is measured in one unit.
            LoadProperty(AssignedQuantityProperty, new Quantity(0L, inititalUnit));
        }

        public static AssignStorageForCreditNoteDialogStorageAssignItem Create(StorageLocationSelectionItem locationItem, StorageArea areaItem, Unit inititalUnit)
        {
            return DataPortal.CreateChild<AssignStorageForCreditNoteDialogStorageAssignItem>(locationItem, areaItem, inititalUnit);
        }
        #endregion

        #region Validation Rules
        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
            // Two rule instances with the same logic, one per property, so the error shows on
            // whichever field the user is looking at.
            BusinessRules.AddRule(new CheckQuantityRule(IsUsedDoubleProperty));
            BusinessRules.AddRule(new CheckQuantityRule(AssignedQuantityProperty));
            // The two dependencies rerun the rules in both directions, so a change to either
            // property refreshes the error on both.
            BusinessRules.AddRule(new Dependency(AssignedQuantityProperty, IsUsedDoubleProperty));
            BusinessRules.AddRule(new Dependency(IsUsedDoubleProperty, AssignedQuantityProperty));
        }

        class CheckQuantityRule : BusinessRule
        {
            public CheckQuantityRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new System.Collections.Generic.List<Csla.Core.IPropertyInfo>() { PrimaryProperty};
            }

            protected override void Execute(RuleContext context)
            {
                var target = context.Target as AssignStorageForCreditNoteDialogStorageAssignItem;
                if (target == null)
                {
                    return;
                }
                // Only IsUsedDouble is checked here; whether the quantities add up is checked by
                // the parent position's rule.
                if (target.IsUsedDouble)
                {
                    var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    string errormessage = translator.GetLanguageString("ThisAresIsAssignedToUseWithDifferentArticlesTheSameTime");
                    context.AddErrorResult(PrimaryProperty, errormessage);
                }
            }
        }
        #endregion
    }
}
