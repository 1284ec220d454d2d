/*
 * Read-only size id together with its key string.
 */
namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface ISize
    {
        long SizeId { get; }
        string SizeKey { get; }
    }
}
