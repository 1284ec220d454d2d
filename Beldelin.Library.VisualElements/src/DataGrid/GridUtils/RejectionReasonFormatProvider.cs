/*
 * Shows the description text for a stored long key in a grid column, looked up in a list for one
 * source type. Each instance loads its own list lazily on the first Format and keeps it until
 * ClearCache. The constructor is private, so instances come only from HandleColumn.
 */
using System;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;

namespace Beldelin.Library.VisualElements.DataGrid.GridUtils
{
    public class RejectionReasonFormatProvider : IFormatProvider, ICustomFormatter
    {
        /// <summary>
        /// Volatile so the unlocked null check in the getter sees a list published by another
        /// thread.
        /// </summary>
        private volatile ShowDescriptionLookupList _showDescriptionLookupList;
        private readonly object _lockobject = new object();
        private readonly ShowDescriptionSourceEnum _sourceType;

        private RejectionReasonFormatProvider(
            ShowDescriptionSourceEnum sourceType)
        {
            _sourceType = sourceType;
        }

        public ShowDescriptionLookupList ShowDescriptionLookupList
        {
            get
            {
                if (_showDescriptionLookupList == null)
                    lock (_lockobject)
                    {
                        // Checked again under the lock so threads that waited do not load the list
                        // a second time.
                        if (_showDescriptionLookupList == null)
                        {
                            _showDescriptionLookupList =
                                ShowDescriptionLookupList.GetList(_sourceType);
                        }
                    }
                return _showDescriptionLookupList;
            }
        }

        public void ClearCache()
        {
            // The next Format after this reloads the list for the same source type.
            _showDescriptionLookupList = null;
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
                // The unboxing accepts a boxed long. An int or any other type throws and is shown
                // as plain text.
                long? value = (long?) arg;
                ShowDescriptionLookupItem target = ShowDescriptionLookupList.GetItemByKey(value.Value);
                if (target == null)
                    return string.Empty;
                return target.Show;
            }
            catch (InvalidCastException)
            {
                return arg.ToString();
            }
        }

        public static void HandleColumn(PromoGridColumn column, ShowDescriptionSourceEnum sourceType)
        {
            column.DisplayFormat.FormatType = FormatType.Custom;
            column.DisplayFormat.Format = new RejectionReasonFormatProvider(sourceType);
            column.FilterMode = ColumnFilterMode.DisplayText;
            // Only display format, filter mode and alignment are set; sorting and export keep the
            // column's own settings.
            column.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
        }

        #endregion
    }
}
