/*
 * Holds an owner id and a primary reference type id as a serializable pair that can be passed
 * across the data portal. The constructor takes the type id first and the owner id second, which
 * is the reverse of the property order, so check the argument order at each call.
 */
using System;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.Criterias
{
    [Serializable]
    public class OwnerCriteria
    {
        private long ownerId;
        private int primaryReferenceTypeId;

        public long OwnerId
        {
            get
            {
                return ownerId;
            }
            set
            {
                ownerId = value;
            }
        }
        public int PrimaryReferenceTypeId
        {
            get
            {
                return primaryReferenceTypeId;
            }
            set
            {
                primaryReferenceTypeId = value;
            }
        }

        public OwnerCriteria(int primaryReferenceTypeId, long ownerId)
        {
            this.primaryReferenceTypeId = primaryReferenceTypeId;
            this.ownerId = ownerId;
        }
    }
}
