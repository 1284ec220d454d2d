/*
 * Represents one tier of a relay: a unit count, a price and a flag telling whether the price is
 * for the whole quantity. Amount is not stored; it is PriceBaseQuantity times AmountOfUnits, and
 * setting it divides back into units, so PriceBaseQuantity has to be set first. Tiers are created
 * as CSLA children, each with a negative in-memory id, built from parsed string fields, ordered by
 * Amount for sorting and checked to hold at least one unit.
 */
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Helpers;
using System;
using System.Collections;
using Csla;
using Csla.Rules;
using Csla.Rules.CommonRules;
using System.Globalization;
using Csla.Core;

namespace Beldelin.PromotionalOffice.Library.Models
{
    [Serializable]
    public class SmallRelay : DisposableBusinessBase<SmallRelay>, IComparable<SmallRelay>
    {
        #region Properties
        /// <summary>
        /// Identity returned by GetIdValue, taken from a static counter that starts at 0 and is
        /// decremented before use, so tiers get -1, -2 and so on in creation order.
        /// </summary>
        private long _id;

        private static readonly PropertyInfo<long> AmountOfUnitsProperty = RegisterProperty<long>(p => p.AmountOfUnits);

        public long AmountOfUnits
        {
            get { return this.GetProperty<long>(AmountOfUnitsProperty); }
            set { this.SetProperty<long>(AmountOfUnitsProperty, value); }
        }


        /// <summary>
        /// Registered so the Dependency rule can refer to Amount; the accessors below do not use
        /// property storage but derive the value from the unit count.
        /// </summary>
        private static readonly PropertyInfo<Quantity> AmountProperty = RegisterProperty<Quantity>(p => p.Amount);
        public Quantity Amount
        {
            get { return PriceBaseQuantity * this.AmountOfUnits; }
            // Stores the result of dividing by PriceBaseQuantity, cast to long, as the unit count;
            // with PriceBaseQuantity 100, setting 500 gives 5 units.
            set { this.AmountOfUnits = (long)(value / PriceBaseQuantity); }
        }

        private static readonly PropertyInfo<decimal> PriceProperty = RegisterProperty<decimal>(p => p.Price);
        public decimal Price
        {
            get { return this.GetProperty<decimal>(PriceProperty); }
            set { this.SetProperty<decimal>(PriceProperty, value); }
        }

        private static readonly PropertyInfo<bool> IsCompletePriceProperty =
            RegisterProperty<bool>(p => p.IsCompletePrice);

        public bool IsCompletePrice
        {
            get { return this.GetProperty<bool>(IsCompletePriceProperty); }
            set { this.SetProperty<bool>(IsCompletePriceProperty, value); }
        }

        private static readonly PropertyInfo<Quantity> PriceBaseQuantityProperty = RegisterProperty<Quantity>(p => p.PriceBaseQuantity);

        public Quantity PriceBaseQuantity
        {
            get { return this.GetProperty<Quantity>(PriceBaseQuantityProperty); }
            set { this.SetProperty(PriceBaseQuantityProperty, value); }
        }

        #endregion
        #region Base

        private SmallRelay() { }


        /// <summary>
        /// Builds a tier from parsed fields: index 0 is the unit count, index 1 the price in
        /// invariant culture and index 2 the complete-price flag, which old-format entries lack and
        /// which then keeps its default. PriceBaseQuantity is set first so that Amount agrees with
        /// it. Conversion errors such as FormatException reach the caller, and SmallRelayList uses
        /// that to fall back to the old format.
        /// </summary>
        public static SmallRelay GetFromArrayList(ArrayList myList, bool isOldFormat, Quantity priceBaseQuantity)
        {
            SmallRelay retVal = SmallRelay.Create();
            retVal.PriceBaseQuantity = priceBaseQuantity;
            retVal.AmountOfUnits = Convert.ToInt64(myList[0]);
            retVal.Price = Convert.ToDecimal(myList[1], CultureInfo.InvariantCulture);
            if (!isOldFormat) retVal.IsCompletePrice = Convert.ToBoolean(myList[2]);

            // All rules are run again once every field is loaded, so validity reflects the
            // complete parsed tier.
            retVal.BusinessRules.CheckRules();

            return retVal;
        }

        private static SmallRelay Create()
        {
            return Csla.DataPortal.CreateChild<SmallRelay>();
        }

        /// <summary>
        /// Assigns the in-memory id before the base creation logic runs.
        /// </summary>
        protected override void Child_Create()
        {
            this.CreateUniqueId();
            base.Child_Create();
        }

        protected override object GetIdValue()
        {
            return _id;
        }

        public static SmallRelay NewObject()
        {
            return Csla.DataPortal.CreateChild<SmallRelay>();
        }

        private static long uniqueId;

        /// <summary>
        /// Orders by Amount, so sorting puts smaller quantities first; other must not be null.
        /// </summary>
        public int CompareTo(SmallRelay other)
        {
            if (this.Amount == other.Amount)
            {
                return 0;
            }
            else if (this.Amount > other.Amount)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }

        private void CreateUniqueId()
        {
            SmallRelay.uniqueId--;
            this._id = SmallRelay.uniqueId;
        }

        /// <summary>
        /// Exposes CSLA's protected MarkOld so the owning list can flag a tier as no longer new and
        /// not dirty.
        /// </summary>
        public void MarkAsOld()
        {
            this.MarkOld();
        }

        #endregion
        #region Business Rules

        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();

            // Priority 0 runs this check first, and a unit count below 1 breaks it; the Dependency
            // rule re-runs the rules for AmountOfUnits whenever Amount changes.
            this.BusinessRules.AddRule(new MinValue<long>(AmountOfUnitsProperty, 1) { Priority = 0 });
            this.BusinessRules.AddRule(new Dependency(AmountProperty, AmountOfUnitsProperty));
        }

        #endregion
    }
}
