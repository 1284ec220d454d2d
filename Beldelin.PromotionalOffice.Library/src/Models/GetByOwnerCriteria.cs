/*
 * Serializable criteria deriving from POCriteriaBase that pairs a target id with a
 * PrimaryReferenceType, both public fields set by the constructor.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models
{
    [Serializable]
    public class GetByOwnerCriteria :POCriteriaBase
    {
        public long TargetId;
        public PrimaryReferenceType MyType;
   

        public GetByOwnerCriteria(long targetId, PrimaryReferenceType myType)
        {
            TargetId = targetId;
            MyType = myType;
        }
    }
}
