/*
 * Shows cell values as translated text, using each value's ToString result as the key for
 * TranslatorClass.GetLanguageString. Three HandleColumn overloads attach a new instance to a grid
 * column, a pivot field or a tree list column. Each overload also makes sure an editor exists so
 * that export writes the raw value rather than the translation. The setups differ: only the grid
 * column filters by display text, and only the pivot field sorts by it.
 */
using System;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using Beldelin.PromotionalOffice.Library.Models.Lists;
using Beldelin.PromotionalOffice.Library.Translation;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraTreeList.Columns;

namespace Beldelin.Library.VisualElements.DataGrid.GridUtils
{
    public class TranslateTextFormatProvider : IFormatProvider, ICustomFormatter
    {
        public TranslateTextFormatProvider()
        {
        }

        public object GetFormat(Type formatType)
        {
            return this;
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (arg == null)
                return string.Empty;

            // Non-string values are keyed by their text. For example, an enum member Open gives
            // the key "Open", and the number 3 gives "3".
            string textKey = arg.ToString();

            return TranslatorClass.GetLanguageString(textKey);
        }

        #region Additional methods

        /// <summary>
        /// Filtering uses the translated text, but the sort mode is left as the column already has
        /// it.
        /// </summary>
        public static void HandleColumn(PromoGridColumn column)
        {
            // set translator function
            column.DisplayFormat.FormatType = FormatType.Custom;
            column.DisplayFormat.Format = new TranslateTextFormatProvider();

            // enable filter by display text
            column.FilterMode = DevExpress.XtraGrid.ColumnFilterMode.DisplayText;

            // set cell alignment to "near"
            column.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;

            if (column.ColumnEdit == null)
                column.ColumnEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            column.ColumnEdit.ExportMode = DevExpress.XtraEditors.Repository.ExportMode.Value;
        }

        public static void HandleColumn(PivotGridField column)
        {
            column.CellFormat.FormatType = FormatType.Custom;
            // Both cells and row/column header values are translated, each through its own
            // instance.
            column.CellFormat.Format = new TranslateTextFormatProvider();
            column.ValueFormat.FormatType = FormatType.Custom;
            column.ValueFormat.Format = new TranslateTextFormatProvider();

            // sort by display text
            column.SortMode = PivotSortMode.DisplayText;

            if (column.FieldEdit == null)
                column.FieldEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            column.FieldEdit.ExportMode = DevExpress.XtraEditors.Repository.ExportMode.Value;
        }

        /// <summary>
        /// Only the display format and export mode are set here; filtering and sorting keep their
        /// existing settings.
        /// </summary>
        public static void HandleColumn(TreeListColumn column)
        {
            // set translator function
            column.Format.FormatType = FormatType.Custom;
            column.Format.Format = new TranslateTextFormatProvider();

            if (column.ColumnEdit == null)
                column.ColumnEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            column.ColumnEdit.ExportMode = DevExpress.XtraEditors.Repository.ExportMode.Value;
        }
        #endregion
    }
}
