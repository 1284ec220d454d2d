using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using Csla;
using Csla.Core;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.RightsManagement;
using Beldelin.PromotionalOffice.Common.Security;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Helpers;

namespace Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing
{
  /// <summary>
  /// Represents a position in <see cref="IndentProcessingDialogObject" />
  /// </summary>
  [Serializable()]
  public class IndentProcessingDialogObjectPosition : BusinessBase<IndentProcessingDialogObjectPosition>
  {
    #region NonPublicProperties

    /// <summary>
    /// Shared by all instances and only changed through Interlocked in CreateUniqueId. It starts at
    /// 0, so the first id handed out is -1.
    /// </summary>
    private static long lastNewId;

    /// <summary>
    /// Internal id (needed for Csla)
    /// </summary>
    /// <remarks>Has nothing worth, serves only to distinguish between positions</remarks>
    private long IndentProcessingDialogObjectPositionId
    {
      get { return this.GetProperty(IndentProcessingDialogObjectPositionIdProperty); }
    }

    #endregion NonPublicProperties

    #region Methods

    /// <summary>
    /// Create new <see cref="IndentProcessingDialogObjectPosition" />
    /// </summary>
    /// <param name="initialUnit">Initial <see cref="Unit" /> for <see cref="Quantity" /> properties</param>
    public static IndentProcessingDialogObjectPosition CreateNewObject(Unit initialUnit)
    {
      // The unit is passed as a one-element object array so the data portal can hand it to
      // Child_Create(Unit).
      var position = DataPortal.CreateChild<IndentProcessingDialogObjectPosition>(new object[] { initialUnit });
      // The id is set after DataPortal.CreateChild returns. Child_Create does not assign it, so a
      // position built any other way keeps the default id 0.
      position.CreateUniqueId();
      return position;
    }

    /// <summary>
    /// Runs through DataPortal.CreateChild with the unit passed from CreateNewObject. All three
    /// quantity fields start at 0 in that unit, so the quantity properties are never null on a new
    /// position.
    /// </summary>
    protected void Child_Create(Unit initialUnit)
    {
      //Initialize bag (since it's not possible to initialize a Class object in a property)
      LoadProperty(QuantityForStockProperty, new Quantity(0, initialUnit));
      LoadProperty(QuantityForIndentProperty, new Quantity(0, initialUnit));
      LoadProperty(QuantityExtraForIndentProperty, new Quantity(0, initialUnit));

      // Calls the base child initialization after the quantities are loaded.
      Child_Create();
    }

    /// <summary>
    /// Assigns a new negative id, unique within this process
    /// </summary>
    private void CreateUniqueId()
    {
      // Interlocked makes the decrement atomic across threads. Ids run -1, -2, -3 and so on,
      // shared by all positions in the process, so no two positions created here get the same id.
      // Negative values keep these ids apart from any positive id.
      LoadProperty(IndentProcessingDialogObjectPositionIdProperty, Interlocked.Decrement(ref lastNewId));
    }

    /// <summary>
    /// Takes over the data of the given process position
    /// </summary>
    internal void SetData(IndentProcessDialogObjectPosition processPosition)
    {
      // The values are copied through the public setters, so each assignment goes through
      // SetProperty and its rules. The quantities are not copied here.
      LinkArticleColorSizeId = processPosition.LinkArticleColorSizeId;
      IndentPositionId = processPosition.IndentPositionId;
      IndentManagerPositionDataId = processPosition.IndentManagerPositionDataId;
      ArticleName = processPosition.ArticleName;
      SupplierArticleName = processPosition.SupplierArticleName;
      SupplierArticleDescription = processPosition.SupplierArticleDescription;
      ArticleOrderNumber = processPosition.ArticleOrderNumber;
      ColorId = processPosition.ColorId;
      SupplierColorName = processPosition.SupplierColorName;
      SizeId = processPosition.SizeId;
      SupplierSizeName = processPosition.SupplierSizeName;
      BuyingPricePosition = processPosition.BuyingPricePosition;
      EarlyDeliveryDate = processPosition.EarlyDeliveryDate;
      LatestDeliveryDate = processPosition.LatestDeliveryDate;
      SupplierText = processPosition.SupplierText;
      BuyingPriceBaseQuantity = processPosition.BuyingPriceBaseQuantity;
      SellingPriceBaseQuantity = processPosition.SellingPriceBaseQuantity;
      ArticleId = processPosition.ArticleId;
      IndentId = processPosition.IndentId;
      IndentTimestamp = processPosition.IndentTimestamp;
      HandleLacs = processPosition.HandleLacs;
      PurchaseOrderBaseQuantity = processPosition.PurchaseOrderBaseQuantity;
      MinimumPurchaseOrderQuantity = processPosition.MinimumPurchaseOrderQuantity;
    }

