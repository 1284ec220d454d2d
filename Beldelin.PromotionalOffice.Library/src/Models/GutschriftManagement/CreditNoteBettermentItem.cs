/*
 * Holds one betterment line of a credit note as a CSLA child business object: article, colour and
 * size, quantities, buying and selling prices, discount, tax, setup costs, supplier data and three
 * text sets (supplier, customer, own). A new line comes from Create, which runs Child_Create and
 * copies nearly every value from an InvoiceBetterment. A stored line comes from Fetch, which runs
 * Child_Fetch over one row of a data reader. Child_Insert writes the object to the
 * CreditNoteBetterment table and keeps the row timestamp the database returns. Calculated
 * properties derive line totals, discounts and tax from the stored values. MarkForCanceling
 * negates the setup costs and turns the object back into a new one under a fresh id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

using Csla;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Csla.Security;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Common;
using Devart.Data.SqlServer;

using Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;


namespace Beldelin.PromotionalOffice.Library.Models.GutschriftManagement
{
    /// <summary>
    /// CreditNoteBettermentItem
    /// </summary>
    [Serializable()]
    public class CreditNoteBettermentItem : DisposableBusinessBase<CreditNoteBettermentItem>, IDiscount
    {
        #region Private Fields

        /// <summary>
        /// Row version of the database record. Child_Fetch loads it from ordinal 44, and
        /// Child_Insert replaces it with the NewTimestamp output parameter after the insert has
        /// run. No property of this class exposes it.
        /// </summary>
        private byte[] _timestamp;
        #endregion

        #region Property Infos

        /// <summary>
        /// CSLA property registrations, one for each public property below. GetProperty and
        /// SetProperty go through them with authorization and business rules. LoadProperty and
        /// ReadProperty use the same PropertyInfo objects to store or read values without those
        /// checks, which is how Child_Fetch and Child_Insert reach the data.
        /// </summary>
        private static readonly PropertyInfo<System.Guid> CreditNoteBettermentIdProperty = RegisterProperty<System.Guid>(p => p.CreditNoteBettermentId);
        private static readonly PropertyInfo<System.Guid> CreditNotePositionIdProperty = RegisterProperty<System.Guid>(p => p.CreditNotePositionId);
        /// <summary>
        /// The only nullable key here. Child_Insert sends DBNull when it has no value.
        /// </summary>
        private static readonly PropertyInfo<System.Nullable<Int64>> InvoiceBettermentIdProperty = RegisterProperty<System.Nullable<Int64>>(p => p.InvoiceBettermentId);
        private static readonly PropertyInfo<System.Int64> ArticleIdProperty = RegisterProperty<System.Int64>(p => p.ArticleId);
        private static readonly PropertyInfo<System.Int64> LinkArticleColorSizeIdProperty = RegisterProperty<System.Int64>(p => p.LinkArticleColorSizeId);
        private static readonly PropertyInfo<System.Int32> SortNumberProperty = RegisterProperty<System.Int32>(p => p.SortNumber);
        private static readonly PropertyInfo<System.String> ArticleNumberProperty = RegisterProperty<System.String>(p => p.ArticleNumber);
        private static readonly PropertyInfo<System.String> MyArticleNumberProperty = RegisterProperty<System.String>(p => p.MyArticleNumber);
        private static readonly PropertyInfo<System.Boolean> ShowBettermentProperty = RegisterProperty<System.Boolean>(p => p.ShowBetterment);
        private static readonly PropertyInfo<Csla.SmartDate> DateInsertProperty = RegisterProperty<Csla.SmartDate>(p => p.DateInsert);
        private static readonly PropertyInfo<System.String> SelfDefined1Property = RegisterProperty<System.String>(p => p.SelfDefined1);
        private static readonly PropertyInfo<System.String> SelfDefined2Property = RegisterProperty<System.String>(p => p.SelfDefined2);
        private static readonly PropertyInfo<System.String> SelfDefined3Property = RegisterProperty<System.String>(p => p.SelfDefined3);
        private static readonly PropertyInfo<System.String> SelfDefined4Property = RegisterProperty<System.String>(p => p.SelfDefined4);
        private static readonly PropertyInfo<System.String> SelfDefined5Property = RegisterProperty<System.String>(p => p.SelfDefined5);
        private static readonly PropertyInfo<System.String> ArticleNoticeProperty = RegisterProperty<System.String>(p => p.ArticleNotice);
        private static readonly PropertyInfo<System.String> ArticleWarningProperty = RegisterProperty<System.String>(p => p.ArticleWarning);
        private static readonly PropertyInfo<System.Boolean> PremiumAllowedProperty = RegisterProperty<System.Boolean>(p => p.PremiumAllowed);
        private static readonly PropertyInfo<System.Boolean> DiscountArticleProperty = RegisterProperty<System.Boolean>(p => p.DiscountArticle);
        private static readonly PropertyInfo<Csla.SmartDate> UpdateTimeProperty = RegisterProperty<Csla.SmartDate>(p => p.UpdateTime);
        private static readonly PropertyInfo<System.Int64> ColorIdProperty = RegisterProperty<System.Int64>(p => p.ColorId);
        private static readonly PropertyInfo<System.String> SupplierColorNameProperty = RegisterProperty<System.String>(p => p.SupplierColorName);
        private static readonly PropertyInfo<System.String> AgentColorNameProperty = RegisterProperty<System.String>(p => p.AgentColorName);
        private static readonly PropertyInfo<System.String> ContactPersonColorNameProperty = RegisterProperty<System.String>(p => p.ContactPersonColorName);
        private static readonly PropertyInfo<System.Int64> SizeIdProperty = RegisterProperty<System.Int64>(p => p.SizeId);
        private static readonly PropertyInfo<System.String> SupplierSizeNameProperty = RegisterProperty<System.String>(p => p.SupplierSizeName);
        private static readonly PropertyInfo<System.String> AgentSizeNameProperty = RegisterProperty<System.String>(p => p.AgentSizeName);
        private static readonly PropertyInfo<System.String> ContactPersonSizeNameProperty = RegisterProperty<System.String>(p => p.ContactPersonSizeName);
        /// <summary>
        /// A Quantity carries an amount and a unit. The insert writes it to the QuantityAmount and
        /// QuantityUnit columns, and Child_Fetch reads it back from ordinals 10 and 11.
        /// </summary>
        private static readonly PropertyInfo<Quantity> QuantityProperty = RegisterProperty<Quantity>(p => p.Quantity);
        private static readonly PropertyInfo<System.Decimal> BuyingPriceListProperty = RegisterProperty<System.Decimal>(p => p.BuyingPriceList);
        private static readonly PropertyInfo<System.Decimal> BuyingPricePositionProperty = RegisterProperty<System.Decimal>(p => p.BuyingPricePosition);
        private static readonly PropertyInfo<System.Decimal> SellingPriceListProperty = RegisterProperty<System.Decimal>(p => p.SellingPriceList);
        private static readonly PropertyInfo<System.Decimal> SellingPricePositionProperty = RegisterProperty<System.Decimal>(p => p.SellingPricePosition);
        private static readonly PropertyInfo<System.Decimal> SellingPriceDiscountValueProperty = RegisterProperty<System.Decimal>(p => p.SellingPriceDiscountValue);
        /// <summary>
        /// Chooses how SellingPriceDiscountValue is applied in the calculated properties: true
        /// subtracts that many percent, false subtracts the value as a fixed amount.
        /// </summary>
        private static readonly PropertyInfo<System.Boolean> SellingPriceDiscountTypeProperty = RegisterProperty<System.Boolean>(p => p.SellingPriceDiscountType);
        private static readonly PropertyInfo<System.Int64> SupplierIdProperty = RegisterProperty<System.Int64>(p => p.SupplierId);
        private static readonly PropertyInfo<System.String> SupplierNameProperty = RegisterProperty<System.String>(p => p.SupplierName);
        private static readonly PropertyInfo<System.String> SupplierNameAffexProperty = RegisterProperty<System.String>(p => p.SupplierNameAffex);
        private static readonly PropertyInfo<System.Int64> SupplierCurrencyIdProperty = RegisterProperty<System.Int64>(p => p.SupplierCurrencyId);
        private static readonly PropertyInfo<System.Int32> BettermentTimeProperty = RegisterProperty<System.Int32>(p => p.BettermentTime);
        private static readonly PropertyInfo<System.Int32> MarginValueProperty = RegisterProperty<System.Int32>(p => p.MarginValue);
        private static readonly PropertyInfo<System.Decimal> SellingPriceProperty = RegisterProperty<System.Decimal>(p => p.SellingPrice);
        private static readonly PropertyInfo<System.Int64> SaleTaxIdProperty = RegisterProperty<System.Int64>(p => p.SaleTaxId);
        private static readonly PropertyInfo<System.Decimal> SalePercentProperty = RegisterProperty<System.Decimal>(p => p.SalePercent);
        private static readonly PropertyInfo<System.Boolean> SaleTaxIsActiveProperty = RegisterProperty<System.Boolean>(p => p.SaleTaxIsActive);
        /// <summary>
        /// The relay list is stored as a single string in the Relay column. Child_Fetch rebuilds it
        /// with SmallRelayList.GetRelayList, and Child_Insert turns it back into a string with
        /// GetRelayString.
        /// </summary>
        private static readonly PropertyInfo<SmallRelayList> SellingRelaysProperty = RegisterProperty<SmallRelayList>(p => p.SellingRelays);
        private static readonly PropertyInfo<System.Boolean> RelayCompleteProperty = RegisterProperty<System.Boolean>(p => p.RelayComplete);
        private static readonly PropertyInfo<System.Boolean> PrintPositionProperty = RegisterProperty<System.Boolean>(p => p.PrintPosition);
        private static readonly PropertyInfo<System.Boolean> PrintPositionOnlyPriceProperty = RegisterProperty<System.Boolean>(p => p.PrintPositionOnlyPrice);
        private static readonly PropertyInfo<System.String> SetupCostDescriptionProperty = RegisterProperty<System.String>(p => p.SetupCostDescription);
        private static readonly PropertyInfo<System.Decimal> SetupCostEKProperty = RegisterProperty<System.Decimal>(p => p.SetupCostEK);
        private static readonly PropertyInfo<System.Decimal> SetupCostVKProperty = RegisterProperty<System.Decimal>(p => p.SetupCostVK);
        private static readonly PropertyInfo<System.Int64> BettermentPositionIdProperty = RegisterProperty<System.Int64>(p => p.BettermentPositionId);
        private static readonly PropertyInfo<System.Int64> BettermentDetailsIdProperty = RegisterProperty<System.Int64>(p => p.BettermentDetailsId);
        private static readonly PropertyInfo<System.String> RelayEKProperty = RegisterProperty<System.String>(p => p.RelayEK);
        private static readonly PropertyInfo<System.Boolean> DoNotPrintIfPriceSummaryOnPositionProperty = RegisterProperty<System.Boolean>(p => p.DoNotPrintIfPriceSummaryOnPosition);
        /// <summary>
        /// Base quantities are the amounts the buying price, the selling price and the purchase
        /// order refer to. Each is stored as an amount column plus a unit column.
        /// </summary>
        private static readonly PropertyInfo<Quantity> BuyingPriceBaseQuantityProperty = RegisterProperty<Quantity>(p => p.BuyingPriceBaseQuantity);
        private static readonly PropertyInfo<Quantity> SellingPriceBaseQuantityProperty = RegisterProperty<Quantity>(p => p.SellingPriceBaseQuantity);
        /// <summary>
        /// Ratio of this line's quantity to the position quantity. SetQuantity uses it, and it is
        /// stored in four columns (numerator and denominator, each with amount and unit).
        /// </summary>
        private static readonly PropertyInfo<UnitRatio> RatioToPositionProperty = RegisterProperty<UnitRatio>(p => p.RatioToPosition);
        protected static readonly PropertyInfo<Quantity> PurchaseOrderBaseQuantityProperty = RegisterProperty<Quantity>(p => p.PurchaseOrderBaseQuantity);
        private static readonly PropertyInfo<System.Decimal> SupplierCurrencyFactorProperty = RegisterProperty<System.Decimal>(p => p.SupplierCurrencyFactor);
        /// <summary>
        /// Stored as the enum member's name in BelongsToQuantityTypeName. Child_Fetch parses that
        /// name back with Enum.Parse.
        /// </summary>
        private static readonly PropertyInfo<QuantityTypeEnum> BelongsToQuantityTypeProperty = RegisterProperty<QuantityTypeEnum>(p => p.BelongsToQuantityType);
        private static readonly PropertyInfo<int> BelongsToResultRoundDigitsProperty = RegisterProperty<int>(p => p.BelongsToResultRoundDigits);
        /// <summary>
        /// The text properties fall into three sets (supplier, customer and own), each with a
        /// Language. Child_Create copies them, and Child_Fetch and Child_Insert map them to the
        /// SupplierText*, CustomerText* and OwnText* columns.
        /// </summary>
        private static readonly PropertyInfo<string> SupplierTextArticleNameProperty = RegisterProperty<string>(p => p.SupplierTextArticleName);
        private static readonly PropertyInfo<string> SupplierTextArticleDescriptionProperty = RegisterProperty<string>(p => p.SupplierTextArticleDescription);
        private static readonly PropertyInfo<string> SupplierTextPurchaseOrderTextProperty = RegisterProperty<string>(p => p.SupplierTextPurchaseOrderText);
        private static readonly PropertyInfo<Language> SupplierTextLanguageProperty = RegisterProperty<Language>(p => p.SupplierTextLanguage);
        protected static readonly PropertyInfo<string> CustomerTextArticleNameProperty = RegisterProperty<string>(p => p.CustomerTextArticleName);
        protected static readonly PropertyInfo<string> CustomerTextArticleDescriptionProperty = RegisterProperty<string>(p => p.CustomerTextArticleDescription);
        private static readonly PropertyInfo<string> SupplierTextInternTextProperty = RegisterProperty<string>(p => p.SupplierTextInternText);
        private static readonly PropertyInfo<string> CustomerTextInternTextProperty = RegisterProperty<string>(p => p.CustomerTextInternText);
        private static readonly PropertyInfo<string> CustomerTextTenderPositionTextProperty = RegisterProperty<string>(p => p.CustomerTextTenderPositionText);
        private static readonly PropertyInfo<string> CustomerTextPackingListInvoiceTextProperty = RegisterProperty<string>(p => p.CustomerTextPackingListInvoiceText);
        private static readonly PropertyInfo<string> CustomerTextIndentConfirmationTextProperty = RegisterProperty<string>(p => p.CustomerTextIndentConfirmationText);
        private static readonly PropertyInfo<Language> CustomerTextLanguageProperty = RegisterProperty<Language>(p => p.CustomerTextLanguage);
        private static readonly PropertyInfo<string> OwnTextArticleNameProperty = RegisterProperty<string>(p => p.OwnTextArticleName);
        private static readonly PropertyInfo<string> OwnTextArticleDescriptionProperty = RegisterProperty<string>(p => p.OwnTextArticleDescription);
        private static readonly PropertyInfo<string> OwnTextPurchaseOrderTextProperty = RegisterProperty<string>(p => p.OwnTextPurchaseOrderText);
        private static readonly PropertyInfo<string> OwnTextInternTextProperty = RegisterProperty<string>(p => p.OwnTextInternText);
        private static readonly PropertyInfo<string> OwnTextTenderPositionTextProperty = RegisterProperty<string>(p => p.OwnTextTenderPositionText);
        private static readonly PropertyInfo<string> OwnTextPackingListInvoiceTextProperty = RegisterProperty<string>(p => p.OwnTextPackingListInvoiceText);
        private static readonly PropertyInfo<string> OwnTextIndentConfirmationTextProperty = RegisterProperty<string>(p => p.OwnTextIndentConfirmationText);
        private static readonly PropertyInfo<Language> OwnTextLanguageProperty = RegisterProperty<Language>(p => p.OwnTextLanguage);
        #endregion

        #region Public Properties (CreditNoteBetterment)

        /// <summary />
        public System.Guid CreditNoteBettermentId
        {
            get { return GetProperty(CreditNoteBettermentIdProperty); }
            set { SetProperty(CreditNoteBettermentIdProperty, value); }
        }
        /// <summary />
        public System.Guid CreditNotePositionId
        {
            get { return GetProperty(CreditNotePositionIdProperty); }
	        set { SetProperty(CreditNotePositionIdProperty, value); }
        }
	    /// <summary />
	    public System.Nullable<Int64> InvoiceBettermentId
	    {
		    get { return GetProperty(InvoiceBettermentIdProperty); }
		    set { SetProperty(InvoiceBettermentIdProperty, value);}
	    }
	    /// <summary />
	    public System.Int64 ArticleId
	    {
		    get { return GetProperty(ArticleIdProperty); }
		    set { SetProperty(ArticleIdProperty, value);}
	    }
	    /// <summary />
	    public System.Int64 LinkArticleColorSizeId
	    {
		    get { return GetProperty(LinkArticleColorSizeIdProperty); }
		    set { SetProperty(LinkArticleColorSizeIdProperty, value);}
	    }
	    /// <summary />
	    public System.Int32 SortNumber
	    {
		    get { return GetProperty(SortNumberProperty); }
		    set { SetProperty(SortNumberProperty, value);}
	    }
	    /// <summary />
	    public System.String ArticleNumber
	    {
		    get { return GetProperty(ArticleNumberProperty); }
		    set { SetProperty(ArticleNumberProperty, value);}
	    }
	    /// <summary />
	    public System.String MyArticleNumber
	    {
		    get { return GetProperty(MyArticleNumberProperty); }
		    set { SetProperty(MyArticleNumberProperty, value);}
	    }
	    /// <summary />
	    public System.Boolean ShowBetterment
	    {
		    get { return GetProperty(ShowBettermentProperty); }
		    set { SetProperty(ShowBettermentProperty, value);}
	    }
	    /// <summary />
	    public Csla.SmartDate DateInsert
	    {
		    get { return GetProperty(DateInsertProperty); }
		    set { SetProperty(DateInsertProperty, value);}
	    }
	    /// <summary />
	    public System.String SelfDefined1
	    {
		    get { return GetProperty(SelfDefined1Property); }
		    set { SetProperty(SelfDefined1Property, value);}
	    }
	    /// <summary />
	    public System.String SelfDefined2
	    {
		    get { return GetProperty(SelfDefined2Property); }
		    set { SetProperty(SelfDefined2Property, value);}
	    }
	    /// <summary />
	    public System.String SelfDefined3
	    {
		    get { return GetProperty(SelfDefined3Property); }
		    set { SetProperty(SelfDefined3Property, value);}
	    }
	    /// <summary />
	    public System.String SelfDefined4
	    {
		    get { return GetProperty(SelfDefined4Property); }
		    set { SetProperty(SelfDefined4Property, value);}
	    }
	    /// <summary />
	    public System.String SelfDefined5
	    {
		    get { return GetProperty(SelfDefined5Property); }
		    set { SetProperty(SelfDefined5Property, value);}
	    }
	    /// <summary />
	    public System.String ArticleNotice
	    {
		    get { return GetProperty(ArticleNoticeProperty); }
		    set { SetProperty(ArticleNoticeProperty, value);}
	    }
	    /// <summary />
	    public System.String ArticleWarning
	    {
		    get { return GetProperty(ArticleWarningProperty); }
		    set { SetProperty(ArticleWarningProperty, value);}
	    }
	    /// <summary />
	    public System.Boolean PremiumAllowed
	    {
		    get { return GetProperty(PremiumAllowedProperty); }
		    set { SetProperty(PremiumAllowedProperty, value);}
	    }
	    /// <summary />
	    public System.Boolean DiscountArticle
	    {
		    get { return GetProperty(DiscountArticleProperty); }
		    set { SetProperty(DiscountArticleProperty, value);}
	    }
	    /// <summary />
	    public Csla.SmartDate UpdateTime
	    {
		    get { return GetProperty(UpdateTimeProperty); }
		    set { SetProperty(UpdateTimeProperty, value);}
	    }
	    /// <summary />
	    public System.Int64 ColorId
	    {
		    get { return GetProperty(ColorIdProperty); }
		    set { SetProperty(ColorIdProperty, value);}
	    }
	    /// <summary />
	    public System.String SupplierColorName
	    {
		    get { return GetProperty(SupplierColorNameProperty); }
		    set { SetProperty(SupplierColorNameProperty, value);}
	    }
	    /// <summary />
	    public System.String AgentColorName
	    {
		    get { return GetProperty(AgentColorNameProperty); }
		    set { SetProperty(AgentColorNameProperty, value);}
	    }
	    /// <summary />
	    public System.String ContactPersonColorName
	    {
		    get { return GetProperty(ContactPersonColorNameProperty); }
		    set { SetProperty(ContactPersonColorNameProperty, value);}
	    }
	    /// <summary />
	    public System.Int64 SizeId
	    {
		    get { return GetProperty(SizeIdProperty); }
		    set { SetProperty(SizeIdProperty, value);}
	    }
	    /// <summary />
	    public System.String SupplierSizeName
	    {
		    get { return GetProperty(SupplierSizeNameProperty); }
		    set { SetProperty(SupplierSizeNameProperty, value);}
	    }
	    /// <summary />
	    public System.String AgentSizeName
	    {
		    get { return GetProperty(AgentSizeNameProperty); }
		    set { SetProperty(AgentSizeNameProperty, value);}
	    }
	    /// <summary />
	    public System.String ContactPersonSizeName
	    {
		    get { return GetProperty(ContactPersonSizeNameProperty); }
		    set { SetProperty(ContactPersonSizeNameProperty, value);}
	    }
        /// <summary />
        public Quantity Quantity
        {
            get { return GetProperty(QuantityProperty); }
            set { SetProperty(QuantityProperty, value); }
        }
	    /// <summary />
	    public System.Decimal BuyingPriceList
	    {
		    get { return GetProperty(BuyingPriceListProperty); }
            // The value is rounded to 4 decimal places, midpoints away from zero, before it is
            // stored: 1.23455 becomes 1.2346 and -1.23455 becomes -1.2346. This matches the scale
            // 4 of the decimal parameter in Child_Insert. Child_Fetch uses LoadProperty, which
            // skips this setter, so values read from the database are not rounded again.
            set { value = Math.Round(value, 4, MidpointRounding.AwayFromZero); SetProperty(BuyingPriceListProperty, value); }
	    }
	    /// <summary />
	    public System.Decimal BuyingPricePosition
	    {
		    get { return GetProperty(BuyingPricePositionProperty); }
            // Rounded to 4 decimal places, midpoints away from zero, like BuyingPriceList, to
            // match the scale-4 insert parameter.
            set { value = Math.Round(value, 4, MidpointRounding.AwayFromZero); SetProperty(BuyingPricePositionProperty, value); }
	    }
	    /// <summary />
	    public System.Decimal SellingPriceList
	    {
		    get { return GetProperty(SellingPriceListProperty); }
            // Same 4-decimal rounding as the other price setters. This happens before SetProperty
            // runs the MinValue/MaxValue rules.
            set { value = Math.Round(value, 4, MidpointRounding.AwayFromZero); SetProperty(SellingPriceListProperty, value); }
	    }
	    /// <summary />
	    public System.Decimal SellingPricePosition
	    {
		    get { return GetProperty(SellingPricePositionProperty); }
            // Rounded to 4 decimal places. SellingPricePositionTotal scales this value by the
            // quantity.
            set { value = Math.Round(value, 4, MidpointRounding.AwayFromZero); SetProperty(SellingPricePositionProperty, value); }
	    }
	    /// <summary />
	    public System.Decimal SellingPriceDiscountValue
	    {
		    get { return GetProperty(SellingPriceDiscountValueProperty); }
            // Rounded to 4 decimal places. The rules in AddBusinessRules limit the value to -100
            // through 100 whether it is used as a percentage or as a fixed amount.
            set { value = Math.Round(value, 4, MidpointRounding.AwayFromZero); SetProperty(SellingPriceDiscountValueProperty, value); }
	    }
	    /// <summary />
	    public System.Boolean SellingPriceDiscountType
	    {
		    get { return GetProperty(SellingPriceDiscountTypeProperty); }
		    // True means SellingPriceDiscountValue is a percentage, false means a fixed amount.
		    // SellingPricePositionWithDiscount and SetupCostVKWithDiscount both branch on this
		    // flag.
		    set { SetProperty(SellingPriceDiscountTypeProperty, value);}
	    }
	    /// <summary />
	    public System.Int64 SupplierId
	    {
		    get { return GetProperty(SupplierIdProperty); }
		    set { SetProperty(SupplierIdProperty, value);}
	    }
	    /// <summary />
	    public System.String SupplierName
	    {
		    get { return GetProperty(SupplierNameProperty); }
		    set { SetProperty(SupplierNameProperty, value);}
	    }
	    /// <summary />
	    public System.String SupplierNameAffex
	    {
		    get { return GetProperty(SupplierNameAffexProperty); }
		    set { SetProperty(SupplierNameAffexProperty, value);}
	    }
	    /// <summary />
	    public System.Int64 SupplierCurrencyId
	    {
		    get { return GetProperty(SupplierCurrencyIdProperty); }
		    set { SetProperty(SupplierCurrencyIdProperty, value);}
	    }
	    /// <summary />
	    public System.Int32 BettermentTime
	    {
		    get { return GetProperty(BettermentTimeProperty); }
		    set { SetProperty(BettermentTimeProperty, value);}
	    }
	    /// <summary />
	    public System.Int32 MarginValue
	    {
		    get { return GetProperty(MarginValueProperty); }
		    set { SetProperty(MarginValueProperty, value);}
	    }
	    /// <summary />
	    public System.Decimal SellingPrice
	    {
		    get { return GetProperty(SellingPriceProperty); }
		    set { SetProperty(SellingPriceProperty, value);}
	    }
	    /// <summary />
	    public System.Int64 SaleTaxId
	    {
		    get { return GetProperty(SaleTaxIdProperty); }
		    set { SetProperty(SaleTaxIdProperty, value);}
	    }
	    /// <summary />
	    public System.Decimal SalePercent
	    {
		    get { return GetProperty(SalePercentProperty); }
		    // Percentage rate, not a factor: 8.1 means 8.1 %. Child_Insert sends it as decimal
		    // with precision 4 and scale 2, which holds values up to 99.99.
		    set { SetProperty(SalePercentProperty, value);}
	    }
	    /// <summary />
	    public System.Boolean SaleTaxIsActive
	    {
		    get { return GetProperty(SaleTaxIsActiveProperty); }
		    // When false, SellingPriceWithTax returns SellingPrice unchanged.
		    set { SetProperty(SaleTaxIsActiveProperty, value);}
	    }
        /// <summary />
        public SmallRelayList SellingRelays
        {
            get { return GetProperty(SellingRelaysProperty); }
            set { SetProperty(SellingRelaysProperty, value); }
        }
	    /// <summary />
	    public System.Boolean RelayComplete
	    {
		    get { return GetProperty(RelayCompleteProperty); }
		    set { SetProperty(RelayCompleteProperty, value);}
	    }
	    /// <summary />
	    public System.Boolean PrintPosition
	    {
		    get { return GetProperty(PrintPositionProperty); }
		    set { SetProperty(PrintPositionProperty, value);}
	    }
	    /// <summary />
	    public System.Boolean PrintPositionOnlyPrice
	    {
		    get { return GetProperty(PrintPositionOnlyPriceProperty); }
		    set { SetProperty(PrintPositionOnlyPriceProperty, value);}
	    }
	    /// <summary />
	    public System.String SetupCostDescription
	    {
		    get { return GetProperty(SetupCostDescriptionProperty); }
		    set { SetProperty(SetupCostDescriptionProperty, value);}
	    }
	    /// <summary />
	    public System.Decimal SetupCostEK
	    {
		    get { return GetProperty(SetupCostEKProperty); }
		    // Unlike the price setters, this setter does not round. Child_Insert sends the value
		    // with precision 14 and scale 4, and MarkForCanceling flips its sign.
		    set { SetProperty(SetupCostEKProperty, value);}
	    }
	    /// <summary />
	    public System.Decimal SetupCostVK
	    {
		    get { return GetProperty(SetupCostVKProperty); }
		    // Not rounded by the setter. SetupCostVKWithDiscount applies the selling-price
		    // discount to it, and MarkForCanceling flips its sign.
		    set { SetProperty(SetupCostVKProperty, value);}
	    }
	    /// <summary />
	    public System.Int64 BettermentPositionId
	    {
		    get { return GetProperty(BettermentPositionIdProperty); }
		    // Key used by BettermentPositionObject to look up the position in
		    // BettermentPositionList.
		    set { SetProperty(BettermentPositionIdProperty, value);}
	    }
	    /// <summary />
	    public System.Int64 BettermentDetailsId
	    {
		    get { return GetProperty(BettermentDetailsIdProperty); }
		    // Key used by BettermentDetail to load its record through
		    // BettermentDetails.GetByPrimaryId.
		    set { SetProperty(BettermentDetailsIdProperty, value);}
	    }
	    /// <summary />
	    public System.String RelayEK
	    {
		    get { return GetProperty(RelayEKProperty); }
		    set { SetProperty(RelayEKProperty, value);}
	    }
	    /// <summary />
	    public System.Boolean DoNotPrintIfPriceSummaryOnPosition
	    {
		    get { return GetProperty(DoNotPrintIfPriceSummaryOnPositionProperty); }
		    set { SetProperty(DoNotPrintIfPriceSummaryOnPositionProperty, value);}
	    }
	    /// <summary />
        public Quantity BuyingPriceBaseQuantity
        {
		    get { return GetProperty(BuyingPriceBaseQuantityProperty); }
		    set { SetProperty(BuyingPriceBaseQuantityProperty, value);}
	    }
	    /// <summary />
        public Quantity SellingPriceBaseQuantity
        {
		    get { return GetProperty(SellingPriceBaseQuantityProperty); }
            set { SetProperty(SellingPriceBaseQuantityProperty, value); }
	    }
	    /// <summary />
        public UnitRatio RatioToPosition
        {
		    get { return GetProperty(RatioToPositionProperty); }
		    set { SetProperty(RatioToPositionProperty, value);}
	    }
        /// <summary />
        public Quantity PurchaseOrderBaseQuantity
	    {
		    get { return GetProperty(PurchaseOrderBaseQuantityProperty); }
		    set { SetProperty(PurchaseOrderBaseQuantityProperty, value);}
	    }
  
	    /// <summary />
	    public System.Decimal SupplierCurrencyFactor
	    {
		    get { return GetProperty(SupplierCurrencyFactorProperty); }
		    set { SetProperty(SupplierCurrencyFactorProperty, value);}
	    }
        /// <summary />
        public QuantityTypeEnum BelongsToQuantityType
        {
            get { return GetProperty(BelongsToQuantityTypeProperty); }
            set { SetProperty(BelongsToQuantityTypeProperty, value); }
        }
        /// <summary />
        public int BelongsToResultRoundDigits
        {
            get { return GetProperty(BelongsToResultRoundDigitsProperty); }
            set { SetProperty(BelongsToResultRoundDigitsProperty, value); }
        }
        /// <summary />
        public string SupplierTextArticleName
        {
            get { return GetProperty(SupplierTextArticleNameProperty); }
            set { SetProperty(SupplierTextArticleNameProperty, value); }
        }
        /// <summary />
        public string SupplierTextArticleDescription
        {
            get { return GetProperty(SupplierTextArticleDescriptionProperty); }
            set { SetProperty(SupplierTextArticleDescriptionProperty, value); }
        }
        /// <summary />
        public string SupplierTextPurchaseOrderText
        {
            get { return GetProperty(SupplierTextPurchaseOrderTextProperty); }
            set { SetProperty(SupplierTextPurchaseOrderTextProperty, value); }
        }
        /// <summary />
        public Language SupplierTextLanguage
        {
            get { return GetProperty(SupplierTextLanguageProperty); }
            set { SetProperty(SupplierTextLanguageProperty, value); }
        }
        /// <summary />
        public string CustomerTextArticleName
        {
            get { return GetProperty(CustomerTextArticleNameProperty); }
            set { SetProperty(CustomerTextArticleNameProperty, value); }
        }
        /// <summary />
        public string CustomerTextArticleDescription
        {
            get { return GetProperty(CustomerTextArticleDescriptionProperty); }
            set { SetProperty(CustomerTextArticleDescriptionProperty, value); }
        }
        /// <summary />
        public string SupplierTextInternText
        {
            get { return GetProperty(SupplierTextInternTextProperty); }
            set { SetProperty(SupplierTextInternTextProperty, value); }
        }
        /// <summary />
        public string CustomerTextInternText
        {
            get { return GetProperty(CustomerTextInternTextProperty); }
            set { SetProperty(CustomerTextInternTextProperty, value); }
        }
        /// <summary />
        public string CustomerTextTenderPositionText
        {
            get { return GetProperty(CustomerTextTenderPositionTextProperty); }
            set { SetProperty(CustomerTextTenderPositionTextProperty, value); }
        }
        /// <summary />
        public string CustomerTextPackingListInvoiceText
        {
            get { return GetProperty(CustomerTextPackingListInvoiceTextProperty); }
            set { SetProperty(CustomerTextPackingListInvoiceTextProperty, value); }
        }
        /// <summary />
        public string CustomerTextIndentConfirmationText
        {
            get { return GetProperty(CustomerTextIndentConfirmationTextProperty); }
            set { SetProperty(CustomerTextIndentConfirmationTextProperty, value); }
        }
        /// <summary />
        public Language CustomerTextLanguage
        {
            get { return GetProperty(CustomerTextLanguageProperty); }
            set { SetProperty(CustomerTextLanguageProperty, value); }
        }
        /// <summary />
        public string OwnTextArticleName
        {
            get { return GetProperty(OwnTextArticleNameProperty); }
            set { SetProperty(OwnTextArticleNameProperty, value); }
        }
        /// <summary />
        public string OwnTextArticleDescription
        {
            get { return GetProperty(OwnTextArticleDescriptionProperty); }
            set { SetProperty(OwnTextArticleDescriptionProperty, value); }
        }
        /// <summary />
        public string OwnTextPurchaseOrderText
        {
            get { return GetProperty(OwnTextPurchaseOrderTextProperty); }
            set { SetProperty(OwnTextPurchaseOrderTextProperty, value); }
        }
        /// <summary />
        public string OwnTextInternText
        {
            get { return GetProperty(OwnTextInternTextProperty); }
            set { SetProperty(OwnTextInternTextProperty, value); }
        }
        /// <summary />
        public string OwnTextTenderPositionText
        {
            get { return GetProperty(OwnTextTenderPositionTextProperty); }
            set { SetProperty(OwnTextTenderPositionTextProperty, value); }
        }
        /// <summary />
        public string OwnTextPackingListInvoiceText
        {
            get { return GetProperty(OwnTextPackingListInvoiceTextProperty); }
            set { SetProperty(OwnTextPackingListInvoiceTextProperty, value); }
        }
        /// <summary />
        public string OwnTextIndentConfirmationText
        {
            get { return GetProperty(OwnTextIndentConfirmationTextProperty); }
            set { SetProperty(OwnTextIndentConfirmationTextProperty, value); }
        }
        /// <summary />
        public Language OwnTextLanguage
        {
            get { return GetProperty(OwnTextLanguageProperty); }
            set { SetProperty(OwnTextLanguageProperty, value); }
        }
        #endregion

        /// <summary>
        /// Private so that instances come only through Create or Fetch, which route through the
        /// CSLA child data portal to Child_Create or Child_Fetch.
        /// </summary>
        private CreditNoteBettermentItem()
        { /* require use of factory method */ }

        #region Calculated Properties

        /// <summary>
        /// Verkaufspreis einer Zeile (Mengenabhängig)
        /// </summary>
        public decimal SellingPricePositionTotal
        {
            get
            {
                // Scales the per-base-quantity price to the line's quantity through the Quantity
                // division operator. For example, with quantity and base quantity in the same
                // unit, a position price of 12.50 per 100 pieces and a quantity of 250 pieces give
                // a ratio of 2.5 and a total of 31.25. The value is computed on every read and is
                // never stored.
                return SellingPricePosition*(Quantity/SellingPriceBaseQuantity);
            }
        }

        /// <summary>
        /// Verkaufspreis mit allfälliger MwSt.
        /// </summary>
        public decimal SellingPriceWithTax
        {
            get
            {
                // Starts from SellingPrice, not from the position price or the line total.
                decimal sellingPriceWithTax = SellingPrice;
                if (SaleTaxIsActive)
                {
                    // Adds SalePercent as a percentage of the price. For example, 100 with
                    // SalePercent 8.1 becomes 108.1. When SaleTaxIsActive is false this step is
                    // skipped.
                    sellingPriceWithTax += sellingPriceWithTax*SalePercent/100;
                }
                return sellingPriceWithTax;
            }
        }

        /// <summary>
        /// Beschreibung des Artikels.
        /// </summary>
        /// <value>Der Wert der Bettermentbeschreibung.</value>
        public string ArticleDescription
        {
            // Reads and writes CustomerTextArticleDescription directly, so setting
            // ArticleDescription changes the customer text as well.
            get { return CustomerTextArticleDescription; }
            set { CustomerTextArticleDescription = value; }
        }

        /// <summary>
        /// Bezeichnung des Artikels.
        /// </summary>
        /// <value>Der Wert der Bettermentbezeichnung.</value>
        public string BettermentName
        {
            // Read-only alias of CustomerTextArticleName.
            get { return CustomerTextArticleName; }
        }

        /// <summary>
        /// Zugewiesene Position.
        /// </summary>
        /// <value>Das verknüpfte <see cref="BettermentPosition">Position</see>-Objekt.</value>
        [Bindable(true)]
        public BettermentPosition BettermentPositionObject
        {
            get
            {
                // Loads lazily on first read. BettermentPositionList.GetList(true) is fetched and
                // searched for BettermentPositionId, and the result is cached in
                // _bettermentPositionObject. Later reads return the cached object even if
                // BettermentPositionId has changed in between.
                return _bettermentPositionObject ??
                       (_bettermentPositionObject = TenderManagement.BettermentPositionList.GetList(true).GetItem(BettermentPositionId));
            }
        }
        /// <summary>
        /// Kurzbezeichnung der zugewiesenen Position.
        /// </summary>
        /// <value>Die Kurzbezeichnung der zugewiesenen Position.</value>
        public String PositionName
        {
            get
            {
                BettermentPosition position = BettermentPositionObject;
                // Dereferences the looked-up position directly, so PositionName depends on
                // BettermentPositionObject having found an item for BettermentPositionId.
                return position.ShortShowString;
            }
        }
        /// <summary>
        /// Cache behind BettermentPositionObject. It is filled on first access and never cleared
        /// within this class.
        /// </summary>
        private BettermentPosition _bettermentPositionObject;
        
        /// <summary>
        /// Angebotener Artikel.
        /// </summary>
        /// <value>Der verknüpfte <see cref="BettermentDetails">BettermentDetail</see>-Datensatz.</value>
        public BettermentDetails BettermentDetail
        {
            get {
                // Loads the details record on first access with BettermentDetailsId and caches it
                // in _bettermentDetail. Later changes to BettermentDetailsId do not refresh the
                // cached record.
                return _bettermentDetail ??
                       (_bettermentDetail =
                        BettermentDetails.GetByPrimaryId(BettermentDetailsId));
            }
        }
        /// <summary>
        /// Cache behind BettermentDetail, filled on first access.
        /// </summary>
        private BettermentDetails _bettermentDetail;

        /// <summary>
        /// Verkaufspreis einer Zeile inkl. Rabatt (Mengenabhängig)
        /// </summary>
        public decimal SellingPricePositionWithDiscount
        {
            get 
            {
                // Starts from the quantity-dependent line total, so the discount applies to the
                // whole line rather than to the unit price.
                decimal bettermentSellingPriceWithDiscount = SellingPricePositionTotal;
                if (SellingPriceDiscountType)
                {
                    // Percentage discount. A total of 200 with discount value 10 gives 200 - 200 *
                    // 10 / 100 = 180. A negative value, which the rules allow down to -100, raises
                    // the result instead.
                    bettermentSellingPriceWithDiscount -= bettermentSellingPriceWithDiscount * SellingPriceDiscountValue / 100;
                }
                else
                {
                    // Fixed-amount discount. A total of 200 with discount value 10 gives 190,
                    // whatever the quantity.
                    bettermentSellingPriceWithDiscount -= SellingPriceDiscountValue;
                }
                return bettermentSellingPriceWithDiscount;
            }
        }

        /// <summary>
        /// Verkaufpreis der Setupkosten mit Rabatt
        /// </summary>
        public decimal SetupCostVKWithDiscount
        {
            get 
            {
                // Uses the same discount type and value as the selling price, so a discount set
                // for the line also reduces the setup cost.
                decimal setupCostVKWithDiscount = SetupCostVK;
                if (SellingPriceDiscountType)
                {
                    // Percentage case: setup cost 50 with discount value 10 gives 50 - 5 = 45.
                    setupCostVKWithDiscount -= setupCostVKWithDiscount * SellingPriceDiscountValue/100;
                }
                else
                {
                    // Fixed-amount case: the whole discount value is subtracted from the setup
                    // cost as well. Setup cost 50 with discount value 10 gives 40, so a fixed
                    // discount is taken once from the line and once from the setup cost.
                    setupCostVKWithDiscount -= SellingPriceDiscountValue;
                }
                return setupCostVKWithDiscount;
            }
        }

        /// <summary>
        /// Färbt und Grössenbezeichnung.
        /// </summary>
        public string ColorSizeName
        {
            get
            {
                // Joins the agent colour and size names with " / ", for example "Red / XL".
                // string.Format turns a null name into an empty string, so the separator always
                // appears.
                return string.Format("{0} / {1}", AgentColorName, AgentSizeName);
            }
        }
        #endregion

        #region Validation Rules

        /// <summary>
        /// Add object-specific business rules.
        /// </summary>
        protected override void AddBusinessRules()
        {
            // Registers the base class rules before the price and discount limits are added.
            base.AddBusinessRules();
            
            #region List Prices

            // Lower and upper bounds of ±9999999999.9999 (10 integer digits, 4 decimals) for each
            // list and position price. Because the setters round first, the rules check the
            // already-rounded value.
            BusinessRules.AddRule(new MinValue<decimal>(BuyingPriceListProperty, -9999999999.9999M) { Priority = 0 });
            BusinessRules.AddRule(new MaxValue<decimal>(BuyingPriceListProperty, 9999999999.9999M) { Priority = 0 });
            
            BusinessRules.AddRule(new MinValue<decimal>(BuyingPricePositionProperty, -9999999999.9999M) { Priority = 0 });
            BusinessRules.AddRule(new MaxValue<decimal>(BuyingPricePositionProperty, 9999999999.9999M) { Priority = 0 });
            
            BusinessRules.AddRule(new MinValue<decimal>(SellingPriceListProperty, -9999999999.9999M) { Priority = 0 });
            BusinessRules.AddRule(new MaxValue<decimal>(SellingPriceListProperty, 9999999999.9999M) { Priority = 0 });
            
            BusinessRules.AddRule(new MinValue<decimal>(SellingPricePositionProperty, -9999999999.9999M) { Priority = 0 });
            BusinessRules.AddRule(new MaxValue<decimal>(SellingPricePositionProperty, 9999999999.9999M) { Priority = 0 });

            #endregion

            // Limits the discount value to the inclusive range -100 through 100. The limit holds
            // even when SellingPriceDiscountType is false and the value is a fixed amount.
            BusinessRules.AddRule(new MinValue<decimal>(SellingPriceDiscountValueProperty, -100) { Priority = 0 });
            BusinessRules.AddRule(new MaxValue<decimal>(SellingPriceDiscountValueProperty, 100) { Priority = 0 });
        }

        #endregion


        #region Data Access

        /// <summary>
        /// Called when creating a new object - sets default values
        /// </summary>
        private void Child_Create(InvoiceBetterment invoiceBetterment)
        {
            // BypassPropertyChecks suspends authorization and rule checks for the copy, but the
            // setters still run, so the four price setters and the discount setter round the
            // copied values to 4 decimals.
            using (BypassPropertyChecks)
            {
                // Default values
                CreditNoteBettermentId = Guid.NewGuid();

                // The invoice betterment's id is kept, which ties the credit note line back to the
                // invoice line it was created from.
                InvoiceBettermentId = invoiceBetterment.InvoiceBettermentId;
                ArticleId = invoiceBetterment.ArticleId;
                LinkArticleColorSizeId = invoiceBetterment.LinkArticleColorSizeId;

                SortNumber = invoiceBetterment.SortNumber;
                ArticleNumber = invoiceBetterment.ArticleNumber;
                MyArticleNumber = invoiceBetterment.MyArticleNumber;
                ShowBetterment = invoiceBetterment.ShowBetterment;
                DateInsert = invoiceBetterment.DateInsert;
                SellingPriceBaseQuantity = invoiceBetterment.SellingPriceBaseQuantity;
                BuyingPriceBaseQuantity = invoiceBetterment.BuyingPriceBaseQuantity;

                RatioToPosition = invoiceBetterment.RatioToPosition;

                SelfDefined1 = invoiceBetterment.SelfDefined1;
                SelfDefined2 = invoiceBetterment.SelfDefined2;
                SelfDefined3 = invoiceBetterment.SelfDefined3;
                SelfDefined4 = invoiceBetterment.SelfDefined4;
                SelfDefined5 = invoiceBetterment.SelfDefined5;
                ArticleNotice = invoiceBetterment.ArticleNotice;
                ArticleWarning = invoiceBetterment.ArticleWarning;
                PremiumAllowed = invoiceBetterment.PremiumAllowed;
                DiscountArticle = invoiceBetterment.DiscountArticle;

                ColorId = invoiceBetterment.ColorId;
                SupplierColorName = invoiceBetterment.SupplierColorName;
                AgentColorName = invoiceBetterment.AgentColorName;
                ContactPersonColorName = invoiceBetterment.ContactPersonColorName;

                SizeId = invoiceBetterment.SizeId;
                SupplierSizeName = invoiceBetterment.SupplierSizeName;
                AgentSizeName = invoiceBetterment.AgentSizeName;
                ContactPersonSizeName = invoiceBetterment.ContactPersonSizeName;

                // Copied as is. Callers can recompute it from a new position quantity with
                // SetQuantity.
                Quantity = invoiceBetterment.Quantity;

                // These five assignments go through the rounding setters, so invoice values with
                // more than 4 decimals are rounded here.
                BuyingPriceList = invoiceBetterment.BuyingPriceList;
                BuyingPricePosition = invoiceBetterment.BuyingPricePosition;
                SellingPriceList = invoiceBetterment.SellingPriceList;
                SellingPricePosition = invoiceBetterment.SellingPricePosition;
                SellingPriceDiscountValue = invoiceBetterment.SellingPriceDiscountValue;
                SellingPriceDiscountType = invoiceBetterment.SellingPriceDiscountType;

                SupplierId = invoiceBetterment.SupplierId;
                SupplierName = invoiceBetterment.SupplierName;
                SupplierNameAffex = invoiceBetterment.SupplierNameAffex;
                SupplierCurrencyId = invoiceBetterment.SupplierCurrencyId;
                SupplierCurrencyFactor = invoiceBetterment.SupplierCurrencyFactor;

                BettermentTime = invoiceBetterment.BettermentTime;
                MarginValue = invoiceBetterment.MarginValue;

                SaleTaxId = invoiceBetterment.SaleTaxId;
                SalePercent = invoiceBetterment.SalePercent;
                SaleTaxIsActive = invoiceBetterment.SaleTaxIsActiv;

                // Assigns the invoice betterment's relay list object as given.
                SellingRelays = invoiceBetterment.SellingRelays;
                RelayComplete = invoiceBetterment.RelayComplete;

                PrintPosition = invoiceBetterment.PrintPosition;
                PrintPositionOnlyPrice = invoiceBetterment.PrintPositionOnlyPrice;
                SetupCostDescription = invoiceBetterment.SetupCostDescription;
                SetupCostEK = invoiceBetterment.SetupCostEK;
                SetupCostVK = invoiceBetterment.SetupCostVK;
                // Setting this id does not reset the BettermentPositionObject cache, but the cache
                // is empty on a freshly created object.
                BettermentPositionId = invoiceBetterment.BettermentPositionId;

                BettermentDetailsId = invoiceBetterment.BettermentDetailsId;
                RelayEK = invoiceBetterment.RelayEK;
                DoNotPrintIfPriceSummaryOnPosition = invoiceBetterment.DoNotPrintIfPriceSummaryOnPosition;

                PurchaseOrderBaseQuantity = invoiceBetterment.PurchaseOrderBaseQuantity;
                RatioToPosition = invoiceBetterment.RatioToPosition;

                BelongsToQuantityType = invoiceBetterment.BelongsToQuantityType;
                BelongsToResultRoundDigits = invoiceBetterment.BelongsToResultRoundDigits;
                CustomerTextArticleName = invoiceBetterment.CustomerTextArticleName;
                CustomerTextArticleDescription = invoiceBetterment.CustomerTextArticleDescription;
                CustomerTextInternText = invoiceBetterment.CustomerTextInternText;
                CustomerTextTenderPositionText = invoiceBetterment.CustomerTextTenderPositionText;
                CustomerTextPackingListInvoiceText = invoiceBetterment.CustomerTextPackingListInvoiceText;
                CustomerTextIndentConfirmationText = invoiceBetterment.CustomerTextIndentConfirmationText;
                CustomerTextLanguage = invoiceBetterment.CustomerTextLanguage;
                SupplierTextArticleName = invoiceBetterment.SupplierTextArticleName;
                SupplierTextArticleDescription = invoiceBetterment.SupplierTextArticleDescription;
                SupplierTextInternText = invoiceBetterment.SupplierTextInternText;
                SupplierTextPurchaseOrderText = invoiceBetterment.SupplierTextPurchaseOrderText;
                SupplierTextLanguage = invoiceBetterment.SupplierTextLanguage;
                OwnTextArticleName = invoiceBetterment.OwnTextArticleName;
                OwnTextArticleDescription = invoiceBetterment.OwnTextArticleDescription;
                OwnTextPurchaseOrderText = invoiceBetterment.OwnTextPurchaseOrderText;
                OwnTextInternText = invoiceBetterment.OwnTextInternText;
                OwnTextTenderPositionText = invoiceBetterment.OwnTextTenderPositionText;
                OwnTextPackingListInvoiceText = invoiceBetterment.OwnTextPackingListInvoiceText;
                OwnTextIndentConfirmationText = invoiceBetterment.OwnTextIndentConfirmationText;
                OwnTextLanguage = invoiceBetterment.OwnTextLanguage;
            }
        }

        /// <summary>
        /// Load default values for the CSLA object.
        /// </summary>
        /// <param name="dr">The SafeDataReader.</param>
        private void Child_Fetch(SafeDataReader dr)
        {
            // Reads the row by fixed ordinals, so the query feeding dr must return its columns in
            // exactly this order. Ordinals 48 to 50 are not read. LoadProperty stores values
            // without rules, authorization or the rounding setters.
            LoadProperty(CreditNoteBettermentIdProperty, dr.GetGuid(0));
            LoadProperty(CreditNotePositionIdProperty, dr.GetGuid(1));
            // Unboxes the raw value of ordinal 2 into a nullable Int64, so that column has to be a
            // bigint.
            LoadProperty(InvoiceBettermentIdProperty, (Int64?)dr.GetValue(2));
            LoadProperty(ArticleIdProperty, dr.GetInt64(3));
            LoadProperty(LinkArticleColorSizeIdProperty, dr.GetInt64(4));
            LoadProperty(SortNumberProperty, dr.GetInt32(5));
            LoadProperty(ArticleNumberProperty, dr.GetString(6));
            LoadProperty(MyArticleNumberProperty, dr.GetString(7));
            LoadProperty(ShowBettermentProperty, dr.GetBoolean(8));
            LoadProperty(DateInsertProperty, dr.GetSmartDate(9));
            // Builds the quantity from two adjacent columns: amount at ordinal 10 and unit at
            // ordinal 11.
            LoadProperty(QuantityProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, 10, 11));
            LoadProperty(SellingPriceListProperty, dr.GetDecimal(12));
            LoadProperty(SelfDefined1Property, dr.GetString(13));
            LoadProperty(SelfDefined2Property, dr.GetString(14));
            LoadProperty(SelfDefined3Property, dr.GetString(15));
            LoadProperty(SelfDefined4Property, dr.GetString(16));
            LoadProperty(SelfDefined5Property, dr.GetString(17));
            LoadProperty(ArticleNoticeProperty, dr.GetString(18));
            LoadProperty(ArticleWarningProperty, dr.GetString(19));
            LoadProperty(PremiumAllowedProperty, dr.GetBoolean(20));
            LoadProperty(DiscountArticleProperty, dr.GetBoolean(21));
            LoadProperty(UpdateTimeProperty, dr.GetSmartDate(22));
            LoadProperty(ColorIdProperty, dr.GetInt64(23));
            LoadProperty(SupplierColorNameProperty, dr.GetString(24));
            LoadProperty(AgentColorNameProperty, dr.GetString(25));
            LoadProperty(ContactPersonColorNameProperty, dr.GetString(26));
            LoadProperty(SizeIdProperty, dr.GetInt64(27));
            LoadProperty(SupplierSizeNameProperty, dr.GetString(28));
            LoadProperty(AgentSizeNameProperty, dr.GetString(29));
            LoadProperty(ContactPersonSizeNameProperty, dr.GetString(30));
            LoadProperty(BuyingPriceListProperty, dr.GetDecimal(31));
            LoadProperty(BuyingPricePositionProperty, dr.GetDecimal(32));
            // Buying base quantity from ordinals 33 and 34, read in the middle of the price
            // columns.
            LoadProperty(BuyingPriceBaseQuantityProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, 33, 34));
            LoadProperty(SellingPricePositionProperty, dr.GetDecimal(35));
            LoadProperty(SellingPriceDiscountValueProperty, dr.GetDecimal(36));
            LoadProperty(SellingPriceDiscountTypeProperty, dr.GetBoolean(37));
            LoadProperty(SupplierIdProperty, dr.GetInt64(38));
            LoadProperty(SupplierNameProperty, dr.GetString(39));
            LoadProperty(SupplierNameAffexProperty, dr.GetString(40));
            LoadProperty(SupplierCurrencyIdProperty, dr.GetInt64(41));
            LoadProperty(BettermentTimeProperty, dr.GetInt32(42));
            LoadProperty(MarginValueProperty, dr.GetInt32(43));
            // The row version is kept only in the private field and is not registered as a
            // property.
            _timestamp = (byte[])dr.GetValue(44);
            LoadProperty(SaleTaxIdProperty, dr.GetInt64(45));
            LoadProperty(SalePercentProperty, dr.GetDecimal(46));
            LoadProperty(SaleTaxIsActiveProperty, dr.GetBoolean(47));
	    // Only the raw relay string is read here. The list is built at the end of the method,
	    // because GetRelayList needs SellingPriceBaseQuantity, which is loaded from ordinals 68
	    // and 69 further down.
	    var sellingRelays = dr.GetString(51);
            LoadProperty(RelayCompleteProperty, dr.GetBoolean(52));
            LoadProperty(PrintPositionProperty, dr.GetBoolean(53));
            LoadProperty(PrintPositionOnlyPriceProperty, dr.GetBoolean(54));
            LoadProperty(SetupCostDescriptionProperty, dr.GetString(55));
            LoadProperty(SetupCostEKProperty, dr.GetDecimal(56));
            LoadProperty(SetupCostVKProperty, dr.GetDecimal(57));
            LoadProperty(BettermentPositionIdProperty, dr.GetInt64(58));
            LoadProperty(BettermentDetailsIdProperty, dr.GetInt64(59));
            LoadProperty(RelayEKProperty, dr.GetString(60));
            LoadProperty(DoNotPrintIfPriceSummaryOnPositionProperty, dr.GetBoolean(61));
            // The ratio needs four columns: amount and unit of the numerator and of the
            // denominator.
            LoadProperty(RatioToPositionProperty, QuantitySqlConverter.CreateRatioFromDataReader(dr, 62, 63, 64, 65));
            LoadProperty(PurchaseOrderBaseQuantityProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, 66, 67));
            LoadProperty(SellingPriceBaseQuantityProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, 68, 69));
            LoadProperty(SupplierCurrencyFactorProperty, dr.GetDecimal(70));
            // Enum.Parse is case-sensitive here and throws if the stored name is not a
            // QuantityTypeEnum member, so an unknown value makes the whole fetch fail.
            LoadProperty(BelongsToQuantityTypeProperty, (QuantityTypeEnum)Enum.Parse(typeof(QuantityTypeEnum), dr.GetString(71)));
            LoadProperty(BelongsToResultRoundDigitsProperty, dr.GetInt32(72));

            // The texts go through their setters inside BypassPropertyChecks instead of
            // LoadProperty. The Language values are cast from the stored strings through
            // Language's explicit conversion.
            using (BypassPropertyChecks)
            {
                CustomerTextArticleName = dr.GetString(73);
                CustomerTextArticleDescription = dr.GetString(74);
                CustomerTextInternText = dr.GetString(75);
                CustomerTextTenderPositionText = dr.GetString(76);
                CustomerTextPackingListInvoiceText = dr.GetString(77);
                CustomerTextIndentConfirmationText = dr.GetString(78);
                CustomerTextLanguage = (Language)dr.GetString(79);

                SupplierTextArticleName = dr.GetString(80);
                SupplierTextArticleDescription = dr.GetString(81);
                SupplierTextInternText = dr.GetString(82);
                SupplierTextPurchaseOrderText = dr.GetString(83);
                SupplierTextLanguage = (Language)dr.GetString(84);

                OwnTextArticleName = dr.GetString(85);
                OwnTextArticleDescription = dr.GetString(86);
                OwnTextPurchaseOrderText = dr.GetString(87);
                OwnTextInternText = dr.GetString(88);
                OwnTextTenderPositionText = dr.GetString(89);
                OwnTextPackingListInvoiceText = dr.GetString(90);
                OwnTextIndentConfirmationText = dr.GetString(91);
                OwnTextLanguage = (Language)dr.GetString(92);
            }
	    // Runs last so that SellingPriceBaseQuantity is already loaded when the relay list is
	    // built from the string read earlier.
	    LoadProperty(SellingRelaysProperty, SmallRelayList.GetRelayList(sellingRelays, SellingPriceBaseQuantity));
        }

        /// <summary>
        /// Insert a new CreditNoteBettermentItem object into the database.
        /// </summary>
        private void Child_Insert(CreditNotePositionItem creditNotePositionItem, CreditNote creditNote)
        {
            // Both the connection manager and the command are in using blocks, so they are
            // disposed even if the insert throws.
            using (var ctx = Database.GetConnectionManager())
            {
                using (SqlCommand cmd = ctx.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    // One batch inserts the row and then reads the new TIMESTAMP back into
                    // @NewTimestamp. DateInsert and UpdateTime come from GETDATE() in SQL, not
                    // from the object, so the DateInsert copied in Child_Create is not written.
                    // Every column name in the list must line up with its value in the VALUES
                    // part.
                    cmd.CommandText = @"
INSERT INTO [dbo].[CreditNoteBetterment]
           ([CreditNoteBettermentId]
           ,[CreditNotePositionId]
           ,[InvoiceBettermentId]
           ,[ArticleId]
           ,[LinkArticleColorSizeId]
           ,[SortNumber]
           ,[ArticleNumber]
           ,[MyArticleNumber]
           ,[ShowBetterment]
           ,[DateInsert]
           ,[SelfDefined1]
           ,[SelfDefined2]
           ,[SelfDefined3]
           ,[SelfDefined4]
           ,[SelfDefined5]
           ,[ArticleNotice]
           ,[ArticleWarning]
           ,[PremiumAllowed]
           ,[DiscountArticle]
           ,[UpdateTime]
           ,[ColorId]
           ,[CustomerColorName]
           ,[AgentColorName]
           ,[ContactPersonColorName]
           ,[SizeId]
           ,[CustomerSizeName]
           ,[AgentSizeName]
           ,[ContactPersonSizeName]
           ,[QuantityAmount]
           ,[QuantityUnit]
           ,[BuyingPriceList]
           ,[BuyingPricePosition]
           ,[SellingPriceList]
           ,[SellingPricePosition]
           ,[DiscountValue]
           ,[DiscountType]
           ,[SupplierId]
           ,[SupplierName]
           ,[SupplierNameAffex]
           ,[BettermentTime]
           ,[MarginValue]
           ,[SaleTaxId]
           ,[SalePercent]
           ,[SaleTaxIsActive]
           ,[Relay]
           ,[RelayComplete]
           ,[PrintPosition]
           ,[PrintPositionOnlyPrice]
           ,[SetupCostDescription]
           ,[SetupCostEK]
           ,[SetupCostVK]
           ,[BettermentPositionId]
           ,[BettermentDetailsId]
           ,[RelayEK]
           ,[DoNotPrintIfPriceSummaryOnPosition]
           ,[SellingPriceBaseQuantityAmount]
           ,[SellingPriceBaseQuantityUnit]
           ,[BuyingPriceBaseQuantityAmount]
           ,[BuyingPriceBaseQuantityUnit]
           ,[PurchaseOrderBaseQuantityAmount]
           ,[PurchaseOrderBaseQuantityUnit]
           ,[RatioToPositionNumeratorAmount]
           ,[RatioToPositionNumeratorUnit]
           ,[RatioToPositionDenominatorAmount]
           ,[RatioToPositionDenominatorUnit]
           ,[SupplierCurrencyId]
           ,[SupplierCurrencyFactor]
           ,[BelongsToQuantityTypeName]
           ,[BelongsToResultRoundDigits]
    
			,[SupplierTextArticleName]
			,[SupplierTextArticleDescription]
			,[SupplierTextInternText]
			,[SupplierTextPurchaseOrderText]
			,[SupplierTextLanguage]

			,[CustomerTextArticleName]
			,[CustomerTextArticleDescription]
			,[CustomerTextInternText]
			,[CustomerTextTenderPositionText]
			,[CustomerTextPackingListInvoiceText]
			,[CustomerTextIndentConfirmationText]
			,[CustomerTextLanguage]

			,[OwnTextArticleName]
			,[OwnTextArticleDescription]
			,[OwnTextPurchaseOrderText]
			,[OwnTextInternText]
			,[OwnTextTenderPositionText]
			,[OwnTextPackingListInvoiceText]
			,[OwnTextIndentConfirmationText]
			,[OwnTextLanguage]
)
     VALUES
           (@CreditNoteBettermentId,
           @CreditNotePositionId,
           @InvoiceBettermentId,
           @ArticleId,
           @LinkArticleColorSizeId,
           @SortNumber,
           @ArticleNumber,
           @MyArticleNumber,
           @ShowBetterment,
           GETDATE(),
           @SelfDefined1,
           @SelfDefined2,
           @SelfDefined3,
           @SelfDefined4,
           @SelfDefined5,
           @ArticleNotice,
           @ArticleWarning,
           @PremiumAllowed,
           @DiscountArticle,
           GETDATE(),
           @ColorId,
           @CustomerColorName,
           @AgentColorName,
           @ContactPersonColorName,
           @SizeId,
           @CustomerSizeName,
           @AgentSizeName,
           @ContactPersonSizeName,
           @QuantityAmount,
           @QuantityUnit,
           @BuyingPriceList,
           @BuyingPricePosition,
           @SellingPriceList,
           @SellingPricePosition,
           @DiscountValue,
           @DiscountType,
           @SupplierId,
           @SupplierName,
           @SupplierNameAffex,
           @BettermentTime,
           @MarginValue,
           @SaleTaxId,
           @SalePercent,
           @SaleTaxIsActive,
           @Relay,
           @RelayComplete,
           @PrintPosition,
           @PrintPositionOnlyPrice,
           @SetupCostDescription,
           @SetupCostEK,
           @SetupCostVK,
           @BettermentPositionId,
           @BettermentDetailsId,
           @RelayEK,
           @DoNotPrintIfPriceSummaryOnPosition,
           @SellingPriceBaseQuantityAmount,
           @SellingPriceBaseQuantityUnit,
           @BuyingPriceBaseQuantityAmount,
           @BuyingPriceBaseQuantityUnit,
           @PurchaseOrderBaseQuantityAmount,
           @PurchaseOrderBaseQuantityUnit,
           @RatioToPositionNumeratorAmount,
           @RatioToPositionNumeratorUnit,
           @RatioToPositionDenominatorAmount,
           @RatioToPositionDenominatorUnit,
           @SupplierCurrencyId,
           @SupplierCurrencyFactor,
           @BelongsToQuantityTypeName,
           @BelongsToResultRoundDigits
    
			,@SupplierTextArticleName 
			,@SupplierTextArticleDescription
			,@SupplierTextInternText
			,@SupplierTextPurchaseOrderText
			,@SupplierTextLanguage

			,@CustomerTextArticleName
			,@CustomerTextArticleDescription
			,@CustomerTextInternText
			,@CustomerTextTenderPositionText
			,@CustomerTextPackingListInvoiceText
			,@CustomerTextIndentConfirmationText
			,@CustomerTextLanguage

			,@OwnTextArticleName
			,@OwnTextArticleDescription
			,@OwnTextPurchaseOrderText
			,@OwnTextInternText
			,@OwnTextTenderPositionText
			,@OwnTextPackingListInvoiceText
			,@OwnTextIndentConfirmationText
			,@OwnTextLanguage
)
           
SELECT @NewTimestamp = [CreditNoteBetterment].[TIMESTAMP] FROM [CreditNoteBetterment] WHERE [CreditNoteBetterment].[CreditNoteBettermentId] = @CreditNoteBettermentId";
                    // ReadProperty returns the stored values without authorization checks, which
                    // writing the full row needs.
                    cmd.Parameters.Add("CreditNoteBettermentId", SqlType.UniqueIdentifier).Value = ReadProperty(CreditNoteBettermentIdProperty);
                    // The position id comes from the parent item passed in, not from this object's
                    // CreditNotePositionId property.
                    cmd.Parameters.Add("CreditNotePositionId", SqlType.UniqueIdentifier).Value = creditNotePositionItem.CreditNotePositionId;
                    Int64? invoiceBettermentId = ReadProperty(InvoiceBettermentIdProperty);
                    // A missing invoice betterment id is written as SQL NULL. Boxing the value as
                    // object lets both branches of the conditional share one type.
                    cmd.Parameters.Add("InvoiceBettermentId", SqlType.BigInt).Value = invoiceBettermentId.HasValue ? (object)invoiceBettermentId.Value : DBNull.Value;
                    cmd.Parameters.Add("ArticleId", SqlType.BigInt).Value = ReadProperty(ArticleIdProperty);
                    cmd.Parameters.Add("LinkArticleColorSizeId", SqlType.BigInt).Value = ReadProperty(LinkArticleColorSizeIdProperty);
                    cmd.Parameters.Add("SortNumber", SqlType.Int).Value = ReadProperty(SortNumberProperty);
                    // Both article numbers are sent as VarChar with size 40.
                    cmd.Parameters.Add("ArticleNumber", SqlType.VarChar, 40).Value = ReadProperty(ArticleNumberProperty);
                    cmd.Parameters.Add("MyArticleNumber", SqlType.VarChar, 40).Value = ReadProperty(MyArticleNumberProperty);
                    cmd.Parameters.Add("ShowBetterment", SqlType.Bit).Value = ReadProperty(ShowBettermentProperty);
                    cmd.Parameters.Add("SelfDefined1", SqlType.VarChar).Value = ReadProperty(SelfDefined1Property);
                    cmd.Parameters.Add("SelfDefined2", SqlType.VarChar).Value = ReadProperty(SelfDefined2Property);
                    cmd.Parameters.Add("SelfDefined3", SqlType.VarChar).Value = ReadProperty(SelfDefined3Property);
                    cmd.Parameters.Add("SelfDefined4", SqlType.VarChar).Value = ReadProperty(SelfDefined4Property);
                    cmd.Parameters.Add("SelfDefined5", SqlType.VarChar).Value = ReadProperty(SelfDefined5Property);
                    cmd.Parameters.Add("ArticleNotice", SqlType.VarChar).Value = ReadProperty(ArticleNoticeProperty);
                    cmd.Parameters.Add("ArticleWarning", SqlType.VarChar).Value = ReadProperty(ArticleWarningProperty);
                    cmd.Parameters.Add("PremiumAllowed", SqlType.Bit).Value = ReadProperty(PremiumAllowedProperty);
                    cmd.Parameters.Add("DiscountArticle", SqlType.Bit).Value = ReadProperty(DiscountArticleProperty);
                    cmd.Parameters.Add("ColorId", SqlType.BigInt).Value = ReadProperty(ColorIdProperty);
                    // The CustomerColorName column is filled from SupplierColorName.
                    // CustomerSizeName below is filled from SupplierSizeName the same way.
                    cmd.Parameters.Add("CustomerColorName", SqlType.VarChar).Value = ReadProperty(SupplierColorNameProperty);
                    cmd.Parameters.Add("AgentColorName", SqlType.VarChar).Value = ReadProperty(AgentColorNameProperty);
                    cmd.Parameters.Add("ContactPersonColorName", SqlType.VarChar).Value = ReadProperty(ContactPersonColorNameProperty);
                    cmd.Parameters.Add("SizeId", SqlType.BigInt).Value = ReadProperty(SizeIdProperty);
                    cmd.Parameters.Add("CustomerSizeName", SqlType.VarChar).Value = ReadProperty(SupplierSizeNameProperty);
                    cmd.Parameters.Add("AgentSizeName", SqlType.VarChar).Value = ReadProperty(AgentSizeNameProperty);
                    cmd.Parameters.Add("ContactPersonSizeName", SqlType.VarChar).Value = ReadProperty(ContactPersonSizeNameProperty);

                    // Each price is sent as decimal with precision 16 and scale 4. The 4 decimals
                    // match the rounding done in the property setters.
                    SqlParameter parameter = cmd.Parameters.Add("BuyingPriceList", SqlType.Decimal);
                    parameter.Value = ReadProperty(BuyingPriceListProperty);
                    parameter.Precision = 16;
                    parameter.Scale = 4;
                    parameter = cmd.Parameters.Add("BuyingPricePosition", SqlType.Decimal);
                    parameter.Value = ReadProperty(BuyingPricePositionProperty);
                    parameter.Precision = 16;
                    parameter.Scale = 4;
                    parameter = cmd.Parameters.Add("SellingPriceList", SqlType.Decimal);
                    parameter.Value = ReadProperty(SellingPriceListProperty);
                    parameter.Precision = 16;
                    parameter.Scale = 4;
                    parameter = cmd.Parameters.Add("SellingPricePosition", SqlType.Decimal);
                    parameter.Value = ReadProperty(SellingPricePositionProperty);
                    parameter.Precision = 16;
                    parameter.Scale = 4;
                    parameter = cmd.Parameters.Add("DiscountValue", SqlType.Decimal);
                    parameter.Value = ReadProperty(SellingPriceDiscountValueProperty);
                    parameter.Precision = 16;
                    parameter.Scale = 4;

                    // The discount type flag is stored as a bit. The read-back ordinal 37 is
                    // loaded into SellingPriceDiscountType.
                    cmd.Parameters.Add("DiscountType", SqlType.Bit).Value = ReadProperty(SellingPriceDiscountTypeProperty);
                    cmd.Parameters.Add("SupplierId", SqlType.BigInt).Value = ReadProperty(SupplierIdProperty);
                    // The supplier name and its affex are sent as VarChar with size 80.
                    cmd.Parameters.Add("SupplierName", SqlType.VarChar, 80).Value = ReadProperty(SupplierNameProperty);
                    cmd.Parameters.Add("SupplierNameAffex", SqlType.VarChar, 80).Value = ReadProperty(SupplierNameAffexProperty);
                    cmd.Parameters.Add("BettermentTime", SqlType.Int).Value = ReadProperty(BettermentTimeProperty);
                    cmd.Parameters.Add("MarginValue", SqlType.Int).Value = ReadProperty(MarginValueProperty);
                    cmd.Parameters.Add("SaleTaxId", SqlType.BigInt).Value = ReadProperty(SaleTaxIdProperty);

                    // Precision 4 and scale 2 allow at most 99.99 for the tax rate.
                    parameter = cmd.Parameters.Add("SalePercent", SqlType.Decimal);
                    parameter.Value = ReadProperty(SalePercentProperty);
                    parameter.Precision = 4;
                    parameter.Scale = 2;

                    cmd.Parameters.Add("SaleTaxIsActive", SqlType.Bit).Value = ReadProperty(SaleTaxIsActiveProperty);
                    // GetRelayString is called on the stored list, so SellingRelays must not be
                    // null when the line is inserted.
                    cmd.Parameters.Add("Relay", SqlType.VarChar).Value = ReadProperty(SellingRelaysProperty).GetRelayString();
                    cmd.Parameters.Add("RelayComplete", SqlType.Bit).Value = ReadProperty(RelayCompleteProperty);
                    cmd.Parameters.Add("PrintPosition", SqlType.Bit).Value = ReadProperty(PrintPositionProperty);
                    cmd.Parameters.Add("PrintPositionOnlyPrice", SqlType.Bit).Value = ReadProperty(PrintPositionOnlyPriceProperty);
                    cmd.Parameters.Add("SetupCostDescription", SqlType.VarChar).Value = ReadProperty(SetupCostDescriptionProperty);

                    // Setup costs use precision 14 and scale 4, narrower than the price
                    // parameters. Their setters do not round, so the 4-decimal scale is applied at
                    // the parameter level.
                    parameter = cmd.Parameters.Add("SetupCostEK", SqlType.Decimal);
                    parameter.Value = ReadProperty(SetupCostEKProperty);
                    parameter.Precision = 14;
                    parameter.Scale = 4;
                    parameter = cmd.Parameters.Add("SetupCostVK", SqlType.Decimal);
                    parameter.Value = ReadProperty(SetupCostVKProperty);
                    parameter.Precision = 14;
                    parameter.Scale = 4;

                    cmd.Parameters.Add("BettermentPositionId", SqlType.BigInt).Value = ReadProperty(BettermentPositionIdProperty);
                    cmd.Parameters.Add("BettermentDetailsId", SqlType.BigInt).Value = ReadProperty(BettermentDetailsIdProperty);
                    cmd.Parameters.Add("RelayEK", SqlType.VarChar).Value = ReadProperty(RelayEKProperty);
                    cmd.Parameters.Add("DoNotPrintIfPriceSummaryOnPosition", SqlType.Bit).Value = ReadProperty(DoNotPrintIfPriceSummaryOnPositionProperty);

                    // The remaining values are read through the public getters.
                    // BypassPropertyChecks skips read authorization for them, just as ReadProperty
                    // does above.
                    using (BypassPropertyChecks)
                    {
                        // Each call adds the parameters the SQL expects under the given prefix,
                        // such as @QuantityAmount and @QuantityUnit. For the ratio it adds the
                        // four RatioToPosition numerator and denominator parameters.
                        QuantitySqlConverter.FillCommand(cmd, "BuyingPriceBaseQuantity", BuyingPriceBaseQuantity);
                        QuantitySqlConverter.FillCommand(cmd, "PurchaseOrderBaseQuantity", PurchaseOrderBaseQuantity);
                        QuantitySqlConverter.FillCommand(cmd, "SellingPriceBaseQuantity", SellingPriceBaseQuantity);
                        QuantitySqlConverter.FillCommand(cmd, "Quantity", Quantity);
                        QuantitySqlConverter.FillCommand(cmd, "RatioToPosition", RatioToPosition);

                        cmd.Parameters.Add("SupplierCurrencyId", SqlType.BigInt).Value = SupplierCurrencyId;
                        // The currency factor keeps 6 decimals (precision 16, scale 6), more than
                        // the prices.
                        parameter = cmd.Parameters.Add("SupplierCurrencyFactor", SqlType.Decimal);
                        parameter.Value = SupplierCurrencyFactor;
                        parameter.Precision = 16;
                        parameter.Scale = 6;
                        cmd.Parameters.Add("BelongsToResultRoundDigits", SqlType.Int).Value = BelongsToResultRoundDigits;
                        // The enum value goes into a VarChar of size 20. Child_Fetch parses the
                        // stored name back with Enum.Parse, so the column must hold the member
                        // name.
                        cmd.Parameters.Add("BelongsToQuantityTypeName", SqlType.VarChar, 20).Value = BelongsToQuantityType;
                        cmd.Parameters.Add("CustomerTextArticleName", SqlType.VarChar).Value = CustomerTextArticleName;
                        cmd.Parameters.Add("CustomerTextArticleDescription", SqlType.VarChar).Value = CustomerTextArticleDescription;
                        cmd.Parameters.Add("CustomerTextInternText", SqlType.VarChar).Value = CustomerTextInternText;
                        cmd.Parameters.Add("CustomerTextTenderPositionText", SqlType.VarChar).Value = CustomerTextTenderPositionText;
                        cmd.Parameters.Add("CustomerTextPackingListInvoiceText", SqlType.VarChar).Value = CustomerTextPackingListInvoiceText;
                        cmd.Parameters.Add("CustomerTextIndentConfirmationText", SqlType.VarChar).Value = CustomerTextIndentConfirmationText;
                        // The Language values are passed as parameter values and read back through
                        // a string cast in Child_Fetch.
                        cmd.Parameters.Add("CustomerTextLanguage", SqlType.VarChar).Value = CustomerTextLanguage;
                        cmd.Parameters.Add("SupplierTextArticleName", SqlType.VarChar).Value = SupplierTextArticleName;
                        cmd.Parameters.Add("SupplierTextArticleDescription", SqlType.VarChar).Value = SupplierTextArticleDescription;
                        cmd.Parameters.Add("SupplierTextInternText", SqlType.VarChar).Value = SupplierTextInternText;
                        cmd.Parameters.Add("SupplierTextPurchaseOrderText", SqlType.VarChar).Value = SupplierTextPurchaseOrderText;
                        cmd.Parameters.Add("SupplierTextLanguage", SqlType.VarChar).Value = SupplierTextLanguage;
                        cmd.Parameters.Add("OwnTextArticleName", SqlType.VarChar).Value = OwnTextArticleName;
                        cmd.Parameters.Add("OwnTextArticleDescription", SqlType.VarChar).Value = OwnTextArticleDescription;
                        cmd.Parameters.Add("OwnTextPurchaseOrderText", SqlType.VarChar).Value = OwnTextPurchaseOrderText;
                        cmd.Parameters.Add("OwnTextInternText", SqlType.VarChar).Value = OwnTextInternText;
                        cmd.Parameters.Add("OwnTextTenderPositionText", SqlType.VarChar).Value = OwnTextTenderPositionText;
                        cmd.Parameters.Add("OwnTextPackingListInvoiceText", SqlType.VarChar).Value = OwnTextPackingListInvoiceText;
                        cmd.Parameters.Add("OwnTextIndentConfirmationText", SqlType.VarChar).Value = OwnTextIndentConfirmationText;
                        cmd.Parameters.Add("OwnTextLanguage", SqlType.VarChar).Value = OwnTextLanguage;
                    }

                    // Receives the row's new TIMESTAMP from the SELECT at the end of the batch.
                    // The value is read right after ExecuteNonQuery.
                    cmd.Parameters.Add("NewTimestamp", SqlType.Timestamp).Direction = ParameterDirection.Output;
                    cmd.ExecuteNonQuery();
                    // Replaces any timestamp loaded earlier with the one for the newly inserted
                    // row.
                    _timestamp = (byte[])cmd.Parameters["NewTimestamp"].Value;
                }
            }
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Factory method. Creates a new <see cref="CreditNoteBettermentItem"/> object.
        /// </summary>
        public static CreditNoteBettermentItem Create(InvoiceBetterment invoiceBetterment)
        {
          // CSLA's child data portal creates the instance through the private constructor, marks
          // it as a new child and calls Child_Create with the invoice betterment.
          return DataPortal.CreateChild<CreditNoteBettermentItem>(invoiceBetterment);
        }

        /// <summary>
        /// Factory method. Loads an <see cref="CreditNoteBettermentItem"/> object, based on given parameters.
        /// </summary>
        /// <param name="dr">The SafeDataReader to use.</param>
        public static CreditNoteBettermentItem Fetch(SafeDataReader dr)
        {
		    // CSLA's child data portal calls Child_Fetch, so dr must already be positioned on the
		    // row to load.
		    return DataPortal.FetchChild<CreditNoteBettermentItem>(dr);
        }
        #endregion
        
        /// <summary>
        /// Setzt alle Werte benötigt für einen Storno
        /// </summary>
        public void MarkForCanceling()
        {
            // Flips the sign of both setup costs through their setters, so 50 becomes -50. Calling
            // the method twice flips them back. Prices, quantity and discount keep their sign.
            SetupCostEK = -SetupCostEK;
            SetupCostVK = -SetupCostVK;
            // A fresh primary key lets Child_Insert add a second row instead of clashing with the
            // key of the row this line was loaded from.
            CreditNoteBettermentId = Guid.NewGuid();
            // Marking the object new routes the next save to Child_Insert.
            this.MarkNew();
        }

        /// <summary>
        /// Setzt die Menge für die Berechnung des Betermentpreises
        /// </summary>
        /// <param name="positionQuantity">Menge der Position</param>
        public void SetQuantity(Quantity positionQuantity)
        {
            // Multiplies the position quantity by the line's ratio through the Quantity operator.
            // For example, a ratio of 2 pieces per position piece and a position quantity of 500
            // pieces give 1000 pieces. The result goes through the Quantity setter, so
            // SellingPricePositionTotal follows the new amount.
            Quantity bettermentQuantity = (positionQuantity * RatioToPosition);
            Quantity = bettermentQuantity;
        }
        /// <summary>
        /// Liefert die Artikelgruppen für das Betermentartikel.
        /// </summary>
        /// <returns>Eine ArticleGroupList.</returns>
        public ArticleGroupList GetArticleGroupsFromArticle()
        {
            // Loads the article groups owned by ArticleId on every call. Nothing is cached here.
            return ArticleGroupList.GetListByOwner(ArticleId);
        }
    }
}
