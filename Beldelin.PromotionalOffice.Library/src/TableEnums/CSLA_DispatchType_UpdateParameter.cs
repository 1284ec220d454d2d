/*
 * Dispatch type update parameters, identified by the current id and Timestamp.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_DispatchType_UpdateParameter {
		DispatchTypeId,
		Timestamp,
		Show,
		Description,
		NewTimestamp,
		NewDispatchTypeId
	}
}
