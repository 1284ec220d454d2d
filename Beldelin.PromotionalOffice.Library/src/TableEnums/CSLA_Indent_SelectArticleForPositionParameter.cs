/*
 * Parameters for picking an article into an indent position, with agent and contact-person
 * languages and a storage location.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Indent_SelectArticleForPositionParameter
    {
        LinkArticleColorSizeId,
        IndentId,
        AgentLanguageId,
        ContactPersonLanguageId,
        StorageLocationId
    }
}
