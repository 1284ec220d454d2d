/*
 * Holds the article groups of an indent as a child list, filled either row by row from a data
 * reader or by copying groups from an ArticleGroupList. Duplicates by ArticleGroupId are kept out
 * when copying, and every lookup is a linear scan on that id.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    /// <summary>
    /// A IndentArticleGroupList is a CHILD of a Indent and contains all IndentArticleGroups
    /// </summary>
    [Serializable]
    public class IndentArticleGroupList : DisposableBusinessListBase<IndentArticleGroupList, IndentArticleGroup>
    {
        internal static IndentArticleGroupList NewIndentArticleGroupList()
        {
            return new IndentArticleGroupList();
        }

        internal static IndentArticleGroupList GetIndentArticleGroupList(SafeDataReader dr)
        {
            return new IndentArticleGroupList(dr);
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        private IndentArticleGroupList()
        {
            // Marks the list as a CSLA child, so it is saved through its parent rather than on its
            // own.
            MarkAsChild();
        }

        /// <summary>
        /// Constructor inkl. DataReader
        /// </summary>
        /// <param name="dr"></param>
        private IndentArticleGroupList(SafeDataReader dr)
        {
            MarkAsChild();
            Fetch(dr);
        }

        private void Fetch(SafeDataReader dr)
        {
            // Suppresses ListChanged notifications during the bulk load and turns them back on
            // afterwards.
            RaiseListChangedEvents = false;
            while (dr.Read())
                Add(IndentArticleGroup.GetIndentArticleGroup(dr));
            RaiseListChangedEvents = true;
        }

        public void Add(ArticleGroupList articleGroupList)
        {
            // Each add is visible to the next check. If the list holds group 5 and the input is 5,
            // 7, 7, only one group 7 is added.
            foreach (ArticleGroup articleGroup in articleGroupList)
                if (!ContainsArticleGroupId(articleGroup.ArticleGroupId))
                    Add(IndentArticleGroup.CreateFromArticleGroup(articleGroup));
        }

        private bool ContainsArticleGroupId(long articleGroupId)
        {
            foreach (IndentArticleGroup item in this)
                if (item.ArticleGroupId == articleGroupId)
                    return true;
            return false;
        }

        public IndentArticleGroup GetItemByArticleGroupId(long articleGroupId)
        {
            foreach (IndentArticleGroup item in this)
                if (item.ArticleGroupId == articleGroupId)
                    return item;
            // Returns the first match, or null when no item has that ArticleGroupId.
            return null;
        }
    }
}
