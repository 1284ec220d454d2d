/*
 * Pairs an exported object with the kind of record it represents.
 */
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Module.Export
{
    public partial class ExportDataItem
    {
        public PrimaryReferenceType ItemType { get; set; }
        public object Item { get; set; }
    }
}
