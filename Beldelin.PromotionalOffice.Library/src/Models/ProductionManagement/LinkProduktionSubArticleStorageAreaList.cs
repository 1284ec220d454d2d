/*
 * List of the storage-area links for a production sub-article, with a lookup by location and area.
 */
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using System;

namespace Beldelin.PromotionalOffice.Library.Models.ProductionManagement
{
    [Serializable]
    public class LinkProduktionSubArticleStorageAreaList : DisposableBusinessListBase<LinkProduktionSubArticleStorageAreaList, LinkProduktionSubArticleStorageAreaItem>
    {
        internal static LinkProduktionSubArticleStorageAreaList CreateList()
        {
            return new LinkProduktionSubArticleStorageAreaList();
        }

        /// <summary>
        /// Linear search that returns the first item whose area and location both match, or null
        /// when none does. If two items share the same pair, only the first can be found here.
        /// </summary>
        public LinkProduktionSubArticleStorageAreaItem GetItem(int storageLocationId, int storageAreaId)
        {
            foreach (var item in this)
            {
                if (item.StorageAreaId == storageAreaId && item.StorageLocationId == storageLocationId)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
