/*
 * Computes how much of a parent position can be delivered from the positions whose
 * BelongsToPosition equals its id, recursing through each child's PrimaryId. Non-expense children
 * take their packable customer quantity from the IndentManager, so those children must have
 * manager data.
 */
namespace Beldelin.PromotionalOffice.Library.Helpers
{
    using Beldelin.PromotionalOffice.Common;
    using Beldelin.PromotionalOffice.Library.DialogModels.AddCombinationDialogModel;
    using Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination;
    using Beldelin.PromotionalOffice.Library.Factories.IndentFactories;
    using Beldelin.PromotionalOffice.Library.Models.IndentManagement;

    public static class DeliveryHelper
    {
        /// <summary>
        /// Recursively finds how much of a parent position can be delivered, limited by every
        /// position that belongs to it and their own children. It returns null when nothing limits
        /// the amount, and zero when a non-expense child has a packable quantity of zero.
        /// </summary>
        public static Quantity GetMaximumQuantityWhichCanDeliveredByBelonsToId(long belongsToId, IndentPositionList indentPositionList, IndentManager indentManager)
        {
            Quantity maximum = null;
            foreach (var indentPosition in indentPositionList)
            {
                if (indentPosition.BelongsToPosition == belongsToId)
                {
                    Quantity quantityFromThis;

                    if (indentPosition.IsExpense)
                    {
                        // Expense children are limited by their corrected quantity less the
                        // quantity already used, and they need no manager data.
                        quantityFromThis = Quantity.SaveSub(indentPosition.QuantityCorrected, indentPosition.ExpenseQuantityUsed);
                    }
                    else
                    {
                        // Throws DataNotFoundException if the manager has no data for this
                        // position.
                        var data = indentManager.GetPostionData(indentPosition.IndentPositionId);
                        quantityFromThis = data.CustomerQuantityPackable;
                        if (quantityFromThis.Amount == 0)
                        {
                            // A child with nothing packable sets the result to zero and stops
                            // the search.
                            maximum = ChildElement.CalculateRoundetQuantity(
                quantityFromThis,
                indentPosition.BelongsToQuantityNumerator,
                indentPosition.BelongsToQuantityDenominator,
                indentPosition.BelongsToResultRoundDigits,
                indentPosition.BelongsToQuantityType);
                            break;
                        }
                    }

                    // Grandchildren limit this child in turn. The whole list is scanned again at
                    // each level, and the BelongsToPosition links are expected to form a tree,
                    // since the recursion has no other stop.
                    Quantity otherMaximum = GetMaximumQuantityWhichCanDeliveredByBelonsToId(
                indentPosition.PrimaryId,
                indentPositionList,
                indentManager);

                    // Takes the tighter of the two limits: an own limit of 10 with a grandchild
                    // limit of 6 gives 6.
                    if (otherMaximum != null)
                    {
                        if (quantityFromThis == null)
                        {
                            quantityFromThis = otherMaximum;
                        }
                        else
                        {
                            quantityFromThis = Quantity.Min(otherMaximum, quantityFromThis);
                        }
                    }

                    Quantity roundedQuantity;

                    // Unique children give no rounded quantity, so they never limit the parent.
                    // All other children convert their quantity through numerator, denominator and
                    // rounding digits.
                    if (indentPosition.BelongsToQuantityType == QuantityTypeEnum.Unique)
                    {
                        roundedQuantity = null;
                    }
                    else
                    {
                        roundedQuantity = ChildElement.CalculateRoundetQuantity(
                quantityFromThis,
                indentPosition.BelongsToQuantityNumerator,
                indentPosition.BelongsToQuantityDenominator,
                indentPosition.BelongsToResultRoundDigits,
                indentPosition.BelongsToQuantityType);
                    }

                    // Keeps the smallest non-null rounded value: children giving 4 and then 3
                    // leave 3.
                    if (maximum == null)
                    {
                        maximum = roundedQuantity;
                    }
                    else
                    {
                        if (roundedQuantity != null)
                        {
                            maximum = Quantity.Min(roundedQuantity, maximum);
                        }
                    }

                    // Once zero is reached no smaller result is possible, so the remaining
                    // children are skipped.
                    if (maximum != null)
                    {
                        if (maximum.Amount == 0)
                        {
                            break;
                        }
                    }
                }
            }

            return maximum;
        }
    }
}
