/*
 * Represents one expense line of a packing list, which draws a quantity from an indent position.
 * Article data is stored as copied values rather than read from another object. Inserting writes
 * the row and adds its quantity to `IndentPosition.ExpenseQuantityUsedAmount` in one batch.
 * Updating shifts that used amount by the difference between old and new quantity, and a cancelled
 * item is saved with zero, giving its whole quantity back. Fetching reads fourteen columns by
 * ordinal and derives `MaximumQuantity` from the item's own quantity plus a further quantity pair.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Csla;
using Csla.Data;
using Csla.Rules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
  [Serializable]
  public class PackingListExpenseItem : DisposableBusinessBase<PackingListExpenseItem>, IDeliveryNotePossibleExpenseItem
  {
    #region Properties
    #region PackingListExpenseId
    /// <summary>
    /// Set only from `SCOPE_IDENTITY` on insert or column 0 on fetch. `Child_Update` depends on it
    /// to find the row to change.
    /// </summary>
    private static readonly PropertyInfo<long> PackingListExpenseIdProperty = RegisterProperty<long>(p => p.PackingListExpenseId);

    public long PackingListExpenseId
    {
      get { return GetProperty(PackingListExpenseIdProperty); }
      private set { SetProperty(PackingListExpenseIdProperty, value); }
    }
    #endregion

    #region IndentPositionId

    private static readonly PropertyInfo<long> IndentPositionIdProperty = RegisterProperty<long>(p => p.IndentPositionId);

    public long IndentPositionId
    {
      get { return GetProperty(IndentPositionIdProperty); }
      set { SetProperty(IndentPositionIdProperty, value); }
    }
    #endregion

    #region MaximumQuantity

    /// <summary>
    /// `CheckQuantityRule` is attached to `Quantity` alone, so changing this value does not recheck
    /// the quantity by itself.
    /// </summary>
    private static readonly PropertyInfo<Quantity> MaximumQuantityProperty = RegisterProperty<Quantity>(p => p.MaximumQuantity);

    public Quantity MaximumQuantity
    {
      get { return GetProperty(MaximumQuantityProperty); }
      set { SetProperty(MaximumQuantityProperty, value); }
    }
    #endregion

    #region Quantity

    private static readonly PropertyInfo<Quantity> QuantityProperty = RegisterProperty<Quantity>(p => p.Quantity);

    public Quantity Quantity
    {
      get { return GetProperty(QuantityProperty); }
      set { SetProperty(QuantityProperty, value); }
    }

    #endregion

    #region ArticleNumber

    private static readonly PropertyInfo<string> ArticleNumberProperty = RegisterProperty<string>(p => p.ArticleNumber);

    public string ArticleNumber
    {
      get { return GetProperty(ArticleNumberProperty); }
      set { SetProperty(ArticleNumberProperty, value); }
    }
    #endregion

    #region ArticleName

    private static readonly PropertyInfo<string> ArticleNameProperty = RegisterProperty<string>(p => p.ArticleName);

    public string ArticleName
    {
      get { return GetProperty(ArticleNameProperty); }
      set { SetProperty(ArticleNameProperty, value); }
    }
    #endregion

    #region ArticleDescription
    private static readonly PropertyInfo<string> ArticleDescriptionProperty = RegisterProperty<string>(p => p.ArticleDescription);

    public string ArticleDescription
    {
      get { return GetProperty(ArticleDescriptionProperty); }
      set { SetProperty(ArticleDescriptionProperty, value); }
    }
    #endregion

    #region AddNow 

    private static readonly PropertyInfo<bool> AddNowProperty = RegisterProperty<bool>(p => p.AddNow);

    public bool AddNow
    {
      get { return GetProperty(AddNowProperty); }
      set { SetProperty(AddNowProperty, value); }
    }
    #endregion

    #region ArticleId

    private static readonly PropertyInfo<long> ArticleIdProperty = RegisterProperty<long>(p => p.ArticleId);

    public long ArticleId
    {
      get { return GetProperty(ArticleIdProperty); }
      set { SetProperty(ArticleIdProperty, value); }
    }
    #endregion

    #region LinkArticleColorSizeId

    private static readonly PropertyInfo<long> LinkArticleColorSizeIdProperty = RegisterProperty<long>(p => p.LinkArticleColorSizeId);

    public long LinkArticleColorSizeId
    {
      get { return GetProperty(LinkArticleColorSizeIdProperty); }
      set { SetProperty(LinkArticleColorSizeIdProperty, value); }
    }
    #endregion

    #region MyArticleNumber

    private static readonly PropertyInfo<string> MyArticleNumberProperty = RegisterProperty<string>(p => p.MyArticleNumber);

    public string MyArticleNumber
    {
      get { return GetProperty(MyArticleNumberProperty); }
      set { SetProperty(MyArticleNumberProperty, value); }
    }
    #endregion

    #region IsCanceled

    /// <summary>
    /// Not written by the insert batch. It only matters in `Child_Update`, where it turns the saved
    /// quantity into zero.
    /// </summary>
    private static readonly PropertyInfo<bool> IsCanceledProperty = RegisterProperty<bool>(p => p.IsCanceled);

    public bool IsCanceled
    {
      get { return GetProperty(IsCanceledProperty); }
      set { SetProperty(IsCanceledProperty, value); }
    }
    #endregion

    #region ColorName

    private static readonly PropertyInfo<string> ColorNameProperty = RegisterProperty<string>(p => p.ColorName);

    public string ColorName
    {
      get { return GetProperty(ColorNameProperty); }
      set { SetProperty(ColorNameProperty, value); }
    }
    #endregion

    #region SizeName

    private static readonly PropertyInfo<string> SizeNameProperty = RegisterProperty<string>(p => p.SizeName);

    public string SizeName
    {
      get { return GetProperty(SizeNameProperty); }
      set { SetProperty(SizeNameProperty, value); }
    }
    #endregion
    
    /// <summary>
    /// Null names format as empty text. For example, "Red" and "XL" give "Red / XL", and a null
    /// color with "XL" gives " / XL".
    /// </summary>
    public string ColorSizeName
    {
      get { return string.Format("{0} / {1}", ColorName, SizeName); }
    }
    #endregion

    #region Default Constructor
    private PackingListExpenseItem()
    {
    }
    #endregion

    #region Business Methods
    protected override void AddBusinessRules()
    {
      base.AddBusinessRules();
      // The priorities make the positive-quantity rule run before the maximum check on the same
      // property.
      BusinessRules.AddRule(new PositiveQuantityRequiredRule( QuantityProperty) { Priority = 0 });
      BusinessRules.AddRule(new CheckQuantityRule(QuantityProperty) {Priority = 1});
    }
    #endregion

    #region Data Access
    /// <summary>
    /// Called by the data portal with the parent packing list. `BypassPropertyChecks` lets the new
    /// id be stored without rules or authorization running.
    /// </summary>
    private void Child_Insert(PackingList packingList)
    {
      using (BypassPropertyChecks)
      {
        using (var manager = Database.GetConnectionManager())
        using (var cmd = manager.CreateCommand())
        {
          cmd.CommandType = System.Data.CommandType.Text;
          // `SCOPE_IDENTITY` stays correct after the UPDATE because that statement creates no
          // identity. The UPDATE adds the amount and overwrites the position's unit; with a used
          // amount of 10, inserting 4 leaves 14.
          cmd.CommandText = @"
INSERT INTO [dbo].[PackingListExpense]
           ([PackingListId]
           ,[ArticleId]
           ,[LinkArticleColorSizeId]
           ,[ArticleNumber]
           ,[MyArticleNumber]
           ,[ArticleName]
           ,[ArticleDescription]
           ,[IndentPositionId]
           ,[QuantityAmount]
           ,[QuantityUnit]
           ,[ColorName]
           ,[SizeName])
     VALUES
           (@PackingListId
           ,@ArticleId
           ,@LinkArticleColorSizeId
           ,@ArticleNumber
           ,@MyArticleNumber
           ,@ArticleName
           ,@ArticleDescription
           ,@IndentPositionId
           ,@QuantityAmount
           ,@QuantityUnit
           ,@ColorName
           ,@SizeName)
           
UPDATE [IndentPosition] SET [ExpenseQuantityUsedAmount] = [IndentPosition].[ExpenseQuantityUsedAmount] + @QuantityAmount,  [IndentPosition].[ExpenseQuantityUsedUnit] = @QuantityUnit WHERE [IndentPosition].[IndentPositionId] = @IndentPositionId

SET @PackingListExpenseId = SCOPE_IDENTITY();";
          // The parent's `PrimaryId` becomes the foreign key of the new row.
          cmd.Parameters.Add("PackingListId", Devart.Data.SqlServer.SqlType.BigInt).Value = packingList.PrimaryId;
          cmd.Parameters.Add("ArticleId", Devart.Data.SqlServer.SqlType.BigInt).Value = ArticleId;
          cmd.Parameters.Add("LinkArticleColorSizeId", Devart.Data.SqlServer.SqlType.BigInt).Value = LinkArticleColorSizeId;
          cmd.Parameters.Add("IndentPositionId", Devart.Data.SqlServer.SqlType.BigInt).Value = IndentPositionId;
          // Both article-number parameters are sized at 40 characters.
          cmd.Parameters.Add("ArticleNumber", Devart.Data.SqlServer.SqlType.NVarChar, 40).Value = ArticleNumber;
          cmd.Parameters.Add("MyArticleNumber", Devart.Data.SqlServer.SqlType.NVarChar, 40).Value = MyArticleNumber;
          cmd.Parameters.Add("ArticleName", Devart.Data.SqlServer.SqlType.NVarChar).Value = ArticleName;
          cmd.Parameters.Add("ArticleDescription", Devart.Data.SqlServer.SqlType.NVarChar).Value = ArticleDescription;
          // The batch references `@QuantityAmount` and `@QuantityUnit`, so this call must add them
          // under the "Quantity" prefix.
          QuantitySqlConverter.FillCommand(cmd, "Quantity", Quantity);
          cmd.Parameters.Add("ColorName", Devart.Data.SqlServer.SqlType.NVarChar).Value = ColorName;
          cmd.Parameters.Add("SizeName", Devart.Data.SqlServer.SqlType.NVarChar).Value = SizeName;

          // Receives the new identity from the last statement of the batch, and is read back once
          // the command has run.
          cmd.Parameters.Add("PackingListExpenseId", Devart.Data.SqlServer.SqlType.BigInt).Direction = System.Data.ParameterDirection.Output;
          
          cmd.ExecuteNonQuery();
          PackingListExpenseId = (long)cmd.Parameters["PackingListExpenseId"].Value;
        }
        // Cascades the save to any child objects of this item, passing the same packing list
        // along.
        FieldManager.UpdateChildren(this, packingList);
      }
    }

    /// <summary>
    /// Only the quantity and its unit are written back; the article columns and `IndentPosition`'s
    /// unit stay as first inserted.
    /// </summary>
    private void Child_Update(PackingList packingList)
    {
      using (BypassPropertyChecks)
      {
        using (var manager = Database.GetConnectionManager())
        using (var cmd = manager.CreateCommand())
        {
          cmd.CommandType = System.Data.CommandType.Text;
          // The old amount must be read before the expense row is overwritten. With an old amount
          // of 5 and a new one of 3, the used amount drops by 2; when cancelled, the new amount is
          // 0, so it drops by the full 5.
          cmd.CommandText = @"
DECLARE @oldQuantity DECIMAL(19,6)

SELECT @oldQuantity = [PackingListExpense].[QuantityAmount] 
FROM [PackingListExpense] 
WHERE [PackingListExpense].[PackingListExpenseId] = @PackingListExpenseId

UPDATE [IndentPosition] 
SET [ExpenseQuantityUsedAmount] = [IndentPosition].[ExpenseQuantityUsedAmount] - (@oldQuantity - @QuantityAmount)
WHERE [IndentPosition].[IndentPositionId] = @IndentPositionId

UPDATE [PackingListExpense]
SET 
    [QuantityAmount] = @QuantityAmount,
    [QuantityUnit] = @QuantityUnit
WHERE [PackingListExpense].[PackingListExpenseId] = @PackingListExpenseId";
          cmd.Parameters.Add("PackingListExpenseId", Devart.Data.SqlServer.SqlType.BigInt).Value = PackingListExpenseId;
          // Cancelling saves zero instead of the edited quantity, which releases all of this
          // line's quantity on the indent position. The `Quantity` property itself keeps its
          // value.
          if(IsCanceled)
            QuantitySqlConverter.FillCommand(cmd, "Quantity", Quantity.CreateZero());
          else
            QuantitySqlConverter.FillCommand(cmd, "Quantity", Quantity);
          cmd.Parameters.Add("IndentPositionId", Devart.Data.SqlServer.SqlType.BigInt).Value = IndentPositionId;
          
          cmd.ExecuteNonQuery();
        }
        FieldManager.UpdateChildren(this, packingList);
      }
    }
    #endregion

    #region Factory Methods
    /// <summary>
    /// Expects the reader to be positioned on a row already, as
    /// `PackingListExpenseList.Child_Fetch` leaves it.
    /// </summary>
    public static PackingListExpenseItem Fetch(SafeDataReader dr)
    {
      return DataPortal.FetchChild<PackingListExpenseItem>(dr);
    }

    /// <summary>
    /// The calling query must return its columns in exactly this ordinal order, with quantity pairs
    /// at 8–9 and 12–13.
    /// </summary>
    private void Child_Fetch(SafeDataReader dr)
    {
      using (BypassPropertyChecks)
      {
        PackingListExpenseId = dr.GetInt64(0);
        ArticleId = dr.GetInt64(1);
        LinkArticleColorSizeId = dr.GetInt64(2);
        ArticleNumber = dr.GetString(3);
        MyArticleNumber = dr.GetString(4);
        ArticleName = dr.GetString(5);
        ArticleDescription = dr.GetString(6);
        IndentPositionId = dr.GetInt64(7);
        Quantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 8, 9);
        ColorName = dr.GetString(10);
        SizeName = dr.GetString(11);
        // With a fetched quantity of 4 and 6 in columns 12 and 13, the maximum becomes 10. The
        // item can therefore be raised to 10 without failing `CheckQuantityRule`.
        MaximumQuantity = Quantity + QuantitySqlConverter.CreateQuantityFromDataReader(dr, 12, 13);
      }
    }

    public static PackingListExpenseItem Create()
    {
      return DataPortal.CreateChild<PackingListExpenseItem>();
    }

    #endregion

    /// <summary>
    /// Reports only a quantity above the maximum. An equal value passes, and nothing here reports a
    /// missing quantity.
    /// </summary>
    private class CheckQuantityRule : BusinessRule
    {
      public CheckQuantityRule(Csla.Core.IPropertyInfo primaryProperty) : base(primaryProperty)
      {
        InputProperties = new List<Csla.Core.IPropertyInfo>() { PrimaryProperty };
      }
      protected override void Execute(RuleContext context)
      {
        // A target of any other type adds no result, so the rule passes silently.
        var target = context.Target as PackingListExpenseItem;
        if (target == null)
        {
          return;
        }
        if (target.Quantity > target.MaximumQuantity)
        {
          ITranslatorModule translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
          string message = translator.GetLanguageString("QuantityOfExpensesToHigh");
          context.AddErrorResult(PrimaryProperty, message);
        }
      }
    }
  }
}
