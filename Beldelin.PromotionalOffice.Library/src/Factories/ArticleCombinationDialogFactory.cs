/*
 * Static facade for the article combination dialogs. Each method passes its arguments straight to
 * the static Execute of one command and returns that command's result, with no logic of its own.
 * The commands load the dialog object by article id, build combination items from article search
 * results, save the finished dialog object, and build the add-combination dialog object.
 */
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.DialogModels.AddCombinationDialogModel;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination;
using Beldelin.PromotionalOffice.Library.SearchModels.Article;

namespace Beldelin.PromotionalOffice.Library.Factories
{
    public static class ArticleCombinationDialogFactory
    {
        /// <summary>
        /// Gets the dialog item.
        /// </summary>
        /// <param name="articleId">The article id.</param>
        /// <returns></returns>
        public static ArticleCombinationDialogItem GetDialogItem(long articleId)
        {
            return ArticleCombinationCreateDialogObjectCommand.Execute(articleId);
        }
        /// <summary>
        /// Gets the combination item.
        /// </summary>
        /// <param name="articleOverviewItem">The article overview item.</param>
        /// <returns></returns>
        public static ArticleCombinationDialogCombinationItem GetCombinationItem(ArticleSearchResultItem articleOverviewItem)
        {
            return ArticleCombinationCreateCombinationItemCommand.Execute(articleOverviewItem);
        }
        /// <summary>
        /// Saves the changes.
        /// </summary>
        /// <param name="articleCombinationDialogItem">The article combination dialog item.</param>
        public static void SaveChanges(ArticleCombinationDialogItem articleCombinationDialogItem)
        {
            ArticleCombinationSaveDialogObjectCommand.Execute(articleCombinationDialogItem);
        }

        /// <summary>
        /// Builds the add-combination dialog object for an article, an optional customer, a list of
        /// price-group sign ids and the date used for price calculation. All of them go to the
        /// command unchanged, and customerId may be null.
        /// </summary>
        public static AddCombinationDialogObject CreateAddCombinationDialogMainObject(long articleId, long? customerId, List<long> priceGroupSignIdList, DateTime insertDateForPriceCalculation)
        {
            return AddArticleCombinationCreateDialogObjectCommand.Execute(articleId, customerId, priceGroupSignIdList, insertDateForPriceCalculation);
        }
    }
}
