/*
 * Link parameters: an owner id, its PrimaryReferenceTypeId, and the SourceId.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_CollectiveInvoice_LinkParameter
    {
        OwnerId,
        PrimaryReferenceTypeId,
        SourceId
    }
}
