/*
 * Color code update parameters for three timeframe states, plus TIMESTAMP.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_ColorCode_UpdateParameter {
		IsInTimeframe,
		ItsCriticalTimeframe,
		ExceededTimeframe,
		TIMESTAMP
	}
}
