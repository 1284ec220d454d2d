/*
 * Models one editable child position in a CSLA object graph. It holds managed properties for the
 * article, colour and size, supplier and currency, sales tax, and three sets of texts (customer,
 * supplier and own), and it derives selling totals from them. Prices run in a chain:
 * SellingPriceList feeds SellingPricePosition, that is scaled by Quantity /
 * SellingPriceBaseQuantity into SellingPricePositionTotal, and the total feeds the discount and
 * tax views. Derived types supply Quantity, Margin and the buying and selling calculations. Tiered
 * prices live in two child relay lists, which CreateLists builds from the Relay strings and
 * GetRelaysFromArticle builds from article and special-price data. The article relay list and the
 * special price list are cached per instance and reloaded on the next read after
 * ClearRelayListArticle or a change of CustomerId.
 */
using System;
using Csla;
using Csla.Core;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Security;
using System.Collections.Generic;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Common.RightsManagement;
using System.Linq.Expressions;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.DialogModels.SelectArticleDetailModel;
using Beldelin.PromotionalOffice.Module.Translator;
using Csla.Rules;
using Csla.Rules.CommonRules;

namespace Beldelin.PromotionalOffice.Library.Models.Base
{
    /// <summary>
    /// POPositionBettermentBase (editable child object).<br/>
    /// This is a generated base class of <see cref="POPositionBettermentBase{T}"/> business object.
    /// </summary>
    /// <remarks>
    /// This class contains one or more private <see cref="Csla.FieldManager.FieldDataList"/> collections, each of which is the container
    /// for a <see cref="Csla.FieldManager.FieldData"/> field of managed FieldData., as well as child objects.
    /// </remarks>
    [Serializable]
    public abstract class POPositionBettermentBase<T> : POChildBase<T>, IDiscount where T : POPositionBettermentBase<T>
    {
        #region Business Properties and Methods

        #region DirectDispatchAllowed

        /// <summary>
        /// Maintains metadata about <see cref="DirectDispatchAllowed"/> property.
        /// </summary>
        protected static readonly PropertyInfo<System.Boolean> DirectDispatchAllowedProperty = RegisterProperty<System.Boolean>(p => p.DirectDispatchAllowed, "DirectDispatchAllowed", true);
        /// <summary>
        /// Gets and sets the DirectDispatchAllowed value.
        /// </summary>
        public bool DirectDispatchAllowed
        {
            // Registered with a default of true, so new positions allow direct dispatch.
            // SetDirectDispatchAllowed writes this value through LoadProperty, which skips the
            // rules and dirty marking that this setter triggers.
            get { return GetProperty(DirectDispatchAllowedProperty); }
            set { SetProperty(DirectDispatchAllowedProperty, value); }
        }

        #endregion

        #region BuyingPriceBaseQuantity
        /// <summary>
        /// Base quantity for buying prices. CreateLists and GetRelaysFromArticle pass it to the
        /// buying relay list they build, so it must be set before either of them runs.
        /// </summary>
        protected static readonly PropertyInfo<Quantity> BuyingPriceBaseQuantityProperty = RegisterProperty<Quantity>(p => p.BuyingPriceBaseQuantity);

        public Quantity BuyingPriceBaseQuantity
        {
            get { return GetProperty(BuyingPriceBaseQuantityProperty); }
            set { SetProperty(BuyingPriceBaseQuantityProperty, value); }
        }
        #endregion

        #region SellingPriceBaseQuantity
        /// <summary>
        /// Divisor in every selling total. If Quantity / SellingPriceBaseQuantity comes to 2.5, a
        /// position price of 4.00 yields a total of 10.00. It is also handed to the selling relay
        /// list when that list is built.
        /// </summary>
        protected static readonly PropertyInfo<Quantity> SellingPriceBaseQuantityProperty = RegisterProperty<Quantity>(p => p.SellingPriceBaseQuantity);


        public Quantity SellingPriceBaseQuantity
        {
            get { return GetProperty(SellingPriceBaseQuantityProperty); }
            set { SetProperty(SellingPriceBaseQuantityProperty, value); }
        }
        #endregion

        #region PurchaseOrderBaseQuantity
        /// <summary>
        /// Stored and copied by CopyContent only; no calculation in this class reads it.
        /// </summary>
        protected static readonly PropertyInfo<Quantity> PurchaseOrderBaseQuantityProperty = RegisterProperty<Quantity>(p => p.PurchaseOrderBaseQuantity);


        public Quantity PurchaseOrderBaseQuantity
        {
            get { return GetProperty(PurchaseOrderBaseQuantityProperty); }
            set { SetProperty(PurchaseOrderBaseQuantityProperty, value); }
        }
        #endregion

        #region PrintPosition

        /// <summary>
        /// Registered with a default of true. The field is protected so that CopyContent can load
        /// it directly and avoid the price side effects of the PrintPosition setter.
        /// </summary>
        protected static readonly PropertyInfo<System.Boolean> PrintPositionProperty = RegisterProperty<Boolean>(p => p.PrintPosition, "PrintPosition", true);
        /// <summary>
        /// Gets and sets the PrintPosition value.
        /// </summary>
        public bool PrintPosition
        {
            get { return GetProperty(PrintPositionProperty); }
            set
            {
                // Assigning the current value returns at once. Without this check, setting true
                // again would reset a hand-edited position price back to the list price.
                if (PrintPosition.Equals(value))
                {
                    return;
                }
                // When printing is switched on, the position price is reset to the list price
                // (list 12.50 gives position 12.50). When it is switched off, the total is set to
                // 0 before the flag is stored. The SellingPricePositionTotal setter therefore
                // still sees PrintPosition as true: when Quantity.Amount is not 0 it sets
                // SellingPricePosition to 0 and clears the discount, and when it is 0 the position
                // price stays as it was.
                if (value)
                {
                    //PrintPosition from false to true
                    SellingPricePosition = SellingPriceList;
                }
                else
                {
                    //PrintPosition from true to false
                    SellingPricePositionTotal = 0;
                    // Margin is abstract, so what zeroing it does depends on the derived type.
                    Margin = 0;
                }
                // The flag is stored last so that both branches above still run under the old
                // value.
                SetProperty(PrintPositionProperty, value);
            }
        }
        #endregion

        #region SupplierCurrencyId

        /// <summary>
        /// ChangeSupplier fills this from the currency it loads, not directly from the supplier.
        /// </summary>
        private static readonly PropertyInfo<Int64> SupplierCurrencyIdProperty = RegisterProperty<System.Int64>(p => p.SupplierCurrencyId);
        /// <summary>
        /// Gets and sets the SupplierCurrencyId value.
        /// </summary>
        public long SupplierCurrencyId
        {
            get { return GetProperty(SupplierCurrencyIdProperty); }
            set { SetProperty(SupplierCurrencyIdProperty, value); }
        }

        #region SupplierCurrencyFactor

        /// <summary>
        /// ChangeSupplier copies this from the loaded currency's BuyingFactor. The value is copied
        /// with the rest of the position by CopyContent.
        /// </summary>
        private static readonly PropertyInfo<Decimal> SupplierCurrencyFactorProperty = RegisterProperty<System.Decimal>(p => p.SupplierCurrencyFactor);
        /// <summary>
        /// Gets and sets the SupplierCurrencyFactor value.
        /// </summary>
        public decimal SupplierCurrencyFactor
        {
            get { return GetProperty(SupplierCurrencyFactorProperty); }
            set { SetProperty(SupplierCurrencyFactorProperty, value); }
        }

        #endregion

        #region SupplierCurrencyDialogSign

        /// <summary>
        /// ChangeSupplier copies this from the loaded currency's DialogSign.
        /// </summary>
        private static readonly PropertyInfo<System.String> SupplierCurrencyDialogSignProperty = RegisterProperty<System.String>(p => p.SupplierCurrencyDialogSign);
        /// <summary>
        /// Gets and sets the SupplierCurrencyDialogSign value.
        /// </summary>
        public string SupplierCurrencyDialogSign
        {
            get { return GetProperty(SupplierCurrencyDialogSignProperty); }
            set { SetProperty(SupplierCurrencyDialogSignProperty, value); }
        }

        #endregion
        #endregion


        #region Quantity

        /// <summary>
        /// The property is registered here while Quantity itself is abstract. The field is
        /// protected so that derived types can back their implementation with it, and so that
        /// CopyContent can load it without calling the derived setter.
        /// </summary>
        protected static readonly PropertyInfo<Quantity> QuantityProperty = RegisterProperty<Quantity>(p => p.Quantity);

