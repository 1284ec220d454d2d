/*
 * Maps a color id in a grid column to its text for one reference type and language. The color list
 * is loaded on the first Format call and cached per instance. Setting PrimaryReferenceType or
 * Language to a different value, or calling Refresh, drops the list, so the next Format reloads it
 * with the current settings. Ids that are missing from the list show ItemNotFoundText, and
 * non-long values show their own text.
 */
using System;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;

// ReSharper disable once CheckNamespace
namespace Beldelin.Library.VisualElements.DataGrid.GridUtils
{
    public class	ColorFormatProvider : IFormatProvider, ICustomFormatter
    {
        private PrimaryReferenceType _primaryReferenceType;
        private Language _language;
        private Colors _colors;
        public String ItemNotFoundText {
            get { return _itemNotFoundText; }
            set { _itemNotFoundText = value; }
        }
        /// <summary>
        /// Returned unchanged for ids that are not in the list; it is not translated here.
        /// </summary>
        private string _itemNotFoundText = "TranslationMissing";

		public ColorFormatProvider(PrimaryReferenceType primaryReferenceType, Language language)
		{
			_primaryReferenceType = primaryReferenceType;
			_language = language;
		}
		public ColorFormatProvider()
		{
			_primaryReferenceType = PrimaryReferenceType.None;
			_language = Language.DefaultLanguage;
		}
		#region Implementation of IFormatProvider

		public object GetFormat(Type formatType)
		{
			return this;
		}

		#endregion

		public PrimaryReferenceType PrimaryReferenceType
		{
			get { return _primaryReferenceType; }
			// Only a real change clears the cached list; assigning the same value keeps it.
			set
			{
				if (_primaryReferenceType != value)
				{
					ResetColorList();
				}
				_primaryReferenceType = value;
			}
		}

		public Language Language
		{
			get { return _language; }
			set
			{
				if (_language != value)
				{
					ResetColorList();
				}
				_language = value;
			}
		}

		private void ResetColorList()
		{
			_colors = null;
		}

		#region Implementation of ICustomFormatter

		public string Format(string format, object arg, IFormatProvider formatProvider)
		{
			if (arg == null)
			{
				return string.Empty;
			}
			try
			{
				// Only a boxed long unboxes; a boxed int 3 throws InvalidCastException and is
				// shown as "3".
				var colorId = (long)arg;
				var found = GetList().GetItemByKey(colorId);
				if (found == null)
				{
					return ItemNotFoundText;
				}
				return found.Value;
			}
			catch (InvalidCastException)
			{
				return arg.ToString();
			}
		}
		/// <summary>
		/// Loads lazily, without a lock, into a cache that belongs to this instance only.
		/// </summary>
		private Colors GetList()
		{
			if (_colors == null)
			{
				_colors = Colors.GetList(_primaryReferenceType, _language);
			}
			return _colors;
		}
		#endregion

		public void Refresh()
		{
			_colors = null;
		}

		public static void HandleColumn(PromoGridColumn column)
		{
			column.DisplayFormat.FormatType = FormatType.Custom;
			column.DisplayFormat.Format = new ColorFormatProvider();
			column.FilterMode = ColumnFilterMode.DisplayText;
			column.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
			// A text editor is created when none is set so that the export mode has an item to
			// apply to; export and sorting then use the color text rather than the id.
			if (column.ColumnEdit == null)
			{
				column.ColumnEdit = new RepositoryItemTextEdit();
			}
			column.ColumnEdit.ExportMode = ExportMode.DisplayText;
			column.SortMode = ColumnSortMode.DisplayText;
		}
	}
}
