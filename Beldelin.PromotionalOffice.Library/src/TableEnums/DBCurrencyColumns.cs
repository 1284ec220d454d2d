/*
 * Declares six constants numbered 0 to 5, from DBCurrencyId to TIMESTAMP.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum DBCurrencyColumns
    {
        DBCurrencyId,
        Show,
        Factor,
        UpdateTime,
        PrimaryReferenceTypeId,
        TIMESTAMP,
    }
}
