/*
 * Holds one indent position's reservation figures as a CSLA child object: the previous and new
 * reserved quantity, free storage, total, ordered, delivered and packing-list quantities, plus
 * article display data. The constructor fills every registered Quantity with zero in one unit
 * without running rules, then marks the object as a child. CheckReservatedQuantitiesRule runs on
 * both QuantityReservatedNew and QuantityFreeOnStorage and reports the first failing check. A
 * Dependency rule makes a change to the new reservation re-check free storage too.
 * NewIndentReservationList writes QuantityFreeOnStorage back into items when a reservation
 * changes, and that write re-triggers these rules.
 */
using System;
using System.Collections.Generic;
using Csla;
using Csla.Core;
using Csla.Rules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    /// <summary>
    /// Only the registered properties go through CSLA's SetProperty, which raises PropertyChanged,
    /// marks the object dirty and runs the rules attached below.
    /// </summary>
    [Serializable()]
    [System.ComponentModel.Bindable(true, System.ComponentModel.BindingDirection.TwoWay)]
    public class NewIndentReservationItem : DisposableBusinessBase<NewIndentReservationItem>
    {
        #region Business Methods

        /// <summary>
        /// NewIndentReservationList listens for the literal property name "QuantityReservatedNew",
        /// so renaming that property breaks the list's handler silently.
        /// </summary>
        private static readonly PropertyInfo<Quantity> QuantityReservatedOldProperty = RegisterProperty<Quantity>(p => p.QuantityReservatedOld);
        private static readonly PropertyInfo<Quantity> QuantityReservatedNewProperty = RegisterProperty<Quantity>(p => p.QuantityReservatedNew);
        private static readonly PropertyInfo<Quantity> QuantityFreeOnStorageProperty = RegisterProperty<Quantity>(p => p.QuantityFreeOnStorage);
        private static readonly PropertyInfo<Quantity> ExtraQuantityOldProperty = RegisterProperty<Quantity>(p => p.ExtraQuantityOld);
        private static readonly PropertyInfo<Quantity> ExtraQuantityNewProperty = RegisterProperty<Quantity>(p => p.ExtraQuantityNew);
        private static readonly PropertyInfo<long> IndentPositionIdProperty = RegisterProperty<long>(p => p.IndentPositionId);
        private static readonly PropertyInfo<long> ParentIdProperty = RegisterProperty<long>(p => p.ParentId);
        private static readonly PropertyInfo<Quantity> QuantityTotalProperty = RegisterProperty<Quantity>(p => p.QuantityTotal);
        private static readonly PropertyInfo<Quantity> QuantityOrderedProperty = RegisterProperty<Quantity>(p => p.QuantityOrdered);
        private static readonly PropertyInfo<Quantity> QuantityDeliveredProperty = RegisterProperty<Quantity>(p => p.QuantityDelivered);
        private static readonly PropertyInfo<string> ArticleNumberProperty = RegisterProperty<string>(p => p.ArticleNumber);
        private static readonly PropertyInfo<string> ArticleNameProperty = RegisterProperty<string>(p => p.ArticleName);
        private static readonly PropertyInfo<string> ColorNameProperty = RegisterProperty<string>(p => p.ColorName);
        private static readonly PropertyInfo<string> SizeNameProperty = RegisterProperty<string>(p => p.SizeName);
        private static readonly PropertyInfo<Quantity> QuantityOnPackingListsProperty = RegisterProperty<Quantity>(p => p.QuantityOnPackingLists);

        public Quantity QuantityReservatedOld
        {
            get { return GetProperty(QuantityReservatedOldProperty); }
            set { SetProperty(QuantityReservatedOldProperty, value); }
        }

        public Quantity QuantityReservatedNew
        {
            get { return GetProperty(QuantityReservatedNewProperty); }
            set { SetProperty(QuantityReservatedNewProperty, value); }
        }

        public Quantity QuantityFreeOnStorage
        {
            get { return GetProperty(QuantityFreeOnStorageProperty); }
            set { SetProperty(QuantityFreeOnStorageProperty, value); }
        }

        public Quantity ExtraQuantityOld
        {
            get { return GetProperty(ExtraQuantityOldProperty); }
            set { SetProperty(ExtraQuantityOldProperty, value); }
        }

        public Quantity ExtraQuantityNew
        {
            get { return GetProperty(ExtraQuantityNewProperty); }
            set { SetProperty(ExtraQuantityNewProperty, value); }
        }

        public long IndentPositionId
        {
            get { return GetProperty(IndentPositionIdProperty); }
            set { SetProperty(IndentPositionIdProperty, value); }
        }

        public long ParentId
        {
            get { return GetProperty(ParentIdProperty); }
            set { SetProperty(ParentIdProperty, value); }
        }

        public Quantity QuantityTotal
        {
            get { return GetProperty(QuantityTotalProperty); }
            set { SetProperty(QuantityTotalProperty, value); }
        }

        public Quantity QuantityOrdered
        {
            get { return GetProperty(QuantityOrderedProperty); }
            set { SetProperty(QuantityOrderedProperty, value); }
        }

        public Quantity QuantityDelivered
        {
            get { return GetProperty(QuantityDeliveredProperty); }
            set { SetProperty(QuantityDeliveredProperty, value); }
        }

        public string ArticleNumber
        {
            get { return GetProperty(ArticleNumberProperty); }
            set { SetProperty(ArticleNumberProperty, value); }
        }

        public string ArticleName
        {
            get { return GetProperty(ArticleNameProperty); }
            set { SetProperty(ArticleNameProperty, value); }
        }

        public string ColorName
        {
            get { return GetProperty(ColorNameProperty); }
            set { SetProperty(ColorNameProperty, value); }
        }

        public string SizeName
        {
            get { return GetProperty(SizeNameProperty); }
            set { SetProperty(SizeNameProperty, value); }
        }

        public Quantity QuantityOnPackingLists
        {
            get { return GetProperty(QuantityOnPackingListsProperty); }
            set { SetProperty(QuantityOnPackingListsProperty, value); }
        }

        /// <summary>
        /// Exposes the indent position id under a generic name; it has no backing field of its own.
        /// </summary>
        public long Id => this.IndentPositionId;

        /// <summary>
        /// Upper bound for a new reservation: the free stock plus what this position already held.
        /// For example, free 10 and old reservation 4 give 14.
        /// </summary>
        public Quantity QuantityMaxReservation
        {
            get { return this.QuantityFreeOnStorage + this.QuantityReservatedOld; }
        }

        /// <summary>
        /// These plain auto-properties bypass CSLA, so setting them raises no PropertyChanged,
        /// leaves the dirty state alone and runs no rules.
        /// </summary>
        public string ArticleDescription { get; set; }

        public string SupplierName { get; set; }

        public long LinkArticleColorSizeId { get; set; }

        /// <summary>
        /// Baseline that the list subtracts reservation changes from when future stock rotation
        /// does not block. The constructor does not set it, and Quantity is a reference type, so it
        /// stays null until a loader assigns it.
        /// </summary>
        internal Quantity QuantityFreeOnStorageOriginal { get; set; }

        public string OrderNumber { get; set; }

        public long ArticleId { get; set; }

        public DateTime IndentPositionEarlyDeliveryDate { get; set; }

        #endregion

        #region Factory Methods

        /// <summary>
        /// All quantities start in the same unit so that later arithmetic and comparisons between
        /// them share one unit.
        /// </summary>
        public NewIndentReservationItem(Unit initialUnit)
        {
            // Empty strings rather than null for the two descriptive texts.
            ArticleDescription = string.Empty;
            SupplierName = string.Empty;

            // LoadProperty stores values without raising PropertyChanged, marking dirty or running
            // rules, so a freshly built item starts clean and error-free.
            LoadProperty(QuantityTotalProperty, new Quantity(0L, initialUnit));
            LoadProperty(QuantityOrderedProperty, new Quantity(0L, initialUnit));
            LoadProperty(QuantityDeliveredProperty, new Quantity(0L, initialUnit));
            LoadProperty(QuantityOnPackingListsProperty, new Quantity(0L, initialUnit));
            LoadProperty(QuantityReservatedOldProperty, new Quantity(0L, initialUnit));
            LoadProperty(QuantityReservatedNewProperty, new Quantity(0L, initialUnit));
            LoadProperty(QuantityFreeOnStorageProperty, new Quantity(0L, initialUnit));
            LoadProperty(ExtraQuantityNewProperty, new Quantity(0L, initialUnit));
            LoadProperty(ExtraQuantityOldProperty, new Quantity(0L, initialUnit));

            // Marks the object as a child so it is saved through its parent list rather than on
            // its own.
            MarkAsChild();
        }

        #endregion

        #region Data Access

        #endregion

        #region Event Handling

        #endregion

        #region Validation Rules

        protected override void AddBusinessRules()
        {
            base.BusinessRules.AddRule(new CheckReservatedQuantitiesRule(QuantityReservatedNewProperty));
            base.BusinessRules.AddRule(new CheckReservatedQuantitiesRule(QuantityFreeOnStorageProperty));
            // When QuantityReservatedNew changes, the rules on QuantityFreeOnStorage run again, so
            // an error on either field appears or clears on both together.
            base.BusinessRules.AddRule(new Csla.Rules.CommonRules.Dependency(QuantityReservatedNewProperty, new IPropertyInfo[] { QuantityFreeOnStorageProperty }));
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure adds one error to the property the
        /// rule is attached to and stops the rest.
        /// </summary>
        private class CheckReservatedQuantitiesRule : BusinessRule
        {
            public CheckReservatedQuantitiesRule(IPropertyInfo primaryProperty) : base(primaryProperty)
            {
                // Declares the primary property as the rule's input.
                this.InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                NewIndentReservationItem target = context.Target as NewIndentReservationItem;

                // Any other target type is ignored and no error is added.
                if (target == null) return;

                // Negative free stock means more is reserved than storage holds, whichever of the
                // two properties triggered the rule.
                if (target.QuantityFreeOnStorage.Amount < 0)
                {
                    // The translator service is resolved only when an error message is actually
                    // needed.
                    ITranslatorModule translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    string error = translator.GetLanguageString("MoreReservatedThanFreeOnStorage");

                    context.AddErrorResult(this.PrimaryProperty, error);
                    return;
                }

                // Example: total 100 and delivered 30 give 70 still deliverable; ordered 50 plus
                // new reservation 25 gives 75, which exceeds 70 and fails.
                Quantity remainingReservation = target.QuantityReservatedNew + target.QuantityOrdered;
                Quantity deliverable = target.QuantityTotal - target.QuantityDelivered;
                if (remainingReservation > deliverable)
                {
                    ITranslatorModule translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    string error = translator.GetLanguageString("ReservatedToMuch");

                    context.AddErrorResult(this.PrimaryProperty, error);
                    return;
                }

                // A negative reservation is only reached if the two checks above pass, so only
                // this message appears in that case.
                if (target.QuantityReservatedNew.Amount < 0)
                {
                    ITranslatorModule translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    string error = translator.GetLanguageString("QuantityMightNotBeNegative");

                    context.AddErrorResult(this.PrimaryProperty, error);
                    return;
                }

                // The reservation may not fall below what is already on packing lists. For
                // example, 8 on packing lists and a new reservation of 5 fails.
                if (target.QuantityReservatedNew < target.QuantityOnPackingLists)
                {
                    ITranslatorModule translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    string error = translator.GetLanguageString("QuantityMightNotBeLessThanOnPackingList");

                    context.AddErrorResult(this.PrimaryProperty, error);
                    return;
                }
            }
        }

        #endregion
    }
}
