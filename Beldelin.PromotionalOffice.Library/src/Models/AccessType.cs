/*
 * Access levels with explicit values 0 to 4, so reordering members keeps their numbers.
 */
namespace Beldelin.PromotionalOffice.Library.Models
{
    public enum AccessType
    {
        Read = 0,
        write = 1,
        create = 2,
        Delete = 3,
        Cancelation = 4
    }
}
