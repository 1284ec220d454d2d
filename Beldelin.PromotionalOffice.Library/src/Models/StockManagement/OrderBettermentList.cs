/*
 * Holds the OrderBetterment children of a parent object and creates them either empty or from an
 * open reader. Fetch turns each remaining reader row into one item, and AddNewCore supplies blank
 * items when a bound list adds a row.
 */
using System;
using Beldelin.PromotionalOffice.DataLayer;
using Devart.Data.SqlServer;
using System.Security.Principal;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable()]
    public class OrderBettermentList : POChildListBase<OrderBettermentList, Models.StockManagement.OrderBetterment>
    {
        /// <summary>
        /// Creates a blank OrderBetterment, adds it to this list and returns that same instance, so
        /// the caller edits the item already in the list.
        /// </summary>
        protected override object AddNewCore()
        {
            var item = Models.StockManagement.OrderBetterment.NewObject();

            Add(item);

            return item;
        }

        #region Constructor
        private OrderBettermentList() { }

        private OrderBettermentList(Csla.Data.SafeDataReader dr) : base(dr) { }
        #endregion

        #region Factory methods

        internal static OrderBettermentList GetNewList()
        {
            return new OrderBettermentList();
        }

        internal static OrderBettermentList GetList(Csla.Data.SafeDataReader dr)
        {
            return new OrderBettermentList(dr);
        }

        #endregion

        #region Data Access

        #region Fetch

        protected override void Fetch(Csla.Data.SafeDataReader dr)
        {
            // List-changed notifications are switched off while rows load so bound views get no
            // event per row; they are turned on again once the reader has no more rows.
            RaiseListChangedEvents = false;

            while (dr.Read()) // If there is something in the database
                Add(Models.StockManagement.OrderBetterment.GetObject(dr)); // Add it

            RaiseListChangedEvents = true;
        }
        #endregion

        #endregion

    }
}