    /// <summary>
    /// Returns the quantity of the first <see cref="Betterments" /> entry with a non-zero quantity,
    /// else <see cref="QuantityForIndent" /> plus <see cref="QuantityExtraForIndent" />
    /// </summary>
    public Quantity QuantityForIndentShowInDialog
    {
      get
      {
        // The first betterment whose amount is non-zero takes the place of the ordered amounts.
        // Later betterments are ignored. If there are no betterments, or all of them are zero, the
        // getter returns QuantityForIndent plus QuantityExtraForIndent.
        if (Betterments.Count != 0)
        {
          foreach (IndentProcessingDialogObjectBetterment betterment in Betterments)
          {
            if (betterment.Quantity.Amount != 0)
              return betterment.Quantity;
          }
        }
        return QuantityForIndent + QuantityExtraForIndent;
      }
    }

    /// <summary>
    /// Returns <see cref="ArticleName"/> with custom text if <see cref="Betterments"/> exists
    /// </summary>
    public string ArticleNameShowInDialog
    {
      get
      {
        if (Betterments.Count != 0)
        {
          string name = ArticleName;
          string existDisplayedArticles = string.Empty;
          string newDisplayedArticles = string.Empty;
          // The language is read once and used for every joining word. If it is null, only the
          // joining words built inside the loop use it; the two blocks below then skip their
          // wrapping and return the plain ArticleName.
          var lang = PromotionalOfficePrincipalBase.User.Language;
          foreach (var betterment in Betterments)
          {
            // Betterments with Exists set are listed after the name, behind the "mit" word. The
            // others are listed before it, followed by the "auf" word. Within each group, names
            // are joined by the "und" word.
            if (betterment.Exists)
            {
              // The separator is added only between names, never before the first one.
              if (!String.IsNullOrEmpty(newDisplayedArticles))
              {
                newDisplayedArticles += string.Format(" {0} ", StringHelper.GetStaticTranslation(StringHelper.StaticTranslationTag.und, lang));
              }
              newDisplayedArticles += betterment.ArticleName;
            }
            else
            {
              if (!String.IsNullOrEmpty(existDisplayedArticles))
              {
                existDisplayedArticles += string.Format(" {0} ", StringHelper.GetStaticTranslation(StringHelper.StaticTranslationTag.und, lang));
              }
              existDisplayedArticles += betterment.ArticleName;
            }
          }
          // For example, non-existing "A" and "B" and existing "C" give "A und B auf Name mit C",
          // with the joining words translated into the user's language.
          if (!string.IsNullOrEmpty(existDisplayedArticles) && lang != null)
          {
            name = string.Format("{0} {1} {2}",
                          existDisplayedArticles,
                          StringHelper.GetStaticTranslation(StringHelper.StaticTranslationTag.auf, lang),
                          name);
          }
          if (!string.IsNullOrEmpty(newDisplayedArticles) && lang != null)
          {
            name = string.Format("{0} {1} {2}",
                          name,
                          StringHelper.GetStaticTranslation(StringHelper.StaticTranslationTag.mit, lang),
                          newDisplayedArticles);
          }
          return name;
        }
        return ArticleName;
      }
    }

    /// <summary>
    /// Adds the business rules.
    /// </summary>
    protected override void AddBusinessRules()
    {
      base.AddBusinessRules();

      // Priority 0 makes the non-negative checks run ahead of the default-priority checks below on
      // the same property.
      BusinessRules.AddRule(new NonNegativeQuantityRequiredRule(QuantityForStockProperty) { Priority = 0 });
      BusinessRules.AddRule(new NonNegativeQuantityRequiredRule(QuantityForIndentProperty) { Priority = 0 });

      // These rules take only their own property as input. A change to the company right or to
      // storage areas does not re-run them unless the property is raised again, as OnChildChanged
      // does for QuantityForIndent.
      BusinessRules.AddRule(new CheckQuantityForStockRule(QuantityForStockProperty));
      BusinessRules.AddRule(new CheckQuantityForIndentRule(QuantityForIndentProperty));
    }

