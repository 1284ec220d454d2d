/*
 * Holds per color-and-size info entries for one article: GetByArticleId fills the whole list
 * through a command, and GetItem then finds one entry by its link id.
 */
using System;
using System.Linq;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.Models;

namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog {
    /// <summary>
    /// Liste der Daten über einen Artikel.
    /// </summary>
    [Serializable]
    public class ArticleInfoDialogAdditionalInfoList : DisposableBusinessListBase<ArticleInfoDialogAdditionalInfoList, ArticleInfoDialogAdditionalInfoItem> {
        /// <summary>
        /// Gibt den Artiel der ArtikelFarbeGrössenverbindungId zurücl
        /// </summary>
        public ArticleInfoDialogAdditionalInfoItem GetItem(long linkArticleColorSizeId) {
            // Linear search that returns the first match, or null when no entry has that id.
            return this.FirstOrDefault(item => item.LinkArticleColorSizeId == linkArticleColorSizeId);
        }

        public static ArticleInfoDialogAdditionalInfoList GetByArticleId(long articleId) {
            // The command builds and returns the complete list; nothing is added here.
            return CreateArticleInfoDialogAdditionalInfoListCommand.Execute(articleId);
        }
    }
}
