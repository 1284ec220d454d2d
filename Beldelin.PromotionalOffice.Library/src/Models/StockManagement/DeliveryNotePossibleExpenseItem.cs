/*
 * Represents one line of a delivery note that can be chosen as an expense. Its article data is
 * read through to the `LieferscheinPosition` held in `Position`, while it keeps its own `Quantity`
 * and `AddNow` flag. Each accepted quantity is copied back into that position. Instances are built
 * only through `Create` via the CSLA child data portal. A quantity rule rejects a missing value or
 * one above `MaximumQuantity`.
 */
using System;
using System.Collections.Generic;
using Csla;
using Csla.Rules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
  [Serializable]
  public class DeliveryNotePossibleExpenseItem : DisposableBusinessBase<DeliveryNotePossibleExpenseItem>, IDeliveryNotePossibleExpenseItem
  {
    #region Properties
    
    #region Quantity

    private static readonly PropertyInfo<Quantity> QuantityProperty =
      RegisterProperty<Quantity>(p => p.Quantity);

    public Quantity Quantity
    {
      get { return GetProperty(QuantityProperty); }
      // `Position` must be assigned before `Quantity` is set, or this setter throws. `SetProperty`
      // stores the value and runs the rule first, so `Position` receives the value even when the
      // rule marks it invalid.
      set
      {
        SetProperty(QuantityProperty, value);
        Position.Quantity = value;
      }
    }
    #endregion

    #region AddNow

    private static readonly PropertyInfo<bool> AddNowProperty =
      RegisterProperty<bool>(p => p.AddNow);

    public bool AddNow
    {
      get { return GetProperty(AddNowProperty); }
      set { SetProperty(AddNowProperty, value); }
    }

    #endregion

    /// <summary>
    /// This and the other read-only article properties below delegate to `Position`, so they also
    /// need it assigned.
    /// </summary>
    public string ColorSizeName
    {
      get { return Position.ColorSizeName; }
    }

    public LieferscheinPosition Position { get; set; }

    public string ArticleName
    {
      get { return Position.ArticleName; }
    }

    public string ArticleDescription
    {
      get { return Position.ArticleDescription; }
    }

    /// <summary>
    /// A plain auto-property, not a registered one, so changing it never reruns
    /// `CheckQuantityRule`. Assign it before `Quantity` so the check compares against the intended
    /// limit.
    /// </summary>
    public Quantity MaximumQuantity { get; set; }

    public string MyArticleNumber
    {
      get { return Position.MyArticleNumber; }
    }

    public string ArticleNumber
    {
      get { return Position.ArticleNumber; }
    }
    #endregion

    #region Default Constructor

    private DeliveryNotePossibleExpenseItem()
    {

    }
    #endregion

    #region Business Methods
    protected override void AddBusinessRules()
    {
      base.AddBusinessRules();
      // Attaching the rule to `QuantityProperty` makes it run each time `Quantity` is set through
      // the property.
      BusinessRules.AddRule(new CheckQuantityRule(QuantityProperty));
    }
    #endregion

    #region Factory methods

    public static DeliveryNotePossibleExpenseItem Create()
    {
      return DataPortal.CreateChild<DeliveryNotePossibleExpenseItem>();
    }

    #endregion
    /// <summary>
    /// Checks in a fixed order: a null quantity reports `QuantityNotSet` and stops, so the
    /// comparison only runs on a value. With a maximum of 3, a quantity of 5 fails with
    /// `QuantityOfExpensesToHigh`, and 3 passes because the test is a strict greater-than.
    /// </summary>
    private class CheckQuantityRule : BusinessRule
    {
      public CheckQuantityRule(Csla.Core.IPropertyInfo primaryProperty) : base(primaryProperty)
      {
        // Declares `Quantity` as the rule's input, although `Execute` reads both values straight
        // from the target object.
        InputProperties = new List<Csla.Core.IPropertyInfo>() { PrimaryProperty };
      }
      protected override void Execute(RuleContext context)
      {
        var target = context.Target as DeliveryNotePossibleExpenseItem;
        // A target of any other type adds no result, so the rule passes silently.
        if (target == null)
        {
          return;
        }
        if (target.Quantity == null)
        {
          // The translator service is resolved from the current rules context only when an error
          // must be reported.
          var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
          string message = translator.GetLanguageString("QuantityNotSet");
          context.AddErrorResult(PrimaryProperty, message);
          return;
        }
        if (target.Quantity > target.MaximumQuantity)
        {
          var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
          string message = translator.GetLanguageString("QuantityOfExpensesToHigh");
          context.AddErrorResult(PrimaryProperty, message);
        }
      }
    }
  }
}
