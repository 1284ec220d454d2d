using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Csla;
using Csla.Core;
using Beldelin.PromotionalOffice.Common;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models;
using System.IO;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;

namespace Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptWithoutOrderDialog
{
    /// <summary>
    /// Dialog of the stock receipt without an order.
    /// </summary>
    [Serializable]
    public class BookStockReceiptWithoutOrderDialogObject : DisposableBusinessBase<BookStockReceiptWithoutOrderDialogObject>
    {
        /// <summary>
        /// -1 means no supplier has been set yet. This value is also the object id until
        /// SetSupplierData runs.
        /// </summary>
        private long supplierCreditId = -1;
        private string supplierName = string.Empty;
        private string supplierNameAffex = string.Empty;
        private string storageLocationName = string.Empty;
        private string deliveryReceptNumber = string.Empty;
        private string notice = string.Empty;
        private int storageLocationId;
        private long supplierNumber;


        #region Business Properties and Methods

        #region Properties

        #region Properties without propertyinfo <Type>

        /// <summary>
        /// The id of the supplier.
        /// </summary>
        public long SupplierId
        {
            get { return supplierCreditId; }
            set { supplierCreditId = value; }
        }        

        /// <summary>
        /// The number and the real name of the supplier.
        /// </summary>
        public string SupplierName
        {
            get { return supplierName; }
            set { supplierName = value; }
        }

        /// <summary>
        /// The number and the affex name of the supplier.
        /// </summary>
        public string SupplierNameAffex
        {
            get { return supplierNameAffex; }
            set { supplierNameAffex = value; }
        }

        /// <summary>
        /// The storage location id.
        /// </summary>
        public int StorageLocationId
        {
            get { return storageLocationId; }
            set { storageLocationId = value; }
        }

        /// <summary>
        /// The storage location name.
        /// </summary>
        public string StorageLocationName
        {
            get { return storageLocationName; }
            set { storageLocationName = value; }
        }

        /// <summary>
        /// True if there are more than one item so 
        /// the removing of the last row is not allowed.
        /// </summary>
        public bool RemovePositionAllowed
        {
            // With one or no positions removal is refused, so at least one row is kept.
            get { return Positions.Count > 1; }
        }

        /// <summary>
        /// Supplier credit refernece number
        /// </summary>
        public long SupplierCreditNumber
        {
            get { return supplierNumber; }
            set { supplierNumber = value; }
        }

        /// <summary>
        /// Indentifier for supplier credit/delivery recept
        /// </summary>
        public string DeliveryReceptNumber
        {
            get { return deliveryReceptNumber; }
            set { deliveryReceptNumber = value; }
        }

        /// <summary>
        /// notice about delivery
        /// </summary>
        public string Notice
        {
            get { return notice; }
            set { notice = value;  }
        }

        #endregion

        /// <summary>
        /// Get the list of postions.
        /// </summary>
        public BookStockReceiptWithoutOrderDialogPositionList Positions
        {
            get { return GetProperty(PositionsProperty); }
        }

        #endregion

        /// <summary>
        /// Private constructor, use the factory method Create.
        /// </summary>
        private BookStockReceiptWithoutOrderDialogObject()
        { 
        }


        [Browsable(true)]
        public override bool IsValid
        {
            get
            {
                // Unlike the simulation dialog, child validity is not combined in here.
                return base.IsValid;
            }
        }

        #region Property Definitions

        private static readonly PropertyInfo<BookStockReceiptWithoutOrderDialogPositionList> PositionsProperty =
            RegisterProperty(p => p.Positions, RelationshipTypes.Child);

        /// <summary>
        /// Get the identifier of the current object.
        /// </summary>
        /// <returns>Primary key of the business object.</returns>
        protected override object GetIdValue()
        {
            // The id changes when the supplier is set, so it is unsuitable as a dictionary key
            // over the object's lifetime.
            return supplierCreditId;
        }

        #endregion


        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);