        /// <summary>
        /// Numerator of the selling total and of the special-price tier lookup in
        /// GetRelaysFromArticle.
        /// </summary>
        public abstract Quantity Quantity
        {
            get;
            set;
        }

        #endregion

        #region Margin

        /// <summary>
        /// The PrintPosition setter sets this to 0 when printing is switched off.
        /// </summary>
        public abstract decimal Margin
        {
            get;
            set;
        }

        #endregion

        #region AgentColorName

        /// <summary>
        /// Joined with AgentSizeName in ColorSizeName; ChangeColorSize overwrites it from the new
        /// position.
        /// </summary>
        private static readonly PropertyInfo<String> AgentColorNameProperty = RegisterProperty<System.String>(p => p.AgentColorName);
        /// <summary>
        /// Gets and sets the AgentColorName value.
        /// </summary>
        public string AgentColorName
        {
            get { return GetProperty(AgentColorNameProperty); }
            set { SetProperty(AgentColorNameProperty, value); }
        }

        #endregion

        #region ArticleId

        /// <summary>
        /// Owner key that GetArticleGroupsFromArticle passes to ArticleGroupList.
        /// </summary>
        private static readonly PropertyInfo<Int64> ArticleIdProperty = RegisterProperty<System.Int64>(p => p.ArticleId);
        /// <summary>
        /// Gets and sets the ArticleId value.
        /// </summary>
        public long ArticleId
        {
            get { return GetProperty(ArticleIdProperty); }
            set { SetProperty(ArticleIdProperty, value); }
        }

        #endregion

        #region SortNumber

        /// <summary>
        /// The setter is internal, so only code in this assembly (CopyContent among it) can reorder
        /// positions.
        /// </summary>
        private static readonly PropertyInfo<Int32> SortNumberProperty = RegisterProperty<System.Int32>(p => p.SortNumber);
        /// <summary>
        /// Gets and sets the SortNumber value.
        /// </summary>
        public int SortNumber
        {
            get { return GetProperty(SortNumberProperty); }
            internal set { SetProperty(SortNumberProperty, value); }
        }

        #endregion

        #region ArticleNumber

        /// <summary>
        /// AddCommonRules gives this a minimum length of 1, so an empty article number makes the
        /// object invalid.
        /// </summary>
        private static readonly PropertyInfo<String> ArticleNumberProperty = RegisterProperty<System.String>(p => p.ArticleNumber);
        /// <summary>
        /// Gets and sets the ArticleNumber value.
        /// </summary>
        public string ArticleNumber
        {
            get { return GetProperty(ArticleNumberProperty); }
            set { SetProperty(ArticleNumberProperty, value); }
        }

        #endregion

        #region MyArticleNumber

        /// <summary>
        /// Same minimum length rule as ArticleNumber.
        /// </summary>
        private static readonly PropertyInfo<String> MyArticleNumberProperty = RegisterProperty<System.String>(p => p.MyArticleNumber);
        /// <summary>
        /// Gets and sets the MyArticleNumber value.
        /// </summary>
        public string MyArticleNumber
        {
            get { return GetProperty(MyArticleNumberProperty); }
            set { SetProperty(MyArticleNumberProperty, value); }
        }

        #endregion

        #region LinkArticleColorSizeId

        /// <summary>
        /// Key for both cached lookups, RelayListArticle and SpecialPriceListArticle. Changing it
        /// does not drop either cache; ChangeColorSize calls ClearRelayListArticle before it
        /// assigns a new value.
        /// </summary>
        private static readonly PropertyInfo<Int64> LinkArticleColorSizeIdProperty = RegisterProperty<System.Int64>(p => p.LinkArticleColorSizeId);
        /// <summary>
        /// Gets and sets the LinkArticleColorSizeId value.
        /// </summary>
        public long LinkArticleColorSizeId
        {
            get { return GetProperty(LinkArticleColorSizeIdProperty); }
            set { SetProperty(LinkArticleColorSizeIdProperty, value); }
        }

        #endregion

        #region ShowBetterment

        private static readonly PropertyInfo<Boolean> ShowBettermentProperty = RegisterProperty<System.Boolean>(p => p.ShowBetterment);
        /// <summary>
        /// Gets and sets the ShowBetterment value.
        /// </summary>
        public bool ShowBetterment
        {
            get { return GetProperty(ShowBettermentProperty); }
            set { SetProperty(ShowBettermentProperty, value); }
        }

        #endregion

        #region DateInsert

        /// <summary>
        /// The default SmartDate is built once, while the static fields of each closed T are
        /// initialised. Instances that never set this property share that date. The setter is
        /// protected.
        /// </summary>
        private static readonly PropertyInfo<SmartDate> DateInsertProperty = RegisterProperty<Csla.SmartDate>(p => p.DateInsert, "DateInsert", new SmartDate(DateTime.Today));
        /// <summary>
        /// Gets and sets the DateInsert value.
        /// </summary>
        public SmartDate DateInsert
        {
            get { return GetProperty(DateInsertProperty); }
            protected set { SetProperty(DateInsertProperty, value); }
        }

        #endregion

        #region SelfDefined1

        private static readonly PropertyInfo<String> SelfDefined1Property = RegisterProperty<System.String>(p => p.SelfDefined1);
        /// <summary>
        /// Gets and sets the SelfDefined1 value.
        /// </summary>
        public string SelfDefined1
        {
            get { return GetProperty(SelfDefined1Property); }
            set { SetProperty(SelfDefined1Property, value); }
        }

        #endregion

        #region SelfDefined2

        private static readonly PropertyInfo<String> SelfDefined2Property = RegisterProperty<String>(p => p.SelfDefined2);
        /// <summary>
        /// Gets and sets the SelfDefined2 value.
        /// </summary>
        public string SelfDefined2
        {
            get { return GetProperty(SelfDefined2Property); }
            set { SetProperty(SelfDefined2Property, value); }
        }

        #endregion

        #region SelfDefined3

        private static readonly PropertyInfo<String> SelfDefined3Property = RegisterProperty<String>(p => p.SelfDefined3);
        /// <summary>
        /// Gets and sets the SelfDefined3 value.
        /// </summary>
        public string SelfDefined3
        {
            get { return GetProperty(SelfDefined3Property); }
            set { SetProperty(SelfDefined3Property, value); }
        }

        #endregion

        #region SelfDefined4

        private static readonly PropertyInfo<String> SelfDefined4Property = RegisterProperty<String>(p => p.SelfDefined4);
        /// <summary>
        /// Gets and sets the SelfDefined4 value.
        /// </summary>
        public string SelfDefined4
        {
            get { return GetProperty(SelfDefined4Property); }
            set { SetProperty(SelfDefined4Property, value); }
        }

        #endregion

        #region SelfDefined5

        private static readonly PropertyInfo<String> SelfDefined5Property = RegisterProperty<String>(p => p.SelfDefined5);
        /// <summary>
        /// Gets and sets the SelfDefined5 value.
        /// </summary>
        public string SelfDefined5
        {
            get { return GetProperty(SelfDefined5Property); }
            set { SetProperty(SelfDefined5Property, value); }
        }

        #endregion

        #region ArticleNotice

        private static readonly PropertyInfo<String> ArticleNoticeProperty = RegisterProperty<String>(p => p.ArticleNotice);
        /// <summary>
        /// Gets and sets the ArticleNotice value.
        /// </summary>
        public string ArticleNotice
        {
            get { return GetProperty(ArticleNoticeProperty); }
            set { SetProperty(ArticleNoticeProperty, value); }
        }

        #endregion

        #region ArticleWarning

        private static readonly PropertyInfo<String> ArticleWarningProperty = RegisterProperty<String>(p => p.ArticleWarning);
        /// <summary>
        /// Gets and sets the ArticleWarning value.
        /// </summary>
        public string ArticleWarning
        {
            get { return GetProperty(ArticleWarningProperty); }
            set { SetProperty(ArticleWarningProperty, value); }
        }

        #endregion

        #region PremiumAllowed

        private static readonly PropertyInfo<Boolean> PremiumAllowedProperty = RegisterProperty<Boolean>(p => p.PremiumAllowed);
        /// <summary>
        /// Gets and sets the PremiumAllowed value.
        /// </summary>
        public bool PremiumAllowed
        {
            get { return GetProperty(PremiumAllowedProperty); }
            set { SetProperty(PremiumAllowedProperty, value); }
        }

        #endregion

        #region DiscountArticle

        private static readonly PropertyInfo<Boolean> DiscountArticleProperty = RegisterProperty<Boolean>(p => p.DiscountArticle);
        /// <summary>
        /// Gets and sets the DiscountArticle value.
        /// </summary>
        public bool DiscountArticle
        {
            get { return GetProperty(DiscountArticleProperty); }
            set { SetProperty(DiscountArticleProperty, value); }
        }

