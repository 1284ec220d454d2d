/*
 * Keeps the pictures of one article as an editable CSLA list. It is loaded with one query that
 * joins ArticlePicture to TreeNode by the article id. The same items are also exposed as
 * IList<IArticlePicture>: each interface member casts its argument to ArticlePicture and calls the
 * matching list member. A picture can be removed by its Guid.
 */
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library;
using Beldelin.PromotionalOffice.Module;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ArticlePictureCollection : BusinessBindingListBase<ArticlePictureCollection, ArticlePicture>, IList<IArticlePicture>
    {
        #region Factory methods

        /// <summary>
        /// Lets bound controls edit, add and remove items.
        /// </summary>
        private ArticlePictureCollection()
        {
            this.AllowEdit = true;
            this.AllowNew = true;
            this.AllowRemove = true;
        }

        internal static ArticlePictureCollection CreateNew()
        {
            return DataPortal.CreateChild<ArticlePictureCollection>();
        }

        /// <summary>
        /// Called through DataPortal.Fetch as a root fetch, so MarkAsChild is needed for the list
        /// to save as a child of the article afterwards.
        /// </summary>
        private void DataPortal_Fetch(GetByArticleIdCriteria criteria)
        {
            this.MarkAsChild();
            using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> cm = Database.GetConnectionManager())
            using (Devart.Data.SqlServer.SqlCommand cmd = cm.CreateCommand())
            {
                // The selected columns give the picture id and tree node name in the order
                // ArticlePicture.Child_Fetch reads them.
                cmd.CommandText = "select ap.PictureId, tn.NodeName from ArticlePicture ap inner join TreeNode tn on tn.TreenodeId = ap.PictureId where ap.ArticleId = @ArticleId";
                cmd.Parameters.Add("ArticleId", Devart.Data.SqlServer.SqlType.BigInt).Value = criteria.ArticleId;
                using (var dr = cmd.ExecuteSafeReader())
                    while (dr.Read())
                        this.Items.Add(ArticlePicture.LoadArticlePicture(dr));
            }
        }

        /// <summary>
        /// Loads the pictures for the given article's ArticleId.
        /// </summary>
        internal static ArticlePictureCollection LoadArticlePictures(Article parentArticle)
        {
            Guard.IsNotNull(parentArticle, "parentArticle");
            return DataPortal.Fetch<ArticlePictureCollection>(new GetByArticleIdCriteria(parentArticle.ArticleId));
        }
        #endregion

        #region Language-independent methods

        public void Remove(Guid pictureId)
        {
            // SingleOrDefault throws if two items share the id; an unknown id removes nothing.
            var itemToRemove = this.Items.Where(c => c.PictureId == pictureId).SingleOrDefault();
            if (itemToRemove != null)
                this.Remove(itemToRemove);
        }

        #endregion

        #region IList<Beldelin.PromotionalOffice.Module.IArticlePicture>

        /// <summary>
        /// Yields the same ArticlePicture items, typed as the interface.
        /// </summary>
        public IEnumerator<IArticlePicture> GetEnumerator()
        {
            foreach (var i in this.Items)
                yield return i; 
        }

        /// <summary>
        /// Any IArticlePicture that is not an ArticlePicture fails this cast with
        /// InvalidCastException; the same holds for the other interface members below.
        /// </summary>
        void ICollection<IArticlePicture>.Add(IArticlePicture item)
        {
            this.Add((ArticlePicture)item);
        }

        bool ICollection<IArticlePicture>.Contains(IArticlePicture item)
        {
            return this.Contains((ArticlePicture)item);
        }

        void ICollection<IArticlePicture>.CopyTo(IArticlePicture[] array, int arrayIndex)
        {
            // Items are copied one by one so any array of the interface type can be filled.
            for (int i = 0; i < this.Items.Count; i++)
                array[arrayIndex + i] = this.Items[i];
        }

        bool ICollection<IArticlePicture>.Remove(IArticlePicture item)
        {
            return this.Remove((ArticlePicture)item);
        }

        /// <summary>
        /// Always false, matching AllowEdit, AllowNew and AllowRemove set in the constructor.
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        int IList<IArticlePicture>.IndexOf(IArticlePicture item)
        {
            return this.IndexOf((ArticlePicture)item);
        }

        void IList<IArticlePicture>.Insert(int index, IArticlePicture item)
        {
            this.Insert(index, (ArticlePicture)item);
        }

        IArticlePicture IList<IArticlePicture>.this[int index]
        {
            get { return this[index]; }
            set { this[index] = (ArticlePicture)value; }
        }
        #endregion

        #region Criteria

        /// <summary>
        /// Passes the article id from LoadArticlePictures to DataPortal_Fetch.
        /// </summary>
        [Serializable]
        private class GetByArticleIdCriteria : CriteriaBase<GetByArticleIdCriteria>
        {
            #region Fields

            private readonly Int64 articleId;

            #endregion

            #region Constructor

            protected GetByArticleIdCriteria() { }

            public GetByArticleIdCriteria(Int64 articleId)
            {
                this.articleId = articleId;
            }

            #endregion

            #region Properties

            /// <summary>
            /// Gets the value of the Criteria parameter for the property.
            /// </summary>
            /// <value>The id of the Article.</value>
            public Int64 ArticleId
            {
                get
                {
                    return this.articleId;
                }
            }
            #endregion
        }
    }
    #endregion
}
