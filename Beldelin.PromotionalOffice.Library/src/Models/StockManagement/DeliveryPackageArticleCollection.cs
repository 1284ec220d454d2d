/*
 * Keeps the editable article lines of a delivery package, with lookup and bulk renumbering by
 * LieferscheinPositionId. The parent must be a DeliveryPackageItem, whose id OwnerId reports. When
 * a child change arrives with list-change arguments, an item whose quantity amount has become zero
 * is removed from the list.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable]
    public class DeliveryPackageArticleCollection : DisposableBusinessListBase<DeliveryPackageArticleCollection, DeliveryPackageArticleItem>
    {
        /// <summary>
        /// Throws InvalidCastException if the parent is some other type and NullReferenceException
        /// when no parent is set.
        /// </summary>
        public long OwnerId { get { return ((DeliveryPackageItem)Parent).DeliveryPackageId; } }

        /// <summary>
        /// Backs data binding's AddNew: the new item is appended before it is returned, so the
        /// binding finds it already in the list.
        /// </summary>
        protected override object AddNewCore()
        {
            var newObject = DeliveryPackageArticleItem.CreateNewObject();
            
            this.Add(newObject);
            return newObject;
        }

        public static DeliveryPackageArticleCollection Create()
        {
            return DataPortal.CreateChild<DeliveryPackageArticleCollection>();
        }

        /// <summary>
        /// Every item holding oldId is renumbered, not just the first; items with other ids are
        /// left unchanged.
        /// </summary>
        internal void ChangeLieferscheinIds(long oldId, long newId)
        {
            foreach (var item in this)
            {
                if (item.LieferscheinPositionId == oldId)
                {
                    item.LieferscheinPositionId = newId;
                }
            }
        }

        protected override void OnChildChanged(Csla.Core.ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);

            // Only changes that carry list-change arguments reach the zero-quantity check below.
            if (e.ListChangedArgs != null)
            {
                this.OnListChanged(e.ListChangedArgs);
            }
        }

        private void OnListChanged(System.ComponentModel.ListChangedEventArgs e)
        {
            if (e.ListChangedType == System.ComponentModel.ListChangedType.ItemChanged)
            {
                // Example: an ItemChanged report for index 2 after its quantity amount drops to 0
                // removes that item, and later items shift down one index.
                if (this[e.NewIndex].Quantity.Amount == 0)
                {
                    this.RemoveAt(e.NewIndex);
                }
            }
        }

        /// <summary>
        /// Returns the first match in list order, or null when no item matches.
        /// </summary>
        public DeliveryPackageArticleItem GetByLieferscheinPositionId(long lieferscheinPositionId)
        {
            foreach(var item in this){
                if (item.LieferscheinPositionId == lieferscheinPositionId)
                {
                    return item;
                }
            }

            return null;
        }
    }
}
