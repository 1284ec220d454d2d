/*
 * Insert parameters for a dispatch type. Its id follows Timestamp.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_DispatchType_InsertParameter {
		Show,
		Description,
		Timestamp,
		DispatchTypeId
	}
}
