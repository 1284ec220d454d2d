/*
 * Holds read-only article details for an info dialog. The public constructor starts every string
 * as empty and the color/size list as a new empty list. Values are filled through internal setters
 * by code in the same assembly, and the static GetByArticleId hands the whole build to a factory
 * command that returns the finished item.
 */
using System;
using Beldelin.PromotionalOffice.Common;
using Csla;
using Beldelin.PromotionalOffice.Library.Commands;

namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog
{
    [Serializable]
    public class ArticleInfoDialogItem : ReadOnlyBase<ArticleInfoDialogItem>
    {
        /// <summary>
        /// Readers get empty strings and an empty list rather than null when an item was never
        /// filled; the Quantity and ArticleType properties get no start value here.
        /// </summary>
        public ArticleInfoDialogItem()
        {
            ArticleName = string.Empty;
            SupplierName = string.Empty;
            ColorSizeList = new ArticleInfoDialogColorSizeList();
            ArticleNumber = string.Empty;
            ArticleOrderNumber = string.Empty;
            ArticlDescription = string.Empty;
            Notice = string.Empty;
        }


        public long ArticleId
        {
            get;
            internal set;
        }

        /// <summary>
        /// Supplies ArticleId as the identity value that CSLA asks a business object for.
        /// </summary>
        protected override object GetIdValue()
        {
            return ArticleId;
        }

        public string ArticleName
        {
            get;
            internal set;
        }

        public string SupplierName
        {
            get;
            internal set;
        }

        /// <summary>
        /// Only the constructor assigns this list instance; other code reaches it through the
        /// getter.
        /// </summary>
        public ArticleInfoDialogColorSizeList ColorSizeList
        {
            get;
            private set;
        }

        public string ArticleNumber
        {
            get;
            internal set;
        }

        public string ArticleOrderNumber
        {
            get;
            internal set;
        }

        public string ArticlDescription
        {
            get;
            internal set;
        }

        public Quantity BuyingPriceBaseQuantity
        {
            get;
            internal set;
        }

        public Quantity SellingPriceBaseQuantity
        {
            get;
            internal set;
        }

        public Quantity PurchaseOrderBaseQuantity
        {
            get;
            internal set;
        }

        public Quantity MinimumPurchaseOrderQuantity
        {
            get;
            internal set;
        }


        public string Notice
        {
            get;
            internal set;
        }

        public PrimaryReferenceType ArticleType
        {
            get;
            internal set;
        }


        /// <summary>
        /// Passes both arguments straight to CreateArticleInfoDialogObjectCommand.Execute and
        /// returns its result unchanged; what withOrderData changes in the item is decided inside
        /// that command.
        /// </summary>
        public static ArticleInfoDialogItem GetByArticleId(Int64 articleId, bool withOrderData)
        {
            return Library.Commands.Factories.CreateArticleInfoDialogObjectCommand.Execute(articleId, withOrderData);


        }
    }
}
