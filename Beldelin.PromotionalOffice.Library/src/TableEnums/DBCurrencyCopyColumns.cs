/*
 * Declares seven constants numbered 0 to 6; TargetId at 5 puts TIMESTAMP at 6, not 5 as in
 * DBCurrencyColumns.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum DBCurrencyCopyColumns
    {
        DBCurrencyCopyId,
        Show,
        Factor,
        UpdateTime,
        PrimaryReferenceTypeId,
        TargetId,
        TIMESTAMP,
    }
}
