/*
 * A CSLA child binding list of LinkItem objects, either created empty or filled by turning every
 * remaining row of a SafeDataReader into an item through LinkItem.Fetch.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class LinkList : BusinessBindingListBase<LinkList, LinkItem>
    {
        /// <summary>
        /// Called when a bound list adds a row; LinkItem.Create builds the item so it starts life
        /// as a new child.
        /// </summary>
        protected override object AddNewCore()
        {
            // use factory method, not direct creation
            var item = LinkItem.Create();
            Add(item);
            return item;
        }

        #region Factory Method

        public static LinkList Create()
        {
            return DataPortal.CreateChild<LinkList>();
        }

        public static LinkList GetList(SafeDataReader dr)
        {
            return DataPortal.FetchChild<LinkList>(dr);
        }

        #endregion
        #region Data Access

        private void Child_Fetch(SafeDataReader dr)
        {
            // Reads until the reader is exhausted, so the caller must pass a reader positioned on
            // the link rows.
            while (dr.Read())
            {
                Add(LinkItem.Fetch(dr));
            }
        }
        #endregion
    }
}
