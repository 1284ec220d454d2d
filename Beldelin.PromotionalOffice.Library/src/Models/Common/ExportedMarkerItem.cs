/*
 * Serializable carrier that pairs a primary reference type and id with an export number.
 */
using System;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Helpers;

namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    [Serializable]
    public class ExportedMarkerItem
    {
        public ExportedMarkerItem()
        {
            PrimaryReferenceTypeId = PrimaryReferenceType.Indent;
            // The defaults point at an Indent reference with an empty export number, so
            // ExportNumber starts non-null.
            ExportNumber = String.Empty;
        }

        public PrimaryReferenceType PrimaryReferenceTypeId { get; set; }
        public long PrimaryId { get; set; }
        public string ExportNumber { get; set; }
    }
}
