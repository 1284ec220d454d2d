/*
 * Builds the data for a stock receipt without order dialog, prefilled with one position for a
 * given article color-size, quantity and storage location. DataPortal_Execute loads the article
 * and requires the color-size to exist. It takes the supplier from the article's main supplier and
 * looks up the storage location in the selection list. It then adds the position with the article
 * name in the current user's language and the buying price for the quantity. The caller reads
 * Result after execution.
 */
using System;
using System.IO;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Library.DialogModels.StorageLocationSelection;
using Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptWithoutOrderDialog;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    /// <summary>
    /// Create a Stock Receipt Without Order Dialog Object which is given to the BookStockReceiptWithoutOrderDialog
    /// </summary>
    [Serializable]
    class CreateStockReceiptWithoutOrderDialogObjectByArticleId : POCommandBase<CreateStockReceiptWithoutOrderDialogObjectByArticleId>
    {
        #region Private Member Variables

        /// <summary> The article id </summary>
        private readonly long _articleId;
        /// <summary> The article color size id </summary>
        private readonly long _lacsId;
        /// <summary>
        /// Looked up in StorageLocationSelectionList to fill the dialog's storage location id and
        /// name.
        /// </summary>
        private readonly int _storageLocationId;

        ///<summary> The quantity </summary>
        private readonly Quantity _quantity;

        #endregion

        #region Public Property

        /// <summary>
        /// Null until DataPortal_Execute has run; only that method sets it.
        /// </summary>
        public BookStockReceiptWithoutOrderDialogObject Result { get; private set; }

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of this object.
        /// </summary>
        /// <param name="articleId">The article id.</param>
        /// <param name="lacsId">The article color size id.</param>
        /// <param name="quantity">The quantity</param>
        public CreateStockReceiptWithoutOrderDialogObjectByArticleId(long articleId, long lacsId, int storageLocationId, Quantity quantity)
        {
            _articleId = articleId;
            _lacsId = lacsId;
            _storageLocationId = storageLocationId;
            _quantity = quantity;
        }
        #endregion

        #region DataPortal_Execute
        /// <summary>
        /// builds the StockReceiptWithoutOrderDialogObject by the given articleId
        /// </summary>
        protected override void DataPortal_Execute()
        {
            Result = BookStockReceiptWithoutOrderDialogObject.Create();

            Article article = Article.GetArticle(_articleId);

            ArticleColorSize lacs = article.ArticleColorSizes.GetItem(_lacsId);

            // A color-size id that is not among the article's combinations ends the build with
            // InvalidDataException; Result then holds an object from Create() without supplier,
            // location or position data.
            if (lacs == null)
            {
                throw new InvalidDataException("ColorSizeCombinationNotFound");
            }

            Supplier supplier = Supplier.GetSupplier(article.MainSupplier.SupplierId);

            Result.SetSupplierData(supplier.SupplierId, supplier.Name, supplier.NameAffex, supplier.CreditorNumber);

            StorageLocationSelectionList stockLocationSelectionList = StorageLocationSelectionList.GetList();
            StorageLocationSelectionItem storageLocationSelectionItem = stockLocationSelectionList.GetItem(_storageLocationId);
            Result.SetStorageLocationData(storageLocationSelectionItem.StorageLocationId, storageLocationSelectionItem.StorageLocationName);

            string articleText = article.ArticleTexts.GetArticleText(ArticleTextType.ArticleName, PromotionalOfficePrincipalBase.User.Language);
            // The relay price is looked up for the quantity in buying-price base units, e.g. 300
            // pieces with a base quantity of 100 gives 3, and is passed on as looked up, not
            // multiplied by that factor.
            decimal price = lacs.BuyingRelays.GetPrice(_quantity / article.BuyingPriceBaseQuantity, false);

            Result.AddPosition(_articleId, _lacsId, _quantity, article.MyArticleNumber, articleText, price, lacs.DefaultPurchasingCosts, article.ArticleBaseUnit);
        } 
        #endregion
    }//CreateStockReceiptWithoutOrderDialogObjectByArticleId
}
