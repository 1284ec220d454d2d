/*
 * Displays decimal quantities in a grid column with at most two decimals and no trailing zeros,
 * right-aligned, while sorting still uses the numeric value.
 */
using System;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;

// ReSharper disable once CheckNamespace
namespace Beldelin.Library.VisualElements.DataGrid.GridUtils
{
	public class QuantityAmountFormatProvider : IFormatProvider, ICustomFormatter
	{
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
				// Only a boxed decimal unboxes here; a double or an int throws and is shown
				// through ToString, without the two-decimal rounding.
				var quantity = (decimal)arg;
				// "0.##" rounds to two places and drops trailing zeros in the current culture:
				// 3.5m gives "3.5", 2.000m gives "2" and 1.236m gives "1.24".
				return string.Format("{0:0.##}", quantity);
			}
			catch (InvalidCastException)
			{
				return arg.ToString();
			}
		}

		#endregion

		public static void HandleColumn(PromoGridColumn column)
		{
			column.DisplayFormat.FormatType = FormatType.Custom;
			column.DisplayFormat.Format = new QuantityAmountFormatProvider();
			column.FilterMode = ColumnFilterMode.DisplayText;
			column.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Far;
			// Sorting by value keeps numeric order, so 10 comes after 9, which sorting the display
			// strings would reverse.
			column.SortMode = ColumnSortMode.Value;
			if (column.ColumnEdit == null)
			{
				column.ColumnEdit = new RepositoryItemTextEdit();
			}
			column.ColumnEdit.ExportMode = ExportMode.DisplayText;
		}
	}
}
