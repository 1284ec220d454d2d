/*
 * Holds the state of a stock receipt dialog for one order. It keeps header values such as
 * supplier, storage location, delivery receipt number and date, plus a child list of positions,
 * each of which holds reservations and their storage areas. Validity and the betterments flag are
 * derived from the positions. When a QuantityToBook value changes anywhere below, the object
 * recomputes which storage areas stay usable, so that an area already booked under one reservation
 * is blocked for other reservations. OptimizeForTransfer trims the tree to positions with
 * something to book, and DoAutomaticAssignment is passed down through positions to reservations.
 */
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models;
using Csla;
using Csla.Core;
using System.ComponentModel;

namespace Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptDialog
{
    [Serializable()]
    public class StockReceiptDialogObject : DisposableBusinessBase<StockReceiptDialogObject>
    {
        /// <summary>
        /// Registered as a child relationship, so the positions list belongs to this object's CSLA
        /// object graph rather than being a plain value.
        /// </summary>
        private static readonly PropertyInfo<StockReceiptDialogPositionList> PositionsProperty =
            RegisterProperty<StockReceiptDialogPositionList>(p => p.Positions, RelationshipTypes.Child);

        public StockReceiptDialogPositionList Positions
        {
            get { return this.GetProperty<StockReceiptDialogPositionList>(PositionsProperty); }
        }

        private long _orderId;
        /// <summary>
        /// Serves as the identity returned by GetIdValue; only code in this assembly can set it.
        /// </summary>
        public long OrderId
        {
            get { return this._orderId; }
            internal set { _orderId = value; }
        }


        private string _supplierName = string.Empty;
        public string SupplierName
        {
            get { return this._supplierName; }
            // Null is stored as an empty string, so readers never see null; the other string
            // properties here follow the same rule.
            internal set
            {
                if (value == null)
                    value = string.Empty;

                _supplierName = value;
            }
        }

        private int _storageLocationId;
        public int StorageLocationId
        {
            get { return this._storageLocationId; }
            internal set { _storageLocationId = value; }
        }

        private string _deliveryReceptNumber = string.Empty;
        public string DeliveryReceptNumber
        {
            get { return this._deliveryReceptNumber; }
            set
            {
                if (value == null)
                    value = string.Empty;

                _deliveryReceptNumber = value;
            }
        }

        /// <summary>
        /// Each new dialog object starts with today's date as the delivery receipt date.
        /// </summary>
        private PODate _deliveryReceptDate = new PODate(DateTime.Today);
        public PODate DeliveryReceptDate
        {
            get { return this._deliveryReceptDate; }
            set { _deliveryReceptDate = value; }
        }

        private string _notice = string.Empty;
        public string Notice
        {
            get { return this._notice; }
            set
            {
                if (value == null)
                    value = string.Empty;

                _notice = value;
            }
        }

        private string _storageLocationName = string.Empty;
        public string StorageLocationName
        {
            get { return this._storageLocationName; }
            internal set
            {
                if (value == null)
                    value = string.Empty;

                _storageLocationName = value;
            }
        }

        private long _targetId;
        public long TargetId
        {
            get { return this._targetId; }
            internal set { _targetId = value; }
        }

        private PrimaryReferenceType _targetPrimaryReferenceType;
        public PrimaryReferenceType TargetPrimaryReferenceType
        {
            get { return this._targetPrimaryReferenceType; }
            internal set { _targetPrimaryReferenceType = value; }
        }
        
        private long _targetNumber;
        public long TargetNumber
        {
            get { return this._targetNumber; }
            set { _targetNumber = value; }
        }



        public StockReceiptDialogObject()
        {
            // Starts with an empty list, so Positions is never null for the loops in the members
            // below.
            this.LoadProperty(PositionsProperty, new StockReceiptDialogPositionList());
        }

        protected override object GetIdValue()
        {
            return this._orderId;
        }

        /// <summary>
        /// The object counts as valid only if its own rules pass and the whole positions list is
        /// valid as well.
        /// </summary>
        [Browsable(true)]
        public override bool IsValid
        {
            get { return base.IsValid && this.Positions.IsValid; }
        }