        #endregion

        #region UpdateTime

        /// <summary>
        /// Same default rule as DateInsert: the date is taken once, during static initialisation.
        /// </summary>
        private static readonly PropertyInfo<SmartDate> UpdateTimeProperty = RegisterProperty<Csla.SmartDate>(p => p.UpdateTime, "UpdateTime", new Csla.SmartDate(DateTime.Today));
        /// <summary>
        /// Gets and sets the UpdateTime value.
        /// </summary>
        public SmartDate UpdateTime
        {
            get { return GetProperty(UpdateTimeProperty); }
            set { SetProperty(UpdateTimeProperty, value); }
        }

        #endregion

        #region ColorId

        private static readonly PropertyInfo<Int64> ColorIdProperty = RegisterProperty<System.Int64>(p => p.ColorId);
        /// <summary>
        /// Gets and sets the ColorId value.
        /// </summary>
        public long ColorId
        {
            get { return GetProperty(ColorIdProperty); }
            set { SetProperty(ColorIdProperty, value); }
        }

        #endregion

        #region SupplierColorName

        private static readonly PropertyInfo<String> SupplierColorNameProperty = RegisterProperty<System.String>(p => p.SupplierColorName);
        /// <summary>
        /// Gets and sets the SupplierColorName value.
        /// </summary>
        public string SupplierColorName
        {
            get { return GetProperty(SupplierColorNameProperty); }
            set { SetProperty(SupplierColorNameProperty, value); }
        }

        #endregion

        #region ContactPersonColorName

        private static readonly PropertyInfo<String> ContactPersonColorNameProperty = RegisterProperty<System.String>(p => p.ContactPersonColorName);
        /// <summary>
        /// Gets and sets the ContactPersonColorName value.
        /// </summary>
        public string ContactPersonColorName
        {
            get { return GetProperty(ContactPersonColorNameProperty); }
            set { SetProperty(ContactPersonColorNameProperty, value); }
        }

        #endregion

        #region SizeId

        private static readonly PropertyInfo<Int64> SizeIdProperty = RegisterProperty<System.Int64>(p => p.SizeId);
        /// <summary>
        /// Gets and sets the SizeId value.
        /// </summary>
        public long SizeId
        {
            get { return GetProperty(SizeIdProperty); }
            set { SetProperty(SizeIdProperty, value); }
        }

        #endregion

        #region SupplierSizeName

        private static readonly PropertyInfo<String> SupplierSizeNameProperty = RegisterProperty<System.String>(p => p.SupplierSizeName);
        /// <summary>
        /// Gets and sets the SupplierSizeName value.
        /// </summary>
        public string SupplierSizeName
        {
            get { return GetProperty(SupplierSizeNameProperty); }
            set { SetProperty(SupplierSizeNameProperty, value); }
        }

        #endregion

        #region AgentSizeName

        private static readonly PropertyInfo<String> AgentSizeNameProperty = RegisterProperty<System.String>(p => p.AgentSizeName);
        /// <summary>
        /// Gets and sets the AgentSizeName value.
        /// </summary>
        public string AgentSizeName
        {
            get { return GetProperty(AgentSizeNameProperty); }
            set { SetProperty(AgentSizeNameProperty, value); }
        }

        #endregion

        #region ContactPersonSizeName

        private static readonly PropertyInfo<String> ContactPersonSizeNameProperty = RegisterProperty<System.String>(p => p.ContactPersonSizeName);
        /// <summary>
        /// Gets and sets the ContactPersonSizeName value.
        /// </summary>
        public string ContactPersonSizeName
        {
            get { return GetProperty(ContactPersonSizeNameProperty); }
            set { SetProperty(ContactPersonSizeNameProperty, value); }
        }

        #endregion

        #region SellingPriceList

        /// <summary>
        /// List price. When the position price has not been changed by hand, it follows this value
        /// (see the setter).
        /// </summary>
        private static readonly PropertyInfo<Decimal> SellingPriceListProperty = RegisterProperty<System.Decimal>(p => p.SellingPriceList);
        /// <summary>
        /// Gets and sets the SellingPriceList value.
        /// </summary>
        public decimal SellingPriceList
        {
            get { return GetProperty(SellingPriceListProperty); }
            set
            {
                // If the position price still equals the old list price, it follows the new one.
                // For example, list 10 and position 10, then list set to 12, gives position 12. A
                // position of 9 stays at 9.
                if (SellingPricePosition == SellingPriceList)
                {
                    SellingPricePosition = value;
                }
                // Stored after the comparison, because the comparison must read the old list
                // price.
                SetProperty(SellingPriceListProperty, value);
            }
        }

        #endregion

        #region SellingPricePosition

        /// <summary>
        /// Price per SellingPriceBaseQuantity; SellingPricePositionTotal scales it by Quantity. The
        /// field is protected for derived types.
        /// </summary>
        protected static readonly PropertyInfo<Decimal> SellingPricePositionProperty = RegisterProperty<System.Decimal>(p => p.SellingPricePosition);
        /// <summary>
        /// Gets and sets the SellingPricePosition value.
        /// </summary>
        public decimal SellingPricePosition
        {
            get { return GetProperty(SellingPricePositionProperty); }
            set
            {
                SetProperty(SellingPricePositionProperty, value);
            }
        }

        #endregion

        #region StockPrice

        /// <summary>
        /// Nullable, so a position can have no stock price. ChangeColorSize and CopyContent copy it
        /// as is, including null.
        /// </summary>
        private static readonly PropertyInfo<Decimal?> StockPriceProperty = RegisterProperty<Decimal?>(p => p.StockPrice);
        /// <summary>
        /// Gets and sets the StockPrice value.
        /// </summary>
        public decimal? StockPrice
        {
            get { return GetProperty(StockPriceProperty); }
            set { SetProperty(StockPriceProperty, value); }
        }

        #endregion

        #region SellingPriceDiscountValue

        /// <summary>
        /// Read as a percentage when SellingPriceDiscountType is true and as an absolute amount
        /// otherwise. Assigning SellingPricePositionTotal resets it to 0, and
        /// SetSellingPriceDiscountValue loads it without rules.
        /// </summary>
        private static readonly PropertyInfo<Decimal> SellingPriceDiscountValueProperty = RegisterProperty<System.Decimal>(p => p.SellingPriceDiscountValue);
        /// <summary>
        /// Gets and sets the SellingPriceDiscountValue value.
        /// </summary>
        public decimal SellingPriceDiscountValue
        {
            get { return GetProperty(SellingPriceDiscountValueProperty); }
            set
            {
                SetProperty(SellingPriceDiscountValueProperty, value);
            }
        }

        #endregion

        #region SellingPriceDiscountType

        /// <summary>
        /// Defaults to true, so a new discount is a percentage of the total.
        /// </summary>
        private static readonly PropertyInfo<Boolean> SellingPriceDiscountTypeProperty = RegisterProperty<Boolean>(p => p.SellingPriceDiscountType, "SellingPriceDiscountType", true);
        /// <summary>
        /// Gets and sets the SellingPriceDiscountType value.
        /// </summary>
        public bool SellingPriceDiscountType
        {
            get { return GetProperty(SellingPriceDiscountTypeProperty); }
            set { SetProperty(SellingPriceDiscountTypeProperty, value); }
        }

        #endregion

        #region SupplierId

        private static readonly PropertyInfo<Int64> SupplierIdProperty = RegisterProperty<System.Int64>(p => p.SupplierId);
        /// <summary>
        /// Gets and sets the SupplierId value.
        /// </summary>
        public long SupplierId
        {
            get { return GetProperty(SupplierIdProperty); }
            set { SetProperty(SupplierIdProperty, value); }
        }

        #endregion

        #region SupplierName

        private static readonly PropertyInfo<String> SupplierNameProperty = RegisterProperty<System.String>(p => p.SupplierName);
        /// <summary>
        /// Gets and sets the SupplierName value.
        /// </summary>
        public string SupplierName
        {
            get { return GetProperty(SupplierNameProperty); }
            set { SetProperty(SupplierNameProperty, value); }
        }

        #endregion

        #region SupplierNameAffex

        private static readonly PropertyInfo<String> SupplierNameAffexProperty = RegisterProperty<System.String>(p => p.SupplierNameAffex);
        /// <summary>
        /// Gets and sets the SupplierNameAffex value.
        /// </summary>
        public string SupplierNameAffex
        {
            get { return GetProperty(SupplierNameAffexProperty); }
            set { SetProperty(SupplierNameAffexProperty, value); }
        }

        #endregion

        #region MarginValue

