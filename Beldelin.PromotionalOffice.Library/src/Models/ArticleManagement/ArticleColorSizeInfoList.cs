/*
 * Read-only collection of color/size projection items built from a data reader. The factory walks
 * every remaining row of the reader, adding one item per row, then locks the list. GetItem then
 * offers a linear lookup by color and size id.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    using Csla;
    using Csla.Data;
    using Beldelin.PromotionalOffice.Common;

    [Serializable]
    public class ArticleColorSizeInfoList : ReadOnlyListBase<ArticleColorSizeInfoList, ArticleColorSizeInfoItem>
    {
        #region Factory Methods

        internal static ArticleColorSizeInfoList GetArticleColorSizeInfoList(SafeDataReader dr)
        {
            return new ArticleColorSizeInfoList(dr);
        }

        #endregion Factory Methods

        #region Collection Business Methods

        internal ArticleColorSizeInfoList()
        {
        }

        #endregion Collection Business Methods

        #region Constructors

        private ArticleColorSizeInfoList(SafeDataReader dr)
        {
            Fetch(dr);
        }

        #endregion Constructors

        #region Data Access
        /// <summary>
        /// Fetches the object.
        /// </summary>
        /// <param name="dr">The safe data reader.</param>
        private void Fetch(SafeDataReader dr)
        {
            // Change notifications are off and the list is briefly writable so the bulk load
            // neither fires one event per row nor trips the read-only guard; both flags are
            // restored afterwards.
            RaiseListChangedEvents = false;
            IsReadOnly = false;
            while (dr.Read())
            {
                Add(ArticleColorSizeInfoItem.GetArticleColorSizeInfoItem(dr));
            }
            IsReadOnly = true;            
            RaiseListChangedEvents = true;

        }
        #endregion Data Access

        /// <summary>
        /// Linear scan returning the first match or null; the arguments here are color first, then
        /// size.
        /// </summary>
        public ArticleColorSizeInfoItem GetItem(long colorId, long sizeId)
        {
            foreach (var item in this)
            {
                if (item.ColorId == colorId && item.SizeId == sizeId)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
