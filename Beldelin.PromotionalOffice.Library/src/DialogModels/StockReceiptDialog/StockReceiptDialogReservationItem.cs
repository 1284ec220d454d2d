/*
 * Holds one reservation target's row in the stock receipt dialog. The quantity to book is not
 * stored; it is summed from the child StorageAreas list. A separately entered correction quantity
 * is checked against the sum of the StorageCorrectionStorageAreas list. Edits to either child list
 * arrive in OnChildChanged, which re-announces QuantityToBook and StorageCorrectionQuantity so the
 * three private rules run again. FillStorageAreaList switches this off while it fills the list and
 * checks rules once at the end. Instances come from NewObject, whose Child_Create must create both
 * lists before any summing property or rule reads them.
 */
using System;
using Csla;
using Csla.Core;
using Csla.Rules;
using Csla.Rules.CommonRules;
using JetBrains.Annotations;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptDialog
{
    [Serializable]
    public class StockReceiptDialogReservationItem : DisposableBusinessBase<StockReceiptDialogReservationItem>
    {
        /// <summary>
        /// Nullable key. When both this and IndentManagerBettermentDataId are null, the row is the
        /// one StockReceiptDialogReservationList.GetStorageItem returns; a value here is what
        /// GetByIndentManagerPositionDataId matches.
        /// </summary>
        internal static readonly PropertyInfo<Guid?> IndentManagerPositionDataIdProperty =
            RegisterProperty(p => p.IndentManagerPositionDataId);

        public Guid? IndentManagerPositionDataId
        {
            get { return GetProperty(IndentManagerPositionDataIdProperty); }
            set { SetProperty(IndentManagerPositionDataIdProperty, value); }
        }

        /// <summary>
        /// Nullable key matched by GetByIndentManagerBettermentDataId; null on both keys marks the
        /// storage row.
        /// </summary>
        internal static readonly PropertyInfo<Guid?> IndentManagerBettermentDataIdProperty =
            RegisterProperty(p => p.IndentManagerBettermentDataId);

        public Guid? IndentManagerBettermentDataId
        {
            get { return GetProperty(IndentManagerBettermentDataIdProperty); }
            set { SetProperty(IndentManagerBettermentDataIdProperty, value); }
        }

        internal static readonly PropertyInfo<Guid> LinkOrderPositionIndentManagementDataIdProperty =
            RegisterProperty(p => p.LinkOrderPositionIndentManagementDataId);

        public Guid LinkOrderPositionIndentManagementDataId
        {
            get { return GetProperty(LinkOrderPositionIndentManagementDataIdProperty); }
            set { SetProperty(LinkOrderPositionIndentManagementDataIdProperty, value); }
        }

        /// <summary>
        /// Correction amount entered by the user; CheckCorretionQuantityRule compares it with
        /// QuantityAssignedInCorrection, the sum over StorageCorrectionStorageAreas.
        /// </summary>
        private static readonly PropertyInfo<Quantity> StorageCorrectionQuantityProperty =
            RegisterProperty(p => p.StorageCorrectionQuantity);

        public Quantity StorageCorrectionQuantity
        {
            get { return GetProperty(StorageCorrectionQuantityProperty); }
            set { SetProperty(StorageCorrectionQuantityProperty, value); }
        }

        /// <summary>
        /// Read by both quantity rules. When set, it lets QuantityToBook exceed the open
        /// reservation quantity (if over-booking is not forbidden), but it makes a zero
        /// QuantityToBook an error. The Dependency rule reruns QuantityToBook's rules whenever this
        /// changes.
        /// </summary>
        private static readonly PropertyInfo<bool> PutChangedQuantityProperty = RegisterProperty(p => p.PutChangedQuantity);

        public bool PutChangedQuantity
        {
            get { return GetProperty(PutChangedQuantityProperty); }
            set { SetProperty(PutChangedQuantityProperty, value); }
        }

        /// <summary>
        /// Registered so the rules and PropertyHasChanged calls have a property to attach to; the
        /// getter below never reads a stored value.
        /// </summary>
        private static readonly PropertyInfo<Quantity> QuantityToBookProperty =
            RegisterProperty(p => p.QuantityToBook);

        public Quantity QuantityToBook
        {
            get
            {
                // Seeded with null instead of a zero Quantity, so no unit has to be assumed. The
                // first area's quantity is taken as is, and later ones are added with Quantity's +
                // operator. With no storage areas the result stays null, which both quantity rules
                // report as not set.
                Quantity returnValue = null;
                foreach (var item in StorageAreas)
                {
                    if (returnValue == null)
                    {
                        returnValue = item.QuantityToBook;
                    }
                    else
                    {
                        returnValue += item.QuantityToBook;
                    }
                }
                return returnValue;
            }
        }

        /// <summary>
        /// Child relationship, so CSLA tracks the list's edit state and raises ChildChanged on this
        /// object when the list or its items change.
        /// </summary>
        private static readonly PropertyInfo<StockReceiptDialogStorageAreaList> StorageAreasProperty = RegisterProperty(
            p => p.StorageAreas, RelationshipTypes.Child);

        public StockReceiptDialogStorageAreaList StorageAreas
        {
            get { return GetProperty(StorageAreasProperty); }
        }

        /// <summary>
        /// Separate area list used only for the correction; its sum is
        /// QuantityAssignedInCorrection.
        /// </summary>
        private static readonly PropertyInfo<StockReceiptDialogStorageAreaList> StorageCorrectionStorageAreasProperty = RegisterProperty(
            p => p.StorageCorrectionStorageAreas, RelationshipTypes.Child);

        public StockReceiptDialogStorageAreaList StorageCorrectionStorageAreas
        {
            get { return GetProperty(StorageCorrectionStorageAreasProperty); }
        }

        /// <summary>
        /// Private, so instances are made only through NewObject and the data portal.
        /// </summary>
        private StockReceiptDialogReservationItem() { }

        private long _reservationTargetId;

        public long ReservationTargetId
        {
            get { return _reservationTargetId; }
            internal set { _reservationTargetId = value; }
        }

        private string _reservationTargetName;

        public string ReservationTargetName
        {
            get { return _reservationTargetName; }
            internal set { _reservationTargetName = value; }
        }

        private string _reservationTargetNumber;

        public string ReservationTargetNumber
        {
            get { return _reservationTargetNumber; }
            internal set { _reservationTargetNumber = value; }
        }

        /// <summary>
        /// Plain field, not a managed property, so changing it does not rerun CheckQuantityRule,
        /// which compares QuantityToBook against it. DoAutomaticAssignment copies it onto a single
        /// reserved area.
        /// </summary>
        private Quantity _openQuantityOnReservation;

        public Quantity OpenQuantityOnReservation
        {
            get { return _openQuantityOnReservation; }
            internal set { _openQuantityOnReservation = value; }
        }

        /// <summary>
        /// Same null-seeded sum as QuantityToBook, but taken over StorageCorrectionStorageAreas; it
        /// is null when that list is empty.
        /// </summary>
        public Quantity QuantityAssignedInCorrection
        {
            get
            {
                Quantity returnValue = null;
                foreach (var item in StorageCorrectionStorageAreas)
                {
                    if (returnValue == null)
                    {
                        returnValue = item.QuantityToBook;
                    }
                    else
                    {
                        returnValue += item.QuantityToBook;
                    }
                }
                return returnValue;
            }
        }

        private long _handleLacs;

        public long HandleLacs
        {
            get { return _handleLacs; }
            internal set { _handleLacs = value; }
        }

        private long _linkArticleColorSizeId;

        public long LinkArticleColorSizeId
        {
            get { return _linkArticleColorSizeId; }
            internal set { _linkArticleColorSizeId = value; }
        }

        public override bool IsValid
        {
            get
            {
                return base.IsValid && StorageAreas.IsValid;
            }
        }

        private bool _isStockArticle;

        public bool IsStockArticle
        {
            get { return _isStockArticle; }
            internal set { _isStockArticle = value; }
        }

        /// <summary>
        /// Auto-property, so setting it reruns no rule. CheckQuantityRule reads it to decide which
        /// error to give when QuantityToBook exceeds the open quantity.
        /// </summary>
        public bool BookMoreThanSendNotAllowed { get; set; }

        /// <summary>
        /// True when a correction amount was entered, or when the correction areas carry a non-zero
        /// total. Example: correction 0 with an empty correction list gives false, because the sum
        /// is null. The first check reads StorageCorrectionQuantity.Amount directly, so that value
        /// must be set; CheckCorretionQuantityRule returns early on null before calling this.
        /// </summary>
        public bool HasCorrectionValueOrAssignedCorrection
        {
            get
            {
                if (StorageCorrectionQuantity.Amount != 0)
                {
                    return true;
                }
                if (QuantityAssignedInCorrection != null && QuantityAssignedInCorrection.Amount != 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Both quantity checks attach to QuantityToBook, so they rerun whenever OnChildChanged
        /// reports it. The Dependency rule reruns QuantityToBook's rules when PutChangedQuantity
        /// changes.
        /// </summary>
        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
            BusinessRules.AddRule(new CheckQuantityRule(QuantityToBookProperty));
            BusinessRules.AddRule(new CheckZeroQuantityRule(QuantityToBookProperty));
            BusinessRules.AddRule(new CheckCorretionQuantityRule(StorageCorrectionQuantityProperty));
            BusinessRules.AddRule(new NotifyChangedWhenInputChanged(QuantityToBookProperty, QuantityToBookProperty));
            BusinessRules.AddRule(new Dependency(PutChangedQuantityProperty, QuantityToBookProperty));
        }

        /// <summary>
        /// Defaults to false, so child edits raise no extra notifications until FillStorageAreaList
        /// has finished or a caller sets it.
        /// </summary>
        public bool RaisePropertyChangedEvents { get; set; }

        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            // The base call keeps CSLA's normal child-change propagation; the early return below
            // suppresses only the extra property notifications.
            base.OnChildChanged(e);
            if (!RaisePropertyChangedEvents)
            {
                return;
            }
            // A change to the area list or to a StorageArea alters the summed QuantityToBook.
            // PropertyHasChanged reruns that property's rules and raises PropertyChanged for bound
            // views.
            if (ReferenceEquals(e.ChildObject, StorageAreas) || (e.ChildObject is StorageArea))
            {
                PropertyHasChanged(QuantityToBookProperty);
            }
            // Changes to the correction list, or to any StockReceiptDialogStorageAreaItem, rerun
            // the correction rule on StorageCorrectionQuantity and the quantity rules as well.
            if (ReferenceEquals(e.ChildObject, StorageCorrectionStorageAreas) || (e.ChildObject is StockReceiptDialogStorageAreaItem))
            {
                PropertyHasChanged(StorageCorrectionQuantityProperty);
                PropertyHasChanged(QuantityToBookProperty);
            }
        }

        internal void OptimizeForTransfer()
        {
            // LoadProperty swaps in the list returned by StorageAreas.GetOptimisedList without
            // running rules or raising change events.
            // StockReceiptDialogReservationList.OptimizeForTransfer calls this for each row.
            LoadProperty(StorageAreasProperty, StorageAreas.GetOptimisedList());
        }

        public void FillStorageAreaList(long linkArticleColorSizeId, long handleLacs, bool useAutoArea, [NotNull] System.Collections.Generic.IEnumerable<StorageArea> storageAreaList, System.Collections.Generic.IEnumerable<StorageArea> areasForArticle, Unit initialUnit)
        {
            // Notifications are off during the fill, so adding each area does not rerun rules; the
            // single CheckRules call afterwards validates the final state. If the fill throws,
            // RaisePropertyChangedEvents stays false.
            RaisePropertyChangedEvents = false;
            StorageAreas.FillStorageAreaList(linkArticleColorSizeId,handleLacs,useAutoArea,storageAreaList,areasForArticle,initialUnit);
            BusinessRules.CheckRules();
            RaisePropertyChangedEvents = true;
        }

        public static StockReceiptDialogReservationItem NewObject()
        {
            // Creating it as a child through the data portal is what invokes Child_Create below.
            return DataPortal.CreateChild<StockReceiptDialogReservationItem>();
        }

        protected override void Child_Create()
        {
            // Both lists must exist before base.Child_Create and before any use, because
            // QuantityToBook, QuantityAssignedInCorrection and the rules iterate them and would
            // throw on null.
            LoadProperty(StorageAreasProperty, new StockReceiptDialogStorageAreaList());
            LoadProperty(StorageCorrectionStorageAreasProperty, new StockReceiptDialogStorageAreaList());
            base.Child_Create();
        }

        /// <summary>
        /// The whole open reservation quantity is booked only when GetReservatedAreas returns
        /// exactly one area. With zero or several reserved areas it returns false and changes
        /// nothing, leaving the caller to distribute the quantity.
        /// </summary>
        public bool DoAutomaticAssignment()
        {
            var returnValue = false;
            var reservatedAreas = StorageAreas.GetReservatedAreas();
            if (reservatedAreas.Count == 1)
            {
                var item = reservatedAreas[0];
                item.QuantityToBook = OpenQuantityOnReservation;
                returnValue = true;
            }
            return returnValue;
        }

        #region Business-Rules

        /// <summary>
        /// Checks run in order and stop at the first error. First, a non-zero correction needs at
        /// least one correction area. Second, when there is any correction, the entered amount must
        /// not differ from the assigned sum, as judged by Quantity's != operator. Third, no
        /// correction area may book more than its QuantityOnArea.
        /// </summary>
        private class CheckCorretionQuantityRule : BusinessRule
        {
            public CheckCorretionQuantityRule(Csla.Core.IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new System.Collections.Generic.List<Csla.Core.IPropertyInfo>() { PrimaryProperty };
            }

            protected override void Execute(Csla.Rules.RuleContext context)
            {
                var target = context.Target as StockReceiptDialogReservationItem;
                if (target == null)
                {
                    return;
                }
                // A null correction means nothing was entered, so none of the checks apply.
                if(target.StorageCorrectionQuantity==null)
                {
                    return;
                }

                // A non-zero amount with a null sum means the correction list is empty.
                if (target.StorageCorrectionQuantity.Amount != 0 && target.QuantityAssignedInCorrection == null)
                {
                    var errorText = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("QuantityAssignedInCorrectionIsNotSet");
                    context.AddErrorResult(PrimaryProperty, errorText);
                    return;
                }

                // This is also reached when the entered correction is zero but the correction
                // areas carry quantity, so areas assigned without a matching entered correction
                // are caught here.
                if (target.HasCorrectionValueOrAssignedCorrection && target.StorageCorrectionQuantity != target.QuantityAssignedInCorrection)
                {
                    var errorText = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("PleaseAssignRightCorrectionQuantities");
                    context.AddErrorResult(PrimaryProperty, errorText);
                    return;
                }

                if (target.HasCorrectionValueOrAssignedCorrection)
                {
                    // An area may not give up more than it holds on hand.
                    foreach (var item in target.StorageCorrectionStorageAreas)
                    {
                        if (item.QuantityToBook > item.QuantityOnArea)
                        {
                            var errorText = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>()
                                            .GetLanguageString("PleaseAssignRightCorrectionQuantities");
                            context.AddErrorResult(PrimaryProperty, errorText);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports an error when no area contributes a quantity at all. When QuantityToBook exceeds
        /// OpenQuantityOnReservation, it is a hard error if BookMoreThanSendNotAllowed is set;
        /// otherwise it is an error only while PutChangedQuantity is unset. Example: with 10 open
        /// and 12 to book, the row is blocked when over-booking is forbidden, and valid once
        /// PutChangedQuantity is set when it is allowed.
        /// </summary>
        private class CheckQuantityRule : BusinessRule
        {
            public CheckQuantityRule(Csla.Core.IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new System.Collections.Generic.List<Csla.Core.IPropertyInfo>() { PrimaryProperty };
            }

            protected override void Execute(Csla.Rules.RuleContext context)
            {
                var target = context.Target as StockReceiptDialogReservationItem;
                if (target == null)
                {
                    return;
                }

                if (target.QuantityToBook == null)
                {
                    var errorText = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("QuantityToBookIsNotSet");
                    context.AddErrorResult(PrimaryProperty, errorText);
                    return;
                }

                // Uses Quantity's > operator, so booking exactly the open quantity or less passes.
                if (target.QuantityToBook > target.OpenQuantityOnReservation)
                {
                    if (target.BookMoreThanSendNotAllowed)
                    {
                        var errorText = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("MoreQuantityThanDeliveredNotAllowed");
                        context.AddErrorResult(PrimaryProperty, errorText);
                    }
                    else
                    {
                        if (!target.PutChangedQuantity)
                        {
                            var errorText = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>()
                                .GetLanguageString("MoreQuantityOnIndentMustChangeIndentAmount");
                            context.AddErrorResult(PrimaryProperty, errorText);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Repeats CheckQuantityRule's null check, so a missing total yields the not-set message
        /// from both rules. It also rejects a zero total, but only while PutChangedQuantity is set.
        /// </summary>
        private class CheckZeroQuantityRule : BusinessRule
        {
            public CheckZeroQuantityRule(Csla.Core.IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new System.Collections.Generic.List<Csla.Core.IPropertyInfo>() { PrimaryProperty };
            }

            protected override void Execute(Csla.Rules.RuleContext context)
            {
                var target = context.Target as StockReceiptDialogReservationItem;
                if (target == null)
                {
                    return;
                }

                if (target.QuantityToBook == null)
                {
                    var errorText = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("QuantityToBookIsNotSet");
                    context.AddErrorResult(PrimaryProperty, errorText);
                    return;
                }

                if (target.QuantityToBook.Amount == 0 && target.PutChangedQuantity)
                {
                    var errorText = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("NoQuantityWillNotChangeIndentQuantity");
                    context.AddErrorResult(PrimaryProperty, errorText);
                }
            }
        }
        #endregion


    }
}
