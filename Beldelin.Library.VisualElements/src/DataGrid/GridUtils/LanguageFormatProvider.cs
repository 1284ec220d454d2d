/*
 * Shows language values in a grid column as translated language names. It accepts either Language
 * objects or strings, which Language.GetLanguage resolves. HandleColumn wires it into a column so
 * filtering and sorting use the translated text, while export keeps the raw value.
 */
using System;
using DevExpress.Utils;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.Library.VisualElements.DataGrid.GridUtils
{
    public class LanguageFormatProvider : IFormatProvider, ICustomFormatter
    {
        public LanguageFormatProvider()
        {
        }

        public object GetFormat(Type formatType)
        {
            // Returns itself for any format type, so the grid uses this object as its formatter.
            return this;
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            // A Language object is checked first and needs no lookup.
            var language = arg as Language;
            if (language != null)
            {
                return language.LanguageNameTranslated;
            }

            var langString = arg as string;
            if (langString != null)
            {
                // The result of GetLanguage is used without a null check, so every string in the
                // column must resolve to a language.
                return Language.GetLanguage(langString).LanguageNameTranslated;
            }

            // A null arg yields an empty string, like the other formatters; any other value
            // falls back to ToString.
            return arg == null ? string.Empty : arg.ToString();
        }

        #region Additional methods

        /// <summary>
        /// Unlike the other formatters, this setup takes only PromoGridColumn. Because of that, any
        /// caption set on it has already gone through translation.
        /// </summary>
        public static void HandleColumn(PromoGridColumn column)
        {
            // set translator function
            column.DisplayFormat.FormatType = FormatType.Custom;
            column.DisplayFormat.Format = new LanguageFormatProvider();

            // enable filter by display text
            column.FilterMode = DevExpress.XtraGrid.ColumnFilterMode.DisplayText;

            // set cell alignment to "near"
            column.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
            column.SortMode = DevExpress.XtraGrid.ColumnSortMode.DisplayText;

            if (column.ColumnEdit == null)
                column.ColumnEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            column.ColumnEdit.ExportMode = DevExpress.XtraEditors.Repository.ExportMode.Value;
        }

        #endregion
    }
}
