/*
 * Holds the article groups of one tender as a child list, filled either from reader rows or from a
 * set of article groups. Items are matched by linear scans, either on their own tender id or on
 * the article group they came from.
 */
using System;
using System.Data.SqlClient;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
	[Serializable]
	public class TenderArticleGroupList : DisposableBusinessListBase<TenderArticleGroupList, TenderArticleGroup>
    {
       
        internal static TenderArticleGroupList NewTenderArticleGroupList()
        {
            return new TenderArticleGroupList();
        }

        internal static TenderArticleGroupList GetTenderArticleGroupList(SafeDataReader dr)
        {
            return new TenderArticleGroupList(dr);
        }

		
        private TenderArticleGroupList()
        { /* require use of factory method */
            // Marking the list as a child means it is saved through its parent, not on its own.
            MarkAsChild();
        }
		
        private TenderArticleGroupList(SafeDataReader dr)
        {
            MarkAsChild();
            Fetch(dr);
        }
		
        private void Fetch(SafeDataReader dr)
        {
            // List-changed events stay off during the bulk load so bound views see no event per
            // row; they are turned back on once the reader is exhausted.
            this.RaiseListChangedEvents = false;

            while (dr.Read())
            {
                this.Add(TenderArticleGroup.GetTenderArticleGroup(dr));
            }

            this.RaiseListChangedEvents = true;
		}

        /// <summary>
        /// Adds only article groups whose id is not yet present; for example, with groups 5 and 7
        /// held and 5 and 8 passed in, only 8 is added.
        /// </summary>
        public void Add(ArticleGroupList articleGroupList)
        {
            foreach (ArticleGroup articleGroup in articleGroupList)
            {
                if (!ContainsArticleGroupId(articleGroup.ArticleGroupId))
                {
                    this.Add(TenderArticleGroup.CreateFromArticleGroup(articleGroup));
                }
            }
        }

        private bool ContainsArticleGroupId(long articleGroupId)
        {
            foreach (TenderArticleGroup item in this)
            {
                if (item.ArticleGroupId == articleGroupId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first item with this tender article group id, or null when none matches.
        /// </summary>
        public TenderArticleGroup GetItem(long primaryId)
        {
            foreach (TenderArticleGroup touchedList in this)
            {
                if (touchedList.TenderArticleGroupId == primaryId)
                {
                    return touchedList;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first item built from the given article group, or null.
        /// </summary>
        public TenderArticleGroup GetItemByArticleGroupId(long articleGroupId)
        {
            foreach (TenderArticleGroup tenderArticleGroup in this)
            {
                if (tenderArticleGroup.ArticleGroupId == articleGroupId)
                {
                    return tenderArticleGroup;
                }
            }
            return null;
        }

    }
}