        private static readonly PropertyInfo<Int32> MarginValueProperty = RegisterProperty<System.Int32>(p => p.MarginValue);
        /// <summary>
        /// Gets and sets the MarginValue value.
        /// </summary>
        public int MarginValue
        {
            get { return GetProperty(MarginValueProperty); }
            set { SetProperty(MarginValueProperty, value); }
        }

        #endregion

        #region SaleTaxId

        private static readonly PropertyInfo<Int64> SaleTaxIdProperty = RegisterProperty<System.Int64>(p => p.SaleTaxId);
        /// <summary>
        /// Gets and sets the SaleTaxId value.
        /// </summary>
        public long SaleTaxId
        {
            get { return GetProperty(SaleTaxIdProperty); }
            set { SetProperty(SaleTaxIdProperty, value); }
        }

        #endregion

        #region SalePercent

        /// <summary>
        /// Percentage added to the total in SellingPricePositionTotalWithTax, but only while
        /// SaleTaxIsActiv is true.
        /// </summary>
        private static readonly PropertyInfo<Decimal> SalePercentProperty = RegisterProperty<System.Decimal>(p => p.SalePercent);
        /// <summary>
        /// Gets and sets the SalePercent value.
        /// </summary>
        public decimal SalePercent
        {
            get { return GetProperty(SalePercentProperty); }
            set { SetProperty(SalePercentProperty, value); }
        }

        #endregion

        #region SaleTaxIsActiv

        private static readonly PropertyInfo<Boolean> SaleTaxIsActivProperty = RegisterProperty<System.Boolean>(p => p.SaleTaxIsActiv);
        /// <summary>
        /// Gets and sets the SaleTaxIsActiv value.
        /// </summary>
        public bool SaleTaxIsActiv
        {
            get { return GetProperty(SaleTaxIsActivProperty); }
            set { SetProperty(SaleTaxIsActivProperty, value); }
        }

        #endregion

        #region RelayComplete

        /// <summary>
        /// PrintRelaysOboveAmount exposes the inverse of this flag.
        /// </summary>
        private static readonly PropertyInfo<Boolean> RelayCompleteProperty = RegisterProperty<System.Boolean>(p => p.RelayComplete);
        /// <summary>
        /// Gets and sets the RelayComplete value.
        /// </summary>
        public bool RelayComplete
        {
            get { return GetProperty(RelayCompleteProperty); }
            set { SetProperty(RelayCompleteProperty, value); }
        }

        #endregion

        #region ParentPositionId

        private static readonly PropertyInfo<Int64> ParentPositionIdProperty = RegisterProperty<System.Int64>(p => p.ParentPositionId);
        /// <summary>
        /// Gets and sets the ParentPositionId value.
        /// </summary>
        public long ParentPositionId
        {
            get { return GetProperty(ParentPositionIdProperty); }
            set { SetProperty(ParentPositionIdProperty, value); }
        }

        #endregion

        #region SellingRelays

        /// <summary>
        /// Registered as a child relationship, so CSLA tracks the list's dirty and valid state and
        /// forwards its change events to OnChildChanged. The setter is internal and is used by
        /// CreateLists, GetRelaysFromArticle and Dispose.
        /// </summary>
        private static readonly PropertyInfo<SmallRelayList> SellingRelaysProperty = RegisterProperty<SmallRelayList>(p => p.SellingRelays, RelationshipTypes.Child);
        /// <summary>
        /// Gets and sets the SellingRelays Child collection.
        /// </summary>
        public SmallRelayList SellingRelays
        {
            get { return GetProperty(SellingRelaysProperty); }
            internal set { SetProperty(SellingRelaysProperty, value); }
        }
        #endregion

        #region BuyingRelays

        /// <summary>
        /// Buying counterpart of SellingRelays, with the same child handling and the same internal
        /// setter.
        /// </summary>
        private static readonly PropertyInfo<SmallRelayList> BuyingRelaysProperty = RegisterProperty<SmallRelayList>(p => p.BuyingRelays, RelationshipTypes.Child);
        /// <summary>
        /// Gets and sets the BuyingRelays Child property.
        /// </summary>
        public SmallRelayList BuyingRelays
        {
            get { return GetProperty(BuyingRelaysProperty); }
            internal set { SetProperty(BuyingRelaysProperty, value); }
        }
        #endregion

        #region PrintPositionOnlyPrice

        /// <summary>
        /// Registered with a default of true. The field is protected for derived types.
        /// </summary>
        protected static readonly PropertyInfo<Boolean> PrintPositionOnlyPriceProperty = RegisterProperty<System.Boolean>(p => p.PrintPositionOnlyPrice, "PrintPositionOnlyPrice", true);
        /// <summary>
        /// Gets and sets the PrintPositionOnlyPrice value.
        /// </summary>
        public bool PrintPositionOnlyPrice
        {
            get { return GetProperty(PrintPositionOnlyPriceProperty); }
            set { SetProperty(PrintPositionOnlyPriceProperty, value); }
        }

        #endregion

        #region UseMarginCalculation

        /// <summary>
        /// Copied by CopyContent only; no calculation in this class reads it.
        /// </summary>
        private static readonly PropertyInfo<Boolean> UseMarginCalculationProperty = RegisterProperty<System.Boolean>(p => p.UseMarginCalculation);
        /// <summary>
        /// Gets and sets the UseMarginCalculation value.
        /// </summary>
        public bool UseMarginCalculation
        {
            get { return GetProperty(UseMarginCalculationProperty); }
            set { SetProperty(UseMarginCalculationProperty, value); }
        }

        #endregion

        #region SupplierText

        #region SupplierTextArticleName

        private static readonly PropertyInfo<String> SupplierTextArticleNameProperty = RegisterProperty<System.String>(p => p.SupplierTextArticleName);
        /// <summary>
        /// Gets and sets the SupplierTextArticleName value.
        /// </summary>
        public string SupplierTextArticleName
        {
            get { return GetProperty(SupplierTextArticleNameProperty); }
            set { SetProperty(SupplierTextArticleNameProperty, value); }
        }

        #endregion

        #region SupplierTextArticleDescription

        private static readonly PropertyInfo<String> SupplierTextArticleDescriptionProperty = RegisterProperty<System.String>(p => p.SupplierTextArticleDescription);
        /// <summary>
        /// Gets and sets the SupplierTextArticleDescription value.
        /// </summary>
        public string SupplierTextArticleDescription
        {
            get { return GetProperty(SupplierTextArticleDescriptionProperty); }
            set { SetProperty(SupplierTextArticleDescriptionProperty, value); }
        }

        #endregion

        #region SupplierTextPurchaseOrderText

        private static readonly PropertyInfo<String> SupplierTextPurchaseOrderTextProperty = RegisterProperty<System.String>(p => p.SupplierTextPurchaseOrderText);
        /// <summary>
        /// Gets and sets the SupplierTextPurchaseOrderText value.
        /// </summary>
        public string SupplierTextPurchaseOrderText
        {
            get { return GetProperty(SupplierTextPurchaseOrderTextProperty); }
            set { SetProperty(SupplierTextPurchaseOrderTextProperty, value); }
        }

        #endregion

        #region SupplierTextLanguage

        /// <summary>
        /// One of the two languages compared by SyncArticleTextAllowed. A change re-runs that
        /// property's rules through the Dependency rule added in AddCommonRules.
        /// </summary>
        private static readonly PropertyInfo<Language> SupplierTextLanguageProperty = RegisterProperty<Language>(p => p.SupplierTextLanguage);
        /// <summary>
        /// Gets and sets the SupplierTextLanguage value.
        /// </summary>
        public Language SupplierTextLanguage
        {
            get { return GetProperty(SupplierTextLanguageProperty); }
            set { SetProperty(SupplierTextLanguageProperty, value); }
        }

        #endregion

        #endregion

        #region CustomerText

        #region CustomerTextArticleName

        /// <summary>
        /// Exposed read-only as ArticleText1 and copied into SupplierTextArticleName by
        /// DoSyncArticleText.
        /// </summary>
        protected static readonly PropertyInfo<String> CustomerTextArticleNameProperty = RegisterProperty<System.String>(p => p.CustomerTextArticleName);
        /// <summary>
        /// Gets and sets the CustomerTextArticleName value.
        /// </summary>
        public string CustomerTextArticleName
        {
            get { return GetProperty(CustomerTextArticleNameProperty); }
            set { SetProperty(CustomerTextArticleNameProperty, value); }
        }

        #endregion

        #region CustomerTextArticleDescription

