/*
 * Holds the color/size positions of one article row. It provides their summed QuantityToOrder,
 * which the article row copies into its own total, and lookup of a position by
 * LinkArticleColorSizeId.
 */
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using System;
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Library.DialogModels.StockOrderDialog
{
    [Serializable]
    public class StockOrderCreationDialogColorSizeColletion : BusinessBindingListBase<StockOrderCreationDialogColorSizeColletion, StockOrderCreationDialogColorSizeItem>
    {
        /// <summary>
        /// Starts from the first item's quantity and adds the rest with Quantity's + operator; an
        /// empty list returns null, which the article's rule reports as TotalQuantityToOrderNotSet.
        /// </summary>
        public Quantity TotalQuantityToOrder
        {
            get
            {
                Quantity result = null;
                foreach (StockOrderCreationDialogColorSizeItem item in this)
                {
                    if (result == null)
                    {
                        result = item.QuantityToOrder;
                        continue;
                    }

                    result = result + item.QuantityToOrder;
                }

                return result;
            }
        }

        public static StockOrderCreationDialogColorSizeColletion Create()
        {
            return Csla.DataPortal.CreateChild<StockOrderCreationDialogColorSizeColletion>();
        }

        /// <summary>
        /// Linear search that returns the first match; an unknown id throws DataNotFoundException
        /// instead of returning null.
        /// </summary>
        public StockOrderCreationDialogColorSizeItem GetItem(long linkArticleColorSizeId)
        {
            foreach (StockOrderCreationDialogColorSizeItem item in this)
            {
                if (item.LinkArticleColorSizeId == linkArticleColorSizeId)
                {
                    return item;
                }
            }

            throw new DataNotFoundException(string.Format("LinkArticleColorSizeId {0} not found in List", linkArticleColorSizeId));
        }
    }
}
