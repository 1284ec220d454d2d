/*
 * Parameters for inserting a customer user event by Name and Description.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_CustomerUserEvent_InsertParameter {
		Name,
		Description,
		CustomerUserEventId
	}
}
