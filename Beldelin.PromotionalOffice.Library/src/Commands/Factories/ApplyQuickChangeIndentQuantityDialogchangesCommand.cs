/*
 * Applies the quantity changes from a quick-change dialog to an indent and keeps its reservations
 * in step. The work runs in three passes over the dialog positions, all of which skip positions
 * with a nonzero HandleLacs. First, reservations for lowered quantities are reduced and saved.
 * Then every changed quantity is written to its indent position, with position and betterment
 * prices restored, and the indent is saved. Finally, reservations are reloaded and raised for
 * increased quantities, with each saved position matched by sort number.
 */
using System;
using System.Collections.Generic;
using Csla;
using Beldelin.PromotionalOffice.Library.DialogModels.QuickChangeIndentQuantityDialog;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    [Serializable]
    class ApplyQuickChangeIndentQuantityDialogchangesCommand:POCommandBase<ApplyQuickChangeIndentQuantityDialogchangesCommand>
    {
        private readonly QuickChangeIndentQuantityDialogObject _dialogObject;

        private ApplyQuickChangeIndentQuantityDialogchangesCommand(
            QuickChangeIndentQuantityDialogObject dialogObject)
        {
            _dialogObject = dialogObject;
        }

        #region Mobx

        /// <summary>
        /// When run through the CSLA data portal, this attribute wraps all saves below in one
        /// TransactionScope.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Execute()
        {
            var reservationList = IndentReservationFactory.CreateIndentReservationList(_dialogObject.IndentId);

            //reduction
            foreach (var positionItem in _dialogObject.Positions)
            {
                // Only reductions here: a difference of -3 passes and reduces the reservation by
                // 3, while +5 or 0 is skipped. Positions without a reservation are ignored.
                if(positionItem.QuantityDifference.Amount >= 0 || positionItem.HandleLacs != 0)
                    continue;

                var reservation = reservationList.GetItemByIndentPositionId(positionItem.IndentPositionId);
                if(reservation == null)
                    continue;

                reservation.QuantityReservatedNew += positionItem.QuantityDifference;
            }

            // Reductions are saved before the indent, and increases only after it.
            IndentReservationFactory.SaveReservations(reservationList);

            //Save Quantity and adapt Prices
            {
                var indent = Indent.GetByPrimaryId(_dialogObject.IndentId);
                

                foreach (var quickChangeIndentQuantityDialogPositionItem in _dialogObject.Positions)
                {
                    // Negative and positive differences are both applied to the position here;
                    // zero differences are left alone.
                    if (quickChangeIndentQuantityDialogPositionItem.QuantityDifference.Amount == 0 || quickChangeIndentQuantityDialogPositionItem.HandleLacs != 0)
                        continue;

                    var position = indent.IndentPositions.GetItem(quickChangeIndentQuantityDialogPositionItem.IndentPositionId);
                    if(position == null)
                        continue;

                    // The local names are crossed, but each price is written back to the property
                    // it was read from. As a result, the position keeps its prices from before the
                    // quantity change.
                    var buyingPrice = position.SellingPricePosition;
                    var sellingPrice = position.BuyingPricePosition;

                    #region Pricesave

                    // Betterment prices are copied by betterment id before the quantity changes,
                    // so that they can be written back afterwards.
                    var priceBackup = new PricePairList();
                    foreach (var indentBetterment in position.IndentBetterments)
                    {
                        priceBackup.Add(PricePair.Create(indentBetterment.IndentBettermentId,indentBetterment.BuyingPricePosition, indentBetterment.SellingPricePosition));
                    }

                    // Quantity is changed first; the price assignments that follow set the prices
                    // back after this change.
                    position.Quantity += quickChangeIndentQuantityDialogPositionItem.QuantityDifference;

                    position.BuyingPricePosition = sellingPrice;
                    position.SellingPricePosition = buyingPrice;
                    foreach (var indentBetterment in position.IndentBetterments)
                    {
                        // A betterment without a backed-up pair keeps whatever prices it has after
                        // the quantity change.
                        var pricepair = priceBackup.GetById(indentBetterment.IndentBettermentId);
                        if (pricepair == null)
                            continue;
                        indentBetterment.BuyingPricePosition = pricepair.BuyingPricePosition;
                        indentBetterment.SellingPricePosition = pricepair.SellingPricePosition;
                    }

                    #endregion

                }

                // Save returns a new indent object, and the increase pass below works against it.
                var savedIndent = indent.Save();

                // Reservations are reloaded for the saved indent, so increases apply to its
                // current state rather than to the list from the first pass.
                reservationList = IndentReservationFactory.CreateIndentReservationList(savedIndent.IndentId);

                foreach (var positionItem in _dialogObject.Positions)
                {
                    // Only increases: with a difference of +5, the matching reservation grows by
                    // 5.
                    if (positionItem.QuantityDifference.Amount <= 0 || positionItem.HandleLacs != 0)
                        continue;

                    // The sort number is taken from the unsaved position and used to find the same
                    // position in the saved indent. The first saved position with that sort number
                    // wins.
                    var oiginalposition = indent.IndentPositions.GetIndentPosition(positionItem.IndentPositionId);

                    IndentPosition savedPosition = null;
                    foreach (var item in savedIndent.IndentPositions)
                    {
                        if (item.SortNumber == oiginalposition.SortNumber)
                        {
                            savedPosition = item;
                            break;
                        }
                    }

                    if(savedPosition == null)
                        continue;

                    var reservation = reservationList.GetItemByIndentPositionId(savedPosition.IndentPositionId);
                    if(reservation == null)
                        continue;

                    reservation.QuantityReservatedNew += positionItem.QuantityDifference;
                }

                IndentReservationFactory.SaveReservations(reservationList);
            }
        }

        /// <summary>
        /// Linear search that returns the first pair with the given betterment id, or null if there
        /// is none.
        /// </summary>
        private class PricePairList : List<PricePair>
        {
            public PricePair GetById(long indentBettermentId)
            {
                foreach (var pair in this)
                {
                    if (pair.IndentBettermentId == indentBettermentId)
                        return pair;
                }

                return null;
            }
        }

        /// <summary>
        /// Immutable snapshot of one betterment's buying and selling price, created only through
        /// Create.
        /// </summary>
        internal class PricePair
        {
            public static PricePair Create(long indentBettermentId, decimal buyingPricePosition, decimal sellingPricePosition)
            {
                var result = new PricePair();
                result.IndentBettermentId = indentBettermentId;
                result.BuyingPricePosition = buyingPricePosition;
                result.SellingPricePosition = sellingPricePosition;

                return result;
            }

            public decimal SellingPricePosition { get; private set; }

            public decimal BuyingPricePosition { get; private set; }

            public long IndentBettermentId { get; private set; }
        }

        #endregion


        /// <summary>
        /// On the client the command is sent through the data portal and nothing is returned.
        /// Anywhere else it runs directly in the current process.
        /// </summary>
        public static void Execute(
            QuickChangeIndentQuantityDialogObject dialogObject)
        {

            var
                cmd =
                    new ApplyQuickChangeIndentQuantityDialogchangesCommand(dialogObject);

            if (ApplicationContext.LogicalExecutionLocation ==
                ApplicationContext.LogicalExecutionLocations.Client)
            {
                DataPortal.Execute(cmd);
            }
            else
            {
                cmd.DataPortal_Execute();
            }

        }
    }
}
