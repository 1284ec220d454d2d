/*
 * A request message that names one packing list by its number within the database given by
 * DatabaseIdentifier. It can also carry per-position quantity changes keyed by sort number.
 */
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class ConfirmPackingListEvent : IPromotionalOfficeServiceBusEvent
    {
        /// <summary>
        /// Because this constructor is private, code outside the class must supply both the
        /// database Guid and the packing-list number.
        /// </summary>
        private ConfirmPackingListEvent()
        {
        }

        public ConfirmPackingListEvent(Guid databaseIdentifier, long packingListNumber)
        {
            DatabaseIdentifier = databaseIdentifier;
            PackingListNumber = packingListNumber;
        }
        public Guid DatabaseIdentifier { get; set; }
        public long PackingListNumber { get; set; }
        /// <summary>
        /// Neither constructor sets this dictionary, so it stays null unless assigned. Each key is
        /// a position's sort number and each value is the changed Quantity for that position.
        /// </summary>
        public Dictionary<int, Quantity> PositionQuantityChangeListBySortNumber { get; set; }
    }
}
