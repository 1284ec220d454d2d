/*
 * Represents one article line to be ordered as a CSLA child business object, holding order
 * quantities and flags as registered properties plus three child lists for indent, stock and
 * future rotation. The descriptive values (name, number, supplier, size, color) are not stored
 * here. They are read from the first entry of the first non-empty list, checked in the order
 * indent, stock, future rotation. Each list is created empty the first time it is read. New
 * instances come from NewObject, which goes through the CSLA child data portal instead of a public
 * constructor.
 */
using Csla;
using Beldelin.PromotionalOffice.Common;
using System;

namespace Beldelin.PromotionalOffice.Library.Models.OrderManagement
{
    /// <summary>
    /// The attribute lets serialization copy the whole object graph, which the CSLA data portal and
    /// undo rely on.
    /// </summary>
    [Serializable()]
    public class ArticleToOrder : DisposableBusinessBase<ArticleToOrder>
    {

        #region Constructor


        /// <summary>
        /// Being private, this constructor blocks direct construction, so instances are built
        /// through NewObject and the data portal.
        /// </summary>
        private ArticleToOrder() {}

        #endregion

        #region Properties

        private static readonly PropertyInfo<long> LinkArticleColorSizeIdProperty =
            RegisterProperty<long>(p => p.LinkArticleColorSizeId);

        /// <summary>
        /// This is internal, so only code in this library can assign which article, color and size
        /// link the line refers to.
        /// </summary>
        internal long LinkArticleColorSizeId
        {
            get { return GetProperty(LinkArticleColorSizeIdProperty); }
            set { SetProperty(LinkArticleColorSizeIdProperty, value); }
        }

        private static readonly PropertyInfo<bool> DirectDispatchProperty =
            RegisterProperty<bool>(p => p.DirectDispatch);

        internal bool DirectDispatch
        {
            get { return GetProperty(DirectDispatchProperty); }
            set { SetProperty(DirectDispatchProperty, value); }
        }

