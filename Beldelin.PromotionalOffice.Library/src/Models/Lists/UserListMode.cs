/*
 * Ways of listing users: short names, full names, or all. ShortNames is value 0 and the default.
 */
namespace Beldelin.PromotionalOffice.Library.Models.Lists
{
    public enum UserListMode
    {
        ShortNames,
        FullNames,
        All
    }
}
