/*
 * Update parameters that mirror the insert list, but are identified by ContactPersonId and
 * Timestamp instead of owner fields.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_ContactPerson_UpdateParameter {
		ContactPersonId,
		Timestamp,
		Salutation,
		Initial,
		NameAffex,
		FirstName,
		LastName,
		Birthday,
		Notice,
		IsMain,
		IsMailRecipient,
		LanguageId,
		AlternativeSalutation,
		Gender,
		NewTimestamp,
		NewContactPersonId
	}
}
