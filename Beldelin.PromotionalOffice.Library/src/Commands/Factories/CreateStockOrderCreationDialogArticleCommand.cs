/*
 * Builds one article entry for the stock order dialog from a stored article. Names and
 * descriptions are read in the user's language for display and in the main supplier's language for
 * the supplier-facing texts. One color/size item is added per enabled color/size combination, each
 * starting with a zero quantity to order and today's latest delivery date. When no combination is
 * enabled the result is null, and Execute passes that null to the caller without checking rules.
 */
using System;
using System.Collections.Generic;
using Csla;
using Beldelin.PromotionalOffice.Library.DialogModels.StockOrderDialog;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    [Serializable]
    class CreateStockOrderCreationDialogArticleCommand : POCommandBase<CreateStockOrderCreationDialogArticleCommand>
    {
        private readonly long _articleId;
        private StockOrderCreationDialogArticleItem _result;
        
        private CreateStockOrderCreationDialogArticleCommand(long articleId)
        {
            _articleId = articleId;
        }

        protected override void DataPortal_Execute()
        {
            _result = StockOrderCreationDialogArticleItem.Create();
            Article article = Article.GetArticle(_articleId);
            // The main supplier is loaded only to learn its language. The supplier article name,
            // description, supplier text, color names and size names all use that language.
            Common.Language userLanguage = Common.Security.PromotionalOfficePrincipalBase.User.Language;
            Supplier mainSupplier = Supplier.GetSupplier(article.MainSupplier.SupplierId);
            Common.Language supplierLanguage = mainSupplier.LanguageId;
            _result.ArticleId = article.ArticleId;
            _result.ArticleName = article.ArticleTexts.GetArticleText(ArticleTextType.ArticleName, userLanguage);
            _result.ArticleDescription = article.ArticleTexts.GetArticleText(ArticleTextType.ArticleDescription, userLanguage);
            _result.SupplierArticleName = article.ArticleTexts.GetArticleText(ArticleTextType.ArticleName, supplierLanguage);
            _result.SupplierArticleDescription = article.ArticleTexts.GetArticleText(ArticleTextType.ArticleDescription, supplierLanguage);
            _result.SupplierText = article.ArticleTexts.GetArticleText(ArticleTextType.SupplierText, supplierLanguage);
            // The dialog's ArticleNumber is taken from MyArticleNumber, while ArticleOrderNumber
            // is taken from the article's ArticleNumber. ArticleOrderNumber is the value later
            // built into each order position's article number.
            _result.ArticleNumber = article.MyArticleNumber;
            _result.ArticleOrderNumber = article.ArticleNumber;
            _result.PurchaseOrderBaseQuantity = article.PurchaseOrderBaseQuantity;
            _result.MinimumPurchaseOrderQuantity = article.MinimumPurchaseOrderQuantity;
            _result.BuyingPriceBaseQuantity = article.BuyingPriceBaseQuantity;
            //Colors and Sizes
            foreach (ArticleColorSize colorSize in article.ArticleColorSizes)
            {
                // Disabled color/size combinations are left out, so they can never be ordered from
                // this dialog entry.
                if (colorSize.Enabled)
                {
                    var articleColorSizeItem = new StockOrderCreationDialogColorSizeItem();
                    articleColorSizeItem.ColorId = colorSize.ColorId;
                    articleColorSizeItem.ColorName = colorSize.ColorName();
                    articleColorSizeItem.LinkArticleColorSizeId = colorSize.LinkArticleColorSizeId;
                    articleColorSizeItem.SizeId = colorSize.SizeId;
                    articleColorSizeItem.SizeName = colorSize.SizeName();
                    articleColorSizeItem.SupplierColorName = ColorHelper.GetColorName(colorSize.ColorId, supplierLanguage, article.ColorSizeOwnerType);
                    articleColorSizeItem.SupplierSizeName = SizeHelper.GetSizeName(colorSize.SizeId, supplierLanguage, article.ColorSizeOwnerType);
                    articleColorSizeItem.BuyingRelays.AddRange(colorSize.BuyingRelays);
                    articleColorSizeItem.LatestDeliveryDate = DateTime.Today;
                    articleColorSizeItem.AdditionalEk = colorSize.AdditionalEk;
                    // The zero quantity is derived from BuyingPriceBaseQuantity. Entries the user
                    // leaves untouched stay at amount 0 and are skipped when the order is built.
                    articleColorSizeItem.QuantityToOrder = article.BuyingPriceBaseQuantity.CreateZero();
                    _result.ColorSizes.Add(articleColorSizeItem);
                }
            }

            // An article without any enabled color/size yields null instead of an empty entry.
            if (_result.ColorSizes.Count == 0)
            {
                _result = null;
            }


        }

        public static StockOrderCreationDialogArticleItem Execute(long articleId)
        {
            CreateStockOrderCreationDialogArticleCommand command = new CreateStockOrderCreationDialogArticleCommand(articleId);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                command = DataPortal.Execute(command);
            }
            else
            {
                command.DataPortal_Execute();
            }

            // The rule check is skipped for a null result, so callers must handle null being
            // returned.
            if (command._result != null)
            {
                command._result.CheckRules();
            }
            return command._result;
        }

    }
}
