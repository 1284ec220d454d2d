/*
 * Concrete list type for OrderPaymentMode children; OrderPaymentMode.Child_Insert requires its
 * parent to be this type and takes the order id from its Owner.
 */
using Csla;
using Csla.Serialization;
using System;
using Beldelin.PromotionalOffice.DataLayer;
using Devart.Data.SqlServer;
using System.Security.Principal;
using Beldelin.PromotionalOffice.Library.Models.Base;


namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable()]
    public class OrderPaymentModeList : Models.Base.AssignedPaymentModeList<OrderPaymentModeList, OrderPaymentMode>
    {
        #region Constructor
        public OrderPaymentModeList() { }
        #endregion
    }
}
