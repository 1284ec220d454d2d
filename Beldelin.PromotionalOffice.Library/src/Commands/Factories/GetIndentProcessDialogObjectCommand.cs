/*
 * Builds the data for the dialog that turns an indent into supplier orders and stock reservations.
 * Execute runs DataPortal_Execute, through the CSLA data portal on the client or directly
 * elsewhere, and returns the result. DataPortal_Execute loads the active indent and makes one
 * dialog position per orderable indent position, with one dialog betterment per finishing step. It
 * then fills dispatch targets, stock and order quantities, and latest delivery dates. Supplier and
 * article-info lookups are cached in non-serialized fields that live only for one run and are
 * shared by the helper methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Pluginbase;
using Beldelin.PromotionalOffice.Common.RightsManagement;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.Library.Commands.IndentManagement;
using Beldelin.PromotionalOffice.Library.DialogModels.AddCombinationDialogModel;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog;
using Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    /// <summary>
    /// A serializable CSLA command, so the same instance can travel to the data portal and back.
    /// Only the indent id goes in and only _result comes back out; the other fields are marked
    /// [NonSerialized] and hold working state for DataPortal_Execute.
    /// </summary>
    [Serializable]
    internal class GetIndentProcessDialogObjectCommand : POCommandBase<GetIndentProcessDialogObjectCommand>
    {
        #region Fields

        /// <summary>
        /// Article info per ArticleId for this run, so positions that share an article load the
        /// stock lists only once.
        /// </summary>
        [NonSerialized]
        private Dictionary<long, ArticleInfoDialogItem> _articleInfoDialogItemCache;
        /// <summary>
        /// The active indent, loaded at the start of DataPortal_Execute; every helper reads
        /// customer, storage location and header data from it.
        /// </summary>
        [NonSerialized]
        private Indent _indent;

        /// <summary>
        /// The only input, set by the constructor; DataPortal_Execute maps it to the active indent
        /// before loading.
        /// </summary>
        private readonly long _indentId;
        /// <summary>
        /// Filled on the server side and serialized back, so Execute can read it from the returned
        /// command.
        /// </summary>
        private IndentProcessDialogObject _result;
        /// <summary>
        /// Suppliers keyed by supplier id and filled on demand by the Set* helpers.
        /// CalculateDeliveryDate indexes it without a check, so every post-target supplier must
        /// have been added earlier in the run.
        /// </summary>
        [NonSerialized]
        private Dictionary<long, Supplier> _supplierList;
        /// <summary>
        /// Settings object read once per run; the Get*Setting calls below all go through it.
        /// </summary>
        [NonSerialized]
        private POSettings _settings;

        #endregion

        #region factorys

        private GetIndentProcessDialogObjectCommand(long indentId)
        {
            _indentId = indentId;
        }

        /// <summary>
        /// Entry point. The command is created with the id, and the built dialog object is read
        /// from whichever command instance ends up holding the result.
        /// </summary>
        public static IndentProcessDialogObject Execute(long indentId)
        {
            var command = new GetIndentProcessDialogObjectCommand(indentId);
            // On the client the command is serialized to the data portal, and DataPortal.Execute
            // returns a new instance, so command is reassigned before _result is read.
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    command = DataPortal.Execute(command);
                }
                catch (DataPortalException dataPortalException)
                {
                    // Rethrows the business exception wrapped by the data portal, so callers see
                    // the same exception type as in the non-client branch.
                    throw dataPortalException.BusinessException;
                }
            }
            else
            {
                // Outside the client the work runs in-process on this same instance.
                command.DataPortal_Execute();
            }
            return command._result;
        }

        #endregion

        #region methods

        protected override void DataPortal_Execute()
        {
            // Automatic free-quantity updates stay off while positions are added and changed; they
            // are switched on and run once at the end of the method.
            _result = new IndentProcessDialogObject {UpdateFreeQuantitiesOnChange = false};

            _supplierList = new Dictionary<long, Supplier>();
            _articleInfoDialogItemCache = new Dictionary<long, ArticleInfoDialogItem>();
            _settings = POSettings.GetSettingObject(false);

            // This flag is stored on the result and later picks which reservation calculation is
            // used, and whether SetFreeStockQuantity caps free stock.
            _result.FutureStockRotationBlocksReservation = _settings.GetSettingBool("IndentSettings", "FutureStockRotationBlocksReservation");

            var activeIndentId = Indent.GetActiveIndentId(_indentId);
            _indent = Indent.GetByPrimaryId(activeIndentId);
            // A locked indent can only be processed when the CanOrderReservateBlockedIndent
            // setting allows it; otherwise the whole command fails before any position is built.
            if (_indent.Locked != null && _indent.Locked.Value)
            {
                var canOrderReservateBlockedIndent = _settings.GetSettingBool("IndentSettings", "CanOrderReservateBlockedIndent");
                if (!canOrderReservateBlockedIndent)
                {
                    throw new InvalidOperationException("CanNotCreateOrdersForLockedIndent");
                }
            }

            foreach (var indentPosition in _indent.IndentPositions)
            {
                // Expense and production-article positions get no dialog position at all.
                if (indentPosition.IsExpense || indentPosition.IsProductionArticle)
                {
                    continue;
                }

                // The dialog position is created with the buying-price unit, then filled from the
                // indent position by SetPositionData.
                var newPosition = IndentProcessDialogObjectPosition.CreateNewObject(indentPosition.BuyingPriceBaseQuantity.Unit);
                SetPositionData(indentPosition, newPosition);
                // The index i is passed on so SetDispatchTargetData can look at the next indent
                // betterment.
                for (var i = 0; i < indentPosition.IndentBetterments.Count; i++)
                {
                    var indentBetterment = indentPosition.IndentBetterments[i];
                    var newBetterment = new IndentProcessDialogObjectBetterment();

                    SetBettermentData(indentBetterment, newBetterment);
                    // This runs before the betterment is added, so inside SetDispatchTargetData
                    // newPosition.Betterments.Count still equals i. The method relies on that
                    // count to spot the last step.
                    SetDispatchTargetData(i, newBetterment, indentBetterment, newPosition, indentPosition);

                    newPosition.Betterments.Add(newBetterment);
                }
                // The position-level dispatch target needs the finished betterment list, because
                // an empty list means the position goes straight to customer or stock.
                SetDispatchTargetData(indentPosition, newPosition);

                // The manager data gives the indent's current state for this position: what is
                // already ordered, reserved and still missing.
                var managerPositionData = _indent.Manager.GetPostionData(newPosition.IndentPositionId);

                newPosition.QuantityOrdered = managerPositionData.ArticleQuantityOrdered;
                newPosition.QuantityReserved = managerPositionData.ArticleQuantityReservated;
                // Needs ArticleId, LinkArticleColorSizeId and EarlyDeliveryDate, which
                // SetPositionData has already set.
                SetFreeStockQuantity(newPosition);
                SetBettermentQuantityData(newPosition, indentPosition, managerPositionData);

                // Quantities to order or reserve are only proposed when something is still
                // missing. Otherwise they keep the values CreateNewObject gave them.
                if (managerPositionData.ArticleQuantityMissing.Amount > 0)
                {
                    newPosition.QuantityMax = managerPositionData.ArticleQuantityMissing;
                    // A direct-dispatch position is never reserved from stock; the whole missing
                    // quantity is proposed for ordering, converted to the purchase-order unit.
                    if (newPosition.IsDirectDispatch)
                    {
                        if (newPosition.OrderAllowed)
                        {
                            newPosition.QuantityToOrder = managerPositionData.ArticleQuantityMissing.ConvertUnit(indentPosition.PurchaseOrderBaseQuantity.Unit);
                        }
                    }
                    else
                    {
                        // Stock is only reserved for stock articles with positive free stock, and
                        // only when the company has the Storage right.
                        if (indentPosition.IsStockArticle && newPosition.FreeStockQuantity.Amount > 0 && PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.Storage))
                        {
                            if (_result.FutureStockRotationBlocksReservation)
                            {
                                CalculateQuantityToOrderWithFutureStockRotation(managerPositionData, newPosition);
                            }
                            else
                            {
                                CalculateQuantityToOrderWithoutFutureStockRotation(managerPositionData, newPosition);
                            }
                        }
                        if (newPosition.OrderAllowed)
                        {
                            // The order covers whatever reservation cannot. For example, 100
                            // missing with 30 to reserve gives 70 to order, converted to the
                            // purchase-order unit.
                            newPosition.QuantityToOrder = (managerPositionData.ArticleQuantityMissing - newPosition.QuantityToReserve).ConvertUnit(indentPosition.PurchaseOrderBaseQuantity.Unit);
                        }
                    }
                }

                // The first betterment takes its quantity from the article position. Each later
                // betterment takes it from the betterment before it, so the loop has to run in
                // list order.
                for (var i = 0; i < newPosition.Betterments.Count; i++)
                {
                    var betterment = newPosition.Betterments[i];
                    if (i == 0)
                    {
                        if (newPosition.IsDirectDispatch)
                        {
                            // For direct dispatch, everything the position hands on goes to the
                            // first finishing supplier. This is ordered + reserved + to order + to
                            // reserve, for example 20 + 0 + 80 + 0 = 100, then scaled by the
                            // step's RatioToPosition.
                            var quantityToOrder = newPosition.QuantityOrdered + newPosition.QuantityReserved + newPosition.QuantityToOrder + newPosition.QuantityToReserve;
                            quantityToOrder *= betterment.RatioToPosition;
                            // A non-zero quantity marks the position to deliver to its next
                            // station. A zero quantity is replaced by CreateZero so it stays a
                            // Quantity object.
                            if (quantityToOrder.Amount != 0)
                            {
                                newPosition.DeliverToNextStation = true;
                                betterment.QuantityToOrder = quantityToOrder;
                            }
                            else
                            {
                                betterment.QuantityToOrder = quantityToOrder.CreateZero();
                            }
                        }
                        else
                        {
                            // The manager's orderable quantity for this step is the base. If it is
                            // null, the next manager item with a value by sort number is used.
                            var bettermentData = managerPositionData.ManagerBetterments.GetByIndentBettermentId(betterment.IndentBettermentId);
                            Quantity quantityToOrder;
                            if (bettermentData.BettermentQuantityOrderable != null)
                            {
                                quantityToOrder = bettermentData.BettermentQuantityOrderable;
                            }
                            else
                            {
                                bettermentData = managerPositionData.ManagerBetterments.GetNextItemWithValueBySortNumber(bettermentData.IndentBettermentSortNumber);
                                quantityToOrder = bettermentData.BettermentQuantityOrderable;
                            }
                            betterment.BettermentQuantityOrderable = quantityToOrder;
                            // The already-ordered article quantity and the quantity to reserve are
                            // both converted into this step's quantity with the step's ratio and
                            // rounding rules. They are added to the base amount.
                            quantityToOrder += ChildElement.CalculateRoundetQuantity(managerPositionData.ArticleQuantityOrdered, betterment.RatioToPosition.Denominator, betterment.RatioToPosition.Numerator, betterment.BelongsToResultRoundDigits, betterment.BelongsToQuantityType);
                            quantityToOrder += ChildElement.CalculateRoundetQuantity(newPosition.QuantityToReserve, betterment.RatioToPosition.Denominator, betterment.RatioToPosition.Numerator, betterment.BelongsToResultRoundDigits, betterment.BelongsToQuantityType);
                            // Only a production supplier also gets the position's new order
                            // quantity added. For other suppliers the newly ordered articles do
                            // not flow into this step here.
                            if (betterment.SupplierIsProductionSupplier)
                            {
                                quantityToOrder += ChildElement.CalculateRoundetQuantity(newPosition.QuantityToOrder, betterment.RatioToPosition.Denominator, betterment.RatioToPosition.Numerator, betterment.BelongsToResultRoundDigits, betterment.BelongsToQuantityType);
                            }

                            if (quantityToOrder.Amount != 0)
                            {
                                newPosition.DeliverToNextStation = true;
                                betterment.QuantityToOrder = quantityToOrder;
                            }
                            else
                            {
                                betterment.QuantityToOrder = quantityToOrder.CreateZero();
                            }
                        }
                    }
                    else
                    {
                        // Later steps depend on the step before them, which this loop has already
                        // finished.
                        var lastBetterment = newPosition.Betterments[i - 1];
                        Quantity quantityToOrder;
                        if (lastBetterment.IsDirectDispatch)
                        {
                            lastBetterment.DeliverToNextStation = true;
                            // When the previous step is direct dispatch, its order quantity is
                            // carried over through its ratio's Negate() and this step's
                            // RatioToPosition. The previous step is flagged to deliver onward even
                            // if the result is zero.
                            betterment.QuantityToOrder = lastBetterment.QuantityToOrder * lastBetterment.RatioToPosition.Negate() * betterment.RatioToPosition;
                        }
                        else
                        {
                            var bettermentData = managerPositionData.ManagerBetterments.GetByIndentBettermentId(betterment.IndentBettermentId);
                            if (bettermentData.BettermentQuantityOrderable != null)
                            {
                                quantityToOrder = bettermentData.BettermentQuantityOrderable;
                            }
                            else
                            {
                                bettermentData = managerPositionData.ManagerBetterments.GetNextItemWithValueBySortNumber(bettermentData.IndentBettermentSortNumber);
                                quantityToOrder = bettermentData.BettermentQuantityOrderable;
                            }
                            betterment.BettermentQuantityOrderable = quantityToOrder;
                            // Otherwise the base orderable quantity gets the previous step's
                            // ordered quantity, converted the same way. For a production supplier
                            // it also gets the previous step's new order quantity.
                            quantityToOrder += (lastBetterment.QuantityOrdered * lastBetterment.RatioToPosition.Negate() * betterment.RatioToPosition);
                            if (betterment.SupplierIsProductionSupplier)
                            {
                                quantityToOrder += (lastBetterment.QuantityToOrder * lastBetterment.RatioToPosition.Negate() * betterment.RatioToPosition);
                            }

                            // As for the first step, a non-zero result flags the previous step to
                            // deliver onward; zero is normalized with CreateZero.
                            if (quantityToOrder.Amount != 0)
                            {
                                lastBetterment.DeliverToNextStation = true;
                                betterment.QuantityToOrder = quantityToOrder;
                            }
                            else
                            {
                                betterment.QuantityToOrder = quantityToOrder.CreateZero();
                            }
                        }
                    }
                    // A direct-dispatch step whose next station is stock is flagged to deliver
                    // only when BookLastStockReceiptOnDirectDispatch is set to Always.
                    if (betterment.IsDirectDispatch && betterment.NextStationType == IndentProcessDialogObjectPositionNextStationEnum.Stock)
                    {
                        var bookLastStockReceiptOnDirectDispatch = _settings.GetAlwayNeverAsk("AutomaticSettings", "BookLastStockReceiptOnDirectDispatch");
                        if(bookLastStockReceiptOnDirectDispatch == AlwayNeverAsk.Always)
                        {
                            betterment.DeliverToNextStation = true;
                        }
                    }
                    var indebt = indentPosition.IndentBetterments.GetItem(betterment.IndentBettermentId);
                    if (indebt != null)
                    {
                        // The total is the price per base quantity times the number of base
                        // quantities ordered. For example, a price of 50 per 100, with 250 to
                        // order, gives 50 × 2.5 = 125. Steps with no matching indent betterment
                        // keep their total unchanged.
                        betterment.BuyingPriceTotal = indebt.BuyingPricePosition * (betterment.QuantityToOrder / indebt.BuyingPriceBaseQuantity);   
                    }
                    
                }

                // Same stock-receipt rule as for betterments, applied to the article position
                // itself.
                if (newPosition.IsDirectDispatch && newPosition.NextStationType == IndentProcessDialogObjectPositionNextStationEnum.Stock)
                {
                    var bookLastStockReceiptOnDirectDispatch = _settings.GetAlwayNeverAsk("AutomaticSettings", "BookLastStockReceiptOnDirectDispatch");
                    if (bookLastStockReceiptOnDirectDispatch == AlwayNeverAsk.Always)
                    {
                        newPosition.DeliverToNextStation = true;
                    }
                }
                // The position is added only after its own calculation. The reservation helpers
                // scan _result.Positions and so see earlier positions only.
                _result.Positions.Add(newPosition);
            }
            // Blocking has to run after all quantities are set, because it overwrites them with
            // zeros. The delivery date is independent of quantities.
            BlockDeliveryToCustomerIfNeeded();
            CalculateDeliveryDate();
            // Free quantities are recalculated once, now that all positions are in place, and kept
            // current from then on.
            _result.UpdateFreeQuantitiesOnChange = true;
            _result.UpdateFreeQuantities();
        }

        /// <summary>
        /// Used when future stock rotation blocks reservation: it works out how much of the stock
        /// can be reserved today without taking what later dated demand needs.
        /// </summary>
        private void CalculateQuantityToOrderWithFutureStockRotation(IndentManagerPositionDataItem managerPositionData, IndentProcessDialogObjectPosition position)
        {
            FutureStockRotationInfoCollection futureStockRotationInfoCollection =
                IndentFactory.GetFutureStockRotationInfoCollection(position.ArticleId, position.LinkArticleColorSizeId,
                    position.StorageLocationId, -1L);

            // Reservations already proposed for earlier positions with the same article color/size
            // are moved to today at their early delivery dates. This stops the same stock from
            // being handed out twice. Only the part above the extra quantity is moved.
            foreach (var positionWithSameLinkArticleColorSize in _result.Positions)
            {
                if (position.LinkArticleColorSizeId == positionWithSameLinkArticleColorSize.LinkArticleColorSizeId &&
                    positionWithSameLinkArticleColorSize.IndentPositionId != position.IndentPositionId)
                {
                    Quantity usedQuantityOfPositionWithFutureStockRotation = positionWithSameLinkArticleColorSize.QuantityToReserve - positionWithSameLinkArticleColorSize.QuantityToReserveExtra;
                    futureStockRotationInfoCollection.MoveIndentQuantityToNow(positionWithSameLinkArticleColorSize.EarlyDeliveryDate, usedQuantityOfPositionWithFutureStockRotation);
                }
            }
            var quantityAvailableTodayForPosition = futureStockRotationInfoCollection.GetQuantityAvailableTodayForPositionWithDate(position.EarlyDeliveryDate);

            // The reservation is the smaller of today's availability and the missing quantity;
            // when they are equal, the missing quantity is used.
            position.QuantityToReserve = quantityAvailableTodayForPosition < managerPositionData.ArticleQuantityMissing ? quantityAvailableTodayForPosition : managerPositionData.ArticleQuantityMissing;
        }

        /// <summary>
        /// Used when future rotation is off: free stock minus what earlier positions with the same
        /// color/size already plan to reserve.
        /// </summary>
        private void CalculateQuantityToOrderWithoutFutureStockRotation(IndentManagerPositionDataItem managerPositionData, IndentProcessDialogObjectPosition position)
        {
            // Stays null when no earlier position matches, so the free stock is then used as it
            // is.
            Quantity quantityToReserveOfOtherPositions = null;
            foreach (var positionWithSameLinkArticleColorSize in _result.Positions)
            {
                if (positionWithSameLinkArticleColorSize.LinkArticleColorSizeId == position.LinkArticleColorSizeId)
                {
                    if (quantityToReserveOfOtherPositions == null)
                    {
                        quantityToReserveOfOtherPositions = positionWithSameLinkArticleColorSize.QuantityToReserve;
                    }
                    else
                    {
                        quantityToReserveOfOtherPositions += positionWithSameLinkArticleColorSize.QuantityToReserve;
                    }
                }
            }

            var quantityAvailable = position.FreeStockQuantity;
            if (quantityToReserveOfOtherPositions != null)
            {
                quantityAvailable -= quantityToReserveOfOtherPositions;
            }

            // For example, with free stock 100 and earlier reservations of 30 and 50, 20 is left.
            // With 40 missing, 20 is reserved.
            position.QuantityToReserve = quantityAvailable < managerPositionData.ArticleQuantityMissing ? quantityAvailable : managerPositionData.ArticleQuantityMissing;
        }

        /// <summary>
        /// Sets FreeStockQuantity from the article's stock list for the indent's storage location.
        /// With future rotation on, it also caps that value by what is available today for the
        /// position's early delivery date.
        /// </summary>
        private void SetFreeStockQuantity(IndentProcessDialogObjectPosition position)
        {

            if (!_articleInfoDialogItemCache.ContainsKey(position.ArticleId))
            {
                _articleInfoDialogItemCache.Add(position.ArticleId, ArticleInfoDialogItem.GetByArticleId(position.ArticleId, false));
            }
            var articleInfo = _articleInfoDialogItemCache[position.ArticleId];
            var colorSize = articleInfo.ColorSizeList.GetItem(position.LinkArticleColorSizeId);
            var storage = colorSize.StorageLocationList.GetItem(_indent.StorageLocationId);
            // When the color/size has no entry for this storage location, FreeStockQuantity keeps
            // the value it had.
            if (storage != null)
            {
                position.FreeStockQuantity = storage.AmountFreeToUse;   
            }
            
            
            if (_result.FutureStockRotationBlocksReservation)
            {
                FutureStockRotationInfoCollection futureStockRotationInfoCollection = IndentFactory.GetFutureStockRotationInfoCollection(position.ArticleId, position.LinkArticleColorSizeId, _indent.StorageLocationId, -1L);
                Quantity quantityAvailableTodayForPosition = futureStockRotationInfoCollection.GetQuantityAvailableTodayForPositionWithDate(position.EarlyDeliveryDate);

                // No availability from the rotation data means no free stock, provided there is a
                // quantity to zero. Otherwise the smaller of the two values is kept.
                if (quantityAvailableTodayForPosition == null && position.FreeStockQuantity != null)
                {
                    position.FreeStockQuantity = position.FreeStockQuantity.CreateZero();
                }
                else
                {
                    position.FreeStockQuantity = Quantity.Min(position.FreeStockQuantity, quantityAvailableTodayForPosition);
                }
            }
        }

        /// <summary>
        /// Copies already-ordered and already-reserved quantities onto each dialog betterment.
        /// Matching uses the indent betterment id, and manager data is matched by sort number.
        /// </summary>
        private void SetBettermentQuantityData(IndentProcessDialogObjectPosition position, IndentPosition indentPosition, IndentManagerPositionDataItem managerPositionData)
        {
            for (var i = 0; i < indentPosition.IndentBetterments.Count; i++)
            {
                var indentBetterment = indentPosition.IndentBetterments[i];
                var managerBettermentData = managerPositionData.ManagerBetterments.GetNextItemWithValueBySortNumber(indentBetterment.SortNumber);
                var betterment = position.Betterments.GetItemByIndentBettermentId(indentBetterment.IndentBettermentId);
                if (betterment == null)
                {
                    // Throws when the dialog position has no betterment with the indent
                    // betterment's id.
                    throw new InvalidDataException(string.Format("BettermentId not found in List:{0}", indentBetterment.IndentBettermentId));
                }
                betterment.QuantityOrdered = managerBettermentData.BettermentQuantityOrdered;

                // A step's reserved quantity is the orderable quantity of the step after it (sort
                // number + 1). The last step instead uses what can be packed for the customer.
                if (managerPositionData.ManagerBetterments.ContainsSortNumber(indentBetterment.SortNumber + 1))
                {
                    var lastManagerBettermentData = managerPositionData.ManagerBetterments.GetNextItemWithValueBySortNumber(indentBetterment.SortNumber + 1);
                    betterment.QuantityReserved = lastManagerBettermentData.BettermentQuantityOrderable;
                }
                else
                {
                    betterment.QuantityReserved = managerPositionData.CustomerQuantityPackable;
                }
            }
        }

        /// <summary>
        /// Sets where a finishing step ships to. A direct-dispatch step goes to the next step's
        /// supplier, or to the customer when it is the last step. Any other step goes to the
        /// indent's storage location.
        /// </summary>
        private void SetDispatchTargetData(int index, IndentProcessDialogObjectBetterment betterment, IndentBetterment indentBetterment, IndentProcessDialogObjectPosition position, IndentPosition indentPosition)
        {
            if (indentBetterment.DirectDispatch)
            {
                // Betterments.Count is still the index here, so index + 1 equal to the indent's
                // step count means this is the last step. For example, index 2 of 3 steps goes to
                // the customer.
                if ((position.Betterments.Count + 1) == indentPosition.IndentBetterments.Count)
                {
                    betterment.DispatchTargetType = PrimaryReferenceType.Customer;
                    betterment.DispatchTargetId = _indent.CustomerId;
                    betterment.DispatchTargetName = _indent.CustomerName;
                }
                else
                {
                    // index + 1 is in range because the last-step case is handled above.
                    var nextIndentBetterment = indentPosition.IndentBetterments[index + 1];
                    betterment.DispatchTargetType = PrimaryReferenceType.Supplier;
                    betterment.DispatchTargetId = nextIndentBetterment.SupplierId;
                    if (!_supplierList.ContainsKey(betterment.DispatchTargetId))
                    {
                        _supplierList.Add(betterment.DispatchTargetId, Supplier.GetSupplier(betterment.DispatchTargetId));
                    }
                    betterment.NextStationIsProductionSupplier = _supplierList[betterment.DispatchTargetId].IsProductionSupplier;
                    betterment.DispatchTargetName = _supplierList[betterment.DispatchTargetId].Name;
                }
            }
            else
            {
                // Stock targets get the translated name for "Stock" and the indent's storage
                // location id.
                betterment.DispatchTargetType = PrimaryReferenceType.StorageLocation;
                betterment.DispatchTargetId = _indent.StorageLocationId;
                var transl = POServiceProvider.GetService<ITranslatorModule>();
                betterment.DispatchTargetName = transl.GetLanguageString("Stock");
            }
        }

        /// <summary>
        /// Works backwards from each position's latest delivery date through its steps. Each step
        /// moves the date earlier by its post-target supplier's correction working days, or by the
        /// default setting.
        /// </summary>
        private void CalculateDeliveryDate()
        {
            var defaultDeliveryCorrectionDaysForOrder = _settings.GetSettingInt("DefaultValues", "DeliveryCorrectionDaysForOrder");
            foreach (var position in _result.Positions)
            {
                Supplier nextPositionTargetSupplier;
                var tempDeliveryDate = position.LatestDeliveryDate;
                // Steps are walked last to first, because each earlier step must finish before the
                // one after it. For example, from a Friday with 2 default days and two steps, the
                // last step gets Wednesday and the first gets Monday.
                for (var i = 1; i <= position.Betterments.Count; i++)
                {
                    var betterment = position.Betterments[position.Betterments.Count - i];
                    // Every betterment's post-target supplier was cached by SetBettermentData, so
                    // this lookup finds it.
                    nextPositionTargetSupplier = _supplierList[betterment.PostTargetId];
                    if (nextPositionTargetSupplier.UseOwnDeliveryCorrectionDaysForOrder)
                    {
                        tempDeliveryDate = CalculateDate(tempDeliveryDate, nextPositionTargetSupplier.DeliveryCorrectionDaysForOrder);
                    }
                    else
                    {
                        tempDeliveryDate = CalculateDate(tempDeliveryDate, defaultDeliveryCorrectionDaysForOrder);
                    }
                    betterment.LatestDeliveryDate = tempDeliveryDate;
                }

                // A customer post target has no supplier, so the article position then falls back
                // to the default correction days. Continuing the example, Monday becomes the
                // previous Thursday.
                if (position.PostTargetType == PrimaryReferenceType.Supplier)
                {
                    nextPositionTargetSupplier = _supplierList[position.PostTargetId];
                }
                else
                {
                    nextPositionTargetSupplier = null;
                }

                if (nextPositionTargetSupplier != null && nextPositionTargetSupplier.UseOwnDeliveryCorrectionDaysForOrder)
                {
                    tempDeliveryDate = CalculateDate(tempDeliveryDate, nextPositionTargetSupplier.DeliveryCorrectionDaysForOrder);
                }
                else
                {
                    tempDeliveryDate = CalculateDate(tempDeliveryDate, defaultDeliveryCorrectionDaysForOrder);
                }
                position.LatestDeliveryDate = tempDeliveryDate;
            }
        }

        /// <summary>
        /// For a locked indent, where delivery of locked indents to the customer is not allowed,
        /// this removes every quantity that would go straight to the customer. Working from the
        /// last finishing step backwards, it clears each direct-dispatch step until it reaches one
        /// that goes to stock. The article position is cleared only if it and every step are
        /// direct dispatch, meaning the whole chain ends at the customer without a stock stop.
        /// </summary>
        private void BlockDeliveryToCustomerIfNeeded()
        {
            // Read on every call, even when the indent is not locked.
            var canDeliverBlockedIndentToCustomer = _settings.GetSettingBool("IndentSettings", "CanDeliverBlockedIndentToCustomer");

            if (_indent.Locked != null && _indent.Locked.Value && !canDeliverBlockedIndentToCustomer)
            {
                foreach (var position in _result.Positions)
                {
                    // Without finishing steps, only a direct-dispatch position reaches the
                    // customer straight away.
                    if (position.Betterments.Count == 0)
                    {
                        if (position.IsDirectDispatch)
                        {
                            position.QuantityToOrder = position.QuantityToOrder.CreateZero();
                            position.QuantityToOrderExtra = position.QuantityToOrderExtra.CreateZero();
                            position.QuantityToReserve = position.QuantityToReserve.CreateZero();
                            position.QuantityToReserveExtra = position.QuantityToReserveExtra.CreateZero();
                            position.OrderAllowed = false;
                        }
                    }
                    else
                    {
                        var chainReachesCustomer = true;
                        for (var i = 1; i <= position.Betterments.Count; i++)
                        {
                            var betterment = position.Betterments[position.Betterments.Count - i];
                            if (!betterment.IsDirectDispatch)
                            {
                                chainReachesCustomer = false;
                                break;
                            }

                            betterment.QuantityToOrder = betterment.QuantityToOrder.CreateZero();
                            betterment.QuantityToOrderExtra = betterment.QuantityToOrder.CreateZero();
                            betterment.QuantityToReserve = betterment.QuantityToOrder.CreateZero();
                            betterment.QuantityToReserveExtra = betterment.QuantityToOrder.CreateZero();
                            betterment.OrderAllowed = false;
                        }

                        if (position.IsDirectDispatch && chainReachesCustomer)
                        {
                            position.QuantityToOrder = position.QuantityToOrder.CreateZero();
                            position.QuantityToOrderExtra = position.QuantityToOrderExtra.CreateZero();
                            position.QuantityToReserve = position.QuantityToReserve.CreateZero();
                            position.QuantityToReserveExtra = position.QuantityToReserveExtra.CreateZero();
                            position.OrderAllowed = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the article position's next station and shipping target. With no finishing steps it
        /// goes to the customer or stock. With steps it goes to the first step's supplier or stock,
        /// depending on direct dispatch.
        /// </summary>
        private void SetDispatchTargetData(IndentPosition indentPosition, IndentProcessDialogObjectPosition position)
        {
            if (position.Betterments.Count == 0)
            {
                position.NextStationType = IndentProcessDialogObjectPositionNextStationEnum.Customer;
                if (position.IsDirectDispatch)
                {
                    position.DispatchTargetType = PrimaryReferenceType.Customer;
                    position.DispatchTargetId = _indent.CustomerId;
                    position.DispatchTargetName = _indent.CustomerName;
                }
                else
                {
                    position.DispatchTargetType = PrimaryReferenceType.StorageLocation;
                    position.DispatchTargetId = _indent.StorageLocationId;
                    var transl = POServiceProvider.GetService<ITranslatorModule>();
                    position.DispatchTargetName = transl.GetLanguageString("Stock");

                }
            }
            else
            {
                position.NextStationType = IndentProcessDialogObjectPositionNextStationEnum.Supplier;
                if (position.IsDirectDispatch)
                {
                    position.DispatchTargetType = PrimaryReferenceType.Supplier;
                    // The first indent betterment's supplier is the receiver, and it is cached so
                    // its production-supplier flag can be read.
                    position.DispatchTargetId = indentPosition.IndentBetterments[0].SupplierId;
                    position.DispatchTargetName = indentPosition.IndentBetterments[0].SupplierName;
                    if (!_supplierList.ContainsKey(position.DispatchTargetId))
                    {
                        _supplierList.Add(position.DispatchTargetId, Supplier.GetSupplier(position.DispatchTargetId));
                    }
                    position.NextStationIsProductionSupplier = _supplierList[position.DispatchTargetId].IsProductionSupplier;
                }
                else
                {
                    position.DispatchTargetType = PrimaryReferenceType.StorageLocation;
                    position.DispatchTargetId = _indent.StorageLocationId;
                    var transl = POServiceProvider.GetService<ITranslatorModule>();
                    position.DispatchTargetName = transl.GetLanguageString("Stock");
                }
            }
        }

        /// <summary>
        /// Copies one finishing step from the indent into the dialog. It starts every quantity at
        /// zero in the indent quantity's unit, sets the step's supplier as its post target, and
        /// takes the currency from that supplier.
        /// </summary>
        private void SetBettermentData(IndentBetterment indentBetterment, IndentProcessDialogObjectBetterment betterment)
        {
            betterment.ArticleName = indentBetterment.ArticleText1;
            betterment.IndentQuantity = indentBetterment.Quantity;
            betterment.IsDirectDispatch = indentBetterment.DirectDispatch;
            betterment.MyArticleNumber = indentBetterment.MyArticleNumber;
            betterment.OrderNumber = indentBetterment.ArticleNumber;
            betterment.LinkArticleColorSizeId = indentBetterment.LinkArticleColorSizeId;
            betterment.IndentBettermentId = indentBetterment.IndentBettermentId;
            betterment.IndentManagerBettermentDataId = indentBetterment.IndentManagerBettermentDataId;
            betterment.StorageLocationId = _indent.StorageLocationId;
            betterment.IndentId = _indent.IndentId;
            betterment.IndentCustomerName = _indent.CustomerName;
            betterment.IndentNumber = _indent.IndentNumber;
            betterment.IndentNumberPrefix = _indent.IndentNumberPrefix;
            betterment.IndentNumberSuffix = _indent.IndentNumberSuffix;
            betterment.BettermentDetailsId = indentBetterment.BettermentDetailsId;
            betterment.BettermentPositionId = indentBetterment.BettermentPositionId;
            betterment.SetupCostDescription = indentBetterment.SetupCostDescription;
            betterment.SetupCostEK = indentBetterment.SetupCostEK;
            betterment.SetupCostVK = indentBetterment.SetupCostVK;
            betterment.SupplierName = indentBetterment.SupplierName;
            betterment.SupplierArticleName = indentBetterment.SupplierTextArticleName;
            betterment.SupplierArticleDescription = indentBetterment.SupplierTextArticleDescription;
            betterment.ColorId = indentBetterment.ColorId;
            betterment.SupplierColorName = indentBetterment.SupplierColorName;
            betterment.SizeId = indentBetterment.SizeId;
            betterment.SupplierSizeName = indentBetterment.SupplierSizeName;
            betterment.SupplierText = indentBetterment.SupplierTextPurchaseOrderText;
            betterment.JobReference = _indent.JobReference;
            betterment.DeliveryNotice = _indent.DeliveryNotice;
            betterment.ContactNotice = _indent.ContactNotice;
            betterment.BuyingPriceBaseQuantity = indentBetterment.BuyingPriceBaseQuantity;
            betterment.BettermentQuantityOrderable = indentBetterment.Quantity.CreateZero();
            betterment.QuantityToOrderExtra = indentBetterment.Quantity.CreateZero();
            betterment.QuantityOrdered = indentBetterment.Quantity.CreateZero();
            betterment.QuantityToOrder = indentBetterment.Quantity.CreateZero();
            betterment.QuantityToReserve = indentBetterment.Quantity.CreateZero();
            betterment.QuantityToReserveExtra = indentBetterment.Quantity.CreateZero();
            betterment.QuantityReserved = indentBetterment.Quantity.CreateZero();
            betterment.RatioToPosition = indentBetterment.RatioToPosition;
            betterment.BelongsToResultRoundDigits = indentBetterment.BelongsToResultRoundDigits;
            betterment.BelongsToQuantityType = indentBetterment.BelongsToQuantityType;
            betterment.PostTargetType = PrimaryReferenceType.Supplier;
            betterment.PostTargetId = indentBetterment.SupplierId;
            betterment.PostTargetName = indentBetterment.SupplierName;
            betterment.IndentAdministrativeUserId = _indent.IndentAdministrativeUserId;
            // Caching the supplier here also lets CalculateDeliveryDate rely on it being present
            // later.
            if (!_supplierList.ContainsKey(indentBetterment.SupplierId))
            {
                _supplierList.Add(indentBetterment.SupplierId, Supplier.GetSupplier(indentBetterment.SupplierId));
            }

            betterment.SupplierIsProductionSupplier = _supplierList[indentBetterment.SupplierId].IsProductionSupplier;
            var curencyObj = Currency.GetById(_supplierList[indentBetterment.SupplierId].CurrencyId);

            betterment.CurrencyId = curencyObj.CurrencyId;
            betterment.CurrencyShow = curencyObj.DialogSign;
            betterment.CurrencyFactor = curencyObj.BuyingFactor;
        }

        /// <summary>
        /// Copies the indent position and indent header data onto the dialog position, then sets
        /// post target, currency and whether ordering is allowed.
        /// </summary>
        private void SetPositionData(IndentPosition indentPosition, IndentProcessDialogObjectPosition position)
        {
            position.ArticleName = indentPosition.ArticleName;
            position.IndentQuantity = indentPosition.Quantity;
            position.IsDirectDispatch = indentPosition.DirectDispatch;
            position.IsStockArticle = indentPosition.IsStockArticle;
            position.MyArticleNumber = indentPosition.MyArticleNumber;
            position.OrderNumber = indentPosition.ArticleNumber;
            position.IndentId = _indent.IndentId;
            position.IndentTimestamp = _indent.Timestamp;
            position.IndentCustomerName = _indent.CustomerName;
            position.IndentNumber = _indent.IndentNumber;
            position.IndentNumberPrefix = _indent.IndentNumberPrefix;
            position.IndentNumberSuffix = _indent.IndentNumberSuffix;
            position.LinkArticleColorSizeId = indentPosition.LinkArticleColorSizeId;
            position.HandleLacs = 0;
            position.IndentPositionId = indentPosition.IndentPositionId;
            // Looks up the manager data separately from DataPortal_Execute to take its id.
            position.IndentManagerPositionDataId = _indent.Manager.GetPostionData(indentPosition.IndentPositionId).IndentManagerPositionDataId;
            position.StorageLocationId = _indent.StorageLocationId;
            position.SupplierArticleName = indentPosition.SupplierTextArticleName;
            position.SupplierArticleDescription = indentPosition.SupplierTextArticleDescription;
            position.ArticleOrderNumber = indentPosition.ArticleNumber;
            position.ColorId = indentPosition.ColorId;
            position.SupplierColorName = indentPosition.SupplierColorName;
            position.SizeId = indentPosition.SizeId;
            position.SupplierSizeName = indentPosition.SupplierSizeName;
            position.EarlyDeliveryDate = indentPosition.EarlyDeliveryDate;
            position.LatestDeliveryDate = indentPosition.LatestDeliveryDate;
            position.SupplierText = indentPosition.SupplierTextPurchaseOrderText;
            position.ArticleId = indentPosition.ArticleId;
            position.BuyingPricePosition = indentPosition.BuyingPricePosition;
            position.JobReference = _indent.JobReference;
            position.DeliveryNotice = _indent.DeliveryNotice;
            position.ContactNotice = _indent.ContactNotice;
            position.BuyingPriceBaseQuantity = indentPosition.BuyingPriceBaseQuantity;
            position.SellingPriceBaseQuantity = indentPosition.SellingPriceBaseQuantity;
            position.PurchaseOrderBaseQuantity = indentPosition.PurchaseOrderBaseQuantity;
            position.MinimumPurchaseOrderQuantity = indentPosition.MinimumPurchaseOrderQuantity;
            position.IndentAdministrativeUserId = _indent.IndentAdministrativeUserId;
            SetPostTargetData(indentPosition, position);
            var orderStockArticleWithIndentOrdering = _settings.GetSettingBool("IndentSettings", "OrderStockArticleWithIndentOrdering");
            
            // Stock articles may only be ordered here when OrderStockArticleWithIndentOrdering is
            // on; other articles may always be ordered.
            if (orderStockArticleWithIndentOrdering || !position.IsStockArticle.Value)
            {
                position.OrderAllowed = true;
            }
            else
            {
                position.OrderAllowed = false;
            }
        }

        /// <summary>
        /// Sets who the article position is ordered from. When CustomerToAppoint is false that is
        /// the position's supplier, with the supplier's currency. Otherwise it is the indent's
        /// customer, with the customer's currency factor.
        /// </summary>
        private void SetPostTargetData(IndentPosition indentPosition, IndentProcessDialogObjectPosition position)
        {
            if (indentPosition.CustomerToAppoint == false)
            {
                position.PostTargetType = PrimaryReferenceType.Supplier;
                position.PostTargetId = indentPosition.SupplierId;
                position.PostTargetName = indentPosition.SupplierName;
                if (!_supplierList.ContainsKey(indentPosition.SupplierId))
                {
                    _supplierList.Add(indentPosition.SupplierId, Supplier.GetSupplier(indentPosition.SupplierId));
                }
                position.SupplierIsProductionSupplier = _supplierList[indentPosition.SupplierId].IsProductionSupplier;
                var currentObj = Currency.GetById(_supplierList[indentPosition.SupplierId].CurrencyId);

                position.CurrencyId = currentObj.CurrencyId;
                position.CurrencyShow = currentObj.DialogSign;
                position.CurrencyFactor = currentObj.BuyingFactor;
            }
            else
            {
                position.PostTargetType = PrimaryReferenceType.Customer;
                position.PostTargetId = _indent.CustomerId;
                position.PostTargetName = _indent.CustomerName;
                position.CurrencyFactor = _indent.CustomerCurrencyFactor;
                var currentObj = Currency.GetById(_indent.CustomerCurrencyId);
                // Currency id and sign are only set when the customer currency is found; the
                // factor has already been taken from the indent.
                if (currentObj != null)
                {
                    position.CurrencyId = currentObj.CurrencyId;
                    position.CurrencyShow = currentObj.DialogSign;
                }
            }
        }

        /// <summary>
        /// Returns the date that lies the given number of working days (Monday to Friday) before
        /// sourceDate, with the time of day dropped. For example, Monday minus 2 skips Sunday and
        /// Saturday and ends on Thursday. With zero or negative days, only the time is dropped.
        /// </summary>
        private static DateTime CalculateDate(DateTime sourceDate, int days)
        {
            var destinationDate = sourceDate.Date;
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            var count = 0;
            while (count < days)
            {
                destinationDate = destinationDate.AddDays(-1);
                var weekday = culture.Calendar.GetDayOfWeek(destinationDate);
                if (weekday != DayOfWeek.Saturday && weekday != DayOfWeek.Sunday)
                {
                    count++;
                }
            }
            return destinationDate;
        }

        #endregion
    }
}
