/*
 * A child list of LinkIndentArticleGroup entries built from article groups: GetNewList creates an
 * empty list marked as child, and Add(ArticleGroupList) fills it.
 */
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;
using System;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    [Serializable]
    public class LinkIndentArticleGroupList : DisposableBusinessListBase<LinkIndentArticleGroupList, LinkIndentArticleGroup>
    {
        /// <summary>
        /// Prevents the initialization of the customarticlegrouplist
        /// </summary>
        private LinkIndentArticleGroupList()
        {
            // MarkAsChild makes the list save as part of its parent object rather than on its own.
            MarkAsChild();
        }


        #region Factory Methods
        /// <summary>
        /// Erstellt eine neue Liste zum bestücken.
        /// </summary>
        /// <returns></returns>
        internal static LinkIndentArticleGroupList GetNewList()
        {
            return new LinkIndentArticleGroupList();
        }

        public void Add(ArticleGroupList articleGroupList)
        {
            foreach (var articleGroup in articleGroupList)
            {
                // Each group is turned into a link through DataPortal.FetchChild, one fetch per
                // group, and appended in the source list's order.
                Add(LinkIndentArticleGroup.CreateFromArticleGroup(articleGroup));
            }
        }
        #endregion

    }
}
