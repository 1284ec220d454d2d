/*
 * OwnerId is 0 and PrimaryReferenceTypeId is 1, the same names and values as in
 * _ContactPerson_GetByOwnerParameter.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum _ArticleGroup_GetByOwnerParameter
    {
        OwnerId,

        PrimaryReferenceTypeId,
    }
}
