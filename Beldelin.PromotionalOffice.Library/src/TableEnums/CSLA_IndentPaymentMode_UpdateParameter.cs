/*
 * Update parameters for an indent payment mode. UseOwnShowValue comes last, after NewTIMESTAMP.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_IndentPaymentMode_UpdateParameter {
		IndentPaymentModeId,
		PaymentModeId,
		PaymentTarget,
		Skonto,
		Show,
		Description,
		TIMESTAMP,
		NewTIMESTAMP,
        UseOwnShowValue
	}
}