    protected override void OnChildChanged(ChildChangedEventArgs e)
    {
      base.OnChildChanged(e);
      // Any change in a child collection (betterments or storage areas) re-raises
      // QuantityForIndent as changed. That re-runs CheckQuantityForIndentRule, so the storage-area
      // sum is checked again even though the quantity itself did not change.
      if (e.ChildObject != null)
      {
        //Children changed => correct quantity of positions
        PropertyHasChanged(QuantityForIndentProperty);
      }
    }

    #endregion //Methods

    #region Constructors

    private IndentProcessingDialogObjectPosition() { }

    #endregion //Constructors

    #region PropertyInfos

    private static readonly PropertyInfo<long> IndentProcessingDialogObjectPositionIdProperty =
        RegisterProperty<long>(p => p.IndentProcessingDialogObjectPositionId, RelationshipTypes.PrivateField);

    /// <summary>
    /// Quantity to order
    /// </summary>
    public Quantity QuantityForIndent
    {
      get { return GetProperty(QuantityForIndentProperty); }
      set { SetProperty(QuantityForIndentProperty, value); }
    }
    private static readonly PropertyInfo<Quantity> QuantityForIndentProperty =
        RegisterProperty<Quantity>(p => p.QuantityForIndent);

    /// <summary>
    /// Quantity for stock
    /// </summary>
    public Quantity QuantityForStock
    {
      get { return GetProperty(QuantityForStockProperty); }
      set { SetProperty(QuantityForStockProperty, value); }
    }
    private static readonly PropertyInfo<Quantity> QuantityForStockProperty =
        RegisterProperty<Quantity>(p => p.QuantityForStock);

    /// <summary>
    /// LinkArticleColorSizeId for sending it back to the server
    /// </summary>
    public long LinkArticleColorSizeId
    {
      get { return GetProperty(LinkArticleColorSizeIdProperty); }
      set { SetProperty(LinkArticleColorSizeIdProperty, value); }
    }
    private static readonly PropertyInfo<long> LinkArticleColorSizeIdProperty =
        RegisterProperty<long>(p => p.LinkArticleColorSizeId);

    public long HandleLacs
    {
      get{ return GetProperty(HandleLacsProperty); }
      set{ SetProperty(HandleLacsProperty, value); }
    }
    private static readonly PropertyInfo<long> HandleLacsProperty = RegisterProperty<long>(p => p.HandleLacs);

    /// <summary>
    /// IndentPositionId for sending it back to the server
    /// </summary>
    public long IndentPositionId
    {
      get { return GetProperty(IndentPositionIdProperty); }
      set { SetProperty(IndentPositionIdProperty, value); }
    }
    private static readonly PropertyInfo<long> IndentPositionIdProperty =
        RegisterProperty<long>(p => p.IndentPositionId);

    /// <summary>
    /// Article name
    /// </summary>
    public string ArticleName
    {
      get { return GetProperty(ArticleNameProperty); }
      set { SetProperty(ArticleNameProperty, value); }
    }
    private static readonly PropertyInfo<string> ArticleNameProperty =
        RegisterProperty<string>(p => p.ArticleName);

    /// <summary>
    /// Article name from supplier
    /// </summary>
    public string SupplierArticleName
    {
      get { return GetProperty(SupplierArticleNameProperty); }
      set { SetProperty(SupplierArticleNameProperty, value); }
    }
    private static readonly PropertyInfo<string> SupplierArticleNameProperty =
        RegisterProperty<string>(p => p.SupplierArticleName);

    /// <summary>
    /// Article description from supplier
    /// </summary>
    public string SupplierArticleDescription
    {
      get { return GetProperty(SupplierArticleDescriptionProperty); }
      set { SetProperty(SupplierArticleDescriptionProperty, value); }
    }
    private static readonly PropertyInfo<string> SupplierArticleDescriptionProperty =
        RegisterProperty<string>(p => p.SupplierArticleDescription);

