/*
 * OwnerId is 0, PrimaryReferenceTypeId is 1 and Filter is 2, numbered by declaration order.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum _Address_GetByOwnerParameter
    {
        OwnerId,

        PrimaryReferenceTypeId,

        Filter,
    }
}
