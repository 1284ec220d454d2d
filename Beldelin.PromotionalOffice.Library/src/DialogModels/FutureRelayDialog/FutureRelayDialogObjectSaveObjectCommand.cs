/*
 * Writes the edits of the future relay dialog back to the planned relay changes of its article
 * colour size id. The change list is loaded fresh, the changed selling items and then the changed
 * buying items are applied to it, and the list is saved once at the end. An item with an existing
 * change record is updated, or removed when its change date is DateTime.MinValue; an item without
 * one gets a new record unless its date is MinValue.
 */
using System;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.DialogModels.FutureRelayDialog
{
    [Serializable]
    internal class FutureRelayDialogObjectSaveObjectCommand : POCommandBase<FutureRelayDialogObjectSaveObjectCommand>
    {
        private readonly FutureRelayDialogObject dialogObject;

        /// <summary>
        /// Loaded in DataPortal_Execute and shared by both UpdateRelays calls, so all edits go into
        /// one Save.
        /// </summary>
        private RelayFutureChangeList relayFutureChangeList;

        public FutureRelayDialogObjectSaveObjectCommand(FutureRelayDialogObject dialogObject) {
            this.dialogObject = dialogObject;
        }

        protected override void DataPortal_Execute() {
            relayFutureChangeList = RelayFutureChangeList.GetListByLinkArticleColorSizeId(dialogObject.LacsId);

            UpdateRelays(dialogObject.SellingRelays, true);
            UpdateRelays(dialogObject.BuyingRelays, false);

            relayFutureChangeList.Save();
        }

        /// <summary>
        /// The flag is written to every touched record, so an item's list decides whether its
        /// change counts as selling or buying.
        /// </summary>
        private void UpdateRelays(FutureRelayDialogRelayList relays, bool isSelleingRelay) {
            foreach (FutureRelayDialogRelayItem relay in relays) {
                // Unchanged items are skipped, so records the user did not touch are not written.
                if (relay.IsDirty == false)
                    continue;

                RelayFutureChangeItem item;
                if (relay.FutureRelayId > 0) {
                    item = relayFutureChangeList.GetItem(relay.FutureRelayId);

                    // A cleared change date means the planned change is withdrawn; the record is
                    // removed and no fields are copied.
                    if(relay.ChangeDate == DateTime.MinValue) {
                        relayFutureChangeList.Remove(item);
                        continue;
                    }
                }
                else {
                    // A new item without a date has nothing to plan, so no record is created.
                    if(relay.ChangeDate == DateTime.MinValue)
                        continue;

                    item = relayFutureChangeList.AddNew();

                    // Only items based on an existing relay are linked to it; planned new relays
                    // keep the record's default relay id.
                    if (relay.RelayId > 0)
                        item.RelayId = relay.RelayId;
                }

                item.DateActivate = relay.ChangeDate;
                item.DeletedRelay = relay.ToDelete;
                item.Quantity = relay.FutureAmount;
                item.IsCompletePrice = relay.FutureCompletePrice;
                item.Price = relay.FuturePrice;
                item.IsSellingRelay = isSelleingRelay;
                // Every touched record takes the currency of the loaded list.
                item.DBCurrencyId = relayFutureChangeList.CurrencyId;
            }
        }
    }
}
