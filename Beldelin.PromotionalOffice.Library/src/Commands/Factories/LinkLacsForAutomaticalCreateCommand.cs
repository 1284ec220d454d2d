/*
 * Builds the dialog data for one article's automatic links. Each enabled color/size entry of the
 * article becomes one row, and each automatic-insert link that starts from that entry becomes a
 * sub row. For every link, the command looks up the target article and its color/size entry to
 * fill in the name in the requested language, the article number and the color/size name. The
 * constructor only stores the article id and language. DataPortal_Execute does all the loading and
 * fills Result, which stays null until it runs.
 */
namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    using System;
    using System.Linq;

    using Beldelin.PromotionalOffice.Common;
    using Beldelin.PromotionalOffice.Library.DialogModels.ArticleAutomaticLink;
    using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
    using Beldelin.PromotionalOffice.Library.Models.Base;

    [Serializable]
    internal class LinkLacsForAutomaticalCreateCommand : POCommandBase<LinkLacsForAutomaticalCreateCommand>
    {
        private readonly long _articleId;

        /// <summary>
        /// Set only by DataPortal_Execute and exposed through Result.
        /// </summary>
        private ArticleAutomaticLinkDataList _result;
        
        private readonly Language _language;

        public LinkLacsForAutomaticalCreateCommand(long articleId, Language language)
        {
            this._articleId = articleId;
            this._language = language;
        }

        public ArticleAutomaticLinkDataList Result
        {
            get
            {
                return this._result;
            }
        }

        protected override void DataPortal_Execute()
        {
            // A new list is created on each execution, so running the command again replaces the
            // previous result rather than adding to it.
            this._result = new ArticleAutomaticLinkDataList();
            this._result.ArticleId = this._articleId;

            var article = Article.GetArticle(this._articleId);
            foreach (var item in article.ArticleColorSizes)
            {
                // Disabled entries get no row, and their links are not loaded.
                if (item.Enabled)
                {
                    var newData = this._result.AddNew();
                    var texts = article.ArticleTexts.GetByLanguage(this._language);
                    // The first text matching the language becomes the name for the row and all
                    // its sub rows; an article with no text in that language makes First throw and
                    // ends the execution.
                    var text = texts.First();
                    newData.ArticleName = text.Value;
                    newData.ArticleNumber = article.ArticleNumber;
                    newData.ColorSizeName = item.ColorSizeName();
                    newData.LacsID = item.LinkArticleColorSizeId;
                    var linkLacs = LinkLacsForAutomaticalInsertList.GetListByLinkArticleColorSizeId(item.LinkArticleColorSizeId);
                    foreach (var link in linkLacs)
                    {
                        // The From fields repeat the parent row's values, so each sub row carries
                        // both ends of its link.
                        var newSubData = newData.SubList.AddNew();
                        newSubData.FromArticleName = text.Value;
                        newSubData.FromArticleNumber = article.ArticleNumber;
                        newSubData.FromColorSizeName = item.ColorSizeName();
                        newSubData.FromLacsID = item.LinkArticleColorSizeId;
                        newSubData.LinkLacsForAutomaticalInsertId = link.PrimaryId;
                        // The target article is found through the link's target entry id, and that
                        // same id then selects the entry within it.
                        var toArticle = Article.GetByLinkArticleColorSizeId(link.ToLacsId);
                        var toLacs = toArticle.ArticleColorSizes.GetItem(link.ToLacsId);
                        newSubData.Quantity = link.Quantity;
                        var connectedText = toArticle.ArticleTexts.GetByLanguage(this._language);
                        newSubData.ToArticleName = connectedText.First().Value;
                        newSubData.ToArticleNumber = toArticle.ArticleNumber;
                        newSubData.ToColorSizeName = toLacs.ColorSizeName();
                        newSubData.ToLacsID = link.ToLacsId;
                        newSubData.ToArticleId = toArticle.ArticleId;
                    }
                }
            }

            // Called only after every row and sub row has been added.
            this._result.MarkAsOld();
        }
    }
}
