/*
 * Holds the delivery positions of the calculation dialog as a child list and sums the quantity
 * assigned across them.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.DialogModels
{
    [Serializable]
    public class DeliverDateCalculationDialogPositionCollection : BusinessBindingListBase<DeliverDateCalculationDialogPositionCollection, DeliverDateCalculationDialogPositionItem>
    {
        #region Factory methods

        private DeliverDateCalculationDialogPositionCollection()
        {
        }

        public static DeliverDateCalculationDialogPositionCollection CreateNew()
        {
            // Created through the data portal as a child object, as the parent's child property
            // expects.
            return DataPortal.CreateChild<DeliverDateCalculationDialogPositionCollection>();
        }
        #endregion

        public Quantity AssignedQuantity
        {
            get
            {
                // The sum starts from the first item's QuantityUse rather than a fixed zero, so
                // the result uses the items' unit. An empty list yields null, which the parent's
                // rule guards against by checking Count first.
                Quantity amount = null;
                foreach (var item in this)
                {
                    if (amount == null)
                    {
                        amount = item.QuantityUse;
                    }
                    else
                    {
                        amount += item.QuantityUse;
                    }
                }

                return amount;
            }
        }
    }
}
