/*
 * A minimal contact detail save: id, Timestamp and Value, with slots for the new timestamp and id.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_ContactDetail_SimpleSaveParameter {
		ContactDetailId,
		Timestamp,
		Value,
		NewTimestamp,
		NewContactDetailId
	}
}
