using System;
using System.Data;
using System.Text;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Module.Report;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Order
{
	/// <summary>
	/// OrderSearchResultItem (read only object).<br/>
	/// This is a generated <see cref="OrderSearchResultItem" /> object.
	/// </summary>
	/// <remarks>
	/// This class contains the result of searching the <see cref="OrderOverview" /> list object.
	/// </remarks>
	[ReportType(ReportType.OrderOverview)]
	[Serializable()]
	public class OrderSearchResultItem : DisposableReadOnlyBase<OrderSearchResultItem>
	{
		#region Bussiness Methods

        #region Properties

            #region OrderId

            /// <summary>
            /// Identity of the item: GetIdValue returns this value, so two results with the same
            /// order id count as the same object.
            /// </summary>
            private long orderId;

            /// <summary>
            /// Read from the view column named isChanceled, not IsCanceled; renaming either side
            /// breaks the fetch.
            /// </summary>
            private bool isCanceled;

            /// <summary>
            /// True when the order has been cancelled; IsCancelable reads it together with
            /// IsComplete.
            /// </summary>
            public bool IsCanceled
            {
            	get { return this.isCanceled; }
            }
            
            /// <summary>
            /// Gets the Order Id value.
            /// </summary>
            /// <value>The Order Id.</value>
            public long OrderId
            {
                get { return orderId; }
            }

            #endregion

            #region OrderNumber

            private string orderNumber = string.Empty;

            /// <summary>
            /// Gets the Order Number value.
            /// </summary>
            /// <value>The Order Number.</value>
            public string OrderNumber
            {
                get { return orderNumber; }
            }

            #endregion

            #region SupplierName

            private string supplierName = string.Empty;

            /// <summary>
            /// Gets the Supplier Name value.
            /// </summary>
            /// <value>The Supplier Name.</value>
            public string SupplierName
            {
                get { return supplierName; }
            }

            #endregion

            #region SupplierPhone

            private string supplierPhone = string.Empty;

            /// <summary>
            /// Gets the Supplier Phone value.
            /// </summary>
            /// <value>The Supplier Phone.</value>
            public string SupplierPhone
            {
                get { return supplierPhone; }
            }

            #endregion

            #region BuyingPriceTotal

            private decimal buyingPriceTotal;

            /// <summary>
            /// Gets the Buying Price Total value.
            /// </summary>
            /// <value>The Buying Price Total.</value>
            public decimal BuyingPriceTotal
            {
                get { return buyingPriceTotal; }
            }

            #endregion

            #region OrderDate

            /// <summary>
            /// Holds today's date until FetchObject overwrites it, so an item only ever shows a
            /// default date if it was built without a reader.
            /// </summary>
            private PODate orderDate = new PODate(DateTime.Today);

            /// <summary>
            /// Gets the Order Date value.
            /// </summary>
            /// <value>The Order Date.</value>
            public System.DateTime OrderDate
            {
                // Returns the underlying DateTime, not a nullable, so callers always get a date
                // here even though other dates on this item may be empty.
                get { return orderDate.Date; }
            }
            #endregion

            #region HasBeenPrinted

            /// <summary>
            /// Gets the Has been printed value.
            /// </summary>
            /// <value>The HasBeenPrinted.</value>
            private bool hasBeenPrinted = false;

            public bool HasBeenPrinted
            {
                get { return hasBeenPrinted; }
            }

            #endregion

            #region WishDeliveryDate

            /// <summary>
            /// Starts at today, but FetchObject replaces it with whatever the view returns, which
            /// may be an empty date.
            /// </summary>
            private PODate wishDeliveryDate = new PODate(DateTime.Today);

            /// <summary>
            /// Gets the Wish Delivery Date value.
            /// </summary>
            /// <value>The Wish Delivery Date.</value>
            public DateTime? WishDeliveryDate
            {
                // Exposed as a nullable DateTime through the PODate conversion, so an empty date
                // in the view can reach callers as null.
                get { return wishDeliveryDate; }
            }

            #endregion

            #region Quantity

            /// <summary>
            /// The only writable property on this otherwise read-only item; FetchObject never sets
            /// it, so it stays 0 unless a caller assigns it.
            /// </summary>
            private int quantity;

            /// <summary>
            /// Gets and sets the Quantity value.
            /// </summary>
            /// <value>The Quantity.</value>
            public int Quantity
            {
                get { return this.quantity; }
                set { this.quantity = value; }
            }

            #endregion

            #region DispatchPrimaryReferenceType
            /// <summary>
            /// Defaults to Customer until FetchObject reads the view, where the column name is
            /// spelled DisptachPrimaryReferenceType.
            /// </summary>
            private PrimaryReferenceType dispatchPrimaryReferenceType = PrimaryReferenceType.Customer;

            public PrimaryReferenceType DispatchPrimaryReferenceType
            {
                get { return dispatchPrimaryReferenceType; }
            }

            #endregion

            #region OrderStateId

            /// <summary>
            /// Gets the OrderStateId value.
            /// </summary>
            /// <value>The OrderStateId.</value>
            public long? OrderStateId {get; private set;}
            #endregion

            #region IsComplete

            /// <summary>
            /// Gets the IsComplete value.
            /// </summary>
            /// <value>The IsComplete.</value>
            public bool IsComplete { get; private set; }
            #endregion

            #region SupplierDate
            /// <summary>
            /// Same as the wish delivery date: today by default, replaced by the view value and
            /// exposed as nullable.
            /// </summary>
            private PODate supplierDate = new PODate(DateTime.Today);

            /// <summary>
            /// Gets the Supplier Date value.
            /// </summary>
            /// <value>The Supplier Date.</value>
            public System.DateTime? SupplierDate
            {
                get { return supplierDate; }
            }
            #endregion

            #region TargetId
            /// <summary>
            /// Id of the record that PrimaryReferenceType points to; the supplier filters in
            /// OrderSearchResultList compare it with supplier ids only when the type is Supplier.
            /// </summary>
            public long TargetId { get; private set; }
            #endregion

            #region PrimaryReferenceType
            public PrimaryReferenceType PrimaryReferenceType { get; private set; }
            #endregion            

            #region IncomingDate 
            /// <summary>
            /// No initializer, so this field stays at the PODate default until FetchObject reads
            /// IncomingDate.
            /// </summary>
            private PODate incomingDate;

            /// <summary>
            /// Gets the Incoming Date value.
            /// </summary>
            /// <value>The Incoming Date.</value>
            public System.DateTime? IncomingDate
            {
                get { return incomingDate; }
            }

            #endregion

            #region ClosingDate

            /// <summary>
            /// Read from the literal column name ClosingDate rather than from the column enum.
            /// </summary>
            private PODate closingDate;

            /// <summary>
            /// Gets the Closing Date value.
            /// </summary>
            /// <value>The Closing Date.</value>
            public System.DateTime? ClosingDate
            {
                get { return closingDate; }
            }

            #endregion

            #region SendingOutDate
            /// <summary>
            /// Read from the literal column name SendingOutDate rather than from the column enum.
            /// </summary>
            private PODate sendingOutDate;

            /// <summary>
            /// Gets the Sending Out Date value.
            /// </summary>
            /// <value>The Sending Out Date.</value>
            public System.DateTime? SendingOutDate
            {
                get { return sendingOutDate; }
            }

            #endregion

            #region OwnOrderNumber

            /// <summary>
            /// Gets the OwnOrderNumber value.
            /// </summary>
            /// <value>The OwnOrderNumber.</value>
            public string OwnOrderNumber { get; private set; }

            #endregion

            #region ProformaNumber

            /// <summary>
            /// Gets the ProformaNumber value.
            /// </summary>
            /// <value>The ProformaNumber.</value>
            public string ProformaNumber { get; private set; }

            #endregion

            #region SupplierInvoiceNumber

            /// <summary>
            /// Gets the SupplierInvoiceNumber value.
            /// </summary>
            /// <value>The SupplierInvoiceNumber.</value>
            public string SupplierInvoiceNumber { get; private set; }

            #endregion

            #region IsStockOrder

            /// <summary>
            /// Gets the IsStockOrder value.
            /// </summary>
            /// <value>The IsStockOrder.</value>
            public bool IsStockOrder { get; private set; }
            #endregion
            
            #region IsCancelalbe

            /// <summary>
            /// Gets the IsCancelalbe value.
            /// </summary>
            /// <value>The IsCancelalbe.</value>
            public bool IsCancelable
            {
                get
                {
                        // An order can be cancelled only while it is neither complete nor already
                        // cancelled; both flags come straight from the view.
                        return !this.IsComplete && !this.IsCanceled;
                }
            }
            #endregion

            #region CurrencyId
            /// <summary>
            /// Gets the CurrencyId value.
            /// </summary>
            /// <value>The CurrencyId.</value>
            public long CurrencyId { get; private set; }
            #endregion

            #region SupplierCreditorNumber
            /// <summary>
            /// Gets the Supplier Creditor Number value.
            /// </summary>
            /// <value>The Supplier Creditor Number.</value>
            public long SupplierCreditorNumber { get; private set; }
            #endregion

            #region MethodOverride


            /// <summary>
            /// Returns the value of the <see cref="OrderId" /> property.
            /// </summary>
            /// <returns>The <see cref="OrderId" /> property value.</returns>
            protected override object GetIdValue()
            {
                // Boxed long; CSLA uses this value for identity and equality of the read-only
                // item.
                return orderId;
            }

            #endregion

        #endregion

        #region Factory Methods
        /// <summary>
        /// Private so items are created only through GetObject or GetByOrderIdOnServer.
        /// </summary>
        private OrderSearchResultItem (){}
		/// <summary>
		/// Factory method. Loads a <see cref="OrderSearchResultItem" /> object from the given SafeDataReader.
		/// </summary>
		/// <param name="rd">The SafeDataReader to use.</param>
		/// <returns>A <see cref="OrderSearchResultItem" /> object.</returns>
		internal static OrderSearchResultItem GetObject(SafeDataReader rd)
		{
			OrderSearchResultItem obj = new OrderSearchResultItem();
			// The reader must already sit on a row; this method does not call Read.
			obj.FetchObject(rd);
			return obj;
		}


        #endregion

        #region Data Access

        #region Data Access - Fetch
        /// <summary>
        /// Loads a <see cref="OrderSearchResultItem" /> object from the database, based on given criteria.
        /// </summary>
        /// <param name="criteria">The GetByIdCriteria value of the <see cref="OrderSearchResultItem" /> of type <see cref="GetByIdCriteria" />.</param>
        private void DataPortal_Fetch(GetByIdCriteria criteria)
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "SELECT * FROM [OrderListView] WHERE [OrderId] = @OrderId";
                    // Parameter name comes from SQLParams.CreateParamString and has to match the
                    // @OrderId placeholder in the SQL text.
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(OrderListViewColumns.OrderId), criteria.PrimaryId);

                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        // A missing order is an error, not an empty item, so callers see an
                        // InvalidOperationException instead of a default object.
                        if (!dr.Read())
                        {
                            throw new InvalidOperationException("DataNotFound");
                        }

                        // Only the first row is read; OrderId is expected to be unique in
                        // OrderListView.
                        FetchObject(dr);
                    }
                }
            }
        }
        #endregion

        #region FetchObject
        /// <summary>
        /// Loads a <see cref="OrderSearchResultItem" /> object from the given SafeDataReader, based on given criteria.
        /// </summary>
        /// <param name="dr">The SafeDataReader to use.</param>
        private void FetchObject(SafeDataReader dr)
        {
            // orderId
            orderId = dr.GetInt64(OrderListViewColumns.OrderId.ToString());
            // orderNumber
            orderNumber = dr.GetString(OrderListViewColumns.OrderNumber.ToString());
            // supplierName
            supplierName = dr.GetString(OrderListViewColumns.SupplierName.ToString());
            // supplierPhone
            supplierPhone = dr.GetString(OrderListViewColumns.SupplierPhone.ToString());
            // buyingPriceTotal
            buyingPriceTotal = dr.GetDecimal(OrderListViewColumns.BuyingPriceTotal.ToString());
            // orderDate
            orderDate = dr.GetPODate(OrderListViewColumns.OrderDate.ToString());
            // hasBeenPrinted
            hasBeenPrinted = dr.GetBoolean(OrderListViewColumns.hasBeenPrinted.ToString());
            // wishDeliveryDate
            wishDeliveryDate = dr.GetPODate(OrderListViewColumns.WishDeliveryDate.ToString());
            // isComplete
            IsComplete = dr.GetBoolean(OrderListViewColumns.IsComplete.ToString());
            // isCanceled
            this.isCanceled = dr.GetBoolean(OrderListViewColumns.isChanceled.ToString());
            // dispatchPrimaryReferenceType
            this.dispatchPrimaryReferenceType = (PrimaryReferenceType)dr.GetInt32(OrderListViewColumns.DisptachPrimaryReferenceType.ToString());
            // orderStateId
			OrderStateId = (long?)(dr.GetValue(OrderListViewColumns.OrderStateId.ToString()));
            // supplierDate
            supplierDate = dr.GetPODate(OrderListViewColumns.SupplierDate.ToString());
            // targetId
            TargetId = dr.GetInt64(OrderListViewColumns.TargetId.ToString());
            // primaryReferenceType
            PrimaryReferenceType = (PrimaryReferenceType)dr.GetInt32(OrderListViewColumns.PrimaryReferenceTypeId.ToString());
            // incomingDate
            incomingDate = dr.GetPODate("IncomingDate");
            // closingDate
            closingDate = dr.GetPODate("ClosingDate");
            // sendingOutDate
            sendingOutDate = dr.GetPODate("SendingOutDate");
            // IsStockOrder
            IsStockOrder = dr.GetBoolean("IsStockOrder");
            // OwnOrderNumber
            OwnOrderNumber = dr.GetString("OwnOrderNumber");
            // ProformaNumber
            ProformaNumber = dr.GetString("ProformaNumber");
            // SupplierInvoiceNumber
            SupplierInvoiceNumber = dr.GetString("SupplierInvoiceNumber");

            // The last fields use literal column names; a rename in the view shows up only as a
            // runtime failure here.
            CurrencyId = dr.GetInt64("CurrencyId");
            
            SupplierCreditorNumber = dr.GetInt64("SupplierCreditorNumber");
        }

        #endregion

        #region GetByOrderIdOnServer

        /// <summary>
        /// Runs the fetch directly in the calling process instead of going through the DataPortal,
        /// so it needs an open database connection where it is called.
        /// </summary>
        internal static OrderSearchResultItem GetByOrderIdOnServer(long orderId)
        {
            var returnObject = new OrderSearchResultItem();
            // Throws InvalidOperationException("DataNotFound") when no row has this order id.
            returnObject.DataPortal_Fetch(new GetByIdCriteria(orderId));
            return returnObject;
        }
        #endregion

        #endregion
		#endregion

	}
}
