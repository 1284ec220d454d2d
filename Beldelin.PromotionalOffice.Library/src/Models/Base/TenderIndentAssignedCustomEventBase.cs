/*
 * Holds one custom event of a tender or indent as a CSLA business object and keeps its due date in
 * step with the owner. EventDateType, EventDateDays and the two owner dates each call
 * CalculateShouldBeCompletedDate when they are set, so whichever of them is assigned last, the due
 * date reflects the values current at that moment. The owner dates are plain fields that a caller
 * has to fill; until they are filled, the due date keeps whatever was set before. IsComplete
 * drives DateOfCompletition, stamping or clearing it. CreateUniqueId gives new events negative
 * temporary ids from a counter kept for each concrete subclass.
 */
namespace Beldelin.PromotionalOffice.Library.Models.Base {
    using System;
    using System.Threading;

    using Csla;

    using Beldelin.PromotionalOffice.Common;
    using Beldelin.PromotionalOffice.Library.Models.Common;

    /// <summary>
    /// Base for custom events assigned to a tender or an order; T must be the concrete subclass so
    /// CSLA can register properties against it. The due date follows from the event date type,
    /// its days and the owner's insert and delivery dates.
    /// </summary>
    [Serializable]
    public abstract class TenderIndentAssignedCustomEventBase<T> : DisposableBusinessBase<T>
        where T : TenderIndentAssignedCustomEventBase<T>
    {
        #region Attributes

        /// <summary>
        /// These statics live in a generic class, so each concrete T holds its own copy of every
        /// registration.
        /// </summary>
        private static readonly PropertyInfo<long> PrimaryIdProperty = RegisterProperty<long>(p => p.PrimaryId);
        private static readonly PropertyInfo<long> OldPrimaryIdProperty = RegisterProperty<long>(p => p.OldPrimaryId);
        private static readonly PropertyInfo<string> NameProperty = RegisterProperty<string>(p => p.Name);
        private static readonly PropertyInfo<EventDateTypeEnum> EventDateTypeProperty = RegisterProperty<EventDateTypeEnum>(p => p.EventDateType);
        private static readonly PropertyInfo<int> EventDateDaysProperty = RegisterProperty<int>(p => p.EventDateDays);
        private static readonly PropertyInfo<EventAssigneeBase> AssigneeProperty = RegisterProperty<EventAssigneeBase>(p => p.Assignee);
        private static readonly PropertyInfo<int> SortNumberProperty = RegisterProperty<int>(p => p.SortNumber);
        private static readonly PropertyInfo<bool> IsCompleteProperty = RegisterProperty<bool>(p => p.IsComplete);
        private static readonly PropertyInfo<PODate> DateOfCompletitionProperty = RegisterProperty<PODate>(p => p.DateOfCompletition);
        private static readonly PropertyInfo<PODate> ShouldBeCompletedDateProperty = RegisterProperty<PODate>(p => p.ShouldBeCompletedDate);
        private static readonly PropertyInfo<bool> IsCurrentEventProperty = RegisterProperty<bool>(p => p.IsCurrentEvent);
        private static readonly PropertyInfo<string> NoticeProperty = RegisterProperty<string>(p => p.Notice);
        private static readonly PropertyInfo<long?> BelongsToPositionIdProperty = RegisterProperty<long?>(p => p.BelongsToPositionId);
        private static readonly PropertyInfo<string> BelongsToPositionOwnProductNumberProperty = RegisterProperty<string>(p => p.BelongsToPositionOwnProductNumber);
        private static readonly PropertyInfo<long?> VisibleAfterEventIdProperty = RegisterProperty<long?>(p => p.VisibleAfterEventId);
        private static readonly PropertyInfo<bool> HasStoredReferenceValueProperty = RegisterProperty<bool>(p => p.HasStoredReferenceValue);
        private static readonly PropertyInfo<bool> VisibleInCalenderProperty = RegisterProperty<bool>(p => p.VisibleInCalender);

        /// <summary>
        /// These are plain fields rather than registered properties, so setting them runs no rules
        /// and marks nothing dirty by itself. The due date they feed is still written through
        /// SetProperty, which can mark the object dirty.
        /// </summary>
        private SmartDate ownerInsertDate;
        private PODate ownerDeliveryDate;

        public long PrimaryId {
            get { return GetProperty(PrimaryIdProperty); }
            protected set { SetProperty(PrimaryIdProperty, value); }
        }

        public long OldPrimaryId {
            get { return GetProperty(OldPrimaryIdProperty); }
            protected set { SetProperty(OldPrimaryIdProperty, value); }
        }

        public string Name {
            get { return GetProperty(NameProperty); }
            set { SetProperty(NameProperty, value); }
        }

        public EventDateTypeEnum EventDateType {
            get { return GetProperty(EventDateTypeProperty); }
            set {
                // The value is stored first because the calculation reads EventDateType back
                // through its getter; calling it before SetProperty would compute from the
                // previous type.
                SetProperty(EventDateTypeProperty, value);
                CalculateShouldBeCompletedDate();
            }
        }

        public int EventDateDays {
            get { return GetProperty(EventDateDaysProperty); }
            set {
                // This setter keeps the same order as EventDateType. A negative count turns the
                // direction round, because the value goes straight into AddDays.
                SetProperty(EventDateDaysProperty, value);
                CalculateShouldBeCompletedDate();
            }
        }

        public EventAssigneeBase Assignee {
            get { return GetProperty(AssigneeProperty); }
            set { SetProperty(AssigneeProperty, value); }
        }

        public int SortNumber {
            get { return GetProperty(SortNumberProperty); }
            set { SetProperty(SortNumberProperty, value); }
        }

        /// <summary>
        /// Completing the event stamps today's date as its completion date; reopening clears it.
        /// </summary>
        public bool IsComplete {
            get { return GetProperty(IsCompleteProperty); }
            set {
                // Without this check, setting true again would restamp the completion date with
                // today, and setting false again would clear it once more.
                if (value == IsComplete)
                    return;
                SetProperty(IsCompleteProperty, value);
                // The empty PODate stands for no completion date.
                DateOfCompletition = value ? new PODate(DateTime.Today) : new PODate();
            }
        }

        public PODate DateOfCompletition {
            get { return GetProperty(DateOfCompletitionProperty); }
            protected set { SetProperty(DateOfCompletitionProperty, value); }
        }

        /// <summary>
        /// Callers can also set this directly, which is how a custom date type gets its due date.
        /// CalculateShouldBeCompletedDate overwrites it only for the two relative types, and only
        /// when the matching owner date is filled.
        /// </summary>
        public PODate ShouldBeCompletedDate {
            get { return GetProperty(ShouldBeCompletedDateProperty); }
            set { SetProperty(ShouldBeCompletedDateProperty, value); }
        }

        public bool IsCurrentEvent {
            get { return GetProperty(IsCurrentEventProperty); }
            set { SetProperty(IsCurrentEventProperty, value); }
        }

        public string Notice {
            get { return GetProperty(NoticeProperty); }
            set { SetProperty(NoticeProperty, value); }
        }

        public long? BelongsToPositionId {
            get { return GetProperty(BelongsToPositionIdProperty); }
            set { SetProperty(BelongsToPositionIdProperty, value); }
        }

        public string BelongsToPositionOwnProductNumber {
            get { return GetProperty(BelongsToPositionOwnProductNumberProperty); }
            set { SetProperty(BelongsToPositionOwnProductNumberProperty, value); }
        }

        public long? VisibleAfterEventId {
            get { return GetProperty(VisibleAfterEventIdProperty); }
            set { SetProperty(VisibleAfterEventIdProperty, value); }
        }

        public bool HasStoredReferenceValue {
            get { return GetProperty(HasStoredReferenceValueProperty); }
            protected set { SetProperty(HasStoredReferenceValueProperty, value); }
        }

        public bool VisibleInCalender {
            get { return GetProperty(VisibleInCalenderProperty); }
            set { SetProperty(VisibleInCalenderProperty, value); }
        }

        /// <summary>
        /// Insert date of the owning tender or order; not stored with the event.
        /// </summary>
        public SmartDate OwnerInsertDate {
            get { return ownerInsertDate; }
            set {
                // The owner dates may arrive before or after the type and days; whichever setter
                // runs last triggers the calculation with the values then current.
                ownerInsertDate = value;
                CalculateShouldBeCompletedDate();
            }
        }

        /// <summary>
        /// Delivery date of the owning tender or order; not stored with the event.
        /// </summary>
        public PODate OwnerDeliveryDate {
            get { return ownerDeliveryDate; }
            set {
                ownerDeliveryDate = value;
                CalculateShouldBeCompletedDate();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Works out the due date: EventDateDays after the owner's insert date or before its
        /// delivery date. A custom date, or a missing owner date, leaves the due date as it is.
        /// </summary>
        private void CalculateShouldBeCompletedDate() {
            // Only these two types are recalculated; every other EventDateType value falls through
            // both branches. For example, AfterInsertDate with EventDateDays 3 and an insert date
            // D gives D plus three days. BeforDeliverDate with EventDateDays 7 and a delivery date
            // D gives D minus seven days, and the insert date is not consulted in that case.
            if (EventDateType == EventDateTypeEnum.AfterInsertDate && !OwnerInsertDate.IsEmpty)
                ShouldBeCompletedDate = new PODate(OwnerInsertDate.Date.AddDays(EventDateDays));
            else if (EventDateType == EventDateTypeEnum.BeforDeliverDate && !OwnerDeliveryDate.IsEmpty)
                ShouldBeCompletedDate = new PODate(OwnerDeliveryDate.Date.AddDays(-EventDateDays));
        }

        /// <summary>
        /// Marks the event changed so the next save writes it again (used when the owner is copied).
        /// </summary>
        internal void MarkAsChanged() {
            MarkDirty();
        }

        protected void CreateUniqueId() {
            // Interlocked.Decrement keeps the ids unique across threads. The counter starts at
            // zero, so the ids run -1, -2 and so on, and each of them is negative. LoadProperty
            // sets the value without the rule checks and change marking that SetProperty brings.
            LoadProperty(PrimaryIdProperty, Interlocked.Decrement(ref lastNewId));
            // OldPrimaryId starts out equal to the new temporary id.
            LoadProperty(OldPrimaryIdProperty, PrimaryId);
        }

        /// <summary>
        /// This counter is static in a generic class, so each concrete subclass keeps its own; two
        /// subclasses can both hand out -1.
        /// </summary>
        private static long lastNewId;

        protected byte[] _timestamp = new byte[8];

        #endregion
    }
}
