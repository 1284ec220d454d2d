/*
 * Declares nine constants numbered 0 to 8, with ContactPersonId first and OwnerTypeId, OwnerId and
 * OwnerName last.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum ContactPersonListViewColumns
    {
        ContactPersonId,
        Birthday,
        FirstName,
        LastName,
        EMailValue,
        PhonenumberValue,
        OwnerTypeId,
        OwnerId,
        OwnerName,
    }
}