    /// <summary>
    /// Order number from supplier
    /// </summary>
    public string ArticleOrderNumber
    {
      get { return GetProperty(ArticleOrderNumberProperty); }
      set { SetProperty(ArticleOrderNumberProperty, value); }
    }
    private static readonly PropertyInfo<string> ArticleOrderNumberProperty =
        RegisterProperty<string>(p => p.ArticleOrderNumber);

    /// <summary>
    /// Id of article color for sending it back to the server
    /// </summary>
    public long ColorId
    {
      get { return GetProperty(ColorIdProperty); }
      set { SetProperty(ColorIdProperty, value); }
    }
    private static readonly PropertyInfo<long> ColorIdProperty =
        RegisterProperty<long>(p => p.ColorId);

    /// <summary>
    /// Name of article color
    /// </summary>
    public string SupplierColorName
    {
      get { return GetProperty(SupplierColorNameProperty); }
      set { SetProperty(SupplierColorNameProperty, value); }
    }
    private static readonly PropertyInfo<string> SupplierColorNameProperty =
        RegisterProperty<string>(p => p.SupplierColorName);

    /// <summary>
    /// Id of article size for sending it back to the server
    /// </summary>
    public long SizeId
    {
      get { return GetProperty(SizeIdProperty); }
      set { SetProperty(SizeIdProperty, value); }
    }
    private static readonly PropertyInfo<long> SizeIdProperty =
        RegisterProperty<long>(p => p.SizeId);

    /// <summary>
    /// Name of article size
    /// </summary>
    public string SupplierSizeName
    {
      get { return GetProperty(SupplierSizeNameProperty); }
      set { SetProperty(SupplierSizeNameProperty, value); }
    }
    private static readonly PropertyInfo<string> SupplierSizeNameProperty =
        RegisterProperty<string>(p => p.SupplierSizeName);

    /// <summary>
    /// Buying price of article
    /// </summary>
    public decimal BuyingPricePosition
    {
      get { return GetProperty(BuyingPricePositionProperty); }
      set { SetProperty(BuyingPricePositionProperty, value); }
    }
    private static readonly PropertyInfo<decimal> BuyingPricePositionProperty =
        RegisterProperty<decimal>(p => p.BuyingPricePosition);

    /// <summary>
    /// Latest delivery date for the order
    /// </summary>
    public DateTime LatestDeliveryDate
    {
      // The backing field holds a PODate and the getter casts it to DateTime, so the conversions
      // between PODate and DateTime have to go both ways.
      get { return (DateTime)GetProperty(LatestDeliveryDateProperty); }
      // Each set wraps the value in a new PODate before storing it.
      set { SetProperty(LatestDeliveryDateProperty, new PODate(value)); }
    }
    private static readonly PropertyInfo<PODate> LatestDeliveryDateProperty =
        RegisterProperty<PODate>(p => p.LatestDeliveryDate);

    /// <summary>
    /// Earliest delivery date for the order
    /// </summary>
    public DateTime EarlyDeliveryDate
    {
      get { return GetProperty(EarlyDeliveryDateProperty); }
      set { SetProperty(EarlyDeliveryDateProperty, value); }
    }
    private static readonly PropertyInfo<DateTime> EarlyDeliveryDateProperty =
        RegisterProperty<DateTime>(p => p.EarlyDeliveryDate);

    /// <summary>
    /// Additional text for supplier
    /// </summary>
    public string SupplierText
    {
      get { return GetProperty(SupplierTextProperty); }
      set { SetProperty(SupplierTextProperty, value); }
    }
    private static readonly PropertyInfo<string> SupplierTextProperty =
        RegisterProperty<string>(p => p.SupplierText);

    /// <summary>
    /// ArticleId for sending it back to the server
    /// </summary>
    public long ArticleId
    {
      get { return GetProperty(ArticleIdProperty); }
      set { SetProperty(ArticleIdProperty, value); }
    }
    private static readonly PropertyInfo<long> ArticleIdProperty =
        RegisterProperty<long>(p => p.ArticleId);

    /// <summary>
    /// IndentId for sending it back to the server
    /// </summary>
    public long IndentId
    {
      get { return GetProperty(IndentIdProperty); }
      set { SetProperty(IndentIdProperty, value); }
    }
    private static readonly PropertyInfo<long> IndentIdProperty =
        RegisterProperty<long>(p => p.IndentId);

