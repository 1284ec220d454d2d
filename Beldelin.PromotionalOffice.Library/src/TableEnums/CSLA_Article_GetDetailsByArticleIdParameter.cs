/*
 * Parameters for fetching details of one ArticleId in a given LanguageId.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Article_GetDetailsByArticleIdParameter
    {
        ArticleId,
        LanguageId
    }
}
