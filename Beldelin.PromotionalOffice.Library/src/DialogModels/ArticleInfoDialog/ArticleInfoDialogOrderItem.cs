/*
 * Describes one purchase order line of a storage location and derives the open quantities from the
 * ordered, delivered and reserved amounts. Each derived value is null when an amount it needs is
 * null. StorageLocationItem sums these values per location.
 */
namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog
{
    using Common;
    using Models;
    using System;

    [Serializable]
    public class ArticleInfoDialogOrderItem : DisposableBusinessBase<ArticleInfoDialogOrderItem>
    {
        /// <summary>
        /// Dates and order number get empty defaults. The four Quantity properties stay null until
        /// they are set.
        /// </summary>
        public ArticleInfoDialogOrderItem()
        {
            this.OrderDate = new PODate();
            this.WishDeliveryDate = new PODate();
            this.OrderNumber = String.Empty;
        }

        protected override object GetIdValue()
        {
            return this.OrderId;
        }

        public long OrderId { get; internal set; }
        public PODate OrderDate { get; internal set; }
        public PODate WishDeliveryDate { get; internal set; }
        public string OrderNumber { get; internal set; }
        public Quantity OrderedAmount { get; internal set; }
        public Quantity DeliveredAmount { get; internal set; }
        public Quantity OrderedAmountReservatet { get; internal set; }
        public Quantity DeliveredAmountReservatet { get; internal set; }
     
        public Quantity NotDeliveredAmount
        {
            get
            {
                if (this.OrderedAmount == null || this.DeliveredAmount == null)
                    return null;

                return this.OrderedAmount - this.DeliveredAmount;
            }
        }

        public Quantity NotDeliveredButReservatedAmount
        {
            get
            {
                if (this.OrderedAmountReservatet == null || this.DeliveredAmountReservatet == null)
                    return null;

                return this.OrderedAmountReservatet - this.DeliveredAmountReservatet;
            }
        }

        /// <summary>
        /// The open amount minus the reserved part that is still open. Ordered 10 and delivered 4
        /// leaves 6 open. Reserved ordered 5 and reserved delivered 2 leaves 3. The result is 6 - 3
        /// = 3. Without reservation figures, the whole open amount counts as free.
        /// </summary>
        public Quantity NotDeliveredAndNotReservatedAmount
        {
            get
            {
                if (this.NotDeliveredAmount == null)
                    return null;
                
                if(this.NotDeliveredButReservatedAmount == null)
                    return this.NotDeliveredAmount;

                return this.NotDeliveredAmount - this.NotDeliveredButReservatedAmount;
            }
        }
    }
}
