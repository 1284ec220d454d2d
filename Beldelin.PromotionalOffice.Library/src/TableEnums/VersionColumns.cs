/*
 * A single member, VersionNumber, whose value 0 equals default(VersionColumns).
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum VersionColumns
    {
        VersionNumber,
    }
}
