/*
 * Turns an edited delivery-correction packing object into a packing list. DataPortal_Execute
 * starts from the packing list the factory creates for the same indent. It then copies each
 * correction position's quantities onto the packing-list position with the same indent position id
 * and fixes them. The choice of source quantity depends on production-article and betterment
 * flags.
 */
using Csla;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;

namespace Beldelin.PromotionalOffice.Library.Models.DeliveryCorrection
{
    [System.Serializable]
    public class CreatePackingListFromDeliveryCorrectionPackingMainObjectCommand:
        CommandBase<CreatePackingListFromDeliveryCorrectionPackingMainObjectCommand>
    {
        private readonly DeliveryCorrectionPackingMainObject _packingMainObject;
        private PackingList _result;

        private CreatePackingListFromDeliveryCorrectionPackingMainObjectCommand(DeliveryCorrectionPackingMainObject packingMainObject)
        {
            _packingMainObject = packingMainObject;
        }

        protected override void DataPortal_Execute()
        {
            _result = PackingListFactory.CreateFromIndent(_packingMainObject.IndentId);
            foreach (var deliveryCorrectionPackingPosition in _packingMainObject.DeliveryCorrectionPackingPositions)
            {
                var packingListPosition = _result.PackingListPositions.GetItemByIndentPositionId(deliveryCorrectionPackingPosition.IndentPositionId);

                // Only expense positions are skipped when the packing list has no matching
                // position.
                if (deliveryCorrectionPackingPosition.IsExpense && packingListPosition == null)
                {
                    continue;
                }
                
                // SetQuantity runs before the other quantities are set, and SetQuantityFixed runs
                // after all of them.
                packingListPosition.SetQuantity(deliveryCorrectionPackingPosition.IndentDeliveryQuantity);
                // Production articles remove their delivery quantity; other positions remove their
                // removal quantity.
                if (deliveryCorrectionPackingPosition.IsProductionArticle)
                {
                    packingListPosition.RemovalQuantity = deliveryCorrectionPackingPosition.DeliveryQuantity;
                }
                else
                {
                    packingListPosition.RemovalQuantity = deliveryCorrectionPackingPosition.RemovalQuantity;
                }
                packingListPosition.DeliveryQuantity = deliveryCorrectionPackingPosition.DeliveryQuantity;
                // This branch reads the packing-list position's own flags: betterment takes the
                // removal quantity, a production article takes the delivery quantity, and anything
                // else takes the indent delivery quantity.
                if (packingListPosition.HaveBetterment)
                {
                    packingListPosition.IndentDeliveryQuantity = deliveryCorrectionPackingPosition.RemovalQuantity;
                }
                else if (packingListPosition.IsProductionArticle)
                {
                    packingListPosition.IndentDeliveryQuantity = deliveryCorrectionPackingPosition.DeliveryQuantity;
                }
                else
                {
                    packingListPosition.IndentDeliveryQuantity = deliveryCorrectionPackingPosition.IndentDeliveryQuantity;
                }
                //Fill Storage Area List Quantity if only 1 available, for Sure Delivery();
                if (packingListPosition.StorageAreaList.Count == 1)
                {
                    // With several storage areas, the assignment is left as it is.
                    packingListPosition.StorageAreaList[0].AssignedValue = deliveryCorrectionPackingPosition.RemovalQuantity;
                }
                //Set FixedState to IndentDelivery Quantity, immediately
                packingListPosition.SetQuantityFixed();
            }
        }

        public static PackingList Execute(DeliveryCorrectionPackingMainObject packingMainObject)
        {
            var result = new CreatePackingListFromDeliveryCorrectionPackingMainObjectCommand(packingMainObject);
            // The list is read from the command that the data portal returns.
            result = DataPortal.Execute(result);
            return result._result;
        }
    }
}
