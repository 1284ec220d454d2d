/*
 * Cancels a Lieferschein and rolls back everything it caused: after validating it, the code marks
 * and saves it, reopens and detaches its packing list, books each packed storage-area quantity
 * back through StockChangingCommand, and then restores the indent manager quantities position by
 * position. Execute is the entry point. On the client it goes through the data portal and rethrows
 * the wrapped business exception; elsewhere it runs DataPortal_Execute in place. The invoice and
 * already-canceled checks always apply, while forceCancel skips only the direct-dispatch, export
 * and tracking-number checks. The indent state is refreshed at the end. Without the pack module
 * right, an order-less packing list is cancelled as well.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.RightsManagement;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Commands.IndentManagement;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable]
    public class LieferscheinCancelCommand : CommandBase<LieferscheinCancelCommand>
    {
        /// <summary>
        /// Id of the Lieferschein to cancel; it is compared with the loaded object's PrimaryId to
        /// detect a missing record.
        /// </summary>
        private readonly long _lieferscheinId;
        /// <summary>
        /// When true, skips the direct-dispatch, export and tracking checks, but never the invoice
        /// or already-canceled checks.
        /// </summary>
        private readonly bool _forceCancel;

        /// <summary>
        /// Private, so instances are only created through the static Execute below.
        /// </summary>
        private LieferscheinCancelCommand(long lieferscheinId, bool forceCancel)
        {
            _lieferscheinId = lieferscheinId;
            _forceCancel = forceCancel;
        }

        /// <summary>
        /// Manual tells CSLA not to start a transaction of its own around this method.
        /// </summary>
        [Transactional(TransactionalTypes.Manual)]
        protected override void DataPortal_Execute()
        {
            using (var cmgr = Database.GetConnectionManager())
            {
                var liefersch = Lieferschein.GetByPrimaryIdOnServer(_lieferscheinId);

                // A loaded object whose PrimaryId differs from the requested id is treated as a
                // Lieferschein that does not exist.
                if (_lieferscheinId != liefersch.PrimaryId)
                    throw new System.ArgumentException("LieferscheinNotExist");

                // An invoiced Lieferschein cannot be cancelled, even with forceCancel.
                if (liefersch.InvoiceId != 0)
                    throw new NotCancelableException("InvoiceExists");

                if (liefersch.IsCanceled)
                    throw new NotCancelableException("AlreadyCanceled");

                // The checks run in a fixed order, so the first matching reason wins: direct
                // dispatch, then export, then tracking number.
                if (!_forceCancel)
                {
                    // Nicht stornierbare Einträge
                    if (liefersch.PostPrimaryReferenceType != PrimaryReferenceType.StorageLocation &&
                        liefersch.DispatchPrimaryReferenceType != PrimaryReferenceType.Supplier)
                    {
                        // A direct dispatch means the posting side is not a storage location and
                        // the dispatch side is not a supplier.
                        throw new NotCancelableException("DirectDispatchNotCancelable");
                    }

                    // Once exported, every path throws, so an exported Lieferschein can only be
                    // cancelled with forceCancel; a tracking number on the package list or on the
                    // Lieferschein itself only chooses the message.
                    if (!liefersch.ExportDate.IsEmpty)
                    {
                        if (liefersch.PackageList.HasTrackingNumber || !string.IsNullOrEmpty(liefersch.TrackingNumber))
                            throw new NotCancelableException("DeliveryNoteExportedWithTrackingNumber");

                        throw new NotCancelableException("DeliveryNoteExportedWithoutTrackingNumber");
                    }

                    // A Lieferschein that has not been exported is still blocked if either source
                    // carries a tracking number.
                    if (liefersch.PackageList.HasTrackingNumber || !string.IsNullOrEmpty(liefersch.TrackingNumber))
                        throw new NotCancelableException("DeliveryNoteNotExportedWithTrackingNumber");
                }

                // The Lieferschein is marked and saved before the packing list, stock or indent
                // data are touched.
                liefersch.MarkForCanceling();
                liefersch.Save();

                var ipl = PackingList.GetByPrimaryId(liefersch.PackingListId);

                // Setting LieferscheinId to 0 detaches the list, so PackingListCancelCommand's
                // LieferscheinExists check no longer blocks a later cancellation of it.
                ipl.MarkForOpening();
                ipl.LieferscheinId = 0;
                ipl.Save();

                // Non-null only when the packing list belongs to an order; it just selects the
                // branch below, and the order is loaded again there for its positions.
                Order materialprovider = null;
                if (ipl.OrderId != 0)
                    materialprovider = Order.GetByPrimaryIdOnServer(ipl.OrderId);

                foreach (var il in ipl.PackingListPositions)
                {
                    // Taken before the loops because the order branch may cap this local copy.
                    var deliveryQuantity = il.DeliveryQuantity;
                    foreach (var iplT in il.StorageAreaPackingListPositions)
                    {
                        // Zero quantities are skipped, so empty storage areas get no stock
                        // booking.
                        if (iplT.Quantity.Amount != 0)
                        {
                            try
                            {
                                // Each storage-area quantity is booked with reference type
                                // Lieferschein, this id and the description "Cancelation".
                                StockChangingCommand.Execute(ipl.StorageLocationId, iplT.StorageAreaId, il.LinkArticleColorSizeId,
                                       PrimaryReferenceType.Lieferschein,
                                       _lieferscheinId, "Cancelation", iplT.Quantity, il.HandleLacs);
                            }
                            catch (System.InvalidOperationException e)
                            {
                                // InvalidOperationException from the stock booking, such as
                                // StorageAreaOccupied, is surfaced as NotCancelableException with
                                // the same message; other exceptions propagate unchanged.
                                throw new NotCancelableException(e.Message);
                            }
                        }
                    }
                    
                        var imp = IndentManagerPositionDataItem.GetByIndentPositionId(il.IndentPositionId);
                        // Without an order, for example with delivery 5, deliverable goes up by 5
                        // and delivered goes down by 5. The reserved quantity grows only when the
                        // item has no manager betterments.
                        if (materialprovider == null)
                        {
                            imp.CustomerQuantityDeliverable += deliveryQuantity;
                            imp.CustomerQuantityDelivered -= deliveryQuantity;
                            if (imp.ManagerBetterments.Count == 0)
                                imp.ArticleQuantityReservated += deliveryQuantity;
                        }
                        else
                        {
                            // Uses the first reservation of the order position for this indent
                            // position; for example, ordered 3 against delivery 5 caps
                            // deliveryQuantity at 3.
                            var order = POSwitchBase<Order>.GetByPrimaryId(ipl.OrderId);
                            var orderPosition = order.OrderPositions.GetItemByIndentPositionId(il.IndentPositionId);
                            var orderPositionReservation = orderPosition.OrderPositionReservations[0];
                            if (orderPositionReservation.OrderedQuantity < deliveryQuantity)
                                deliveryQuantity = orderPositionReservation.OrderedQuantity;

                            // In this branch, the reservation condition is the packing list
                            // position's betterments, not the manager betterments.
                            if (il.PackingListBetterments.Count == 0)
                                imp.ArticleQuantityReservated += deliveryQuantity;

                            // Value requires the reservation to carry a betterment data id. With a
                            // capped quantity of 3 and a ratio of 2, the not-delivered betterment
                            // quantity grows by 6.
                            var idmbd = imp.ManagerBetterments.GetByDataId(orderPositionReservation.IndentManagerBettermentDataId.Value);
                            Quantity bettermentQuantity = deliveryQuantity * idmbd.RatioToPosition;
                            idmbd.BettermentQuantityNotDelivered = Quantity.SaveSum(idmbd.BettermentQuantityNotDelivered, bettermentQuantity);
                        }

                        // Uses the uncapped DeliveryQuantity. For example, removal 10 and delivery
                        // 8 give a difference of 2, which is added to deliverable, to the
                        // correction and, without packing list betterments, to reserved.
                        if (il.RemovalQuantity != il.DeliveryQuantity)
                        {
                            var diffQuantity = il.RemovalQuantity - il.DeliveryQuantity;
                            imp.CustomerQuantityDeliverable += diffQuantity;
                            imp.IndentQuantityCorrection += diffQuantity;
                            if (il.PackingListBetterments.Count == 0)
                                imp.ArticleQuantityReservated += diffQuantity;
                        }
                        // Saved once per position, after both branches and the difference step
                        // have been applied.
                        imp.Save();
                    
                }

                // Runs once after all positions are processed, so the indent state reflects every
                // change above.
                IndentRefreshStateCommand.Execute(ipl.IndentId);

                //Packliste löschen, wenn Kommissionieren nicht gemacht wird (ansonsten gibts Datenleichen, da Verträgungswert im Hauptauftrag immer noch erhöht ist)
                if (
                    !PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.UsePackPackingListModule)
                    && ipl.OrderId == 0)
                {
                    PackingList.CancelPackingList(ipl.PrimaryId);
                }
            }
        }

        /// <summary>
        /// Entry point used by callers, including other commands.
        /// </summary>
        public static void Execute(long lieferscheinId, bool forceCancel)
        {
            var cmd = new LieferscheinCancelCommand(lieferscheinId, forceCancel);

            // On the client the command travels through the data portal, and callers receive the
            // inner business exception instead of DataPortalException.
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
