/*
 * Exposes the three delivery-correction steps in their order of use: a partial object from an
 * indent id, a packing object from the partial object, and a packing list from the packing object.
 * Each step runs its own command.
 */
using Beldelin.PromotionalOffice.Library.Models.StockManagement;

namespace Beldelin.PromotionalOffice.Library.Models.DeliveryCorrection
{
    public static class DeliveryCorrectionFactory
    {
        public static DeliveryCorrectionPartialMainObject CreateDeliveryCorrectionPartialMainObject(long indentId)
        {
            return CreateDeliveryCorrectionPartialMainObjectCommand.Execute(indentId);
        }
        public static DeliveryCorrectionPackingMainObject CreateDeliveryCorrectionPackingMainObject(DeliveryCorrectionPartialMainObject partialMainObject)
        {
            return CreateDeliveryCorrectionPackingMainObjectCommand.Execute(partialMainObject);
        }
        public static PackingList CreatePackingList(DeliveryCorrectionPackingMainObject packingMainObject)
        {
            return CreatePackingListFromDeliveryCorrectionPackingMainObjectCommand.Execute(packingMainObject);
        }
    }
}
