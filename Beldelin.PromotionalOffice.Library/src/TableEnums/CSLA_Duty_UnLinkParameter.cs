/*
 * The same three parameters as the duty link, used for unlinking.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Duty_UnLinkParameter
    {
        OwnerId,
        PrimaryReferenceTypeId,
        SourceId
    }
}
