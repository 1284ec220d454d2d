/*
 * Holds the insert enum's four names with identical values, from PositionId at 0 to NewPositionId
 * at 3.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_PositionLanguage_UpdateParameter
    {
        PositionId,
        LanguageId,
        Value,
        NewPositionId
    }
}