        protected static readonly PropertyInfo<String> CustomerTextArticleDescriptionProperty = RegisterProperty<System.String>(p => p.CustomerTextArticleDescription);
        /// <summary>
        /// Gets and sets the CustomerTextArticleDescription value.
        /// </summary>
        public string CustomerTextArticleDescription
        {
            get { return GetProperty(CustomerTextArticleDescriptionProperty); }
            set { SetProperty(CustomerTextArticleDescriptionProperty, value); }
        }

        #endregion

        #region SupplierTextInternText

        private static readonly PropertyInfo<String> SupplierTextInternTextProperty = RegisterProperty<System.String>(p => p.SupplierTextInternText);
        /// <summary>
        /// Gets and sets the SupplierTextInternText value.
        /// </summary>
        public string SupplierTextInternText
        {
            get { return GetProperty(SupplierTextInternTextProperty); }
            set { SetProperty(SupplierTextInternTextProperty, value); }
        }

        #endregion

        #region CustomerTextInternText

        private static readonly PropertyInfo<String> CustomerTextInternTextProperty = RegisterProperty<System.String>(p => p.CustomerTextInternText);
        /// <summary>
        /// Gets and sets the CustomerTextInternText value.
        /// </summary>
        public string CustomerTextInternText
        {
            get { return GetProperty(CustomerTextInternTextProperty); }
            set { SetProperty(CustomerTextInternTextProperty, value); }
        }

        #endregion

        #region CustomerTextTenderPositionText

        private static readonly PropertyInfo<String> CustomerTextTenderPositionTextProperty = RegisterProperty<System.String>(p => p.CustomerTextTenderPositionText);
        /// <summary>
        /// Gets and sets the CustomerTextTenderPositionText value.
        /// </summary>
        public string CustomerTextTenderPositionText
        {
            get { return GetProperty(CustomerTextTenderPositionTextProperty); }
            set { SetProperty(CustomerTextTenderPositionTextProperty, value); }
        }

        #endregion

        #region CustomerTextPackingListInvoiceText

        private static readonly PropertyInfo<String> CustomerTextPackingListInvoiceTextProperty = RegisterProperty<System.String>(p => p.CustomerTextPackingListInvoiceText);
        /// <summary>
        /// Gets and sets the CustomerTextPackingListInvoiceText value.
        /// </summary>
        public string CustomerTextPackingListInvoiceText
        {
            get { return GetProperty(CustomerTextPackingListInvoiceTextProperty); }
            set { SetProperty(CustomerTextPackingListInvoiceTextProperty, value); }
        }

        #endregion

        #region CustomerTextIndentConfirmationText

        private static readonly PropertyInfo<System.String> CustomerTextIndentConfirmationTextProperty = RegisterProperty<System.String>(p => p.CustomerTextIndentConfirmationText);
        /// <summary>
        /// Gets and sets the CustomerTextIndentConfirmationText value.
        /// </summary>
        public string CustomerTextIndentConfirmationText
        {
            get { return GetProperty(CustomerTextIndentConfirmationTextProperty); }
            set { SetProperty(CustomerTextIndentConfirmationTextProperty, value); }
        }

        #endregion

        #region CustomerTextLanguage

        /// <summary>
        /// The other language compared by SyncArticleTextAllowed; it has the same Dependency rule.
        /// </summary>
        private static readonly PropertyInfo<Language> CustomerTextLanguageProperty = RegisterProperty<Language>(p => p.CustomerTextLanguage);
        /// <summary>
        /// Gets and sets the CustomerTextLanguage value.
        /// </summary>
        public Language CustomerTextLanguage
        {
            get { return GetProperty(CustomerTextLanguageProperty); }
            set { SetProperty(CustomerTextLanguageProperty, value); }
        }

        #endregion

        #endregion

        #region OwnText

        #region OwnTextArticleName



        private static readonly PropertyInfo<String> OwnTextArticleNameProperty = RegisterProperty<System.String>(p => p.OwnTextArticleName);
        /// <summary>
        /// Gets and sets the OwnTextArticleName value.
        /// </summary>
        public string OwnTextArticleName
        {
            get { return GetProperty(OwnTextArticleNameProperty); }
            set { SetProperty(OwnTextArticleNameProperty, value); }
        }

        #endregion

        #region OwnTextArticleDescription

        private static readonly PropertyInfo<String> OwnTextArticleDescriptionProperty = RegisterProperty<System.String>(p => p.OwnTextArticleDescription);
        /// <summary>
        /// Gets and sets the OwnTextArticleDescription value.
        /// </summary>
        public string OwnTextArticleDescription
        {
            get { return GetProperty(OwnTextArticleDescriptionProperty); }
            set { SetProperty(OwnTextArticleDescriptionProperty, value); }
        }

        #endregion

        #region OwnTextPurchaseOrderText

        private static readonly PropertyInfo<String> OwnTextPurchaseOrderTextProperty = RegisterProperty<System.String>(p => p.OwnTextPurchaseOrderText);
        /// <summary>
        /// Gets and sets the OwnTextPurchaseOrderText value.
        /// </summary>
        public string OwnTextPurchaseOrderText
        {
            get { return GetProperty(OwnTextPurchaseOrderTextProperty); }
            set { SetProperty(OwnTextPurchaseOrderTextProperty, value); }
        }

        #endregion

        #region OwnTextInternText

        private static readonly PropertyInfo<String> OwnTextInternTextProperty = RegisterProperty<System.String>(p => p.OwnTextInternText);
        /// <summary>
        /// Gets and sets the OwnTextInternText value.
        /// </summary>
        public string OwnTextInternText
        {
            get { return GetProperty(OwnTextInternTextProperty); }
            set { SetProperty(OwnTextInternTextProperty, value); }
        }

        #endregion

        #region OwnTextTenderPositionText

        private static readonly PropertyInfo<String> OwnTextTenderPositionTextProperty = RegisterProperty<System.String>(p => p.OwnTextTenderPositionText);
        /// <summary>
        /// Gets and sets the OwnTextTenderPositionText value.
        /// </summary>
        public string OwnTextTenderPositionText
        {
            get { return GetProperty(OwnTextTenderPositionTextProperty); }
            set { SetProperty(OwnTextTenderPositionTextProperty, value); }
        }

        #endregion

        #region OwnTextPackingListInvoiceText

        private static readonly PropertyInfo<String> OwnTextPackingListInvoiceTextProperty = RegisterProperty<System.String>(p => p.OwnTextPackingListInvoiceText);
        /// <summary>
        /// Gets and sets the OwnTextPackingListInvoiceText value.
        /// </summary>
        public string OwnTextPackingListInvoiceText
        {
            get { return GetProperty(OwnTextPackingListInvoiceTextProperty); }
            set { SetProperty(OwnTextPackingListInvoiceTextProperty, value); }
        }

        #endregion

        #region OwnTextIndentConfirmationText

        private static readonly PropertyInfo<String> OwnTextIndentConfirmationTextProperty = RegisterProperty<System.String>(p => p.OwnTextIndentConfirmationText);
        /// <summary>
        /// Gets and sets the OwnTextIndentConfirmationText value.
        /// </summary>
        public string OwnTextIndentConfirmationText
        {
            get { return GetProperty(OwnTextIndentConfirmationTextProperty); }
            set { SetProperty(OwnTextIndentConfirmationTextProperty, value); }
        }

        #endregion

        #region OwnTextLanguage

        /// <summary>
        /// Copied with the own texts but not compared with the other languages.
        /// </summary>
        private static readonly PropertyInfo<Language> OwnTextLanguageProperty = RegisterProperty<Language>(p => p.OwnTextLanguage);
        /// <summary>
        /// Gets and sets the OwnTextLanguage value.
        /// </summary>
        public Language OwnTextLanguage
        {
            get { return GetProperty(OwnTextLanguageProperty); }
            set { SetProperty(OwnTextLanguageProperty, value); }
        }

        #endregion

        #region SyncArticleTextAllowed

        /// <summary>
        /// Maintains metadata about <see cref="SyncArticleTextAllowed"/> property.
        /// </summary>
        private static readonly PropertyInfo<System.Boolean> SyncArticleTextAllowedProperty = RegisterProperty<System.Boolean>(p => p.SyncArticleTextAllowed);
        /// <summary>
        /// Gets whether customer and supplier texts share the same language.
        /// </summary>
        public bool SyncArticleTextAllowed
        {
            // Computed on every read and never stored. The property is registered only so that
            // rules can name it as a dependent. Example: customer and supplier language both
            // English gives true.
            get { return CustomerTextLanguage == SupplierTextLanguage; }
        }

        #endregion


        #endregion

        #endregion

        #region Constructor
        protected POPositionBettermentBase()
        {
        }

