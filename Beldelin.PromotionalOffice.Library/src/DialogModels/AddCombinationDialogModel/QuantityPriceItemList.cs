namespace Beldelin.PromotionalOffice.Library.DialogModels.AddCombinationDialogModel
{
    using System;

    using Csla;

    using Beldelin.PromotionalOffice.Common;

    /// <summary>
    /// A List with type <see cref="QuantityPriceItem"/>
    /// </summary>
    [Serializable]
    public class QuantityPriceItemList : BusinessBindingListBase<QuantityPriceItemList, QuantityPriceItem>
    {
        /// <summary>
        /// The initial unit
        /// </summary>
        /// <value>
        /// The initial unit.
        /// </value>
        public Unit InitialUnit { get; set; }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="QuantityPriceItemList"/> class.
        /// </summary>
        /// <param name="initialUnit">The initial unit.</param>
        public QuantityPriceItemList(Unit initialUnit)
        {
            this.InitialUnit = initialUnit;
        }

        /// <summary>
        /// Adds a new object to the collection.
        /// </summary>
        /// <returns>
        /// The new object that is added to the collection.
        /// </returns>
        protected override object AddNewCore()
        {
            // Every row added through the binding list gets the list's current unit, so changing
            // InitialUnit affects only rows added later.
            var item = new QuantityPriceItem(this.InitialUnit);
            this.Add(item);
            return item;
        }

        /// <summary>
        /// Gets the lowest quantity.
        /// </summary>
        /// <returns>the lowest quantity of the list. null if the list is empty</returns>
        public Quantity GetLowestQuantity()
        {
            // Stays null for an empty list, and callers must handle that instead of a zero
            // quantity.
            Quantity quantity = null;
            foreach (var item in this)
            {
                if (quantity == null)
                {
                    quantity = item.Quantity;
                }
                else
                {
                    // Quantity.Min compares two quantities, so items in mixed units rely on how
                    // Quantity handles a unit mismatch.
                    quantity = Quantity.Min(quantity, item.Quantity);
                }
            }

            return quantity;
        }
    }
}
