/*
 * Loads the data for the future relay dialog of one article colour size id. Each current relay
 * becomes a selling or buying item with its current amount, price mode and price, and when a
 * planned future change exists for that relay its values are filled in as well. Planned changes
 * not tied to an existing relay, shown by RelayId 0, become extra items that carry only future
 * values. The finished object is marked as old, so only later edits count as changes for the save
 * command.
 */
using System;
using System.Globalization;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.DialogModels.FutureRelayDialog
{
    [Serializable]
    internal class FutureRelayDialogObjectCreateCommand : POCommandBase<FutureRelayDialogObjectCreateCommand>
    {
        /// <summary>
        /// Article colour size id for which relays and future changes are loaded; it is copied into
        /// the result for the save command.
        /// </summary>
        private readonly long lacsId;

        private FutureRelayDialogObject result;

        public FutureRelayDialogObjectCreateCommand(long lacsId) {
            this.lacsId = lacsId;
        }

        public FutureRelayDialogObject Result {
            get {
                return result;
            }
        }

        protected override void DataPortal_Execute() {
            result = new FutureRelayDialogObject();
            result.LacsId = lacsId;

            RelayList relayList = RelayList.GetList(lacsId);
            RelayFutureChangeList relayFutureChangeList = RelayFutureChangeList.GetListByLinkArticleColorSizeId(lacsId);

            foreach (Relay relay in relayList) {
                FutureRelayDialogRelayItem item;
                if (relay.IsSellingRelay) {
                    item = result.SellingRelays.AddNew();
                }
                else {
                    item = result.BuyingRelays.AddNew();
                }

                item.CurrentAmount = relay.AmountOfUnits;
                item.RelayId = relay.RelayId;
                item.CurrentCompletePrice = relay.IsCompletePrice;
                // Invariant culture keeps a decimal point regardless of the user's settings, so
                // 12.5 becomes "12.5".
                item.CurrentPrice = relay.Price.ToString(CultureInfo.InvariantCulture);

                // Null when no future change exists for this relay, in which case the item keeps
                // only current values.
                RelayFutureChangeItem futureRelay = relayFutureChangeList.GetItemByRelayId(relay.RelayId);
                if (futureRelay != null) {
                    FillFutureRelayDialogRelayItem(item, futureRelay);
                }
            }

            foreach (RelayFutureChangeItem item in relayFutureChangeList) {
                // RelayId 0 marks a planned new relay; items with an id were already handled in
                // the loop above.
                if(item.RelayId == 0) {
                    FutureRelayDialogRelayItem newItem;
                    if (item.IsSellingRelay) {
                        newItem = result.SellingRelays.AddNew();
                    }
                    else {
                        newItem = result.BuyingRelays.AddNew();
                    }

                    FillFutureRelayDialogRelayItem(newItem, item);
                }
            }

            // Marks the dialog object as existing and unchanged, so it is not treated as new when
            // it is saved.
            result.MarkAsOld();
        }

        /// <summary>
        /// FutureRelayId links the item back to its change record, which the save command uses to
        /// update or remove it instead of creating a new one.
        /// </summary>
        private static void FillFutureRelayDialogRelayItem(FutureRelayDialogRelayItem dialogRelayItem, RelayFutureChangeItem futureChangeItem) {
            dialogRelayItem.FutureAmount = futureChangeItem.Quantity;
            dialogRelayItem.FutureCompletePrice = futureChangeItem.IsCompletePrice;
            dialogRelayItem.FuturePrice = futureChangeItem.Price;
            dialogRelayItem.FutureRelayId = futureChangeItem.PrimaryId;
            dialogRelayItem.ToDelete = futureChangeItem.DeletedRelay;
            dialogRelayItem.ChangeDate = futureChangeItem.DateActivate;
        }
    }
}
