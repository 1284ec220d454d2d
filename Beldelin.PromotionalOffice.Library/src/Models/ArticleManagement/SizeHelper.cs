using Beldelin.PromotionalOffice.Library.Interfaces;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
	/// <summary>
	/// Looks up size names from the Sizes list for a given size id.
	/// </summary>
	public class SizeHelper
	{
        /// <summary>
        /// Resolves the name of the size.
        /// </summary>
        /// <param name="sizedId">The size id.</param>
        /// <returns>The size name.</returns>
        public static string GetSizeName(long sizedId)
        {
            // This overload always uses the default language and no reference type.
            var sizes = Sizes.GetList(PromotionalOffice.Common.Language.DefaultLanguage);
            // GetItemByKey returning null for an unknown id would make this throw.
            return sizes.GetItemByKey(sizedId).Value;
        }

        /// <summary>
        /// Resolves the name of the size.
        /// </summary>
        /// <param name="sizeId">The size id.</param>
        /// <param name="language">The language.</param>
        /// <param name="primaryReferenceType">Type of the primary reference.</param>
        /// <returns>The size name.</returns>
        public static string GetSizeName(long sizeId, PromotionalOffice.Common.Language language, PromotionalOffice.Common.PrimaryReferenceType primaryReferenceType)
        {
            var sizes = Sizes.GetList(primaryReferenceType, language);
            return sizes.GetItemByKey(sizeId).Value;
        }
	}
}
