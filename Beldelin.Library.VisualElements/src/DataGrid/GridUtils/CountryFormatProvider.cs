/*
 * Turns stored integer country IDs into translated country names for a grid column. HandleColumn
 * installs an instance as the column's custom display format, so filtering, sorting and export all
 * work on that name text instead of the raw number.
 */
using System;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using Beldelin.PromotionalOffice.Library.Models.Lists;

namespace Beldelin.Library.VisualElements.DataGrid.GridUtils
{
    public class CountryFormatProvider : IFormatProvider, ICustomFormatter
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
                int countryId = (int) arg;
                // An ID of 0 is treated as no country and shows an empty cell without a lookup.
                if (countryId == 0)
                    return string.Empty;

                return CountryList.GetCountry(countryId).CountryNameTranslated;
            }
            catch (InvalidCastException)
            {
                // A boxed value that is not exactly an int, such as a long or a string, is shown
                // as its plain text.
                return arg.ToString();
            }
        }

        public static void HandleColumn(PromoGridColumn column)
        {
            column.DisplayFormat.FormatType = FormatType.Custom;
            column.DisplayFormat.Format = new CountryFormatProvider();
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
