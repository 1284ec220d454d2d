/*
 * Shows stored integer tender-category IDs as their display text in a grid column. The category
 * list is cached in a static field shared by every instance. It is loaded on first use under a
 * lock and dropped by ClearCache, after which the next Format reloads it.
 */
using System;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;

namespace Beldelin.Library.VisualElements.DataGrid.GridUtils
{
    public class TenderCategoriesFormatProvider : IFormatProvider, ICustomFormatter
    {
        private static readonly object Lockobject = new object();
        private static volatile TenderCategoriesList tenderCategoriesList;

        /// <summary>
        /// Private, so instances are created only through HandleColumn.
        /// </summary>
        private TenderCategoriesFormatProvider()
        {
        }

        public static TenderCategoriesList TenderCategoriesList
        {
            get
            {
                if (tenderCategoriesList == null)
                    lock (Lockobject)
                    {
                        if (tenderCategoriesList == null)
                            tenderCategoriesList = TenderCategoriesList.GetList();
                    }
                return tenderCategoriesList;
            }
        }

        public static void ClearCache()
        {
            // Affects every column using this formatter, because the cache is static.
            tenderCategoriesList = null;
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
                // An ID missing from the list gives an empty cell; a value not boxed as int shows
                // its ToString text.
                var value = (int) arg;
                TenderCategories target = TenderCategoriesList.GetItem(value);
                if (target == null)
                    return string.Empty;
                return target.Show;
            }
            catch (InvalidCastException)
            {
                return arg.ToString();
            }
        }

        public static void HandleColumn(PromoGridColumn column)
        {
            column.DisplayFormat.FormatType = FormatType.Custom;
            column.DisplayFormat.Format = new TenderCategoriesFormatProvider();
            column.FilterMode = ColumnFilterMode.DisplayText;
            // Only display format, filter mode and alignment are set; sorting and export keep the
            // column's own settings.
            column.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
        }

        #endregion
    }
}
