/*
 * Builds an editable model of the positions that belong to one parent position in a tender or an
 * indent, and writes the user's edits back. A static Create overload passes an argument object to
 * the CSLA data portal, which runs the matching DataPortal_Fetch on the client. That fetch copies
 * the parent's article data and wraps each position whose BelongsToPosition equals the parent's
 * PrimaryId as a ChangeBelongsToDataDialogDataPosition. ApplyChanges later copies each item's four
 * belongs-to values onto the position with the same PrimaryId in the tender or indent it receives.
 * Items validate their own values, and any change in an item is reported by the parent as a change
 * to ChildItems.
 */
using Csla;
using Csla.Core;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Beldelin.PromotionalOffice.Library.DialogModels
{
  /// <summary>
  /// Root object that holds the parent position's article summary, a flag saying whether edits are
  /// allowed, and the list of child items to edit.
  /// </summary>
  public class ChangeBelongsToDataDialogData : BusinessBase<ChangeBelongsToDataDialogData>
  {
    #region Properties
    /// <summary>
    /// Property on data
    /// </summary>
    private static readonly PropertyInfo<Quantity> QuantityProperty = RegisterProperty<Quantity>(p => p.Quantity);
    public Quantity Quantity
    {
      get { return GetProperty(QuantityProperty); }
      set { SetProperty(QuantityProperty, value); }
    }

    /// <summary>
    /// Property on data
    /// </summary>
    private static readonly PropertyInfo<string> ArticleNameProperty = RegisterProperty<string>(p => p.ArticleName);
    public string ArticleName
    {
      get { return GetProperty(ArticleNameProperty); }
      set { SetProperty(ArticleNameProperty, value); }
    }
    
    /// <summary>
    /// Property on data
    /// </summary>
    private static readonly PropertyInfo<string> MyArticleNumberProperty = RegisterProperty<string>(p => p.MyArticleNumber);
    public string MyArticleNumber
    {
      get { return GetProperty(MyArticleNumberProperty); }
      set { SetProperty(MyArticleNumberProperty, value); }
    }

    /// <summary>
    /// Property on data
    /// </summary>
    private static readonly PropertyInfo<string> ArticleNumberProperty = RegisterProperty<string>(p => p.ArticleNumber);
    public string ArticleNumber
    {
      get { return GetProperty(ArticleNumberProperty); }
      set { SetProperty(ArticleNumberProperty, value); }
    }

    /// <summary>
    /// For tenders this is always true. For indents it is false once the parent or any direct child
    /// has a non-zero delivered amount. Nothing in this class enforces it, and ApplyChanges does
    /// not read it.
    /// </summary>
    private static readonly PropertyInfo<bool> IsAllowToChangeProperty = RegisterProperty<bool>(p => p.IsAllowToChange);
    public bool IsAllowToChange
    {
      get { return GetProperty(IsAllowToChangeProperty); }
      set { SetProperty(IsAllowToChangeProperty, value); }
    }
    
    /// <summary>
    /// Property on data
    /// </summary>
    private static readonly PropertyInfo<ChangeBelongsToDataDialogDataList> ChildItemsProperty = RegisterProperty<ChangeBelongsToDataDialogDataList>(p => p.ChildItems, RelationshipTypes.Child);
    public ChangeBelongsToDataDialogDataList ChildItems
    {
      get 
      {
        // Creates an empty child list the first time it is read. LoadProperty stores it without
        // running rules or marking the object dirty, so reading ChildItems has no side effects
        // beyond this.
        if (!FieldManager.FieldExists(ChildItemsProperty))
        {
          LoadProperty(ChildItemsProperty, ChangeBelongsToDataDialogDataList.CreateNew());
        }
        return GetProperty(ChildItemsProperty); 
      }
    }
    #endregion //Properties

    #region Methodes
    #region Constructor
    /// <summary>
    /// Private so instances can only come from the Create factories through the data portal.
    /// </summary>
    private ChangeBelongsToDataDialogData() { }
    #endregion //Constructor
    #region factory
    #region Fetch by Tender
    /// <summary>
    /// The data portal chooses a DataPortal_Fetch overload by the argument's type, so tenders and
    /// indents each need their own argument class.
    /// </summary>
    public class ChangeBelongsToDataDialogDataCreateByTenderArgument
    {
      public Tender Tender { get; set; }
      public long PrimaryId { get; set; }

      public ChangeBelongsToDataDialogDataCreateByTenderArgument(Tender tender, long primaryId)
      {
        this.Tender = tender;
        this.PrimaryId = primaryId;
      }
    }
    public static ChangeBelongsToDataDialogData Create(Tender tender, long primaryId)
    {
      return DataPortal.Fetch<ChangeBelongsToDataDialogData>(new ChangeBelongsToDataDialogDataCreateByTenderArgument(tender, primaryId));
    }

    /// <summary>
    /// RunLocal keeps the fetch on the client, which it needs because it reads the in-memory Tender
    /// passed in rather than a database.
    /// </summary>
    [RunLocal]
    private void DataPortal_Fetch(ChangeBelongsToDataDialogDataCreateByTenderArgument argument)
    {
      TenderPosition position = argument.Tender.TenderPositions.GetItem(argument.PrimaryId);
      SetParentData(position);
      this.IsAllowToChange = true;

      // Only direct children match. A position that belongs to one of these children is not
      // collected, because its BelongsToPosition holds the child's id, not the parent's.
      foreach(TenderPosition childPosition in argument.Tender.TenderPositions)
      {
        if (childPosition.BelongsToPosition == position.PrimaryId)
        {
          this.AddChildPostion(childPosition);
        }
      }

      // The setters above mark the object dirty. MarkOld flags it as existing and clean, so the
      // freshly loaded model does not count as edited.
      this.MarkOld();
    }
    #endregion //Fetch by Tender

    #region Fetch by Indent
    public class ChangeBelongsToDataDialogDataCreateByIndentArgument
    {
      public Indent Indent { get; set; }
      public long PrimaryId { get; set; }

      public ChangeBelongsToDataDialogDataCreateByIndentArgument(Indent indent, long primaryId)
      {
        this.Indent = indent;
        this.PrimaryId = primaryId;
      }
    }
    public static ChangeBelongsToDataDialogData Create(Indent indent, long primaryId)
    {
      return DataPortal.Fetch<ChangeBelongsToDataDialogData>(new ChangeBelongsToDataDialogDataCreateByIndentArgument(indent, primaryId));
    }

    [RunLocal]
    private void DataPortal_Fetch(ChangeBelongsToDataDialogDataCreateByIndentArgument argument)
    {
      IndentPosition position = argument.Indent.IndentPositions.GetItem(argument.PrimaryId);
      SetParentData(position);
      // Example: parent delivered 0 sets the flag to true. A child with delivered 5 then sets it
      // to false, and later children cannot set it back.
      this.IsAllowToChange = position.DeliveredAmount.Amount == 0;

      foreach (IndentPosition childPosition in argument.Indent.IndentPositions)
      {
        if (childPosition.BelongsToPosition == position.PrimaryId)
        {
          this.AddChildPostion(childPosition);
          if(childPosition.DeliveredAmount.Amount != 0)
          {
            this.IsAllowToChange = false;
          }
        }
      }

      this.MarkOld();
    }
    #endregion //Fetch by Indent
    #endregion //factory

    /// <summary>
    /// Pass the same tender the model was created from, because each item is matched to a position
    /// only by its PrimaryId. Only the belongs-to fields are copied back. Names, ids and the parent
    /// summary stay unchanged on the position.
    /// </summary>
    public void ApplyChanges(Tender tender)
    {
      
      foreach(ChangeBelongsToDataDialogDataPosition childPosition in this.ChildItems)
      {
        TenderPosition position = tender.TenderPositions.GetItem(childPosition.PrimaryId);
        childPosition.SetDataToPosition(position);
      }
    }

    /// <summary>
    /// Indent counterpart of the tender overload, with the same id matching and the same four
    /// fields copied.
    /// </summary>
    public void ApplyChanges(Indent indent)
    {
      foreach (ChangeBelongsToDataDialogDataPosition childPosition in this.ChildItems)
      {
        IndentPosition position = indent.IndentPositions.GetItem(childPosition.PrimaryId);
        childPosition.SetDataToPosition(position);
      }
    }

    /// <summary>
    /// The self-referencing constraint lets one method accept both TenderPosition and
    /// IndentPosition, whose shared base exposes the fields the item reads.
    /// </summary>
    private void AddChildPostion<T>(POPositionBase<T> childPosition) where T : POPositionBase<T>
    {
      ChangeBelongsToDataDialogDataPosition item = ChangeBelongsToDataDialogDataPosition.Fetch(childPosition);
      this.ChildItems.Add(item);
    }

    /// <summary>
    /// Copies display data only. ArticleName is taken from ArticleText1, and nothing set here is
    /// written back by ApplyChanges.
    /// </summary>
    private void SetParentData<T>(POPositionBase<T> parentPosition) where T : POPositionBase<T>
    {
      this.ArticleNumber = parentPosition.ArticleNumber;
      this.MyArticleNumber = parentPosition.MyArticleNumber;
      this.ArticleName = parentPosition.ArticleText1;
      this.Quantity = parentPosition.Quantity;
    }
    #region Events 
    /// <summary>
    /// When Child list Changed, Property is changed
    /// </summary>
    /// <param name="e"></param>
    protected override void OnChildChanged(ChildChangedEventArgs e)
    {
      base.OnChildChanged(e);
      // Only changes coming from position items are forwarded. PropertyHasChanged marks the root
      // dirty and raises a change for ChildItems, so bindings to the root notice an edit made
      // inside the list.
      if (e.ChildObject is ChangeBelongsToDataDialogDataPosition)
      {
        PropertyHasChanged(ChildItemsProperty);
      }
    }
    #endregion //Events
    #endregion
  }

  /// <summary>
  /// Editable child list of position items. It has no fetch of its own and is filled item by item
  /// by the root.
  /// </summary>
  public class ChangeBelongsToDataDialogDataList : BusinessBindingListBase<ChangeBelongsToDataDialogDataList, ChangeBelongsToDataDialogDataPosition>
  {
    static public ChangeBelongsToDataDialogDataList CreateNew()
    {
      // CreateChild marks the list as a child object, so its state is tracked through the root's
      // field manager instead of being saved by itself.
      return DataPortal.CreateChild<ChangeBelongsToDataDialogDataList>();
    }
  }

  /// <summary>
  /// Editable copy of one child position's belongs-to quantity settings, with the article, size and
  /// colour names for display and the PrimaryId used to find the position again.
  /// </summary>
  public class ChangeBelongsToDataDialogDataPosition : BusinessBase<ChangeBelongsToDataDialogDataPosition>
  {
    #region Properties
    /// <summary>
    /// Property on data
    /// </summary>
    private static readonly PropertyInfo<string> ArticleNameProperty = RegisterProperty<string>(p => p.ArticleName);
    public string ArticleName
    {
      get { return GetProperty(ArticleNameProperty); }
      set { SetProperty(ArticleNameProperty, value); }
    }

    /// <summary>
    /// Property on data
    /// </summary>
    private static readonly PropertyInfo<string> SizeNameProperty = RegisterProperty<string>(p => p.SizeName);
    public string SizeName
    {
      get { return GetProperty(SizeNameProperty); }
      set { SetProperty(SizeNameProperty, value); }
    }

    /// <summary>
    /// Property on data
    /// </summary>
    private static readonly PropertyInfo<string> ColorNameProperty = RegisterProperty<string>(p => p.ColorName);
    public string ColorName
    {
      get { return GetProperty(ColorNameProperty); }
      set { SetProperty(ColorNameProperty, value); }
    }
    
    /// <summary>
    /// Property on data
    /// </summary>
    private static readonly PropertyInfo<int> BelongsToResultRoundDigitsProperty = RegisterProperty<int>(p => p.BelongsToResultRoundDigits);
    /// <summary>
    /// Must be zero or greater, per the MinValue rule added below.
    /// </summary>
    public int BelongsToResultRoundDigits
    {
      get { return GetProperty(BelongsToResultRoundDigitsProperty); }
      set { SetProperty(BelongsToResultRoundDigitsProperty, value); }
    }
    
    /// <summary>
    /// Property on data
    /// </summary>
    private static readonly PropertyInfo<ArticleCombination.QuantityTypeEnum> BelongsToQuantityTypeProperty = RegisterProperty<ArticleCombination.QuantityTypeEnum>(p => p.BelongsToQuantityType);
    /// <summary>
    /// Together with ArticleType, this is checked by CheckQuantityTypeRule: Unique is allowed only
    /// when ArticleType is Expense.
    /// </summary>
    public ArticleCombination.QuantityTypeEnum BelongsToQuantityType
    {
      get { return GetProperty(BelongsToQuantityTypeProperty); }
      set { SetProperty(BelongsToQuantityTypeProperty, value); }
    }
    
    /// <summary>
    /// Property on data
    /// </summary>
    private static readonly PropertyInfo<Quantity> BelongsToQuantityNumeratorProperty = RegisterProperty<Quantity>(p => p.BelongsToQuantityNumerator);
    public Quantity BelongsToQuantityNumerator
    {
      get { return GetProperty(BelongsToQuantityNumeratorProperty); }
      set { SetProperty(BelongsToQuantityNumeratorProperty, value); }
    }
    
    /// <summary>
    /// Property on data
    /// </summary>
    private static readonly PropertyInfo<Quantity> BelongsToQuantityDenominatorProperty = RegisterProperty<Quantity>(p => p.BelongsToQuantityDenominator);
    public Quantity BelongsToQuantityDenominator
    {
      get { return GetProperty(BelongsToQuantityDenominatorProperty); }
      set { SetProperty(BelongsToQuantityDenominatorProperty, value); }
    }

    /// <summary>
    /// Property on data
    /// </summary>
    private static readonly PropertyInfo<long> PrimaryIdProperty = RegisterProperty<long>(p => p.PrimaryId);
    public long PrimaryId
    {
      get { return GetProperty(PrimaryIdProperty); }
      set { SetProperty(PrimaryIdProperty, value); }
    }
    
    /// <summary>
    /// Property on data
    /// </summary>
    private static readonly PropertyInfo<PrimaryReferenceType> ArticleTypeProperty = RegisterProperty<PrimaryReferenceType>(p => p.ArticleType);
    public PrimaryReferenceType ArticleType
    {
      get { return GetProperty(ArticleTypeProperty); }
      set { SetProperty(ArticleTypeProperty, value); }
    }
    #endregion
    #region Methodes
    #region Constructor
    private ChangeBelongsToDataDialogDataPosition() { }
    #endregion //Constructor

    #region Factory
    /// <summary>
    /// FetchChild only builds a marked child through the empty Child_Fetch. The values are filled
    /// afterwards by FillData, outside the data portal call.
    /// </summary>
    public static ChangeBelongsToDataDialogDataPosition Fetch<T>(POPositionBase<T> childPosition) where T : POPositionBase<T>
    {
      ChangeBelongsToDataDialogDataPosition position = DataPortal.FetchChild<ChangeBelongsToDataDialogDataPosition>();
      position.FillData(childPosition);
      return position;
    }

    private void FillData<T>(POPositionBase<T> childPosition) where T : POPositionBase<T>
    {
      // Inside this block the setters skip rule checks and authorization, so the nine assignments
      // do not each run the rules. The rules run once afterwards.
      using (this.BypassPropertyChecks)
      {
        this.ArticleName = childPosition.ArticleText1;
        this.BelongsToQuantityDenominator = childPosition.BelongsToQuantityDenominator;
        this.BelongsToQuantityNumerator = childPosition.BelongsToQuantityNumerator;
        this.BelongsToQuantityType = childPosition.BelongsToQuantityType;
        this.BelongsToResultRoundDigits = childPosition.BelongsToResultRoundDigits;
        this.ColorName = childPosition.AgentColorName;
        this.SizeName = childPosition.AgentSizeName;
        this.PrimaryId = childPosition.PrimaryId;
        this.ArticleType = childPosition.ArticleType;
      }
      // Running the rules here makes values that were already invalid on the source position show
      // errors as soon as the dialog loads. For example, a non-expense position typed Unique shows
      // the error at once.
      BusinessRules.CheckRules();
      // Marks the item as existing and clean, so an item that has only been loaded is not reported
      // as changed.
      MarkOld();
    }

    /// <summary>
    /// Empty, but FetchChild needs a Child_Fetch method it can call. RunLocal keeps it on the
    /// client like the root fetches.
    /// </summary>
    [RunLocal]
    private void Child_Fetch()
    {

    }
    #endregion //Factory
    #endregion //Methodes

    /// <summary>
    /// Writes back only the four belongs-to values the user can edit. The display fields and ids on
    /// the position are left unchanged.
    /// </summary>
    public void SetDataToPosition<T>(POPositionBase<T> position) where T : POPositionBase<T>
    {
      position.BelongsToQuantityDenominator = this.BelongsToQuantityDenominator;
      position.BelongsToQuantityNumerator = this.BelongsToQuantityNumerator;
      position.BelongsToQuantityType = this.BelongsToQuantityType;
      position.BelongsToResultRoundDigits = this.BelongsToResultRoundDigits;
    }

    #region Business rules
    protected override void AddBusinessRules()
    {
      base.AddBusinessRules();
      BusinessRules.AddRule(new CheckQuantityTypeRule(BelongsToQuantityTypeProperty));
      // Example: 0 and 2 pass, while -1 adds an error for BelongsToResultRoundDigits.
      BusinessRules.AddRule(new Csla.Rules.CommonRules.MinValue<int>(BelongsToResultRoundDigitsProperty, 0) { Priority = 0});
      // Numerator and denominator each get their own PositiveQuantityRequiredRule, so each one
      // reports its own error.
      BusinessRules.AddRule(new Library.BusinessRules.CommonRule.PositiveQuantityRequiredRule(BelongsToQuantityNumeratorProperty));
      BusinessRules.AddRule(new Library.BusinessRules.CommonRule.PositiveQuantityRequiredRule(BelongsToQuantityDenominatorProperty));

    }

    /// <summary>
    /// Checks a rule that needs two properties. It is attached to BelongsToQuantityType but also
    /// reads ArticleType from the target object.
    /// </summary>
    private class CheckQuantityTypeRule : Csla.Rules.BusinessRule
    {
      public CheckQuantityTypeRule(Csla.Core.IPropertyInfo primaryProperty) : base(primaryProperty)
      {
        // Listing the primary property as input makes the rule run whenever BelongsToQuantityType
        // is set through its property setter.
        InputProperties = new System.Collections.Generic.List<Csla.Core.IPropertyInfo> { PrimaryProperty };
      }

      protected override void Execute(Csla.Rules.RuleContext context)
      {
        ChangeBelongsToDataDialogDataPosition p = context.Target as ChangeBelongsToDataDialogDataPosition;
        // If the rule is attached to an object of another type, it returns without adding any
        // result.
        if (p == null)
        {
          return;
        }
        // Example: Unique with ArticleType Expense passes. Unique with any other ArticleType
        // fails. Every other quantity type passes whatever the ArticleType is.
        if (p.BelongsToQuantityType == ArticleCombination.QuantityTypeEnum.Unique && p.ArticleType != PrimaryReferenceType.Expense)
        {
          // The error text is looked up by key through the translator module of the current
          // business rules context, so the message follows that module's language.
          string error = Beldelin.PromotionalOffice.Common.DefaultBusinessRulesContext.Current.GetService<Module.Translator.ITranslatorModule>().GetLanguageString("UniqueOnlyAvailableForExpenses");
          context.AddErrorResult(base.PrimaryProperty, error);
        }
      }
    }
       #endregion //Business rules
  }
}
