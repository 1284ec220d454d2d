/*
 * Adds extension methods that give display names for the size and color of order positions and
 * finishing positions. Each reads the position's id and passes it to SizeHelper or ColorHelper in
 * Language.DefaultLanguage. Plain positions pass their own ArticleType as the lookup kind;
 * finishing positions always pass the Betterment reference type.
 */
using Csla.Rules;
using Csla.Rules.CommonRules;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Csla.Serialization;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.BusinessRules;
using Beldelin.PromotionalOffice.Common;
using Csla.Server;
using Csla.Core;
using Beldelin.PromotionalOffice.Library.Models.OrderManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;


namespace Beldelin.PromotionalOffice.Library.Models.Base
{
    /// <summary>
    /// Each name has two overloads; the compiler picks one from the static type of the receiver,
    /// POPositionBase or POPositionBettermentBase.
    /// </summary>
    public static class POPositionBettermentExtension
    {
        public static string SizeName<T>(this POPositionBase<T> position) where T : POPositionBase<T>
        {
            var size = position.SizeId;
            // The lookup is in the default language, and the position's ArticleType selects which
            // kind of size is looked up for the id.
            return SizeHelper.GetSizeName(size, Language.DefaultLanguage, position.ArticleType);
        }

        public static string ColorName<T>(this POPositionBase<T> position) where T : POPositionBase<T>
        {
            var color = position.ColorId;
            // Same pattern as SizeName: the color id is looked up for the position's ArticleType
            // in the default language.
            return ColorHelper.GetColorName(color, Language.DefaultLanguage, position.ArticleType);
        }
        /// <summary>
        /// Matches finishing positions; only the size id comes from the position.
        /// </summary>
        public static string SizeName<T>(this POPositionBettermentBase<T> position) where T : POPositionBettermentBase<T>
        {
            var size = position.SizeId;
            // Finishing positions always use the Betterment reference type for the
            // lookup, not an article type.
            return SizeHelper.GetSizeName(size, Language.DefaultLanguage, PromotionalOffice.Common.PrimaryReferenceType.Betterment);
        }

        /// <summary>
        /// Matches finishing positions; only the color id comes from the position, while the lookup
        /// kind is fixed.
        /// </summary>
        public static string ColorName<T>(this POPositionBettermentBase<T> position) where T : POPositionBettermentBase<T>
        {
            var color = position.ColorId;
            return ColorHelper.GetColorName(color, Language.DefaultLanguage, PromotionalOffice.Common.PrimaryReferenceType.Betterment);
        }
    }
}
