/*
 * Turns an article group id in a grid or pivot cell into its display text, which it looks up in
 * one list shared by every instance. The list is loaded on first use under a lock. It is kept
 * until ClearCache drops it, and the next lookup then reloads it. HandleColumn puts a new instance
 * into a column's format settings, and the grid then calls GetFormat and Format for each value.
 */
using System;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraPivotGrid;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Translation;

// ReSharper disable once CheckNamespace
namespace Beldelin.Library.VisualElements.DataGrid.GridUtils
{
	public class ArticleGroupFormatProvider : IFormatProvider, ICustomFormatter
	{
		private ArticleGroupFormatProvider() { }

		private static readonly object Lockobject = new object();

		/// <summary>
		/// Volatile so the unlocked null check in the getter sees a list that another thread
		/// assigned inside the lock.
		/// </summary>
		private static volatile ArticleGroupList articleGroupList;
		public static ArticleGroupList ArticleGroupList
		{
			get
			{
				if (articleGroupList == null)
				{
					lock (Lockobject)
					{
						if (articleGroupList == null)
						{
							articleGroupList = ArticleGroupList.GetList();
						}
					}
				}
				return articleGroupList;
			}
		}

		/// <summary>
		/// Only drops the shared reference; existing instances keep working and reload the list
		/// lazily on their next Format call.
		/// </summary>
		public static void  ClearCache()
		{
			articleGroupList = null;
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
				// Only a boxed long passes this unboxing cast; a boxed int 5, for example, throws
				// and the catch shows "5".
				var articleGroupId = (long)arg;
				// This id is handled before the list lookup and gets the translated
				// "AdvancedInvoice" text instead.
				if (articleGroupId == -1)
				{
					return TranslatorClass.GetLanguageString("AdvancedInvoice");
				}
				var articleGroup = ArticleGroupList.GetItem(articleGroupId);
				if (articleGroup == null)
				{
					return string.Empty;
				}
				return articleGroup.Show;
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
			column.DisplayFormat.Format = new ArticleGroupFormatProvider();
			column.FilterMode = ColumnFilterMode.DisplayText;
			column.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
		}

		public static void HandleColumn(PivotGridField column)
		{
			// The formatter is set on both the cell format and the value format, so data cells and
			// field values both show group text.
			column.CellFormat.FormatType = FormatType.Custom;
			column.CellFormat.Format = new ArticleGroupFormatProvider();
			column.ValueFormat.FormatType = FormatType.Custom;
			column.ValueFormat.Format = new ArticleGroupFormatProvider();
		}
	}
}
