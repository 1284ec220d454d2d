/*
 * Represents one order position in the stock receipt dialog, with article, color and size data and
 * a child list of reservations. Its QuantityToBook is the sum over the reservations, and changes
 * inside the reservation list are raised again as a change of ReservationList, so the parent
 * dialog object receives them. New items are built through NewObject, which goes through the CSLA
 * data portal and so runs Child_Create to set up the reservation list and text fields.
 */
using System;
using Csla;
using Csla.Core;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models;

namespace Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptDialog
{
    [Serializable()]
    public class StockReceiptDialogPositionItem : DisposableBusinessBase<StockReceiptDialogPositionItem>
    {
        /// <summary>
        /// The private constructor forces creation through NewObject and the data portal.
        /// </summary>
        private StockReceiptDialogPositionItem()
        {
        }

        protected override void Child_Create()
        {
            // The defaults are set inside BypassPropertyChecks, so no property checks run while
            // the object is being created.
            using (BypassPropertyChecks)
            {
                this.ArticleDescription = string.Empty;
                this.LoadProperty(ReservationListProperty, new StockReceiptDialogReservationList());
                this.ColorName = string.Empty;
                this.SizeName = string.Empty;
            }
            base.Child_Create();
        }

        private static readonly PropertyInfo<StockReceiptDialogReservationList> ReservationListProperty =
            RegisterProperty<StockReceiptDialogReservationList>(p => p.ReservationList, RelationshipTypes.Child);

        public StockReceiptDialogReservationList ReservationList
        {
            get { return this.GetProperty<StockReceiptDialogReservationList>(ReservationListProperty); }
        }

        private decimal? purchasingCosts;

        public string ArticleNumber
        {
            get;
            internal set;
        }
        public string ArticleNameOrderResult
        {
            get;
            internal set;
        }
        public Quantity OpenQuantityOnOrder
        {
            get;
            internal set;
        }
        /// <summary>
        /// Adds up the reservations' quantities with Quantity's + operator, for example 3 + 2 gives
        /// 5. With no reservations the result is null, not zero.
        /// </summary>
        public Quantity QuantityToBook
        {
            get
            {
                Quantity value = null;

                foreach (var indexObject in this.ReservationList)
                {
                    if (value == null)
                        value = indexObject.QuantityToBook;
                    else
                        value = value + indexObject.QuantityToBook;
                }

                return value;
            }
        }
        public long OrderPositionId
        {
            get;
            internal set;
        }
        public string ArticleDescription
        {
            get;
            set;
        }

        protected override object GetIdValue()
        {
            return this.OrderPositionId;
        }

        /// <summary>
        /// The item is valid only if its own rules pass and every reservation in its list is valid.
        /// </summary>
        public override bool IsValid
        {
            get { return base.IsValid && this.ReservationList.IsValid; }
        }

        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);

            // Only changes coming from this item's own reservation list are raised again as a
            // ReservationList change for the parent.
            if (e.ChildObject == this.ReservationList)
            {
                this.PropertyHasChanged(ReservationListProperty);
            }
        }

        public string ColorName
        {
            get;
            internal set;
        }

        public string SizeName
        {
            get;
            internal set;
        }

        public decimal? PurchasingCosts
        {
            get { return purchasingCosts; }
            set
            {
                // While the position contains betterments, assignments are silently ignored and
                // the previous purchasing costs are kept.
                if (this.ContainsBetterments)
                {
                    return;
                }

                this.purchasingCosts = value;
            }
        }

        public long LinkArticleColorSizeId { get; internal set; }

        public decimal BuyingPricePerUnit { get; set; }

        public bool ContainsBetterments { get; internal set; }

        public long ArticleId { get; internal set; }

        public long SizeId { get; internal set; }

        public long ColorId { get; internal set; }

        public long HandleLacs { get; internal set; }

        internal void OptimizeForTransfer()
        {
            // Same pattern as the dialog object: the list is replaced by its filtered copy first,
            // and only that copy is trimmed further.
            this.LoadProperty(ReservationListProperty, this.ReservationList.GetOptimisedList());
            this.ReservationList.OptimizeForTransfer();
        }

        public static StockReceiptDialogPositionItem NewObject()
        {
            return DataPortal.CreateChild<StockReceiptDialogPositionItem>();
        }

        /// <summary>
        /// Runs the assignment on every reservation even after a failure; false if any reservation
        /// fails, true when there are none.
        /// </summary>
        public bool DoAutomaticAssignment()
        {
            var returnValue = true;

            foreach (var reservation in this.ReservationList)
            {
                if (!reservation.DoAutomaticAssignment())
                {
                    returnValue = false;
                }
            }

            return returnValue;
        }
    }
}
