/*
 * Declares three constants: OwnerId 0, PrimaryReferenceTypeId 1 and SourceId 2.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_SaleTax_LinkParameter
    {
        OwnerId,
        PrimaryReferenceTypeId,
        SourceId,
    }
}
