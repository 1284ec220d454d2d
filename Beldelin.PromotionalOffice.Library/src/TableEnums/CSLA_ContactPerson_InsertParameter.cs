/*
 * Insert parameters for a contact person under an owner: name parts, birthday, notice, flags,
 * language and gender.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_ContactPerson_InsertParameter {
		OwnerId,
		OwnerReferenceTypeId,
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
		Timestamp,
		ContactPersonId
	}
}
