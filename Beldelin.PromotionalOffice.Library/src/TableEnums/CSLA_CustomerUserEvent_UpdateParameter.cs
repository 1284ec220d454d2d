/*
 * Update parameters for a customer user event, including an IsDeleted flag and TIMESTAMP.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_CustomerUserEvent_UpdateParameter {
		CustomerUserEventId,
		Name,
		Description,
		IsDeleted,
		TIMESTAMP
	}
}
