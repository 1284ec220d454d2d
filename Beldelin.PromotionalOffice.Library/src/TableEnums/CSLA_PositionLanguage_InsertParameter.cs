/*
 * Lists four insert parameters: PositionId is 0, LanguageId is 1, Value is 2 and NewPositionId is
 * 3.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_PositionLanguage_InsertParameter
    {
        PositionId,
        LanguageId,
        Value,
        NewPositionId
    }
}
