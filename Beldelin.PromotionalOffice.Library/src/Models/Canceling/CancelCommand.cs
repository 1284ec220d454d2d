/*
 * Cancels a tree of selected CancelItems in a single command. ExecuteCommand sends the command
 * through the CSLA data portal from the client, or runs it directly elsewhere. DataPortal_Execute
 * first rejects the run if the indent's stored timestamp differs from the one loaded with the
 * list. It then repeatedly takes the next pending item, cancels the business document it stands
 * for, and marks that item and every equal item as canceled. Finally, the states of the active
 * indent are refreshed.
 */
using System;
using System.Linq;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Helpers.Commands;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;

namespace Beldelin.PromotionalOffice.Library.Models.Canceling
{
    [Serializable]
    class CancelCommand : POCommandBase<CancelCommand>
    {
        /// <summary>
        /// The tree being processed. Its Canceled flags change as items are handled.
        /// </summary>
        private readonly CancelList cancelList;

        private CancelCommand(CancelList cancelList)
        {
            Guard.IsNotNull(cancelList, "cancelList");
            this.cancelList = cancelList;
        }

        public CancelList MyCancelList
        {
            get { return cancelList; }
        }

        /// <summary>
        /// When the command runs through the data portal, this CSLA attribute wraps it in a
        /// TransactionScope. A failing cancellation then rolls back the ones already done.
        /// </summary>
        [Transactional(Csla.TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Execute()
        {
            // Holds one connection context open across the timestamp check and all cancellations.
            using (var ctx = Database.GetConnectionManager())
            {
                var getTimeStampParameter = new GetValueFromTableCommand.GetValueFromTableCommandParameter("Indent", "TIMESTAMP", "IndentId", cancelList.IndentId);
                var result = GetValueFromTableCommand.Execute(getTimeStampParameter);

                // Optimistic concurrency check: the stored row version must equal the bytes held
                // in IndentTimeStamp. If the lookup does not return exactly one row, the check is
                // skipped.
                if (result.Count == 1 && !cancelList.IndentTimeStamp.SequenceEqual((byte[])result[0]["TIMESTAMP"]))
                    throw new InvalidOperationException("IndentChangedSinceLoadCancelNotPossible");

                DoCanceling();
            }
        }

        /// <summary>
        /// The loop ends only because each handled item and its equals are marked Canceled, which
        /// makes GetNextCancelItem skip them. GetNextCancelItem returns children before their
        /// parent. GetDeeperItemIfAvailableAvailable can also switch to pending items under other
        /// copies of the same document, so those deeper items are canceled first.
        /// </summary>
        private void DoCanceling()
        {
            CancelItem toHandle;
            while ((toHandle = cancelList.GetNextCancelItem()) != null)
            {
                var deeperItem = cancelList.GetDeeperItemIfAvailableAvailable(toHandle);
                if (deeperItem != null)
                    toHandle = deeperItem;
                DoCanceling(toHandle);
                toHandle.Canceled = true;
                cancelList.SetAllEqualItemsToHasCanceled(toHandle);
            }

            // A list that is not tied to an indent has IndentId 0 and skips the refresh.
            if (cancelList.IndentId != 0)
                Indent.RefreshAllStatesFromIndent(Indent.GetActiveIndentId(cancelList.IndentId));
        }

        /// <summary>
        /// Dispatches on the document type. Any type not listed here throws
        /// NotImplementedException.
        /// </summary>
        private static void DoCanceling(CancelItem cancelItem)
        {
            switch (cancelItem.ItemType)
            {
                case PrimaryReferenceType.PackingListPosition:
                    DoCancelingReservation(cancelItem);
                    return;
                case PrimaryReferenceType.Order:
                    DoCancelingOrder(cancelItem);
                    return;
                case PrimaryReferenceType.StockReceipt:
                    DoCancelingStockReceipt(cancelItem);
                    return;
                case PrimaryReferenceType.PackingList:
                    DoCancelingPackingList(cancelItem);
                    return;
                case PrimaryReferenceType.Lieferschein:
                    DoCancelingLieferschein(cancelItem);
                    return;
                // Indent position nodes only group their children, so there is nothing to cancel for them.
                case PrimaryReferenceType.IndentPosition:
                    return;
            }
            throw new NotImplementedException("Cancel not Implemented: " + cancelItem.ItemType);
        }

        /// <summary>
        /// Reverses a reservation on the indent position identified by ItemGuid, which must be set.
        /// Example: a quantity of 5 with a correction of 2 lowers the reserved quantity by 5,
        /// raises the missing quantity by 3 and resets the correction to zero. Without betterments,
        /// the packable quantity drops by 5. Otherwise the first betterment's orderable quantity
        /// drops by 5 times its RatioToPosition.
        /// </summary>
        private static void DoCancelingReservation(CancelItem reservationCancelItem)
        {
            var item = IndentManagerPositionDataItem.GetById(reservationCancelItem.ItemGuid.Value);
            item.ArticleQuantityReservated -= reservationCancelItem.Quantity;
            item.ArticleQuantityMissing += reservationCancelItem.Quantity - item.IndentQuantityCorrection;
            item.IndentQuantityCorrection = item.IndentQuantityCorrection.CreateZero();
            if(item.ManagerBetterments.Count == 0)
            {
                item.CustomerQuantityPackable -= reservationCancelItem.Quantity;
            }
            else
            {
                var firstBettferment = item.ManagerBetterments.GetNextItemWithValueBySortNumber(1);
                firstBettferment.BettermentQuantityOrderable -= (reservationCancelItem.Quantity * firstBettferment.RatioToPosition);
            }
            item.Save();
        }

        /// <summary>
        /// An order that is already canceled counts as done. Any other NotCancelableException
        /// propagates and aborts the run.
        /// </summary>
        private static void DoCancelingOrder(CancelItem orderCancelItem)
        {
            try
            {
                Order.Cancel(orderCancelItem.ItemId.Value, true, false);
            }
            catch (NotCancelableException ex)
            {
                if (ex.Message == "AlreadyCanceled")
                    return;
                throw;
            }
        }

        /// <summary>
        /// Uses the same already-canceled tolerance as for orders.
        /// </summary>
        private static void DoCancelingStockReceipt(CancelItem stockReceiptCancelItem)
        {
            try
            {
                StockReceipt.CancelStockReceipt(stockReceiptCancelItem.ItemId.Value, true);
            }
            catch (NotCancelableException ex)
            {
                if (ex.Message == "AlreadyCanceled")
                    return;
                throw;
            }
        }

        /// <summary>
        /// Checks IsCanceled first, so a packing list reached through several tree nodes is
        /// canceled only once.
        /// </summary>
        private static void DoCancelingPackingList(CancelItem packingListCancelItem)
        {
            var item = PackingList.GetByPrimaryId(packingListCancelItem.ItemId.Value);
            if (item.IsCanceled)
                return;

            PackingList.CancelPackingList(packingListCancelItem.ItemId.Value);
        }

        /// <summary>
        /// Checks IsCanceled first, so a Lieferschein reached through several tree nodes is
        /// canceled only once.
        /// </summary>
        private static void DoCancelingLieferschein(CancelItem lieferscheinCancelItem)
        {
            var item = Lieferschein.GetByPrimaryIdOnServer(lieferscheinCancelItem.ItemId.Value);
            if (item.IsCanceled)
                return;

            Lieferschein.CancelLieferschein(lieferscheinCancelItem.ItemId.Value, false);
        }

        /// <summary>
        /// On the client, the command goes through the data portal, and a DataPortalException is
        /// replaced by its BusinessException so callers see the underlying error. Elsewhere,
        /// DataPortal_Execute runs in-process.
        /// </summary>
        public static void ExecuteCommand(CancelList cancelList)
        {
            var cmd = new CancelCommand(cancelList);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    Csla.DataPortal.Execute(cmd);
                }
                catch (Csla.DataPortalException ex)
                {
                    throw ex.BusinessException;
                }
                return;
            }
            cmd.DataPortal_Execute();
        }
    }
}
