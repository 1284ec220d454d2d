/*
 * Parameters for inserting a color value in one language.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_ColorLanguage_InsertParameter {
		ColorId,
		LanguageId,
		Value,
		NewColorId
	}
}
