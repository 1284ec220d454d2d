/*
 * Shows indent category text for a numeric id in grid and pivot columns, looked up in one static
 * list. The list is loaded lazily under a double-checked lock and stays until ClearCache drops it.
 * The two HandleColumn overloads set up a grid column or a pivot field so that display, sorting
 * and export all use the category text.
 */
using System;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraPivotGrid;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;

// ReSharper disable once CheckNamespace
namespace Beldelin.Library.VisualElements.DataGrid.GridUtils
{
	public class IndentCategoriesFormatProvider : IFormatProvider, ICustomFormatter
	{
		private IndentCategoriesFormatProvider() { }

		private static readonly object Lockobject = new object();

		/// <summary>
		/// Volatile so the unlocked null check in the getter sees a list that another thread
		/// assigned inside the lock.
		/// </summary>
		private static volatile IndentCategoriesList indentCategoriesList;
		private static IndentCategoriesList IndentCategoriesList
		{
			get
			{
				if (indentCategoriesList == null)
				{
					lock (Lockobject)
					{
						if (indentCategoriesList == null)
						{
							indentCategoriesList = IndentCategoriesList.GetList();
						}
					}
				}
				return indentCategoriesList;
			}
		}

		public static void ClearCache()
		{
			indentCategoriesList = null;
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
				// Convert.ToInt32 accepts numeric types and numeric strings, so 7L and "7" both
				// give 7. A value with no conversion throws InvalidCastException and shows its own
				// text, while a non-numeric string throws FormatException, which this catch does
				// not handle.
				var indentCategoryId = Convert.ToInt32(arg);
				var indentCategories = IndentCategoriesList.GetItem(indentCategoryId);
				// An unknown id gives an empty cell, unlike ColorFormatProvider, which shows a
				// placeholder text.
				if (indentCategories == null)
				{
					return string.Empty;
				}

				return indentCategories.Show;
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
			column.DisplayFormat.Format = new IndentCategoriesFormatProvider();
			column.FilterMode = ColumnFilterMode.DisplayText;
			column.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;

			column.SortMode = ColumnSortMode.DisplayText;

			if (column.ColumnEdit == null)
			{
				column.ColumnEdit = new RepositoryItemTextEdit();
			}
			column.ColumnEdit.ExportMode = ExportMode.DisplayText;
		}


		public static void HandleColumn(PivotGridField column)
		{
			// Setting both cell and value formats makes data cells and field values show category
			// text; sorting and export then follow that text.
			column.CellFormat.FormatType = FormatType.Custom;
			column.CellFormat.Format = new IndentCategoriesFormatProvider();
			column.ValueFormat.FormatType = FormatType.Custom;
			column.ValueFormat.Format = new IndentCategoriesFormatProvider();

			column.SortMode = PivotSortMode.DisplayText;

			if (column.FieldEdit == null)
			{
				column.FieldEdit = new RepositoryItemTextEdit();
			}
			column.FieldEdit.ExportMode = ExportMode.DisplayText;
		}
	}
}
