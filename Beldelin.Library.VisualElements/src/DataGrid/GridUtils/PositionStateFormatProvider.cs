/*
 * Displays stored integer position-state IDs as translated state names in a grid column. The ID
 * looks up the state, and the state's name is passed through the translator. HandleColumn makes
 * the column filter, sort and export by this text.
 */
using System;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Translation;

namespace Beldelin.Library.VisualElements.DataGrid.GridUtils
{
    public class PositionStateFormatProvider : IFormatProvider, ICustomFormatter
    {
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
                // 0 is not special-cased here, so every int goes through the lookup.
                int positionstateId = (int) arg;

                return TranslatorClass.GetLanguageString(PositionStateList.GetById(positionstateId).Name);
            }
            catch (InvalidCastException)
            {
                // A value not boxed as int, for example a long, falls back to its ToString text.
                return arg.ToString();
            }
        }

        public static void HandleColumn(PromoGridColumn column)
        {
            column.DisplayFormat.FormatType = FormatType.Custom;
            column.DisplayFormat.Format = new PositionStateFormatProvider();
            column.FilterMode = ColumnFilterMode.DisplayText;
            column.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
            column.SortMode = ColumnSortMode.DisplayText;
            if (column.ColumnEdit == null)
                column.ColumnEdit = new RepositoryItemTextEdit();
            column.ColumnEdit.ExportMode = ExportMode.DisplayText;
        }

        #endregion
    }
}