            if (e.ChildObject == Positions)
            {
                UpdateUsable();
            }
        }

        private class RowIdentifier
        { 

            private readonly long _linkArticleColorSizeId;
            private readonly long _handleLacs;

            public RowIdentifier(long linkArticleColorSizeId, long handleLacs)
            {
                _linkArticleColorSizeId = linkArticleColorSizeId;
                _handleLacs = handleLacs;
            }

            public long LinkArticleColorSizeId
            {
                get { return _linkArticleColorSizeId; }
            }

            public long HandleLacs
            {
                get { return _handleLacs; }
            }
        }

        /// <summary>
        /// A storage area can hold only one article. First pass: each area with a nonzero booking
        /// is claimed by the first position found booking there. Second pass: an empty slot for a
        /// claimed area stays usable only for the claiming position. All other slots are usable.
        /// </summary>
        private void UpdateUsable()
        {
            Dictionary<int, RowIdentifier> tmpDic = new Dictionary<int, RowIdentifier>();

            foreach (BookStockReceiptWithoutOrderDialogPositionItem position in Positions)
            {
                foreach (BookStockReceiptWithoutOrderDialogStorageAreaItem item in position.StorageAreaList)
                {
                    // QuantityToBook must not be null here, or Amount throws.
                    if (item.QuantityToBook.Amount != 0 && !tmpDic.ContainsKey(item.StorageAreaId))
                    {
                        // HandleLacs is always 0 here, so the HandleLacs check below always
                        // passes.
                        tmpDic.Add(item.StorageAreaId, new RowIdentifier(position.LacsId, 0));
                    }
                }
            }

            foreach (BookStockReceiptWithoutOrderDialogPositionItem position in Positions)
            {
                foreach (BookStockReceiptWithoutOrderDialogStorageAreaItem item in position.StorageAreaList)
                {
                    // Example: if position A books 5 into area 3, area 3 becomes unusable in
                    // position B and stays usable in A.
                    if (item.QuantityToBook.Amount == 0 && tmpDic.ContainsKey(item.StorageAreaId))
                {
                        RowIdentifier rowIdentifier = tmpDic[item.StorageAreaId];
                        if(rowIdentifier.LinkArticleColorSizeId == position.LacsId && rowIdentifier.HandleLacs == 0)
                    {
                        item.Usable = true;
                    } else
                    {
                        item.Usable = false;
                    }
                    } else
                    {
                        item.Usable = true;
                    }
                }
            }

            // Raises the change so the UI picks up the new Usable flags.
            PropertyHasChanged(PositionsProperty);
        }

        /// <summary>
        /// Set the values for the supplier.
        /// </summary>
        /// <param name="supplierId">The new id of the supplier.</param>
        /// <param name="supplierName">The real name of the supplier.</param>
        /// <param name="supplierNameAffex">The affex name of the supplier.</param>
        /// <param name="supplierNumber">number of suppliercredit</param>
        public void SetSupplierData(long supplierId, string supplierName, string supplierNameAffex, long supplierNumber)
        {
            SupplierId = supplierId;
            SupplierName = supplierName;
            SupplierNameAffex = supplierNameAffex;
            SupplierCreditNumber = supplierNumber; 
        }

        /// <summary>
        /// Set the storage location parameters.
        /// </summary>
        /// <param name="storageLocationId">The new unique id.</param>
        /// <param name="storageLocationName">The name.</param>
        public void SetStorageLocationData(int storageLocationId, string storageLocationName)
        {
            StorageLocationId = storageLocationId;
            StorageLocationName = storageLocationName;
        }


        /// <summary>
        /// Add a extra position of article and article color size combination with initial unit.
        /// </summary>
        /// <param name="articleId">Unique identifier for the article.</param>
        /// <param name="linkArticleColorSizeId">Unique identifier for the combination.</param>    
        /// <param name="quantity">The initial amount of the article with the supplied unit.</param>
        /// <param name="myArticleNumber">The initial number of the article.</param>
        /// <param name="articleName">The initial name of the article.</param>
        /// <returns>Newly created position item in the list.</returns>
        public BookStockReceiptWithoutOrderDialogPositionItem AddPosition(long articleId, long linkArticleColorSizeId, Quantity quantity, string myArticleNumber, string articleName)
        {
            Article article = Article.GetArticle(articleId);

            ArticleColorSize articleColorSize = article.ArticleColorSizes.GetItem(linkArticleColorSizeId);

            if (articleColorSize == null)
                throw new InvalidDataException("ColorSizeCombinationNotFound");

            // The quantity is divided by the price base quantity before the price lookup. For
            // example, 200 pieces with a base of 100 looks up the price scale at 2.
            decimal buyingPricePerUnit = articleColorSize.BuyingRelays.GetPrice(quantity / article.BuyingPriceBaseQuantity, false);

            return AddPosition(articleId, linkArticleColorSizeId, quantity, myArticleNumber, articleName, buyingPricePerUnit, articleColorSize.DefaultPurchasingCosts, article.ArticleBaseUnit);
        }


        /// <summary>
        /// Add a extra position of article and article color size combination with initial unit.
        /// </summary>
        /// <param name="articleId">Unique identifier for the article.</param>
        /// <param name="lacsId">LinkArticleColorSizeId for the contained article and color size identifier</param>
        /// <param name="quantity">The initial amount of the article with the supplied unit.</param>
        /// <param name="myArticleNumber">The initial number of the article.</param>
        /// <param name="articleName">The initial name of the article.</param>
        /// <param name="buyingPricePerUnit">value of article in supplier currency</param>
        /// <param name="purchasingCosts">additional cost apart from buying price like transport, taxes etc</param>
        /// <param name="initialUnit">the unit of the quantity</param>
        /// <returns>Newly created position item in the list.</returns>
        public BookStockReceiptWithoutOrderDialogPositionItem AddPosition(long articleId, long lacsId, Quantity quantity, string myArticleNumber, string articleName, decimal buyingPricePerUnit, decimal? purchasingCosts, Unit initialUnit)
        {
            // check if the given position is already in this dialog
            // and if yes, then refuse to add it again.
            foreach (BookStockReceiptWithoutOrderDialogPositionItem exPos in Positions)
            {
                // Duplicate check is by LacsId alone, so the same article in another color and
                // size is allowed.
                if (exPos.LacsId == lacsId)
                {
                    throw new InvalidOperationException("PositionAlreadyIn");
                }
            }

            //// add a new position                  
            BookStockReceiptWithoutOrderDialogPositionItem reVal = Positions.AddNew();
            reVal.ArticleId = articleId;
            reVal.LacsId = lacsId;
            reVal.ArticleNumber = myArticleNumber;
            reVal.ArticleName = articleName;
            reVal.BuyingPricePerUnit = buyingPricePerUnit;
            reVal.PurchasingCosts = purchasingCosts;
            reVal.InititalUnit = initialUnit;
            // The storage areas must be filled before SetAmount, which needs the area items to
            // place the quantity. StorageLocationId should be set first through
            // SetStorageLocationData.
            reVal.FillStorageAreaList(StorageLocationId, reVal.LacsId, initialUnit);
            // SetAmount fires child changes, so UpdateUsable runs and recomputes the areas.
            reVal.SetAmount(quantity);

            PropertyHasChanged(PositionsProperty);
            return reVal;
        }


        public void OptimizeForTransfer()
        {
            Positions.OptimizeForTransfer();
        }


        public void FillEmptyAreas(StorageAreaList freeStorageAreaList)
        {
            foreach (BookStockReceiptWithoutOrderDialogPositionItem position in Positions)
            {
                position.FillEmptyAreas(freeStorageAreaList);
            }
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Create BookStockReceiptWithoutOrderDialogObject.
        /// </summary>
        /// <returns></returns>
        public static BookStockReceiptWithoutOrderDialogObject Create()
        {
            return DataPortal.Create<BookStockReceiptWithoutOrderDialogObject>();
        }

        #endregion

        #region Data Access

        /// <summary>
        /// Initializes the list of positions.
        /// </summary>
        protected override void DataPortal_Create()
        {
            // Positions must be loaded before base.DataPortal_Create, so the list exists when
            // rules are checked.
            LoadProperty(PositionsProperty, BookStockReceiptWithoutOrderDialogPositionList.Create());
        
            base.DataPortal_Create();
        }      

        #endregion
    }
}
