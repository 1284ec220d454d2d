/*
 * Models a quick quantity-change dialog for one indent: a root object owns a lazily created list
 * of position items. When a production-article item's ChangedQuantity changes, the root pushes a
 * derived quantity down to every item whose BelongsToPosition points at it, recursing through
 * descendants. MarkAsOld resets the state of the positions and, only when no quantity differs, of
 * the root, then rechecks rules.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.Common.Utils;

namespace Beldelin.PromotionalOffice.Library.DialogModels.QuickChangeIndentQuantityDialog
{
    [Serializable]
    public class QuickChangeIndentQuantityDialogObject : BusinessBase<QuickChangeIndentQuantityDialogObject>
    {
        private static readonly PropertyInfo<QuickChangeIndentQuantityDialogPositionList> PositionsProperty = RegisterProperty<QuickChangeIndentQuantityDialogPositionList>(p => p.Positions);
        public QuickChangeIndentQuantityDialogPositionList Positions
        {
            get
            {
                // Creates the list on first read; LoadProperty stores it without marking the root
                // dirty.
                if (!FieldManager.FieldExists(PositionsProperty))
                {
                    LoadProperty(PositionsProperty, new QuickChangeIndentQuantityDialogPositionList());
                }
                return GetProperty(PositionsProperty);
            }
        }

        /// <summary>
        /// Re-declared only to add binding attributes so the UI can bind to IsDirty; the value is
        /// the base one.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Bindable(true)]
        public override bool IsDirty
        {
            get
            {
                return base.IsDirty;
            }
        }

        protected override void OnChildChanged(Csla.Core.ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);

            var item = e.ChildObject as QuickChangeIndentQuantityDialogPositionItem;

            if (item != null && item.IsProductionArticle)
            {
                // Matched by name string, so a rename of ChangedQuantity would silently stop the
                // propagation.
                if (e.PropertyChangedArgs.PropertyName == "ChangedQuantity")
                {
                    ApplyQuantityToAllChildsOf(item.IndentPositionId, item.ChangedQuantity);
                }
            }
        }

        private void ApplyQuantityToAllChildsOf(long indentPositionId, Quantity quantity)
        {
            foreach (var item in this.Positions)
            {
                if (item.BelongsToPosition == indentPositionId)
                {
                    // The child's new value is derived from the parent's quantity by the item
                    // class, not copied.
                    var newQuantity = QuickChangeIndentQuantityDialogPositionItem.GetChildQuantityForParentQuantity(item, quantity);
                    item.ChangedQuantity = newQuantity;

                    // Descends to grandchildren using the value just set, so depth follows the
                    // nesting; it relies on BelongsToPosition links forming no cycle.
                    ApplyQuantityToAllChildsOf(item.IndentPositionId, item.ChangedQuantity);
                }
            }
        }

        private static readonly PropertyInfo<long> IndentIdProperty = RegisterProperty<long>(p => p.IndentId);
        public long IndentId
        {
            get { return GetProperty(IndentIdProperty); }
            set { SetProperty(IndentIdProperty, value); }
        }

        public void MarkAsOld()
        {
            // If any position has a nonzero QuantityDifference, say 5, the root stays new and
            // dirty; every position is still marked old below.
            bool hasDifference = false;
            foreach (var position in Positions)
            {
                if (position.QuantityDifference.Amount != 0)
                {
                    hasDifference = true;
                    break;
                }
            }

            if (!hasDifference)
                this.MarkOld();

            foreach (var position in Positions)
            {
                position.MarkAsOld();
            }

            BusinessRules.CheckRules();
        }
    }

    [Serializable]
    public class QuickChangeIndentQuantityDialogPositionList : BusinessBindingListBase<QuickChangeIndentQuantityDialogPositionList, QuickChangeIndentQuantityDialogPositionItem>
    {
        public QuickChangeIndentQuantityDialogPositionItem GetByIndentPositionId(long indentPositionId)
        {
            foreach (var position in this)
            {
                if (position.IndentPositionId == indentPositionId)
                {
                    return position;
                }
            }
            // Unlike the lookups on the processing dialog's position list, a missing id throws
            // instead of returning null.
            throw new ArgumentOutOfRangeException($"indentPositionId not found with Id: {indentPositionId}");
        }
    }
}
