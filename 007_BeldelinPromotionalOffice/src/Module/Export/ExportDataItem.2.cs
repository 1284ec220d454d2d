using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Module.Export
{
    public class ExportDataItem
    {
        public PrimaryReferenceType ItemType { get; set; }
        public object Item { get; set; }
    }
}
