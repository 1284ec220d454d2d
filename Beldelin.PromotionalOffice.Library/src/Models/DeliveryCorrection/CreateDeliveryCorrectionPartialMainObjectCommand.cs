/*
 * Builds the first delivery-correction object for an indent: one partial position per indent
 * position, with the quantity that can be delivered now. DataPortal_Execute loads the indent,
 * copies each position's article and belongs-to data, and picks the packable quantity by the kind
 * of position. It nests positions that belong to a production article under their root's entry.
 * Execute runs the command through the data portal and returns the object it filled.
 */
using System;
using System.Linq;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Helpers;

namespace Beldelin.PromotionalOffice.Library.Models.DeliveryCorrection
{
    [Serializable]
    public class CreateDeliveryCorrectionPartialMainObjectCommand:
        CommandBase<CreateDeliveryCorrectionPartialMainObjectCommand>
    {
        private readonly long _indentId;
        private readonly DeliveryCorrectionPartialMainObject _result;

        private CreateDeliveryCorrectionPartialMainObjectCommand(long indentId)
        {
            _indentId = indentId;
            // The empty result is created here so it travels with the command to the data portal
            // and back.
            _result = DeliveryCorrectionPartialMainObject.Create();
        }

        protected override void DataPortal_Execute()
        {
            _result.IndentId = _indentId;
            //Get Indent-Items
            var indent = IndentManagement.Indent.GetByPrimaryId(_indentId);
            foreach (var indentPosition in indent.IndentPositions)
            {
                var partialPosition = DeliveryCorrectionPartialPositionItem.Create(indentPosition.Quantity.Unit);
                partialPosition.IndentPositionId = indentPosition.IndentPositionId;
                partialPosition.MyArticleNumber = indentPosition.MyArticleNumber;
                partialPosition.ArticleName = indentPosition.ArticleName;
                // IndentQuantity takes the corrected quantity, not the original one.
                partialPosition.IndentQuantity = indentPosition.QuantityCorrected;
                partialPosition.DeliveredQuantity = indentPosition.DeliveredAmount;
                partialPosition.ArticleId = indentPosition.ArticleId;
                partialPosition.LinkArticleColorSizeId = indentPosition.LinkArticleColorSizeId;
                partialPosition.IndentPositionEarlyDeliveryDate = indentPosition.EarlyDeliveryDate;
                // Every position takes the indent's storage location.
                partialPosition.StorageLocationId = indent.StorageLocationId;
                partialPosition.IsProductionArticle = indentPosition.IsProductionArticle;
                partialPosition.IsExpense = indentPosition.IsExpense;
                partialPosition.BelongsToPosition = indentPosition.BelongsToPosition;
                partialPosition.BelongsToQuantityDenominator = indentPosition.BelongsToQuantityDenominator;
                partialPosition.BelongsToQuantityNumerator = indentPosition.BelongsToQuantityNumerator;
                partialPosition.BelongsToResultRoundDigits = indentPosition.BelongsToResultRoundDigits;
                partialPosition.BelongsToQuantityType = indentPosition.BelongsToQuantityType;
                // Any betterment on the indent position marks the partial position.
                partialPosition.HasBetterment = indentPosition.IndentBetterments.Count > 0;
                partialPosition.RootId = indentPosition.RootId;
                // In all three branches the packable and deliver-now quantities start equal, so by
                // default everything packable is delivered.
                if (indentPosition.IsProductionArticle)
                {
                    //Get the Maximum Quantity, which can be delivered restricted by belongsToQuantity
                    var maxAmountToDeliver = DeliveryHelper.GetMaximumQuantityWhichCanDeliveredByBelonsToId(indentPosition.IndentPositionId, indent.IndentPositions, indent.Manager);
                    partialPosition.QuantityPackable = maxAmountToDeliver;
                    partialPosition.QuantityToDeliverNow = maxAmountToDeliver;
                }
                else if (indentPosition.IsExpense)
                {
                    //Get Quantity which is not used yet
                    var amountToDeliver = indentPosition.Quantity - indentPosition.ExpenseQuantityUsed;
                    // For example, quantity 10 with 4 already used leaves 6 to deliver.
                    partialPosition.QuantityPackable = amountToDeliver;
                    partialPosition.QuantityToDeliverNow = amountToDeliver;
                }
                else
                {
                    //Get all Quantity to Deliver Value from Manager
                    var indentPositionItem = indent.Manager.GetPostionData(indentPosition.IndentPositionId);
                    // Other positions take the packable quantity that the indent's manager reports
                    // for this position.
                    partialPosition.QuantityPackable = indentPositionItem.CustomerQuantityPackable;
                    partialPosition.QuantityToDeliverNow = indentPositionItem.CustomerQuantityPackable;

                }
                // A sub position is added to its root's SubPositions, and the root is looked up
                // among the positions added so far, so the root must come earlier in
                // indent.IndentPositions.
                if (indentPosition.BelongsToProductionArticle && indentPosition.RootId != null)
                {
                    _result.DeliveryCorrectionPartialPositions.GetByIndentPositionId(indentPosition.RootId.Value).SubPositions.Add(partialPosition);
                }
                else
                {
                    _result.DeliveryCorrectionPartialPositions.Add(partialPosition);
                }
            }
        }

        public static DeliveryCorrectionPartialMainObject Execute(long indentId)
        {
            var result = new CreateDeliveryCorrectionPartialMainObjectCommand(indentId);
            // The filled object is read from the command that DataPortal.Execute returns.
            result = DataPortal.Execute(result);
            return result._result;
        }
    }
}
