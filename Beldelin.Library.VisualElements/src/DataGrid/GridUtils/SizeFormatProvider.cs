/*
 * Shows stored long size keys as size names from a list chosen by reference type and language. The
 * list is fetched on the first Format and cached in the instance. Setting either property to a
 * different value, or calling Refresh, drops the list so the next Format fetches it again. Keys
 * missing from the list show ItemNotFoundText.
 */
using System;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models;

namespace Beldelin.Library.VisualElements.DataGrid.GridUtils
{
    public class SizeFormatProvider : IFormatProvider, ICustomFormatter
    {
        private PrimaryReferenceType _primaryReferenceType;
        private Language _language;
        private Sizes _sizes;
        /// <summary>
        /// Shown when a key is not in the list; callers may replace it through ItemNotFoundText.
        /// </summary>
        private string _itemNotFoundText = "TranslationMissing";

        public SizeFormatProvider(PrimaryReferenceType primaryReferenceType, Language language)
        {
            _primaryReferenceType = primaryReferenceType;
            _language = language;
        }

        public SizeFormatProvider()
        {
            _primaryReferenceType = PrimaryReferenceType.Article;
            _language = Language.DefaultLanguage;
        }

        public string ItemNotFoundText
        {
            get { return _itemNotFoundText; }
            set { _itemNotFoundText = value; }
        }

        public PrimaryReferenceType PrimaryReferenceType
        {
            get { return _primaryReferenceType; }
            set
            {
                // The cache is dropped only when the value actually changes, so assigning the same
                // reference type keeps the loaded list.
                if (_primaryReferenceType != value)
                    ResetList();
                _primaryReferenceType = value;
            }
        }

        public Language Language
        {
            get { return _language; }
            set
            {
                if (_language != value)
                    ResetList();
                _language = value;
            }
        }

        private void ResetList()
        {
            _sizes = null;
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
                // Only a boxed long unboxes here; a boxed int throws and falls back to ToString.
                long value = (long) arg;
                Sizes.NameValuePair target = GetList().GetItemByKey(value);
                // Unlike the other formatters here, a missing key shows a visible marker text
                // rather than an empty cell.
                if (target == null)
                    return _itemNotFoundText;

                return target.Value;
            }
            catch (InvalidCastException)
            {
                return arg.ToString();
            }
        }

        private Sizes GetList()
        {
            // Loads with the current reference type and language; the result stays until ResetList
            // or Refresh clears it.
            if (_sizes == null)
                _sizes = Sizes.GetList(_primaryReferenceType, _language);

            return _sizes;
        }

        public void Refresh()
        {
            _sizes = null;
        }

        public static void HandleColumn(PromoGridColumn column)
        {
            column.DisplayFormat.FormatType = FormatType.Custom;
            // HandleColumn always uses the parameterless defaults: article sizes in the default
            // language.
            column.DisplayFormat.Format = new SizeFormatProvider();
            column.FilterMode = ColumnFilterMode.DisplayText;
            column.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
            if (column.ColumnEdit == null)
                column.ColumnEdit = new RepositoryItemTextEdit();
            column.ColumnEdit.ExportMode = ExportMode.DisplayText;
            column.SortMode = ColumnSortMode.DisplayText;
        }

        #endregion
    }
}
