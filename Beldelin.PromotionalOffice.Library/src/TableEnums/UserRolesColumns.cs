/*
 * RoleId is 0 and UserId is 1; swapping the two lines would also swap their values.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum UserRolesColumns
    {
        RoleId,

        UserId,
    }
}