        /// <summary>
        /// Forwards the reader to the base type, which loads the field values.
        /// </summary>
        protected POPositionBettermentBase(Csla.Data.SafeDataReader dr)
            : base(dr)
        {
        }
        #endregion

        #region Values to show
        /// <summary>
        /// Text form of DateInsert, as produced by SmartDate.Text.
        /// </summary>
        public string DateInsertString
        {
            get
            {
                return DateInsert.Text;
            }
        }

        /// <summary>
        /// ArticleText1, TenderPositionText, IndentPositionText and ArticleDescription are
        /// read-only aliases of the customer texts.
        /// </summary>
        public string ArticleText1
        {
            get
            {
                return CustomerTextArticleName;
            }
        }

        public string TenderPositionText
        {
            get
            {
                return CustomerTextTenderPositionText;
            }
        }

        public string IndentPositionText
        {
            get
            {
                return CustomerTextIndentConfirmationText;
            }
        }
        /// <summary>
        /// Gets the Description for this Article.
        /// </summary>
        public string ArticleDescription
        {
            get
            {
                return CustomerTextArticleDescription;
            }
        }

        /// <summary>
        /// Recomputed by the derived CalculateBuyingPrice on every read; nothing is cached.
        /// </summary>
        public decimal BuyingPrice
        {
            get
            {
                return CalculateBuyingPrice();
            }
        }

        public decimal BuyingPriceEuro
        {
            get
            {
                return CalculateBuyingPriceEuro();
            }
        }
        #endregion

        /// <summary>
        /// Gets and sets the total Selling Price.
        /// </summary>
        public decimal SellingPricePositionTotal
        {
            get
            {
                // Example: a position price of 2.50 with Quantity / SellingPriceBaseQuantity equal
                // to 2.5 gives 6.25. Results are rounded to 2 places with midpoints away from
                // zero, so 3.335 becomes 3.34.
                return Math.Round(SellingPricePosition * (Quantity / SellingPriceBaseQuantity), 2, MidpointRounding.AwayFromZero);
            }
            set
            {
                // Assignments are ignored while the position is not printed.
                if (!PrintPosition)
                {
                    return;
                }
                // With a zero quantity nothing is changed, because the scale needed to derive a
                // unit price would not be meaningful.
                if (Quantity.Amount != 0)
                {
                    decimal referenceQuantity = Quantity / SellingPriceBaseQuantity;
                    // The total is divided back into a position price, rounded to 4 places.
                    // Example: 6.25 / 2.5 = 2.5000. A zero ratio gives 0 instead of throwing
                    // DivideByZeroException.
                    SellingPricePosition = referenceQuantity != 0 ? Math.Round(value / referenceQuantity, 4, MidpointRounding.AwayFromZero) : 0;
                    // The discount is cleared so that the entered total is not reduced again in
                    // SellingPricePositionWithDiscount.
                    SellingPriceDiscountValue = 0;
                }
            }
        }


        public decimal SellingPricePositionTotalWithTax
        {
            get
            {
                decimal price = SellingPricePositionTotal;
                // Tax is added to the undiscounted total. Example: 100 at 19 percent gives 119.
                if (SaleTaxIsActiv)
                {
                    price += (price * SalePercent) / 100;
                }
                return price;
            }
        }

        public decimal SellingPricePositionWithDiscount
        {
            get
            {
                decimal price = SellingPricePositionTotal;
                // Percentage case: 200 with a value of 10 gives 180. Absolute case below: 200
                // minus 10 gives 190. No rounding or lower bound is applied, so an absolute
                // discount larger than the total gives a negative result.
                if (SellingPriceDiscountType)
                {
                    price -= price * SellingPriceDiscountValue / 100;
                }
                else
                {
                    price -= SellingPriceDiscountValue;
                }
                return price;
            }
        }

        public decimal SellingPrice
        {
            get
            {
                // Computed by the derived type on each read. SellingPricePositionRule reads it to
                // check non-printed positions.
                return CalculateSellingPrice();
            }
        }

        /// <summary>
        /// A plain field, not a managed property, so CSLA neither tracks changes to it nor runs
        /// rules on it.
        /// </summary>
        private long customerId;
        internal virtual long CustomerId
        {
            get { return customerId; }
            set
            {
                if (customerId != value)
                {
                    customerId = value;
                    // Dropping the cached special price list makes the next read of
                    // SpecialPriceListArticle reload it for the new customer. Assigning the same
                    // id keeps the cache.
                    specialPriceListArticle = null;
                }
            }
        }

        /// <summary>
        /// Passed to SpecialPriceList.GetForCalculation. Setting it does not clear the cached
        /// special price list, so it must be set before SpecialPriceListArticle is first read.
        /// </summary>
        private List<long> priceGroupSignIdList;
        internal virtual List<long> PriceGroupSignIdList
        {
            get { return priceGroupSignIdList; }
            set { priceGroupSignIdList = value; }
        }

        /// <summary>
        /// Farbe und Größe in einer Property.
        /// </summary>
        public string ColorSizeName
        {
            get
            {
                // Example: "Red" and "XL" give "Red / XL". A null name is formatted as empty, so a
                // missing colour gives " / XL".
                return String.Format("{0} / {1}", AgentColorName, AgentSizeName);
            }
        }

        public bool PrintRelaysOboveAmount
        {
            get
            {
                // The inverse of RelayComplete in both directions; setting true stores
                // RelayComplete as false.
                return !RelayComplete;
            }
            set
            {
                RelayComplete = !value;
            }
        }

        /// <summary>
        /// Plain fields that only SetConvertData writes; the public properties below are read-only.
        /// </summary>
        private long convertSourceId;

        public long ConvertSourceId
        {
            get { return convertSourceId; }
        }
        private PrimaryReferenceType convertSourceType;

        public PrimaryReferenceType ConvertSourceType
        {
            get { return convertSourceType; }
        }

        internal void SetConvertData(long sourceId, PrimaryReferenceType sourceType)
        {
            convertSourceType = sourceType;
            convertSourceId = sourceId;
        }

        /// <summary>
        /// The derived type supplies these three calculations, which back BuyingPrice,
        /// BuyingPriceEuro and SellingPrice.
        /// </summary>
        protected abstract decimal CalculateBuyingPrice();

        protected abstract decimal CalculateBuyingPriceEuro();

        protected abstract decimal CalculateSellingPrice();

        /// <summary>
        /// The base value is false; derived types may override it.
        /// </summary>
        public virtual bool IsPositionLockedForChanges
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Date used to pick the date-dependent special prices in GetRelaysFromArticle. It stays
        /// DateTime.MinValue until it is assigned.
        /// </summary>
        protected internal DateTime InsertDateForPriceCalculation { get; set; }

        internal string Relay
        {
            get { return _relay; }
            set { _relay = value; }
        }

        internal string RelayEK
        {
            get { return _relayEk; }
            set { _relayEk = value; }
        }

        /// <summary>
        /// Both start empty. CreateLists hands them to SmallRelayList.GetRelayList to build the
        /// child lists.
        /// </summary>
        private string _relay = String.Empty;
        private string _relayEk = String.Empty;

        /// <summary>
        /// Not serialized, so after the object is transferred the field is null and the list is
        /// reloaded on the next read.
        /// </summary>
        [NonSerialized]
        private RelayList relayListArticle;
        protected RelayList RelayListArticle
        {
            get
            {
                // Loaded on first read only. Later reads return the same list until
                // ClearRelayListArticle sets it to null.
                if (relayListArticle == null)
                {
                    lock (new object())
                    {
                        if (relayListArticle == null)
                        {
                            // Keyed only by LinkArticleColorSizeId; GetVKPrice and GetEKPrice both
                            // read from this list.
                            relayListArticle = RelayList.GetList(LinkArticleColorSizeId);
                        }
                    }
                }
                return relayListArticle;
            }
        }

        /// <summary>
        /// Not serialized, like the relay list cache. A change of CustomerId drops this cache.
        /// </summary>
        [NonSerialized]
        private SpecialPriceList specialPriceListArticle;
        protected SpecialPriceList SpecialPriceListArticle
        {
            get
            {
                if (specialPriceListArticle == null)
                {
                    lock (new object())
                    {
                        if (specialPriceListArticle == null)
                        {
                            // Built from the CustomerId and PriceGroupSignIdList current at the
                            // first read; later changes to the list are not seen while the cache
                            // is held.
                            specialPriceListArticle = SpecialPriceList.GetForCalculation(LinkArticleColorSizeId, CustomerId, PriceGroupSignIdList);
                        }
                    }
                }
                return specialPriceListArticle;
            }
        }

