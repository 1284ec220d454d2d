/*
 * Models one order position, meaning a single article, color and size line of an order, as an
 * editable child object that holds quantities, buying prices, delivery dates and flags, together
 * with its betterment list, reservations and link items. FetchObject fills the object from a
 * SafeDataReader. PrepareInsert or PrepareUpdate then fill a stored command, and PostInsert or
 * PostUpdate read back the new id and row version. UpdateChildren then saves the dependent lists.
 * The OrderedAmount setter and two price rules keep the per-base-quantity price and the total
 * price in step. CheckOrderedAmountRule compares the ordered quantity with the quantities reserved
 * on the position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Text;


using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;

using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.Base;


namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    #region OrderPosition
    /// <summary>
    /// OrderPosition (editable child object).<br/>
    /// This is a generated <see cref="OrderPosition"/> business object.
    /// </summary>
    /// <remarks>
    /// This class is an item of <see cref="OrderPositionList"/> collection.
    /// </remarks>
    [Serializable]
    public class OrderPosition : POChildBase<OrderPosition>, IArticleCRM
    {
        /// <summary>
        /// Betterments of this position, held as a plain field rather than a registered property;
        /// IsValid, IsDirty, the BuyingPrice and ArticleName getters, and UpdateChildren all read
        /// or save it explicitly.
        /// </summary>
        private readonly OrderBettermentList orderBetterments = OrderBettermentList.GetNewList();
        /// <summary>
        /// Link items between indent positions and this position; UpdateChildren stamps each one
        /// with this position's id and ordered quantity before saving the list.
        /// </summary>
        private readonly OrderManagement.LinkIndentPositionOrderPositionList myLinkIndentPositionOrderPositionList = PORootListBase<OrderManagement.LinkIndentPositionOrderPositionList, OrderManagement.LinkIndentPositionOrderPositionItem>.NewList();
        /// <summary>
        /// Row version of the stored row, eight bytes until FetchObject, PostInsert or PostUpdate
        /// replace it with the value the database returned; PrepareUpdate sends it back with every
        /// update.
        /// </summary>
        private byte[] timestamp = new byte[8];

        #region Counter Properties
        /// <summary>
        /// Registered as a child relationship, so FieldManager.UpdateChildren in UpdateChildren
        /// saves this list along with the position.
        /// </summary>
        private static readonly PropertyInfo<OrderPositionReservationList> OrderPositionReservationsProperty = RegisterProperty<OrderPositionReservationList>(p => p.OrderPositionReservations, RelationshipTypes.Child);
        public OrderPositionReservationList OrderPositionReservations
        {
            get
            {
                // Created lazily on first read, so callers such as CheckOrderedAmountRule always
                // get a list, empty when nothing was loaded or added.
                if (!FieldManager.FieldExists(OrderPositionReservationsProperty))
                {
                    // LoadProperty stores the new empty list without going through SetProperty, so
                    // creating it on a read does not itself count as a property change.
                    LoadProperty(OrderPositionReservationsProperty, OrderPositionReservationList.CreateNew());
                }
                return GetProperty(OrderPositionReservationsProperty);
            }
        }

        /// <summary>
        /// Reference quantity that BuyingPricePosition is quoted for; the OrderedAmount setter and
        /// both price rules divide the ordered quantity by it to turn the per-base price into a
        /// total.
        /// </summary>
        private static readonly PropertyInfo<Quantity> BuyingPriceBaseQuantityProperty = RegisterProperty<Quantity>(p => p.BuyingPriceBaseQuantity);
        public Quantity BuyingPriceBaseQuantity
        {
            get { return GetProperty(BuyingPriceBaseQuantityProperty); }
            set { SetProperty(BuyingPriceBaseQuantityProperty, value); }
        }
        private static readonly PropertyInfo<Quantity> OrderedQuantityProperty = RegisterProperty<Quantity>(p => p.OrderedQuantity);
        /// <summary>
        /// Private so that outside code changes the ordered quantity only through OrderedAmount,
        /// which also recalculates the total price, or through AddAmountForStockOrder;
        /// CheckOrderedAmountRule is attached to this property.
        /// </summary>
        private Quantity OrderedQuantity
        {
            get { return GetProperty(OrderedQuantityProperty); }
            set { SetProperty(OrderedQuantityProperty, value); }
        }
        private static readonly PropertyInfo<Quantity> DeliveredAmountProperty = RegisterProperty<Quantity>(p => p.DeliveredAmount);
        /// <summary>
        /// Set to zero in the needed amount's unit by SetPositionData and otherwise only loaded or
        /// changed from inside the assembly.
        /// </summary>
        public Quantity DeliveredAmount
        {
            get { return GetProperty(DeliveredAmountProperty); }
            internal set { SetProperty(DeliveredAmountProperty, value); }
        }
        private static readonly PropertyInfo<Quantity> PurchaseOrderBaseQuantityProperty = RegisterProperty<Quantity>(p => p.PurchaseOrderBaseQuantity);
        public Quantity PurchaseOrderBaseQuantity
        {
            get { return GetProperty(PurchaseOrderBaseQuantityProperty); }
            set { SetProperty(PurchaseOrderBaseQuantityProperty, value); }
        }
        private static readonly PropertyInfo<Quantity> MinimumPurchaseOrderQuantityProperty = RegisterProperty<Quantity>(p => p.MinimumPurchaseOrderQuantity);
        public Quantity MinimumPurchaseOrderQuantity
        {
            get { return GetProperty(MinimumPurchaseOrderQuantityProperty); }
            set { SetProperty(MinimumPurchaseOrderQuantityProperty, value); }
        }
        private static readonly PropertyInfo<Int64> OrderIdProperty = RegisterProperty<Int64>(p => p.OrderId);
        public Int64 OrderId
        {
            get { return GetProperty(OrderIdProperty); }
            private set { SetProperty(OrderIdProperty, value); }
        }
        private static readonly PropertyInfo<Int64> LinkArticleColorSizeIdProperty = RegisterProperty<Int64>(p => p.LinkArticleColorSizeId);
        public Int64 LinkArticleColorSizeId
        {
            get { return GetProperty(LinkArticleColorSizeIdProperty); }
            set { SetProperty(LinkArticleColorSizeIdProperty, value); }
        }
        private static readonly PropertyInfo<Int64> HandleLacsProperty = RegisterProperty<Int64>(p => p.HandleLacs);
        public Int64 HandleLacs
        {
            get { return GetProperty(HandleLacsProperty); }
            set { SetProperty(HandleLacsProperty, value); }
        }
        private static readonly PropertyInfo<decimal> BuyingPriceTotalProperty = RegisterProperty<decimal>(p => p.BuyingPriceTotal);
        public decimal BuyingPriceTotal
        {
            get { return GetProperty(BuyingPriceTotalProperty); }
            set { SetProperty(BuyingPriceTotalProperty, value); }
        }
        private static readonly PropertyInfo<decimal> BuyingPricePositionProperty = RegisterProperty<decimal>(p => p.BuyingPricePosition);
        public decimal BuyingPricePosition
        {
            get { return GetProperty(BuyingPricePositionProperty); }
            set { SetProperty(BuyingPricePositionProperty, value); }
        }
        private static readonly PropertyInfo<PODate> EarlyDeliveryDateInternalProperty = RegisterProperty<PODate>(p => p.EarlyDeliveryDateInternal);
        public PODate EarlyDeliveryDateInternal
        {
            get { return GetProperty(EarlyDeliveryDateInternalProperty); }
            set { SetProperty(EarlyDeliveryDateInternalProperty, value); }
        }
        private static readonly PropertyInfo<PODate> LatestDeliveryDateInternalProperty = RegisterProperty<PODate>(p => p.LatestDeliveryDateInternal);
        public PODate LatestDeliveryDateInternal
        {
            get { return GetProperty(LatestDeliveryDateInternalProperty); }
            set { SetProperty(LatestDeliveryDateInternalProperty, value); }
        }
        private static readonly PropertyInfo<string> ArticleNumberProperty = RegisterProperty<string>(p => p.ArticleNumber);
        public string ArticleNumber
        {
            get { return GetProperty(ArticleNumberProperty); }
            internal set { SetProperty(ArticleNumberProperty, value); }
        }
        private static readonly PropertyInfo<string> ArticleNameOriginalProperty = RegisterProperty<string>(p => p.ArticleNameOriginal);
        public string ArticleNameOriginal
        {
            get { return GetProperty(ArticleNameOriginalProperty); }
            internal set { SetProperty(ArticleNameOriginalProperty, value); }
        }
        private static readonly PropertyInfo<Int64> SizeIdProperty = RegisterProperty<Int64>(p => p.SizeId);
        public Int64 SizeId
        {
            get { return GetProperty(SizeIdProperty); }
            internal set { SetProperty(SizeIdProperty, value); }
        }
        private static readonly PropertyInfo<string> SizeNameProperty = RegisterProperty<string>(p => p.SizeName);
        public string SizeName
        {
            get { return GetProperty(SizeNameProperty); }
            internal set { SetProperty(SizeNameProperty, value); }
        }
        private static readonly PropertyInfo<Int64> ColorIdProperty = RegisterProperty<Int64>(p => p.ColorId);
        public Int64 ColorId
        {
            get { return GetProperty(ColorIdProperty); }
            internal set { SetProperty(ColorIdProperty, value); }
        }
        private static readonly PropertyInfo<string> ColorNameProperty = RegisterProperty<string>(p => p.ColorName);
        public string ColorName
        {
            get { return GetProperty(ColorNameProperty); }
            internal set { SetProperty(ColorNameProperty, value); }
        }
        private static readonly PropertyInfo<string> ArticleDescriptionProperty = RegisterProperty<string>(p => p.ArticleDescription);
        public string ArticleDescription
        {
            get { return GetProperty(ArticleDescriptionProperty); }
            set { SetProperty(ArticleDescriptionProperty, value); }
        }

        private static readonly PropertyInfo<Int64> ArticleIdProperty = RegisterProperty<Int64>(p => p.ArticleId);
        public Int64 ArticleId
        {
            get { return GetProperty(ArticleIdProperty); }
            set { SetProperty(ArticleIdProperty, value); }
        }

        /// <summary>
        /// Read by both price rules: while it is true, neither rule converts between
        /// BuyingPricePosition and BuyingPriceTotal. It comes from the database or an internal
        /// setter and is not derived from OrderBetterments here.
        /// </summary>
        private static readonly PropertyInfo<bool> ContainsBettermentProperty = RegisterProperty<bool>(p => p.ContainsBetterment);

        public bool ContainsBetterment
        {
            get { return GetProperty(ContainsBettermentProperty); }
            internal set { SetProperty(ContainsBettermentProperty, value); }
        }
        private static readonly PropertyInfo<string> WhoIsTheSupplierProperty = RegisterProperty<string>(p => p.WhoIsTheSupplier);
        public string WhoIsTheSupplier
        {
            get { return GetProperty(WhoIsTheSupplierProperty); }
            set { SetProperty(WhoIsTheSupplierProperty, value); }
        }
        private static readonly PropertyInfo<string> ArticleOrderTextProperty = RegisterProperty<string>(p => p.ArticleOrderText);
        public string ArticleOrderText
        {
            get { return GetProperty(ArticleOrderTextProperty); }
            set { SetProperty(ArticleOrderTextProperty, value); }
        }
        private static readonly PropertyInfo<bool> IsClosedProperty = RegisterProperty<bool>(p => p.IsClosed);
        public bool IsClosed
        {
            get { return GetProperty(IsClosedProperty); }
            set { SetProperty(IsClosedProperty, value); }
        }
        /// <summary>
        /// 13.07.2012 bool, gibt an ob ein Kunde ausgewaehlt wird wenn eine bestellung geschlossen/gebucht wird
        /// </summary>
        private static readonly PropertyInfo<bool> CustomerToAppointProperty = RegisterProperty<bool>(p => p.CustomerToAppoint);
        public bool CustomerToAppoint
        {
            get { return GetProperty(CustomerToAppointProperty); }
            set { SetProperty(CustomerToAppointProperty, value); }
        }
        /// <summary>
        /// 30.07.2012 bool, gibt an ob für einen Kunde reserviert werden soll
        /// </summary>
        private static readonly PropertyInfo<bool> ToHoldOutForCustomerProperty = RegisterProperty<bool>(p => p.ToHoldOutForCustomer);
        public bool ToHoldOutForCustomer
        {
            get { return GetProperty(ToHoldOutForCustomerProperty); }
            set { SetProperty(ToHoldOutForCustomerProperty, value); }
        }
        /// <summary>
        /// 01.08.2012 speichert den EK Preis der verwendet wurde (OR 9183)
        /// </summary>
        private static readonly PropertyInfo<string> RelayEKProperty = RegisterProperty<string>(p => p.RelayEK);
        public string RelayEK
        {
            get { return GetProperty(RelayEKProperty); }
            set { SetProperty(RelayEKProperty, value); }
        }
        /// <summary>
        /// temp. Flag for Stocklollist.GetAssemblySearchResultByArticleSearch 
        /// </summary>
        private static readonly PropertyInfo<bool> IsTempProperty = RegisterProperty<bool>(p => p.IsTemp);
        public bool IsTemp
        {
            get { return GetProperty(IsTempProperty); }
            set { SetProperty(IsTempProperty, value); }
        }
        #endregion

        #region Calculated Properties
        /// <summary>
        /// The position id is the base class PrimaryId, which PostInsert fills from the
        /// NewOrderPositionId output parameter after an insert.
        /// </summary>
        public long OrderPositionId
        {
            get { return PrimaryId; }
        }

        /// <summary>
        /// Public face of the private OrderedQuantity; setting it keeps BuyingPriceTotal in step
        /// with the per-base price.
        /// </summary>
        public Quantity OrderedAmount
        {
            get { return OrderedQuantity; }
            set
            {
                // An equal quantity returns early, so re-assigning the same value neither writes
                // the property nor recalculates the total price.
                if (OrderedQuantity != null && OrderedQuantity.Equals(value))
                {
                    return;
                }

                OrderedQuantity = value;

                // Without a base quantity there is nothing to divide by, so the total price is
                // left as it was.
                if (BuyingPriceBaseQuantity != null)
                {
                    // Dividing the two quantities gives the number of base units ordered. For
                    // example, a position price of 2.50 per 100 pieces and a new value of 300
                    // pieces give 2.50 * 3 = 7.50.
                    this.BuyingPriceTotal = this.BuyingPricePosition * (value / BuyingPriceBaseQuantity);
                }

            }
        }

        /// <summary>
        /// Yields the effective buying price: the stored total when the position has no
        /// betterments, otherwise the sum of the betterment prices. For example, two betterments
        /// priced 1.20 and 0.80 give 2.00, and BuyingPriceTotal is not added in that case.
        /// </summary>
        public decimal BuyingPrice
        {
            get
            {
                decimal buyingPriceTotal = new decimal(0);

                if (orderBetterments.Count == 0)
                {
                    buyingPriceTotal = BuyingPriceTotal;
                }
                // This loop runs only when betterments exist, because the branch above covers the
                // empty list and the loop then adds nothing to it.
                foreach (OrderBetterment item in orderBetterments)
                {
                    buyingPriceTotal += item.BuyingPrice;
                }
                return buyingPriceTotal;
            }
        }

        /// <summary>
        /// Exposes the wrapped PODate as a DateTime; assigning one wraps it into a new PODate,
        /// which is what the data access code sends as DBValue.
        /// </summary>
        public DateTime EarlyDeliveryDate
        {
            get { return EarlyDeliveryDateInternal.Date; }
            set { EarlyDeliveryDateInternal = new PODate(value); }
        }

        public DateTime LatestDeliveryDate
        {
            get { return LatestDeliveryDateInternal.Date; }
            set { LatestDeliveryDateInternal = new PODate(value); }
        }

        /// <summary>
        /// (interr.) 
        /// </summary>
        public decimal BuyingPriceSingle
        {
            // Returns the price per base quantity under a second name; no separate value is stored
            // for it.
            get
            {
                return BuyingPricePosition;
            }
        }

        /// <summary>
        /// (interr.) Returns the union of OriginalArticleName and all extra underilnes
        /// </summary>
        public String ArticleName
        {
            // Builds the display name by placing betterments that are not yet existing in front of
            // the original name, joined with the "auf" translation, and existing ones after it,
            // joined with the "mit" translation. For example, with a new betterment "Print A", an
            // existing one "Pocket" and the name "Shirt", the result is "Print A <auf> Shirt <mit>
            // Pocket", where each bracket stands for that translation.
            get
            {
                String articleName = ArticleNameOriginal;
                String standardAppendixList = String.Empty;
                String appendixList = String.Empty;
                // The language for all inserted words comes from the betterments themselves: the
                // first ShowLanguage that is not null is kept.
                Language language = null;

                // Items within one group are joined with the "und" translation padded by spaces,
                // so three items read "A <und> B <und> C".
                foreach (OrderBetterment item in orderBetterments)
                {
                    if (language == null)
                    {
                        language = item.ShowLanguage;
                    }
                    if (item.IsExisting)
                    {
                        if (!String.IsNullOrEmpty(appendixList)) { appendixList += String.Format(" {0} ", Helpers.StringHelper.GetStaticTranslation(Beldelin.PromotionalOffice.Library.Helpers.StringHelper.StaticTranslationTag.und, language)); }
                        appendixList += item.ArticleName;

                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(standardAppendixList)) { standardAppendixList += String.Format(" {0} ", Helpers.StringHelper.GetStaticTranslation(Beldelin.PromotionalOffice.Library.Helpers.StringHelper.StaticTranslationTag.und, language)); }
                        standardAppendixList += item.ArticleName;
                    }
                }

                // With no betterments, or none that supplied a language, neither decoration is
                // applied and the original name is returned unchanged.
                if (!String.IsNullOrEmpty(standardAppendixList) && language != null)
                {
                    articleName = String.Format("{0} {1} {2}", standardAppendixList, Helpers.StringHelper.GetStaticTranslation(Beldelin.PromotionalOffice.Library.Helpers.StringHelper.StaticTranslationTag.auf, language), articleName);
                }
                // Runs after the prefix step, so the "mit" part is appended to the name that
                // already carries any prefix.
                if (!String.IsNullOrEmpty(appendixList) && language != null)
                {
                    articleName = String.Format("{0} {1} {2}", articleName, Helpers.StringHelper.GetStaticTranslation(Beldelin.PromotionalOffice.Library.Helpers.StringHelper.StaticTranslationTag.mit, language), appendixList);
                }

                return articleName;
            }
        }


        /// <summary>
        /// (interr.) Returns the union of OriginalArticleName and all existing underilnes
        /// </summary>
        public String ArticleNameOrderResult
        {
            // Like ArticleName but ignores IsExisting: every betterment is listed after the
            // original name behind the "mit" translation, and nothing is put in front of it.
            get
            {
                String articleName = ArticleNameOriginal;
                String appendixList = String.Empty;
                Language language = null;

                // The language is the first non-null ShowLanguage found, and list items are joined
                // with the "und" translation, the same as in ArticleName.
                foreach (OrderBetterment item in orderBetterments)
                {
                    if (language == null)
                    {
                        language = item.ShowLanguage;
                    }
                    if (!String.IsNullOrEmpty(appendixList))
                    { appendixList += String.Format(" {0} ", Helpers.StringHelper.GetStaticTranslation(Beldelin.PromotionalOffice.Library.Helpers.StringHelper.StaticTranslationTag.und, language)); }
                    appendixList += item.ArticleName;
                }

                if (!String.IsNullOrEmpty(appendixList) && language != null)
                {
                    articleName = String.Format("{0} {1} {2}", articleName, Helpers.StringHelper.GetStaticTranslation(Beldelin.PromotionalOffice.Library.Helpers.StringHelper.StaticTranslationTag.mit, language), appendixList);
                }

                return articleName;
            }
        }

        /// <summary>
        /// Gets the OrderBetterment collection.
        /// </summary>
        public OrderBettermentList OrderBetterments
        {
            get
            {
                return orderBetterments;
            }
        }

        private string sourceName;
        /// <summary>
        /// A plain field rather than a registered property: it is not read in FetchObject, not
        /// written in PrepareInsert or PrepareUpdate, and changing it does not affect IsDirty.
        /// </summary>
        public string SourceName
        {
            get
            {
                return sourceName;
            }
            internal set
            {
                this.sourceName = value;
            }
        }

        /// <summary>
        /// (interr.) Gets a value indicating whether this <see cref="OrderPosition"/> is valid.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if valid; otherwise, <c>false</c>.
        /// </value>
        public override bool IsValid
        {
            // The betterment list is not a managed child property, so its validity has to be
            // combined in here for the position to report it.
            get { return base.IsValid && orderBetterments.IsValid; }
        }

        /// <summary>
        /// (interr.) Gets a value indicating whether this <see cref="OrderPosition"/> is dirty.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if dirty; otherwise, <c>false</c>.
        /// </value>
        public override bool IsDirty
        {
            // Likewise, edits made only to betterments would not show in the base dirty flag, so a
            // save would not be attempted without this combination.
            get { return base.IsDirty || orderBetterments.IsDirty; }
        }

        /// <summary>
        /// Set only by SetPositionData and not loaded in FetchObject, so on a fetched position it
        /// keeps the bool default false. CheckOrderedAmountRule reads it to decide whether a
        /// shortfall in reservations must be checked.
        /// </summary>
        private bool OrderIsDirectDispatch { get; set; }

        #endregion

        #region MyCostCenterType
        /// <summary>
        /// Exposes the link list so that callers can add or edit items; their ids and quantities
        /// are overwritten in UpdateChildren on save.
        /// </summary>
        public OrderManagement.LinkIndentPositionOrderPositionList MyLinkIndentPositionOrderPositionList
        {
            get
            {
                return myLinkIndentPositionOrderPositionList;

            }
        }
        #endregion

        #region Factory Methods

        /// <summary>
        /// Factory method. Creates a new <see cref="OrderPosition"/> object with a unique id.
        /// </summary>
        [RunLocal]
        public static OrderPosition NewObject()
        {
            // The private constructor forces creation through this factory or GetObject.
            OrderPosition returnObject = new OrderPosition();
            // Gives the new object its unique id before it is returned to the caller.
            returnObject.CreateUniqueId();

            return returnObject;
        }

        /// <summary>
        /// Factory method. Loads a <see cref="OrderPosition"/> object from the given SafeDataReader.
        /// </summary>
        internal static OrderPosition GetObject(SafeDataReader dr)
        {
            // Used by the owning collection's loading code; the reader is expected to be
            // positioned on an order position row.
            return new OrderPosition(dr);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initailize business object for use outside of class, e.g. for source search results
        /// </summary>
        private OrderPosition()
        { /* require use of factory method */ }

        /// <summary>
        /// Loads a <see cref="OrderPosition"/> object from the given <see cref="SafeDataReader"/>.
        /// </summary>
        /// <param name="dr">The SafeDataReader to use.</param>
        private OrderPosition(SafeDataReader dr)
            : base(dr)
        { /* require use of factory method */ }

        #endregion

        #region Old Data Access

        /// <summary>
        /// Maps one reader row onto the properties. Values set inside the bypass block are stored
        /// without property checks, and quantities are rebuilt through QuantitySqlConverter from
        /// their column sets.
        /// </summary>
        protected override void FetchObject(SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                ArticleDescription = dr.GetString(TableEnums.OrderPositionColumns.ArticleDescription.ToString());
                ArticleNameOriginal = dr.GetString(TableEnums.OrderPositionColumns.ArticleName.ToString());
                ArticleNumber = dr.GetString(TableEnums.OrderPositionColumns.ArticleNumber.ToString());
                ArticleOrderText = dr.GetString(TableEnums.OrderPositionColumns.ArticleOrderText.ToString());
                ColorId = dr.GetInt64(TableEnums.OrderPositionColumns.ColorId.ToString());
                ColorName = dr.GetString(TableEnums.OrderPositionColumns.ColorName.ToString());
                ContainsBetterment = dr.GetBoolean(TableEnums.OrderPositionColumns.ContainsBetterment.ToString());
                HandleLacs = dr.GetInt64(TableEnums.OrderPositionColumns.HandleLacs.ToString());
                LinkArticleColorSizeId = dr.GetInt64(TableEnums.OrderPositionColumns.LinkArticleColorSizeId.ToString());
                OrderId = dr.GetInt64(TableEnums.OrderPositionColumns.OrderId.ToString());
                // The row's OrderPositionId becomes PrimaryId, which OrderPositionId,
                // PrepareUpdate and UpdateChildren all use.
                PrimaryId = dr.GetInt64(TableEnums.OrderPositionColumns.OrderPositionId.ToString());
                SizeId = dr.GetInt64(TableEnums.OrderPositionColumns.SizeId.ToString());
                SizeName = dr.GetString(TableEnums.OrderPositionColumns.SizeName.ToString());
                // The row version is kept as raw bytes for the next PrepareUpdate.
                timestamp = (byte[])(dr[TableEnums.OrderPositionColumns.TIMESTAMP.ToString()]);
                WhoIsTheSupplier = dr.GetString(TableEnums.OrderPositionColumns.WhoIsTheSupplier.ToString());
                // ArticleId and IsClosed are read by literal column names instead of through
                // TableEnums.OrderPositionColumns.
                ArticleId = dr.GetInt64("ArticleId");

                CustomerToAppoint = dr.GetBoolean(TableEnums.OrderPositionColumns.CustomerToAppoint.ToString());
                ToHoldOutForCustomer = dr.GetBoolean(TableEnums.OrderPositionColumns.ToHoldOutForCustomer.ToString());
                IsTemp = dr.GetBoolean(TableEnums.OrderPositionColumns.IsTemp.ToString());
                IsClosed = dr.GetBoolean("IsClosed");
                RelayEK = dr.GetString(TableEnums.OrderPositionColumns.RelayEK.ToString());


                // GetPODate reads the date columns into PODate values, which the DateTime
                // properties EarlyDeliveryDate and LatestDeliveryDate unwrap.
                LatestDeliveryDateInternal = dr.GetPODate(TableEnums.OrderPositionColumns.LatestDeliveryDate.ToString());
                EarlyDeliveryDateInternal = dr.GetPODate(TableEnums.OrderPositionColumns.EarlyDeliveryDate.ToString());

                // The base quantity and the ordered quantity are loaded before BuyingPriceTotal,
                // so both are in place when the total is assigned below.
                BuyingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "BuyingPriceBaseQuantity");

                #region Amount in Units converted
                DeliveredAmount = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "DeliveredQuantity");
                OrderedQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "OrderedQuantity");
                PurchaseOrderBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "PurchaseOrderBaseQuantity");
                MinimumPurchaseOrderQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "MinimumPurchaseOrderQuantity");
                #endregion
            }
            // Assigned after the bypass block, so this set goes through the normal property path,
            // where BuyingPriceTotalChangedRule is registered for BuyingPriceTotal.
            BuyingPriceTotal = dr.GetDecimal(TableEnums.OrderPositionColumns.BuyingPriceTotal.ToString());
            // csla object field init ends here
        }

        /// <summary>
        /// Fills the insert command. Each value comes from the current properties, except OrderId,
        /// which is taken from the parent's PrimaryId; the parent must therefore be a
        /// POBusinessBase&lt;T&gt;, or the cast fails.
        /// </summary>
        protected override void PrepareInsert<T>(SqlCommand cm, T parent)
        {
            // The command text and type come from the SQLOrderPosition.CreateNew query before any
            // parameters are added.
            Queries.SQLOrderPosition.CreateNew.PrepareSqlCommand(cm);
            using (BypassPropertyChecks)
            {
                SqlParameter param;
                #region Insert Params
                cm.Parameters.Add("ArticleDescription", SqlType.VarChar).Value = this.ArticleDescription;
                cm.Parameters.Add("ArticleName", SqlType.VarChar).Value = this.ArticleNameOriginal;
                cm.Parameters.Add("ArticleNumber", SqlType.VarChar, 40).Value = this.ArticleNumber;
                cm.Parameters.Add("ArticleOrderText", SqlType.VarChar).Value = this.ArticleOrderText;

                // The total is sent with a precision of 16 and a scale of 6, so the database
                // receives at most six decimal places.
                param = cm.Parameters.Add("BuyingPriceTotal", SqlType.Decimal);
                param.Value = this.BuyingPriceTotal;
                param.Precision = 16;
                param.Scale = 6;

                cm.Parameters.Add("ColorId", SqlType.BigInt).Value = this.ColorId;
                cm.Parameters.Add("ColorName", SqlType.VarChar).Value = this.ColorName;
                cm.Parameters.Add("ContainsBetterment", SqlType.Bit).Value = this.ContainsBetterment;

                cm.Parameters.Add("EarlyDeliveryDate", SqlType.DateTime).Value = EarlyDeliveryDateInternal.DBValue;
                cm.Parameters.Add("HandleLacs", SqlType.BigInt).Value = this.HandleLacs;
                cm.Parameters.Add("LatestDeliveryDate", SqlType.DateTime).Value = LatestDeliveryDateInternal.DBValue;
                cm.Parameters.Add("LinkArticleColorSizeId", SqlType.BigInt).Value = this.LinkArticleColorSizeId;
                // The order id is taken from the parent instead of the OrderId property, so a new
                // position is linked to whichever order is saving it.
                cm.Parameters.Add("OrderId", SqlType.BigInt).Value = ((POBusinessBase<T>)parent).PrimaryId;
                cm.Parameters.Add("SizeId", SqlType.BigInt).Value = this.SizeId;
                cm.Parameters.Add("SizeName", SqlType.VarChar).Value = this.SizeName;
                cm.Parameters.Add("WhoIsTheSupplier", SqlType.VarChar).Value = this.WhoIsTheSupplier;

                cm.Parameters.Add("CustomerToAppoint", SqlType.Bit).Value = this.CustomerToAppoint;
                cm.Parameters.Add("ToHoldOutForCustomer", SqlType.Bit).Value = this.ToHoldOutForCustomer;
                cm.Parameters.Add("IsTemp", SqlType.Bit).Value = this.IsTemp;
                cm.Parameters.Add("RelayEK", SqlType.VarChar).Value = this.RelayEK;

                QuantitySqlConverter.FillCommand(cm, "BuyingPriceBaseQuantity", BuyingPriceBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "DeliveredQuantity", DeliveredAmount);
                QuantitySqlConverter.FillCommand(cm, "OrderedQuantity", OrderedQuantity);
                QuantitySqlConverter.FillCommand(cm, "PurchaseOrderBaseQuantity", PurchaseOrderBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "MinimumPurchaseOrderQuantity", MinimumPurchaseOrderQuantity);

                // optionale params als output deklarieren
                cm.Parameters.Add("NewOrderPositionId", SqlType.BigInt).Direction = ParameterDirection.Output;
                // Both output parameters are read back in PostInsert, one for the id and one for
                // the row version.
                cm.Parameters.Add("NewTIMESTAMP", SqlType.Timestamp).Direction = ParameterDirection.Output;

                #endregion
            }
        }

        /// <summary>
        /// Copies the database-assigned row version and id into the object, so that later updates
        /// and UpdateChildren use the stored row's values.
        /// </summary>
        protected override void PostInsert<TP>(SqlConnection con, SqlCommand cm, TP parent)
        {
            timestamp = (byte[])(cm.Parameters["NewTIMESTAMP"].Value);

            // The output value is unboxed as Int64, so this line expects the insert command to
            // always return the new id.
            this.PrimaryId = (Int64)cm.Parameters["NewOrderPositionId"].Value;
        }

        /// <summary>
        /// Fills the update command with the id, the stored row version and the current values.
        /// Parameter names come from CSLA_OrderPosition_UpdateParameter through CreateParamString.
        /// </summary>
        protected override void PrepareUpdate<TP>(SqlCommand cm, TP parent)
        {
            Queries.SQLOrderPosition.Update.PrepareSqlCommand(cm);
            using (BypassPropertyChecks)
            {

                #region Update Params

                // Id and row version come first; the row version is the one captured at fetch time
                // or at the last save.
                cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_OrderPosition_UpdateParameter.OrderPositionId), this.PrimaryId);
                // The byte array is passed as it is, with the parameter type inferred by
                // AddWithValue.
                cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_OrderPosition_UpdateParameter.TIMESTAMP), timestamp);

                //Prepr not necessary because passing byte array
                cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_OrderPosition_UpdateParameter.ArticleDescription), this.ArticleDescription);
                cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_OrderPosition_UpdateParameter.ArticleName), this.ArticleNameOriginal);
                cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_OrderPosition_UpdateParameter.ArticleNumber), this.ArticleNumber);
                cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_OrderPosition_UpdateParameter.ArticleOrderText), this.ArticleOrderText);
                cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_OrderPosition_UpdateParameter.BuyingPriceTotal), this.BuyingPriceTotal);
                cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_OrderPosition_UpdateParameter.ColorId), this.ColorId);
                cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_OrderPosition_UpdateParameter.ColorName), this.ColorName);
                cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_OrderPosition_UpdateParameter.ContainsBetterment), this.ContainsBetterment);
                cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_OrderPosition_UpdateParameter.EarlyDeliveryDate), EarlyDeliveryDateInternal.DBValue);
                cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_OrderPosition_UpdateParameter.HandleLacs), this.HandleLacs);
                cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_OrderPosition_UpdateParameter.LatestDeliveryDate), LatestDeliveryDateInternal.DBValue);
                cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_OrderPosition_UpdateParameter.LinkArticleColorSizeId), this.LinkArticleColorSizeId);
                cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_OrderPosition_UpdateParameter.OrderId), ((POBusinessBase<TP>)parent).PrimaryId);
                cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_OrderPosition_UpdateParameter.SizeId), this.SizeId);
                cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_OrderPosition_UpdateParameter.SizeName), this.SizeName);
                cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_OrderPosition_UpdateParameter.WhoIsTheSupplier), this.WhoIsTheSupplier);
                cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_OrderPosition_UpdateParameter.IsClosed), this.IsClosed);
                cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_OrderPosition_UpdateParameter.CustomerToAppoint), this.CustomerToAppoint);
                cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_OrderPosition_UpdateParameter.ToHoldOutForCustomer), this.ToHoldOutForCustomer);
                cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_OrderPosition_UpdateParameter.IsTemp), this.IsTemp);
                
                #region Prepare query according to schemaversion

                QuantitySqlConverter.FillCommand(cm, "BuyingPriceBaseQuantity", BuyingPriceBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "DeliveredQuantity", DeliveredAmount);
                QuantitySqlConverter.FillCommand(cm, "OrderedQuantity", OrderedQuantity);
                QuantitySqlConverter.FillCommand(cm, "PurchaseOrderBaseQuantity", PurchaseOrderBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "MinimumPurchaseOrderQuantity", MinimumPurchaseOrderQuantity);

                #endregion

                // optional parameters as output and set direction
                SqlParameter sqlParam = cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_OrderPosition_UpdateParameter.NewTIMESTAMP), timestamp);
                // NewTIMESTAMP starts with the old row version as its value but is switched to an
                // output of type Timestamp, so PostUpdate can read the new version from it.
                sqlParam.Direction = ParameterDirection.Output;
                sqlParam.SqlType = SqlType.Timestamp;

                #endregion
            }
        }

        protected override void PostUpdate<TP>(SqlCommand cm, TP parent)
        {
            // Replacing the stored row version means the next PrepareUpdate sends the version
            // written by this update.
            timestamp = (byte[])(cm.Parameters[Helpers.SQLParams.CreateParamString(TableEnums.CSLA_OrderPosition_UpdateParameter.NewTIMESTAMP)].Value);
        }

        /// <summary>
        /// Saves dependent data after the position itself. The order is betterments first, then
        /// registered child properties such as the reservations, then the link items.
        /// </summary>
        protected override void UpdateChildren<TP>(SqlConnection cn, TP parent)
        {
            // The position is passed as the parent, so the betterment rows can take this
            // position's id.
            this.orderBetterments.Update(cn, this);
            // Saves managed child properties registered with RelationshipTypes.Child, including
            // OrderPositionReservations.
            base.FieldManager.UpdateChildren();

            foreach (OrderManagement.LinkIndentPositionOrderPositionItem item in myLinkIndentPositionOrderPositionList)
            {
                // Uses PrimaryId, which after an insert holds the id that PostInsert read back, so
                // each link item points at the stored row.
                item.OrderPositionId = this.PrimaryId;
                // Each link item is given the position's current ordered quantity before the list
                // is saved.
                item.SetAllQuantities(this.OrderedQuantity);

            }
            // The link list is saved on its own through SaveOnServer rather than through the
            // connection used for the position.
            myLinkIndentPositionOrderPositionList.SaveOnServer();
        }

        #endregion

        #region Custom Validation-Methods

        /// <summary>
        /// Adds the quantity check, a date check for the latest delivery date, and the two rules
        /// that derive one price from the other.
        /// </summary>
        protected override void AddCustomRules()
        {
            BusinessRules.AddRule(new CheckOrderedAmountRule(OrderedQuantityProperty));
            // Only LatestDeliveryDateInternal has a date rule attached here.
            BusinessRules.AddRule(new Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule.ValidDateTime(LatestDeliveryDateInternalProperty));
            BusinessRules.AddRule(new BuyingPriceTotalChangedRule(BuyingPriceTotalProperty));
            BusinessRules.AddRule(new BuyingPricePositionChangedRule(BuyingPricePositionProperty));
        }

        #endregion

        #region interrnal Methods

        /// <summary>
        /// Copies source data for an article, color and size into the position. The ordered amount
        /// is accumulated rather than replaced, so calling this again for the same position adds
        /// the new need to the quantity already ordered.
        /// </summary>
        internal void SetPositionData(
            String articleName,
            String articleDescription,
            String articleNumber,
            Int64 colorId,
            String colorName,
            Int64 handleLacs,
            Int64 linkArticleColorSizeId,
            Quantity neededAmount,
            Int64 sizeId,
            String sizeName,
            decimal buyingPriceTotal,
            DateTime earlyDeliveryDate,
            DateTime latestDeliveryDate,
            String whoIsTheSupplier,
            String articleOrderText,
            Quantity buyingPriceBaseQuantity,
            Int64 articleId,
            bool orderIsDirectDispatch,
            Quantity purchaseOrderBaseQuantity,
            Quantity minimumPurchaseOrderQuantity
        )
        {
            LinkArticleColorSizeId = linkArticleColorSizeId;
            ArticleNameOriginal = articleName;
            ArticleDescription = articleDescription;
            ArticleNumber = articleNumber;
            PurchaseOrderBaseQuantity = purchaseOrderBaseQuantity;
            MinimumPurchaseOrderQuantity = minimumPurchaseOrderQuantity;

            // The first call sets the ordered amount. Later calls add to it, so 5 pieces already
            // ordered plus a need of 3 pieces gives 8.
            if (OrderedAmount == null)
            {
                OrderedAmount = neededAmount;
            }
            else
            {
                // Assigning through OrderedAmount runs its setter, which may recalculate
                // BuyingPriceTotal using the base quantity that was set before this call.
                OrderedAmount += neededAmount;
            }
            // The delivered amount is reset to zero in the unit of the needed amount, so the two
            // quantities share a unit.
            DeliveredAmount = new Quantity(0, neededAmount.Unit);
            HandleLacs = handleLacs;
            ColorId = colorId;
            SizeId = sizeId;
            ColorName = colorName;
            SizeName = sizeName;
            // The base quantity is assigned only after the ordered amount, and the total price is
            // then overwritten with the supplied value, which replaces any total the OrderedAmount
            // setter computed above.
            BuyingPriceBaseQuantity = buyingPriceBaseQuantity;
            BuyingPriceTotal = buyingPriceTotal;
            EarlyDeliveryDate = earlyDeliveryDate;
            LatestDeliveryDate = latestDeliveryDate;
            WhoIsTheSupplier = whoIsTheSupplier;
            ArticleOrderText = articleOrderText;
            ArticleId = articleId;
            // Kept only in memory for CheckOrderedAmountRule; it is not written to the database in
            // the data access methods here.
            OrderIsDirectDispatch = orderIsDirectDispatch;
        }

        /// <summary>
        /// Adds to the private quantity directly instead of through OrderedAmount, so the setter's
        /// total price recalculation does not run; the rules attached to OrderedQuantity still
        /// apply to the new value.
        /// </summary>
        public void AddAmountForStockOrder(Quantity amount)
        {
            this.OrderedQuantity += amount;
        }

        #endregion

        #region ValidationRules

        /// <summary>25.09.2014
        /// (interr.) Recalculates the buying price total from the buying price position when the position has no betterments
        /// </summary>
        private class BuyingPricePositionChangedRule : BusinessRule
        {
            public BuyingPricePositionChangedRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                // The rule is triggered by BuyingPricePosition alone, its own primary property.
                InputProperties = new System.Collections.Generic.List<IPropertyInfo> { PrimaryProperty };
            }
            /// <summary>
            /// When the position has no betterments, sets the total to the per-base price times the
            /// number of base units. For example, 2.50 per 10 pieces with 30 pieces ordered gives
            /// 2.50 * 3 = 7.50.
            /// </summary>
            protected override void Execute(RuleContext context)
            {
                OrderPosition orderPosition = context.Target as OrderPosition;
                if (orderPosition == null) { return; }
                // With betterments the total is left untouched, because BuyingPrice is then taken
                // from the betterment prices instead.
                if (!orderPosition.ContainsBetterment)
                {
                    //used just for view update
                    orderPosition.BuyingPriceTotal = orderPosition.BuyingPricePosition * (orderPosition.OrderedQuantity / orderPosition.BuyingPriceBaseQuantity);
                }
            }
        }
        /// <summary>03.03.2014 refactoring
        /// (interr.) Recalculates the buying price position from the buying price total when the position has no betterments
        /// </summary>
        private class BuyingPriceTotalChangedRule : BusinessRule
        {
            public BuyingPriceTotalChangedRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                // The rule is triggered by BuyingPriceTotal alone, its own primary property.
                InputProperties = new System.Collections.Generic.List<IPropertyInfo> { PrimaryProperty };
            }
            /// <summary>
            /// Does the reverse of BuyingPricePositionChangedRule: it derives the per-base price
            /// from the total. The two rules each write the property the other one is attached to.
            /// </summary>
            protected override void Execute(RuleContext context)
            {
                OrderPosition orderPosition = context.Target as OrderPosition;

                if (orderPosition == null) { return; }

                // Skipped when no ordered quantity exists, when the ordered amount is zero, or
                // when the position has betterments, so the stored position price is kept in those
                // cases.
                if (orderPosition.OrderedQuantity != null && orderPosition.OrderedQuantity.Amount != new decimal(0) && !orderPosition.ContainsBetterment)
                {
                    // The number of base units ordered, for example 30 pieces over a base of 10
                    // pieces gives 3.
                    decimal quantityAmount = orderPosition.OrderedQuantity / orderPosition.BuyingPriceBaseQuantity;

                    if (quantityAmount != 0)
                    {
                        // The result is rounded to four decimals with midpoint values away from
                        // zero. For example, a total of 10 over 3 units gives 3.3333, and 10 over
                        // 8 units gives 1.25.
                        orderPosition.BuyingPricePosition = Decimal.Round(orderPosition.BuyingPriceTotal / quantityAmount, 4, MidpointRounding.AwayFromZero);
                    }
                    else
                    {
                        // A ratio of zero would make the division fail, so the position price is
                        // set to 0 instead.
                        orderPosition.BuyingPricePosition = 0;
                    }
                }
            }
        }

        /// <summary>29.01.2013
        /// (interr.) Checks that the ordered amount is set, not negative and matches the reserved quantities
        /// </summary>
        private class CheckOrderedAmountRule : BusinessRule
        {

            public CheckOrderedAmountRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new System.Collections.Generic.List<IPropertyInfo> { PrimaryProperty };
            }
            /// <summary>
            /// Checks the ordered amount in a fixed order and reports only the first failure:
            /// missing, negative, zero on a new position, more reserved than ordered, and finally
            /// less reserved than ordered when that check applies.
            /// </summary>
            protected override void Execute(RuleContext context)
            {
                OrderPosition orderPosition = context.Target as OrderPosition;

                if (orderPosition == null) { return; }

                // Each error text is looked up through the translator service taken from
                // DefaultBusinessRulesContext, using a fixed key.
                if (orderPosition.OrderedAmount == null)
                {
                    Module.Translator.ITranslatorModule translatorService = DefaultBusinessRulesContext.Current.GetService<Module.Translator.ITranslatorModule>();
                    String text = translatorService.GetLanguageString("OrderedAmountNotSet");
                    context.AddErrorResult(PrimaryProperty, text);
                }
                else if (orderPosition.OrderedAmount.Amount < 0)
                {
                    // A negative amount fails for new and existing positions alike.
                    Module.Translator.ITranslatorModule translatorService = DefaultBusinessRulesContext.Current.GetService<Module.Translator.ITranslatorModule>();
                    String text = translatorService.GetLanguageString("NegativeQuantityNotAllowed");
                    context.AddErrorResult(PrimaryProperty, text);
                }
                else if (orderPosition.OrderedAmount.Amount == 0 && orderPosition.IsNew)
                {
                    // Zero is only rejected on a new position; an existing position may be reduced
                    // to zero.
                    Module.Translator.ITranslatorModule translatorService = DefaultBusinessRulesContext.Current.GetService<Module.Translator.ITranslatorModule>();
                    String text = translatorService.GetLanguageString("PleaseDeleteRow");
                    context.AddErrorResult(PrimaryProperty, text);
                }
                else
                {
                    //********BUSINESS LOGIK
                    Quantity orderPositionReservationsQuantity = null;
                    // Adds up ordered plus extra quantity over all reservations. For example,
                    // reservations of 4+1 and 3+0 pieces give 8; with no reservations the sum
                    // stays null and both comparisons below are skipped.
                    foreach (OrderPositionReservation item in orderPosition.OrderPositionReservations)
                    {
                        // The running sum starts at zero in the unit of the first reservation, and
                        // Quantity arithmetic adds the following reservations to it.
                        if (orderPositionReservationsQuantity == null)
                        {
                            orderPositionReservationsQuantity = new Quantity(0, item.OrderedQuantity.Unit);
                        }
                        // Each reservation counts with its ordinary and its extra quantity.
                        orderPositionReservationsQuantity += item.OrderedQuantity + item.OrderedQuantityExtra;
                    }

                    //Wenn mehr reserviert, als bestellt ist ist hier ende
                    if (orderPositionReservationsQuantity != null && orderPositionReservationsQuantity > orderPosition.OrderedAmount)
                    {
                        // Reserving more than is ordered, for example 12 pieces against 10
                        // ordered, is always an error.
                        Module.Translator.ITranslatorModule translatorService = DefaultBusinessRulesContext.Current.GetService<Module.Translator.ITranslatorModule>();
                        String text = translatorService.GetLanguageString("PleaseAssignRightValues");
                        context.AddErrorResult(PrimaryProperty, text);
                    }
                    //Wenn aber weniger reserviert ist ist, muss ein abgleich her:
                    //OR 9664 Nicht prüfen wenn Direktbestellungen dürfen
                    else if ((!Beldelin.PromotionalOffice.Common.Security.PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(Beldelin.PromotionalOffice.Common.RightsManagement.CompanyRight.AllowDirectDispatches)) || (orderPosition.OrderIsDirectDispatch))
                    {
                        // This check runs when the user's company lacks the AllowDirectDispatches
                        // right or when the order is a direct dispatch. For example, 8 reserved
                        // against 10 ordered is then rejected, while a company holding that right
                        // on an order that is not a direct dispatch may order more than it
                        // reserves.
                        if (orderPositionReservationsQuantity != null && orderPositionReservationsQuantity < orderPosition.OrderedAmount)
                        {
                            Module.Translator.ITranslatorModule translatorService = DefaultBusinessRulesContext.Current.GetService<Module.Translator.ITranslatorModule>();
                            String text = translatorService.GetLanguageString("CantOrderMoreThanNeeded");
                            context.AddErrorResult(PrimaryProperty, text);
                        }
                    }
                }
            }
        }

        #endregion
    }
    #endregion
}
