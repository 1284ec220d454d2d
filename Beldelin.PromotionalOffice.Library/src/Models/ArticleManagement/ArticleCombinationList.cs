/*
 * Holds an article's combinations as a CSLA child list and saves them in an order that lets linked
 * combinations point at rows created in the same save. Lookup by id is a linear scan. Saving first
 * deletes removed rows, then saves unlinked rows while recording which temporary ids became which
 * stored ids. It then rewrites the links that used temporary ids and finally saves every row.
 */
using System.Collections.Generic;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [System.Serializable]
    public class ArticleCombinationList : BusinessBindingListBase<ArticleCombinationList, ArticleCombinationItem>
    {
        /// <summary>
        /// Gets the item with the specified <see cref="P:Beldelin.PromotionalOffice.Library.Models.ArticleManagement.ArticleCombinationItem.PrimaryId"/>.
        /// </summary>
        /// <param name="primaryId">The primary id of the desired item.</param>
        /// <returns></returns>
        /// <exception cref="T:Beldelin.PromotionalOffice.DataLayer.DataNotFoundException"></exception>
        public ArticleCombinationItem GetByPrimaryId(long primaryId)
        {
            foreach (ArticleCombinationItem item in this)
                if (item.PrimaryId == primaryId)
                    return item;

            // An absent id raises an exception instead of returning null, so callers should only
            // ask for ids that are in the list.
            throw new DataNotFoundException("primaryId=" + primaryId);
        }

        protected override void Child_Update(params object[] parameters)
        {
            // List change notifications stay off while items are saved and their ids and links are
            // rewritten.
            RaiseListChangedEvents = false;

            //first delete the rows as they might get reused again (but wbe cannot tell them apart)
            foreach (ArticleCombinationItem item in DeletedList)
                Csla.DataPortal.UpdateChild(item, parameters);
            DeletedList.Clear();

            //now create the rows
            var newToOldMapping = new Dictionary<long, long>();
            // Keys are the ids items had before saving (zero or negative for unsaved rows) and
            // values are the ids they have afterwards. For example, an item at -1 that is stored
            // as 57 gives the entry -1 to 57. Two unsaved items with the same temporary id would
            // make Add throw.
            foreach (ArticleCombinationItem item in this)
            {
                //ignore linked rows
                if (item.UseColorsFromArticleCombinationId != null) continue;
                if (item.UseSizesFromArticleCombinationId != null) continue;

                var primaryId = item.PrimaryId;
                Csla.DataPortal.UpdateChild(item, parameters);
                if (primaryId <= 0)
                    newToOldMapping.Add(primaryId, item.PrimaryId);
            }
            // Links that still hold a temporary id are replaced, so a row linked to -1 now links
            // to 57. Links to ids not in the mapping stay as they are.
            foreach (ArticleCombinationItem item in this)
            {
                if (item.UseColorsFromArticleCombinationId != null)
                    if (newToOldMapping.ContainsKey(item.UseColorsFromArticleCombinationId.Value))
                        item.UseColorsFromArticleCombinationId = newToOldMapping[item.UseColorsFromArticleCombinationId.Value];

                if (item.UseSizesFromArticleCombinationId != null)
                    if (newToOldMapping.ContainsKey(item.UseSizesFromArticleCombinationId.Value))
                        item.UseSizesFromArticleCombinationId = newToOldMapping[item.UseSizesFromArticleCombinationId.Value];
            }
            //and update the linked rows
            foreach (ArticleCombinationItem item in this)
                Csla.DataPortal.UpdateChild(item, parameters);

            RaiseListChangedEvents = true;
        }
    }
}