        /// <summary>
        /// Copies every stored field from a source position of any position type TX onto target.
        /// Afterwards it rebuilds the relay lists from the Relay strings and rechecks the business
        /// rules.
        /// </summary>
        public virtual void CopyContent<TX>(POPositionBettermentBase<TX> source, POPositionBettermentBase<T> target) where TX : POPositionBettermentBase<TX>
        {
            using (this.BypassPropertyChecks)
            {
                target.AgentColorName = source.AgentColorName;
                target.AgentSizeName = source.AgentSizeName;
                target.ArticleId = source.ArticleId;
                target.ArticleNumber = source.ArticleNumber;
                target.ColorId = source.ColorId;
                target.ContactPersonColorName = source.ContactPersonColorName;
                target.ContactPersonSizeName = source.ContactPersonSizeName;
                target.SupplierColorName = source.SupplierColorName;
                // The field is written directly, so the CustomerId setter does not run and
                // target's cached special price list is not reset.
                target.customerId = source.customerId;
                target.SupplierSizeName = source.SupplierSizeName;
                target.DiscountArticle = source.DiscountArticle;
                target.LinkArticleColorSizeId = source.LinkArticleColorSizeId;
                target.MarginValue = source.MarginValue;
                target.MyArticleNumber = source.MyArticleNumber;
                target.ArticleWarning = source.ArticleWarning;
                target.ArticleNotice = source.ArticleNotice;
                target.ParentPositionId = source.ParentPositionId;
                target.PremiumAllowed = source.PremiumAllowed;
                // LoadProperty avoids the PrintPosition setter, which would reset or zero the
                // prices being copied.
                target.LoadProperty<Boolean>(PrintPositionProperty, source.PrintPosition);
                target.PrintPositionOnlyPrice = source.PrintPositionOnlyPrice;
                // Quantity is loaded into target without running its setter.
                target.LoadProperty<Quantity>(QuantityProperty, source.Quantity);
                target.Relay = source.Relay;
                target.RelayEK = source.RelayEK;
                target.RelayComplete = source.RelayComplete;
                target.SalePercent = source.SalePercent;
                target.SaleTaxId = source.SaleTaxId;
                target.SaleTaxIsActiv = source.SaleTaxIsActiv;
                target.SelfDefined1 = source.SelfDefined1;
                target.SelfDefined2 = source.SelfDefined2;
                target.SelfDefined3 = source.SelfDefined3;
                target.SelfDefined4 = source.SelfDefined4;
                target.SelfDefined5 = source.SelfDefined5;
                target.SellingPriceDiscountType = source.SellingPriceDiscountType;
                target.SellingPriceDiscountValue = source.SellingPriceDiscountValue;
                // The list price is assigned before the position price. The SellingPriceList
                // setter may first move target's position price, and the next line then overwrites
                // it, so the result equals the source's position price.
                target.SellingPriceList = source.SellingPriceList;
                target.SellingPricePosition = source.SellingPricePosition;
                target.ShowBetterment = source.ShowBetterment;
                target.SizeId = source.SizeId;
                target.SortNumber = source.SortNumber;
                target.SupplierId = source.SupplierId;
                target.SupplierName = source.SupplierName;
                target.SupplierNameAffex = source.SupplierNameAffex;
                target.UseMarginCalculation = source.UseMarginCalculation;
                target.StockPrice = source.StockPrice;

                // Base quantities may come after the prices, because totals are computed on read
                // and not stored.
                target.BuyingPriceBaseQuantity = source.BuyingPriceBaseQuantity;
                target.SellingPriceBaseQuantity = source.SellingPriceBaseQuantity;
                target.PurchaseOrderBaseQuantity = source.PurchaseOrderBaseQuantity;
                target.SupplierCurrencyId = source.SupplierCurrencyId;
                target.SupplierCurrencyFactor = source.SupplierCurrencyFactor;
                target.SupplierCurrencyDialogSign = source.SupplierCurrencyDialogSign;

                target.CustomerTextArticleName = source.CustomerTextArticleName;
                target.CustomerTextArticleDescription = source.CustomerTextArticleDescription;
                target.CustomerTextInternText = source.CustomerTextInternText;
                target.CustomerTextTenderPositionText = source.CustomerTextTenderPositionText;
                target.CustomerTextPackingListInvoiceText = source.CustomerTextPackingListInvoiceText;
                target.CustomerTextIndentConfirmationText = source.CustomerTextIndentConfirmationText;
                target.CustomerTextLanguage = source.CustomerTextLanguage;

                target.SupplierTextArticleName = source.SupplierTextArticleName;
                target.SupplierTextArticleDescription = source.SupplierTextArticleDescription;
                target.SupplierTextInternText = source.SupplierTextInternText;
                target.SupplierTextPurchaseOrderText = source.SupplierTextPurchaseOrderText;
                target.SupplierTextLanguage = source.SupplierTextLanguage;

                target.OwnTextArticleName = source.OwnTextArticleName;
                target.OwnTextArticleDescription = source.OwnTextArticleDescription;
                target.OwnTextPurchaseOrderText = source.OwnTextPurchaseOrderText;
                target.OwnTextInternText = source.OwnTextInternText;
                target.OwnTextTenderPositionText = source.OwnTextTenderPositionText;
                target.OwnTextPackingListInvoiceText = source.OwnTextPackingListInvoiceText;
                target.OwnTextIndentConfirmationText = source.OwnTextIndentConfirmationText;
                target.OwnTextLanguage = source.OwnTextLanguage;   
            }
            // Runs after the Relay and RelayEK strings and the base quantities have been copied,
            // because the lists are built from them.
            CreateLists();
            BusinessRules.CheckRules();
        }

