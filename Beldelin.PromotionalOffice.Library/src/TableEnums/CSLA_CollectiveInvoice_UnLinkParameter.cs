/*
 * The same three parameters as the collective invoice link, used for unlinking.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_CollectiveInvoice_UnLinkParameter
    {
        OwnerId,
        PrimaryReferenceTypeId,
        SourceId
    }
}
