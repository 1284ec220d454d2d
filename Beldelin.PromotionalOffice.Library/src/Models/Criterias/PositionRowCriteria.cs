/*
 * Bundles the link, parent, storage location and two language values used as criteria for one
 * position row, marked serializable so it can be passed as data-portal criteria; the constructor
 * simply copies its arguments.
 */
using System;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.Criterias
{
    [Serializable]
    public class PositionRowCriteria
    {
        public long LinkArticleColorSizeId;
        public Language AgentLanguageId;
        public Language ContactPersonLanguageId;
        public long ParentId;
        public int StorageLocationId;

        public PositionRowCriteria(long linkArticleColorSizeId, Language agentLanguageId,Language contactPersonLanguageId, long parentId, int storageLocationId)
        {
            LinkArticleColorSizeId = linkArticleColorSizeId;
            ParentId = parentId;
            AgentLanguageId = agentLanguageId;
            ContactPersonLanguageId = contactPersonLanguageId;
            StorageLocationId = storageLocationId;
        }
    }
}
