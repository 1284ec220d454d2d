/*
 * Loads every row of the OrderState table into an editable CSLA root list of OrderState children.
 * GetList fetches through the data portal, PrepareFetch takes its query from SQLOrderState.GetAll,
 * and Fetch adds one child per row. AddNewCore lets bound controls append new states.
 */
using System;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using System.Data.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.Models.OrderManagement.Queries;

namespace Beldelin.PromotionalOffice.Library.Models.OrderManagement
{
    [Serializable]
    public class OrderStateList : PORootListBase<OrderStateList, OrderState>
    {
        #region Add

        /// <summary>
        /// Called when a bound control adds a row. The new child is created by OrderState.NewObject
        /// and added to the list before it is returned.
        /// </summary>
        protected override object AddNewCore()
        {
            var result = OrderState.NewObject();
            Add(result);
            return result;
        }


        #endregion

        #region Constructors
        protected OrderStateList()
        {
            // allow new objects in this list
            AllowNew = true;
        }

        protected OrderStateList(SafeDataReader dr) : base(dr)
        {
            // AllowNew is set in both constructors, so adding rows stays enabled however the list
            // was built.
            AllowNew = true;
        }
        #endregion

        #region fetch

        protected override void PrepareFetch(SqlCommand cm)
        {
            SQLOrderState.GetAll.PrepareSqlCommand(cm);
        }

        protected override void Fetch(SafeDataReader dr)
        {
            // Reads until the reader is exhausted, so an empty table leaves the list empty.
            while (dr.Read())
            {
                Add(OrderState.GetObject(dr));
            }
        }      
        #endregion

        #region Factory Methods

        public static OrderStateList GetList()
        {
            try
            {
                return Csla.DataPortal.Fetch<OrderStateList>();
            }
            catch (DataPortalException ex)
            {
                // Rethrows the wrapped exception so callers catch the underlying business
                // exception, not the portal wrapper.
                throw ex.BusinessException;
            }
        }
        #endregion
    }
}
