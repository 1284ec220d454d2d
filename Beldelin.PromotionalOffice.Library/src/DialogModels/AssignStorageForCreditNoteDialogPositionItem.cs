/*
 * Models one credit note position in the storage assignment dialog, recording whether its quantity
 * is booked back into storage and how that quantity is split across storage areas. Create runs
 * Child_Create to copy the position's data; the storage rows stay an empty, lazily created
 * collection until LoadStorageInfo replaces it with one row per matching storage area.
 * CheckQuantityRule reports every problem on QuantityTotal. Changes to BookQuantityOnStorage, to
 * any storage row, or a call to LoadStorageInfo all rerun that rule, so the error shown follows
 * the user's edits.
 */
using Csla;
using Csla.Core;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.DialogModels.StorageLocationSelection;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.GutschriftManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Module.Translator;
using System;
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Library.DialogModels
{
    /// <summary>
    /// CSLA child object with one instance per credit note position, built from a
    /// CreditNotePositionItem through Create.
    /// </summary>
    [Serializable]
    public class AssignStorageForCreditNoteDialogPositionItem : DisposableBusinessBase<AssignStorageForCreditNoteDialogPositionItem>
    {
        #region Properties

        /// <summary>
        /// When false, CheckQuantityRule adds no error, so the position passes validation without
        /// any storage rows being filled in.
        /// </summary>
        private static readonly PropertyInfo<Boolean> BookQuantityOnStorageProperty = RegisterProperty<Boolean>(p => p.BookQuantityOnStorage);
        public Boolean BookQuantityOnStorage
        {
            get
            {
                return GetProperty(BookQuantityOnStorageProperty);
            }
            set
            {
                SetProperty(BookQuantityOnStorageProperty, value);
            }
        }

        /// <summary>
        /// Holds the position's quantity and carries every validation error for the position; its
        /// Unit becomes the unit of each storage row built by LoadStorageInfo.
        /// </summary>
        private static readonly PropertyInfo<Quantity> QuantityTotalProperty = RegisterProperty<Quantity>(p => p.QuantityTotal);
        public Quantity QuantityTotal
        {
            get
            {
                return GetProperty(QuantityTotalProperty);
            }
            set
            {
                SetProperty(QuantityTotalProperty, value);
            }
        }

        private static readonly PropertyInfo<String> ArticleNumberProperty = RegisterProperty<String>(p => p.ArticleNumber);
        public String ArticleNumber
        {
            get
            {
                return GetProperty(ArticleNumberProperty);
            }
            set
            {
                SetProperty(ArticleNumberProperty, value);
            }
        }

        /// <summary>
        /// Registered as lazy-loaded: the first read creates an empty collection, so reading the
        /// rows and their TotalAssignedQuantity before LoadStorageInfo never meets a missing field.
        /// </summary>
        private static readonly PropertyInfo<AssignStorageForCreditNoteDialogStorageAssignCollection> AssignStorageForCreditNoteDialogStorageAssignsProperty = RegisterProperty<AssignStorageForCreditNoteDialogStorageAssignCollection>(p => p.AssignStorageForCreditNoteDialogStorageAssigns, RelationshipTypes.LazyLoad);
        public AssignStorageForCreditNoteDialogStorageAssignCollection AssignStorageForCreditNoteDialogStorageAssigns
        {
            get
            {
                if (!FieldManager.FieldExists(AssignStorageForCreditNoteDialogStorageAssignsProperty))
                {
                    LoadProperty(AssignStorageForCreditNoteDialogStorageAssignsProperty, AssignStorageForCreditNoteDialogStorageAssignCollection.CreateNew());
                }
                return GetProperty(AssignStorageForCreditNoteDialogStorageAssignsProperty);
            }
        }

        /// <summary>
        /// Set to true only by LoadStorageInfo once the storage rows are built; it keeps its old
        /// value when that method returns early.
        /// </summary>
        private static readonly PropertyInfo<Boolean> StorageInfoLoadedProperty = RegisterProperty<Boolean>(p => p.StorageInfoLoaded);
        public Boolean StorageInfoLoaded
        {
            get
            {
                return GetProperty(StorageInfoLoadedProperty);
            }
            set
            {
                SetProperty(StorageInfoLoadedProperty, value);
            }
        }

        private static readonly PropertyInfo<Int64> LinkArticleColorSizeIdProperty = RegisterProperty<Int64>(p => p.LinkArticleColorSizeId);
        public Int64 LinkArticleColorSizeId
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

        private static readonly PropertyInfo<Int64> HandleLacsIdProperty = RegisterProperty<Int64>(p => p.HandleLacsId);
        public Int64 HandleLacsId
        {
            get
            {
                return GetProperty(HandleLacsIdProperty);
            }
            set
            {
                SetProperty(HandleLacsIdProperty, value);
            }
        }

        private static readonly PropertyInfo<System.Guid> CreditNotePositionIdProperty = RegisterProperty<System.Guid>(p => p.CreditNotePositionId);
        public System.Guid CreditNotePositionId
        {
            get
            {
                return GetProperty(CreditNotePositionIdProperty);
            }
            set
            {
                SetProperty(CreditNotePositionIdProperty, value);
            }
        }

        /// <summary>
        /// A null value means no cap, and both CheckQuantityRule and LoadStorageInfo skip the
        /// comparison; otherwise the cap must not be below QuantityTotal.
        /// </summary>
        private static readonly PropertyInfo<Quantity> QuantityRedeliverableMaxProperty = RegisterProperty<Quantity>(p => p.QuantityRedeliverableMax);
        public Quantity QuantityRedeliverableMax
        {
            get
            {
                return GetProperty(QuantityRedeliverableMaxProperty);
            }
            set
            {
                SetProperty(QuantityRedeliverableMaxProperty, value);
            }
        }
        #endregion


        #region Validation Rules

        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
            // Attached to QuantityTotal, so messages about the cap and about incomplete assignment
            // both appear on the quantity field.
            BusinessRules.AddRule(new CheckQuantityRule(QuantityTotalProperty));
            // Toggling BookQuantityOnStorage reruns the QuantityTotal rules, because the flag
            // switches both checks on or off.
            BusinessRules.AddRule(new Dependency(BookQuantityOnStorageProperty, QuantityTotalProperty));
        }

        class CheckQuantityRule : BusinessRule
        {
            public CheckQuantityRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new System.Collections.Generic.List<Csla.Core.IPropertyInfo>() { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var target = context.Target as AssignStorageForCreditNoteDialogPositionItem;
                if (target == null)
                {
                    return;
                }

                // The cap check comes first: with a cap of 5 and a total of 8, only
                // CantRedeliverMoreThanInvoiced is reported, even if the rows do not add up.
                if (target.BookQuantityOnStorage && target.QuantityRedeliverableMax != null && target.QuantityRedeliverableMax < target.QuantityTotal)
                {
                    var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    string errormessage = translator.GetLanguageString("CantRedeliverMoreThanInvoiced");
                    context.AddErrorResult(PrimaryProperty, errormessage);
                }
                else if (target.BookQuantityOnStorage && target.AssignStorageForCreditNoteDialogStorageAssigns.TotalAssignedQuantity != target.QuantityTotal)
                {
                    var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    string errormessage = translator.GetLanguageString("PleaseAssignCompleteQuantity");
                    context.AddErrorResult(PrimaryProperty, errormessage);
                }
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// An edit to a child, such as a row's AssignedQuantity, changes the assigned sum, so the
        /// QuantityTotal rule is rerun to refresh the completeness error.
        /// </summary>
        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);
            this.PropertyHasChanged(QuantityTotalProperty);
        }
        #endregion

        #region Factory Methods

        [RunLocal]
        private void Child_Create(CreditNotePositionItem creditNotePosition)
        {
            // LoadProperty fills the values without running rules or marking the object dirty;
            // validation first runs when a property changes later.
            LoadProperty(QuantityTotalProperty, creditNotePosition.Quantity);
            LoadProperty(ArticleNumberProperty, creditNotePosition.ArticleNumber);
            LoadProperty(LinkArticleColorSizeIdProperty, creditNotePosition.LinkArticleColorSizeId);
            LoadProperty(HandleLacsIdProperty, creditNotePosition.HandleLacs);
            LoadProperty(CreditNotePositionIdProperty, creditNotePosition.CreditNotePositionId);
            LoadProperty(QuantityRedeliverableMaxProperty, creditNotePosition.QuantityRedeliverableMax);
        }

        public void LoadStorageInfo()
        {
            // When the position exceeds its cap, no storage rows are built; the cap error from
            // CheckQuantityRule is what the user sees.
            if(QuantityRedeliverableMax != null && QuantityRedeliverableMax < QuantityTotal)
            {
                return;
            }
            // Replaces the lazily created empty collection with one row per storage area found for
            // this article and handle across all storage locations, each starting at zero in
            // QuantityTotal's unit.
            SetProperty(AssignStorageForCreditNoteDialogStorageAssignsProperty, AssignStorageForCreditNoteDialogStorageAssignCollection.Create(LinkArticleColorSizeId, HandleLacsId, QuantityTotal.Unit));
            this.StorageInfoLoaded = true;
            // Reruns the QuantityTotal rule, because the new rows' assigned total of zero now has
            // to be compared with the position's quantity.
            this.PropertyHasChanged(QuantityTotalProperty);
        }



        /// <summary>
        /// Goes through the child data portal, which calls the Child_Create overload that takes a
        /// CreditNotePositionItem.
        /// </summary>
        public static AssignStorageForCreditNoteDialogPositionItem Create(CreditNotePositionItem creditNotePosition)
        {
            return DataPortal.CreateChild<AssignStorageForCreditNoteDialogPositionItem>(creditNotePosition);
        }
        #endregion


    }
}
