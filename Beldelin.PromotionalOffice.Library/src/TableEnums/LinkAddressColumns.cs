/*
 * Declares three constants: SourceId 0, TargetId 1 and PrimaryReferenceTypeId 2.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum LinkAddressColumns
    {
        SourceId,
        TargetId,
        PrimaryReferenceTypeId,
    }
}
