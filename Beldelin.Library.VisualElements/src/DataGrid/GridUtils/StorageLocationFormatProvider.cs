/*
 * Shows stored integer storage-location IDs as location names in a grid column. The full selection
 * list is loaded on the first lookup into a static field shared by all instances, and nothing here
 * clears it. HandleColumn wires an instance into a column so filtering, sorting and export use the
 * names.
 */
using System;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using Beldelin.PromotionalOffice.Library.DialogModels.StorageLocationSelection;

namespace Beldelin.Library.VisualElements.DataGrid.GridUtils
{
    public class StorageLocationFormatProvider : IFormatProvider, ICustomFormatter
    {
        public static StorageLocationSelectionList StorageLocationSelectionList
        {
            get
            {
                if (storageLocationSelectionList == null)
                    lock (Lockobject)
                    {
                        // A second check under the lock keeps threads that waited from loading the
                        // full list again.
                        if (storageLocationSelectionList == null)
                        {
                            storageLocationSelectionList = StorageLocationSelectionList.GetFullList();
                        }
                    }
                return storageLocationSelectionList;
            }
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
                int value = (int) arg;
                // 0 counts as no location and shows empty text without touching the list, so the
                // list is not loaded for it.
                if (value == 0)
                    return string.Empty;

                StorageLocationSelectionItem target = StorageLocationSelectionList.GetItem(value);

                // An ID missing from the list also shows an empty cell.
                if (target == null)
                    return string.Empty;

                return target.StorageLocationName;
            }
            catch (InvalidCastException)
            {
                return arg.ToString();
            }
        }

        public static void HandleColumn(PromoGridColumn column)
        {
            column.DisplayFormat.FormatType = FormatType.Custom;
            column.DisplayFormat.Format = new StorageLocationFormatProvider();
            column.FilterMode = ColumnFilterMode.DisplayText;
            column.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
            column.SortMode = ColumnSortMode.DisplayText;
            if (column.ColumnEdit == null)
                column.ColumnEdit = new RepositoryItemTextEdit();
            column.ColumnEdit.ExportMode = ExportMode.DisplayText;
        }

        #endregion

        #region Class Private Vars

        /// <summary>
        /// Filled by the StorageLocationSelectionList getter and never reset.
        /// </summary>
        private static StorageLocationSelectionList storageLocationSelectionList;
        private static readonly object Lockobject = new object();

        #endregion
    }
}
