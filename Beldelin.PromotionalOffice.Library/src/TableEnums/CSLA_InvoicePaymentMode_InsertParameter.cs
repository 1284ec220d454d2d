/*
 * The invoice counterpart of the indent payment mode insert, identified by InvoiceId instead of
 * IndentId.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_InvoicePaymentMode_InsertParameter {
		InvoiceId,
		PaymentModeId,
		PaymentTarget,
		Skonto,
		Show,
		Description,
		NewInvoicePaymentModeId,
		NewTIMESTAMP,
        UseOwnShowValue
	}
}
