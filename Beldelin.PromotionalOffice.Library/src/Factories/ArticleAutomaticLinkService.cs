/*
 * Runs the two data-portal commands behind the automatic article link dialog. One command builds a
 * data list for an article in the current user's language, and the other saves an edited list.
 * Both methods catch DataPortalException and throw its BusinessException instead, so callers get
 * the business error rather than the portal wrapper.
 */
using Csla;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleAutomaticLink;

namespace Beldelin.PromotionalOffice.Library.Factories
{
    public static class ArticleAutomaticLinkService
    {
        public static ArticleAutomaticLinkDataList GetArticleAutomaticLinkDataList(long articleId)
        {
            try
            {
                var command = new LinkLacsForAutomaticalCreateCommand(
              articleId,
              PromotionalOfficePrincipalBase.User.Language);

                command = DataPortal.Execute(command);
                // The rules are checked and the list is marked old before it is returned, so it
                // starts with its validation state set and counts as existing data, not new data.
                command.Result.CheckValidationRules();
                command.Result.MarkAsOld();
                return command.Result;
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
            
        }

        public static void Save(ArticleAutomaticLinkDataList dataList)
        {
            try
            {
                var command = new LinkLacsForAutomaticalSaveObjectCommand(dataList);
                DataPortal.Execute(command);
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }
    }
}
