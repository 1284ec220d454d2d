/*
 * Shows an ArticleTextType enum value in a grid column as translated text, using the enum member's
 * name as the translation key. The translator is either injected or, in the parameterless
 * constructor, taken from the application's service locator. HandleColumn also gets the formatter
 * itself from that locator.
 */
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Module.Translator;
using System;
using Microsoft.Practices.Unity;

// ReSharper disable once CheckNamespace
namespace Beldelin.Library.VisualElements.DataGrid.GridUtils
{
	public class ArticleTextTypeFormatter : IFormatProvider, ICustomFormatter
	{
		private readonly ITranslatorModule _translator;

		public ArticleTextTypeFormatter([Dependency] ITranslatorModule translator)
		{
			_translator = translator;
		}
		public ArticleTextTypeFormatter()
			:this(DefaultApplicationContext.Current.GetService<ITranslatorModule>())
		{
			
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
			// A non-ArticleTextType argument throws from this cast, since nothing is caught.
			// The enum member name is the translation key.
			var value = (ArticleTextType) arg;
		    return _translator.GetLanguageString(value.ToString());
		}

		#endregion

		public static void HandleColumn(PromoGridColumn column)
		{
			column.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
			// Unlike the other HandleColumn methods, the formatter is taken from the application
			// context rather than created with new.
			column.DisplayFormat.Format = DefaultApplicationContext.Current.GetService<ArticleTextTypeFormatter>();
		}
	}
}
