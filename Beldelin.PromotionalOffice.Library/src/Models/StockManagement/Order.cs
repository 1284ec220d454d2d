/*
 * Models a purchase or stock order as a CSLA business object with registered properties, lazily
 * created child objects, and plain fields for its number, timestamp, sub-orders and packing lists.
 * Fetching reads one reader of several result sets: the header row, then positions, betterments,
 * reservations, the address and the payment modes. Insert and update build SQL commands by hand
 * and use a row timestamp to catch concurrent edits, and they publish service bus events. When a
 * new order is saved, UpdateChildren also saves its packing lists, Lieferschein objects and
 * sub-orders, and it collects their ids into lists that the print methods read. Validation rules
 * check each article's summed quantity against its minimum and base purchase order quantities.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Helpers.Commands;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Commands;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement.Queries;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Module.Report;
using Beldelin.PromotionalOffice.Module.Translator;
using Beldelin.PromotionalOffice.Servicebus.Messages;
using Beldelin.PromotionalOffice.ServiceBus;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable]
    [ReportType(ReportType.PurchaseOrder)]
    public class Order : POBusinessObjectBase<Order>, IOwner
    {
        /// <summary>
        /// Ids of packing lists saved during UpdateChildren, including those merged in from saved
        /// sub-orders after SubOrders.Save.
        /// </summary>
        private readonly List<Int64> packingListIdsToPrintList = new List<Int64>();
        /// <summary>
        /// Ids of orders whose supplier is not a production supplier, plus the ids merged in from
        /// sub-orders; GetOrdersToPrint reloads each one.
        /// </summary>
        private readonly List<Int64> orderIdsToPrintList = new List<Int64>();
        /// <summary>
        /// Ids of the Lieferschein objects saved during UpdateChildren, added only when the
        /// supplier is not a production supplier; GetLieferscheinsToPrint reloads each one.
        /// </summary>
        private readonly List<Int64> lieferscheinIdsToPrintList = new List<Int64>();
        /// <summary>
        /// Ids of orders that dispatch to a customer while BookLastMile is false, plus those merged
        /// in from sub-orders.
        /// </summary>
        private readonly List<Int64> orderIdsToPrintVirtualDeliveryNote = new List<Int64>();

        #region Properties

        /// <summary>
        /// CSLA pattern used by every registered property below: the static PropertyInfo keys the
        /// value in FieldManager, and SetProperty runs the rules and change notification, while
        /// LoadProperty and ReadProperty, used during fetch and save, skip them.
        /// </summary>
        private static readonly PropertyInfo<bool> IsStockOrderProperty = RegisterProperty<bool>(p => p.IsStockOrder);
        public bool IsStockOrder
        {
            get { return GetProperty(IsStockOrderProperty); }
            set { SetProperty(IsStockOrderProperty, value); }
        }

        /// <summary>
        /// Child relationship, so FieldManager.UpdateChildren in UpdateChildren saves the address
        /// together with the order.
        /// </summary>
        private static readonly PropertyInfo<OrderDeliveryNoteAddress> AddressProperty = RegisterProperty<OrderDeliveryNoteAddress>(p => p.Address, RelationshipTypes.Child);
        public OrderDeliveryNoteAddress Address
        {
            get
            {
                // The address is created empty on first read when no fetch loaded it. LoadProperty
                // is used so this first read does not make the order dirty.
                if (!FieldManager.FieldExists(AddressProperty))
                {
                    LoadProperty(AddressProperty, OrderDeliveryNoteAddress.Create());
                }
                return GetProperty(AddressProperty);
            }
        }

        /// <summary>
        /// Child list of payment modes. Items added through SetSupplier or copied to sub-orders get
        /// their display text localized in OnChildChanged.
        /// </summary>
        private static readonly PropertyInfo<OrderPaymentModeList> OrderPaymentModesProperty = RegisterProperty<OrderPaymentModeList>(p => p.OrderPaymentModes, RelationshipTypes.Child);
        public OrderPaymentModeList OrderPaymentModes
        {
            get
            {
                // Created empty on first read, the same way as Address.
                if (!FieldManager.FieldExists(OrderPaymentModesProperty))
                {
                    LoadProperty(OrderPaymentModesProperty, AssignedPaymentModeList<OrderPaymentModeList, OrderPaymentMode>.NewAssignedPaymentModeList());
                }
                return GetProperty(OrderPaymentModesProperty);
            }
        }

        /// <summary>
        /// Stored as PODate but exposed as a nullable DateTime. The setter wraps the value in a new
        /// PODate and the getter relies on PODate's conversion back, so null round-trips;
        /// ReadProperty(...).DBValue supplies the database value on save.
        /// </summary>
        private static readonly PropertyInfo<PODate> ClosingDateProperty = RegisterProperty<PODate>(p => p.ClosingDate);
        public DateTime? ClosingDate
        {
            get { return (DateTime?)GetProperty(ClosingDateProperty); }
            set { SetProperty(ClosingDateProperty, new PODate(value)); }
        }
        private static readonly PropertyInfo<PODate> IncomingDateProperty = RegisterProperty<PODate>(p => p.IncomingDate);
        public DateTime? IncomingDate
        {
            get { return (DateTime?)GetProperty(IncomingDateProperty); }
            set { SetProperty(IncomingDateProperty, new PODate(value)); }
        }

        private static readonly PropertyInfo<PODate> SendingOutDateProperty = RegisterProperty<PODate>(p => p.SendingOutDate);
        public DateTime? SendingOutDate
        {
            get { return (DateTime?)GetProperty(SendingOutDateProperty); }
            set { SetProperty(SendingOutDateProperty, new PODate(value)); }
        }

        private static readonly PropertyInfo<string> OwnOrderNumberProperty = RegisterProperty<string>(p => p.OwnOrderNumber);
        public string OwnOrderNumber
        {
            get { return GetProperty(OwnOrderNumberProperty); }
            set { SetProperty(OwnOrderNumberProperty, value); }
        }

        private static readonly PropertyInfo<string> ProformaNumberProperty = RegisterProperty<string>(p => p.ProformaNumber);
        public string ProformaNumber
        {
            get { return GetProperty(ProformaNumberProperty); }
            set { SetProperty(ProformaNumberProperty, value); }
        }

        private static readonly PropertyInfo<string> SupplierInvoiceNumberProperty = RegisterProperty<string>(p => p.SupplierInvoiceNumber);
        public string SupplierInvoiceNumber
        {
            get { return GetProperty(SupplierInvoiceNumberProperty); }
            set { SetProperty(SupplierInvoiceNumberProperty, value); }
        }

        private static readonly PropertyInfo<string> AdditionalCostTextProperty = RegisterProperty<string>(p => p.AdditionalCostText);
        public string AdditionalCostText
        {
            get { return GetProperty(AdditionalCostTextProperty); }
            set { SetProperty(AdditionalCostTextProperty, value); }
        }

        private static readonly PropertyInfo<string> AdditionalCostCurrencyProperty = RegisterProperty<string>(p => p.AdditionalCostCurrency);
        public string AdditionalCostCurrency
        {
            get { return GetProperty(AdditionalCostCurrencyProperty); }
            set { SetProperty(AdditionalCostCurrencyProperty, value); }
        }

        private static readonly PropertyInfo<string> AdditionalCostValueProperty = RegisterProperty<string>(p => p.AdditionalCostValue);
        public string AdditionalCostValue
        {
            get { return GetProperty(AdditionalCostValueProperty); }
            set { SetProperty(AdditionalCostValueProperty, value); }
        }

        /// <summary>
        /// Set by SetSupplier from the currency's buying factor or by SetCustomerAsTarget from its
        /// selling factor; written with precision 10 and scale 4.
        /// </summary>
        private static readonly PropertyInfo<decimal> CurrencyFactorProperty = RegisterProperty<decimal>(p => p.CurrencyFactor);
        public decimal CurrencyFactor
        {
            get { return GetProperty(CurrencyFactorProperty); }
            set { SetProperty(CurrencyFactorProperty, value); }
        }

        private static readonly PropertyInfo<string> CurrencyShowProperty = RegisterProperty<string>(p => p.CurrencyShow);
        public string CurrencyShow
        {
            get { return GetProperty(CurrencyShowProperty); }
            set { SetProperty(CurrencyShowProperty, value); }
        }

        private static readonly PropertyInfo<Int64> CurrencyIdProperty = RegisterProperty<Int64>(p => p.CurrencyId);
        public Int64 CurrencyId
        {
            get { return GetProperty(CurrencyIdProperty); }
            set { SetProperty(CurrencyIdProperty, value); }
        }
        /// <summary>
        /// Unlike ClosingDate, this is exposed as PODate itself. PrepareUpdate writes it, but
        /// PrepareInsert passes no OrderDate parameter.
        /// </summary>
        private static readonly PropertyInfo<PODate> OrderDateProperty = RegisterProperty<PODate>(p => p.OrderDate);
        public PODate OrderDate
        {
            get { return GetProperty(OrderDateProperty); }
            set { SetProperty(OrderDateProperty, value); }
        }
        private static readonly PropertyInfo<PODate> SupplierDateProperty = RegisterProperty<PODate>(p => p.SupplierDate);
        public PODate SupplierDate
        {
            get { return GetProperty(SupplierDateProperty); }
            set { SetProperty(SupplierDateProperty, value); }
        }
        private static readonly PropertyInfo<PODate> WishDeliveryDateProperty = RegisterProperty<PODate>(p => p.WishDeliveryDate);
        public PODate WishDeliveryDate
        {
            get { return GetProperty(WishDeliveryDateProperty); }
            set { SetProperty(WishDeliveryDateProperty, value); }
        }
        /// <summary>
        /// Together with PrimaryReferenceType, identifies the party the order is addressed to.
        /// SetSupplier sets Supplier and SetCustomerAsTarget sets Customer. Sub-orders with the
        /// same type and target get the header data copied and are linked to this order in
        /// UpdateChildren.
        /// </summary>
        private static readonly PropertyInfo<long> TargetIdProperty = RegisterProperty<long>(p => p.TargetId);
        public long TargetId
        {
            get { return GetProperty(TargetIdProperty); }
            set { SetProperty(TargetIdProperty, value); }
        }
        private static readonly PropertyInfo<PrimaryReferenceType> PrimaryReferenceTypeProperty = RegisterProperty<PrimaryReferenceType>(p => p.PrimaryReferenceType);
        public PrimaryReferenceType PrimaryReferenceType
        {
            get { return GetProperty(PrimaryReferenceTypeProperty); }
            set { SetProperty(PrimaryReferenceTypeProperty, value); }
        }
        private static readonly PropertyInfo<bool> IsCompleteProperty = RegisterProperty<bool>(p => p.IsComplete);
        /// <summary>
        /// When this is true, CheckPurchaseOrderQuantityAndMinimumPurchaseOrderQuantity skips its
        /// checks and UserCanChangeOrder returns false. The Dependency rule reruns the
        /// OrderPositions rules whenever it changes. It is written by PrepareUpdate only.
        /// </summary>
        public bool IsComplete
        {
            get { return GetProperty(IsCompleteProperty); }
            set { SetProperty(IsCompleteProperty, value); }
        }

        private static readonly PropertyInfo<string> NoticeProperty = RegisterProperty<string>(p => p.Notice);
        public string Notice
        {
            get { return GetProperty(NoticeProperty); }
            set { SetProperty(NoticeProperty, value); }
        }

        private static readonly PropertyInfo<Int64?> DeliveryTermIdProperty = RegisterProperty<Int64?>(p => p.DeliveryTermId);
        public Int64? DeliveryTermId
        {
            get { return GetProperty(DeliveryTermIdProperty); }
            set { SetProperty(DeliveryTermIdProperty, value); }
        }

        /// <summary>
        /// Positions drive most of the derived values: BuyingPriceTotal on save, wish delivery
        /// date, quantity rules and packing list quantities.
        /// </summary>
        private static readonly PropertyInfo<OrderPositionList> OrderPositionsProperty = RegisterProperty<OrderPositionList>(p => p.OrderPositions, RelationshipTypes.Child);
        public OrderPositionList OrderPositions
        {
            get
            {
                // Created empty on first read; DataPortal_Create and FetchChildren load it
                // explicitly.
                if (!FieldManager.FieldExists(OrderPositionsProperty))
                {
                    LoadProperty(OrderPositionsProperty, OrderPositionList.GetNewList());
                }
                return GetProperty(OrderPositionsProperty);
            }
        }

        private static readonly PropertyInfo<string> DeliveryTermShowProperty = RegisterProperty<string>(p => p.DeliveryTermShow);
        public string DeliveryTermShow
        {
            get { return GetProperty(DeliveryTermShowProperty); }
            set { SetProperty(DeliveryTermShowProperty, value); }
        }

        private static readonly PropertyInfo<string> DeliveryTermDescriptionProperty = RegisterProperty<string>(p => p.DeliveryTermDescription);
        public string DeliveryTermDescription
        {
            get { return GetProperty(DeliveryTermDescriptionProperty); }
            set { SetProperty(DeliveryTermDescriptionProperty, value); }
        }

        private static readonly PropertyInfo<Int64?> DispatchTypeIdProperty = RegisterProperty<Int64?>(p => p.DispatchTypeId);
        public Int64? DispatchTypeId
        {
            get { return GetProperty(DispatchTypeIdProperty); }
            set { SetProperty(DispatchTypeIdProperty, value); }
        }

        private static readonly PropertyInfo<string> DispatchTypeShowProperty = RegisterProperty<string>(p => p.DispatchTypeShow);
        public string DispatchTypeShow
        {
            get { return GetProperty(DispatchTypeShowProperty); }
            set { SetProperty(DispatchTypeShowProperty, value); }
        }

        private static readonly PropertyInfo<string> DispatchTypeDescriptionProperty = RegisterProperty<string>(p => p.DispatchTypeDescription);
        public string DispatchTypeDescription
        {
            get { return GetProperty(DispatchTypeDescriptionProperty); }
            set { SetProperty(DispatchTypeDescriptionProperty, value); }
        }

        private static readonly PropertyInfo<string> HeaderTextProperty = RegisterProperty<string>(p => p.HeaderText);
        public string HeaderText
        {
            get { return GetProperty(HeaderTextProperty); }
            set { SetProperty(HeaderTextProperty, value); }
        }

        private static readonly PropertyInfo<string> FooterTextProperty = RegisterProperty<string>(p => p.FooterText);
        public string FooterText
        {
            get { return GetProperty(FooterTextProperty); }
            set { SetProperty(FooterTextProperty, value); }
        }

        private static readonly PropertyInfo<string> InternOrderNoticeProperty = RegisterProperty<string>(p => p.InternOrderNotice);
        public string InternOrderNotice
        {
            get { return GetProperty(InternOrderNoticeProperty); }
            set { SetProperty(InternOrderNoticeProperty, value); }
        }

        /// <summary>
        /// Loaded from the fetched row, but insert and update write OrderPositions.BuyingPrice
        /// rather than this value, so the stored total follows the positions at save time.
        /// </summary>
        private static readonly PropertyInfo<decimal> BuyingPriceTotalProperty = RegisterProperty<decimal>(p => p.BuyingPriceTotal);
        public decimal BuyingPriceTotal
        {
            get { return GetProperty(BuyingPriceTotalProperty); }
            set { SetProperty(BuyingPriceTotalProperty, value); }
        }

        private static readonly PropertyInfo<bool> HasBeenPrintedProperty = RegisterProperty<bool>(p => p.HasBeenPrinted);
        public bool HasBeenPrinted
        {
            get { return GetProperty(HasBeenPrintedProperty); }
            set { SetProperty(HasBeenPrintedProperty, value); }
        }

        private static readonly PropertyInfo<bool> IsDirectDispatchProperty = RegisterProperty<bool>(p => p.IsDirectDispatch);
        public bool IsDirectDispatch
        {
            get { return GetProperty(IsDirectDispatchProperty); }
            set { SetProperty(IsDirectDispatchProperty, value); }
        }

        private static readonly PropertyInfo<bool> IsCanceledProperty = RegisterProperty<bool>(p => p.IsCanceled);
        /// <summary>
        /// Maps to the database column isChanceled in both fetch and update; that spelling must be
        /// kept. Insert does not pass it.
        /// </summary>
        public bool IsCanceled
        {
            get { return GetProperty(IsCanceledProperty); }
            set { SetProperty(IsCanceledProperty, value); }
        }
        private static readonly PropertyInfo<string> FirstNameProperty = RegisterProperty<string>(p => p.FirstName);
        public string FirstName
        {
            get { return GetProperty(FirstNameProperty); }
            set { SetProperty(FirstNameProperty, value); }
        }
        private static readonly PropertyInfo<string> LastNameProperty = RegisterProperty<string>(p => p.LastName);
        public string LastName
        {
            get { return GetProperty(LastNameProperty); }
            set { SetProperty(LastNameProperty, value); }
        }
        private static readonly PropertyInfo<string> SalutationProperty = RegisterProperty<string>(p => p.Salutation);
        public string Salutation
        {
            get { return GetProperty(SalutationProperty); }
            set { SetProperty(SalutationProperty, value); }
        }

        /// <summary>
        /// Set internally, for example by SetDispatchAddressToStorageLocation. With
        /// DispatchPrimaryReferenceType it selects whose name FillPropertiesOnServer copies into
        /// the dispatch address, and whether the last-mile and virtual delivery note paths in
        /// UpdateChildren apply.
        /// </summary>
        private static readonly PropertyInfo<long> DispatchTargetIdProperty = RegisterProperty<long>(p => p.DispatchTargetId);
        public long DispatchTargetId
        {
            get { return GetProperty(DispatchTargetIdProperty); }
            internal set { SetProperty(DispatchTargetIdProperty, value); }
        }

        private static readonly PropertyInfo<PrimaryReferenceType> DispatchPrimaryReferenceTypeProperty = RegisterProperty<PrimaryReferenceType>(p => p.DispatchPrimaryReferenceType);
        public PrimaryReferenceType DispatchPrimaryReferenceType
        {
            get { return GetProperty(DispatchPrimaryReferenceTypeProperty); }
            set { SetProperty(DispatchPrimaryReferenceTypeProperty, value); }
        }

        /// <summary>
        /// Used by the packing list code in UpdateChildren to look up storage areas that hold an
        /// article.
        /// </summary>
        private static readonly PropertyInfo<int> StorageLocationIdProperty = RegisterProperty<int>(p => p.StorageLocationId);
        public int StorageLocationId
        {
            get { return GetProperty(StorageLocationIdProperty); }
            internal set { SetProperty(StorageLocationIdProperty, value); }
        }

        private static readonly PropertyInfo<long> SupplierCreditorNumberProperty = RegisterProperty<long>(p => p.SupplierCreditorNumber);
        public long SupplierCreditorNumber
        {
            get { return GetProperty(SupplierCreditorNumberProperty); }
            set { SetProperty(SupplierCreditorNumberProperty, value); }
        }

        /// <summary>
        /// Set to true by FetchChildren when the reader returns any betterment rows, even rows that
        /// match no position. With IsDirectDispatch it makes a new order create a Lieferschein from
        /// its packing list.
        /// </summary>
        private static readonly PropertyInfo<bool> IsBettermentOrderProperty = RegisterProperty<bool>(p => p.IsBettermentOrder);
        public bool IsBettermentOrder
        {
            get { return GetProperty(IsBettermentOrderProperty); }
            set { SetProperty(IsBettermentOrderProperty, value); }
        }

        /// <summary>
        /// With SourcePrimaryReferenceType Supplier, FillPropertiesOnServer resolves this id to
        /// fill SourceName.
        /// </summary>
        private static readonly PropertyInfo<long> SourceTargetIdProperty = RegisterProperty<long>(p => p.SourceTargetId);
        public long SourceTargetId
        {
            get { return GetProperty(SourceTargetIdProperty); }
            internal set { SetProperty(SourceTargetIdProperty, value); }
        }

        private static readonly PropertyInfo<PrimaryReferenceType> SourcePrimaryReferenceTypeProperty = RegisterProperty<PrimaryReferenceType>(p => p.SourcePrimaryReferenceType);
        public PrimaryReferenceType SourcePrimaryReferenceType
        {
            get { return GetProperty(SourcePrimaryReferenceTypeProperty); }
            internal set { SetProperty(SourcePrimaryReferenceTypeProperty, value); }
        }

        public long OrderId
        {
            get { return PrimaryId; }
        }

        public string OrderPaymentModeString
        {
            get { return OrderPaymentModes.ToString(); }
        }
        /// <summary>
        /// Raw strings read during fetch and used only to build belongsToOrders. Insert and update
        /// write the values back from belongsToOrders.GetIdString and GetNumbersString.
        /// </summary>
        private string belongsToOrderId = String.Empty;
        private string belongsToOrderNumber = String.Empty;
        private BelongsToOrderList belongsToOrders = new BelongsToOrderList();
        public BelongsToOrderList BelongsToOrders
        {
            get { return belongsToOrders; }
        }
        public string BelongsToOrdersString
        {
            get { return belongsToOrders.ToString(); }
        }

        public PrimaryReferenceType PostPrimaryReferenceType
        {
            get { return PrimaryReferenceType; }
        }

        public Int64 PostTargetId
        {
            get { return TargetId; }
        }

        /// <summary>
        /// Stays null until SubOrders is first read. ContainsDirectDispatchToCustomer and
        /// BookLastMile read the field directly, so they treat a missing list as no sub-orders
        /// without creating one.
        /// </summary>
        private OrderList subOrders;
        public OrderList SubOrders
        {
            get
            {
                // The getter creates the list on demand, so SubOrders never returns null to
                // callers.
                if (subOrders == null)
                {
                    subOrders = OrderList.NewList();
                }
                return subOrders;
            }
        }

        /// <summary>
        /// When set on a new order, UpdateChildren stamps it with the new order id and saves it,
        /// and orderPositions_ListChanged keeps its position quantities in step with the order
        /// positions.
        /// </summary>
        private PackingList myPackingList;
        public PackingList MyPackingList
        {
            get { return myPackingList; }
            internal set { myPackingList = value; }
        }
        /// <summary>
        /// Used only by the last-mile branch of UpdateChildren, which runs for a new customer
        /// dispatch order without sub-orders.
        /// </summary>
        private PackingList lastPackingList;
        public PackingList LastPackingList
        {
            get { return lastPackingList; }
            internal set { lastPackingList = value; }
        }

        /// <summary>
        /// A plain field rather than a registered property, so setting it neither marks the order
        /// dirty nor runs rules. It is read from the fetch and written on insert and update.
        /// </summary>
        private string orderNumber = String.Empty;
        public string OrderNumber
        {
            get { return orderNumber; }
            internal set { orderNumber = value; }
        }

        /// <summary>
        /// Holds the row version of the order. It is read on fetch, compared against the database
        /// in PreUpdate, passed to the update command, and replaced from the NewTIMESTAMP output
        /// after each insert or update.
        /// </summary>
        private byte[] timestamp = new Byte[8];

        private string sourceName;

        public string SourceName
        {
            get { return sourceName; }
            internal set { sourceName = value; }
        }

        /// <summary>
        /// Determines if the order is the bettermnet subOrder belonging to the main order
        /// </summary>
        private bool isSubOrder;
        /// <summary>
        /// A sub-order skips the reservation availability check in PrepareInsert, and in
        /// UpdateChildren it always gets a Lieferschein created from its saved packing list.
        /// </summary>
        internal bool IsSubOrder
        {
            get { return isSubOrder; }
            set { isSubOrder = value; }
        }

        /// <summary>
        /// Set by the parent's UpdateChildren before the sub-orders are saved, so the sub-order's
        /// Lieferschein can take over the parent's dispatch address.
        /// </summary>
        private Order parentOrder;

        /// <summary>
        /// <Para/> "true" if the saving process was not called
        /// </summary>
        private bool printOnly;
        /// <summary>
        /// Checked by Save, which throws when it is true.
        /// </summary>
        public bool PrintOnly
        {
            get { return printOnly; }
            set { printOnly = value; }
        }

        /// <summary>
        /// <Para/>The boolean tells if this order or at leat one of its subOrders contains at least one directDispatchOrder
        /// </summary>
        public bool ContainsDirectDispatchToCustomer
        {
            get
            {

                // Checks this order first, then asks the sub-order list, which applies the same
                // test to each sub-order.
                if (DispatchPrimaryReferenceType == PrimaryReferenceType.Customer)
                    return true;
                return subOrders != null && subOrders.ContainsDirectDispatchToCustomer;
            }
        }

        public PrimaryReferenceType OwnerType
        {
            get { return PrimaryReferenceType.Order; }
        }

        public long OwnerId
        {
            get { return OrderId; }
        }

        /// <summary>
        /// Defaults to true. In UpdateChildren, true enables the last-mile booking branch and false
        /// queues the order for a virtual delivery note when it dispatches to a customer.
        /// </summary>
        private bool bookLastMile = true;

        private bool BookLastMile
        {
            get { return bookLastMile; }
            set
            {
                // Stopping on an unchanged value avoids walking the whole sub-order tree again.
                if (bookLastMile.Equals(value))
                {
                    return;
                }

                bookLastMile = value;
                // Pushes the new value to sub-orders that already exist; sub-orders created later
                // keep their own default.
                if (subOrders != null)
                {
                    foreach (Order so in subOrders)
                    {
                        so.BookLastMile = value;
                    }
                }
            }
        }

        /// <summary>
        /// An auto-property outside the CSLA field manager, so it is not fetched or saved;
        /// SetSupplier fills it. When true, UpdateChildren does not queue the order or its
        /// Lieferschein ids for printing.
        /// </summary>
        public bool SupplierIsProductionSupplier { get; set; }

        /// <summary>
        /// False once the order is complete or cancelled, or once any position has a nonzero
        /// delivered amount. For example, positions delivered 0 and 3 give false, and all delivered
        /// 0 give true.
        /// </summary>
        public bool UserCanChangeOrder
        {
            get
            {
                if (IsComplete || IsCanceled)
                {
                    return false;
                }

                foreach (OrderPosition op in OrderPositions)
                {
                    if (op.DeliveredAmount.Amount != 0)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// True as soon as any position carries at least one betterment; an empty position list
        /// gives false.
        /// </summary>
        public bool HasBetterments
        {
            get
            {
                foreach (OrderPosition op in OrderPositions)
                {
                    if (op.OrderBetterments.Count > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Earliest LatestDeliveryDate over all positions, or null when there are none. For
        /// positions due on days 10, 4 and 7, the first sets 10, then 4 replaces it, and 7 leaves
        /// it unchanged.
        /// </summary>
        public DateTime? MinimumDateOfAllPositions
        {
            get
            {
                DateTime? dt = null;
                foreach (OrderPosition op in OrderPositions)
                {
                    if (!dt.HasValue)
                    {
                        dt = op.LatestDeliveryDate;
                    }
                    else if (dt.Value > op.LatestDeliveryDate)
                    {
                        dt = op.LatestDeliveryDate;
                    }

                }

                return dt;
            }
        }

        /// <summary>
        /// Compares every position with the first one and returns false on the first difference. An
        /// empty or single-position list gives true.
        /// </summary>
        public bool AllPositionsHaveSameDate
        {
            get
            {
                DateTime? dt = null;
                foreach (OrderPosition op in OrderPositions)
                {
                    if (!dt.HasValue)
                    {
                        dt = op.LatestDeliveryDate;
                    }
                    else if (dt.Value != op.LatestDeliveryDate)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public byte[] Timestamp
        {
            get { return timestamp; }
        }

        #endregion

        #region ConstructorAndFactory

        /// <summary>
        /// The constructors are protected, so instances come from the static factories and the data
        /// portal.
        /// </summary>
        protected Order() 
            : base(false) 
        { /* Prevent direct creation */ }

        protected Order(bool asChild) 
            : base(asChild) 
        { /* Prevent direct creation */ }

        protected Order(SafeDataReader dr)
            : base(dr, false)
        { /* Prevent direct creation */ }
        
        protected Order(SafeDataReader dr, bool asChild)
            : base(dr, asChild)
        { /* Prevent direct creation */ }

        #endregion

        #region Datahandling

        /// <summary>
        /// RunLocal makes creation run in the calling process instead of going through the data
        /// portal.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            CreateUniqueId();
            LoadProperty(OrderPositionsProperty, OrderPositionList.GetNewList());
            // Rules run immediately, so a new order already reports the OrderHasNoPositions error
            // from CheckOrderPositionsRule.
            CheckValidationRules();
        }

        /// <summary>
        /// The fetch command takes the order id from the criteria. Its result sets must match the
        /// order of reads in FetchObject and FetchChildren.
        /// </summary>
        protected override void PrepareFetch(SqlCommand cm, GetByIdCriteria criteria)
        {
            SQLOrder.GetById.PrepareSqlCommand(cm);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Order_GetByIdParameter.OrderId), criteria.PrimaryId);
        }

        protected override void FetchObject(SafeDataReader dr)
        {
            // BypassPropertyChecks lets the public setters store the fetched values without the
            // usual rule and authorization checks.
            using (BypassPropertyChecks)
            { 
                belongsToOrderId = dr.GetString(OrderColumns.BelongsToOrderId.ToString());
                belongsToOrderNumber = dr.GetString(OrderColumns.BelongsToOrderNumber.ToString());
                BuyingPriceTotal = dr.GetDecimal(OrderColumns.BuyingPriceTotal.ToString());
                DeliveryTermDescription = dr.GetString(OrderColumns.DeliveryTermDescription.ToString());
                DeliveryTermId = (long?)dr.GetValue(OrderColumns.DeliveryTermId.ToString());
                DeliveryTermShow = dr.GetString(OrderColumns.DeliveryTermShow.ToString());
                // The column and the insert and update parameter both use the spelling
                // DisptachPrimaryReferenceType, and they must stay in step.
                DispatchPrimaryReferenceType = (PrimaryReferenceType)dr.GetInt32(OrderColumns.DisptachPrimaryReferenceType.ToString());
                DispatchTargetId = dr.GetInt64(OrderColumns.DispatchTargetId.ToString());
                DispatchTypeDescription = dr.GetString(OrderColumns.DispatchTypeDescription.ToString());
                DispatchTypeId = (long?)dr.GetValue(OrderColumns.DispatchTypeId.ToString());
                DispatchTypeShow = dr.GetString(OrderColumns.DispatchTypeShow.ToString());
                FirstName = dr.GetString(OrderColumns.FirstName.ToString());
                FooterText = dr.GetString(OrderColumns.FooterText.ToString());
                HasBeenPrinted = dr.GetBoolean(OrderColumns.hasBeenPrinted.ToString());
                HeaderText = dr.GetString(OrderColumns.HeaderText.ToString());
                InternOrderNotice = dr.GetString(OrderColumns.InternOrderNotice.ToString());
                IsCanceled = dr.GetBoolean(OrderColumns.isChanceled.ToString());
                IsComplete = dr.GetBoolean(OrderColumns.IsComplete.ToString());
                IsDirectDispatch = dr.GetBoolean(OrderColumns.isDirectDispatch.ToString());
                LastName = dr.GetString(OrderColumns.LastName.ToString());
                Notice = dr.GetString(OrderColumns.Notice.ToString());
                OrderDate = dr.GetPODate(OrderColumns.OrderDate.ToString());
                orderNumber = dr.GetString(OrderColumns.OrderNumber.ToString());
                PrimaryId = dr.GetInt64(OrderColumns.OrderId.ToString());
                PrimaryReferenceType = (PrimaryReferenceType)dr.GetInt32(OrderColumns.PrimaryReferenceTypeId.ToString());
                Salutation = dr.GetString(OrderColumns.Initial.ToString());
                SourcePrimaryReferenceType = (PrimaryReferenceType)dr.GetInt32(OrderColumns.SourcePrimaryReferenceType.ToString());
                SourceTargetId = dr.GetInt64(OrderColumns.SourcePrimaryId.ToString());
                StorageLocationId = dr.GetInt32(OrderColumns.StorageLocationId.ToString());
                TargetId = dr.GetInt64(OrderColumns.TargetId.ToString());
                // The row version is read as raw bytes through the indexer.
                timestamp = (byte[])dr[OrderColumns.TIMESTAMP.ToString()];
                WishDeliveryDate = dr.GetPODate(OrderColumns.WishDeliveryDate.ToString());
                // Built only after both raw strings above have been read.
                belongsToOrders = BelongsToOrderList.CreateNew(belongsToOrderId, belongsToOrderNumber);
                SupplierCreditorNumber = dr.GetInt64(OrderColumns.SupplierCreditorNumber.ToString());
                SupplierDate = dr.GetPODate(OrderColumns.SupplierDate.ToString());

                // The remaining columns are addressed by literal names and loaded directly into
                // the field manager.
                LoadProperty(IsStockOrderProperty, dr.GetBoolean("IsStockOrder"));
                LoadProperty(ClosingDateProperty, dr.GetPODate("ClosingDate"));
                LoadProperty(IncomingDateProperty, dr.GetPODate("IncomingDate"));
                LoadProperty(SendingOutDateProperty, dr.GetPODate("SendingOutDate"));
                LoadProperty(OwnOrderNumberProperty, dr.GetString("OwnOrderNumber"));
                LoadProperty(ProformaNumberProperty, dr.GetString("ProformaNumber"));
                LoadProperty(SupplierInvoiceNumberProperty, dr.GetString("SupplierInvoiceNumber"));
                LoadProperty(AdditionalCostTextProperty, dr.GetString("AdditionalCostText"));
                LoadProperty(AdditionalCostCurrencyProperty, dr.GetString("AdditionalCostCurrency"));
                LoadProperty(AdditionalCostValueProperty, dr.GetString("AdditionalCostValue"));
                LoadProperty(CurrencyFactorProperty, dr.GetDecimal("CurrencyFactor"));
                LoadProperty(CurrencyShowProperty, dr.GetString("CurrencyShow"));
                LoadProperty(CurrencyIdProperty, dr.GetInt64("CurrencyId"));
            }
        }

        /// <summary>
        /// Each NextResult moves to the next result set, so the reads must stay in this order:
        /// positions, betterments, reservations, address, payment modes.
        /// </summary>
        protected override void FetchChildren(SafeDataReader dr)
        {
            dr.NextResult();
            LoadProperty(OrderPositionsProperty, OrderPositionList.GetList(dr));

            dr.NextResult();
            OrderBettermentList obl = OrderBettermentList.GetList(dr);
            foreach (OrderBetterment ob in obl)
            {
                // Betterments are attached to their position by OrderPositionId. A row whose
                // position is not in the list is dropped silently.
                OrderPosition op = OrderPositions.GetItem(ob.OrderPositionId);
                if (op != null)
                {
                    op.OrderBetterments.Add(ob);
                }
            }

            if (obl.Count != 0)
            {
                IsBettermentOrder = true;
            }

            dr.NextResult();
            OrderPositionReservationList oprl = OrderPositionReservationList.GetList(dr);
            foreach (OrderPositionReservation opr in oprl)
            {
                // Reservations are attached the same way; a position may end up with none.
                OrderPosition op = OrderPositions.GetItem(opr.OrderPositionId);
                if (op != null)
                {
                    op.OrderPositionReservations.Add(opr);
                }
            }

            dr.NextResult();
            LoadProperty(AddressProperty, OrderDeliveryNoteAddress.FetchObject(dr));

            dr.NextResult();
            LoadProperty(OrderPaymentModesProperty, AssignedPaymentModeList<OrderPaymentModeList, OrderPaymentMode>.GetAssignedPaymentModeList(dr));
        }

        /// <summary>
        /// Runs after the header and children are loaded, so Address and OrderPositions are
        /// available here.
        /// </summary>
        protected override void PostFetch()
        {
            FillPropertiesOnServer();

            // The post address language is copied into every betterment and payment mode so they
            // show their text in the recipient's language.
            Language language = Address.PostAddress.Language;
            foreach (OrderPosition op in OrderPositions)
            {
                foreach (OrderBetterment ob in op.OrderBetterments)
                {
                    ob.ShowLanguage = language;
                }
            }

            foreach (OrderPaymentMode opm in OrderPaymentModes)
            {
                opm.ShowLanguage = language;
            }


        }

        #region Insert

        /// <summary>
        /// TransactionScope wraps the whole insert, so the child updates, the saved packing lists,
        /// Lieferschein objects and sub-orders from UpdateChildren join the same transaction.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Insert()
        {
            base.DataPortal_Insert();
        }

        /// <summary>
        /// For a root order, each reservation that points at an indent position is checked against
        /// the current indent manager data before any SQL runs. For example, with 20 missing and 25
        /// ordered, NotOrderableException stops the save.
        /// </summary>
        protected override void PrepareInsert(SqlCommand cm)
        {
            if (!IsSubOrder)
            {
                foreach (OrderPosition op in OrderPositions)
                {
                    foreach (OrderPositionReservation opr in op.OrderPositionReservations)
                    {
                        if (opr.IndentPositionId != 0)
                        {
                            var indentManagerPositionDataItem = IndentManagerPositionDataItem.GetByIndentPositionId(opr.IndentPositionId);

                            // A reservation refers either to a position data row or to a
                            // betterment data row. The limit for a position is
                            // ArticleQuantityMissing.
                            if (opr.IndentManagerPositionDataId != null)
                            {
                                if (opr.OrderedQuantity > indentManagerPositionDataItem.ArticleQuantityMissing)
                                {
                                    throw new NotOrderableException("OrderedByAnotherUser");
                                }
                            }
                            else if (opr.IndentManagerBettermentDataId != null)
                            {

                                var indentManagerBettermentDataItem = indentManagerPositionDataItem.ManagerBetterments.GetByDataId((Guid)opr.IndentManagerBettermentDataId);

                                // The limit for a betterment is BettermentQuantityToOrder
                                // multiplied by the negated RatioToPosition of the matching
                                // betterment data item.
                                if (opr.OrderedQuantity > (indentManagerBettermentDataItem.BettermentQuantityToOrder * indentManagerBettermentDataItem.RatioToPosition.Negate()))
                                {
                                    throw new NotOrderableException("OrderedByAnotherUser");
                                }
                            } 
                        }
                    }
                }
            }


            SQLOrder.CreateNew.PrepareSqlCommand(cm);
            cm.Parameters.Add("PrimaryReferenceTypeId", SqlType.Int).Value = (Int32)PrimaryReferenceType;
            cm.Parameters.Add("TargetId", SqlType.BigInt).Value = TargetId;
            cm.Parameters.Add("StorageLocationId", SqlType.Int).Value = StorageLocationId;
            cm.Parameters.Add("OrderNumber", SqlType.VarChar, 80).Value = orderNumber;
            cm.Parameters.Add("SupplierCreditorNumber", SqlType.BigInt).Value = SupplierCreditorNumber;
            cm.Parameters.Add("Notice", SqlType.VarChar).Value = Notice;
            // Null foreign keys are passed as DBNull.Value, because a null parameter value would
            // not be sent as a database null.
            cm.Parameters.Add("DeliveryTermId", SqlType.BigInt).Value = DeliveryTermId.HasValue ? (object)DeliveryTermId.Value : DBNull.Value;
            cm.Parameters.Add("DeliveryTermShow", SqlType.VarChar, 10).Value = DeliveryTermShow;
            cm.Parameters.Add("DeliveryTermDescription", SqlType.VarChar, 200).Value = DeliveryTermDescription;
            cm.Parameters.Add("DispatchTypeId", SqlType.BigInt).Value = DispatchTypeId.HasValue ? (object)DispatchTypeId.Value : DBNull.Value;
            cm.Parameters.Add("DispatchTypeShow", SqlType.VarChar, 200).Value = DispatchTypeShow;
            cm.Parameters.Add("DispatchTypeDescription", SqlType.VarChar, 200).Value = DispatchTypeDescription;
            cm.Parameters.Add("FooterText", SqlType.VarChar).Value = FooterText;
            cm.Parameters.Add("HeaderText", SqlType.VarChar).Value = HeaderText;
            cm.Parameters.Add("InternOrderNotice", SqlType.VarChar).Value = InternOrderNotice;
            // The total is recalculated from the positions at save time, with precision 16 and
            // scale 4.
            SqlParameter pm = cm.Parameters.Add("BuyingPriceTotal", SqlType.Decimal);
            pm.Precision = 16;
            pm.Scale = 4;
            pm.Value = OrderPositions.BuyingPrice;
            cm.Parameters.Add("hasBeenPrinted", SqlType.Bit).Value = HasBeenPrinted;
            cm.Parameters.Add("WishDeliveryDate", SqlType.DateTime).Value = WishDeliveryDate.DBValue;
            cm.Parameters.Add("isDirectDispatch", SqlType.Bit).Value = IsDirectDispatch;
            cm.Parameters.Add("Initial", SqlType.VarChar, 5).Value = Salutation;
            cm.Parameters.Add("FirstName", SqlType.VarChar, 75).Value = FirstName;
            cm.Parameters.Add("LastName", SqlType.VarChar, 75).Value = LastName;
            cm.Parameters.Add("DispatchTargetId", SqlType.BigInt).Value = DispatchTargetId;
            cm.Parameters.Add("DisptachPrimaryReferenceType", SqlType.Int).Value = (Int32)DispatchPrimaryReferenceType;
            // The related orders are written back as the two delimited strings they were fetched
            // from.
            cm.Parameters.Add("BelongsToOrderId", SqlType.VarChar).Value = belongsToOrders.GetIdString();
            cm.Parameters.Add("BelongsToOrderNumber", SqlType.VarChar).Value = belongsToOrders.GetNumbersString();
            cm.Parameters.Add("SourcePrimaryReferenceType", SqlType.Int).Value = SourcePrimaryReferenceType;
            cm.Parameters.Add("SourcePrimaryId", SqlType.BigInt).Value = SourceTargetId;
            cm.Parameters.Add("SupplierDate", SqlType.DateTime).Value = SupplierDate.DBValue;

            cm.Parameters.Add("IsStockOrder", SqlType.Bit).Value = ReadProperty(IsStockOrderProperty);
            cm.Parameters.Add("ClosingDate", SqlType.DateTime).Value = ReadProperty(ClosingDateProperty).DBValue;
            cm.Parameters.Add("IncomingDate", SqlType.DateTime).Value = ReadProperty(IncomingDateProperty).DBValue;
            cm.Parameters.Add("SendingOutDate", SqlType.DateTime).Value = ReadProperty(SendingOutDateProperty).DBValue;
            // OwnOrderNumber is trimmed on insert; PrepareUpdate sends it as is.
            cm.Parameters.Add("OwnOrderNumber", SqlType.VarChar, 80).Value = ReadProperty(OwnOrderNumberProperty).Trim();
            cm.Parameters.Add("ProformaNumber", SqlType.VarChar, 80).Value = ReadProperty(ProformaNumberProperty);
            cm.Parameters.Add("SupplierInvoiceNumber", SqlType.VarChar, 80).Value = ReadProperty(SupplierInvoiceNumberProperty);
            cm.Parameters.Add("AdditionalCostText", SqlType.VarChar, 80).Value = ReadProperty(AdditionalCostTextProperty);
            cm.Parameters.Add("AdditionalCostCurrency", SqlType.VarChar, 20).Value = ReadProperty(AdditionalCostCurrencyProperty);
            cm.Parameters.Add("AdditionalCostValue", SqlType.VarChar, 80).Value = ReadProperty(AdditionalCostValueProperty);
            pm = cm.Parameters.Add("CurrencyFactor", SqlType.Decimal);
            pm.Precision = 10;
            pm.Scale = 4;
            pm.Value = ReadProperty(CurrencyFactorProperty);
            cm.Parameters.Add("CurrencyShow", SqlType.VarChar, 10).Value = ReadProperty(CurrencyShowProperty);
            cm.Parameters.Add("CurrencyId", SqlType.BigInt).Value = ReadProperty(CurrencyIdProperty);

            // PostInsert reads both output parameters back.
            pm = cm.Parameters.Add("NewOrderId", SqlType.BigInt);
            pm.Direction = ParameterDirection.Output;
            pm = cm.Parameters.Add("NewTIMESTAMP", SqlType.Timestamp);
            pm.Direction = ParameterDirection.Output;
        }

        /// <summary>
        /// A child insert uses the same command as a root insert and ignores the parent.
        /// </summary>
        protected override void PrepareInsert<P>(SqlCommand cm, P parent)
        {
            PrepareInsert(cm);
        }

        protected override void PostInsert(SqlConnection con, SqlCommand cm)
        {
            // The id and row version generated by the database are stored before UpdateChildren
            // runs, and UpdateChildren uses PrimaryId for packing lists, print lists and sub-order
            // links.
            PrimaryId = (Int64)cm.Parameters["NewOrderId"].Value;
            timestamp = (byte[])cm.Parameters["NewTIMESTAMP"].Value;

            // The created event carries only the new order id.
            var orderCreatedEvent = ServiceBusEventFactory.CreateEvent<OrderCreatedEvent>();
            orderCreatedEvent.PriId = PrimaryId;
            ServiceBusHelper.Publish(orderCreatedEvent);
        }

        protected override void PostInsert<P>(SqlConnection con, SqlCommand cm, P parent)
        {
            PostInsert(con, cm);
        }

        /// <summary>
        /// Both the root and the child variants recalculate the states of the indents this order
        /// reserves from.
        /// </summary>
        protected override void AfterInsert()
        {
            RefreshIndentStates();
        }

        protected override void AfterInsert<TP>(TP parent)
        {
            RefreshIndentStates();
        }

        /// <summary>
        /// Collects distinct indent ids over all reservations so each indent is recalculated once.
        /// Reservations on indents 7, 7 and 9 lead to two calls.
        /// </summary>
        private void RefreshIndentStates()
        {
            List<long> indentIds = new List<long>();
            foreach (OrderPosition op in OrderPositions)
            {
                foreach (OrderPositionReservation opr in op.OrderPositionReservations)
                {
                    if (!indentIds.Contains(opr.IndentId))
                    {
                        indentIds.Add(opr.IndentId);
                    }
                }
            }

            foreach (long indentId in indentIds)
            {
                IndentStateCalculator.UpdateIndentState(indentId);
            }
        }

        #endregion

        #region Update

        /// <summary>
        /// The update runs in a TransactionScope, just as the insert does.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            base.DataPortal_Update();
        }

        protected override void PreUpdate()
        {

            // Reads the current TIMESTAMP of this order row through a generic single-value
            // command.
            GetValueFromTableCommand.GetValueFromTableCommandParameter getValueFromTableCommandParameter = new GetValueFromTableCommand.GetValueFromTableCommandParameter("Order", "TIMESTAMP", "OrderId", PrimaryId);
            var result = GetValueFromTableCommand.Execute(getValueFromTableCommandParameter);

            // Optimistic concurrency: a stored row version that differs from the one loaded means
            // another save happened in between, and the update is refused. When no row is found,
            // the check passes.
            if (result.Count == 1 && !timestamp.SequenceEqual((byte[])result[0]["TIMESTAMP"]))
            {
                throw new InvalidOperationException("OrderChangedSinceLoadSaveNotPossible");
            }
        }

        protected override void PrepareUpdate(SqlCommand cm)
        {
            SQLOrder.Update.PrepareSqlCommand(cm);
            cm.Parameters.Add("OrderId", SqlType.BigInt).Value = PrimaryId;
            // The loaded row version goes into the update command as well as being checked in
            // PreUpdate.
            cm.Parameters.Add("TIMESTAMP", SqlType.Timestamp).Value = timestamp;

            cm.Parameters.Add("BelongsToOrderId", SqlType.VarChar).Value = belongsToOrders.GetIdString();
            cm.Parameters.Add("BelongsToOrderNumber", SqlType.VarChar).Value = belongsToOrders.GetNumbersString();
            SqlParameter pm = cm.Parameters.Add("BuyingPriceTotal", SqlType.Decimal);
            pm.Precision = 16;
            pm.Scale = 4;
            pm.Value = OrderPositions.BuyingPrice;
            cm.Parameters.Add("DeliveryTermDescription", SqlType.VarChar, 200).Value = DeliveryTermDescription;
            cm.Parameters.Add("DeliveryTermId", SqlType.BigInt).Value = DeliveryTermId.HasValue ? (object)DeliveryTermId.Value : DBNull.Value;
            cm.Parameters.Add("DeliveryTermShow", SqlType.VarChar, 10).Value = DeliveryTermShow;
            cm.Parameters.Add("DispatchTargetId", SqlType.BigInt).Value = DispatchTargetId;
            cm.Parameters.Add("DispatchTypeDescription", SqlType.VarChar, 200).Value = DispatchTypeDescription;
            cm.Parameters.Add("DispatchTypeId", SqlType.BigInt).Value = DispatchTypeId.HasValue ? (object)DispatchTypeId.Value : DBNull.Value;
            cm.Parameters.Add("DispatchTypeShow", SqlType.VarChar, 200).Value = DispatchTypeShow;
            cm.Parameters.Add("DisptachPrimaryReferenceType", SqlType.Int).Value = (Int32)DispatchPrimaryReferenceType;
            cm.Parameters.Add("FirstName", SqlType.VarChar, 75).Value = FirstName;
            cm.Parameters.Add("FooterText", SqlType.VarChar).Value = FooterText;
            cm.Parameters.Add("HeaderText", SqlType.VarChar).Value = HeaderText;
            cm.Parameters.Add("Initial", SqlType.VarChar, 5).Value = Salutation;
            cm.Parameters.Add("InternOrderNotice", SqlType.VarChar).Value = InternOrderNotice;
            cm.Parameters.Add("IsComplete", SqlType.Bit).Value = IsComplete;
            cm.Parameters.Add("LastName", SqlType.VarChar, 75).Value = LastName;
            cm.Parameters.Add("Notice", SqlType.VarChar).Value = Notice;
            cm.Parameters.Add("OrderDate", SqlType.DateTime).Value = OrderDate.DBValue;
            cm.Parameters.Add("OrderNumber", SqlType.VarChar, 80).Value = orderNumber;
            cm.Parameters.Add("PrimaryReferenceTypeId", SqlType.Int).Value = (Int32)PrimaryReferenceType;
            cm.Parameters.Add("StorageLocationId", SqlType.Int).Value = StorageLocationId;
            cm.Parameters.Add("TargetId", SqlType.BigInt).Value = TargetId;
            cm.Parameters.Add("WishDeliveryDate", SqlType.DateTime).Value = WishDeliveryDate.DBValue;
            cm.Parameters.Add("hasBeenPrinted", SqlType.Bit).Value = HasBeenPrinted;
            cm.Parameters.Add("isChanceled", SqlType.Bit).Value = IsCanceled;
            cm.Parameters.Add("isDirectDispatch", SqlType.Bit).Value = IsDirectDispatch;
            cm.Parameters.Add("SupplierDate", SqlType.DateTime).Value = SupplierDate.DBValue;

            cm.Parameters.Add("ClosingDate", SqlType.DateTime).Value = ReadProperty(ClosingDateProperty).DBValue;
            cm.Parameters.Add("IncomingDate", SqlType.DateTime).Value = ReadProperty(IncomingDateProperty).DBValue;
            cm.Parameters.Add("SendingOutDate", SqlType.DateTime).Value = ReadProperty(SendingOutDateProperty).DBValue;
            cm.Parameters.Add("OwnOrderNumber", SqlType.VarChar, 80).Value = ReadProperty(OwnOrderNumberProperty);
            cm.Parameters.Add("ProformaNumber", SqlType.VarChar, 80).Value = ReadProperty(ProformaNumberProperty);
            cm.Parameters.Add("SupplierInvoiceNumber", SqlType.VarChar, 80).Value = ReadProperty(SupplierInvoiceNumberProperty);
            cm.Parameters.Add("AdditionalCostText", SqlType.VarChar, 80).Value = ReadProperty(AdditionalCostTextProperty);
            cm.Parameters.Add("AdditionalCostCurrency", SqlType.VarChar, 20).Value = ReadProperty(AdditionalCostCurrencyProperty);
            cm.Parameters.Add("AdditionalCostValue", SqlType.VarChar, 80).Value = ReadProperty(AdditionalCostValueProperty);
            pm = cm.Parameters.Add("CurrencyFactor", SqlType.Decimal);
            pm.Precision = 10;
            pm.Scale = 4;
            pm.Value = ReadProperty(CurrencyFactorProperty);
            cm.Parameters.Add("CurrencyShow", SqlType.VarChar, 10).Value = ReadProperty(CurrencyShowProperty);
            cm.Parameters.Add("CurrencyId", SqlType.BigInt).Value = ReadProperty(CurrencyIdProperty);

            // The new row version comes back here, and PostUpdate stores it.
            pm = cm.Parameters.Add("NewTIMESTAMP", SqlType.Timestamp);
            pm.Direction = ParameterDirection.Output;
        }

        protected override void PrepareUpdate<TP>(SqlCommand cm, TP parent)
        {
            PrepareUpdate(cm);
        }

        protected override void PostUpdate(SqlCommand cm)
        {
            // Keeping the new row version lets the same instance be saved again without PreUpdate
            // rejecting it.
            timestamp = (byte[])cm.Parameters["NewTIMESTAMP"].Value;
        }

        /// <summary>
        /// A root update publishes OrderUpdatedEvent, while a child update (AfterUpdate&lt;TP&gt;)
        /// recalculates indent states instead.
        /// </summary>
        protected override void AfterUpdate()
        {
            var orderUpdatedEvent = ServiceBusEventFactory.CreateEvent<OrderUpdatedEvent>();
            orderUpdatedEvent.PriId = PrimaryId;
            ServiceBusHelper.Publish(orderUpdatedEvent);
        }

        protected override void PostUpdate<TP>(SqlCommand cm, TP parent)
        {
            PostUpdate(cm);
        }

        protected override void AfterUpdate<TP>(TP parent)
        {
            RefreshIndentStates();
        }

        /// <summary>
        /// Positions are saved first with this order as parent, then FieldManager saves the other
        /// child fields, such as the address and the payment modes. The print queues are filled on
        /// every save; the packing list, Lieferschein and sub-order work runs only for a new order.
        /// </summary>
        protected override void UpdateChildren(SqlConnection cn)
        {
            OrderPositions.Update(cn, this);
            // lets the baseClass call the other childrenObjects
            FieldManager.UpdateChildren(this);

            // Order ids are queued on both insert and update, so each save that reaches this point
            // adds the id again.
            if (!SupplierIsProductionSupplier)
            {
                orderIdsToPrintList.Add(PrimaryId);
            }

            if (DispatchPrimaryReferenceType == PrimaryReferenceType.Customer && !BookLastMile)
            {
                orderIdsToPrintVirtualDeliveryNote.Add(PrimaryId);
            }

            // IsNew is still true while the insert runs, so only updates of existing orders stop
            // here.
            if (!IsNew)
            {
                return;
            }

            // generates a packingList for sending it to the supplier for non stock orders
            if (MyPackingList != null)
            {
                if (IsSubOrder || myPackingList.WillBeBookedAutomatical)
                {
                    foreach(PackingListPosition po in MyPackingList.PackingListPositions)
                    {
                        Quantity ct = OrderPositions.GetItemByIndentPositionId(po.IndentPositionId).OrderedAmount;
                        po.Quantity = ct;
                    }
                    throw new NotImplementedException("Hier wurde alles entfernt");
                }

                // change the positions an storageAreas for the automatically freigabe if it will be done

                if (IsSubOrder || myPackingList.WillBeBookedAutomatical)
                {
                    foreach (PackingListPosition plp in MyPackingList.PackingListPositions)
                    {
                        Quantity toChange = OrderPositions.GetItemByIndentPositionId(plp.IndentPositionId).OrderedAmount;
                        plp.SetStorageAreaList(StorageAreaList.GetListWithArticle(StorageLocationId, plp.LinkArticleColorSizeId, plp.HandleLacs));

                        plp.StorageAreaList[0].AssignedValue = toChange;
                        plp.SetQuantity(toChange);
                    }
                }

                // The packing list is linked to the order id that PostInsert has just set, then
                // saved, and the saved copy's id is queued for printing.
                MyPackingList.OrderId = PrimaryId;
                PackingList packingList = MyPackingList.Save();
                packingListIdsToPrintList.Add(packingList.PrimaryId);

                // Sub-orders, and betterment orders sent by direct dispatch, get a Lieferschein
                // built from the saved packing list.
                if (IsSubOrder || (IsBettermentOrder && IsDirectDispatch))
                {
                    Lieferschein deliveryNote = Lieferschein.CreateFromPackingList(packingList.PrimaryId);
                    // parentOrder is set only by a parent's UpdateChildren, so a root order keeps
                    // the dispatch address generated by CreateFromPackingList.
                    if (parentOrder != null)
                    {
                        deliveryNote.Address.DispatchAddress.SetContent(parentOrder.Address.DispatchAddress);
                    }
                    Lieferschein lieferschein = deliveryNote.Save();
                    if (!SupplierIsProductionSupplier)
                    {
                        lieferscheinIdsToPrintList.Add(lieferschein.PrimaryId);
                    }
                }
            }

            if (SubOrders != null)
            {
                // The loops below run only over existing sub-orders, so with an empty list nothing
                // changes even when the customer last-mile condition holds.
                if (SubOrders.Count != 0 || (DispatchPrimaryReferenceType == PrimaryReferenceType.Customer && BookLastMile))
                {
                    foreach (Order so in subOrders)
                    {
                        foreach (OrderPosition op in OrderPositions)
                        {
                            foreach (OrderPositionReservation opr in op.OrderPositionReservations)
                            {
                                foreach (OrderPosition subOp in so.OrderPositions)
                                {
                                    foreach (OrderPositionReservation subOpr in subOp.OrderPositionReservations)
                                    {
                                        // A sub-order reservation on the same indent position is
                                        // forced to the parent's quantity. For example, sub 12 and
                                        // parent 10 give q = 2, so the reservation becomes 10 and
                                        // the sub position's OrderedAmount drops by 2.
                                        if (opr.IndentPositionId == subOpr.IndentPositionId)
                                        {
                                            if (subOpr.OrderedQuantity != opr.OrderedQuantity)
                                            {
                                                Quantity q = subOpr.OrderedQuantity - opr.OrderedQuantity;
                                                subOpr.OrderedQuantity = subOpr.OrderedQuantity - q;
                                                subOp.OrderedAmount = subOp.OrderedAmount - q;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }


            if (SubOrders != null)
            {
                if (SubOrders.Count != 0)
                {
                    foreach (Order subO in subOrders)
                    {
                        // Every sub-order gets this order as parent before saving, so it can copy
                        // the dispatch address into its Lieferschein.
                        subO.parentOrder = this;
                        // Only a sub-order for the same party inherits the header data. Its
                        // payment modes are added as new copies, so each one is localized again in
                        // the sub-order's OnChildChanged.
                        if (subO.PrimaryReferenceType == PrimaryReferenceType && subO.TargetId == TargetId)
                        {
                            subO.Address.PostAddress.SetContent(Address.PostAddress);
                            foreach (OrderPaymentMode opm in OrderPaymentModes)
                            {
                                subO.OrderPaymentModes.Add(OrderPaymentMode.CreateNewObject(opm));
                            }
                            subO.DispatchTypeId = DispatchTypeId;
                            subO.DispatchTypeShow = DispatchTypeShow;
                            subO.DispatchTypeDescription = DispatchTypeDescription;
                            subO.DeliveryTermId = DeliveryTermId;
                            subO.DeliveryTermShow = DeliveryTermShow;
                            subO.DeliveryTermDescription = DeliveryTermDescription;
                            subO.HeaderText = HeaderText;
                            subO.FooterText = FooterText;
                            subO.InternOrderNotice = InternOrderNotice;
                            subO.WishDeliveryDate = this.WishDeliveryDate;
                        }
                    }

                    // Saving the list runs each sub-order's own insert, including its reservation
                    // reconciliation, packing list and Lieferschein handling.
                    OrderList subOrderSaved = SubOrders.Save();


                    foreach (Order subO in subOrderSaved)
                    {
                        // Same-party sub-orders are linked to this order through a command that
                        // runs after both have ids.
                        if (PrimaryReferenceType == subO.PrimaryReferenceType && TargetId == subO.TargetId)
                        {
                            SetOrdersBelongsToEachOther(this.PrimaryId, subO.PrimaryId);
                        }
                        // The saved sub-orders carry the ids their own UpdateChildren collected,
                        // and these are merged so the root order can print everything.
                        orderIdsToPrintList.AddRange(subO.orderIdsToPrintList);
                        lieferscheinIdsToPrintList.AddRange(subO.lieferscheinIdsToPrintList);
                        packingListIdsToPrintList.AddRange(subO.packingListIdsToPrintList);
                        orderIdsToPrintVirtualDeliveryNote.AddRange(subO.orderIdsToPrintVirtualDeliveryNote);
                    }
                }
                // for stock operations without spplier it neads to add an last mile packingList and delivery note
                else if (DispatchPrimaryReferenceType == PrimaryReferenceType.Customer && BookLastMile && LastPackingList != null)
                {



                    // The stock receipt collection booked for this order is recorded on the
                    // packing list as done automatically.
                    long id = StockReceiptCollection.BookStockReceiptForDirektDispatch(this).StockReceiptCollectionId;

                    LastPackingList.AutomaticalyDoneStockReceiptCollectionIds.Add(id);

                    // Each packing position takes the full ordered amount of its order position.
                    // The amount goes to the first storage area found for the article, so at least
                    // one such area must exist.
                    foreach (PackingListPosition plp in LastPackingList.PackingListPositions)
                    {
                        Quantity toChange = OrderPositions.GetItemByIndentPositionId(plp.IndentPositionId).OrderedAmount;
                        plp.SetStorageAreaList(StorageAreaList.GetListWithArticle(StorageLocationId, plp.LinkArticleColorSizeId, plp.HandleLacs));

                        plp.StorageAreaList[0].AssignedValue = toChange;
                        plp.SetQuantity(toChange);
                    }

                    PackingList newPackingList = LastPackingList.Save();
                    packingListIdsToPrintList.Add(newPackingList.PrimaryId);

                    Lieferschein newDeliverynote = Lieferschein.CreateFromPackingList(newPackingList.PrimaryId);

                    // The indent is read through the last packing list's IndentId.
                    Indent indent = Indent.GetByPrimaryId(LastPackingList.IndentId);

                    // Only the first position and its first reservation decide whether the post
                    // addressee becomes the direct dispatch supplier.
                    OrderPosition orderPosition = OrderPositions[0];

                    // Without betterments, the indent position's DirectDispatch flag and supplier
                    // are used. With betterments, the last betterment's indent betterment decides.
                    if (orderPosition.OrderBetterments.Count == 0)
                    {


                        IndentPosition indentPosition = indent.IndentPositions.GetItem(orderPosition.OrderPositionReservations[0].IndentPositionId);

                        if (indentPosition != null)
                        {
                            if (indentPosition.DirectDispatch)
                            {
                                Supplier su = Supplier.GetSupplier(indentPosition.SupplierId);
                                Address address = su.GetMainAddress(AddressType.DispatchAddress);

                                address.CompanyName = su.Name;
                                address.CompanyNameAffex = su.NameAffex;
                                newDeliverynote.PostPrimaryReferenceType = PrimaryReferenceType.Supplier;
                                newDeliverynote.PostTargetId = indentPosition.SupplierId;
                            }
                        }
                    }
                    else
                    {
                        IndentPosition indentPosition = indent.IndentPositions.GetItem(orderPosition.OrderPositionReservations[0].IndentPositionId);
                        OrderBetterment ob = orderPosition.OrderBetterments[orderPosition.OrderBetterments.Count - 1];
                        if (indentPosition != null)
                        {
                            IndentBetterment indentBetterment = indentPosition.IndentBetterments.GetItem(ob.LinkArticleColorSizeId, ob.BettermentPositionId, ob.BettermentDetailsId);
                            if (indentBetterment.DirectDispatch)
                            {
                                Supplier su = Supplier.GetSupplier(indentBetterment.SupplierId);
                                Address address = su.GetMainAddress(AddressType.DispatchAddress);

                                address.CompanyName = su.Name;
                                address.CompanyNameAffex = su.NameAffex;
                                newDeliverynote.PostPrimaryReferenceType = PrimaryReferenceType.Supplier;
                                newDeliverynote.PostTargetId = indentBetterment.SupplierId;
                            }
                        }
                    }

                    // The Lieferschein is linked to this order and takes this order's dispatch
                    // address before saving, and the saved id is queued for printing.
                    newDeliverynote.OrderId = PrimaryId;
                    newDeliverynote.Address.DispatchAddress.SetContent(Address.DispatchAddress);
                    Lieferschein savedLieferschein = newDeliverynote.Save();
                    lieferscheinIdsToPrintList.Add(savedLieferschein.PrimaryId);
                }
            }
        }



        /// <summary>
        /// Child saves go through the same logic as root saves.
        /// </summary>
        protected override void UpdateChildren<TP>(SqlConnection cn, TP parent)
        {
            UpdateChildren(cn);
        }

        /// <summary>
        /// Called from OnChildChanged. When an OrderedAmount changes, each position's amount is
        /// copied to the packing list position that has the same indent position id as the
        /// position's first reservation, so every position needs at least one reservation.
        /// </summary>
        private void orderPositions_ListChanged(object sender, ListChangedEventArgs e)
        {
            // List changes without a property descriptor, such as adds and removes, are ignored.
            if (e.PropertyDescriptor == null)
            {
                return;
            }

            if (MyPackingList == null)
            {
                return;
            }

            if (e.PropertyDescriptor.Name == "OrderedAmount")
            {
                OrderPositionList opl = sender as OrderPositionList;
                if (opl == null)
                {
                    return;
                }

                foreach (OrderPosition op in opl)
                {
                    PackingListPosition plp = MyPackingList.PackingListPositions.GetItemByIndentPositionId(op.OrderPositionReservations[0].IndentPositionId);
                    if (plp == null)
                    {
                        // The loop stops at the first position without a matching packing
                        // position, and later positions are not synced.
                        return;
                    }
                    plp.SetQuantity(op.OrderedAmount);
                }
            }
        }
        #endregion
        #endregion

        #region BusinessRules

        /// <summary>
        /// The length limits match the parameter sizes used in PrepareInsert and PrepareUpdate: 80,
        /// and 20 for the currency. The Dependency rule makes a change of IsComplete rerun the
        /// rules of OrderPositionsProperty.
        /// </summary>
        protected override void AddCommonRules()
        {
            base.AddCommonRules();
            BusinessRules.AddRule(new POMaxLength(OwnOrderNumberProperty, 80));
            BusinessRules.AddRule(new POMaxLength(OwnOrderNumberProperty, 80));
            BusinessRules.AddRule(new POMaxLength(ProformaNumberProperty, 80));
            BusinessRules.AddRule(new POMaxLength(SupplierInvoiceNumberProperty, 80));
            BusinessRules.AddRule(new POMaxLength(AdditionalCostTextProperty, 80));
            BusinessRules.AddRule(new POMaxLength(AdditionalCostCurrencyProperty, 20));
            BusinessRules.AddRule(new POMaxLength(AdditionalCostValueProperty, 80));
            BusinessRules.AddRule(new ValidDateTime(ClosingDateProperty)); 
            BusinessRules.AddRule(new ValidDateTime(IncomingDateProperty)); 
            BusinessRules.AddRule(new ValidDateTime(OrderDateProperty)); 
            BusinessRules.AddRule(new ValidDateTime(SendingOutDateProperty)); 
            BusinessRules.AddRule(new ValidDateTime(SupplierDateProperty)); 
            BusinessRules.AddRule(new ValidDateTime(WishDeliveryDateProperty)); 
            BusinessRules.AddRule(new Csla.Rules.CommonRules.Dependency(IsCompleteProperty, OrderPositionsProperty));
        }

        protected override void AddCustomRules()
        {
            // Rechecked from OnChildChanged on every change to the position list.
            BusinessRules.AddRule(new CheckOrderPositionsRule(OrderPositionsProperty));
        }

        /// <summary>
        /// <Para/>The order will be check, if it will match the minimum and base quantity of each article it contains.
        /// </summary>
        /// <remarks>Must be called on rule context with a inputProperty of a childList at the root object context.</remarks>
        class CheckOrderPositionsRule : BusinessRule
        {
            public CheckOrderPositionsRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                // Declaring the list as input property gives the rule access to it through the
                // rule context.
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                Order order = context.Target as Order;

                if (order == null)
                {
                    return;
                }

                // An empty order gets a translated error and skips the quantity checks.
                if (order.OrderPositions.Count <= 0)
                {
                    var ts = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    string message = ts.GetLanguageString("OrderHasNoPositions");
                    context.AddErrorResult(PrimaryProperty, message);
                    return;
                }
                

                CheckPurchaseOrderQuantityAndMinimumPurchaseOrderQuantity(order, context);
            }
        }

        /// <summary>
        /// Deleted, cancelled and complete orders skip these checks. All problems are collected
        /// into one multi-line message and added as a single error. For example, minimum 100 and
        /// base 25 with positions of 40 and 50 make 90, which is below 100, and 90 % 25 = 15, so
        /// both lines are reported.
        /// </summary>
        private static void CheckPurchaseOrderQuantityAndMinimumPurchaseOrderQuantity(Order order, RuleContext context)
        {
            if (order.IsDeleted || order.IsCanceled || order.IsComplete)
            {
                return;
            }

            Dictionary<Int64, QuantityCheckHelper> dictionaryArticleQuantity = CreateQuantityCheckHelperDictionary(order);

            bool hasError = false;
            StringBuilder sb = new StringBuilder();

            var ts = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();

            foreach (QuantityCheckHelper qch in dictionaryArticleQuantity.Values)
            {
                if (qch.Quantity < qch.MinimumPurchaseOrderQuantity)
                {
                    sb.AppendLine(ts.GetLanguageStringFormat("MinimumPurchaseOrderQuantityForArticle_1_Is_0_ButOrderQuantityIs_2_", qch.MinimumPurchaseOrderQuantity, qch.ArticleName, qch.Quantity));
                    hasError = true;
                }

                // The remainder of the total divided by the base quantity must be zero, meaning
                // the total is a whole multiple of the base.
                if ((qch.Quantity % qch.PurchaseOrderBaseQuantity).Amount != 0)
                {
                    sb.AppendLine(ts.GetLanguageStringFormat("PurchaseOrderBaseQuantityForArticle_1_Is_0_ButOrderQuantityIs_2_", qch.PurchaseOrderBaseQuantity, qch.ArticleName, qch.Quantity));
                    hasError = true;
                }
            }

            if (hasError)
            {
                string message = sb.ToString();
                context.AddErrorResult(message);
            }
        }


        /// <summary>
        /// Sums OrderedAmount per ArticleId, skipping positions with betterments or without an
        /// amount. The minimum, base quantity and name come from the first position seen for each
        /// article.
        /// </summary>
        private static Dictionary<Int64, QuantityCheckHelper> CreateQuantityCheckHelperDictionary(Order order)
        {
            Dictionary<Int64, QuantityCheckHelper> dictionaryArticleQuantity = new Dictionary<Int64, QuantityCheckHelper>();

            foreach (OrderPosition op in order.OrderPositions)
            {
                if (op.ContainsBetterment || op.OrderedAmount == (Quantity)null)
                {
                    continue;
                }

                if (dictionaryArticleQuantity.ContainsKey(op.ArticleId))
                {
                    // Quantity.SaveSum adds the amounts. Positions of 40 and 50 for the same
                    // article give 90.
                    dictionaryArticleQuantity[op.ArticleId].Quantity = Quantity.SaveSum(dictionaryArticleQuantity[op.ArticleId].Quantity, op.OrderedAmount);
                }
                else
                {
                    QuantityCheckHelper qch = new QuantityCheckHelper();

                    qch.ArticleId = op.ArticleId;
                    qch.Quantity = op.OrderedAmount;
                    qch.MinimumPurchaseOrderQuantity = op.MinimumPurchaseOrderQuantity;
                    qch.PurchaseOrderBaseQuantity = op.PurchaseOrderBaseQuantity;
                    qch.ArticleName = op.ArticleName;

                    dictionaryArticleQuantity.Add(op.ArticleId, qch);
                }
            }
            return dictionaryArticleQuantity;
        }
        #endregion

        #region CommonMethods

        /// <summary>
        /// Fills missing display data after fetch. A blank dispatch company name is filled from the
        /// customer or supplier whose id is positive, a supplier source resolves SourceName, and
        /// SourceName ends up an empty string rather than null.
        /// </summary>
        private void FillPropertiesOnServer()
        {
            if (DispatchPrimaryReferenceType == PrimaryReferenceType.Customer)
            {
                if (Address.DispatchAddress.CompanyName == String.Empty && DispatchTargetId > 0)
                {
                    Customer cust = Customer.GetCustomer(DispatchTargetId);
                    Address.DispatchAddress.CompanyName = cust.Name;
                    Address.DispatchAddress.CompanyNameAffex = cust.NameAffex;
                    Address.DispatchAddress.Language = cust.LanguageId;
                }
            }
            else if (DispatchPrimaryReferenceType == PrimaryReferenceType.Supplier)
            {
                if (Address.DispatchAddress.CompanyName == String.Empty && DispatchTargetId > 0)
                {
                    // The supplier lookup can return null, and then the address stays blank.
                    Supplier supp = Supplier.GetSupplierOnServer(DispatchTargetId);
                    if (supp != null)
                    {
                        Address.DispatchAddress.CompanyName = supp.Name;
                        Address.DispatchAddress.CompanyNameAffex = supp.NameAffex;
                        Address.DispatchAddress.Language = supp.LanguageId;
                    }
                }
            }
            if (SourcePrimaryReferenceType == PrimaryReferenceType.Supplier)
            {
                Supplier supp = Supplier.GetSupplierOnServer(SourceTargetId);
                if (supp != null)
                {
                    sourceName = supp.Name;
                }
            }
            if (sourceName == null)
            {
                sourceName = String.Empty;
            }
        }

        /// <summary>
        /// Sets the supplier in the order
        /// </summary>
        /// <param name="supplier">The supplier the order is for</param>
        internal void SetSupplier(Supplier supplier)
        {
            // The order is targeted at the supplier, and its creditor number, post address,
            // production flag and buying currency are copied.
            PrimaryReferenceType = PrimaryReferenceType.Supplier;
            TargetId = supplier.SupplierId;
            SupplierCreditorNumber = supplier.CreditorNumber;
            Address.PostAddress.SetContent(supplier.GetMainAddress(AddressType.PostAddress));
            SupplierIsProductionSupplier = supplier.IsProductionSupplier;

            var currency = Currency.GetById(supplier.CurrencyId);
            CurrencyId = currency.CurrencyId;
            CurrencyShow = currency.DialogSign;
            CurrencyFactor = currency.BuyingFactor;

            // Payment modes are appended, not replaced, so calling this twice adds them twice.
            // Each add is localized in OnChildChanged.
            foreach (PaymentModeRelation pmr in supplier.PaymentModes)
            {
                OrderPaymentModes.Add(OrderPaymentMode.CreateNewObject((IPaymentMode)pmr));
            }
        }

        /// <summary>
        /// Sets the customer as target
        /// </summary>
        /// <param name="indent">The indent the order is for</param>
        internal void SetCustomerAsTarget(Indent indent)
        {
            // The customer currency uses its selling factor, where SetSupplier uses the buying
            // factor.
            PrimaryReferenceType = PrimaryReferenceType.Customer;
            TargetId = indent.CustomerId;
            var currency = Currency.GetById(indent.CustomerCurrencyId);
            CurrencyId = currency.CurrencyId;
            CurrencyShow = currency.DialogSign;
            CurrencyFactor = currency.SellingFactor;
            Address.PostAddress.SetContent(indent.TenderIndentAddress.PostAddress);
        }

        /// <summary>
        /// <para/>Copies the address from the storage location within the same server as the function has been called.
        /// </summary>
        internal void SetDispatchAddressToStorageLocation(int storageLocationId)
        {
            // Takes the first address the storage location owns, so the location must have at
            // least one.
            var addressList = AddressList.GetByOwner(PrimaryReferenceType.StorageLocation, storageLocationId);

            Address storageLocationAddress = addressList[0];

            StorageLocationId = storageLocationId;
            Address.DispatchAddress.SetContent(storageLocationAddress);
            DispatchTargetId = storageLocationId;
            DispatchPrimaryReferenceType = PrimaryReferenceType.StorageLocation;
        }
        #endregion
       
        public List<Order> GetOrdersToPrint()
        {
            List<Order> orderList = new List<Order>();

            foreach (long orderId in orderIdsToPrintList)
            {
                // Each queued id is reloaded from the database, so the returned orders reflect
                // what was saved.
                Order order = Order.GetByPrimaryId(orderId);
                orderList.Add(order);
            }

            return orderList;
        }

        public List<Lieferschein> GetLieferscheinsToPrint()
        {
            List<Lieferschein> deliveryNoteList = new List<Lieferschein>();

            foreach (long lieferscheinId in lieferscheinIdsToPrintList)
            {
                Lieferschein lieferschein = Lieferschein.GetByPrimaryId(lieferscheinId);
                deliveryNoteList.Add(lieferschein);
            }

            return deliveryNoteList;
        }

        
        #region GeneratedCode, DoNotMakeChanges

        /// <summary>
        /// Declared with new, so only calls through an Order reference get the PrintOnly check; a
        /// call through a base class reference goes to the base Save directly.
        /// </summary>
        public new Order Save()
        {
            if (PrintOnly)
            {
                throw new InvalidOperationException("SaveNotAllowedOnPrintObjects");
            }
            return base.Save();
        }

        public static void CloseOrder(long orderId)
        {
            CloseOrderCommand.Execute(orderId);
        }

        private static void SetOrdersBelongsToEachOther(long orderId1, long orderId2)
        {
            try
            {
                // The DataPortalException wrapper is removed, so callers receive the business
                // exception the command raised.
                DataPortal.Execute(new SetOrdersBelongsToEachOtherCommand(orderId1, orderId2));
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        public static void Cancel(long orderId, bool forceDirectDispatchCanceling, bool forceCancelingOfMixedOrders)
        {
            OrderCancelCommand.Execute(orderId, forceDirectDispatchCanceling, forceCancelingOfMixedOrders);
        }

        /// <summary>
        /// Calls DataPortal_Fetch directly on a new instance, so the load runs in the current
        /// process without a data portal round trip.
        /// </summary>
        internal static Order GetByPrimaryIdOnServer(long primaryId)
        {
            var ret = new Order();
            ret.DataPortal_Fetch(new GetByIdCriteria(primaryId));
            return ret;
        }

        public static Order NewOrder()
        {
            return POSwitchBase<Order>.NewObject(false);
        }

        #endregion

        #region Client code

        /// <summary>
        /// Sets the wish date to the earliest LatestDeliveryDate among positions not yet fully
        /// delivered. With positions due on day 9 (open), day 3 (fully delivered) and day 6 (open),
        /// the result is day 6. When none are open, the date is left unchanged.
        /// </summary>
        public void UpdateWishDeliveryDate()
        {
            var earlierstDate = DateTime.MaxValue;
            foreach (var op in OrderPositions)
            {
                if (op.OrderedAmount.Amount - op.DeliveredAmount.Amount == 0)
                    continue;
                if (op.LatestDeliveryDate < earlierstDate)
                    earlierstDate = op.LatestDeliveryDate;
            }

            if (earlierstDate != DateTime.MaxValue)
            {
                WishDeliveryDate = (PODate)earlierstDate;
            }
        }



        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // Every property change passes through here, so unrelated names return after the base
            // handling.
            if (String.IsNullOrEmpty(propertyName))
            {
                return;
            }

            // A new dispatch type fills the show and description texts in the post address
            // language, falling back to the type's default texts.
            if (propertyName.Equals("DispatchTypeId"))
            {
                if (DispatchTypeId != null)
                {
                    var dispatchType = DispatchTypeEdit.GetDispatchType(DispatchTypeId.Value);

                    DispatchTypeText dispatchTypeText;

                    if (dispatchType.TryGetText(out dispatchTypeText, (Language)Address.PostAddress.Language.Culture.TwoLetterISOLanguageName))
                    {
                        DispatchTypeShow = dispatchTypeText.Show;
                        DispatchTypeDescription = dispatchTypeText.Description;
                    }
                    else
                    {
                        DispatchTypeShow = dispatchType.Show;
                        DispatchTypeDescription = dispatchType.Description;
                    }

                    // Reassigning the id from the loaded record keeps it equal to the stored
                    // dispatch type id.
                    DispatchTypeId = dispatchType.DispatchTypeId;
                }
            }

            // Delivery terms are resolved the same way as dispatch types.
            if (propertyName.Equals("DeliveryTermId"))
            {
                if (DeliveryTermId != null)
                {
                    var deliveryTerm = DeliveryTermEdit.GetById(DeliveryTermId.Value);
                    DeliveryTermText deliveryTermText;

                    if (deliveryTerm.TryGetText(out deliveryTermText, (Language)Address.PostAddress.Language.Culture.TwoLetterISOLanguageName))
                    {
                        DeliveryTermShow = deliveryTermText.Show;
                        DeliveryTermDescription = deliveryTermText.Description;
                    }
                    else
                    {
                        DeliveryTermShow = deliveryTerm.Show;
                        DeliveryTermDescription = deliveryTerm.Description;
                    }

                    DeliveryTermId = deliveryTerm.DeliveryTermId;
                }
            }
        }

        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);
            
            // A newly added payment mode gets its show and description texts from the payment mode
            // record, preferring the post address language.
            if (e.ChildObject == OrderPaymentModes)
            {
                if (e.ListChangedArgs != null && e.ListChangedArgs.ListChangedType == ListChangedType.ItemAdded)
                {
                    OrderPaymentMode op = OrderPaymentModes[e.ListChangedArgs.NewIndex];
                    if (op.PaymentModeId != null)
                    {
                        var pme = PaymentModeEdit.GetById(op.PaymentModeId.Value);
                        PaymentModeText pmt;
                        if (pme.TryGetText(out pmt, Address.PostAddress.Language))
                        {
                            op.Show = pmt.Show;
                            op.Description = pmt.Description;
                        }
                        else
                        {
                            op.Show = pme.Show;
                            op.Description = pme.Description;
                        }
                    }
                }
            }
            
            // Any change to the positions syncs packing list quantities and reruns the position
            // rules, so validation errors stay current.
            if (e.ChildObject == OrderPositions)
            {
                if (e.ListChangedArgs != null)
                {
                    orderPositions_ListChanged(e.ChildObject, e.ListChangedArgs);
                }

                BusinessRules.CheckRules(OrderPositionsProperty);
            }
            

            // A change of a position's internal latest delivery date recomputes the order's wish
            // delivery date.
            if (e.ChildObject is OrderPosition && e.PropertyChangedArgs.PropertyName == "LatestDeliveryDateInternal")
            {
                UpdateWishDeliveryDate();
            }
        }

        /// <summary>
        /// Updates the quuantities of the positions so that the minimum and base purchase order quantities are met
        /// </summary>
        public void UpdateQuantitiesToMatchMinimumAndBasePurchaseOrderQuantities()
        {
            Dictionary<Int64, QuantityCheckHelper> dictionaryArticleQuantity = CreateQuantityCheckHelperDictionary(this);

            foreach (QuantityCheckHelper qch in dictionaryArticleQuantity.Values)
            {
                // amountToAdd stays null when the minimum is already met, and is then combined
                // with the rounding amount through Quantity.SaveSum.
                Quantity amountToAdd = null;
                if (qch.Quantity < qch.MinimumPurchaseOrderQuantity)
                {
                    amountToAdd = qch.MinimumPurchaseOrderQuantity - qch.Quantity;
                    qch.Quantity += amountToAdd;
                }

                Quantity remainder = qch.Quantity % qch.PurchaseOrderBaseQuantity;
                if (remainder.Amount != 0)
                {
                    Quantity toNextMultiple = Quantity.SaveSub(qch.PurchaseOrderBaseQuantity, remainder);
                    amountToAdd = Quantity.SaveSum(amountToAdd, toNextMultiple);
                }

                if (amountToAdd != null && amountToAdd.Amount != 0)
                {
                    // The extra amount is applied only when exactly one position holds the
                    // article. Articles spread over several positions are left unchanged.
                    List<OrderPosition> allPositions = OrderPositions.GetByArticleId(qch.ArticleId);
                    if (allPositions.Count == 1)
                    {
                        allPositions[0].AddAmountForStockOrder(amountToAdd);
                    }
                }
            }
        }
        #endregion
    }
}