    /// <summary>
    /// Betterments for order
    /// </summary>
    public IndentProcessingDialogObjectBettermentCollection Betterments
    {
      get
      {
        // The collection is created lazily on first access and loaded with LoadProperty. The
        // getter therefore never returns null, and creating the collection neither raises a change
        // nor marks the object dirty.
        if (!FieldManager.FieldExists(BettermentProperty))
        {
          LoadProperty(BettermentProperty, new IndentProcessingDialogObjectBettermentCollection());
        }
        return GetProperty(BettermentProperty);
      }
    }
    private static readonly PropertyInfo<IndentProcessingDialogObjectBettermentCollection> BettermentProperty =
        RegisterProperty<IndentProcessingDialogObjectBettermentCollection>(p => p.Betterments);

    /// <summary>
    /// Possible storage areas to save ordered articles
    /// </summary>
    public IndentProcessingDialogObjectStorageAreaCollection PossibleStorageAreas
    {
      get
      {
        // Created lazily like Betterments, so the rule can read Count without a null check.
        if (!FieldManager.FieldExists(PossibleStorageAreasProperty))
        {
          LoadProperty(PossibleStorageAreasProperty, new IndentProcessingDialogObjectStorageAreaCollection());
        }
        return GetProperty(PossibleStorageAreasProperty);
      }
    }
    private static readonly PropertyInfo<IndentProcessingDialogObjectStorageAreaCollection> PossibleStorageAreasProperty =
        RegisterProperty<IndentProcessingDialogObjectStorageAreaCollection>(p => p.PossibleStorageAreas);

    public Guid IndentManagerPositionDataId
    {
      get { return GetProperty(IndentManagerPositionDataIdProperty); }
      set { SetProperty(IndentManagerPositionDataIdProperty, value); }
    }
    private static readonly PropertyInfo<Guid> IndentManagerPositionDataIdProperty =
        RegisterProperty<Guid>(p => p.IndentManagerPositionDataId);

    /// <summary>
    /// Extra quantity to order
    /// </summary>
    public Quantity QuantityExtraForIndent
    {
      get { return GetProperty(QuantityExtraForIndentProperty); }
      set { SetProperty(QuantityExtraForIndentProperty, value); }
    }
    private static readonly PropertyInfo<Quantity> QuantityExtraForIndentProperty =
      RegisterProperty<Quantity>(p => p.QuantityExtraForIndent);

    /// <summary>
    /// IndentTimestamp for save check
    /// </summary>
    public byte[] IndentTimestamp
    {
      get { return GetProperty(IndentTimestampProperty); }
      set { SetProperty(IndentTimestampProperty, value); }
    }
    private static readonly PropertyInfo<byte[]> IndentTimestampProperty =
      RegisterProperty<byte[]>(p => p.IndentTimestamp);

    public Quantity BuyingPriceBaseQuantity
    {
      get { return GetProperty(BuyingPriceBaseQuantityProperty); }
      set { SetProperty(BuyingPriceBaseQuantityProperty, value); }
    }
    private static readonly PropertyInfo<Quantity> BuyingPriceBaseQuantityProperty =
      RegisterProperty<Quantity>(p => p.BuyingPriceBaseQuantity);

    public Quantity SellingPriceBaseQuantity
    {
      get { return GetProperty(SellingPriceBaseQuantityProperty); }
      set { SetProperty(SellingPriceBaseQuantityProperty, value); }
    }
    private static readonly PropertyInfo<Quantity> SellingPriceBaseQuantityProperty =
      RegisterProperty<Quantity>(p => p.SellingPriceBaseQuantity);

    public Quantity PurchaseOrderBaseQuantity
    {
      get { return GetProperty(PurchaseOrderBaseQuantityProperty); }
      set { SetProperty(PurchaseOrderBaseQuantityProperty, value); }
    }
    private static readonly PropertyInfo<Quantity> PurchaseOrderBaseQuantityProperty =
      RegisterProperty<Quantity>(p => p.PurchaseOrderBaseQuantity);

