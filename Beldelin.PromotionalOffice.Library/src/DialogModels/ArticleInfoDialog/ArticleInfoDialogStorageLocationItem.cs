/*
 * Stock figures of one storage location for one color/size variant, built from three child lists.
 * Storage areas supply the total and in-use amounts, reservations supply the reserved amount, and
 * purchase orders supply the incoming amounts. Every sum starts at null and folds the child values
 * through Quantity.SaveSum, so an empty list gives null. ArticleInfoDialogColorSizeItem adds these
 * results up across locations, so changing how a sum is built here also changes the variant
 * totals.
 */
namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog
{
    using Common;
    using Models;
    using System;

    [Serializable()]
    public class ArticleInfoDialogStorageLocationItem : DisposableBusinessBase<ArticleInfoDialogStorageLocationItem>
    {
        /// <summary>
        /// The child lists are created here and have private setters, so loaders fill them rather
        /// than replace them.
        /// </summary>
        public ArticleInfoDialogStorageLocationItem()
        {
            this.StorageLocationName = string.Empty;
            this.StorageAreaList = new ArticleInfoDialogStorageAreaList();
            this.ReservationList = new ArticleInfoDialogReservationList();
            this.OrderList = new ArticleInfoDialogOrderList();
        }

        protected override object GetIdValue()
        {
            return this.StorageLocationId;
        }

        public string StorageLocationName { get; internal set; }

        public Quantity TotalAmount
        {
            get
            {
                Quantity totalAmount = null;

                foreach (var item in this.StorageAreaList)
                {
                    totalAmount = Quantity.SaveSum(totalAmount, item.TotalAmount );
                }

                return totalAmount;
            }
        }

        public long StorageLocationId { get; internal set; }

        public ArticleInfoDialogStorageAreaList StorageAreaList { get; private set; }

        public ArticleInfoDialogReservationList ReservationList { get; private set; }

        public ArticleInfoDialogOrderList OrderList { get; private set; }

        public Quantity AmountInUse
        {
            get
            {
                Quantity amountInUse = null;

                foreach (var item in this.StorageAreaList)
                {
                    amountInUse = Quantity.SaveSum(amountInUse, item.AmountInUse);
                }

                return amountInUse;
            }
        }

        public Quantity ReservatedAmount
        {
            get
            {
                Quantity reservatedAmount = null;

                foreach (var item in this.ReservationList)
                {
                    reservatedAmount = Quantity.SaveSum(reservatedAmount, item.ReservatedAmount);
                }

                return reservatedAmount;
            }
        }

        /// <summary>
        /// Same rule as on the color/size item: a total of 12 with 5 reserved gives 7. No
        /// reservations returns the total, and no stock returns the reserved amount negated.
        /// </summary>
        public Quantity AmountFreeToUse
        {
            get
            {
                if (this.ReservatedAmount == null)
                    return TotalAmount;

                if (this.TotalAmount == null)
                    return this.ReservatedAmount.Negate();

                return this.TotalAmount - this.ReservatedAmount;
            }
        }

        /// <summary>
        /// Sums the full ordered amount of every order, delivered parts included.
        /// </summary>
        public Quantity TotalQuantityInOpenPurchaseOrders
        {
            get
            {
                Quantity amount = null;

                foreach (var order in this.OrderList)
                {
                    amount = Quantity.SaveSum(amount, order.OrderedAmount);
                }

                return amount;
            }
        }

        /// <summary>
        /// Sums only what each order still has open and unreserved. An order missing its ordered or
        /// delivered amount contributes null.
        /// </summary>
        public Quantity FreeQuantityInOpenPurchaseOrders
        {
            get
            {
                Quantity amount = null;

                foreach (var order in this.OrderList)
                {
                    amount = Quantity.SaveSum(amount, order.NotDeliveredAndNotReservatedAmount);
                }

                return amount;
            }
        }
    }
}
