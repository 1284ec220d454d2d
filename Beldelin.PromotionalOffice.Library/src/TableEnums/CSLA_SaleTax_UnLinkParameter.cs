/*
 * Lists the same three members in the same order as CSLA_SaleTax_LinkParameter, so their values
 * match.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_SaleTax_UnLinkParameter
    {
        OwnerId,
        PrimaryReferenceTypeId,
        SourceId,
    }
}
