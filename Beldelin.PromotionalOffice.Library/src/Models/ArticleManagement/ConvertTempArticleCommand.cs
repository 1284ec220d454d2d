/*
 * Clears the temporary flag on one article and on every position row that references it, in a
 * single batch of updates. The static Execute method builds the command, runs it through the data
 * portal and returns the result object that DataPortal_Execute filled in. If the
 * "AllowDuplicateArticle" setting is off, the article's own number is first checked with
 * Article.MyArticleNumberExistsCommand. A match stops the command with an error code, and no flags
 * are changed.
 */
using System;
using Beldelin.PromotionalOffice.DataLayer;
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    internal class ConvertTempArticleCommand : POCommandBase<ConvertTempArticleCommand>
    {
        private readonly long _articleId;
        /// <summary>
        /// Created fresh on each execution and read from the instance that DataPortal.Execute
        /// returns, not from the local command object.
        /// </summary>
        private ConvertTempArticleCommandResult _result;

        private ConvertTempArticleCommand(long articleId)
        {
            _articleId = articleId;
        }

        protected override void DataPortal_Execute()
        {
            _result = new ConvertTempArticleCommandResult();

            using (var ctx = Database.GetConnectionManager())
            {
                var settings = POSettings.GetSettingObject(false);
                // The setting is read before any update, so a match on the number check leaves the
                // database untouched.
                var isAllowDuplicates = settings.GetSettingBool("DefaultValues", "AllowDuplicateArticle");

                if (!isAllowDuplicates)
                {
                    // Get article
                    string myArticleNumber;
                    using (var cmd = ctx.CreateCommand())
                    {
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.CommandText = @"SELECT [Article].[MyArticleNumber] FROM [Article] WHERE [Article].[ArticleId] = @ArticleId";
                        cmd.Parameters.Add("ArticleId", SqlType.BigInt).Value = _articleId;

                        using (var reader = new SafeDataReader(cmd.ExecuteReader()))
                        {
                            // The single row for the article supplies its number; only column 0 is
                            // read.
                            reader.Read();
                            myArticleNumber = reader.GetString(0);
                        }
                    }

                    // On a match the method returns with Success still false and Error holding a
                    // code string rather than a message.
                    if (Article.MyArticleNumberExistsCommand.Exists(myArticleNumber, _articleId))
                    {
                        _result.Error = "DuplicateMyArticleNotAllowed";
                        return;
                    }
                }

                using (var cmd = ctx.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;

                    // All seven statements share @ArticleId; a table with no rows for the article
                    // just updates zero rows.
                    cmd.CommandText = @"
UPDATE [Article] SET [IsTemp] = 0 WHERE [Article].[ArticleId] = @ArticleId
UPDATE [TenderPosition] SET [IsTemp] = 0 WHERE [TenderPosition].[ArticleId] = @ArticleId
UPDATE [IndentPosition] SET [IsTemp] = 0 WHERE [IndentPosition].[ArticleId] = @ArticleId
UPDATE [PackingListPosition] SET [IsTemp] = 0 WHERE [PackingListPosition].[ArticleId] = @ArticleId
UPDATE [LieferscheinPosition] SET [IsTemp] = 0 WHERE [LieferscheinPosition].[ArticleId] = @ArticleId
UPDATE [InvoicePosition] SET [IsTemp] = 0 WHERE [InvoicePosition].[ArticleId] = @ArticleId
UPDATE [CreditNotePosition] SET [IsTemp] = 0 WHERE [CreditNotePosition].[ArticleId] = @ArticleId";

                    cmd.Parameters.Add("ArticleId", SqlType.BigInt).Value = _articleId;
                    cmd.ExecuteNonQuery();

                    // Success is set only after the batch returns without throwing; an exception
                    // from the database propagates to the caller.
                    _result.Success = true;
                }
            }
        }

        public static ConvertTempArticleCommandResult Execute(long articleId)
        {
            var command = new ConvertTempArticleCommand(articleId);
            return DataPortal.Execute(command)._result;
        }
    }

    /// <summary>
    /// The setters are internal, so code outside this assembly can read the outcome but not change
    /// it.
    /// </summary>
    [Serializable]
    public class ConvertTempArticleCommandResult
    {
        public bool Success { get; internal set; }
        public string Error { get; internal set; }
    }
}
