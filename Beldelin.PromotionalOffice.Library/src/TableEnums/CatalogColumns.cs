/*
 * Declares five constants numbered 0 to 4, from CatalogId to TIMESTAMP.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CatalogColumns
    {
        CatalogId,
        Show,
        UpdateTime,
        PrimaryReferenceTypeId,
        TIMESTAMP,
    }
}
