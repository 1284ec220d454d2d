/*
 * Represents one dated delivery position of the calculation dialog, with a total quantity, a
 * difference quantity, the quantity assigned to it, a normal date and an optional early date. Date
 * picks the early date only when FetchItEarlier is set and an early date exists, and the parent
 * orders positions by Date when distributing quantities. CreateNew passes a unit to Child_Create,
 * so all three quantities start at zero in that unit. QuantityUse carries
 * NonNegativeQuantityRequiredRule.
 */
using System;
using Csla;
using Csla.Core;
using Beldelin.PromotionalOffice.Common;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;

namespace Beldelin.PromotionalOffice.Library.DialogModels
{
    [Serializable]
    public class DeliverDateCalculationDialogPositionItem : BusinessBase<DeliverDateCalculationDialogPositionItem>
    {
        #region Business methods
        /// <summary>
        /// The backing field is named DateProperty but registers NormalDate; Date below is a
        /// separate computed property.
        /// </summary>
        private static readonly PropertyInfo<DateTime> DateProperty = RegisterProperty<DateTime>(p => p.NormalDate);
        public DateTime NormalDate
        {
            get { return GetProperty(DateProperty); }
            set { SetProperty(DateProperty, value); }
        }

        private static readonly PropertyInfo<DateTime?> EarlyDateProperty = RegisterProperty<DateTime?>(p => p.EarlyDate);
        public DateTime? EarlyDate
        {
            get { return GetProperty(EarlyDateProperty); }
            set { SetProperty(EarlyDateProperty, value); }
        }

        private static readonly PropertyInfo<Quantity> QuantityTotalProperty = RegisterProperty<Quantity>(p => p.QuantityTotal);
        public Quantity QuantityTotal
        {
            get { return GetProperty(QuantityTotalProperty); }
            set { SetProperty(QuantityTotalProperty, value); }
        }

        private static readonly PropertyInfo<Quantity> QuantityDifferenceProperty = RegisterProperty<Quantity>(p => p.QuantityDifference);
        public Quantity QuantityDifference
        {
            get { return GetProperty(QuantityDifferenceProperty); }
            set { SetProperty(QuantityDifferenceProperty, value); }
        }

        private static readonly PropertyInfo<Quantity> QuantityUseProperty = RegisterProperty<Quantity>(p => p.QuantityUse);
        public Quantity QuantityUse
        {
            get { return GetProperty(QuantityUseProperty); }
            set { SetProperty(QuantityUseProperty, value); }
        }

        private static readonly PropertyInfo<bool> FetchItEarlierProperty = RegisterProperty<bool>(p => p.FetchItEarlier);
        public bool FetchItEarlier
        {
            get { return GetProperty(FetchItEarlierProperty); }
            set { SetProperty(FetchItEarlierProperty, value); }
        }

        protected override void AddBusinessRules()
        {
            // This rule is added before the base rules, with an explicit priority of 0.
            BusinessRules.AddRule(new NonNegativeQuantityRequiredRule(QuantityUseProperty) { Priority = 0 });
            base.AddBusinessRules();
        }

        public DateTime Date
        {
            get
            {
                // Example: if FetchItEarlier is true but EarlyDate is null, Date still falls back
                // to NormalDate.
                if (FetchItEarlier)
                {
                    if (EarlyDate != null)
                    {
                        return EarlyDate.Value;
                    }
                }

                return NormalDate;
            }
        }

        #endregion
        #region Factory methods
        /// <summary>
        /// The constructor is private, so instances come only from CreateNew through the data
        /// portal.
        /// </summary>
        private DeliverDateCalculationDialogPositionItem()
        { }

        protected void Child_Create(Unit initialUnit)
        {
            // Zero quantities in the given unit let the parent compare and subtract QuantityTotal,
            // QuantityDifference and QuantityUse on a fresh item without null checks.
            LoadProperty(QuantityDifferenceProperty, new Quantity(0, initialUnit));
            LoadProperty(QuantityTotalProperty, new Quantity(0, initialUnit));
            LoadProperty(QuantityUseProperty, new Quantity(0, initialUnit));
            // The parameterless base child-creation step runs only after all three quantities are
            // loaded.
            Child_Create();
        }

        public static DeliverDateCalculationDialogPositionItem CreateNew(Unit initialUnit)
        {
            return Csla.DataPortal.CreateChild<DeliverDateCalculationDialogPositionItem>(initialUnit);
        }
        #endregion
    }
}
