// Replacement for DevExpress written for this project: the pivot grid field and tree list column
// settings the format providers set (DevExpress.XtraPivotGrid, DevExpress.XtraTreeList.Columns).
// No caller shows a pivot grid or a tree list, so these hold the settings only.
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraPivotGrid
{
    public enum PivotSortMode { Default, Value, DisplayText }

    public class PivotGridField
    {
        public FormatInfo CellFormat { get; } = new FormatInfo();

        public FormatInfo ValueFormat { get; } = new FormatInfo();

        public PivotSortMode SortMode { get; set; }

        public RepositoryItem FieldEdit { get; set; }
    }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListColumn
    {
        public FormatInfo Format { get; } = new FormatInfo();

        public RepositoryItem ColumnEdit { get; set; }

        public int MinWidth { get; set; }
    }
}
