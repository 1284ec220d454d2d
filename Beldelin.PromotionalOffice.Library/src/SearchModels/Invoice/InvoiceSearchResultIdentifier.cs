/*
 * Identifies one search result by its reference type and primary id, with value equality and a
 * hash that combine both.
 */
using System;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Invoice
{
    [Serializable]
    class InvoiceSearchResultIdentifier
    {
        public PrimaryReferenceType PrimaryReferenceType { get; set; }

        public Int64 PrimaryId { get; set; }

        public InvoiceSearchResultIdentifier(PrimaryReferenceType primaryReferenceType, Int64 primaryId)
        {
            PrimaryReferenceType = primaryReferenceType;
            PrimaryId = primaryId;
        }

        public bool Equals(InvoiceSearchResultIdentifier other)
        {
            if (ReferenceEquals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return other.PrimaryReferenceType == PrimaryReferenceType && Equals(other.PrimaryId, PrimaryId);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // The exact-type check means an instance of a derived type never equals an instance of
            // this type.
            if (obj.GetType() != typeof(InvoiceSearchResultIdentifier))
                return false;
            return Equals((InvoiceSearchResultIdentifier)obj);
        }

        /// <summary>
        /// Both properties are settable, so changing one while the object is a key in a hashed
        /// collection changes its hash.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplies by 397 before the XOR, so swapping type and id values changes the
                // result; unchecked lets the multiplication wrap on overflow instead of throwing.
                return (PrimaryReferenceType.GetHashCode() * 397) ^ PrimaryId.GetHashCode();
            }
        }
    }
}
