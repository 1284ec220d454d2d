/*
 * Declares two constants, ArticleId valued 0 and LanguageId valued 1.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_TenderPositionView_GetByArticleIdLanguageIdParameter
    {
        ArticleId,
        LanguageId,
    }
}