    public Quantity MinimumPurchaseOrderQuantity
    {
      get { return GetProperty(MinimumPurchaseOrderQuantityProperty); }
      set { SetProperty(MinimumPurchaseOrderQuantityProperty, value); }
    }
    private static readonly PropertyInfo<Quantity> MinimumPurchaseOrderQuantityProperty =
      RegisterProperty<Quantity>(p => p.MinimumPurchaseOrderQuantity);

    #endregion //PropertyInfos

    #region Rules

    /// <summary>
    /// Checks the value of <see cref="IndentProcessingDialogObjectPosition.QuantityForStockProperty"/>
    /// </summary>
    private class CheckQuantityForStockRule : BusinessRule
    {
      #region Constructor

      /// <summary>
      /// Initializes a new instance of the <see cref="CheckQuantityForStockRule"/> class.
      /// </summary>
      /// <param name="primaryProperty">The primary property.</param>
      public CheckQuantityForStockRule(IPropertyInfo primaryProperty)
        : base(primaryProperty)
      {
        InputProperties = new List<IPropertyInfo>() { PrimaryProperty };
      }

      #endregion

      #region BusinessRule Member overrides

      /// <summary>
      /// Executes the rule.
      /// Note: <paramref name="context"/>.Target can't be a Expression type, because it will return a wrong object
      /// </summary>
      /// <param name="context">The context object.</param>
      protected override void Execute(RuleContext context)
      {
        // The cast fails quietly for other targets, and the rule then adds no result.
        var position = context.Target as IndentProcessingDialogObjectPosition;
        if (position == null)
          return;

        //Violated if the user should order a quantity to stock without having stock module activated
        if (!PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.Storage) && position.QuantityForStock.Amount != 0)
        {
          string cause =
            DefaultBusinessRulesContext.Current.GetService<Beldelin.PromotionalOffice.Module.Translator.ITranslatorModule>().GetLanguageString("ToorderForStockStockmodulMustBeActivated");

          context.AddErrorResult(PrimaryProperty, cause);
        }
      }

      #endregion
    }

    /// <summary>
    /// Checks the value of <see cref="IndentProcessingDialogObjectPosition.QuantityForIndentProperty"/>
    /// </summary>
    private class CheckQuantityForIndentRule : BusinessRule
    {
      #region Constructor

      /// <summary>
      /// Initializes a new instance of the <see cref="CheckQuantityForIndentRule"/> class.
      /// </summary>
      /// <param name="primaryProperty">The primary property.</param>
      public CheckQuantityForIndentRule(IPropertyInfo primaryProperty)
        : base(primaryProperty)
      {
        InputProperties = new List<IPropertyInfo>() { PrimaryProperty };
      }

      #endregion

      #region BusinessRule Member overrides

      /// <summary>
      /// Executes the rule.
      /// Note: <paramref name="context"/>.Target can't be a Expression type, because it will return a wrong object
      /// </summary>
      /// <param name="context">The context object.</param>
      protected override void Execute(RuleContext context)
      {
        // As in the stock rule, a target of another type adds no result.
        var position = context.Target as IndentProcessingDialogObjectPosition;
        if (position == null)
          return;

        // With no storage areas there is nothing to check and the rule adds no error, so any
        // ordered amount passes. Once at least one area exists, the assigned quantities must add
        // up to QuantityForIndent. For example, areas with 3 and 2 pass an order of 5 and fail an
        // order of 6.
        if (position.PossibleStorageAreas.Count > 0)
        {
          //if indent position has storage areas, check sum of assigned quantities
          Quantity storageAreaSum = null;
          foreach (IndentProcessingDialogObjectStorageAreaItem area in position.PossibleStorageAreas)
          {
            // SaveSum starts from a null running total on the first pass, so the sum is seeded by
            // the first area's assigned quantity.
            storageAreaSum = Quantity.SaveSum(storageAreaSum, area.AssignedQuantity);
          }
          //compare QuantityForIndent and sum of storage areas
          if (storageAreaSum != position.QuantityForIndent)
          {
            string cause =
              DefaultBusinessRulesContext.Current.GetService<Beldelin.PromotionalOffice.Module.Translator.ITranslatorModule>().GetLanguageString("PleaseAssignRightValues");
            context.AddErrorResult(PrimaryProperty, cause);
          }
        }
      }

      #endregion
    }
    #endregion // Rules
  }
}
