/*
 * Declares five constants numbered 0 to 4; tenderId, at 1, is the only one that starts with a
 * lower-case letter.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Tender_SelectArticleForPositionParameter
    {
        LinkArticleColorSizeId,
        tenderId,
        AgentLanguageId,
        ContactPersonLanguageId,
        StorageLocationId,
    }
}
