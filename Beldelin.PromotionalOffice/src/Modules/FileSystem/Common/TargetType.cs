/*
 * Distinguishes whether a target is a file or a directory.
 */
namespace Beldelin.PromotionalOffice.Modules.FileSystem.Common
{
    public enum TargetType
    {
        File,
        Directory
    }
}
