/*
 * Builds the data for a dialog that changes reserved quantities on an indent. It only does so when
 * the user holds a specific company right and the indent contains production articles. For each
 * production position with a deliverable maximum, the position and all positions that belong to it
 * are added as a tree. The production quantity is then refitted to match changed betterment
 * quantities. Qualifying stock positions are added afterwards. Each non-production, non-betterment
 * item gets its free-to-use stock for the indent's storage location, read through a per-run
 * article cache. Execute picks data portal or inline execution and returns the result.
 */
using System;
using System.Collections.Generic;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.RightsManagement;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog;
using Beldelin.PromotionalOffice.Library.DialogModels.QuickChangeIndentQuantityDialog;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Factories.IndentFactories;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    [Serializable]
    class CreateQuickChangeIndentQuantityDialogObjectCommand : POCommandBase<CreateQuickChangeIndentQuantityDialogObjectCommand>
    {
        /// <summary>
        /// Holds the id passed by the caller until DataPortal_Execute replaces it with the id of
        /// the active indent.
        /// </summary>
        private long _indentId;
        private QuickChangeIndentQuantityDialogObject _result;
        /// <summary>
        /// The cache is marked NonSerialized, so it never crosses the data portal. It is rebuilt at
        /// the start of every DataPortal_Execute run and only lives for that run.
        /// </summary>
        [NonSerialized]
        private Dictionary<long, ArticleInfoDialogItem> _articleInfoDialogItemCache;

        private CreateQuickChangeIndentQuantityDialogObjectCommand(long indentId)
        {
            _indentId = indentId;
        }

        protected override void DataPortal_Execute()
        {
            _articleInfoDialogItemCache = new Dictionary<long, ArticleInfoDialogItem>();

            // The caller's id is first resolved to the active indent's id, and that indent is the
            // one loaded. The result therefore carries the active indent's id, which may differ
            // from the id given to Execute.
            _indentId = Indent.GetActiveIndentId(_indentId);
            Indent indent = Indent.GetByPrimaryId(_indentId);

            _result = new QuickChangeIndentQuantityDialogObject();
            _result.IndentId = indent.IndentId;


            bool cancel = false;

            // The flag becomes true only when the user has AlterIndentPositionsWhereLacsExists and
            // at least one position is a production article. The loop stops at the first such
            // position.
            if (PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.AlterIndentPositionsWhereLacsExists))
            {
                foreach (IndentPosition indentPosition in indent.IndentPositions)
                {
                    if (indentPosition.IsProductionArticle)
                    {
                        cancel = true;
                        break;
                    }
                }
            }


            // When the flag stays false, the method returns early. The result then holds only
            // IndentId with no positions, and MarkAsOld is not reached.
            if (!cancel)
            {
                return;
            }

            //Get all articles which are production articles
            List<long> productionArticlePositionIds = new List<long>();
            foreach (IndentPosition indentPosition in indent.IndentPositions)
            {
                if (indentPosition.IsProductionArticle)
                {
                    productionArticlePositionIds.Add(indentPosition.PrimaryId);
                }
            }

            Dictionary<long, Quantity> maximumQuantityOfProductionArticles = new Dictionary<long, Quantity>();
            //Get maximum quantity for article. fit quantity with disposable rules!!

            foreach (long indentPositionId in productionArticlePositionIds)
            {
                // The maximum deliverable quantity is worked out per production position from the
                // whole position list and the indent manager. Keys are unique because each
                // position id is collected once.
                Quantity maximumQuantity = DeliveryHelper.GetMaximumQuantityWhichCanDeliveredByBelonsToId(indentPositionId, indent.IndentPositions, indent.Manager);
                maximumQuantityOfProductionArticles.Add(indentPositionId, maximumQuantity);
            }

            foreach (KeyValuePair<long, Quantity> pair in maximumQuantityOfProductionArticles)
            {
                // Production positions with no quantity, or a maximum of 0, are left out entirely,
                // and so are their belonging positions.
                if (pair.Value == null || pair.Value.Amount == 0)
                {
                    continue;
                }

                // The production position is its own base id, so the recursive add marks it as the
                // production article and tags every descendant with its id. The refit that follows
                // relies on that tag to find the betterment positions.
                AddArticleAndBelongsToArticles(indent.IndentPositions, _result, pair.Key, pair.Value, pair.Key, indent.Manager);
                SetProductionArticleQuantityToMaxArticleQuantityFromPositionWithBetterment(_result, pair.Key);
            }

            //Next: add all positions which are delivered to customer and are not on "static" (if we would have order positions!)
            foreach (IndentPosition indentPosition in indent.IndentPositions)
            {
                //Position is not expense (we don't need position for use in stock), has no betterments (only parents without betterment are need)
                //has no sub articles (same as betterments) and is a stock article
                if (!indentPosition.IsExpense && !indentPosition.HaveBetterment && !indentPosition.HaveSubArticle &&
                    indentPosition.IsStockArticle)
                {
                    // Stock positions whose root is any production position are skipped. This
                    // holds even when that production position was left out above for having a
                    // zero maximum.
                    if (indentPosition.RootId != null)
                    {
                        if (productionArticlePositionIds.Contains(indentPosition.RootId.Value))
                        {
                            continue;
                        }
                    }

                    // A position is added when it has a packable customer quantity above 0. A user
                    // without UnreserveInvisibleIndentPositions also sees positions with nothing
                    // packable.
                    IndentManagerPositionDataItem postionData = indent.Manager.GetPostionData(indentPosition.IndentPositionId);
                    //Base article
                    if (postionData.CustomerQuantityPackable.Amount > 0 ||  !PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.UnreserveInvisibleIndentPositions))
                    {
                        AddPosition(_result, indentPosition, postionData.CustomerQuantityPackable, postionData);
                    }
                }
            }



            //Fill free to use quantity property in dialog
            foreach (QuickChangeIndentQuantityDialogPositionItem item in _result.Positions)
            {
                // Free-to-use stock is only filled for items with HandleLacs 0 that are not
                // production articles. Betterment items and production items keep their default
                // value.
                if (item.HandleLacs == 0 && !item.IsProductionArticle)
                {
                    ArticleInfoDialogItem articleInfoDialogItem;
                    // Article info is loaded at most once per article per run. Several color/size
                    // items of the same article share one lookup.
                    if (_articleInfoDialogItemCache.ContainsKey(item.ArticleId))
                    {
                        articleInfoDialogItem = _articleInfoDialogItemCache[item.ArticleId];
                    }
                    else
                    {
                        articleInfoDialogItem = ArticleInfoDialogItem.GetByArticleId(item.ArticleId, false);
                        _articleInfoDialogItemCache.Add(item.ArticleId, articleInfoDialogItem);
                    }

                    // The color/size entry is found by the item's link id, and the stock figure is
                    // taken for the indent's own storage location.
                    var colorSizeItem = articleInfoDialogItem.ColorSizeList.GetItem(item.LinkArticleColorSizeId);
                    var storageLocationItem = colorSizeItem.StorageLocationList.GetItem(indent.StorageLocationId);

                    item.QuantityFreeToUse = storageLocationItem.AmountFreeToUse;
                }
            }

            //Mark result as clean - nothing is changed
            _result.MarkAsOld();
        }

        /// <summary>
        /// Refits the production position's ChangedQuantity so it matches the betterment positions
        /// tagged with its id, which are the ones with HandleLacs not 0. It returns without change
        /// when there are no such positions or the production position is missing. It also returns
        /// when every betterment still has ChangedQuantity equal to QuantityReservated.
        /// </summary>
        private static void SetProductionArticleQuantityToMaxArticleQuantityFromPositionWithBetterment(QuickChangeIndentQuantityDialogObject quickChangeIndentQuantityDialogObject, long indentPositionId)
        {
            List<QuickChangeIndentQuantityDialogPositionItem> positionsWithBetterments = new List<QuickChangeIndentQuantityDialogPositionItem>();
            foreach (QuickChangeIndentQuantityDialogPositionItem position in quickChangeIndentQuantityDialogObject.Positions)
            {
                if (position.IndentPositionBaseId == indentPositionId && position.HandleLacs != 0)
                {
                    positionsWithBetterments.Add(position);
                }
            }

            if (positionsWithBetterments.Count == 0)
            {
                return;
            }

            QuickChangeIndentQuantityDialogPositionItem producionPosition = null;

            foreach (QuickChangeIndentQuantityDialogPositionItem position in quickChangeIndentQuantityDialogObject.Positions)
            {
                if (position.IndentPositionId == indentPositionId)
                {
                    producionPosition = position;
                    break;
                }
            }

            if (producionPosition == null)
            {
                return;
            }

            bool cancel = false;

            //Dont fit quantity if alter of betterment isnt needed
            foreach (QuickChangeIndentQuantityDialogPositionItem bettermentPosition in positionsWithBetterments)
            {
                // The flag turns true as soon as any betterment's changed quantity differs from
                // its reserved quantity. The loop does not break, but the outcome is the same.
                if (bettermentPosition.ChangedQuantity != bettermentPosition.QuantityReservated)
                {
                    cancel = true;
                }
            }

            if (!cancel)
            {
                return;
            }

            Quantity toSet = null;
            Quantity productionQuantity = producionPosition.ChangedQuantity;
            foreach (QuickChangeIndentQuantityDialogPositionItem bettermentPosition in positionsWithBetterments)
            {
                // Each betterment quantity is scaled back to its parent by dividing by the
                // numerator and multiplying by the denominator. The ratio of that to the
                // production quantity then scales the reserved amount. Example with numerator 1
                // and denominator 1: production 100, betterment changed to 80 with 100 reserved
                // gives ratio 0.8, result 80, and parent result 80.
                Quantity changedParentQuantity = bettermentPosition.ChangedQuantity / bettermentPosition.BelongsToQuantityNumerator * bettermentPosition.BelongsToQuantityDenominator;
                decimal divider = changedParentQuantity / productionQuantity;
                Quantity result = bettermentPosition.QuantityReservated * divider;
                Quantity parentResult = result / bettermentPosition.BelongsToQuantityNumerator * bettermentPosition.BelongsToQuantityDenominator;

                if (toSet == null)
                {
                    toSet = parentResult;
                    Quantity finalQuantity =  result / bettermentPosition.BelongsToQuantityNumerator * bettermentPosition.BelongsToQuantityDenominator;
                    // When the quantity's unit equals the unit returned by UnitRepository.GetUnit
                    // for an empty string, the amount is cast to long. That drops any fraction, so
                    // 80.6 becomes 80.
                    if (finalQuantity.Unit == UnitRepository.GetUnit(""))
                    {
                        finalQuantity = finalQuantity.CreateNewWithAmount((long) finalQuantity.Amount);
                    }

                    producionPosition.ChangedQuantity = finalQuantity;
                }
                else
                {
                    // Only the first betterment sets the production quantity. Every later
                    // betterment must yield the same parent result, or an
                    // InvalidOperationException is thrown and the whole dialog build fails.
                    if (toSet != parentResult)
                    {
                        throw new InvalidOperationException("QuantitiesOfArticlesWithBettermentsNotFit");
                    }
                }
            }
        }

        /// <summary>
        /// Recursively adds a position and every position whose BelongsToPosition points at it,
        /// descending through the full list at each level. indentPositionBaseId stays fixed through
        /// the recursion, so every descendant is tagged with the production position it came from.
        /// </summary>
        private static void AddArticleAndBelongsToArticles(IndentPositionList indentPositionList, QuickChangeIndentQuantityDialogObject result, long indentPositionId, Quantity quantity, long indentPositionBaseId, IndentManager indentManager)
        {
            IndentPosition indentPosition = indentPositionList.GetIndentPosition(indentPositionId);

            var dialogPosition = (QuickChangeIndentQuantityDialogPositionItem)null;

            // Expense positions get no dialog item. Their children are still visited, using the
            // quantity passed in, because dialogPosition stays null.
            if (!indentPosition.IsExpense)
            {
                dialogPosition = AddPosition(result, indentPosition, quantity, indentManager.GetPostionData(indentPosition.IndentPositionId));
                if (indentPosition.IndentPositionId == indentPositionBaseId)
                {
                    dialogPosition.IsProductionArticle = true;
                }
                else
                {
                    dialogPosition.IndentPositionBaseId = indentPositionBaseId;
                }
            }

            //Search sub-positions
            foreach (IndentPosition childPosition in indentPositionList)
            {
                if (childPosition.BelongsToPosition == indentPositionId)
                {
                    // A child's quantity is derived from the parent item's ChangedQuantity through
                    // the shared child-quantity rule. Quantities follow the belongs-to ratios down
                    // the tree.
                    Quantity quantityToUse = dialogPosition != null ? dialogPosition.ChangedQuantity : quantity;

                    Quantity childQuantity = POPositionBase<IndentPosition>.GetChildQuantityForParentQuantity(childPosition, quantityToUse);

                    AddArticleAndBelongsToArticles(indentPositionList, result, childPosition.PrimaryId, childQuantity, indentPositionBaseId, indentManager);
                }
            }
        }

        /// <summary>
        /// Creates one dialog item from an indent position and appends it to the dialog's
        /// Positions. IndentQuantity is the ordered quantity plus its correction. QuantityToDeliver
        /// subtracts what is already delivered, so 100 ordered with a correction of -10 and 30
        /// delivered leaves 60. DeliveryQuantity starts with that same value.
        /// </summary>
        private static QuickChangeIndentQuantityDialogPositionItem AddPosition(QuickChangeIndentQuantityDialogObject dialogObject, IndentPosition indentPosition, Quantity quantity,
            IndentManagerPositionDataItem indentManagerPositionDataItem)
        {
            QuickChangeIndentQuantityDialogPositionItem dialogPosition = new QuickChangeIndentQuantityDialogPositionItem();
            dialogPosition.ArticleNumber = indentPosition.ArticleNumber;
            dialogPosition.HandleLacs = indentPosition.HandleLacs;
            dialogPosition.IndentPositionId = indentPosition.PrimaryId;
            dialogPosition.LinkArticleColorSizeId = indentPosition.LinkArticleColorSizeId;
            dialogPosition.MyArticleNumber = indentPosition.MyArticleNumber;
            dialogPosition.BelongsToPosition = indentPosition.BelongsToPosition;
            dialogPosition.RootId = indentPosition.RootId;
            dialogPosition.BelongsToQuantityNumerator = indentPosition.BelongsToQuantityNumerator;
            dialogPosition.BelongsToQuantityDenominator = indentPosition.BelongsToQuantityDenominator;
            dialogPosition.BelongsToResultRoundDigits = indentPosition.BelongsToResultRoundDigits;
            dialogPosition.BelongsToQuantityType = indentPosition.BelongsToQuantityType;
            dialogPosition.ArticleId = indentPosition.ArticleId;
            //Full amount ordered
            dialogPosition.IndentQuantity = indentPosition.Quantity + indentPosition.QuantityCorrection;
            //Free to take amount
            dialogPosition.QuantityToDeliver = dialogPosition.IndentQuantity - indentPosition.DeliveredAmount;
            dialogPosition.DeliveryQuantity = dialogPosition.QuantityToDeliver;
            //Amount, which can be changed
            dialogPosition.ChangedQuantity = quantity;

            //IsProductionArticle - full amount reservated
            if (indentPosition.IsProductionArticle)
            {
                // A production article counts its whole undelivered quantity as reserved. Other
                // positions use the packable customer quantity from the manager data.
                dialogPosition.QuantityReservated = dialogPosition.QuantityToDeliver;
            }
            //Is base article - get amount by user-reservation
            else
            {
                dialogPosition.QuantityReservated = indentManagerPositionDataItem.CustomerQuantityPackable;
            }


            dialogObject.Positions.Add(dialogPosition);
            return dialogPosition;
        }

        /// <summary>
        /// Runs through the data portal on the client and inline elsewhere. Unlike the other
        /// factory commands, no rule check runs on the result before it is returned.
        /// </summary>
        public static QuickChangeIndentQuantityDialogObject Execute(long indentId)
        {
            CreateQuickChangeIndentQuantityDialogObjectCommand command = new CreateQuickChangeIndentQuantityDialogObjectCommand(indentId);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                command = DataPortal.Execute(command);
            }
            else
            {
                command.DataPortal_Execute();
            }

            return command._result;
        }
    }
}
