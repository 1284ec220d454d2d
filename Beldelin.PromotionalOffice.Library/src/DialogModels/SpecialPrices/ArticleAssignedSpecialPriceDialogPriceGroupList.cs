/*
 * Holds the price group items of one color/size item as a CSLA child list. New entries come from
 * the item's CreateNew, lookup is by sign id, and GetParent exposes the owning color/size item
 * that the items use to reach article relays.
 */
using System;
using Csla.Core;
using Csla;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Extensions;
using Beldelin.PromotionalOffice.Library.DialogModels;
using Beldelin.PromotionalOffice.Library.Models;

namespace Beldelin.PromotionalOffice.Library.DialogModels.SpecialPrices
{
    [Serializable]
    public class ArticleAssignedSpecialPriceDialogPriceGroupList : DisposableBusinessListBase<ArticleAssignedSpecialPriceDialogPriceGroupList, ArticleAssignedSpecialPriceDialogPriceGroupItem>
    {
        private ArticleAssignedSpecialPriceDialogPriceGroupList()
        { }
        
        /// <summary>
        /// Lets bound lists add rows: each new row comes from the item's child factory and is
        /// appended before being returned.
        /// </summary>
        protected override object AddNewCore()
        {
            var newSampleImport = ArticleAssignedSpecialPriceDialogPriceGroupItem.CreateNew();
            this.Add(newSampleImport);
            return newSampleImport;
        }

        /// <summary>
        /// Linear search returning the first match, or null when no item has that sign id.
        /// </summary>
        public ArticleAssignedSpecialPriceDialogPriceGroupItem GetItem(long priceGroupSignId)
        {
            foreach (var item in this)
            {
                if (item.PriceGroupSignId == priceGroupSignId)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Returns null when the list has no parent or the parent is of another type.
        /// </summary>
        public ArticleAssignedSpecialPriceDialogColorSizeItem GetParent()
        {
            return this.Parent as ArticleAssignedSpecialPriceDialogColorSizeItem;
        }

        public static ArticleAssignedSpecialPriceDialogPriceGroupList CreateNew()
        {
            return DataPortal.CreateChild<ArticleAssignedSpecialPriceDialogPriceGroupList>();
        }
    }
}
