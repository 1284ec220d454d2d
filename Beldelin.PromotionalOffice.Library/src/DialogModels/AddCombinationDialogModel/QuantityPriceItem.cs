namespace Beldelin.PromotionalOffice.Library.DialogModels.AddCombinationDialogModel
{
    using System;

    using Csla;

    using Beldelin.PromotionalOffice.Common;
    using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;

    /// <summary>
    /// to get the Price per quantity.
    /// </summary>
    [Serializable]
    public class QuantityPriceItem : BusinessBase<QuantityPriceItem>
    {
        /// <summary>
        /// Registered through CSLA so that setting the value runs the business rules and tracks
        /// changes.
        /// </summary>
        private static readonly PropertyInfo<Quantity> QuantityProperty = RegisterProperty<Quantity>(p => p.Quantity);
        private static readonly PropertyInfo<decimal> PriceProperty = RegisterProperty<decimal>(p => p.Price);

        /// <summary>
        /// Initializes a new instance of the <see cref="QuantityPriceItem"/> class.
        /// </summary>
        /// <param name="initialUnit">The initial unit.</param>
        public QuantityPriceItem(Unit initialUnit)
        {
            // The quantity starts at zero in the list's unit, so a new row fails the
            // positive-quantity rule until the user enters an amount.
            this.LoadProperty(QuantityProperty, new Quantity(0, initialUnit));
            // Marked as child so the row is saved and validated through its parent list, not on
            // its own.
            this.MarkAsChild();
        }

        /// <summary>
        /// Gets or sets the quantity.
        /// </summary>
        /// <value>
        /// The quantity.
        /// </value>
        public Quantity Quantity
        {
            get
            {
                return this.GetProperty(QuantityProperty);
            }

            set
            {
                this.SetProperty(QuantityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the price.
        /// </summary>
        /// <value>
        /// The price.
        /// </value>
        public decimal Price
        {
            get
            {
                return this.GetProperty(PriceProperty);
            }

            set
            {
                this.SetProperty(PriceProperty, value);
            }
        }

        /// <summary>
        /// Called only by the data portal on the server side to add the object's
        ///             business rules.
        ///             This method must be overriden in your business class if you want to add
        ///             validation rules.
        ///             It's also valid to override this method and not call the base class implementation
        ///             of this method if you want to replace the default validation behaviour with your own
        ///             rules.
        /// </summary>
        protected override void AddBusinessRules()
        {
            // A quantity of zero or less makes the item invalid, and so blocks saving the parent
            // list.
            this.BusinessRules.AddRule(new PositiveQuantityRequiredRule(QuantityProperty));
            base.AddBusinessRules();
        }
    }
}
