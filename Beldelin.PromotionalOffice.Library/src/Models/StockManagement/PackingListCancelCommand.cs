/*
 * Cancels a packing list that has no Lieferschein, is not yet cancelled and has no open order. For
 * order-less lists, it reverses the indent manager quantities of each position, then cancels every
 * stock receipt collection recorded as done automatically. Execute dispatches through the data
 * portal on the client and runs in place otherwise, unwrapping the business exception.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.Library.SearchModels.Order;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable]
    internal class PackingListCancelCommand : CommandBase<PackingListCancelCommand>
    {
        private readonly long _packingListId;

        private PackingListCancelCommand(long packingListId)
        {
            _packingListId = packingListId;
        }

        [Transactional(TransactionalTypes.Manual)]
        protected override void DataPortal_Execute()
        {
            using (var cmgr = Database.GetConnectionManager())
            {
                var packingList = PackingList.GetByPrimaryId(_packingListId);

                // A loaded list whose PrimaryId differs from the requested id counts as
                // non-existent.
                if (_packingListId != packingList.PrimaryId)
                    throw new System.ArgumentException("PackinglistNotExist");

                // A list stays blocked until its Lieferschein is cancelled, which resets
                // LieferscheinId to 0.
                if (packingList.LieferscheinId != 0)
                    throw new NotCancelableException("LieferscheinExists");

                if (packingList.IsCanceled)
                    throw new NotCancelableException("AlreadyCanceled");

                // An order-linked list may be cancelled only when that order's search result
                // reports it as cancelled.
                if (packingList.OrderId != 0)
                {
                    var searchResultItem = OrderSearchResultItem.GetByOrderIdOnServer(packingList.OrderId);
                    if (!searchResultItem.IsCanceled)
                        throw new NotCancelableException("OpenOrderExists");
                }

                packingList.MarkForCanceling();
                packingList.Save();

                foreach (var pkli in packingList.PackingListPositions)
                {
                    var pkdl = IndentManagerPositionDataItem.GetByIndentPositionId(pkli.IndentPositionId);
                    // Only order-less lists adjust quantities. For example, IndentDeliveryQuantity
                    // 8 and RemovalQuantity 10 give packable +8 and deliverable −10, and qd is 2,
                    // so reserved and the correction each drop by 2.
                    if (packingList.OrderId == 0)
                    {
                        pkdl.CustomerQuantityPackable += pkli.IndentDeliveryQuantity;
                        pkdl.CustomerQuantityDeliverable -= pkli.RemovalQuantity;
                        var qd = pkli.RemovalQuantity - pkli.IndentDeliveryQuantity;
                        pkdl.ArticleQuantityReservated -= qd;
                        pkdl.IndentQuantityCorrection -= qd;
                        pkdl.Save();
                    }

                    pkdl.Save();
                }

                // Runs after the positions are processed and covers each id in
                // AutomaticalyDoneStockReceiptCollectionIds.
                foreach (var id in packingList.AutomaticalyDoneStockReceiptCollectionIds)
                {
                    StockReceiptCollection.CancelStockReceiptCollection(id);
                }
            }
        }

        public static void Execute(long packingListId)
        {
            var cmd = new PackingListCancelCommand(packingListId);

            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    DataPortal.Execute(cmd);
                }
                catch (DataPortalException e)
                {
                    throw e.BusinessException;
                }
            }
            else
                cmd.DataPortal_Execute();
        }
    }
}
