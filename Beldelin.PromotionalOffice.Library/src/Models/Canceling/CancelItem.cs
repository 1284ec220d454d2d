/*
 * Represents one node in a tree of cancelable documents, each node holding a CancelList of child
 * nodes. The Cancel flag is the user's selection: checking a node checks all its children, and
 * unchecking it clears only its direct-dispatch children. Child changes flow back up through
 * OnChildChanged. Cancelable is false when the node or any descendant is locked. CancelCommand
 * walks the tree with GetNextCancelItem, which returns selected, uncanceled nodes children first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Csla.Core;

namespace Beldelin.PromotionalOffice.Library.Models.Canceling
{
    [Serializable]
    [Bindable(true, BindingDirection.TwoWay)]
    public class CancelItem : DisposableBusinessBase<CancelItem>
    {
        /// <summary>
        /// The node's own lock flag. The effective value in Cancelable also checks all descendants.
        /// </summary>
        private bool cancelable = true;
        private bool isDirectDispatch;
        private string target = string.Empty;
        private string targetNumber = string.Empty;
        /// <summary>
        /// Registered as a CSLA child, so changes in the list raise OnChildChanged here.
        /// </summary>
        private static readonly PropertyInfo<CancelList> ChildProperty = RegisterProperty<CancelList>(p => p.Child, RelationshipTypes.Child);
        private static readonly PropertyInfo<bool> CancelProperty = RegisterProperty<bool>(p => p.Cancel);

        public long Id { get; set; }

        public long ParentId { get; set; }

        public string Name { get; set; }

        public string Target
        {
            get { return target; }
            set
            {
                if (value == null)
                    value = string.Empty;
                target = value;
            }
        }

        public CancelList Child
        {
            get { return GetProperty(ChildProperty); }
        }

        /// <summary>
        /// Returns early when the value is unchanged. This also stops endless ping-pong between
        /// items linked through innerItem_PropertyChanged, because the echoed set on the first item
        /// finds the value already stored.
        /// </summary>
        public bool Cancel
        {
            get { return GetProperty(CancelProperty); }
            set
            {
                if (Cancel.Equals(value)) return;
                // A node with any locked descendant can be neither selected nor deselected.
                if (!Cancelable) return;
                if (value)
                {
                    foreach (var item in Child)
                    {
                        item.Cancel = true;
                    }
                }
                else
                {
                    // Clearing the selection clears only direct-dispatch children. Other children
                    // stay selected.
                    foreach (var item in Child)
                    {
                        if (item.IsDirectDispatch)
                            item.Cancel = false;
                    }
                }

                SetProperty(CancelProperty, value);
            }
        }

        /// <summary>
        /// Recursive: false when this node's flag or any descendant's Cancelable is false. A node
        /// without children returns its own flag.
        /// </summary>
        public bool Cancelable
        {
            get
            {
                if (!cancelable)
                    return cancelable;

                foreach (var child in Child)
                {
                    if (!child.Cancelable)
                        return false;
                }
                return true;
            }
            set { cancelable = value; }
        }

        /// <summary>
        /// Set once the document has been processed. GetNextCancelItem then skips this node.
        /// </summary>
        public bool Canceled { get; set; }

        public PrimaryReferenceType ItemType { get; set; }

        public long? ItemId { get; set; }

        public long HandleLacs { get; set; }

        public long Lacs { get; set; }

        public bool IsDirectDispatch
        {
            get { return isDirectDispatch; }
            set { isDirectDispatch = value; }
        }

        /// <summary>
        /// Any type other than stock receipt, order or Lieferschein, including packing lists, maps
        /// to 0.
        /// </summary>
        public int ImageIndex
        {
            get
            {
                switch (ItemType)
                {
                    case PrimaryReferenceType.StockReceipt:
                        return 2;
                    case PrimaryReferenceType.Order:
                        return 3;
                    case PrimaryReferenceType.Lieferschein:
                        return 1;
                }
                return 0;
            }
        }

        public string TargetNumber
        {
            get { return targetNumber; }
            set
            {
                if (value == null)
                    value = string.Empty;
                targetNumber = value;
            }
        }

        public Quantity Quantity { get; set; }

        public Guid? ItemGuid { get; set; }

        #region Factory Methods

        private CancelItem()
        { }

        /// <summary>
        /// Starts with type None, an empty child list and a new process-wide Id.
        /// </summary>
        protected override void Child_Create()
        {
            ItemType = PrimaryReferenceType.None;
            LoadProperty(ChildProperty, CancelList.CreateList());
            Name = string.Empty;
            CreateUniqueId();
            base.Child_Create();
        }

        #endregion

        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            if (e.PropertyChangedArgs != null)
            {
                // Validity and dirtiness notifications from children are dropped so they go no
                // further up.
                var ignorePropertys = new List<string>() { "IsSelfValid", "IsValid", "IsSavable", "IsNew", "IsSelfDirty", "IsDirty" };
                if (ignorePropertys.Contains(e.PropertyChangedArgs.PropertyName))
                    return;
            }
            base.OnChildChanged(e);
            if (e.ListChangedArgs != null)
                child_ListChanged(e.ListChangedArgs);
        }

        /// <summary>
        /// Keeps the parent's selection in step with its children. Unchecking any child unchecks
        /// this node, and checking a direct-dispatch child checks this node, which then checks all
        /// its children. Other checked children leave this node unchanged.
        /// </summary>
        private void child_ListChanged(ListChangedEventArgs e)
        {
            if (e.PropertyDescriptor == null)
                return;
            if (e.PropertyDescriptor.Name == "Cancel")
            {
                // NewIndex is the changed child's index within Child.
                var item = Child[e.NewIndex];
                if (item.Cancel == false)
                {
                    Cancel = false;
                }
                else if (item.Cancel && item.IsDirectDispatch)
                {
                    Cancel = true;
                }
            }
        }

        /// <summary>
        /// Shared by all CancelItems in the process. Ids are unique only within the process and
        /// start at 1.
        /// </summary>
        private static long lastInsertedId;

        private void CreateUniqueId()
        {
            lastInsertedId++;
            Id = lastInsertedId;
        }

        /// <summary>
        /// Handler wired by CancelList.BindAllEvents. It copies the Cancel value of a linked item,
        /// so equal documents in different branches stay selected together.
        /// </summary>
        internal void innerItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Cancel")
            {
                var curItem = sender as CancelItem;
                if (curItem != null)
                    Cancel = curItem.Cancel;
            }
        }

        /// <summary>
        /// Depth-first: the first pending descendant wins. This node is returned only when none of
        /// its descendants is pending and it is itself selected, cancelable and not yet canceled.
        /// </summary>
        public CancelItem GetNextCancelItem()
        {
            var item = Child.GetNextCancelItem();
            if (item == null && Cancel && Cancelable && !Canceled)
            {
                item = this;
            }
            return item;
        }

        /// <summary>
        /// Uses the generated Id as the CSLA identity, so two nodes for the same document remain
        /// distinct.
        /// </summary>
        protected override object GetIdValue()
        {
            return Id;
        }

        /// <summary>
        /// Searches this node, then its subtree. Returns null when the Id is absent.
        /// </summary>
        internal CancelItem GetItem(long id)
        {
            if (Id == id)
                return this;

            return Child.GetItem(id);
        }

        public static CancelItem Create()
        {
            return DataPortal.CreateChild<CancelItem>();
        }
    }
}
