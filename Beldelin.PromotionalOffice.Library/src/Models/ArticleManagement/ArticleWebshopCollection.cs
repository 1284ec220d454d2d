/*
 * Keeps an Article's webshop relations as a bindable child list. Fetching loads one relation per
 * reader row, and data binding can add new ones.
 */
using System;
using System.Data;
using Csla;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ArticleWebshopCollection : BusinessBindingListBase<ArticleWebshopCollection, ArticleWebshopRelation>
    {
        ArticleWebshopCollection()
        { /* require use of factory methods */
            AllowNew = true;
            AllowRemove = true;
            AllowEdit = true;
        }

        public Article Article
        {
            // Null when the list has no parent or its parent is not an Article.
            get { return Parent as Article; }
        }

        /// <summary>
        /// Called by data binding to add a row; the new relation is added to the list before it is
        /// returned.
        /// </summary>
        protected override object AddNewCore()
        {
            var arWebshopRelation = ArticleWebshopRelation.CreateNew();
            Add(arWebshopRelation);
            return arWebshopRelation;
        }

        private void Child_Fetch(IDataReader dr)
        {
            while (dr.Read())
            {
                Add(ArticleWebshopRelation.Load(dr));
            }
        }

        internal static ArticleWebshopCollection CreateNew()
        {
            return DataPortal.CreateChild<ArticleWebshopCollection>();
        }

        internal static ArticleWebshopCollection Load(IDataReader dr)
        {
            // The reader is checked before the data portal receives it.
            Guard.IsNotNull(dr, "dr");
            return DataPortal.FetchChild<ArticleWebshopCollection>(dr);
        }
    }
}
