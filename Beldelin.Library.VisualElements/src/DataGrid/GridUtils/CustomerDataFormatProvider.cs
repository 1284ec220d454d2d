/*
 * Turns a customer id in a grid column into one customer detail, chosen by the
 * CustomerFormaterDataEnum value fixed at construction and fetched from CustomerFormaterList. It
 * parses the value's text rather than casting, so ints, longs and numeric strings all work, and
 * text that does not parse is shown unchanged. HandleColumn makes filtering, sorting and export
 * use the looked-up text.
 */
using System;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using Beldelin.PromotionalOffice.Library.DialogModels;

// ReSharper disable once CheckNamespace
namespace Beldelin.Library.VisualElements.DataGrid.GridUtils
{
    public class	CustomerDataFormatProvider : IFormatProvider, ICustomFormatter
    {
        private readonly CustomerFormaterDataEnum _customerFormaterData;

        public CustomerDataFormatProvider(CustomerFormaterDataEnum customerFormaterData)
        {
	        _customerFormaterData = customerFormaterData;
        }

        #region Implementation of IFormatProvider

	    public object GetFormat(Type formatType)
		{
			return this;
		}

		#endregion

		#region Implementation of ICustomFormatter

		public string Format(string format, object arg, IFormatProvider formatProvider)
		{
			if (arg == null)
			{
				return string.Empty;
			}

			try
			{
				long customerId;
				// A boxed int 42 and the string "42" both give id 42; "abc" fails the parse and is
				// shown as "abc".
				if (!long.TryParse(arg.ToString(), out customerId))
				{
					return arg.ToString();
				}
				var displayText = CustomerFormaterList.GetValueByCustomerId(customerId, _customerFormaterData);

				// A null lookup result becomes an empty string, so the cell shows nothing rather
				// than null.
				if (string.IsNullOrEmpty(displayText))
				{
					return string.Empty;
				}
				return displayText;
			}
			catch (InvalidCastException)
			{
				return arg.ToString();
			}
		}

		#endregion

		public static void HandleColumn(GridColumn column, CustomerFormaterDataEnum customerFormaterData)
		{
			column.DisplayFormat.FormatType = FormatType.Custom;
			column.DisplayFormat.Format = new CustomerDataFormatProvider(customerFormaterData);
			column.FilterMode = ColumnFilterMode.DisplayText;
			column.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
			// A text editor is created when none is set so that its export mode can be set to the
			// display text.
			if (column.ColumnEdit == null)
			{
				column.ColumnEdit = new RepositoryItemTextEdit();
			}
			column.ColumnEdit.ExportMode = ExportMode.DisplayText;
			column.SortMode = ColumnSortMode.DisplayText;
			column.FilterMode = ColumnFilterMode.DisplayText;
		}
    }
}