        /// <summary>
        /// Returns true as soon as any position reports betterments; an empty positions list gives
        /// false.
        /// </summary>
        public bool ContainsBetterments
        {
            get
            {
                foreach (var indexObject in this.Positions)
                {
                    if (indexObject.ContainsBetterments)
                        return true;
                }

                return false;
            }
        }

        public bool IsProductionSupplier
        {
            get;
            set;
        }

        protected override void OnChildChanged(ChildChangedEventArgs e)
        {

            base.OnChildChanged(e);

            // Only a change of a QuantityToBook property triggers the usability recalculation; any
            // other child change is passed to the base class alone.
            if (e != null && e.PropertyChangedArgs != null && e.PropertyChangedArgs.PropertyName == "QuantityToBook")
            {
                // Maps a storage area id to the reservation (article/color/size link and
                // HandleLacs) that first booked a non-zero quantity into that area.
                var originalRows = new Dictionary<int, RowIdentifier>();

                foreach (var position in this.Positions)
                {
                    foreach (var reservation in position.ReservationList)
                    {
                        foreach (var area in reservation.StorageAreas)
                        {
                            // Because of the ContainsKey check, only the first reservation booking
                            // an area is recorded; later bookings of the same area by other
                            // reservations are not.
                            if (area.QuantityToBook != null && area.QuantityToBook.Amount != 0 && !originalRows.ContainsKey(area.StorageAreaId))
                            {
                                originalRows.Add(area.StorageAreaId, new RowIdentifier(reservation.LinkArticleColorSizeId, reservation.HandleLacs));
                            }
                        }
                    }
                }

                foreach (var position in this.Positions)
                {
                    foreach (var reservation in position.ReservationList)
                    {
                        foreach (var area in reservation.StorageAreas)
                        {
                            // Example: area 7 has 5 booked under reservation (100, 1). Another row
                            // of area 7 with 0 under reservation (200, 1) becomes unusable, while
                            // a zero row under (100, 1) stays usable.
                            if (area.QuantityToBook != null && area.QuantityToBook.Amount == 0 && originalRows.ContainsKey(area.StorageAreaId))
                            {
                                var originalRow = originalRows[area.StorageAreaId];

                                if (originalRow.LinkArticleColorSizeId == reservation.LinkArticleColorSizeId && originalRow.HandleLacs == reservation.HandleLacs)
                                {
                                    area.Usable = true;
                                }
                                else
                                {
                                    area.Usable = false;
                                }
                            }
                            else
                            {
                                // Areas with a non-zero or null quantity, and areas that no
                                // reservation has booked, are always usable.
                                area.Usable = true;
                            }
                        }
                    }
                }

                // Raises a change for Positions so that anything bound to it sees the new Usable
                // flags.
                this.PropertyHasChanged(PositionsProperty);
            }
        }

        /// <summary>
        /// Pairs the article/color/size link id with HandleLacs to identify the reservation that
        /// owns a storage area booking.
        /// </summary>
        private class RowIdentifier
        {
            private readonly long _linkArticleColorSizeId;
            private readonly long _handleLacs;

            public RowIdentifier(long linkArticleColorSizeId, long handleLacs)
            {
                _linkArticleColorSizeId = linkArticleColorSizeId;
                _handleLacs = handleLacs;
            }

            public long LinkArticleColorSizeId
            {
                get
                {
                    return this._linkArticleColorSizeId;
                }
            }
            public long HandleLacs
            {
                get
                {
                    return this._handleLacs;
                }
            }
        }

        void positions_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
        }

        public byte[] OrderTimestamp
        {
            get { return this._orderTimestamp; }
            set { this._orderTimestamp = value; }
        }

        private byte[] _orderTimestamp;

        /// <summary>
        /// The list is first replaced by its filtered copy and then trimmed in turn, so positions
        /// that were dropped are never processed further.
        /// </summary>
        internal void OptimizeForTransfer()
        {
            this.LoadProperty(PositionsProperty, this.Positions.GetOptimisedList());
            this.Positions.OptimizeForTransfer();
        }

        /// <summary>
        /// Every position is processed even after one fails; the result is false if any position
        /// fails and true for an empty list.
        /// </summary>
        public bool DoAutomaticAssignment()
        {
            var returnValue = true;

            foreach (var position in this.Positions)
            {
                if(!position.DoAutomaticAssignment())
                {
                    returnValue = false;
                }
            }

            return returnValue;
        }
    }
}
