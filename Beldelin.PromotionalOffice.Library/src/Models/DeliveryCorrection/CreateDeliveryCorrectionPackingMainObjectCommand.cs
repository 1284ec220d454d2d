/*
 * Turns a delivery-correction partial object into a packing object. DataPortal_Execute flattens
 * each partial position and its sub positions into one position list, with each parent placed
 * before its subs. It then walks the belongs-to links of production articles to derive child
 * quantities from their parents, and finally has the list update its free quantities.
 * CreatePosition copies one partial position and sets its free stock. Execute runs the command
 * through the data portal and returns the packing object built there.
 */
using System;
using System.Linq;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;

namespace Beldelin.PromotionalOffice.Library.Models.DeliveryCorrection
{
    [Serializable]
    public class CreateDeliveryCorrectionPackingMainObjectCommand:
        CommandBase<CreateDeliveryCorrectionPackingMainObjectCommand>
    {
        private readonly DeliveryCorrectionPartialMainObject _partialMainObject;
        /// <summary>
        /// Not readonly because it is assigned during DataPortal_Execute; Execute reads it from the
        /// returned command.
        /// </summary>
        private DeliveryCorrectionPackingMainObject _result;

        private CreateDeliveryCorrectionPackingMainObjectCommand(DeliveryCorrectionPartialMainObject partialMainObject)
        {
            _partialMainObject = partialMainObject;
        }

        protected override void DataPortal_Execute()
        {
            _result = DeliveryCorrectionPackingMainObject.Create();
            _result.IndentId = _partialMainObject.IndentId;

            foreach (var partialPosition in _partialMainObject.DeliveryCorrectionPartialPositions)
            {
                var position = CreatePosition(partialPosition);
                _result.DeliveryCorrectionPackingPositions.Add(position);
                foreach (var subPartialPosition in partialPosition.SubPositions)
                {
                    var subPosition = CreatePosition(subPartialPosition);
                    _result.DeliveryCorrectionPackingPositions.Add(subPosition);
                }
            }

            // Runs only after every position is in the list, because the belongs-to updates search
            // the whole list for children. It runs before UpdateFreeQuantities, so that call works
            // on the adjusted quantities.
            UpdateProductionArticleBelongsToQuantities();
            _result.DeliveryCorrectionPackingPositions.UpdateFreeQuantities();
        }
        private void UpdateProductionArticleBelongsToQuantities()
        {
            foreach(var packingPosition in _result.DeliveryCorrectionPackingPositions)
            {
                if(packingPosition.IsProductionArticle)
                {
                    // Each production article pushes its quantities to its descendants. An article
                    // that is itself a child is reached again later in the loop and pushes again
                    // from its own current values.
                    UpdateBelongsToQuantities(packingPosition.IndentPositionId, packingPosition.RemovalQuantity, packingPosition.IndentDeliveryQuantity, packingPosition.DeliveryQuantity);
                    // True only when the whole packable and remaining indent quantity is removed,
                    // for example removal 5, packable 5 and rest 5; then all descendants are
                    // removed in full too.
                    if(packingPosition.RemovalQuantity == packingPosition.QuantityPackable &&
                        packingPosition.RemovalQuantity == packingPosition.IndentRestQuantity)
                    {
                        SetRemovalQuantityToMaxQuantityAndBlockChangingBettermentQuantities(packingPosition.IndentPositionId);
                    }
                }
            }
        }
        /// <summary>
        /// Walks the descendants recursively. Each child of the given position gets its full
        /// packable quantity as its removal quantity, and children with betterments are also marked
        /// RemovalQuantityBlocked.
        /// </summary>
        private void SetRemovalQuantityToMaxQuantityAndBlockChangingBettermentQuantities(long parentIndentPositionId)
        {
            foreach (var packingPosition in _result.DeliveryCorrectionPackingPositions)
            {
                if (packingPosition.BelongsToPosition == parentIndentPositionId && packingPosition.BelongsToPosition.HasValue)
                {
                    packingPosition.RemovalQuantity = packingPosition.QuantityPackable;
                    if(packingPosition.HasBetterment)
                    {
                        packingPosition.RemovalQuantityBlocked = true;
                    }
                    SetRemovalQuantityToMaxQuantityAndBlockChangingBettermentQuantities(packingPosition.IndentPositionId);
                }
            }
        }
        private void UpdateBelongsToQuantities(long parentIndentPositionId, Quantity removalQuantity, Quantity indentDeliveryQuantity, Quantity deliveryQuantity)
        {
            foreach(var packingPosition in _result.DeliveryCorrectionPackingPositions)
            {
                if(packingPosition.BelongsToPosition == parentIndentPositionId && packingPosition.BelongsToPosition.HasValue)
                {
                    // All three child quantities are derived from the matching parent quantity.
                    // The recursion then passes the child's new values to its own children, so A
                    // feeds B and B feeds C.
                    packingPosition.RemovalQuantity = DeliveryCorrectionPackingPositionItem.GetChildQuantityForParentQuantity(packingPosition, removalQuantity);
                    packingPosition.IndentDeliveryQuantity = DeliveryCorrectionPackingPositionItem.GetChildQuantityForParentQuantity(packingPosition, indentDeliveryQuantity);
                    packingPosition.DeliveryQuantity = DeliveryCorrectionPackingPositionItem.GetChildQuantityForParentQuantity(packingPosition, deliveryQuantity);

                    UpdateBelongsToQuantities(packingPosition.IndentPositionId, packingPosition.RemovalQuantity, packingPosition.IndentDeliveryQuantity, packingPosition.DeliveryQuantity);
                }
            }
        }

        private DeliveryCorrectionPackingPositionItem CreatePosition(DeliveryCorrectionPartialPositionItem partialPosition)
        {
            var result = DeliveryCorrectionPackingPositionItem.Create(partialPosition.IndentQuantity.Unit);
            result.IndentPositionId = partialPosition.IndentPositionId;
            result.MyArticleNumber = partialPosition.MyArticleNumber;
            result.ArticleName = partialPosition.ArticleName;
            result.DeliveredQuantity = partialPosition.DeliveredQuantity;
            result.IndentQuantity = partialPosition.IndentQuantity;
            // All three working quantities start at QuantityToDeliverNow; the belongs-to pass may
            // later overwrite them for children of production articles.
            result.IndentDeliveryQuantity = partialPosition.QuantityToDeliverNow;
            result.DeliveryQuantity = partialPosition.QuantityToDeliverNow;
            result.RemovalQuantity = partialPosition.QuantityToDeliverNow;
            result.ArticleId = partialPosition.ArticleId;
            result.LinkArticleColorSizeId = partialPosition.LinkArticleColorSizeId;
            result.IndentPositionEarlyDeliveryDate = partialPosition.IndentPositionEarlyDeliveryDate;
            result.QuantityPackable = partialPosition.QuantityPackable;
            result.StorageLocationId = partialPosition.StorageLocationId;
            result.IsProductionArticle = partialPosition.IsProductionArticle;
            result.IsExpense = partialPosition.IsExpense;
            result.BelongsToPosition = partialPosition.BelongsToPosition;
            result.BelongsToQuantityDenominator = partialPosition.BelongsToQuantityDenominator;
            result.BelongsToQuantityNumerator = partialPosition.BelongsToQuantityNumerator;
            result.BelongsToResultRoundDigits = partialPosition.BelongsToResultRoundDigits;
            result.BelongsToQuantityType = partialPosition.BelongsToQuantityType;
            result.RootId = partialPosition.RootId;
            result.HasBetterment = partialPosition.HasBetterment;

            // With betterments, the free stock is the packable quantity itself. Otherwise it is
            // the article's free amount for the matching color and size, and it is left unchanged
            // if that color and size is not in the article's list.
            if (partialPosition.HasBetterment)
            {
                result.FreeStockQuantityOriginal = partialPosition.QuantityPackable;
            }
            else
            {
                //Get the free Values from Article to Process
                var articleInfodItemToProcess = ArticleInfoDialogItem.GetByArticleId(partialPosition.ArticleId, false);
                var articleColorSizeInfoDialogItem = articleInfodItemToProcess.ColorSizeList.GetItem(partialPosition.LinkArticleColorSizeId);
                if (articleColorSizeInfoDialogItem != null)
                {
                    result.FreeStockQuantityOriginal = articleColorSizeInfoDialogItem.AmountFreeToUse;
                }
            }
            return result;
        }

        public static DeliveryCorrectionPackingMainObject Execute(DeliveryCorrectionPartialMainObject partialMainObject)
        {
            var result = new CreateDeliveryCorrectionPackingMainObjectCommand(partialMainObject);
            // DataPortal.Execute returns the executed command, which may be a different instance,
            // so the result is read from that return value.
            result = DataPortal.Execute(result);
            return result._result;
        }

    }
}
