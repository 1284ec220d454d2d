/*
 * A reply that echoes the database Guid and the packing-list number of a confirmation, and adds a
 * nullable created delivery-note number and an error string.
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class ConfirmPackingListEventReply : IPromotionalOfficeServiceBusEvent
    {
        public ConfirmPackingListEventReply(){}
        /// <summary>
        /// Sets only the two identifying values, so CreatedDeliveryNoteNumber and Error stay null
        /// until the responder assigns them.
        /// </summary>
        public ConfirmPackingListEventReply(Guid databaseIdentifier, long packingListNumber)
        {
            DatabaseIdentifier = databaseIdentifier;
            PackingListNumber = packingListNumber;
        }
        public Guid DatabaseIdentifier { get; set; }
        public long PackingListNumber { get; set; }
        public long? CreatedDeliveryNoteNumber { get; set; }
        public string Error { get;  set; }
    }
}
