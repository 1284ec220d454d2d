/*
 * Holds one position of a credit note as a CSLA child business object: its article, colour and
 * size, price, tax, quantity, relay and text data, together with child collections of betterments
 * and storage corrections. A position is built in one of three ways. It can be created from an
 * invoice position, which also copies the invoice betterments and takes the delivery country from
 * a Lieferschein or an indent. It can be created from an indent position, or it can be loaded from
 * a data reader row by column ordinal. Both creation paths share CopyCommonData. Child_Insert
 * writes the row with one SQL batch, raises the linked invoice position's AmountOnCreditNotes by
 * SellingPrice, keeps the new row timestamp and then saves the child collections. MarkForCanceling
 * turns an existing position into a new, negated one for a cancelling credit note, and the
 * Quantity setter keeps every betterment's quantity in step with the position.
 */
using System;
using Csla;
using Csla.Data;
using Csla.Core;
using System.Collections.Generic;
using System.Linq;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.DialogModels;
using Beldelin.PromotionalOffice.Library;
using Beldelin.PromotionalOffice.Module.Translator;
using System.Linq.Expressions;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.GutschriftManagement
{
	/// <summary>
	/// CSLA's data portal and undo support serialize business objects, so the class is marked
	/// Serializable. As a DisposableBusinessBase child it is created, fetched and inserted only
	/// through the Child_ methods below, which the data portal calls from the static factories and
	/// from the parent collection's save.
	/// </summary>
	[Serializable()]
    public class CreditNotePositionItem : DisposableBusinessBase<CreditNotePositionItem>, IDiscount
    {

        #region Attributes
        byte[] _timestamp;

        private static readonly PropertyInfo<Quantity> QuantityProperty =
            RegisterProperty<Quantity>(p => p.Quantity);
        /// <summary>
        /// Quantity of the position in its own unit. The sign is checked against the parent credit
        /// note by CheckQuantityPriceRule: it must be negative on a Storno credit note and positive
        /// otherwise. It is also the numerator of SellingPricePositionTotal.
        /// </summary>
        public Quantity Quantity
        {
            get { return GetProperty(QuantityProperty); }
            set
            {
                // The new value is stored first and then pushed into every betterment through
                // SetQuantity, so betterments always follow the position quantity. Reading
                // CreditNoteBetterments here creates an empty collection if none exists yet, in
                // which case the loop does nothing. LoadProperty in Child_Fetch bypasses this
                // setter, so fetched quantities are not propagated.
                SetProperty(QuantityProperty, value);
                foreach (var creditNoteBettermentItem in CreditNoteBetterments)
                    creditNoteBettermentItem.SetQuantity(value);
            }
        }

        /// <summary>
        /// Upper limit for SellingPrice. A null value means no limit, because CheckSellingPriceRule
        /// only reports an error when the limit is set. The indent-based Child_Create sets it to
        /// null explicitly.
        /// </summary>
        private static readonly PropertyInfo<decimal?> SellingPriceMaxProperty =
            RegisterProperty<decimal?>(p => p.SellingPriceMax);
        public decimal? SellingPriceMax
        {
            get { return GetProperty(SellingPriceMaxProperty); }
            set { SetProperty(SellingPriceMaxProperty, value); }
        }

        // Price per position unit
        private static readonly PropertyInfo<decimal> SellingPricePositionProperty =
            RegisterProperty<decimal>(p => p.SellingPricePosition);
        /// <summary>
        /// Price for one SellingPriceBaseQuantity of the article. SellingPricePositionTotal scales
        /// it by Quantity divided by that base quantity.
        /// </summary>
        public decimal SellingPricePosition
        {
            get { return GetProperty(SellingPricePositionProperty); }
            set
            {
                // Rounded to four decimals, matching the scale-4 SQL parameter in Child_Insert.
                // Midpoints move away from zero, so 1.23455 becomes 1.2346 and -1.23455 becomes
                // -1.2346. Values loaded through LoadProperty skip this rounding.
                value = Math.Round(value, 4, MidpointRounding.AwayFromZero);
                SetProperty(SellingPricePositionProperty, value);
            }
        }

        private static readonly PropertyInfo<decimal> SellingPriceProperty =
            RegisterProperty<decimal>(p => p.SellingPrice);
        /// <summary>
        /// Credited amount of the position. CheckSellingPriceRule compares it with SellingPriceMax,
        /// SellingPriceWithTax adds tax to it, and Child_Insert adds it to AmountOnCreditNotes of
        /// the linked invoice position.
        /// </summary>
        public decimal SellingPrice
        {
            get { return GetProperty(SellingPriceProperty); }
            set { SetProperty(SellingPriceProperty, value); }
        }

        private static readonly PropertyInfo<Guid> CreditNotePositionIdProperty =
            RegisterProperty<Guid>(p => p.CreditNotePositionId);
        /// <summary>
        /// Primary key of the row. It is a client-side Guid from Guid.NewGuid in CopyCommonData and
        /// again in MarkForCanceling, and Child_Insert uses it both as the inserted key and to
        /// select the new timestamp.
        /// </summary>
        public Guid CreditNotePositionId
        {
            get { return GetProperty(CreditNotePositionIdProperty); }
            set { SetProperty(CreditNotePositionIdProperty, value); }
        }

        private static readonly PropertyInfo<long> ArticleIdProperty =
            RegisterProperty<long>(p => p.ArticleId);
        /// <summary>
        /// Article reference. The value Int64.MaxValue is treated as a special expense by
        /// IsSpecialExpense, and GetArticleGroupsFromArticle looks up groups by this id.
        /// </summary>
        public long ArticleId
        {
            get { return GetProperty(ArticleIdProperty); }
            set { SetProperty(ArticleIdProperty, value); }
        }

        private static readonly PropertyInfo<long> LinkArticleColorSizeIdProperty =
            RegisterProperty<long>(p => p.LinkArticleColorSizeId);
        public long LinkArticleColorSizeId
        {
            get { return GetProperty(LinkArticleColorSizeIdProperty); }
            set { SetProperty(LinkArticleColorSizeIdProperty, value); }
        }

        private static readonly PropertyInfo<int> SortNumberProperty =
            RegisterProperty<int>(p => p.SortNumber);
        public int SortNumber
        {
            get { return GetProperty(SortNumberProperty); }
            set { SetProperty(SortNumberProperty, value); }
        }

        private static readonly PropertyInfo<string> ArticleNumberProperty =
            RegisterProperty<string>(p => p.ArticleNumber);
        public string ArticleNumber
        {
            get { return GetProperty(ArticleNumberProperty); }
            set { SetProperty(ArticleNumberProperty, value); }
        }

        private static readonly PropertyInfo<string> MyArticleNumberProperty =
         RegisterProperty<string>(p => p.MyArticleNumber);
        public string MyArticleNumber
        {
            get { return GetProperty(MyArticleNumberProperty); }
            set { SetProperty(MyArticleNumberProperty, value); }
        }

        private static readonly PropertyInfo<bool> HaveBettermentProperty =
            RegisterProperty<bool>(p => p.HaveBetterment);
        /// <summary>
        /// Copied from the source position. Child_Insert sends this flag, HaveSubArticle and
        /// ShowBetterment as BigInt parameters.
        /// </summary>
        public bool HaveBetterment
        {
            get { return GetProperty(HaveBettermentProperty); }
            set { SetProperty(HaveBettermentProperty, value); }
        }

        private static readonly PropertyInfo<bool> HaveSubArticleProperty =
            RegisterProperty<bool>(p => p.HaveSubArticle);
        /// <summary>
        /// When true, ArticleType reports a composed article ahead of the expense and production
        /// flags.
        /// </summary>
        public bool HaveSubArticle
        {
            get { return GetProperty(HaveSubArticleProperty); }
            set { SetProperty(HaveSubArticleProperty, value); }
        }

        private static readonly PropertyInfo<bool> ShowBettermentProperty =
            RegisterProperty<bool>(p => p.ShowBetterment);
        public bool ShowBetterment
        {
            get { return GetProperty(ShowBettermentProperty); }
            set { SetProperty(ShowBettermentProperty, value); }
        }

        private static readonly PropertyInfo<SmartDate> DateInsertProperty =
            RegisterProperty<SmartDate>(p => p.DateInsert);
        public SmartDate DateInsert
        {
            get { return GetProperty(DateInsertProperty); }
            set { SetProperty(DateInsertProperty, value); }
        }

        private static readonly PropertyInfo<long> ParentPositionIdProperty =
            RegisterProperty<long>(p => p.ParentPositionId);
        /// <summary>
        /// Stored in and sent to the ParentArticle column. Child_Fetch reads it from column 11.
        /// </summary>
        public long ParentPositionId
        {
            get { return GetProperty(ParentPositionIdProperty); }
            set { SetProperty(ParentPositionIdProperty, value); }
        }

        private static readonly PropertyInfo<decimal> WeightValueProperty =
            RegisterProperty<decimal>(p => p.WeightValue);
        public decimal WeightValue
        {
            get { return GetProperty(WeightValueProperty); }
            set { SetProperty(WeightValueProperty, value); }
        }

        private static readonly PropertyInfo<int> WeightUnitIdProperty =
            RegisterProperty<int>(p => p.WeightUnitId);
        public int WeightUnitId
        {
            get { return GetProperty(WeightUnitIdProperty); }
            set { SetProperty(WeightUnitIdProperty, value); }
        }

        private static readonly PropertyInfo<string> WeightUnitShowProperty =
            RegisterProperty<string>(p => p.WeightUnitShow);
        public string WeightUnitShow
        {
            get { return GetProperty(WeightUnitShowProperty); }
            set { SetProperty(WeightUnitShowProperty, value); }
        }

        private static readonly PropertyInfo<float> WeightUnitFactorProperty =
            RegisterProperty<float>(p => p.WeightUnitFactor);
        public float WeightUnitFactor
        {
            get { return GetProperty(WeightUnitFactorProperty); }
            set { SetProperty(WeightUnitFactorProperty, value); }
        }

        private static readonly PropertyInfo<string> SelfDefined1Property =
            RegisterProperty<string>(p => p.SelfDefined1);
        public string SelfDefined1
        {
            get { return GetProperty(SelfDefined1Property); }
            set { SetProperty(SelfDefined1Property, value); }
        }

        private static readonly PropertyInfo<string> SelfDefined2Property =
            RegisterProperty<string>(p => p.SelfDefined2);
        public string SelfDefined2
        {
            get { return GetProperty(SelfDefined2Property); }
            set { SetProperty(SelfDefined2Property, value); }
        }

        private static readonly PropertyInfo<string> SelfDefined3Property =
            RegisterProperty<string>(p => p.SelfDefined3);
        public string SelfDefined3
        {
            get { return GetProperty(SelfDefined3Property); }
            set { SetProperty(SelfDefined3Property, value); }
        }

        private static readonly PropertyInfo<string> SelfDefined4Property =
            RegisterProperty<string>(p => p.SelfDefined4);
        public string SelfDefined4
        {
            get { return GetProperty(SelfDefined4Property); }
            set { SetProperty(SelfDefined4Property, value); }
        }

        private static readonly PropertyInfo<string> SelfDefined5Property =
          RegisterProperty<string>(p => p.SelfDefined5);
        public string SelfDefined5
        {
            get { return GetProperty(SelfDefined5Property); }
            set { SetProperty(SelfDefined5Property, value); }
        }

        private static readonly PropertyInfo<string> ArticleNoticeProperty =
            RegisterProperty<string>(p => p.ArticleNotice);
        public string ArticleNotice
        {
            get { return GetProperty(ArticleNoticeProperty); }
            set { SetProperty(ArticleNoticeProperty, value); }
        }

        private static readonly PropertyInfo<string> ArticleWarningProperty =
          RegisterProperty<string>(p => p.ArticleWarning);
        public string ArticleWarning
        {
            get { return GetProperty(ArticleWarningProperty); }
            set { SetProperty(ArticleWarningProperty, value); }
        }

        private static readonly PropertyInfo<bool> PremiumAllowedProperty =
            RegisterProperty<bool>(p => p.PremiumAllowed);
        public bool PremiumAllowed
        {
            get { return GetProperty(PremiumAllowedProperty); }
            set { SetProperty(PremiumAllowedProperty, value); }
        }

        private static readonly PropertyInfo<bool> DiscountArticleProperty =
            RegisterProperty<bool>(p => p.DiscountArticle);
        public bool DiscountArticle
        {
            get { return GetProperty(DiscountArticleProperty); }
            set { SetProperty(DiscountArticleProperty, value); }
        }

        private static readonly PropertyInfo<SmartDate> UpdateTimeProperty =
            RegisterProperty<SmartDate>(p => p.UpdateTime);
        public SmartDate UpdateTime
        {
            get { return GetProperty(UpdateTimeProperty); }
            set { SetProperty(UpdateTimeProperty, value); }
        }

        private static readonly PropertyInfo<long> ColorIdProperty =
            RegisterProperty<long>(p => p.ColorId);
        public long ColorId
        {
            get { return GetProperty(ColorIdProperty); }
            set { SetProperty(ColorIdProperty, value); }
        }

        private static readonly PropertyInfo<string> SupplierColorNameProperty =
           RegisterProperty<string>(p => p.SupplierColorName);
        public string SupplierColorName
        {
            get { return GetProperty(SupplierColorNameProperty); }
            set { SetProperty(SupplierColorNameProperty, value); }
        }

        private static readonly PropertyInfo<string> AgentColorNameProperty =
            RegisterProperty<string>(p => p.AgentColorName);
        public string AgentColorName
        {
            get { return GetProperty(AgentColorNameProperty); }
            set { SetProperty(AgentColorNameProperty, value); }
        }

        private static readonly PropertyInfo<string> ContactPersonColorNameProperty =
           RegisterProperty<string>(p => p.ContactPersonColorName);
        public string ContactPersonColorName
        {
            get { return GetProperty(ContactPersonColorNameProperty); }
            set { SetProperty(ContactPersonColorNameProperty, value); }
        }

        private static readonly PropertyInfo<long> SizeIdProperty =
            RegisterProperty<long>(p => p.SizeId);
        public long SizeId
        {
            get { return GetProperty(SizeIdProperty); }
            set { SetProperty(SizeIdProperty, value); }
        }

        private static readonly PropertyInfo<string> SupplierSizeNameProperty =
            RegisterProperty<string>(p => p.SupplierSizeName);
        public string SupplierSizeName
        {
            get { return GetProperty(SupplierSizeNameProperty); }
            set { SetProperty(SupplierSizeNameProperty, value); }
        }

        private static readonly PropertyInfo<string> AgentSizeNameProperty =
            RegisterProperty<string>(p => p.AgentSizeName);
        public string AgentSizeName
        {
            get { return GetProperty(AgentSizeNameProperty); }
            set { SetProperty(AgentSizeNameProperty, value); }
        }

        private static readonly PropertyInfo<string> ContactPersonSizeNameProperty =
            RegisterProperty<string>(p => p.ContactPersonSizeName);
        public string ContactPersonSizeName
        {
            get { return GetProperty(ContactPersonSizeNameProperty); }
            set { SetProperty(ContactPersonSizeNameProperty, value); }
        }

        private static readonly PropertyInfo<bool> AbsoluteProperty =
            RegisterProperty<bool>(p => p.Absolute);
        public bool Absolute
        {
            get { return GetProperty(AbsoluteProperty); }
            set { SetProperty(AbsoluteProperty, value); }
        }

        private static readonly PropertyInfo<decimal> BuyingPriceListProperty =
            RegisterProperty<decimal>(p => p.BuyingPriceList);
        /// <summary>
        /// Rounded to four decimals away from zero, like the other list and position prices, to fit
        /// the decimal(16,4) parameter used in Child_Insert.
        /// </summary>
        public decimal BuyingPriceList
        {
            get { return GetProperty(BuyingPriceListProperty); }
            set
            {
                value = Math.Round(value, 4, MidpointRounding.AwayFromZero);
                SetProperty(BuyingPriceListProperty, value);
            }
        }

        private static readonly PropertyInfo<decimal> BuyingPricePositionProperty =
            RegisterProperty<decimal>(p => p.BuyingPricePosition);
        /// <summary>
        /// Buying price per BuyingPriceBaseQuantity, rounded to four decimals on every set,
        /// including the copy in CopyCommonData.
        /// </summary>
        public decimal BuyingPricePosition
        {
            get { return GetProperty(BuyingPricePositionProperty); }
            set
            {
                value = Math.Round(value, 4, MidpointRounding.AwayFromZero);
                SetProperty(BuyingPricePositionProperty, value);
            }
        }

        private static readonly PropertyInfo<decimal> SellingPriceListProperty =
            RegisterProperty<decimal>(p => p.SellingPriceList);
        /// <summary>
        /// Selling list price, rounded to four decimals on set. AddBusinessRules limits it to plus
        /// or minus 999999999999.9999.
        /// </summary>
        public decimal SellingPriceList
        {
            get { return GetProperty(SellingPriceListProperty); }
            set
            {
                value = Math.Round(value, 4, MidpointRounding.AwayFromZero);
                SetProperty(SellingPriceListProperty, value);
            }
        }

        private static readonly PropertyInfo<decimal> SellingPriceDiscountValueProperty =
            RegisterProperty<decimal>(p => p.SellingPriceDiscountValue);
        /// <summary>
        /// Discount amount used by SellingPricePositionWithDiscount. It is read as a percentage
        /// when SellingPriceDiscountType is true and as an absolute amount otherwise. The rules
        /// keep it within -100 to 100 in both cases, and the setter rounds it to four decimals.
        /// </summary>
        public decimal SellingPriceDiscountValue
        {
            get { return GetProperty(SellingPriceDiscountValueProperty); }
            set
            {
                value = Math.Round(value, 4, MidpointRounding.AwayFromZero);
                SetProperty(SellingPriceDiscountValueProperty, value);
            }
        }

        private static readonly PropertyInfo<bool> SellingPriceDiscountTypeProperty =
            RegisterProperty<bool>(p => p.SellingPriceDiscountType);
        /// <summary>
        /// True means SellingPriceDiscountValue is a percentage of the position total; false means
        /// it is subtracted as a fixed amount. It is persisted in the DiscountType column.
        /// </summary>
        public bool SellingPriceDiscountType
        {
            get { return GetProperty(SellingPriceDiscountTypeProperty); }
            set { SetProperty(SellingPriceDiscountTypeProperty, value); }
        }

        private static readonly PropertyInfo<long> SupplierIdProperty =
            RegisterProperty<long>(p => p.SupplierId);
        public long SupplierId
        {
            get { return GetProperty(SupplierIdProperty); }
            set { SetProperty(SupplierIdProperty, value); }
        }

        private static readonly PropertyInfo<string> SupplierNameProperty =
            RegisterProperty<string>(p => p.SupplierName);
        public string SupplierName
        {
            get { return GetProperty(SupplierNameProperty); }
            set { SetProperty(SupplierNameProperty, value); }
        }

        private static readonly PropertyInfo<string> SupplierNameAffexProperty =
            RegisterProperty<string>(p => p.SupplierNameAffex);

        public string SupplierNameAffex
        {
            get { return GetProperty(SupplierNameAffexProperty); }
            set { SetProperty(SupplierNameAffexProperty, value); }
        }

        private static readonly PropertyInfo<long> SupplierCurrencyIdProperty =
           RegisterProperty<long>(p => p.SupplierCurrencyId);
        public long SupplierCurrencyId
        {
            get { return GetProperty(SupplierCurrencyIdProperty); }
            set { SetProperty(SupplierCurrencyIdProperty, value); }
        }

        private static readonly PropertyInfo<int> MarginValueProperty =
            RegisterProperty<int>(p => p.MarginValue);

        public int MarginValue
        {
            get { return GetProperty(MarginValueProperty); }
            set { SetProperty(MarginValueProperty, value); }
        }

        private static readonly PropertyInfo<long> SaleTaxIdProperty =
            RegisterProperty<long>(p => p.SaleTaxId);
        public long SaleTaxId
        {
            get { return GetProperty(SaleTaxIdProperty); }
            set { SetProperty(SaleTaxIdProperty, value); }
        }

        private static readonly PropertyInfo<decimal> SalePercentProperty =
            RegisterProperty<decimal>(p => p.SalePercent);
        /// <summary>
        /// Tax rate in percent, applied by SellingPriceWithTax only while SaleTaxIsActive is true.
        /// Child_Insert sends it as decimal(4,2), so at most two integer digits such as 19.00 fit.
        /// </summary>
        public decimal SalePercent
        {
            get { return GetProperty(SalePercentProperty); }
            set { SetProperty(SalePercentProperty, value); }
        }

        private static readonly PropertyInfo<bool> SaleTaxIsActiveProperty =
            RegisterProperty<bool>(p => p.SaleTaxIsActive);
        /// <summary>
        /// Turns the tax addition in SellingPriceWithTax on or off. Positions created from an
        /// indent always start with true, and positions created from an invoice take the invoice
        /// position's value.
        /// </summary>
        public bool SaleTaxIsActive
        {
            get { return GetProperty(SaleTaxIsActiveProperty); }
            set { SetProperty(SaleTaxIsActiveProperty, value); }
        }


        private static readonly PropertyInfo<SmallRelayList> SellingRelaysProperty =
          RegisterProperty<SmallRelayList>(p => p.SellingRelays);
        /// <summary>
        /// Selling relay list. Child_Fetch builds it from the relay string in column 57 together
        /// with SellingPriceBaseQuantity, and Child_Insert writes it back as a string through
        /// GetRelayString into the Relay column.
        /// </summary>
        public SmallRelayList SellingRelays
        {
            get { return GetProperty(SellingRelaysProperty); }
            set { SetProperty(SellingRelaysProperty, value); }
        }

        private static readonly PropertyInfo<bool> RelayCompleteProperty =
            RegisterProperty<bool>(p => p.RelayComplete);
        public bool RelayComplete
        {
            get { return GetProperty(RelayCompleteProperty); }
            set { SetProperty(RelayCompleteProperty, value); }
        }

        private static readonly PropertyInfo<PODate> EarlyDeliveryDateProperty =
            RegisterProperty<PODate>(p => p.EarlyDeliveryDate);
        public PODate EarlyDeliveryDate
        {
            get { return GetProperty(EarlyDeliveryDateProperty); }
            set { SetProperty(EarlyDeliveryDateProperty, value); }
        }

        private static readonly PropertyInfo<PODate> LatestDeliveryDateProperty =
            RegisterProperty<PODate>(p => p.LatestDeliveryDate);
        public PODate LatestDeliveryDate
        {
            get { return GetProperty(LatestDeliveryDateProperty); }
            set { SetProperty(LatestDeliveryDateProperty, value); }
        }

        private static readonly PropertyInfo<bool> PrintPositionProperty =
            RegisterProperty<bool>(p => p.PrintPosition);
        public bool PrintPosition
        {
            get { return GetProperty(PrintPositionProperty); }
            set { SetProperty(PrintPositionProperty, value); }
        }

        private static readonly PropertyInfo<bool> PrintPositionOnlyPriceProperty =
            RegisterProperty<bool>(p => p.PrintPositionOnlyPrice);
        public bool PrintPositionOnlyPrice
        {
            get { return GetProperty(PrintPositionOnlyPriceProperty); }
            set { SetProperty(PrintPositionOnlyPriceProperty, value); }
        }


        private static readonly PropertyInfo<long> HandleLacsProperty =
            RegisterProperty<long>(p => p.HandleLacs);
        public long HandleLacs
        {
            get { return GetProperty(HandleLacsProperty); }
            set { SetProperty(HandleLacsProperty, value); }
        }

        private static readonly PropertyInfo<bool> DirectDispatchProperty =
            RegisterProperty<bool>(p => p.DirectDispatch);
        public bool DirectDispatch
        {
            get { return GetProperty(DirectDispatchProperty); }
            set { SetProperty(DirectDispatchProperty, value); }
        }

        private static readonly PropertyInfo<long> IndentPositionIdProperty =
            RegisterProperty<long>(p => p.IndentPositionId);

        public long IndentPositionId
        {
            get { return GetProperty(IndentPositionIdProperty); }
            set { SetProperty(IndentPositionIdProperty, value); }
        }

        private static readonly PropertyInfo<long> LieferscheinPositionIdProperty =
            RegisterProperty<long>(p => p.LieferscheinPositionId);
        /// <summary>
        /// Non-zero when the source invoice position came from a Lieferschein. The invoice-based
        /// Child_Create then takes DeliveryCountryId from that Lieferschein instead of from the
        /// indent.
        /// </summary>
        public long LieferscheinPositionId
        {
            get { return GetProperty(LieferscheinPositionIdProperty); }
            set { SetProperty(LieferscheinPositionIdProperty, value); }
        }

        private static readonly PropertyInfo<bool> IsExpenseProperty =
            RegisterProperty<bool>(p => p.IsExpense);
        public bool IsExpense
        {
            get { return GetProperty(IsExpenseProperty); }
            set { SetProperty(IsExpenseProperty, value); }
        }

        private static readonly PropertyInfo<bool> CustomerToAppointProperty =
            RegisterProperty<bool>(p => p.CustomerToAppoint);
        public bool CustomerToAppoint
        {
            get { return GetProperty(CustomerToAppointProperty); }
            set { SetProperty(CustomerToAppointProperty, value); }
        }

        private static readonly PropertyInfo<bool> ToHoldOutForCustomerProperty =
            RegisterProperty<bool>(p => p.ToHoldOutForCustomer);
        public bool ToHoldOutForCustomer
        {
            get { return GetProperty(ToHoldOutForCustomerProperty); }
            set { SetProperty(ToHoldOutForCustomerProperty, value); }
        }

        private static readonly PropertyInfo<bool> IsTempProperty =
            RegisterProperty<bool>(p => p.IsTemp);
        public bool IsTemp
        {
            get { return GetProperty(IsTempProperty); }
            set { SetProperty(IsTempProperty, value); }
        }

        private static readonly PropertyInfo<SmallRelayList> BuyingRelaysProperty =
          RegisterProperty<SmallRelayList>(p => p.BuyingRelays);
        /// <summary>
        /// Buying relay list. It is persisted as a string in the RelayEK column and rebuilt in
        /// Child_Fetch from column 71 with BuyingPriceBaseQuantity.
        /// </summary>
        public SmallRelayList BuyingRelays
        {
            get { return GetProperty(BuyingRelaysProperty); }
            set { SetProperty(BuyingRelaysProperty, value); }
        }

        private static readonly PropertyInfo<Quantity> PackageExpenseUnitProperty =
            RegisterProperty<Quantity>(p => p.PackageExpenseUnit);

        public Quantity PackageExpenseUnit
        {
            get { return GetProperty(PackageExpenseUnitProperty); }
            set { SetProperty(PackageExpenseUnitProperty, value); }
        }

        private static readonly PropertyInfo<bool> PrintBettermentPriceSummaryProperty =
            RegisterProperty<bool>(p => p.PrintBettermentPriceSummary);
        public bool PrintBettermentPriceSummary
        {
            get { return GetProperty(PrintBettermentPriceSummaryProperty); }
            set { SetProperty(PrintBettermentPriceSummaryProperty, value); }
        }

        private static readonly PropertyInfo<bool> SaleTaxFreeProperty =
            RegisterProperty<bool>(p => p.SaleTaxFree);
        public bool SaleTaxFree
        {
            get { return GetProperty(SaleTaxFreeProperty); }
            set { SetProperty(SaleTaxFreeProperty, value); }
        }

        private static readonly PropertyInfo<bool> IsProductionArticleProperty =
            RegisterProperty<bool>(p => p.IsProductionArticle);
        /// <summary>
        /// marks the position as Productionposition. Those will be exluded in LS printing.
        /// </summary>
        public bool IsProductionArticle
        {
            get { return GetProperty(IsProductionArticleProperty); }
            set { SetProperty(IsProductionArticleProperty, value); }
        }

        private static readonly PropertyInfo<QuantityTypeEnum> BelongsToQuantityTypeProperty =
            RegisterProperty<QuantityTypeEnum>(p => p.BelongsToQuantityType);
        /// <summary>
        /// Selects how GetChildQuantityForParentQuantity derives a child quantity. Unique uses the
        /// numerator unchanged, and any other value is computed from the numerator, denominator and
        /// rounding digits. It is stored by name and parsed back with Enum.Parse in Child_Fetch.
        /// </summary>
        public QuantityTypeEnum BelongsToQuantityType
        {
            get { return GetProperty(BelongsToQuantityTypeProperty); }
            set { SetProperty(BelongsToQuantityTypeProperty, value); }
        }

        private static readonly PropertyInfo<long> BelongsToPositionProperty =
            RegisterProperty<long>(p => p.BelongsToPosition);
        public long BelongsToPosition
        {
            get { return GetProperty(BelongsToPositionProperty); }
            set { SetProperty(BelongsToPositionProperty, value); }
        }

        private static readonly PropertyInfo<decimal?> StockPriceProperty =
            RegisterProperty<decimal?>(p => p.StockPrice);
        /// <summary>
        /// Optional stock price. Null is written to the database as DBNull, and a database NULL is
        /// read back as null.
        /// </summary>
        public decimal? StockPrice
        {
            get { return GetProperty(StockPriceProperty); }
            set { SetProperty(StockPriceProperty, value); }
        }

        private static readonly PropertyInfo<bool> IsStockArticleProperty =
            RegisterProperty<bool>(p => p.IsStockArticle);
        /// <summary>
        /// The database keeps the opposite flag in StockType. Child_Fetch negates column 81 and
        /// Child_Insert negates the value before writing, so both directions must change together.
        /// </summary>
        public bool IsStockArticle
        {
            get { return GetProperty(IsStockArticleProperty); }
            set { SetProperty(IsStockArticleProperty, value); }
        }

        private static readonly PropertyInfo<CreditNoteBettermentCollection> CreditNoteBettermentsProperty =
            RegisterProperty<CreditNoteBettermentCollection>(p => p.CreditNoteBetterments, RelationshipTypes.Child);
        /// <summary>
        /// Child collection of betterments. The getter creates an empty collection on first access
        /// if no collection has been loaded, so it never returns null. The invoice-based
        /// Child_Create replaces it with betterments built from the invoice position, and
        /// FieldManager.UpdateChildren in Child_Insert saves it.
        /// </summary>
        public CreditNoteBettermentCollection CreditNoteBetterments
        {
            get
            {
                if (!FieldManager.FieldExists(CreditNoteBettermentsProperty))
                    LoadProperty(CreditNoteBettermentsProperty, CreditNoteBettermentCollection.CreateNew());
                return GetProperty(CreditNoteBettermentsProperty);
            }
        }

        private static readonly PropertyInfo<long?> InvoicePositionIdProperty =
            RegisterProperty<long?>(p => p.InvoicePositionId);
        /// <summary>
        /// Link to the invoice position being credited. When it is not null, the insert batch
        /// raises that invoice position's AmountOnCreditNotes by SellingPrice. A null value skips
        /// that update and is written as DBNull.
        /// </summary>
        public long? InvoicePositionId
        {
            get { return GetProperty(InvoicePositionIdProperty); }
            set { SetProperty(InvoicePositionIdProperty, value); }
        }

        private static readonly PropertyInfo<long?> RootIdProperty =
            RegisterProperty<long?>(p => p.RootId);
        public long? RootId
        {
            get { return GetProperty(RootIdProperty); }
            set { SetProperty(RootIdProperty, value); }
        }

        private static readonly PropertyInfo<CreditNoteStorageCorrectionCollection> StorageCorrectionsProperty =
            RegisterProperty<CreditNoteStorageCorrectionCollection>(p => p.StorageCorrections, RelationshipTypes.Child);
        /// <summary>
        /// Child collection of storage corrections, created empty on first access when nothing was
        /// loaded. MarkForCanceling cascades to each item, and Child_Insert saves the collection
        /// through UpdateChildren.
        /// </summary>
        public CreditNoteStorageCorrectionCollection StorageCorrections
        {
            get
            {
                if (!FieldManager.FieldExists(StorageCorrectionsProperty))
                    LoadProperty(StorageCorrectionsProperty, CreditNoteStorageCorrectionCollection.CreateNew());
                return GetProperty(StorageCorrectionsProperty);
            }
        }

        private static readonly PropertyInfo<int?> ArticleCountryOfOriginIdProperty =
            RegisterProperty<int?>(p => p.ArticleCountryOfOriginId);
        public int? ArticleCountryOfOriginId
        {
            get { return GetProperty(ArticleCountryOfOriginIdProperty); }
            set { SetProperty(ArticleCountryOfOriginIdProperty, value); }
        }

        private static readonly PropertyInfo<int> DeliveryCountryIdProperty =
            RegisterProperty<int>(p => p.DeliveryCountryId);
        /// <summary>
        /// Country of the dispatch address. The invoice-based Child_Create sets it from the
        /// Lieferschein or the indent; the indent-based Child_Create does not set it.
        /// </summary>
        public int DeliveryCountryId
        {
            get { return GetProperty(DeliveryCountryIdProperty); }
            set { SetProperty(DeliveryCountryIdProperty, value); }
        }

        private static readonly PropertyInfo<long?> InvoiceNumberProperty =
            RegisterProperty<long?>(p => p.InvoiceNumber);

        public long? InvoiceNumber
        {
            get { return GetProperty(InvoiceNumberProperty); }
            set { SetProperty(InvoiceNumberProperty, value); }
        }

        private static readonly PropertyInfo<Quantity> QuantityRedeliverableMaxProperty =
            RegisterProperty<Quantity>(p => p.QuantityRedeliverableMax);
        public Quantity QuantityRedeliverableMax
        {
            get { return GetProperty(QuantityRedeliverableMaxProperty); }
            set { SetProperty(QuantityRedeliverableMaxProperty, value); }
        }

        private static readonly PropertyInfo<string> JobReferenceProperty =
            RegisterProperty<string>(p => p.JobReference);
        public string JobReference
        {
            get { return GetProperty(JobReferenceProperty); }
            set { SetProperty(JobReferenceProperty, value); }
        }

        private static readonly PropertyInfo<string> DeliveryNoticeProperty =
            RegisterProperty<string>(p => p.DeliveryNotice);
        public string DeliveryNotice
        {
            get { return GetProperty(DeliveryNoticeProperty); }
            set { SetProperty(DeliveryNoticeProperty, value); }
        }

        private static readonly PropertyInfo<string> ContactNoticeProperty =
            RegisterProperty<string>(p => p.ContactNotice);
        public string ContactNotice
        {
            get { return GetProperty(ContactNoticeProperty); }
            set { SetProperty(ContactNoticeProperty, value); }
        }
        
        private static readonly PropertyInfo<Quantity> BuyingPriceBaseQuantityProperty =
            RegisterProperty<Quantity>(p => p.BuyingPriceBaseQuantity);
        public Quantity BuyingPriceBaseQuantity
        {
            get { return GetProperty(BuyingPriceBaseQuantityProperty); }
            set { SetProperty(BuyingPriceBaseQuantityProperty, value); }
        }

        private static readonly PropertyInfo<Quantity> SellingPriceBaseQuantityProperty =
            RegisterProperty<Quantity>(p => p.SellingPriceBaseQuantity);
        public Quantity SellingPriceBaseQuantity
        {
            get { return GetProperty(SellingPriceBaseQuantityProperty); }
            set { SetProperty(SellingPriceBaseQuantityProperty, value); }
        }

        protected static readonly PropertyInfo<Quantity> PurchaseOrderBaseQuantityProperty =
            RegisterProperty<Quantity>(p => p.PurchaseOrderBaseQuantity);

        public Quantity PurchaseOrderBaseQuantity
        {
            get { return GetProperty(PurchaseOrderBaseQuantityProperty); }
            set { SetProperty(PurchaseOrderBaseQuantityProperty, value); }
        }
        private static readonly PropertyInfo<Quantity> BelongsToQuantityNumeratorProperty =
            RegisterProperty<Quantity>(p => p.BelongsToQuantityNumerator);
        /// <summary>
        /// Numerator of the ratio that links this position's quantity to the position it belongs
        /// to. For the Unique type it is used as the child quantity unchanged.
        /// </summary>
        public Quantity BelongsToQuantityNumerator
        {
            get => GetProperty(BelongsToQuantityNumeratorProperty);
            set => SetProperty(BelongsToQuantityNumeratorProperty, value);
        }

        private static readonly PropertyInfo<Quantity> BelongsToQuantityDenominatorProperty =
            RegisterProperty<Quantity>(p => p.BelongsToQuantityDenominator);
        public Quantity BelongsToQuantityDenominator
        {
            get => GetProperty(BelongsToQuantityDenominatorProperty);
            set => SetProperty(BelongsToQuantityDenominatorProperty, value);
        }

        private static readonly PropertyInfo<int> BelongsToResultRoundDigitsProperty =
            RegisterProperty<int>(p => p.BelongsToResultRoundDigits);
        /// <summary>
        /// Number of digits passed to the rounding of a computed child quantity in
        /// GetChildQuantityForParentQuantity.
        /// </summary>
        public int BelongsToResultRoundDigits
        {
            get { return GetProperty(BelongsToResultRoundDigitsProperty); }
            set { SetProperty(BelongsToResultRoundDigitsProperty, value); }
        }

        private static readonly PropertyInfo<decimal> SupplierCurrencyFactorProperty =
            RegisterProperty<decimal>(p => p.SupplierCurrencyFactor);
        /// <summary>
        /// Exchange factor for the supplier currency, sent with scale 6 (decimal(16,6)) in
        /// Child_Insert. That is more fractional digits than the prices have.
        /// </summary>
        public decimal SupplierCurrencyFactor
        {
          get { return GetProperty(SupplierCurrencyFactorProperty); }
          set { SetProperty(SupplierCurrencyFactorProperty, value); }
        }

        private static readonly PropertyInfo<long?> IndentAdministrativeUserIdProperty =
            RegisterProperty<long?>(p => p.IndentAdministrativeUserId);
        public long? IndentAdministrativeUserId
        {
            get { return GetProperty(IndentAdministrativeUserIdProperty); }
            set { SetProperty(IndentAdministrativeUserIdProperty, value); }
        }

        #region Supplier Text

        private static readonly PropertyInfo<string> SupplierTextArticleNameProperty =
            RegisterProperty<string>(p => p.SupplierTextArticleName);
        public string SupplierTextArticleName
        {
            get { return GetProperty(SupplierTextArticleNameProperty); }
            set { SetProperty(SupplierTextArticleNameProperty, value); }
        }

        private static readonly PropertyInfo<string> SupplierTextArticleDescriptionProperty =
            RegisterProperty<string>(p => p.SupplierTextArticleDescription);
        public string SupplierTextArticleDescription
        {
            get { return GetProperty(SupplierTextArticleDescriptionProperty); }
            set { SetProperty(SupplierTextArticleDescriptionProperty, value); }
        }

        private static readonly PropertyInfo<string> SupplierTextPurchaseOrderTextProperty =
            RegisterProperty<string>(p => p.SupplierTextPurchaseOrderText);
        public string SupplierTextPurchaseOrderText
        {
            get { return GetProperty(SupplierTextPurchaseOrderTextProperty); }
            set { SetProperty(SupplierTextPurchaseOrderTextProperty, value); }
        }

        private static readonly PropertyInfo<Language> SupplierTextLanguageProperty =
            RegisterProperty<Language>(p => p.SupplierTextLanguage);
        public Language SupplierTextLanguage
        {
            get { return GetProperty(SupplierTextLanguageProperty); }
            set { SetProperty(SupplierTextLanguageProperty, value); }
        }
        #endregion

        #region Customer Text
        protected static readonly PropertyInfo<string> CustomerTextArticleNameProperty =
            RegisterProperty<string>(p => p.CustomerTextArticleName);

        public string CustomerTextArticleName
        {
            get { return GetProperty(CustomerTextArticleNameProperty); }
            set { SetProperty(CustomerTextArticleNameProperty, value); }
        }

        protected static readonly PropertyInfo<string> CustomerTextArticleDescriptionProperty =
            RegisterProperty<string>(p => p.CustomerTextArticleDescription);

        public string CustomerTextArticleDescription
        {
            get { return GetProperty(CustomerTextArticleDescriptionProperty); }
            set { SetProperty(CustomerTextArticleDescriptionProperty, value); }
        }

        private static readonly PropertyInfo<string> SupplierTextInternTextProperty =
            RegisterProperty<string>(p => p.SupplierTextInternText);
        public string SupplierTextInternText
        {
            get { return GetProperty(SupplierTextInternTextProperty); }
            set { SetProperty(SupplierTextInternTextProperty, value); }
        }

        private static readonly PropertyInfo<string> CustomerTextInternTextProperty =
            RegisterProperty<string>(p => p.CustomerTextInternText);
        public string CustomerTextInternText
        {
            get { return GetProperty(CustomerTextInternTextProperty); }
            set { SetProperty(CustomerTextInternTextProperty, value); }
        }

        private static readonly PropertyInfo<string> CustomerTextTenderPositionTextProperty =
            RegisterProperty<string>(p => p.CustomerTextTenderPositionText);
        public string CustomerTextTenderPositionText
        {
            get { return GetProperty(CustomerTextTenderPositionTextProperty); }
            set { SetProperty(CustomerTextTenderPositionTextProperty, value); }
        }

        private static readonly PropertyInfo<string> CustomerTextPackingListInvoiceTextProperty =
            RegisterProperty<string>(p => p.CustomerTextPackingListInvoiceText);
        public string CustomerTextPackingListInvoiceText
        {
            get { return GetProperty(CustomerTextPackingListInvoiceTextProperty); }
            set { SetProperty(CustomerTextPackingListInvoiceTextProperty, value); }
        }

        private static readonly PropertyInfo<string> CustomerTextIndentConfirmationTextProperty =
            RegisterProperty<string>(p => p.CustomerTextIndentConfirmationText);
        public string CustomerTextIndentConfirmationText
        {
            get { return GetProperty(CustomerTextIndentConfirmationTextProperty); }
            set { SetProperty(CustomerTextIndentConfirmationTextProperty, value); }
        }

        private static readonly PropertyInfo<Language> CustomerTextLanguageProperty =
           RegisterProperty<Language>(p => p.CustomerTextLanguage);
        public Language CustomerTextLanguage
        {
            get { return GetProperty(CustomerTextLanguageProperty); }
            set { SetProperty(CustomerTextLanguageProperty, value); }
        }

        #endregion

        #region Own Text
        private static readonly PropertyInfo<string> OwnTextArticleNameProperty =
        RegisterProperty<string>(p => p.OwnTextArticleName);

        public string OwnTextArticleName
        {
            get { return GetProperty(OwnTextArticleNameProperty); }
            set { SetProperty(OwnTextArticleNameProperty, value); }
        }

        private static readonly PropertyInfo<string> OwnTextArticleDescriptionProperty =
            RegisterProperty<string>(p => p.OwnTextArticleDescription);

        public string OwnTextArticleDescription
        {
            get { return GetProperty(OwnTextArticleDescriptionProperty); }
            set { SetProperty(OwnTextArticleDescriptionProperty, value); }
        }

        private static readonly PropertyInfo<string> OwnTextPurchaseOrderTextProperty =
            RegisterProperty<string>(p => p.OwnTextPurchaseOrderText);
        public string OwnTextPurchaseOrderText
        {
            get { return GetProperty(OwnTextPurchaseOrderTextProperty); }
            set { SetProperty(OwnTextPurchaseOrderTextProperty, value); }
        }

        private static readonly PropertyInfo<string> OwnTextInternTextProperty =
            RegisterProperty<string>(p => p.OwnTextInternText);
        public string OwnTextInternText
        {
            get { return GetProperty(OwnTextInternTextProperty); }
            set { SetProperty(OwnTextInternTextProperty, value); }
        }

        private static readonly PropertyInfo<string> OwnTextTenderPositionTextProperty =
            RegisterProperty<string>(p => p.OwnTextTenderPositionText);
        public string OwnTextTenderPositionText
        {
            get { return GetProperty(OwnTextTenderPositionTextProperty); }
            set { SetProperty(OwnTextTenderPositionTextProperty, value); }
        }

        private static readonly PropertyInfo<string> OwnTextPackingListInvoiceTextProperty =
           RegisterProperty<string>(p => p.OwnTextPackingListInvoiceText);
        public string OwnTextPackingListInvoiceText
        {
            get { return GetProperty(OwnTextPackingListInvoiceTextProperty); }
            set { SetProperty(OwnTextPackingListInvoiceTextProperty, value); }
        }

        private static readonly PropertyInfo<string> OwnTextIndentConfirmationTextProperty =
           RegisterProperty<string>(p => p.OwnTextIndentConfirmationText);
        public string OwnTextIndentConfirmationText
        {
            get { return GetProperty(OwnTextIndentConfirmationTextProperty); }
            set { SetProperty(OwnTextIndentConfirmationTextProperty, value); }
        }


        private static readonly PropertyInfo<Language> OwnTextLanguageProperty =
           RegisterProperty<Language>(p => p.OwnTextLanguage);
        public Language OwnTextLanguage
        {
            get { return GetProperty(OwnTextLanguageProperty); }
            set { SetProperty(OwnTextLanguageProperty, value); }
        }
        #endregion
        #endregion

        #region Factory Methods

        /// <summary>
        /// Private so that instances come only from the static Create and Fetch factories, which go
        /// through the CSLA data portal.
        /// </summary>
        private CreditNotePositionItem()
        { /* require use of factory method */ }

        /// <summary>
        /// Position total rounded to two decimals away from zero. For example, SellingPricePosition
        /// 12.50 with SellingPriceBaseQuantity 100 and Quantity 250 gives 12.50 × 2.5 = 31.25 when
        /// the quantity division yields 2.5.
        /// </summary>
        public decimal SellingPricePositionTotal => Math.Round((SellingPricePosition * (Quantity / SellingPriceBaseQuantity)), 2, MidpointRounding.AwayFromZero);

        /// <summary>
        /// Adds tax on top of SellingPrice only when SaleTaxIsActive is true, then rounds to two
        /// decimals. For example, SellingPrice 100 and SalePercent 19 give 100 + 1900 / 100 =
        /// 119.00. When tax is inactive, 100 is returned as 100.00.
        /// </summary>
        public decimal SellingPriceWithTax
        {
            get
            {
                decimal sellingPriceWithTax = SellingPrice;
                if (SaleTaxIsActive)
                {
                    sellingPriceWithTax = sellingPriceWithTax + ((sellingPriceWithTax * SalePercent) / 100);
                }
                return Math.Round(sellingPriceWithTax, 2, MidpointRounding.AwayFromZero);
            }
        }

        /// <summary>
        /// Alias over CustomerTextArticleName. ArticleDescription and InvoiceText below likewise
        /// forward to the customer text properties, so writing through them changes those stored
        /// fields.
        /// </summary>
        public string ArticleText1
        {
            get { return CustomerTextArticleName; }
            set { CustomerTextArticleName = value; }
        }

        public string ArticleDescription
        {
            get { return CustomerTextArticleDescription; }
            set { CustomerTextArticleDescription = value; }
        }

        public string InvoiceText
        {
            get { return CustomerTextPackingListInvoiceText; }
            set { CustomerTextPackingListInvoiceText = value; }
        }

        /// <summary>
        /// Detected only by the sentinel ArticleId Int64.MaxValue, not by the IsExpense flag.
        /// </summary>
        public bool IsSpecialExpense => ArticleId == Int64.MaxValue;


        /// <summary>
        /// Flags are checked in a fixed order: sub-articles, then expense, then production. A
        /// position that is both composed and an expense therefore reports ComposedArticle, and
        /// Article is returned only when none of the three flags is set.
        /// </summary>
        public PrimaryReferenceType ArticleType
        {
            get
            {
                if (HaveSubArticle)
                    return PrimaryReferenceType.ComposedArticle;
                if (IsExpense)
                    return PrimaryReferenceType.Expense;
                if(IsProductionArticle)
                    return PrimaryReferenceType.ProductionArticle;
                return PrimaryReferenceType.Article;
            }
        }

        public string ColorSizeName
        {
            // Uses the agent colour and size names. A null name becomes an empty string in the
            // interpolation, giving for example "Red / " or " / ".
            get { return $"{AgentColorName} / {AgentSizeName}"; }
        }

        /// <summary>
        /// Starts from the rounded SellingPricePositionTotal and subtracts the discount. The result
        /// is not rounded again. For example, a total of 31.25 with a 10 percent discount gives
        /// 31.25 - 3.125 = 28.125, while an absolute discount of 5 gives 26.25.
        /// </summary>
        public decimal SellingPricePositionWithDiscount
        {
            get
            {
                var result = SellingPricePositionTotal;
                if (SellingPriceDiscountType)
                {
                    result = result - ((result * SellingPriceDiscountValue) / 100);
                }
                else
                {
                    result = result - SellingPriceDiscountValue;
                }
                return result;
            }
        }

        public ArticleGroupList GetArticleGroupsFromArticle()
        {
            // Looks the groups up by ArticleId on every call; the result is not kept on the
            // position.
            return ArticleGroupList.GetListByOwner(ArticleId);
        }

        #region Valditation rules
        /// <summary>
        /// Reports an error on SellingPrice when it exceeds a set SellingPriceMax. The message
        /// includes the translated text and the limit value.
        /// </summary>
        private class CheckSellingPriceRule : BusinessRule
        {
            public CheckSellingPriceRule(IPropertyInfo primaryProperty)
          : base(primaryProperty)
            {
                // Declares the primary property as the rule's input so CSLA supplies its value in
                // the rule context.
                InputProperties = new List<IPropertyInfo>
                {
                    PrimaryProperty
                };
            }
            protected override void Execute(RuleContext context)
            {
                // A rule attached to another type would leave target null, and then nothing is
                // checked.
                var target = context.Target as CreditNotePositionItem;
                if (target == null)
                    return;
                // A lifted comparison against a null SellingPriceMax is false, so a missing limit
                // never produces an error.
                if (target.SellingPrice > target.SellingPriceMax && target.SellingPriceMax != null)
                {
                    // The message text comes from the translator service of the current business
                    // rules context, keyed by a resource name.
                    ITranslatorModule translatorModule = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    string message = string.Format("{0}: {1}", translatorModule.GetLanguageString("MaximumPositionAmountIs"), target.SellingPriceMax);
                    context.AddErrorResult(PrimaryProperty, message);
                }
            }
        }

        /// <summary>
        /// Checks the sign of Quantity against the parent credit note. A Storno credit note needs a
        /// negative quantity, any other needs a positive one, and zero therefore fails in both
        /// cases.
        /// </summary>
        private class CheckQuantityPriceRule : BusinessRule
        {
            public CheckQuantityPriceRule(IPropertyInfo primaryProperty)
          : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo>
                {
                    PrimaryProperty
                };
            }
            protected override void Execute(RuleContext context)
            {
                var target = context.Target as CreditNotePositionItem;
                if (target == null)
                    return;
                // A position not held in a CreditNotePositionCollection, or one whose collection
                // has no parent credit note, is not checked at all.
                var parentList = target.Parent as CreditNotePositionCollection;
                if (parentList != null)
                {
                    var creditNote = parentList.GetParent();
                    if (creditNote != null)
                    {
                        // IsStorno is read from the parent, so changing it does not re-run this
                        // rule by itself. CheckValidationRules can be called to re-run it.
                        if (creditNote.IsStorno)
                        {
                            if (target.Quantity.Amount >= 0)
                            {
                                ITranslatorModule translatorModule = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                                string message = translatorModule.GetLanguageString("QuantityMustBeNegative");
                                context.AddErrorResult(PrimaryProperty, message);
                            }
                        }
                        else if (target.Quantity.Amount <= 0)
                        {
                            // Reached for a regular credit note when the amount is zero or
                            // negative, for example -3.
                            ITranslatorModule translatorModule = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                            string message = translatorModule.GetLanguageString("QuantityMustBePositive");
                            context.AddErrorResult(PrimaryProperty, message);
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Registers the rules once per type. The base rules come first, then the sign check for
        /// Quantity, the maximum check for SellingPrice and the numeric ranges.
        /// </summary>
        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
            // Bound to QuantityProperty, so it runs when Quantity is set through its setter or
            // when all rules are checked.
            BusinessRules.AddRule(new CheckQuantityPriceRule(QuantityProperty));
            BusinessRules.AddRule(new CheckSellingPriceRule(SellingPriceProperty));
            // Marks SellingPriceMax as dependent on SellingPrice, so a change to SellingPrice also
            // re-runs the rules attached to SellingPriceMax.
            BusinessRules.AddRule(new Dependency(SellingPriceProperty, SellingPriceMaxProperty));
            // The range plus or minus 999999999999.9999 is the largest value with 12 integer and 4
            // fractional digits, matching the decimal(16,4) parameters in Child_Insert. The same
            // bounds apply to the four price properties below.
            BusinessRules.AddRule(new MinValue<decimal>(BuyingPriceListProperty, -999999999999.9999m) { Priority = 0 });
            BusinessRules.AddRule(new MaxValue<decimal>(BuyingPriceListProperty, 999999999999.9999m) { Priority = 0 });
            BusinessRules.AddRule(new MinValue<decimal>(BuyingPricePositionProperty, -999999999999.9999m) { Priority = 0 });
            BusinessRules.AddRule(new MaxValue<decimal>(BuyingPricePositionProperty, 999999999999.9999m) { Priority = 0 });
            BusinessRules.AddRule(new MinValue<decimal>(SellingPriceListProperty, -999999999999.9999m) { Priority = 0 });
            BusinessRules.AddRule(new MaxValue<decimal>(SellingPriceListProperty, 999999999999.9999m) { Priority = 0 });
            BusinessRules.AddRule(new MinValue<decimal>(SellingPricePositionProperty, -999999999999.9999m) { Priority = 0 });
            BusinessRules.AddRule(new MaxValue<decimal>(SellingPricePositionProperty, 999999999999.9999m) { Priority = 0 });
            // Discount values are kept between -100 and 100 whether they are a percentage or an
            // absolute amount.
            BusinessRules.AddRule(new MinValue<decimal>(SellingPriceDiscountValueProperty, -100) { Priority = 0 });
            BusinessRules.AddRule(new MaxValue<decimal>(SellingPriceDiscountValueProperty, 100) { Priority = 0 });
        }
        #endregion

        #region Child ("Child_"-Methoden)

        /// <summary>
        /// Called by DataPortal.CreateChild for Create(InvoicePosition, long). It copies the shared
        /// fields, then the invoice-specific links and texts, then fixes the delivery country.
        /// After the bypass block it replaces the betterment collection with one created from the
        /// invoice position's betterments.
        /// </summary>
        private void Child_Create(InvoicePosition invoicePosition, long indentId)
        {
            // Rules and authorization are skipped while the fields are filled. Custom setter code
            // still runs, so prices are still rounded and Quantity still pushes into the
            // betterments present at that moment.
            using (BypassPropertyChecks)
            {
                CopyCommonData(invoicePosition);
                HandleLacs = invoicePosition.HandleLacs;
                IndentPositionId = invoicePosition.IndentPositionId;
                // The betterment collection is still the lazily created empty one here, so no
                // betterment receives this quantity. The betterments are loaded afterwards from
                // the invoice position.
                Quantity = invoicePosition.Quantity;
                SaleTaxFree = invoicePosition.SaleTaxFree;
                LieferscheinPositionId = invoicePosition.LieferscheinPositionId;
                RootId = invoicePosition.RootId;
                // Takes the tax flag from the invoice position's SaleTaxIsActiv property.
                SaleTaxIsActive = invoicePosition.SaleTaxIsActiv;
                // Keeps the link to the credited invoice position, which later drives the
                // AmountOnCreditNotes update in Child_Insert.
                InvoicePositionId = invoicePosition.PrimaryId;
                JobReference = invoicePosition.JobReference;
                DeliveryNotice = invoicePosition.DeliveryNotice;
                ContactNotice = invoicePosition.ContactNotice;
                IndentAdministrativeUserId = invoicePosition.IndentAdministrativeUserId;

                // In GuS: Lieferanschrift aus InvoicePosition aus Ls holen!
                if (invoicePosition.LieferscheinPositionId != 0) // Position aus Lieferschein
                {
                    // Loads the Lieferschein that holds the position in order to use its dispatch
                    // address country. A second data access happens here for each position created
                    // this way.
                    var lieferschein = Lieferschein.GetByLieferscheinPositionId(invoicePosition.LieferscheinPositionId);
                    DeliveryCountryId = lieferschein.Address.DispatchAddress.CountryId; // DeliveryAddress from Lieferschein
                }
                else // Position ist direkt aus Indent
                {
                    // With no Lieferschein link, the country comes from the dispatch address of
                    // the indent identified by indentId.
                    var indent = Indent.GetByPrimaryId(indentId);
                    DeliveryCountryId = indent.TenderIndentAddress.DispatchAddress.CountryId;
                }
            }

            // betterments
            // ReSharper disable once ExplicitCallerInfoArgument
            LoadProperty(CreditNoteBettermentsProperty,
             CreditNoteBettermentCollection.Create(invoicePosition.InvoiceBetterments));
        }

        // Copy data from IndentPosition
        private void Child_Create(IndentPosition indentPosition)
        {
            // Called for Create(IndentPosition). It copies the shared fields and sets a few values
            // directly: no price limit and tax switched on. Betterments are not loaded, so the
            // collection stays empty until it is first read.
            using (BypassPropertyChecks)
            {
                CopyCommonData(indentPosition);

                HandleLacs = indentPosition.HandleLacs;
                IndentPositionId = indentPosition.IndentPositionId;
                Quantity = indentPosition.Quantity;
                // Null removes the upper limit checked by CheckSellingPriceRule.
                SellingPriceMax = null;
                RootId = indentPosition.RootId;
                SaleTaxIsActive = true;
            }
        }

        /// <summary>
        /// Shared copy step for both creation paths. The generic constraint accepts any
        /// POPositionBase, which is how both invoice and indent positions can be passed. It assigns
        /// a fresh Guid key and copies article, weight, price, supplier, tax, relay, flag, ratio
        /// and text fields. Callers run it inside BypassPropertyChecks and set Quantity themselves.
        /// </summary>
        private void CopyCommonData<T>(POPositionBase<T> position) where T: POPositionBase<T>
        {
            // Each created position gets its own new key, so creating twice from the same source
            // gives two distinct rows.
            CreditNotePositionId = Guid.NewGuid();

            ArticleId = position.ArticleId;
            LinkArticleColorSizeId = position.LinkArticleColorSizeId;
            ArticleNumber = position.ArticleNumber;
            MyArticleNumber = position.MyArticleNumber;

            HaveBetterment = position.HaveBetterment;
            HaveSubArticle = position.HaveSubArticle;
            ShowBetterment = position.ShowBetterment;

            ParentPositionId = position.ParentPositionId;
            WeightValue = position.WeightValue;
            WeightUnitId = position.WeightUnitId;
            WeightUnitShow = position.WeightUnitShow;
            WeightUnitFactor = position.WeightUnitFactor;
            BuyingPriceBaseQuantity = position.BuyingPriceBaseQuantity;
            SellingPriceBaseQuantity = position.SellingPriceBaseQuantity;
            PurchaseOrderBaseQuantity = position.PurchaseOrderBaseQuantity;
            SelfDefined1 = position.SelfDefined1;
            SelfDefined2 = position.SelfDefined2;
            SelfDefined3 = position.SelfDefined3;
            SelfDefined4 = position.SelfDefined4;
            SelfDefined5 = position.SelfDefined5;
            ArticleNotice = position.ArticleNotice;
            ArticleWarning = position.ArticleWarning;
            PremiumAllowed = position.PremiumAllowed;
            DiscountArticle = position.DiscountArticle;
            ColorId = position.ColorId;
            SupplierColorName = position.SupplierColorName;
            AgentColorName = position.AgentColorName;
            ContactPersonColorName = position.ContactPersonColorName;
            SizeId = position.SizeId;
            SupplierSizeName = position.SupplierSizeName;
            AgentSizeName = position.AgentSizeName;
            ContactPersonSizeName = position.ContactPersonSizeName;

            Absolute = position.Absolute;
            // Assigning through the setters rounds these prices to four decimals, so a source
            // value with more decimals is not copied exactly.
            BuyingPriceList = position.BuyingPriceList;
            BuyingPricePosition = position.BuyingPricePosition;
            SellingPriceList = position.SellingPriceList;
            SellingPricePosition = position.SellingPricePosition;
            SellingPriceDiscountValue = position.SellingPriceDiscountValue;
            SellingPriceDiscountType = position.SellingPriceDiscountType;
            SupplierId = position.SupplierId;
            SupplierName = position.SupplierName;
            SupplierNameAffex = position.SupplierNameAffex;
            SupplierCurrencyId = position.SupplierCurrencyId;
            SupplierCurrencyFactor = position.SupplierCurrencyFactor;
            MarginValue = position.MarginValue;
            SaleTaxId = position.SaleTaxId;
            SalePercent = position.SalePercent;

            SellingRelays = position.SellingRelays;
            RelayComplete = position.RelayComplete;
            // Delivery dates are cast to PODate because that is the type of this class's
            // properties.
            EarlyDeliveryDate = (PODate)position.EarlyDeliveryDate;
            LatestDeliveryDate = (PODate)position.LatestDeliveryDate;
            PrintPosition = position.PrintPosition;
            PrintPositionOnlyPrice = position.PrintPositionOnlyPrice;

            DirectDispatch = position.DirectDispatch;
            IsExpense = position.IsExpense;
            CustomerToAppoint = position.CustomerToAppoint;
            ToHoldOutForCustomer = position.ToHoldOutForCustomer;
            IsTemp = position.IsTemp;
            BuyingRelays = position.BuyingRelays;
            PackageExpenseUnit = position.PackageExpenseUnit;
            // The source's PrintPriceSummary value lands in PrintBettermentPriceSummary.
            PrintBettermentPriceSummary = position.PrintPriceSummary;
            IsProductionArticle = position.IsProductionArticle;
            BelongsToQuantityType = position.BelongsToQuantityType;
            BelongsToPosition = position.BelongsToPosition;
            StockPrice = position.StockPrice;
            IsStockArticle = position.IsStockArticle;
            ArticleCountryOfOriginId = position.ArticleCountryOfOriginId;

            // Copy Mengenpapier
            BelongsToQuantityDenominator = position.BelongsToQuantityDenominator;
            // The numerator, denominator and rounding digits are copied together because
            // GetChildQuantityForParentQuantity uses them as one set.
            BelongsToQuantityNumerator = position.BelongsToQuantityNumerator;
            BelongsToResultRoundDigits = position.BelongsToResultRoundDigits;

            CustomerTextArticleName = position.CustomerTextArticleName;
            CustomerTextArticleDescription = position.CustomerTextArticleDescription;
            CustomerTextInternText = position.CustomerTextInternText;
            CustomerTextTenderPositionText = position.CustomerTextTenderPositionText;
            CustomerTextPackingListInvoiceText = position.CustomerTextPackingListInvoiceText;
            CustomerTextIndentConfirmationText = position.CustomerTextIndentConfirmationText;
            CustomerTextLanguage = position.CustomerTextLanguage;

            SupplierTextArticleName = position.SupplierTextArticleName;
            SupplierTextArticleDescription = position.SupplierTextArticleDescription;
            SupplierTextInternText = position.SupplierTextInternText;
            SupplierTextPurchaseOrderText = position.SupplierTextPurchaseOrderText;
            SupplierTextLanguage = position.SupplierTextLanguage;

            OwnTextArticleName = position.OwnTextArticleName;
            OwnTextArticleDescription = position.OwnTextArticleDescription;
            OwnTextPurchaseOrderText = position.OwnTextPurchaseOrderText;
            OwnTextInternText = position.OwnTextInternText;
            OwnTextTenderPositionText = position.OwnTextTenderPositionText;
            OwnTextPackingListInvoiceText = position.OwnTextPackingListInvoiceText;
            OwnTextIndentConfirmationText = position.OwnTextIndentConfirmationText;
            OwnTextLanguage = position.OwnTextLanguage;
        }

        /// <summary>
        /// Called through Fetch for each reader row. It loads every property by fixed column
        /// ordinal with LoadProperty, which skips setters and rules and leaves the object
        /// unchanged. Any change to the SELECT column order must be matched here.
        /// </summary>
        private void Child_Fetch(Csla.Data.SafeDataReader dr)
        {
            // Database->Anwendungssystem:
            LoadProperty(CreditNotePositionIdProperty, dr.GetGuid(0));
            // 1 ist Foreign Key CreditNote
            LoadProperty(ArticleIdProperty, dr.GetInt64(2));
            LoadProperty(LinkArticleColorSizeIdProperty, dr.GetInt64(3));
            LoadProperty(SortNumberProperty, dr.GetInt32(4));
            LoadProperty(ArticleNumberProperty, dr.GetString(5));
            LoadProperty(MyArticleNumberProperty, dr.GetString(6));
            LoadProperty(HaveBettermentProperty, dr.GetBoolean(7));
            LoadProperty(HaveSubArticleProperty, dr.GetBoolean(8));
            LoadProperty(ShowBettermentProperty, dr.GetBoolean(9));
            LoadProperty(DateInsertProperty, dr.GetSmartDate(10));
            LoadProperty(ParentPositionIdProperty, dr.GetInt64(11));
            LoadProperty(WeightValueProperty, dr.GetDecimal(12));
            LoadProperty(WeightUnitIdProperty, dr.GetInt32(13));
            LoadProperty(WeightUnitShowProperty, dr.GetString(14));
            LoadProperty(WeightUnitFactorProperty, dr.GetFloat(15));
            // A Quantity is built from two adjacent columns, an amount and a unit, here columns 16
            // and 17.
            LoadProperty(QuantityProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, 16, 17));
            LoadProperty(PackageExpenseUnitProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, 18, 19));
            LoadProperty(SelfDefined1Property, dr.GetString(20));
            LoadProperty(SelfDefined2Property, dr.GetString(21));
            LoadProperty(SelfDefined3Property, dr.GetString(22));
            LoadProperty(SelfDefined4Property, dr.GetString(23));
            LoadProperty(SelfDefined5Property, dr.GetString(24));
            LoadProperty(ArticleWarningProperty, dr.GetString(25));
            LoadProperty(PremiumAllowedProperty, dr.GetBoolean(26));
            LoadProperty(DiscountArticleProperty, dr.GetBoolean(27));
            LoadProperty(UpdateTimeProperty, dr.GetSmartDate(28));
            LoadProperty(ColorIdProperty, dr.GetInt64(29));
            // Column 30 fills SupplierColorName, and Child_Insert writes that property to the
            // CustomerColorName column. The size name in column 34 follows the same pairing.
            LoadProperty(SupplierColorNameProperty, dr.GetString(30));
            LoadProperty(AgentColorNameProperty, dr.GetString(31));
            LoadProperty(ContactPersonColorNameProperty, dr.GetString(32));
            LoadProperty(SizeIdProperty, dr.GetInt64(33));
            LoadProperty(SupplierSizeNameProperty, dr.GetString(34));
            LoadProperty(AgentSizeNameProperty, dr.GetString(35));
            LoadProperty(ContactPersonSizeNameProperty, dr.GetString(36));
            LoadProperty(ArticleNoticeProperty, dr.GetString(37));
            LoadProperty(AbsoluteProperty, dr.GetBoolean(38));
            LoadProperty(BuyingPriceListProperty, dr.GetDecimal(39));
            LoadProperty(BuyingPricePositionProperty, dr.GetDecimal(40));
            LoadProperty(SellingPriceListProperty, dr.GetDecimal(41));
            LoadProperty(SellingPricePositionProperty, dr.GetDecimal(42));
            LoadProperty(SellingPriceDiscountValueProperty, dr.GetDecimal(43));
            LoadProperty(SellingPriceDiscountTypeProperty, dr.GetBoolean(44));
            LoadProperty(SupplierIdProperty, dr.GetInt64(45));
            LoadProperty(SupplierNameProperty, dr.GetString(46));
            LoadProperty(SupplierNameAffexProperty, dr.GetString(47));
            LoadProperty(SupplierCurrencyIdProperty, dr.GetInt64(48));
            LoadProperty(MarginValueProperty, dr.GetInt32(49));

            // The row timestamp arrives as a byte array through GetValue.
            _timestamp = (byte[])dr.GetValue(50);

            LoadProperty(SaleTaxIdProperty, dr.GetInt64(51));
            LoadProperty(SalePercentProperty, dr.GetDecimal(52));
            LoadProperty(SaleTaxIsActiveProperty, dr.GetBoolean(53));
            // RelayComplete comes from column 58. The relay strings in columns 57 and 71 are read
            // at the end, after the base quantities they need.
            LoadProperty(RelayCompleteProperty, dr.GetBoolean(58));
            LoadProperty(EarlyDeliveryDateProperty, dr.GetPODate(59));
            LoadProperty(LatestDeliveryDateProperty, dr.GetPODate(60));
            LoadProperty(PrintPositionProperty, dr.GetBoolean(61));
            LoadProperty(PrintPositionOnlyPriceProperty, dr.GetBoolean(62));
            LoadProperty(HandleLacsProperty, dr.GetInt64(63));
            LoadProperty(DirectDispatchProperty, dr.GetBoolean(64));
            LoadProperty(IndentPositionIdProperty, dr.GetInt64(65));
            LoadProperty(LieferscheinPositionIdProperty, dr.GetInt64(66));
            LoadProperty(IsExpenseProperty, dr.GetBoolean(67));
            LoadProperty(CustomerToAppointProperty, dr.GetBoolean(68));
            LoadProperty(ToHoldOutForCustomerProperty, dr.GetBoolean(69));
            LoadProperty(IsTempProperty, dr.GetBoolean(70));

            // Loads PackageExpenseUnit again from columns 72 and 73, replacing the value set from
            // columns 18 and 19, so the later columns decide the final value.
            LoadProperty(PackageExpenseUnitProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, 72, 73));

            LoadProperty(PrintBettermentPriceSummaryProperty, dr.GetBoolean(74));
            LoadProperty(SaleTaxFreeProperty, dr.GetBoolean(75));
            LoadProperty(IsProductionArticleProperty, dr.GetBoolean(76));
            LoadProperty(BelongsToPositionProperty, dr.GetInt64(79));
            // SafeDataReader.GetValue returns null for a database NULL, and the nullable cast
            // keeps it null. The same pattern is used for the invoice position, country of origin,
            // invoice number and user id.
            LoadProperty(StockPriceProperty, (decimal?)dr.GetValue(80));
            LoadProperty(IsStockArticleProperty, !dr.GetBoolean(81)); // In Datenbank wird negativ gesichert!

            LoadProperty(InvoicePositionIdProperty, (long?)dr.GetValue(82));
           
            // Column 99 is read before 83; ordinals, not statement order, define the mapping.
            LoadProperty(SupplierCurrencyFactorProperty, dr.GetDecimal(99));
            LoadProperty(ArticleCountryOfOriginIdProperty, (int?)dr.GetValue(83));
            LoadProperty(DeliveryCountryIdProperty, dr.GetInt32(84));
            LoadProperty(InvoiceNumberProperty, (long?)dr.GetValue(85));
            LoadProperty(JobReferenceProperty, dr.GetString(86));
            LoadProperty(DeliveryNoticeProperty, dr.GetString(87));
            LoadProperty(ContactNoticeProperty, dr.GetString(88));

            LoadProperty(BuyingPriceBaseQuantityProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, 89, 90));
            LoadProperty(SellingPriceBaseQuantityProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, 91, 92));
            LoadProperty(PurchaseOrderBaseQuantityProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, 93, 94));
            LoadProperty(BelongsToQuantityNumeratorProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, 77, 78));
            LoadProperty(BelongsToQuantityDenominatorProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, 95, 96));
            // The type is stored by enum name. An unknown or empty name makes Enum.Parse throw and
            // the fetch fails.
            LoadProperty(BelongsToQuantityTypeProperty, (QuantityTypeEnum)Enum.Parse(typeof(QuantityTypeEnum), dr.GetString(97)));
            LoadProperty(BelongsToResultRoundDigitsProperty, dr.GetInt32(98));
            LoadProperty(IndentAdministrativeUserIdProperty, (long?)dr.GetValue(100));
            
            // Must stay after the base quantity loads above, because the relay lists are built
            // with SellingPriceBaseQuantity and BuyingPriceBaseQuantity.
            LoadProperty(SellingRelaysProperty, SmallRelayList.GetRelayList(dr.GetString(57), SellingPriceBaseQuantity));
            LoadProperty(BuyingRelaysProperty, SmallRelayList.GetRelayList(dr.GetString(71), BuyingPriceBaseQuantity));

            LoadProperty(CustomerTextArticleNameProperty, dr.GetString(101));
            LoadProperty(CustomerTextArticleDescriptionProperty, dr.GetString(102));
            LoadProperty(CustomerTextInternTextProperty, dr.GetString(103));
            LoadProperty(CustomerTextTenderPositionTextProperty, dr.GetString(104));
            LoadProperty(CustomerTextPackingListInvoiceTextProperty, dr.GetString(105));
            LoadProperty(CustomerTextIndentConfirmationTextProperty, dr.GetString(106));
            // Each text language column is converted from its string through Language's explicit
            // conversion.
            LoadProperty(CustomerTextLanguageProperty, (Language)dr.GetString(107));

            LoadProperty(SupplierTextArticleNameProperty, dr.GetString(108));
            LoadProperty(SupplierTextArticleDescriptionProperty, dr.GetString(109));
            LoadProperty(SupplierTextInternTextProperty, dr.GetString(110));
            LoadProperty(SupplierTextPurchaseOrderTextProperty, dr.GetString(111));
            LoadProperty(SupplierTextLanguageProperty, (Language)dr.GetString(112));

            LoadProperty(OwnTextArticleNameProperty, dr.GetString(113));
            LoadProperty(OwnTextArticleDescriptionProperty, dr.GetString(114));
            LoadProperty(OwnTextPurchaseOrderTextProperty, dr.GetString(115));
            LoadProperty(OwnTextInternTextProperty, dr.GetString(116));
            LoadProperty(OwnTextTenderPositionTextProperty, dr.GetString(117));
            LoadProperty(OwnTextPackingListInvoiceTextProperty, dr.GetString(118));
            LoadProperty(OwnTextIndentConfirmationTextProperty, dr.GetString(119));
            LoadProperty(OwnTextLanguageProperty, (Language)dr.GetString(120));
        }

        /// <summary>
        /// Called for a new child when the parent credit note is saved. It runs one SQL batch that
        /// inserts the row, updates the credited invoice position when linked and returns the new
        /// timestamp, then saves child collections with the same credit note. DateInsert and
        /// UpdateTime are set by GETDATE() on the server.
        /// </summary>
        private void Child_Insert(CreditNote creditNote)
        {
            // The connection comes from a CSLA ConnectionManager and is disposed with the using
            // block, after the children have been saved on it.
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                using (SqlCommand cmd = cm.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;

                    // Besides the INSERT, the batch adds @SellingPriceComplete to
                    // AmountOnCreditNotes only when @InvoicePositionId is not NULL. It then
                    // selects the row's TIMESTAMP into the @NewTimestamp output parameter by the
                    // new CreditNotePositionId. Parameter names must match the @ names in this
                    // text.
                    cmd.CommandText = @"
INSERT INTO [dbo].[CreditNotePosition]
           ([CreditNotePositionId]
           ,[CreditNoteId]
           ,[ArticleId]
           ,[LinkArticleColorSizeId]
           ,[SortNumber]
           ,[ArticleNumber]
           ,[MyArticleNumber]
           ,[HaveBetterment]
           ,[HaveSubArticle]
           ,[ShowBetterment]
           ,[DateInsert]
           ,[ParentArticle]
           ,[WeightValue]
           ,[WeightUnitId]
           ,[WeightUnitShow]
           ,[WeightUnitFactor]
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
           ,[Absolute]
           ,[BuyingPriceList]
           ,[BuyingPricePosition]
           ,[SellingPriceList]
           ,[SellingPricePosition]
           ,[DiscountValue]
           ,[DiscountType]
           ,[SupplierId]
           ,[SupplierName]
           ,[SupplierNameAffex]
           ,[MarginValue]
           ,[SaleTaxId]
           ,[SalePercent]
           ,[SaleTaxIsActive]
           ,[Relay]
           ,[RelayComplete]
           ,[EarlyDeliveryDate]
           ,[LatestDeliveryDate]
           ,[PrintPosition]
           ,[PrintPositionOnlyPrice]
           ,[HandleLacs]
           ,[DirectDispatch]
           ,[IndentPositionId]
           ,[LieferscheinPositionId]
           ,[IsExpense]
           ,[CustomerToAppoint]
           ,[ToHoldOutForCustomer]
           ,[IsTemp]
           ,[RelayEK]
           ,[PrintBettermentPriceSummary]
           ,[SaleTaxFree]
           ,[IsProductionArticle]
           ,[BelongsToPosition]
	       ,[BelongsToQuantityNumeratorAmount]
	       ,[BelongsToQuantityNumeratorUnit]
	       ,[BelongsToQuantityDenominatorAmount]
	       ,[BelongsToQuantityDenominatorUnit]
	       ,[BelongsToQuantityTypeName]
	       ,[BelongsToResultRoundDigits]
           ,[StockPrice]
           ,[StockType]
           ,[InvoicePositionId]
           ,[DeliveryCountryId]
           ,[JobReference]
           ,[DeliveryNotice]
           ,[ContactNotice]
		   ,[PackageExpenseUnitAmount]
		   ,[PackageExpenseUnitUnit]
           ,[SellingPriceBaseQuantityAmount]
           ,[SellingPriceBaseQuantityUnit]
           ,[BuyingPriceBaseQuantityAmount]
           ,[BuyingPriceBaseQuantityUnit]
           ,[PurchaseOrderBaseQuantityAmount]
           ,[PurchaseOrderBaseQuantityUnit]
           ,[SupplierCurrencyId]
           ,[SupplierCurrencyFactor]
           ,[IndentAdministrativeUserId]
    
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
           (@CreditNotePositionId,
           @CreditNoteId,
           @ArticleId,
           @LinkArticleColorSizeId,
           @SortNumber,
           @ArticleNumber,
           @MyArticleNumber,
           @HaveBetterment,
           @HaveSubArticle,
           @ShowBetterment,
           GETDATE(),
           @ParentArticle,
           @WeightValue,
           @WeightUnitId,
           @WeightUnitShow,
           @WeightUnitFactor,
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
           @Absolute,
           @BuyingPriceList,
           @BuyingPricePosition,
           @SellingPriceList,
           @SellingPricePosition,
           @DiscountValue,
           @DiscountType,
           @SupplierId,
           @SupplierName,
           @SupplierNameAffex,
           @MarginValue,
           @SaleTaxId,
           @SalePercent,
           @SaleTaxIsActive,
           @Relay,
           @RelayComplete,
           @EarlyDeliveryDate,
           @LatestDeliveryDate,
           @PrintPosition,
           @PrintPositionOnlyPrice,
           @HandleLacs,
           @DirectDispatch,
           @IndentPositionId,
           @LieferscheinPositionId,
           @IsExpense,
           @CustomerToAppoint,
           @ToHoldOutForCustomer,
           @IsTemp,
           @RelayEK,
           @PrintBettermentPriceSummary,
           @SaleTaxFree,
           @IsProductionArticle,
           @BelongsToPosition,
           @BelongsToQuantityNumeratorAmount,
           @BelongsToQuantityNumeratorUnit,
           @BelongsToQuantityDenominatorAmount,
           @BelongsToQuantityDenominatorUnit,
           @BelongsToQuantityTypeName,
           @BelongsToResultRoundDigits,
           @StockPrice,
           @StockType,
           @InvoicePositionId,
           @DeliveryCountryId,
           @JobReference,
           @DeliveryNotice,
           @ContactNotice,
		   @PackageExpenseUnitAmount,
		   @PackageExpenseUnitUnit,
           @SellingPriceBaseQuantityAmount,
           @SellingPriceBaseQuantityUnit,
           @BuyingPriceBaseQuantityAmount,
           @BuyingPriceBaseQuantityUnit,
           @PurchaseOrderBaseQuantityAmount,
           @PurchaseOrderBaseQuantityUnit,
           @SupplierCurrencyId,
           @SupplierCurrencyFactor,
           @IndentAdministrativeUserId
    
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

IF @InvoicePositionId IS NOT NULL
    UPDATE [InvoicePosition] SET [AmountOnCreditNotes] = [AmountOnCreditNotes] + @SellingPriceComplete WHERE [InvoicePosition].[InvoicePositionId] = @InvoicePositionId

SELECT @NewTimestamp = [CreditNotePosition].[TIMESTAMP] FROM [CreditNotePosition] WHERE [CreditNotePosition].[CreditNotePositionId] = @CreditNotePositionId";
                    // The first group of parameters is read with ReadProperty, which returns
                    // stored values without authorization checks.
                    cmd.Parameters.Add("CreditNotePositionId", SqlType.UniqueIdentifier).Value = ReadProperty(CreditNotePositionIdProperty);
                    cmd.Parameters.Add("CreditNoteId", SqlType.BigInt).Value = creditNote.CreditNoteId;
                    cmd.Parameters.Add("ArticleId", SqlType.BigInt).Value = ReadProperty(ArticleIdProperty);
                    cmd.Parameters.Add("LinkArticleColorSizeId", SqlType.BigInt).Value = ReadProperty(LinkArticleColorSizeIdProperty);
                    cmd.Parameters.Add("SortNumber", SqlType.BigInt).Value = ReadProperty(SortNumberProperty);
                    cmd.Parameters.Add("ArticleNumber", SqlType.VarChar, 40).Value = ReadProperty(ArticleNumberProperty);
                    cmd.Parameters.Add("MyArticleNumber", SqlType.VarChar, 40).Value = ReadProperty(MyArticleNumberProperty);
                    cmd.Parameters.Add("HaveBetterment", SqlType.BigInt).Value = ReadProperty(HaveBettermentProperty);
                    cmd.Parameters.Add("HaveSubArticle", SqlType.BigInt).Value = ReadProperty(HaveSubArticleProperty);
                    cmd.Parameters.Add("ShowBetterment", SqlType.BigInt).Value = ReadProperty(ShowBettermentProperty);
                    cmd.Parameters.Add("DateInsert", SqlType.DateTime).Value = ReadProperty(DateInsertProperty).DBValue;
                    cmd.Parameters.Add("ParentArticle", SqlType.BigInt).Value = ReadProperty(ParentPositionIdProperty);
                    cmd.Parameters.Add("WeightValue", SqlType.Decimal).Value = ReadProperty(WeightValueProperty);
                    cmd.Parameters.Add("WeightUnitId", SqlType.Int).Value = ReadProperty(WeightUnitIdProperty);
                    cmd.Parameters.Add("WeightUnitShow", SqlType.VarChar, 50).Value = ReadProperty(WeightUnitShowProperty);
                    cmd.Parameters.Add("WeightUnitFactor", SqlType.Real).Value = ReadProperty(WeightUnitFactorProperty);
                    cmd.Parameters.Add("SelfDefined1", SqlType.VarChar).Value = ReadProperty(SelfDefined1Property);
                    cmd.Parameters.Add("SelfDefined2", SqlType.VarChar).Value = ReadProperty(SelfDefined2Property);
                    cmd.Parameters.Add("SelfDefined3", SqlType.VarChar).Value = ReadProperty(SelfDefined3Property);
                    cmd.Parameters.Add("SelfDefined4", SqlType.VarChar).Value = ReadProperty(SelfDefined4Property);
                    cmd.Parameters.Add("SelfDefined5", SqlType.VarChar).Value = ReadProperty(SelfDefined5Property);
                    cmd.Parameters.Add("ArticleNotice", SqlType.VarChar).Value = ReadProperty(ArticleNoticeProperty);
                    cmd.Parameters.Add("ArticleWarning", SqlType.VarChar).Value = ReadProperty(ArticleWarningProperty);
                    cmd.Parameters.Add("PremiumAllowed", SqlType.Bit).Value = ReadProperty(PremiumAllowedProperty);
                    cmd.Parameters.Add("DiscountArticle", SqlType.Bit).Value = ReadProperty(DiscountArticleProperty);
                    cmd.Parameters.Add("UpdateTime", SqlType.DateTime).Value = ReadProperty(UpdateTimeProperty).DBValue;
                    cmd.Parameters.Add("ColorId", SqlType.BigInt).Value = ReadProperty(ColorIdProperty);
                    // The supplier colour name is written to the CustomerColorName column, and the
                    // supplier size name to CustomerSizeName. Child_Fetch reads them back from
                    // columns 30 and 34 into the same properties.
                    cmd.Parameters.Add("CustomerColorName", SqlType.VarChar).Value = ReadProperty(SupplierColorNameProperty);
                    cmd.Parameters.Add("AgentColorName", SqlType.VarChar).Value = ReadProperty(AgentColorNameProperty);
                    cmd.Parameters.Add("ContactPersonColorName", SqlType.VarChar).Value = ReadProperty(ContactPersonColorNameProperty);
                    cmd.Parameters.Add("SizeId", SqlType.BigInt).Value = ReadProperty(SizeIdProperty);
                    cmd.Parameters.Add("CustomerSizeName", SqlType.VarChar).Value = ReadProperty(SupplierSizeNameProperty);
                    cmd.Parameters.Add("AgentSizeName", SqlType.VarChar).Value = ReadProperty(AgentSizeNameProperty);
                    cmd.Parameters.Add("ContactPersonSizeName", SqlType.VarChar).Value = ReadProperty(ContactPersonSizeNameProperty);
                    cmd.Parameters.Add("Absolute", SqlType.Bit).Value = ReadProperty(AbsoluteProperty);
                    // Price parameters are declared as precision 16 and scale 4, which the Min and
                    // Max rules in AddBusinessRules are sized to fit.
                    var buyingPriceListParameter = cmd.Parameters.Add("BuyingPriceList", SqlType.Decimal);
                    buyingPriceListParameter.Value = ReadProperty(BuyingPriceListProperty);
                    buyingPriceListParameter.Precision = 16;
                    buyingPriceListParameter.Scale = 4;
                    var buyingPricePositionParameter = cmd.Parameters.Add("BuyingPricePosition", SqlType.Decimal);
                    buyingPricePositionParameter.Value = ReadProperty(BuyingPricePositionProperty);
                    buyingPricePositionParameter.Precision = 16;
                    buyingPricePositionParameter.Scale = 4;
                    var sellingPriceListParameter = cmd.Parameters.Add("SellingPriceList", SqlType.Decimal);
                    sellingPriceListParameter.Value = ReadProperty(SellingPriceListProperty);
                    sellingPriceListParameter.Precision = 16;
                    sellingPriceListParameter.Scale = 4;
                    var sellingPricePositionParameter = cmd.Parameters.Add("SellingPricePosition", SqlType.Decimal);
                    sellingPricePositionParameter.Value = ReadProperty(SellingPricePositionProperty);
                    sellingPricePositionParameter.Precision = 16;
                    sellingPricePositionParameter.Scale = 4;
                    var discountValueParameter = cmd.Parameters.Add("DiscountValue", SqlType.Decimal);
                    discountValueParameter.Value = ReadProperty(SellingPriceDiscountValueProperty);
                    discountValueParameter.Precision = 16;
                    discountValueParameter.Scale = 4;
                    cmd.Parameters.Add("DiscountType", SqlType.Bit).Value = ReadProperty(SellingPriceDiscountTypeProperty);
                    cmd.Parameters.Add("SupplierId", SqlType.BigInt).Value = ReadProperty(SupplierIdProperty);
                    cmd.Parameters.Add("SupplierName", SqlType.VarChar, 80).Value = ReadProperty(SupplierNameProperty);
                    cmd.Parameters.Add("SupplierNameAffex", SqlType.VarChar, 80).Value = ReadProperty(SupplierNameAffexProperty);
                    cmd.Parameters.Add("MarginValue", SqlType.Int).Value = ReadProperty(MarginValueProperty);
                    cmd.Parameters.Add("SaleTaxId", SqlType.BigInt).Value = ReadProperty(SaleTaxIdProperty);
                    // Declared as decimal(4,2), so the tax percentage must be below 100 with at
                    // most two decimals.
                    var salePercentParameter = cmd.Parameters.Add("SalePercent", SqlType.Decimal);
                    salePercentParameter.Value = ReadProperty(SalePercentProperty);
                    salePercentParameter.Precision = 4;
                    salePercentParameter.Scale = 2;
                    cmd.Parameters.Add("SaleTaxIsActive", SqlType.Bit).Value = ReadProperty(SaleTaxIsActiveProperty);
                    // The relay list is stored as a string and parsed again by
                    // SmallRelayList.GetRelayList on fetch.
                    cmd.Parameters.Add("Relay", SqlType.VarChar).Value = ReadProperty(SellingRelaysProperty).GetRelayString();
                    cmd.Parameters.Add("RelayComplete", SqlType.Bit).Value = ReadProperty(RelayCompleteProperty);
                    cmd.Parameters.Add("EarlyDeliveryDate", SqlType.DateTime).Value = ReadProperty(EarlyDeliveryDateProperty);
                    cmd.Parameters.Add("LatestDeliveryDate", SqlType.DateTime).Value = ReadProperty(LatestDeliveryDateProperty);
                    cmd.Parameters.Add("PrintPosition", SqlType.Bit).Value = ReadProperty(PrintPositionProperty);
                    cmd.Parameters.Add("PrintPositionOnlyPrice", SqlType.Bit).Value = ReadProperty(PrintPositionOnlyPriceProperty);
                    cmd.Parameters.Add("HandleLacs", SqlType.BigInt).Value = ReadProperty(HandleLacsProperty);
                    cmd.Parameters.Add("DirectDispatch", SqlType.Bit).Value = ReadProperty(DirectDispatchProperty);
                    cmd.Parameters.Add("IndentPositionId", SqlType.BigInt).Value = ReadProperty(IndentPositionIdProperty);
                    cmd.Parameters.Add("LieferscheinPositionId", SqlType.BigInt).Value = ReadProperty(LieferscheinPositionIdProperty);
                    cmd.Parameters.Add("IsExpense", SqlType.Bit).Value = ReadProperty(IsExpenseProperty);
                    cmd.Parameters.Add("CustomerToAppoint", SqlType.Bit).Value = ReadProperty(CustomerToAppointProperty);
                    cmd.Parameters.Add("ToHoldOutForCustomer", SqlType.Bit).Value = ReadProperty(ToHoldOutForCustomerProperty);
                    cmd.Parameters.Add("IsTemp", SqlType.Bit).Value = ReadProperty(IsTempProperty);
                    cmd.Parameters.Add("RelayEK", SqlType.VarChar).Value = ReadProperty(BuyingRelaysProperty).GetRelayString();
                    cmd.Parameters.Add("PrintBettermentPriceSummary", SqlType.Bit).Value = ReadProperty(PrintBettermentPriceSummaryProperty);
                    cmd.Parameters.Add("SaleTaxFree", SqlType.Bit).Value = ReadProperty(SaleTaxFreeProperty);
                    cmd.Parameters.Add("IsProductionArticle", SqlType.Bit).Value = ReadProperty(IsProductionArticleProperty);
                    cmd.Parameters.Add("BelongsToPosition", SqlType.BigInt).Value = ReadProperty(BelongsToPositionProperty);
                    var stockPriceParameter = cmd.Parameters.Add("StockPrice", SqlType.Decimal);
                    var stockPrice = ReadProperty(StockPriceProperty);
                    // A null StockPrice is sent as DBNull, otherwise its value is sent.
                    stockPriceParameter.Value = (stockPrice != null) ? (object)stockPrice.Value : DBNull.Value;
                    stockPriceParameter.Precision = 16;
                    stockPriceParameter.Scale = 4;
                    // Written negated, mirroring the negation in Child_Fetch column 81.
                    cmd.Parameters.Add("StockType", SqlType.Bit).Value = !ReadProperty(IsStockArticleProperty); // negated in der Datenbank
                    var invoicePositionIdParameter = ReadProperty<long?>(InvoicePositionIdProperty);
                    // Null becomes DBNull, which makes the IF in the batch skip the
                    // AmountOnCreditNotes update.
                    cmd.Parameters.Add("InvoicePositionId", SqlType.BigInt).Value = invoicePositionIdParameter ?? (object)DBNull.Value;
                    // Output parameter filled by the final SELECT and read after execution into
                    // _timestamp.
                    cmd.Parameters.Add("NewTimestamp", SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;

                    // The remaining parameters read the public getters, so the bypass keeps
                    // property checks out of those reads.
                    using (BypassPropertyChecks)
                    {
                        cmd.Parameters.Add("ArticleCountryOfOriginId", SqlType.Int).Value = ArticleCountryOfOriginId ?? (object)DBNull.Value;
                        cmd.Parameters.Add("DeliveryCountryId", SqlType.Int).Value = DeliveryCountryId;
                        // SellingPrice is the amount added to the invoice position's
                        // AmountOnCreditNotes. On a Storno credit note with a negative price this
                        // lowers the total again.
                        var sellingPriceCompleteParameter = cmd.Parameters.Add("SellingPriceComplete", SqlType.Decimal);
                        sellingPriceCompleteParameter.Value = SellingPrice;
                        sellingPriceCompleteParameter.Precision = 16;
                        sellingPriceCompleteParameter.Scale = 4;
                        cmd.Parameters.Add("JobReference", SqlType.VarChar, 255).Value = JobReference;
                        cmd.Parameters.Add("DeliveryNotice", SqlType.VarChar, 255).Value = DeliveryNotice;
                        cmd.Parameters.Add("ContactNotice", SqlType.VarChar, 255).Value = ContactNotice;
                        // Each call adds the amount and unit parameters for one Quantity under the
                        // given prefix. The batch expects names such as @QuantityAmount and
                        // @QuantityUnit, so the prefixes must match the column names.
                        QuantitySqlConverter.FillCommand(cmd, "BuyingPriceBaseQuantity", BuyingPriceBaseQuantity);
                        QuantitySqlConverter.FillCommand(cmd, "PurchaseOrderBaseQuantity", PurchaseOrderBaseQuantity);
                        QuantitySqlConverter.FillCommand(cmd, "SellingPriceBaseQuantity", SellingPriceBaseQuantity);
                        QuantitySqlConverter.FillCommand(cmd, "PackageExpenseUnit", PackageExpenseUnit);
                        QuantitySqlConverter.FillCommand(cmd, "Quantity", Quantity);
                        QuantitySqlConverter.FillCommand(cmd, "BelongsToQuantityNumerator", BelongsToQuantityNumerator);
                        QuantitySqlConverter.FillCommand(cmd, "BelongsToQuantityDenominator", BelongsToQuantityDenominator);
                        cmd.Parameters.Add("BelongsToResultRoundDigits", SqlType.Int).Value = BelongsToResultRoundDigits;
                        // The enum is written to a VarChar(20) column, and Child_Fetch parses that
                        // column back with Enum.Parse by name.
                        cmd.Parameters.Add("BelongsToQuantityTypeName", SqlType.VarChar, 20).Value = BelongsToQuantityType;
                        cmd.Parameters.Add("SupplierCurrencyId", SqlType.BigInt).Value = SupplierCurrencyId;


                        // Scale 6 here, unlike the scale-4 prices, preserves six fractional digits
                        // of the currency factor.
                        var supplierCurrencyFactorParameter = cmd.Parameters.Add("SupplierCurrencyFactor", SqlType.Decimal);
                        supplierCurrencyFactorParameter.Value = SupplierCurrencyFactor;
                        supplierCurrencyFactorParameter.Precision = 16;
                        supplierCurrencyFactorParameter.Scale = 6;

                        cmd.Parameters.Add("IndentAdministrativeUserId", SqlType.BigInt).Value = IndentAdministrativeUserId ?? (object)DBNull.Value;

                        cmd.Parameters.Add("CustomerTextArticleName", SqlType.VarChar).Value = CustomerTextArticleName;
                        cmd.Parameters.Add("CustomerTextArticleDescription", SqlType.VarChar).Value = CustomerTextArticleDescription;
                        cmd.Parameters.Add("CustomerTextInternText", SqlType.VarChar).Value = CustomerTextInternText;
                        cmd.Parameters.Add("CustomerTextTenderPositionText", SqlType.VarChar).Value = CustomerTextTenderPositionText;
                        cmd.Parameters.Add("CustomerTextPackingListInvoiceText", SqlType.VarChar).Value = CustomerTextPackingListInvoiceText;
                        cmd.Parameters.Add("CustomerTextIndentConfirmationText", SqlType.VarChar).Value = CustomerTextIndentConfirmationText;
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

                    // Runs the INSERT, the conditional invoice update and the timestamp SELECT in
                    // one round trip.
                    cmd.ExecuteNonQuery();

                    // Keeps the server-assigned row version from the output parameter.
                    _timestamp = (byte[])cmd.Parameters["NewTimestamp"].Value;
                }
                // Saves the betterment and storage-correction collections after the position row
                // exists, passing this position and the credit note to their child methods.
                FieldManager.UpdateChildren(this, creditNote);
            }
        }

        private void Child_Update(CreditNote creditNote)
        {
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Goes through the data portal so that CSLA runs Child_Create(InvoicePosition, long) and
        /// marks the result as a new child.
        /// </summary>
        public static CreditNotePositionItem Create(InvoicePosition invoicePosition, long indentId)
        {
            return DataPortal.CreateChild<CreditNotePositionItem>(invoicePosition, indentId);
        }

        /// <summary>
        /// Runs the indent-based Child_Create and returns a new child with no price limit, tax
        /// active and no betterments.
        /// </summary>
        public static CreditNotePositionItem Create(IndentPosition indentPosition)
        {
            return DataPortal.CreateChild<CreditNotePositionItem>(indentPosition);
        }

        /// <summary>
        /// Creates a position from the current row of the reader through Child_Fetch; the caller
        /// positions the reader on each row.
        /// </summary>
        public static CreditNotePositionItem Fetch(Csla.Data.SafeDataReader dr)
        {
            return DataPortal.FetchChild<CreditNotePositionItem>(dr);
        }

        /// <summary>
        /// Prepares an existing position to be saved again as a cancelling copy. It negates the
        /// quantity, gives it a new key, marks it new so the next save inserts a fresh row, and
        /// cascades the same call to every betterment and storage correction.
        /// </summary>
        public void MarkForCanceling()
        {
            // The setter negates the position and pushes the new quantity into each betterment;
            // for example, 5 pieces become -5 pieces. A position handled this way passes
            // CheckQuantityPriceRule under a Storno credit note.
            Quantity *= -1;
            // A new key is needed because the row will be inserted again, not updated.
            CreditNotePositionId = Guid.NewGuid();
            // Marks the object new, so the parent save calls Child_Insert for it.
            MarkNew();

            // Betterments are cancelled after the quantity has already been pushed into them by
            // the setter above.
            foreach(var creditNoteBettermentItem in CreditNoteBetterments)
            {
                creditNoteBettermentItem.MarkForCanceling();
            }

            foreach (var creditNoteStorageCorrectionItem in StorageCorrections)
            {
                creditNoteStorageCorrectionItem.MarkForCanceling();
            }
        }

        /// <summary>
        /// Computes the quantity of a dependent position for a given parent quantity, using the
        /// ratio fields of tenderPosition. For the Unique type the numerator is returned unchanged
        /// whatever itemQuantity is. Any other type delegates to CalculateRoundetQuantity with the
        /// item quantity, denominator, numerator, rounding digits and type.
        /// </summary>
        public static Quantity GetChildQuantityForParentQuantity(CreditNotePositionItem tenderPosition, Quantity itemQuantity)
        {
            Quantity newBelongsToQuantity;
            // Unique means the dependent quantity is fixed and does not scale with the parent.
            if (tenderPosition.BelongsToQuantityType == QuantityTypeEnum.Unique)
            {
                newBelongsToQuantity = tenderPosition.BelongsToQuantityNumerator; // use the same value for a unique one
            }
            else
            {
                // Scaling and rounding are done by the combination dialog model's helper, so this
                // method only picks the case and passes the stored ratio through.
                newBelongsToQuantity = DialogModels.AddCombinationDialogModel.ChildElement.CalculateRoundetQuantity(
                    itemQuantity,
                    tenderPosition.BelongsToQuantityDenominator,
                    tenderPosition.BelongsToQuantityNumerator,
                    tenderPosition.BelongsToResultRoundDigits,
                    tenderPosition.BelongsToQuantityType);
            }
            return newBelongsToQuantity;
        }

        /// <summary>
        /// Re-runs all business rules, for example after the parent credit note's IsStorno state
        /// changes. That change does not trigger CheckQuantityPriceRule by itself.
        /// </summary>
        public void CheckValidationRules()
        {
            BusinessRules.CheckRules();
        }
        #endregion
    }
}
