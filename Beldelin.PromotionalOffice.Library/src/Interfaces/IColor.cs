/*
 * Read-only colour id together with its key string.
 */
namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface IColor
    {
        long ColorId { get; }
        string ColorKey { get; }
    }
}
