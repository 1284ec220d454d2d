/*
 * Lists three link parameters: OwnerId is 0, PrimaryReferenceTypeId is 1 and SourceId is 2.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_PMSColor_LinkParameter
    {
        OwnerId,
        PrimaryReferenceTypeId,
        SourceId
    }
}