        /// <summary>
        /// Returns the name from element 0 of the indent list, else the stock list, else the future
        /// rotation list. For example, with an empty indent list and one stock entry, the stock
        /// entry's name is returned. With all three empty, the result is string.Empty. Reading this
        /// getter also creates any of the three lists that do not exist yet.
        /// </summary>
        public string ArticleName
        {
            get
            {
                if (this.MyArticleToOrderForIndentList.Count >= 1)
                {
                    return this.MyArticleToOrderForIndentList[0].ArticleName;
                }

                if (this.MyArticleToOrderForStockList.Count >= 1)
                {
                    return this.MyArticleToOrderForStockList[0].ArticleName;
                }

                if (this.MyArticleToOrderForFutureRotationList.Count >= 1)
                {
                    return this.MyArticleToOrderForFutureRotationList[0].ArticleName;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Uses the same list order as ArticleName, and returns string.Empty when all three lists
        /// are empty.
        /// </summary>
        public string ArticleNumber
        {
            get
            {
                if (this.MyArticleToOrderForIndentList.Count >= 1)
                {
                    return this.MyArticleToOrderForIndentList[0].ArticleNumber;
                }

                if (this.MyArticleToOrderForStockList.Count >= 1)
                {
                    return this.MyArticleToOrderForStockList[0].ArticleNumber;
                }

                if (this.MyArticleToOrderForFutureRotationList.Count >= 1)
                {
                    return this.MyArticleToOrderForFutureRotationList[0].ArticleNumber;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Uses the same indent, stock, future rotation order, and returns 0 when no list has an
        /// entry.
        /// </summary>
        public long SupplierId
        {
            get
            {
                if (this.MyArticleToOrderForIndentList.Count >= 1)
                {
                    return this.MyArticleToOrderForIndentList[0].SupplierId;
                }

                if (this.MyArticleToOrderForStockList.Count >= 1)
                {
                    return this.MyArticleToOrderForStockList[0].SupplierId;
                }

                if (this.MyArticleToOrderForFutureRotationList.Count >= 1)
                {
                    return this.MyArticleToOrderForFutureRotationList[0].SupplierId;
                }
                return 0;
            }
        }

        /// <summary>
        /// Uses the same lookup order, and returns 0 when all three lists are empty.
        /// </summary>
        public long SizeId
        {
            get
            {
                if (this.MyArticleToOrderForIndentList.Count >= 1)
                {
                    return this.MyArticleToOrderForIndentList[0].SizeId;
                }

                if (this.MyArticleToOrderForStockList.Count >= 1)
                {
                    return this.MyArticleToOrderForStockList[0].SizeId;
                }

                if (this.MyArticleToOrderForFutureRotationList.Count >= 1)
                {
                    return this.MyArticleToOrderForFutureRotationList[0].SizeId;
                }
                return 0;
            }
        }

        /// <summary>
        /// Uses the same lookup order, and returns 0 when all three lists are empty.
        /// </summary>
        public long ColorId
        {
            get
            {
                if (this.MyArticleToOrderForIndentList.Count >= 1)
                {
                    return this.MyArticleToOrderForIndentList[0].ColorId;
                }

                if (this.MyArticleToOrderForStockList.Count >= 1)
                {
                    return this.MyArticleToOrderForStockList[0].ColorId;
                }

                if (this.MyArticleToOrderForFutureRotationList.Count >= 1)
                {
                    return this.MyArticleToOrderForFutureRotationList[0].ColorId;
                }
                return 0;
            }
        }

        private static readonly PropertyInfo<Quantity> AmountForIndentProperty =
            RegisterProperty<Quantity>(p => p.AmountForIndent);

        /// <summary>
        /// The setter is internal, so outside code can read the indent amount but cannot change it.
        /// </summary>
        public Quantity AmountForIndent
        {
            get { return (Quantity)GetProperty(AmountForIndentProperty); }
            internal set { SetProperty(AmountForIndentProperty, value); }
        }

        private static readonly PropertyInfo<Quantity> AmountForStockProperty =
        RegisterProperty<Quantity>(p => p.AmountForStock);

        /// <summary>
        /// As with AmountForIndent, the stock amount can only be assigned from inside the library.
        /// </summary>
        public Quantity AmountForStock
        {
            get { return (Quantity)GetProperty(AmountForStockProperty); }
            internal set { SetProperty(AmountForStockProperty, value); }
        }

        /// <summary>
        /// The third argument is the default value, so a new line counts as to be ordered until
        /// something sets this to false.
        /// </summary>
        private static readonly PropertyInfo<bool> ShouldBeOrderdProperty =
            RegisterProperty<bool>(p => p.ShouldBeOrderd, "ShouldBeOrderd", true);

        public bool ShouldBeOrderd
        {
            get { return GetProperty(ShouldBeOrderdProperty); }
            set { SetProperty(ShouldBeOrderdProperty, value); }
        }

        private static readonly PropertyInfo<Quantity> PurchaseOrderBaseQuantityProperty =
        RegisterProperty<Quantity>(p => p.PurchaseOrderBaseQuantity);

        public Quantity PurchaseOrderBaseQuantity
        {
            get { return (Quantity)GetProperty(PurchaseOrderBaseQuantityProperty); }
            set { SetProperty(PurchaseOrderBaseQuantityProperty, value); }
        }

        /// <summary>
        /// Registering the list as a child lets CSLA count its changes and validity toward this
        /// object's own state.
        /// </summary>
        private static readonly PropertyInfo<ArticleToOrderForIndentList> MyArticleToOrderForIndentListProperty =
            RegisterProperty<ArticleToOrderForIndentList>(p => p.MyArticleToOrderForIndentList, RelationshipTypes.Child);

        public ArticleToOrderForIndentList MyArticleToOrderForIndentList
        {
            get
            {
                // The field exists only once it has been loaded. LoadProperty stores the new empty
                // list without change notification, so the first read does not mark this object
                // dirty.
                if (!FieldManager.FieldExists(MyArticleToOrderForIndentListProperty))
                {
                    LoadProperty(MyArticleToOrderForIndentListProperty, ArticleToOrderForIndentList.CreateNew());
                }
                return GetProperty(MyArticleToOrderForIndentListProperty);
            }
        }
        private static readonly PropertyInfo<ArticleToOrderForStockList> MyArticleToOrderForStockListProperty =
        RegisterProperty<ArticleToOrderForStockList>(p => p.MyArticleToOrderForStockList, RelationshipTypes.Child);

        public ArticleToOrderForStockList MyArticleToOrderForStockList
        {
            get
            {
                // This uses the same lazy creation as the indent list, so the getter never returns
                // null.
                if (!FieldManager.FieldExists(MyArticleToOrderForStockListProperty))
                {
                    LoadProperty(MyArticleToOrderForStockListProperty, ArticleToOrderForStockList.CreateNew());
                }
                return GetProperty(MyArticleToOrderForStockListProperty);
            }
        }

        private static readonly PropertyInfo<ArticleToOrderForFutureRotationList> MyArticleToOrderForFutureRotationListProperty =
        RegisterProperty<ArticleToOrderForFutureRotationList>(p => p.MyArticleToOrderForFutureRotationList, RelationshipTypes.Child);

        public ArticleToOrderForFutureRotationList MyArticleToOrderForFutureRotationList
        {
            get
            {
                // The future rotation list is likewise created empty on first access and kept for
                // later reads.
                if (!FieldManager.FieldExists(MyArticleToOrderForFutureRotationListProperty))
                {
                    LoadProperty(MyArticleToOrderForFutureRotationListProperty, ArticleToOrderForFutureRotationList.CreateNew());
                }
                return GetProperty(MyArticleToOrderForFutureRotationListProperty);
            }
        }

        private static readonly PropertyInfo<Quantity> QuantityForFutureRotationProperty =
        RegisterProperty<Quantity>(p => p.QuantityForFutureRotation);

        /// <summary>
        /// Unlike the indent and stock amounts, this quantity has a public setter.
        /// </summary>
        public Quantity QuantityForFutureRotation
        {
            get { return (Quantity)GetProperty(QuantityForFutureRotationProperty); }
            set { SetProperty(QuantityForFutureRotationProperty, value); }
        }
        #endregion

        #region Factory Methods

        /// <summary>
        /// RunLocal keeps the create on the calling side instead of sending it to a remote data
        /// portal. CreateChild builds the object as a new child object, ready to be added to a
        /// parent collection.
        /// </summary>
        [RunLocal]
        internal static ArticleToOrder NewObject()
        {
            return DataPortal.CreateChild<ArticleToOrder>();
        }


        #endregion
    }
}
