/*
 * Looks up a colour's display name by id in the Colors list, either for a given language and
 * reference type or for the default language alone.
 */
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
	using System.ComponentModel.DataAnnotations;

	using Csla;

	using Beldelin.PromotionalOffice.Common;

	public class ColorHelper
	{
		public static string GetColorName(long colorId, Language defaultLanguage, PrimaryReferenceType primaryReferenceType)
		{
			var colors = Colors.GetList(primaryReferenceType, defaultLanguage);
			return colors.GetItemByKey(colorId).Value;
		}

		public static string GetColorName(long colorId)
		{
			var colors = Colors.GetList(Language.DefaultLanguage);
			return colors.GetItemByKey(colorId).Value;
		}
	}
}
