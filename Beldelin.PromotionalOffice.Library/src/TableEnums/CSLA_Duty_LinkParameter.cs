/*
 * Link parameters that match the collective invoice link: owner, reference type and source.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Duty_LinkParameter
    {
        OwnerId,
        PrimaryReferenceTypeId,
        SourceId
    }
}
