/*
 * Holds the root level of the cancel tree, and through each CancelItem's Child every level below,
 * with helpers that search the whole tree recursively. CreateList builds a filled tree for an
 * indent, and ProcessCanceling hands that tree to CancelCommand. BindAllEvents links nodes so that
 * a Cancel change on one is copied to its partner. The walk and marking helpers let CancelCommand
 * find pending nodes and flag processed ones across every copy of a document.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;

namespace Beldelin.PromotionalOffice.Library.Models.Canceling
{
    [Serializable]
    public partial class CancelList : DisposableBusinessListBase<CancelList, CancelItem>
    {
        /// <summary>
        /// Pairs of node Ids (sender key, linked node value) that BindAllEvents joins in both
        /// directions. A SortedList holds each key only once.
        /// </summary>
        private readonly SortedList<long, long> itemsTobindList = new SortedList<long, long>();

        private CancelList() { }

        internal SortedList<long, long> ItemsTobindList
        {
            get { return itemsTobindList; }
        }


        /// <summary>
        /// Zero when the list is not tied to an indent. CancelCommand then skips the final indent
        /// state refresh.
        /// </summary>
        public long IndentId { get; set; }

        /// <summary>
        /// Row version of the indent as loaded. CancelCommand compares it before anything is
        /// canceled.
        /// </summary>
        public byte[] IndentTimeStamp { get; set; }

        public static CancelList CreateList(long indentId)
        {
            return CancelListCreateCommand.Execute(indentId);
        }

        public static void ProcessCanceling(CancelList list)
        {
            CancelCommand.ExecuteCommand(list);
        }

        /// <summary>
        /// Each side of a stored pair receives the other's handler, so a Cancel change on either
        /// one is copied to the other.
        /// </summary>
        internal void BindAllEvents()
        {
            var list = GetTreeView() as BindingList<CancelItem>;
            if (list == null)
                return;

            foreach (var iTB in itemsTobindList)
            {
                var sender = GetItem(iTB.Key);
                var current = GetItem(iTB.Value);
                sender.PropertyChanged += current.innerItem_PropertyChanged;
                current.PropertyChanged += sender.innerItem_PropertyChanged;
            }

            // Links every pair of distinct nodes for the same document, meaning the same type,
            // ItemId and ItemGuid. The nested loops visit each pair in both orders, so links run
            // both ways. Removing before adding keeps a single subscription when BindAllEvents
            // runs more than once.
            foreach (var first in list)
            {
                foreach (var second in list)
                {
                    if (first.ItemType == second.ItemType
                        && first.ItemId == second.ItemId
                        && first.ItemGuid == second.ItemGuid
                        && first.Id != second.Id)
                    {
                        second.PropertyChanged -= first.innerItem_PropertyChanged;
                        second.PropertyChanged += first.innerItem_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first match found in the root nodes' subtrees, or null.
        /// </summary>
        internal CancelItem GetItem(long id)
        {
            CancelItem result = null;
            foreach (CancelItem da in this)
            {
                result = da.GetItem(id);
                if (result != null)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Flattens the tree in pre-order, with each node directly followed by its descendants. The
        /// list is new, but its items are the tree's own objects.
        /// </summary>
        public IBindingList GetTreeView()
        {
            var result = new BindingList<CancelItem>();
            foreach (CancelItem da in this)
            {
                result.Add(da);
                AddChildTobindingList(result, da);
            }
            return result;
        }

        private static void AddChildTobindingList(BindingList<CancelItem> result, CancelItem cancelItem)
        {
            foreach (CancelItem child in cancelItem.Child)
            {
                result.Add(child);
                AddChildTobindingList(result, child);
            }
        }

        /// <summary>
        /// Returns the first pending node of the first root that has one, children before parents.
        /// </summary>
        public CancelItem GetNextCancelItem()
        {
            foreach (var item in this)
            {
                var retVal = item.GetNextCancelItem();
                if (retVal != null)
                    return retVal;
            }

            return null;
        }

        /// <summary>
        /// Walks the flattened tree. Nodes that are locked through a descendant keep their value,
        /// because the Cancel setter ignores them.
        /// </summary>
        public void SetAllElemtsToCancelValue(bool cancel)
        {
            var bindingList = GetTreeView();
            foreach (CancelItem item in bindingList)
            {
                if (item.Cancel != cancel)
                    item.Cancel = cancel;
            }
        }

        /// <summary>
        /// For each node of the same type and ItemId as cancelItem, looks for a pending node in its
        /// subtree that is not itself a copy of that document. Other nodes are searched recursively
        /// through their children. The search stops at the first hit.
        /// </summary>
        private CancelItem CheckIfDeeperItemsAvailable(CancelItem cancelItem)
        {
            CancelItem result = null;
            foreach (var item in this)
            {
                if (item.ItemType == cancelItem.ItemType
                    && item.ItemId == cancelItem.ItemId)
                {
                    result = item.GetNextCancelItem();
                    if (result != null && result.ItemType == cancelItem.ItemType && result.ItemId == cancelItem.ItemId)
                        result = null;
                }
                else
                {
                    result = item.Child.CheckIfDeeperItemsAvailable(cancelItem);
                }

                if (result != null)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Repeats the search from each found node until nothing deeper is pending. Example: an
        /// order appears under two parents, and only one copy has a pending stock receipt beneath
        /// it. Starting from the other copy, the receipt is returned so it is canceled first. With
        /// nothing deeper, cancelItem itself is returned.
        /// </summary>
        public CancelItem GetDeeperItemIfAvailableAvailable(CancelItem cancelItem)
        {
            CancelItem current = cancelItem;
            CancelItem deepest;
            do
            {
                deepest = current;
                current = null;
                current = CheckIfDeeperItemsAvailable(deepest);
            } while (current != null);
            return deepest;
        }

        /// <summary>
        /// Marks every copy across the tree, so CancelCommand never cancels the same document
        /// twice.
        /// </summary>
        public void SetAllEqualItemsToHasCanceled(CancelItem cancelItem)
        {
            foreach (var item in this)
            {
                if (item.ItemType == cancelItem.ItemType
                    && item.ItemId == cancelItem.ItemId
                    && item.ItemGuid == cancelItem.ItemGuid)
                {
                    item.Canceled = true;
                }
                item.Child.SetAllEqualItemsToHasCanceled(cancelItem);
            }
        }
    }
}
