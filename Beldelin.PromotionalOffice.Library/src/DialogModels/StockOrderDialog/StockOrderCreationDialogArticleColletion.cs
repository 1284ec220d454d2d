/*
 * Holds the article lines of the stock order creation dialog as a CSLA child list and answers
 * lookups over them by linear scan on ArticleId. The private constructor leaves Create as the way
 * to obtain an instance.
 */
using System;
using Csla;

namespace Beldelin.PromotionalOffice.Library.DialogModels.StockOrderDialog
{
    [Serializable]
    public class StockOrderCreationDialogArticleColletion : BusinessBindingListBase<StockOrderCreationDialogArticleColletion, StockOrderCreationDialogArticleItem>
    {
        #region Constructor

        private StockOrderCreationDialogArticleColletion() { }

        #endregion 

        #region  Property

        /// <summary>
        /// True as soon as one item has a non-null TotalQuantityToOrder with a non-zero Amount; an
        /// empty list, or one where every amount is 0, gives false.
        /// </summary>
        public Boolean HasQuantityToOrder
        {
            get
            {
                foreach (StockOrderCreationDialogArticleItem item in this)
                {
                    if (item.TotalQuantityToOrder != null && item.TotalQuantityToOrder.Amount != 0) return true;
                }
                return false;
            }
        }

        #endregion

        #region Create

        public static StockOrderCreationDialogArticleColletion Create()
        {
            return DataPortal.CreateChild<StockOrderCreationDialogArticleColletion>();
        }
        #endregion 

        #region GetFuntion

        public bool Contains(Int64 articleId)
        {
            foreach (StockOrderCreationDialogArticleItem item in this)
            {
                if (item.ArticleId == articleId) return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first matching item in list order, or null when none matches, so any
        /// duplicate ArticleId after it is never reached.
        /// </summary>
        public StockOrderCreationDialogArticleItem GetItem(Int64 articleId)
        {
            foreach (StockOrderCreationDialogArticleItem item in this)
            {
                if (item.ArticleId == articleId) return item;
            }

            return null;
        }

        #endregion 
    }
}