        /// <summary>
        /// Replaces both child lists with new ones parsed from the Relay and RelayEK strings, each
        /// scaled by its own base quantity. Any previous lists and their unsaved edits are dropped.
        /// </summary>
        internal virtual void CreateLists()
        {
            SellingRelays = SmallRelayList.GetRelayList(Relay, SellingPriceBaseQuantity);
            BuyingRelays = SmallRelayList.GetRelayList(RelayEK, BuyingPriceBaseQuantity);
        }

        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);
            // The comparisons check for the same instance. Raising PropertyHasChanged for the list
            // property lets rules and bindings react to edits inside the child list.
            if (e.ChildObject == BuyingRelays)
            {
                PropertyHasChanged(BuyingRelaysProperty);
            }
            if (e.ChildObject == SellingRelays)
            {
                PropertyHasChanged(SellingRelaysProperty);
            }
        }

        /// <summary>
        /// Disposes both child relay lists and clears the references through the internal setters
        /// before the base cleanup runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (SellingRelays != null)
                {
                    SellingRelays.Dispose();
                    SellingRelays = null;
                }
                if (BuyingRelays != null)
                {
                    BuyingRelays.Dispose();
                    BuyingRelays = null;
                }
            }
            base.Dispose(disposing);
        }

        public ArticleGroupList GetArticleGroupsFromArticle()
        {
            return ArticleGroupList.GetListByOwner(ArticleId);
        }

        /// <summary>
        /// GetVKPrice and GetEKPrice differ only in the flag passed to RelayList.GetPrice: true for
        /// the selling price, false for the buying price.
        /// </summary>
        public decimal GetVKPrice(long amountOfUnits, DateTime deliveryDate)
        {
            return RelayListArticle.GetPrice(amountOfUnits, true, deliveryDate);
        }

        public decimal GetEKPrice(long amountOfUnits, DateTime deliveryDate)
        {
            return RelayListArticle.GetPrice(amountOfUnits, false, deliveryDate);
        }

        /// <summary>
        /// The next read of RelayListArticle reloads the list from the current
        /// LinkArticleColorSizeId.
        /// </summary>
        public void ClearRelayListArticle()
        {
            relayListArticle = null;
        }

        /// <summary>
        /// Builds new selling and buying relay lists from article data and replaces the current
        /// child lists. InsertDateForPriceCalculation, CustomerId and PriceGroupSignIdList should
        /// be set first, because the special price lookup uses them.
        /// </summary>
        public void GetRelaysFromArticle()
        {
            SmallRelayList sellingRelayList = new SmallRelayList(SellingPriceBaseQuantity);
            SmallRelayList buyingRelayList = new SmallRelayList(BuyingPriceBaseQuantity);
            bool addedSpecialPriceItem = false;
            var specialPriceList = SpecialPriceListArticle.GetDateDependentList(InsertDateForPriceCalculation);
            // Special prices are used only when the company right allows them and the
            // date-dependent list reports special prices.
            if (PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.SpecialPrice) && specialPriceList.HasSpeacialPrices)
            {
                foreach (var specialPriceItem in specialPriceList)
                {
                    SmallRelay sellingRelay = sellingRelayList.AddNew();
                    // AddNew can return null; such entries are skipped.
                    if (sellingRelay != null)
                    {
                        sellingRelay.AmountOfUnits = specialPriceItem.Quantity;
                        sellingRelay.Price = specialPriceItem.Price;
                        sellingRelay.IsCompletePrice = specialPriceItem.IsCompletePrice;
                    }
                }
                if (sellingRelayList.Count != 0)
                {
                    addedSpecialPriceItem = true;
                    // The tier key is the quantity ratio truncated to a whole number (2.5 becomes
                    // 2). Through its setter, the new list price also moves the position price
                    // when that price still equalled the old list price.
                    SellingPriceList = SpecialPriceListArticle.GetPrice((long)(Quantity / SellingPriceBaseQuantity), InsertDateForPriceCalculation);
                }
            }

            // Relays valid up to the derived LatestDeliveryDateForPriceCalculation, future prices
            // included.
            RelayList relayList = RelayList.GetListWithFuture(LinkArticleColorSizeId, LatestDeliveryDateForPriceCalculation);

            foreach (Relay relay in relayList)
            {
                // Once special prices have filled the selling list, the article's own selling
                // relays are skipped. Buying relays are always added.
                if (relay.IsSellingRelay && addedSpecialPriceItem)
                {
                    continue;
                }
                SmallRelay currentRelay = relay.IsSellingRelay ? sellingRelayList.AddNew() : buyingRelayList.AddNew();
                if (currentRelay != null)
                {
                    currentRelay.AmountOfUnits = relay.AmountOfUnits;
                    currentRelay.Price = relay.Price;
                    currentRelay.IsCompletePrice = relay.IsCompletePrice;
                }
            }

            // The new lists replace the old ones, so edits made earlier in those lists are
            // dropped.
            SellingRelays = sellingRelayList;
            BuyingRelays = buyingRelayList;
        }

        protected abstract DateTime LatestDeliveryDateForPriceCalculation { get; }

        /// <summary>
        /// Loads the supplier's currency by id and copies its buying factor, id and dialog sign,
        /// along with the supplier's id and names.
        /// </summary>
        public void ChangeSupplier(ISupplier supplier)
        {
            SupplierId = supplier.SupplierId;
            SupplierName = supplier.Name;
            SupplierNameAffex = supplier.NameAffex;
            Currency supplierCurrency = Currency.GetById(supplier.CurrencyId);
            SupplierCurrencyFactor = supplierCurrency.BuyingFactor;
            SupplierCurrencyId = supplierCurrency.CurrencyId;
            SupplierCurrencyDialogSign = supplierCurrency.DialogSign;

        }

        internal void ChangeColorSize(ColorSizeChangeParameter colorSizeChangeObject, POPositionBettermentBase<T> newPosition)
        {
            if (!IsPositionLockedForChanges)
            {
                return;
            }

            // The relay cache is cleared before LinkArticleColorSizeId changes, so the next price
            // read loads the new combination. The cached special price list is kept.
            ClearRelayListArticle();
            ColorId = newPosition.ColorId;
            AgentColorName = newPosition.AgentColorName;
            SizeId = newPosition.SizeId;
            AgentSizeName = newPosition.AgentSizeName;
            LinkArticleColorSizeId = newPosition.LinkArticleColorSizeId;
            StockPrice = newPosition.StockPrice;
            ArticleNumber = newPosition.ArticleNumber;
            MyArticleNumber = newPosition.MyArticleNumber;

            // The list price is assigned before the position price, so the position price from
            // newPosition is the final value.
            if (!colorSizeChangeObject.KeepPrices)
            {
                SellingPriceList = newPosition.SellingPriceList;
                SellingPricePosition = newPosition.SellingPricePosition;
            }

            // All three text sets and their languages are replaced together. CreateLists then
            // rebuilds the relay lists, but only when texts are replaced.
            if (!colorSizeChangeObject.KeepArticleTexts)
            {
                CustomerTextArticleName = newPosition.CustomerTextArticleName;
                CustomerTextArticleDescription = newPosition.CustomerTextArticleDescription;
                CustomerTextInternText = newPosition.CustomerTextInternText;
                CustomerTextTenderPositionText = newPosition.CustomerTextTenderPositionText;
                CustomerTextPackingListInvoiceText = newPosition.CustomerTextPackingListInvoiceText;
                CustomerTextIndentConfirmationText = newPosition.CustomerTextIndentConfirmationText;
                CustomerTextLanguage = newPosition.CustomerTextLanguage;

                SupplierTextArticleName = newPosition.SupplierTextArticleName;
                SupplierTextArticleDescription = newPosition.SupplierTextArticleDescription;
                SupplierTextInternText = newPosition.SupplierTextInternText;
                SupplierTextPurchaseOrderText = newPosition.SupplierTextPurchaseOrderText;
                SupplierTextLanguage = newPosition.SupplierTextLanguage;

                OwnTextArticleName = newPosition.OwnTextArticleName;
                OwnTextArticleDescription = newPosition.OwnTextArticleDescription;
                OwnTextPurchaseOrderText = newPosition.OwnTextPurchaseOrderText;
                OwnTextInternText = newPosition.OwnTextInternText;
                OwnTextTenderPositionText = newPosition.OwnTextTenderPositionText;
                OwnTextPackingListInvoiceText = newPosition.OwnTextPackingListInvoiceText;
                OwnTextIndentConfirmationText = newPosition.OwnTextIndentConfirmationText;
                OwnTextLanguage = newPosition.OwnTextLanguage;
                CreateLists();
            }
        }

        /// <summary>
        /// LoadProperty stores the value without running rules or marking the object dirty.
        /// </summary>
        protected void SetSellingPriceDiscountValue(decimal discountValue)
        {
            LoadProperty(SellingPriceDiscountValueProperty, discountValue);
        }


        /// <summary>
        /// Adds a minimum-length rule for both article numbers, plus Dependency rules so that a
        /// change to either language re-runs the rules on SyncArticleTextAllowed.
        /// </summary>
        protected override void AddCommonRules()
        {
            base.AddCommonRules();
            BusinessRules.AddRule(new POMinLength(MyArticleNumberProperty, 1));
            BusinessRules.AddRule(new POMinLength(ArticleNumberProperty, 1));

            BusinessRules.AddRule(new Dependency(CustomerTextLanguageProperty, SyncArticleTextAllowedProperty));
            BusinessRules.AddRule(new Dependency(SupplierTextLanguageProperty, SyncArticleTextAllowedProperty));
        }

        /// <summary>
        /// Fails when a position that is not printed still has a selling price. The only input it
        /// reads is the property it is attached to.
        /// </summary>
        protected class SellingPricePositionRule : BusinessRule
        {
            public SellingPricePositionRule(Csla.Core.IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<Csla.Core.IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(Csla.Rules.RuleContext context)
            {
                // A target that is not T passes without any check.
                T source = context.Target as T;
                if (source == null)
                {
                    return;
                }
                // Example: PrintPosition false and SellingPrice 5.00 gives an error; a
                // SellingPrice of 0 passes.
                if (!source.PrintPosition && source.SellingPrice != 0)
                {
                    // The message text is looked up through the translator service of the current
                    // rules context, using a fixed key.
                    ITranslatorModule translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    String message = translator.GetLanguageString("SellingPricePositionWithoutPrintPositionNotAllowed");
                    context.AddErrorResult(PrimaryProperty, message);
                }
            }
        }

        /// <summary>
        /// Same LoadProperty behaviour as SetSellingPriceDiscountValue: no rules, no dirty marking.
        /// </summary>
        internal void SetDirectDispatchAllowed(bool value)
        {
            LoadProperty(DirectDispatchAllowedProperty, value);
        }

        /// <summary>
        /// Marks both relay lists as old before the base marks this object, so after a save the
        /// children no longer report changes. Either list may be null.
        /// </summary>
        protected override void MarkOld()
        {
            var sellingRelayList = SellingRelays;
            if (sellingRelayList != null) sellingRelayList.MarkAsOld();

            var buyingRelayList = BuyingRelays;
            if (buyingRelayList != null) buyingRelayList.MarkAsOld();

            base.MarkOld();
        }

        /// <summary>
        /// Calls the base MarkOld directly, so the relay lists are not marked.
        /// </summary>
        public void MarkAsOld()
        {
            base.MarkOld();
        }

        /// <summary>
        /// Copies only the customer article name and description into the supplier texts. Languages
        /// and the other texts are not changed.
        /// </summary>
        protected void DoSyncArticleText()
        {
            SupplierTextArticleName = CustomerTextArticleName;
            SupplierTextArticleDescription = CustomerTextArticleDescription;
        }

    }
}
