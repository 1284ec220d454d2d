/*
 * Insert parameters for an indent's payment mode, with target, Skonto, texts and UseOwnShowValue.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_IndentPaymentMode_InsertParameter {
		IndentId,
		PaymentModeId,
		PaymentTarget,
		Skonto,
		Show,
		Description,
		NewIndentPaymentModeId,
		NewTIMESTAMP,
        UseOwnShowValue
	}
}
