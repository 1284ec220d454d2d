/*
 * Holds the shared state and price logic of a betterment position as CSLA managed properties: the
 * chosen detail and position ids, setup costs, buying list and position prices, and the ratio that
 * ties its quantity to a parent position. Price totals are derived on read from these values, the
 * base quantities, the discount and tax settings and the supplier currency factor. A business rule
 * on Quantity calls CalculatePricesFromRelays, which refreshes the buying list price first and
 * then the selling list price from special prices, margin calculation or the relay list, in that
 * order. The detail and position objects are loaded lazily and cached in fields.
 */
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.RightsManagement;
using Beldelin.PromotionalOffice.Common.Security;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.DialogModels;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination;
using Beldelin.PromotionalOffice.Library.DialogModels.SelectArticleDetailModel;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
using Beldelin.PromotionalOffice.Logging;
using Beldelin.PromotionalOffice.Module.Translator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace Beldelin.PromotionalOffice.Library.Models.Base
{
  /// <summary>
  /// The self-referencing constraint on T lets the private rule classes cast the rule target back
  /// to the concrete type and call its protected internal price methods.
  /// </summary>
  [Serializable]
  public abstract class POBettermentBase<T> : POPositionBettermentBase<T>
      where T : POBettermentBase<T>
  {
    #region Logger

    /// <summary>
    /// Used only for the debug trace written when a selling price comes from the special price
    /// list.
    /// </summary>
    private static readonly IPOLog log = POLogManager.GetLogger(typeof(POBettermentBase<T>));

    #endregion Logger

    //dummy variable to enable CodeSnippet for PropertyChecks
    private static int dummy = 0;

    #region Business Methods

    #region Properties

    protected static readonly PropertyInfo<bool> DoNotPrintIfPriceSummaryOnPositionProperty =
      RegisterProperty<bool>(p => p.DoNotPrintIfPriceSummaryOnPosition);

    public bool DoNotPrintIfPriceSummaryOnPosition
    {
      get { return GetProperty(DoNotPrintIfPriceSummaryOnPositionProperty); }
      set { SetProperty(DoNotPrintIfPriceSummaryOnPositionProperty, value); }
    }

    /// <summary>
    /// CalculateRoundetQuantity in SetQuantity takes its Denominator and Numerator to turn the
    /// parent position quantity into this quantity.
    /// </summary>
    private static readonly PropertyInfo<UnitRatio> RatioToPositionProperty =
      RegisterProperty<UnitRatio>(p => p.RatioToPosition);

    public UnitRatio RatioToPosition
    {
      get { return GetProperty(RatioToPositionProperty); }
      set { SetProperty(RatioToPositionProperty, value); }
    }

    private static readonly PropertyInfo<QuantityTypeEnum> BelongsToQuantityTypeProperty =
      RegisterProperty<QuantityTypeEnum>(p => p.BelongsToQuantityType);

    public QuantityTypeEnum BelongsToQuantityType
    {
      get { return GetProperty(BelongsToQuantityTypeProperty); }
      set { SetProperty(BelongsToQuantityTypeProperty, value); }
    }

    /// <summary>
    /// Registered with an explicit name and a default of 6, so the digits passed to
    /// CalculateRoundetQuantity are 6 unless set otherwise.
    /// </summary>
    private static readonly PropertyInfo<int> BelongsToResultRoundDigitsProperty =
      RegisterProperty<int>(p => p.BelongsToResultRoundDigits, "BelongsToResultRoundDigits", 6);

    public int BelongsToResultRoundDigits
    {
      get { return GetProperty(BelongsToResultRoundDigitsProperty); }
      set { SetProperty(BelongsToResultRoundDigitsProperty, value); }
    }

    private static readonly PropertyInfo<long> BettermentDetailsIdProperty =
      RegisterProperty<long>(p => p.BettermentDetailsId);

    public long BettermentDetailsId
    {
      get { return GetProperty(BettermentDetailsIdProperty); }
      // The value is silently dropped while UseNoDetail is true, that is while
      // BettermentPositionId is 9000000 or more, so the result depends on which of the two ids is
      // assigned first.
      set
      {
        if (UseNoDetail)
        {
          return;
        }

        SetProperty(BettermentDetailsIdProperty, value);
      }
    }

    private static readonly PropertyInfo<long> BettermentPositionIdProperty =
      RegisterProperty<long>(p => p.BettermentPositionId);

    public long BettermentPositionId
    {
      get { return GetProperty(BettermentPositionIdProperty); }
      // Dropped without error when BettermentLockedForChanges is true; the base class never locks,
      // so only derived classes can make this a no-op.
      set
      {
        if (BettermentLockedForChanges)
        {
          return;
        }

        SetProperty(BettermentPositionIdProperty, value);
      }
    }

    private static readonly PropertyInfo<int> BettermentTimeProperty =
      RegisterProperty<int>(p => p.BettermentTime);

    public int BettermentTime
    {
      get { return GetProperty(BettermentTimeProperty); }
      set { SetProperty(BettermentTimeProperty, value); }
    }

    /// <summary>
    /// Both constructors start this as an 8-byte array rather than null.
    /// </summary>
    private static readonly PropertyInfo<byte[]> TimestampProperty = RegisterProperty<byte[]>(p => p.Timestamp);

    public byte[] Timestamp
    {
      get { return GetProperty(TimestampProperty); }
      set { SetProperty(TimestampProperty, value); }
    }

    private static readonly PropertyInfo<string> SetupCostDescriptionProperty =
      RegisterProperty<string>(p => p.SetupCostDescription);

    public string SetupCostDescription
    {
      get { return GetProperty(SetupCostDescriptionProperty); }
      set { SetProperty(SetupCostDescriptionProperty, value); }
    }

    /// <summary>
    /// SetupCostEK is added to the buying totals in CalculateBuyingPrice and
    /// CalculateBuyingPriceEuro; SetupCostVK below is added to the selling total.
    /// </summary>
    private static readonly PropertyInfo<decimal> SetupCostEKProperty =
      RegisterProperty<decimal>(p => p.SetupCostEK);

    public decimal SetupCostEK
    {
      get { return GetProperty(SetupCostEKProperty); }
      set { SetProperty(SetupCostEKProperty, value); }
    }

    private static readonly PropertyInfo<decimal> SetupCostVKProperty =
      RegisterProperty<decimal>(p => p.SetupCostVK);

    public decimal SetupCostVK
    {
      get { return GetProperty(SetupCostVKProperty); }
      set { SetProperty(SetupCostVKProperty, value); }
    }

    private static readonly PropertyInfo<decimal> BuyingPricePositionProperty =
      RegisterProperty<decimal>(p => p.BuyingPricePosition);

    public decimal BuyingPricePosition
    {
      get { return GetProperty(BuyingPricePositionProperty); }
      set { SetProperty(BuyingPricePositionProperty, value); }
    }

    private static readonly PropertyInfo<decimal> BuyingPriceListProperty =
      RegisterProperty<decimal>(p => p.BuyingPriceList);

    public decimal BuyingPriceList
    {
      get { return GetProperty(BuyingPriceListProperty); }
      // The old list price is compared before it is stored: a position price still equal to the
      // list price follows the new list price, while a price that differs is kept. Example: list
      // 10 and position 10, set list to 12, position becomes 12; with position 11 it stays 11.
      set
      {
        if (BuyingPricePosition == BuyingPriceList)
        {
          BuyingPricePosition = value;
        }

        SetProperty(BuyingPriceListProperty, value);
      }
    }

    /// <summary>
    /// Defaults to Language.DefaultLanguage until set through the internal ShowLanguage property.
    /// </summary>
    private Language showLanguage = Language.DefaultLanguage;

    public bool IsBetterment
    {
      get { return true; }
    }

    public string PositionName
    {
      // Reading this loads and caches BettermentPositionObject on first use.
      get { return BettermentPositionObject.ShortShowString; }
    }

    public string BettermentName
    {
      get { return CustomerTextArticleName; }
    }

    /// <summary>
    /// These detail accessors go through BettermentDetailsObject, which may create new details for
    /// CustomerId when no detail id is set.
    /// </summary>
    public string BettermentDetailName
    {
      get { return BettermentDetailsObject.BettermentTypeName; }
    }

    public string BettermentDetailColors
    {
      get { return BettermentDetailsObject.Colors; }
    }

    public string BettermentDetailFormat
    {
      get { return BettermentDetailsObject.Format; }
    }

    public string BettermentDetailText
    {
      get { return BettermentDetailsObject.BettermentPositionText; }
    }

    /// <summary>
    /// Cache for BettermentDetail only; BettermentDetailsObject keeps its own cache in
    /// usedBettermentDetailsObject.
    /// </summary>
    private BettermentDetails bettermentDetail;

    private BettermentPosition bettermentPositionObject;

    public BettermentDetails BettermentDetail
    {
      get
      {
        // Loaded once by the id current at first access and not reloaded if BettermentDetailsId
        // changes later.
        if (bettermentDetail == null)
        {
          bettermentDetail = BettermentDetails.GetByPrimaryId(BettermentDetailsId);
        }
        return bettermentDetail;
      }
    }

    public void SetQuantity(Quantity positionQuantity)
    {
      // Rounds the parent quantity scaled by the numerator and denominator of RatioToPosition to
      // BelongsToResultRoundDigits, according to BelongsToQuantityType.
      Quantity newQuantity = DialogModels.AddCombinationDialogModel.ChildElement.CalculateRoundetQuantity(positionQuantity,
                                                                   RatioToPosition.Denominator,
                                                                   RatioToPosition.Numerator,
                                                                   BelongsToResultRoundDigits,
                                                                   BelongsToQuantityType);
      Quantity = newQuantity;
    }

    public long AmountOfUnits
    {
      get { return (long)(Quantity / SellingPriceBaseQuantity); }
      // The setter scales units up by the selling base quantity, e.g. 3 units with a base of 100
      // give a quantity of 300; the getter divides back and converts to long.
      set { Quantity = value * SellingPriceBaseQuantity; }
    }

    /// <summary>
    /// Applies the discount to SetupCostVK alone: with VK 200, a percent discount of 10 gives 180
    /// and an absolute discount of 10 gives 190.
    /// </summary>
    public decimal SetupCostVKWithDiscount
    {
      get
      {
        decimal value = SetupCostVK;
        if (SellingPriceDiscountType == true)
        {
          value -= (value * SellingPriceDiscountValue / 100);
        }
        else
        {
          value -= SellingPriceDiscountValue;
        }
        return value;
      }
    }

    /// <summary>
    /// Tax is added to the undiscounted SetupCostVK and only while SaleTaxIsActiv is true: 200 with
    /// 19 percent gives 238.
    /// </summary>
    public decimal SetupCostVKWithTax
    {
      get
      {
        decimal value = SetupCostVK;
        if (SaleTaxIsActiv == true)
        {
          value += (value * SalePercent / 100);
        }
        return value;
      }
    }

    [Bindable(true)]
    public BettermentDetails BettermentDetailsObject
    {
      get
      {
        // With no detail id, a new details object for CustomerId is created once and then reused
        // on every read.
        if (BettermentDetailsId == 0)
        {
          if (usedBettermentDetailsObject == null)
          {
            usedBettermentDetailsObject = Models.Common.BettermentDetails.NewBettermentDetails(CustomerId);
          }
          return usedBettermentDetailsObject;
        }
        else
        {
          if (usedBettermentDetailsObject == null)
          {
            usedBettermentDetailsObject = Models.Common.BettermentDetails.GetByPrimaryId(BettermentDetailsId);
          }
          //need to load the correct Object when the BettermentDetailsId has changed behind our
          //back - preventing sync issues that the bettermentDetailsObject and BettermentDetailsId are not the same
          if (usedBettermentDetailsObject.BettermentDetailsId != BettermentDetailsId)
          {
            usedBettermentDetailsObject = Models.Common.BettermentDetails.GetByPrimaryId(BettermentDetailsId);
          }
          // If loading by id returns nothing, a new details object for CustomerId is returned
          // instead of null.
          if (usedBettermentDetailsObject == null)
          {
            usedBettermentDetailsObject = Models.Common.BettermentDetails.NewBettermentDetails(CustomerId);
          }
          return usedBettermentDetailsObject;
        }
      }
    }

    [Bindable(true)]
    public BettermentPosition BettermentPositionObject
    {
      get
      {
        if (bettermentPositionObject == null)
        {
          // Looked up in the list from BettermentPositionList.GetList(true) and cached; the cache
          // is not cleared when BettermentPositionId changes.
          bettermentPositionObject = BettermentPositionList.GetList(true).GetItem(BettermentPositionId);
        }
        return bettermentPositionObject;
      }
    }

    internal Language ShowLanguage
    {
      get { return showLanguage; }

      set { showLanguage = value; }
    }

    public bool UseNoDetail
    {
      get
      {
        // Ids of 9000000 and above make the BettermentDetailsId setter ignore new values.
        if (BettermentPositionId >= 9000000)
        {
          return true;
        }

        return false;
      }
    }

    #endregion Properties

    /// <summary>
    /// Only set from outside; its Date feeds the relay list price lookups and
    /// LatestDeliveryDateForPriceCalculation.
    /// </summary>
    PODate latestDeliveryDateFromPosition;

    BettermentDetails usedBettermentDetailsObject;

    public PODate LatestDeliveryDateFromPosition
    {
      get
      {
        return latestDeliveryDateFromPosition;
      }
      set
      {
        latestDeliveryDateFromPosition = value;
      }
    }

    public decimal SellingPriceWithTax
    {
      get
      {
        return CalculateSellingPriceWithTax();
      }
    }

    public override decimal Margin
    {
      get
      {
        // Margin is read from the discounted selling total against the buying total after currency
        // conversion, through Calculation.GetMarginWith2Decimals.
        return Calculation.GetMarginWith2Decimals(SellingPricePositionWithDiscount,
                                                  BuyingPricePositionTotalEuro);
      }
      set
      {
        // Setting a margin has no effect while PrintPosition is false, including the call from
        // CalculatePricesFromRelays.
        if (PrintPosition == false)
        {
          return;
        }

        if (Margin.Equals(value) == false)
        {
          //Discount auf 0 setzen, da sonst Marge auch bei Margenänderung nicht geändert wird
          SellingPriceDiscountValue = 0;
          // The margin acts as a factor here: with a euro buying total of 50, a margin of 1.4 sets
          // the selling total to 70.
          SellingPricePositionTotal = BuyingPricePositionTotalEuro * value;
        }
      }
    }

    public decimal BuyingPricePositionTotal
    {
      get
      {
        // The position price is per BuyingPriceBaseQuantity units: 2.50 per 100 with a quantity of
        // 500 gives 12.50.
        return BuyingPricePosition * (Quantity / BuyingPriceBaseQuantity);
      }
    }

    public decimal BuyingPricePositionTotalEuro
    {
      get
      {
        decimal value = BuyingPricePositionTotal;
        // A factor of zero is treated as no conversion rather than zeroing the total; 12.50 with
        // factor 1.1 gives 13.75.
        if (SupplierCurrencyFactor != decimal.Zero)
        {
          value *= SupplierCurrencyFactor;
        }
        return value;
      }
    }

    /// <summary>
    /// Flag the controll that the position itself is locked an won't allow any editing
    /// e.g. it is part of a connected position (matrix-month) and not selected for editing
    /// this value needs to be false to ensure that the BettermentDetailsId can be set (and ONLY this)
    /// if the order of setting the BettermentPositionId and the BettermentDetailsId changes...
    /// </summary>
    /// <value><c>true</c> if [betterment position locked for changes]; otherwise, <c>false</c>.</value>
    public virtual bool BettermentLockedForChanges
    {
      // The base class never locks, so BettermentPositionId is always writable unless a derived
      // class overrides this.
      get
      {
        return false;
      }
    }

    protected override DateTime LatestDeliveryDateForPriceCalculation
    {
      get { return LatestDeliveryDateFromPosition.Date; }
    }

    #endregion Business Methods

    #region Constructors

    protected POBettermentBase()
    {
      // A new object gets its 8-byte Timestamp through the normal setter.
      dummy = 0; // this is to let the CodeSnippet "PropertyChecks" work cause you can't
      // add properties to initialize to empty snippets
      Timestamp = new byte[8];
    }

    /// <summary>
    /// The data reader constructor lets the base load from the reader, then assigns Timestamp
    /// inside BypassPropertyChecks so no rules run on that assignment.
    /// </summary>
    protected POBettermentBase(SafeDataReader dr) : base(dr)
    {
      dummy = 0; // this is to let the CodeSnippet "PropertyChecks" work cause you can't
      // add properties to initialize to empty snippets
      using (BypassPropertyChecks)
      {
        Timestamp = new byte[8];
      }
    }

    protected override void AddCommonRules()
    {
      base.AddCommonRules();
      // Both ids must be nonzero before the object is valid; "PleaseSelect" is the message key for
      // either failure.
      BusinessRules.AddRule(new NotZeroRule(BettermentDetailsIdProperty, "PleaseSelect"));
      BusinessRules.AddRule(new NotZeroRule(BettermentPositionIdProperty, "PleaseSelect"));
      // Any change to Quantity that runs rules triggers a relay price recalculation through
      // CalculatePricesFromRelaysRule.
      BusinessRules.AddRule(new CalculatePricesFromRelaysRule(QuantityProperty));
      BusinessRules.AddRule(new BuyingPricePositionChangedRule(BuyingPricePositionProperty));
    }

    /// <summary>
    /// Declares Quantity as its only input; Execute ignores targets that are not of type T and
    /// recalculates prices from the target's current Quantity.
    /// </summary>
    private class CalculatePricesFromRelaysRule : Csla.Rules.BusinessRule
    {
      public CalculatePricesFromRelaysRule(Csla.Core.IPropertyInfo primaryProperty) : base(primaryProperty)
      {
        InputProperties = new List<Csla.Core.IPropertyInfo> { PrimaryProperty };
      }

      protected override void Execute(Csla.Rules.RuleContext context)
      {
        T target = context.Target as T;
        if (target == null)
        {
          return;
        }

        target.CalculatePricesFromRelays(target.Quantity);
      }
    }

    private class BuyingPricePositionChangedRule : Csla.Rules.BusinessRule
    {
      public BuyingPricePositionChangedRule(Csla.Core.IPropertyInfo primaryProperty)
        : base(primaryProperty)
      {
        InputProperties = new List<Csla.Core.IPropertyInfo> { PrimaryProperty };
      }
    }
    #endregion Constructors

    #region Calculation

    protected override decimal CalculateSellingPrice()
    {
      // The discount applies to the position total plus SetupCostVK: 100 plus 20 with 10 percent
      // gives 108; an absolute discount of 5 gives 115.
      decimal sellingPrice = SellingPricePositionTotal;
      sellingPrice += SetupCostVK;
      if (SellingPriceDiscountType == true)
      {
        sellingPrice -= (sellingPrice * SellingPriceDiscountValue / 100);
      }
      else
      {
        sellingPrice -= SellingPriceDiscountValue;
      }

      return sellingPrice;
    }

    protected decimal CalculateSellingPriceWithTax()
    {
      // Builds on CalculateSellingPrice, so tax is charged on the discounted sum: 108 with 19
      // percent gives 128.52.
      decimal value = CalculateSellingPrice();
      if (SaleTaxIsActiv == true)
      {
        value += (value * SalePercent / 100);
      }

      return value;
    }

    protected override decimal CalculateBuyingPrice()
    {
      decimal sellingPrice = BuyingPricePositionTotal;
      sellingPrice += SetupCostEK;

      return sellingPrice;
    }

    /// <summary>
    /// SetupCostEK is added after currency conversion, so the factor is not applied to it.
    /// </summary>
    protected override decimal CalculateBuyingPriceEuro()
    {
      decimal value = BuyingPricePositionTotalEuro;
      value += SetupCostEK;
      return value;
    }

    protected internal virtual void CalculatePricesFromRelays(Beldelin.PromotionalOffice.Common.Quantity quantity)
    {
      // A null or zero quantity leaves all prices unchanged.
      if (quantity == null || quantity.Amount == 0)
      {
        return;
      }

      // The buying list price is set first because, through the BuyingPriceList setter, it can
      // also move BuyingPricePosition, and the margin lookup below reads BuyingPricePositionTotal.
      // The unit count is the quantity divided by BuyingPriceBaseQuantity, converted to long.
      BuyingPriceList = RelayListArticle.GetPrice((long)(quantity / BuyingPriceBaseQuantity), false,
                                                  LatestDeliveryDateFromPosition.Date);

      decimal marginPositionPrice = 0;
      if (UseMarginCalculation)
      {
        marginPositionPrice = MarginCalculationList.GetMarginForPositionBuyingPrice(BuyingPricePositionTotal);
      }

      SpecialPriceList specialPriceListArticle =
        SpecialPriceListArticle.GetDateDependentList(InsertDateForPriceCalculation);

      // Special prices win whenever the company right allows them and the list for the insert date
      // has any; margin calculation and the relay list are used only otherwise.
      if (PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.SpecialPrice)
          && specialPriceListArticle.HasSpeacialPrices == true)
      {
        if (log.IsDebugEnabled)
        {
          var sb = new StringBuilder();
          sb.AppendLine("Load price from SpecialPriceListArticle");
          sb.AppendFormat("quantity {0}", quantity);
          sb.AppendFormat("SellingPriceBaseQuantity {0}", SellingPriceBaseQuantity);
          log.Debug(sb.ToString());
        }
        SellingPriceList = specialPriceListArticle.GetPrice((long)(quantity / SellingPriceBaseQuantity), InsertDateForPriceCalculation);
      }
      else
      {
        // A margin from the margin calculation list sets SellingPricePositionTotal through the
        // Margin setter, and the list price is then taken from the resulting position price.
        if (marginPositionPrice != 0)
        {
          Margin = marginPositionPrice;
          SellingPriceList = SellingPricePosition;
        }
        else
        {
          // Without special prices or a margin, the selling list price comes from the relay list
          // with true, where the buying lookup above passes false.
          SellingPriceList = RelayListArticle.GetPrice((long)(quantity / SellingPriceBaseQuantity), true,
                                                       LatestDeliveryDateFromPosition.Date);
        }
      }
    }

    #endregion Calculation

    public virtual void CopyContent<TX>(POBettermentBase<TX> source, POBettermentBase<T> target)
      where TX : POBettermentBase<TX>
    {
      // The base copy runs first, then the betterment fields; the detail id is assigned before the
      // position id, so the target's current position id decides whether the detail id is kept.
      base.CopyContent(source, target);

      target.BettermentDetailsId = source.BettermentDetailsId;
      target.BettermentPositionId = source.BettermentPositionId;
      target.BettermentTime = source.BettermentTime;
      // LoadProperty stores Quantity without running rules on QuantityProperty, so copying does
      // not recalculate relay prices.
      LoadProperty(QuantityProperty, source.Quantity);
      target.SetupCostDescription = source.SetupCostDescription;
      target.SetupCostEK = source.SetupCostEK;
      target.SetupCostVK = source.SetupCostVK;
      // The list price is copied before the position price, so the position price ends up equal to
      // the source's whatever the list-follow logic in BuyingPriceList did.
      target.BuyingPriceList = source.BuyingPriceList;
      target.BuyingPricePosition = source.BuyingPricePosition;

      // The four ratio and print fields are assigned without running property rules.
      using (BypassPropertyChecks)
      {
        target.DoNotPrintIfPriceSummaryOnPosition = source.DoNotPrintIfPriceSummaryOnPosition;
        target.RatioToPosition = source.RatioToPosition;
        target.BelongsToQuantityType = source.BelongsToQuantityType;
        target.BelongsToResultRoundDigits = source.BelongsToResultRoundDigits;
      }
    }

    /// <summary>
    /// With freeSelected any supplier id is accepted and the article number is replaced only when a
    /// non-empty one is given. Otherwise the supplier must be an alternate supplier of ArticleId,
    /// whose article number is then taken, and an unknown id throws InvalidOperationException with
    /// the message key "SupplierNotSpecifiedAsAlternateSupplier".
    /// </summary>
    public void ChangeSupplier(long supplierId, bool freeSelected, string articleNumber)
    {
      Supplier supplier;

      if (freeSelected == true)
      {
        supplier = Supplier.GetSupplier(supplierId);
        if (string.IsNullOrEmpty(articleNumber) == false)
        {
          ArticleNumber = articleNumber;
        }
      }
      else
      {
        AlternateSupplierList alternateSuppliers = AlternateSupplierList.GetListByArticleId(ArticleId);
        AlternateSupplier alternateSupplier = alternateSuppliers.FirstOrDefault(item => item.SupplierId == supplierId);

        if (alternateSupplier == null)
        {
          throw new InvalidOperationException("SupplierNotSpecifiedAsAlternateSupplier");
        }

        supplier = Supplier.GetSupplier(alternateSupplier.SupplierId);
        ArticleNumber = alternateSupplier.ArticleNumber;
      }

      ChangeSupplier(supplier);
    }

    public void ChangeSupplier(long supplierId)
    {
      // This overload always takes the alternate supplier path, so an id that is not an alternate
      // supplier throws.
      ChangeSupplier(supplierId, false, string.Empty);
    }

    internal void ChangeColorSize(ColorSizeChangeParameter colorSizeChangeObject, POBettermentBase<T> newPosition)
    {
      // Unless KeepPrices is set, both buying prices are taken from newPosition, list first so the
      // position price ends equal to the new one. The Quantity rules then run again to refresh
      // selling prices from the relay lists.
      base.ChangeColorSize(colorSizeChangeObject, newPosition);

      if (colorSizeChangeObject.KeepPrices == false)
      {
        BuyingPriceList = newPosition.BuyingPriceList;
        BuyingPricePosition = newPosition.BuyingPricePosition;
      }

      if (colorSizeChangeObject.KeepPrices == false)
      {
        BusinessRules.CheckRules(QuantityProperty);
      }
    }

    public string GetArticleWarning(ITranslatorModule translator, GetArticleActiveInfoCommandResult getArticleActiveInfoCommandResult)
    {
      // Warnings are checked in order, and the first that applies is returned: a deactivated
      // article, then a disabled color/size, then an inactive supplier.
      ArticleActiveInfo articleActiveInfo = getArticleActiveInfoCommandResult.GetByLinkArticleColorSizeId(LinkArticleColorSizeId);
      if (articleActiveInfo != null)
      {
        if (articleActiveInfo.ArticleIsActive == false)
        {
          return string.Format("{0}: {1}", translator.GetLanguageString("DeactivatedBettermentIsUsed"), MyArticleNumber);
        }
        else
        {
          if (articleActiveInfo.ColorSizeIsEnabled == false)
          {
            return string.Format("{0}: {1}({2})", translator.GetLanguageString("DeactivatedBettermentColorSizeIsUsed"), MyArticleNumber, ColorSizeName);
          }
        }
      }

      // The supplier check is reached only when there is no article info or the article and its
      // color/size are both active.
      ActiveSupplierInfo activeSupplierInfo = getArticleActiveInfoCommandResult.GetBySupplierId(SupplierId);
      if (activeSupplierInfo != null && activeSupplierInfo.SupplierIsActive == false)
      {
        return string.Format("{0}: {1}({2})", translator.GetLanguageString("BettermentWithDeactivatedSupplierUsed"), MyArticleNumber, SupplierName);
      }

      // Null means no warning, including when neither article nor supplier info is found.
      return null;
    }
  }
}
