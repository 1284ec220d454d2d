/*
 * Two directions for moving through tree levels: downward or upward.
 */
namespace Beldelin.PromotionalOffice.Modules.FileSystem.Common
{
    public enum LevelDirection
    {
        Downward,
        Upward
    }
}
