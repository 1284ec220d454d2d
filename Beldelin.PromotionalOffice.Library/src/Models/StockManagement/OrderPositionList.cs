namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    using System;
    using System.Collections.Generic;
    using Csla;
    using Csla.Data;
    using Beldelin.PromotionalOffice.Common;
    using Beldelin.PromotionalOffice.DataLayer;
    using Beldelin.PromotionalOffice.Library.TableEnums;
    using Beldelin.PromotionalOffice.Library.Models.Base;

    /// <summary>
    /// The OrderPositionList type.
    /// </summary>
    [Serializable]
    public class OrderPositionList : POChildListBase<OrderPositionList, OrderPosition>
    {
        /// <summary>
        /// Gets the buying price of the article.
        /// </summary>
        public decimal BuyingPrice
        {
            // Summed on every read, not cached, so it follows any added, removed or repriced
            // position; an empty list gives 0.
            get { return this.CalculateBuyingPrice(); }
        }

        /// <summary>
        /// Adds a new item to the collection.
        /// </summary>
        /// <returns>The new created object.</returns>
        protected override object AddNewCore()
        {
            // The new position is added to this list before it is returned, so a caller binding a
            // grid gets a row that is already a member.
            var newObject = OrderPosition.NewObject();
            this.Add(newObject);

            return newObject;
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="OrderPositionList"/> class from being created. 
        /// </summary>
        private OrderPositionList()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OrderPositionList"/> class.
        /// </summary>
        /// <param name="dr">The data tables.</param>
        private OrderPositionList(SafeDataReader dr)
            : base(dr)
        {
        }

        /// <summary>
        /// Gets a new list.
        /// </summary>
        /// <returns>The return value.</returns>
        internal static OrderPositionList GetNewList()
        {
            return new OrderPositionList();
        }

        /// <summary>
        /// Gets the list.
        /// </summary>
        /// <param name="dr">The data reader.</param>
        /// <returns>The return value.</returns>
        internal static OrderPositionList GetList(SafeDataReader dr)
        {
            return new OrderPositionList(dr);
        }

        /// <summary>
        /// Fetch a child list. It fetches all child objects which comes from the dr.
        /// </summary>
        /// <param name="dr">The SafeDataReader.</param>
        protected override void Fetch(SafeDataReader dr)
        {
            // List-changed events stay off while rows are read so bound views are not refreshed
            // once per row; they are switched back on only after the last row.
            this.RaiseListChangedEvents = false;
            while (dr.Read())
            {
                // Each reader row becomes one position, in reader order; duplicate rows become
                // duplicate positions.
                this.Add(OrderPosition.GetObject(dr));
            }

            this.RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Gets the item with specific values.
        /// </summary>
        /// <param name="linkArticleColorSizeId">The link article color size id.</param>
        /// <param name="handleLacs">The handle lacs.</param>
        /// <returns>The correspond OrderPosition item.</returns>
        public OrderPosition GetItem(long linkArticleColorSizeId, long handleLacs)
        {
            foreach (OrderPosition item in this)
            {
                // Both the article/colour/size link and the handle must match; the first match in
                // list order wins and null means no match.
                if ((item.LinkArticleColorSizeId == linkArticleColorSizeId) && (item.HandleLacs == handleLacs))
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the by article id.
        /// </summary>
        /// <param name="articleId">The article id.</param>
        /// <returns>The return value.</returns>
        public List<OrderPosition> GetByArticleId(long articleId)
        {
            // Always returns a new list, empty when nothing matches, never null.
            var itemList = new List<OrderPosition>();
            foreach (OrderPosition item in this)
            {
                if (item.ArticleId == articleId)
                {
                    itemList.Add(item);
                }
            }

            return itemList;
        }

        protected decimal CalculateBuyingPrice()
        {
            // Plain decimal sum, e.g. positions priced 12.50 and 7.25 give 19.75.
            var buyingPrice = new decimal(0);
            foreach (OrderPosition position in this)
            {
                buyingPrice += position.BuyingPrice;
            }

            return buyingPrice;
        }

        /// <summary>
        /// Gets the item by indent position id.
        /// </summary>
        /// <param name="indentPositionId">The indent position id.</param>
        /// <returns>
        /// The return value.
        /// </returns>
        public OrderPosition GetItemByIndentPositionId(long indentPositionId)
        {
            foreach (OrderPosition item in this)
            {
                // A position is found through any of its reservations; the first position owning
                // that indent position id is returned, else null.
                foreach (var itemReservation in item.OrderPositionReservations)
                {
                    if (itemReservation.IndentPositionId == indentPositionId)
                    {
                        return item;
                    }
                }
            }

            return null;
        }
    }
}
