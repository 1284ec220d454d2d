/*
 * Insert parameters for a collective invoice, with slots for the new id and TIMESTAMP.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_CollectiveInvoice_InsertParameter
    {
        Show,
        Description, 
        NewCollectiveInvoiceId, 
        NewTIMESTAMP
    }
}
