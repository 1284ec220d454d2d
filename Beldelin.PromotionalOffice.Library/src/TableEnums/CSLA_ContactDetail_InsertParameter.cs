/*
 * Insert parameters for a contact detail owned by OwnerId and OwnerReferenceTypeId.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_ContactDetail_InsertParameter {
		OwnerId,
		OwnerReferenceTypeId,
		Value,
		IsMain,
		ContactDetailTypeId,
		IsTemp,
		Timestamp,
		ContactDetailId
	}
}
