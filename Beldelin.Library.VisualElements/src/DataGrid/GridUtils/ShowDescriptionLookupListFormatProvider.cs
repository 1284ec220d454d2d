using System;
using System.Collections.Concurrent;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraPivotGrid;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;

namespace Beldelin.Library.VisualElements.DataGrid.GridUtils
{
    /// <summary>
    /// Shows the cached description for a stored ID in grid and pivot cells. The lists are cached
    /// statically per source type, and each instance reads the list of its own source type.
    /// </summary>
    public class ShowDescriptionLookupListFormatProvider : IFormatProvider, ICustomFormatter
    {
        private static readonly ConcurrentDictionary<ShowDescriptionSourceEnum, ShowDescriptionLookupList> ShowDescriptionLookupLists =
            new ConcurrentDictionary<ShowDescriptionSourceEnum, ShowDescriptionLookupList>();
        private readonly ShowDescriptionSourceEnum _showDescriptionType;

        /// <summary>
        /// Keeps this instance's source type. The list of each type is loaded on first access
        /// after start or after ClearCache.
        /// </summary>
        private ShowDescriptionLookupListFormatProvider(
            ShowDescriptionSourceEnum showDescriptionType)
        {
            _showDescriptionType = showDescriptionType;
        }

        private ShowDescriptionLookupList ShowDescriptionLookupList
        {
            get
            {
                return ShowDescriptionLookupLists.GetOrAdd(_showDescriptionType,
                    sourceType => ShowDescriptionLookupList.GetList(sourceType));
            }
        }

        /// <summary>
        /// Drops the cached lists, so the next Format reloads the list of its source type.
        /// </summary>
        public static void ClearCache()
        {
            ShowDescriptionLookupLists.Clear();
        }

        #region ICustomFormatter Members

        public object GetFormat(Type formatType)
        {
            return this;
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (arg == null)
                return string.Empty;
            try
            {
                // Convert.ToInt64 accepts any convertible integer, so a boxed int 42 becomes 42L.
                // Values it cannot convert fall through to arg.ToString().
                long value = Convert.ToInt64(arg);
                ShowDescriptionLookupItem target = ShowDescriptionLookupList.GetItemByKey(value);
                // An unknown key shows as an empty cell, not the raw ID.
                if (target == null)
                    return string.Empty;
                return target.Show;
            }
            catch (InvalidCastException)
            {
                return arg.ToString();
            }
        }

        public static void HandleColumn(PromoGridColumn column, ShowDescriptionSourceEnum showDescriptionType)
        {
            column.DisplayFormat.FormatType = FormatType.Custom;
            column.DisplayFormat.Format = new ShowDescriptionLookupListFormatProvider(showDescriptionType);
            // Filtering and sorting work on the shown description rather than the numeric ID.
            column.FilterMode = ColumnFilterMode.DisplayText;
            column.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
            column.SortMode = ColumnSortMode.DisplayText;

            // ExportMode is set on the editor, so a text editor is created when the column has
            // none.
            if (column.ColumnEdit == null)
                column.ColumnEdit = new RepositoryItemTextEdit();
            column.ColumnEdit.ExportMode = ExportMode.DisplayText;
        }

        public static void HandleColumn(PivotGridField column, ShowDescriptionSourceEnum showDescriptionType)
        {
            // Both cell and value formats are set, so data cells and field values both show
            // descriptions.
            column.CellFormat.FormatType = FormatType.Custom;
            column.CellFormat.Format = new ShowDescriptionLookupListFormatProvider(showDescriptionType);
            column.ValueFormat.FormatType = FormatType.Custom;
            column.ValueFormat.Format = new ShowDescriptionLookupListFormatProvider(showDescriptionType);

            column.SortMode = PivotSortMode.DisplayText;

            if (column.FieldEdit == null)
                column.FieldEdit = new RepositoryItemTextEdit();
            column.FieldEdit.ExportMode = ExportMode.DisplayText;
        }

        #endregion
    }
}
