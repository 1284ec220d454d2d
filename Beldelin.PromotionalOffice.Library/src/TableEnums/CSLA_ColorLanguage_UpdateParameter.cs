/*
 * The same members as the color language insert, used for updates.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_ColorLanguage_UpdateParameter {
		ColorId,
		LanguageId,
		Value,
		NewColorId
	}
}
