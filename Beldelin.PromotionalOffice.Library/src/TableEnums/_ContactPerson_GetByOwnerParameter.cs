/*
 * The enum's name is the StoredProcedures member _ContactPerson_GetByOwner plus Parameter; OwnerId
 * is 0 and PrimaryReferenceTypeId is 1.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum _ContactPerson_GetByOwnerParameter
    {
        OwnerId,

        PrimaryReferenceTypeId,
    }
}
