/*
 * Holds the list of company items for one color/size entry of the dialog. AddNewCore makes AddNew
 * create a child item through the child data portal and append it. GetItem is a linear search by
 * customer id, and GetParent exposes the owning color/size item, which company items use to reach
 * its LacsId.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;

namespace Beldelin.PromotionalOffice.Library.DialogModels.SpecialPrices
{
    [Serializable]
    public class ArticleAssignedSpecialPriceDialogCompanyList : DisposableBusinessListBase<ArticleAssignedSpecialPriceDialogCompanyList,
        ArticleAssignedSpecialPriceDialogCompanyItem>
    {
        protected override object AddNewCore()
        {
            var item = ArticleAssignedSpecialPriceDialogCompanyItem.CreateNew();
            Add(item);
            return item;
        }

        private ArticleAssignedSpecialPriceDialogCompanyList()
        { }

        /// <summary>
        /// Returns the first match when a customer id occurs twice, and null when it is absent.
        /// </summary>
        public ArticleAssignedSpecialPriceDialogCompanyItem GetItem(long customerId)
        {
            foreach (var item in this)
            {
                if (item.CustomerId == customerId)
                    return item;
            }

            return null;
        }

        /// <summary>
        /// Null when the list has no parent or the parent is another type.
        /// </summary>
        public ArticleAssignedSpecialPriceDialogColorSizeItem GetParent()
        {
            return Parent as ArticleAssignedSpecialPriceDialogColorSizeItem;
        }

        public static ArticleAssignedSpecialPriceDialogCompanyList CreateNew()
        {
            return DataPortal.CreateChild<ArticleAssignedSpecialPriceDialogCompanyList>();
        }
    }
}
