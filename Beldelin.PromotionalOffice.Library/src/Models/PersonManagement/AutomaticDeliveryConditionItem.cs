/*
 * Models one automatic delivery condition as a CSLA child business object: up to seven optional
 * conditions (goods value range, country matches, dispatch type, weight and package limits) paired
 * with up to four optional actions (delivery term, expense article, special prices). Instances
 * come only from the static Create and FetchItem factories, which go through the data portal to
 * Child_Create or Child_Fetch. When the object is saved as a child, the data portal calls
 * Child_Insert, Child_Update or Child_DeleteSelf, each of which writes the
 * AutomaticDeliveryCondition table keyed by the Guid id. Validation requires a description of at
 * most 200 characters, at least one condition and at least one action, and dependency rules rerun
 * the group's checks whenever any member changes.
 */
namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Transactions;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Module.Translator;

/// <summary>
/// Serializable so the data portal can move the object between client and server; the private
/// constructor below leaves the static factories as the only way to get an instance.
/// </summary>
[Serializable]
public class AutomaticDeliveryConditionItem : DisposableBusinessBase<AutomaticDeliveryConditionItem>
{
    #region Properties

    /// <summary>
    /// Key of the row, set once in Child_Create or loaded in Child_Fetch, and used as the WHERE key
    /// by Child_Update and Child_DeleteSelf; because its setter goes through SetProperty, changing
    /// it after a fetch makes an update target a different row.
    /// </summary>
    private static readonly PropertyInfo<Guid> AutomaticDeliveryConditionIdProperty = RegisterProperty<Guid>(p => p.AutomaticDeliveryConditionId);
    public Guid AutomaticDeliveryConditionId
    {
        get { return GetProperty(AutomaticDeliveryConditionIdProperty); }
        set { SetProperty(AutomaticDeliveryConditionIdProperty, value); }
    }

    private static readonly PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description);
    public string Description
    {
        get { return GetProperty(DescriptionProperty); }
        set { SetProperty(DescriptionProperty, value); }
    }

    /// <summary>
    /// First of the seven condition fields; each is nullable and null means the condition is not
    /// set, which is exactly what OneContitionHasValue tests.
    /// </summary>
    private static readonly PropertyInfo<decimal?> ValueOfGoodsFromProperty = RegisterProperty<decimal?>(p => p.ValueOfGoodsFrom);
    public decimal? ValueOfGoodsFrom
    {
        get { return GetProperty(ValueOfGoodsFromProperty); }
        set { SetProperty(ValueOfGoodsFromProperty, value); }
    }

    private static readonly PropertyInfo<decimal?> ValueOfGoodsToProperty = RegisterProperty<decimal?>(p => p.ValueOfGoodsTo);
    public decimal? ValueOfGoodsTo
    {
        get { return GetProperty(ValueOfGoodsToProperty); }
        set { SetProperty(ValueOfGoodsToProperty, value); }
    }

    private static readonly PropertyInfo<bool?> DeliverCountryEqualsCustomerCountryProperty = RegisterProperty<bool?>(p => p.DeliverCountryEqualsCustomerCountry);
    public bool? DeliverCountryEqualsCustomerCountry
    {
        get { return GetProperty(DeliverCountryEqualsCustomerCountryProperty); }
        set { SetProperty(DeliverCountryEqualsCustomerCountryProperty, value); }
    }
    
    private static readonly PropertyInfo<bool?> DeliverCountryEqualsStorageCountryProperty = RegisterProperty<bool?>(p => p.DeliverCountryEqualsStorageCountry);
    public bool? DeliverCountryEqualsStorageCountry
    {
        get { return GetProperty(DeliverCountryEqualsStorageCountryProperty); }
        set { SetProperty(DeliverCountryEqualsStorageCountryProperty, value); }
    }

    private static readonly PropertyInfo<long?> DispatchTypeIdProperty = RegisterProperty<long?>(p => p.DispatchTypeId);
    public long? DispatchTypeId
    {
        get { return GetProperty(DispatchTypeIdProperty); }
        set { SetProperty(DispatchTypeIdProperty, value); }
    }

    /// <summary>
    /// Stored as a whole number; TotalWeightToInGram below is a decimal view of this value scaled
    /// by 1000.
    /// </summary>
    private static readonly PropertyInfo<long?> TotalWeightToProperty = RegisterProperty<long?>(p => p.TotalWeightTo);
    public long? TotalWeightTo
    {
        get { return GetProperty(TotalWeightToProperty); }
        set { SetProperty(TotalWeightToProperty, value); }
    }
    
    /// <summary>
    /// Getter divides by 1000, e.g. 2500 gives 2.5, and null stays null. Setter multiplies by 1000
    /// and casts to long, which drops any fraction, e.g. 2.5004 becomes 2500.4 and then 2500. A
    /// null value stays null through the lifted multiplication, and a value too large for long
    /// throws OverflowException.
    /// </summary>
    public decimal? TotalWeightToInGram
    {
        get { return TotalWeightTo == null ? (decimal?)null : TotalWeightTo.Value/1000m; }
        set { TotalWeightTo = (long?)(value * 1000m); }
    }

    private static readonly PropertyInfo<long?> NumberOfPackagesToProperty = RegisterProperty<long?>(p => p.NumberOfPackagesTo);
    public long? NumberOfPackagesTo
    {
        get { return GetProperty(NumberOfPackagesToProperty); }
        set { SetProperty(NumberOfPackagesToProperty, value); }
    }

    /// <summary>
    /// First of the four action fields; OneActionHasValue checks them together, and IsDuplicateOf
    /// compares only these four.
    /// </summary>
    private static readonly PropertyInfo<long?> DeliveryTermIdProperty = RegisterProperty<long?>(p => p.DeliveryTermId);
    public long? DeliveryTermId
    {
        get { return GetProperty(DeliveryTermIdProperty); }
        set { SetProperty(DeliveryTermIdProperty, value); }
    }

    private static readonly PropertyInfo<long?> ExpenseLinkArticleColorSizeIdProperty = RegisterProperty<long?>(p => p.ExpenseLinkArticleColorSizeId);
    public long? ExpenseLinkArticleColorSizeId
    {
        get { return GetProperty(ExpenseLinkArticleColorSizeIdProperty); }
        set { SetProperty(ExpenseLinkArticleColorSizeIdProperty, value); }
    }

    private static readonly PropertyInfo<decimal?> SpecialPriceForExpenseProperty = RegisterProperty<decimal?>(p => p.SpecialPriceForExpense);
    public decimal? SpecialPriceForExpense
    {
        get { return GetProperty(SpecialPriceForExpenseProperty); }
        set { SetProperty(SpecialPriceForExpenseProperty, value); }
    }

    private static readonly PropertyInfo<decimal?> SpecialPriceForArticleProperty = RegisterProperty<decimal?>(p => p.SpecialPriceForArticle);
    public decimal? SpecialPriceForArticle
    {
        get { return GetProperty(SpecialPriceForArticleProperty); }
        set { SetProperty(SpecialPriceForArticleProperty, value); }
    }

    private AutomaticDeliveryConditionItem()
    {
        
    }

    /// <summary>
    /// Plain auto-property, not registered with CSLA, so it has no rules and no dirty tracking; it
    /// is filled only by Child_Fetch and is never written by insert or update.
    /// </summary>
    public Quantity BuyingPriceBaseQuantity { get; set; }

    #endregion

    protected override void AddBusinessRules()
    {
        // The 200-character limit matches the VarChar(200) Description parameter used in
        // Child_Insert and Child_Update.
        base.BusinessRules.AddRule(new Required(DescriptionProperty));
        base.BusinessRules.AddRule(new POMaxLength(DescriptionProperty, 200));

        // The "at least one condition" check is attached to six condition properties so that the
        // error appears on each of them; NumberOfPackagesTo has no check of its own but still
        // counts in OneContitionHasValue.
        base.BusinessRules.AddRule(new CheckCounditionValuesRule(ValueOfGoodsFromProperty));
        base.BusinessRules.AddRule(new CheckCounditionValuesRule(ValueOfGoodsToProperty));
        base.BusinessRules.AddRule(new CheckCounditionValuesRule(DeliverCountryEqualsCustomerCountryProperty));
        base.BusinessRules.AddRule(new CheckCounditionValuesRule(DeliverCountryEqualsStorageCountryProperty));
        base.BusinessRules.AddRule(new CheckCounditionValuesRule(DispatchTypeIdProperty));
        base.BusinessRules.AddRule(new CheckCounditionValuesRule(TotalWeightToProperty));

        // Each Dependency reruns the rules of the listed properties when the first one changes.
        // For example, setting ValueOfGoodsFrom from null to 5 makes the other five condition
        // checks pass again and clears their errors, not just its own. Without this circular
        // wiring, stale errors would stay on fields the user did not touch.
        base.BusinessRules.AddRule(new Dependency(ValueOfGoodsFromProperty, ValueOfGoodsToProperty, DeliverCountryEqualsCustomerCountryProperty, DeliverCountryEqualsStorageCountryProperty, DispatchTypeIdProperty, TotalWeightToProperty));
        base.BusinessRules.AddRule(new Dependency(ValueOfGoodsToProperty, DeliverCountryEqualsCustomerCountryProperty, DeliverCountryEqualsStorageCountryProperty, DispatchTypeIdProperty, TotalWeightToProperty, ValueOfGoodsFromProperty));
        base.BusinessRules.AddRule(new Dependency(DeliverCountryEqualsCustomerCountryProperty, DeliverCountryEqualsStorageCountryProperty, DispatchTypeIdProperty, TotalWeightToProperty, ValueOfGoodsFromProperty, ValueOfGoodsToProperty));
        base.BusinessRules.AddRule(new Dependency(DeliverCountryEqualsStorageCountryProperty, DispatchTypeIdProperty, TotalWeightToProperty, ValueOfGoodsFromProperty, ValueOfGoodsToProperty, DeliverCountryEqualsCustomerCountryProperty));
        base.BusinessRules.AddRule(new Dependency(DispatchTypeIdProperty, TotalWeightToProperty, ValueOfGoodsFromProperty, ValueOfGoodsToProperty, DeliverCountryEqualsCustomerCountryProperty, DeliverCountryEqualsStorageCountryProperty));
        base.BusinessRules.AddRule(new Dependency(TotalWeightToProperty, ValueOfGoodsFromProperty, ValueOfGoodsToProperty, DeliverCountryEqualsCustomerCountryProperty, DeliverCountryEqualsStorageCountryProperty, DispatchTypeIdProperty));
        // NumberOfPackagesTo only triggers the other six checks, so setting it alone is enough to
        // clear the condition errors shown on them.
        base.BusinessRules.AddRule(new Dependency(NumberOfPackagesToProperty, ValueOfGoodsFromProperty, ValueOfGoodsToProperty, DeliverCountryEqualsCustomerCountryProperty, DeliverCountryEqualsStorageCountryProperty, DispatchTypeIdProperty, TotalWeightToProperty));

        // Same pattern for the actions: each of the four action properties carries the "at least
        // one action" check.
        base.BusinessRules.AddRule(new CheckActionValuesRule(DeliveryTermIdProperty));
        base.BusinessRules.AddRule(new CheckActionValuesRule(ExpenseLinkArticleColorSizeIdProperty));
        base.BusinessRules.AddRule(new CheckActionValuesRule(SpecialPriceForExpenseProperty));
        base.BusinessRules.AddRule(new CheckActionValuesRule(SpecialPriceForArticleProperty));

        // Circular dependencies among the four action properties, so changing any one of them
        // re-evaluates the other three.
        base.BusinessRules.AddRule(new Dependency(DeliveryTermIdProperty, ExpenseLinkArticleColorSizeIdProperty, SpecialPriceForExpenseProperty, SpecialPriceForArticleProperty));
        base.BusinessRules.AddRule(new Dependency(ExpenseLinkArticleColorSizeIdProperty, SpecialPriceForExpenseProperty, SpecialPriceForArticleProperty, DeliveryTermIdProperty));
        base.BusinessRules.AddRule(new Dependency(SpecialPriceForExpenseProperty, SpecialPriceForArticleProperty, DeliveryTermIdProperty, ExpenseLinkArticleColorSizeIdProperty));
        base.BusinessRules.AddRule(new Dependency(SpecialPriceForArticleProperty, DeliveryTermIdProperty, ExpenseLinkArticleColorSizeIdProperty, SpecialPriceForExpenseProperty));
    }


    #region Class CheckCounditionValuesRule

    /// <summary>
    /// Rule object shared by the six condition properties; it reads the whole-object state through
    /// OneContitionHasValue rather than only its own primary property.
    /// </summary>
    private class CheckCounditionValuesRule : BusinessRule
    {
        public CheckCounditionValuesRule(IPropertyInfo primaryProperty) : base(primaryProperty)
        {
            // Declaring the primary property as its only input; the cross-field effect comes from
            // the Dependency rules above, not from this list.
            InputProperties = new List<IPropertyInfo> { PrimaryProperty };
        }

        protected override void Execute(RuleContext context)
        {
            var conditionItem = context.Target as AutomaticDeliveryConditionItem;
            // Returns without a result if the rule is attached to any other target type, so it
            // then reports nothing.
            if (conditionItem == null) return;

            // The message text comes from the translator service in the current rules context
            // under the key OneConditionMustBeSelected, so the user sees it in the configured
            // language.
            if (!conditionItem.OneContitionHasValue)
            {
                var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                var message = translator.GetLanguageString("OneConditionMustBeSelected");
                // The error is bound to the property this rule instance was created for; with all
                // conditions null, all six properties carry the same message.
                context.AddErrorResult(PrimaryProperty, message);
            }
        }
    }

    /// <summary>
    /// Mirror of CheckCounditionValuesRule for the four action properties, using OneActionHasValue
    /// and the OneActionMustBeSelected text key.
    /// </summary>
    private class CheckActionValuesRule : BusinessRule
    {
        public CheckActionValuesRule(IPropertyInfo primaryProperty) : base(primaryProperty)
        {
            InputProperties = new List<IPropertyInfo> { PrimaryProperty };
        }

        protected override void Execute(RuleContext context)
        {
            var conditionItem = context.Target as AutomaticDeliveryConditionItem;
            if (conditionItem == null) return;

            if (!conditionItem.OneActionHasValue)
            {
                var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                var message = translator.GetLanguageString("OneActionMustBeSelected");
                context.AddErrorResult(PrimaryProperty, message);
            }
        }
    }
    #endregion

    #region private Properties
    /// <summary>
    /// True as soon as any of the seven condition fields is non-null; false, 0 and 0m count as set,
    /// so DeliverCountryEqualsCustomerCountry = false alone satisfies the condition rule.
    /// </summary>
    private bool OneContitionHasValue
    {
        get
        {
            return ValueOfGoodsFrom != null || ValueOfGoodsTo != null || DeliverCountryEqualsCustomerCountry != null || DeliverCountryEqualsStorageCountry != null || DispatchTypeId != null || TotalWeightTo != null || NumberOfPackagesTo != null;
        }
    }

    /// <summary>
    /// True when any of the four action fields is non-null; a SpecialPriceForArticle of 0 counts as
    /// an action.
    /// </summary>
    private bool OneActionHasValue
    {
        get
        {
            return DeliveryTermId != null || ExpenseLinkArticleColorSizeId != null || SpecialPriceForExpense != null || SpecialPriceForArticle != null; 
        }
    }
    #endregion


    /// <summary>
    /// RunLocal keeps creation on the calling side without a data portal round trip, so the new
    /// Guid is generated there.
    /// </summary>
    [RunLocal]
    protected override void Child_Create()
    {
        base.Child_Create();
        // LoadProperty sets the id without running rules or going through SetProperty, and it runs
        // after base.Child_Create so the base step cannot overwrite it.
        LoadProperty(AutomaticDeliveryConditionIdProperty, Guid.NewGuid());
    }

    /// <summary>
    /// Reads strictly by ordinal, so the caller's query must return columns 0 to 14 in exactly this
    /// order: id, description, the seven conditions, the four actions, then the two columns for
    /// BuyingPriceBaseQuantity.
    /// </summary>
    private void Child_Fetch(SafeDataReader dr)
    {
        LoadProperty(AutomaticDeliveryConditionIdProperty, dr.GetGuid(0));
        LoadProperty(DescriptionProperty, dr.GetString(1));
        LoadProperty(ValueOfGoodsFromProperty, dr.GetValue(2));
        LoadProperty(ValueOfGoodsToProperty, dr.GetValue(3));
        LoadProperty(DeliverCountryEqualsCustomerCountryProperty, dr.GetValue(4));
        LoadProperty(DeliverCountryEqualsStorageCountryProperty, dr.GetValue(5));
        LoadProperty(DispatchTypeIdProperty, dr.GetValue(6));
        LoadProperty(TotalWeightToProperty, dr.GetValue(7));
        LoadProperty(NumberOfPackagesToProperty, dr.GetValue(8));
        LoadProperty(DeliveryTermIdProperty, dr.GetValue(9));
        LoadProperty(ExpenseLinkArticleColorSizeIdProperty, dr.GetValue(10));
        LoadProperty(SpecialPriceForExpenseProperty, dr.GetValue(11));
        LoadProperty(SpecialPriceForArticleProperty, dr.GetValue(12));
        // Columns 13 and 14 together build the quantity through QuantitySqlConverter; they have no
        // matching column in the insert or update statements.
        BuyingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr,13, 14);
    }

    /// <summary>
    /// Writes a new row with all thirteen persisted fields, using the Guid from Child_Create as the
    /// key.
    /// </summary>
    private void Child_Insert()
    {
        using (var ctx = Database.GetConnectionManager())
        using (var cmd = ctx.Connection.CreateCommand())
        {
            cmd.CommandType = System.Data.CommandType.Text;
            cmd.CommandText = @"
INSERT INTO [dbo].[AutomaticDeliveryCondition]
           ([AutomaticDeliveryConditionId]
           ,[Description]
           ,[ValueOfGoodsFrom]
           ,[ValueOfGoodsTo]
           ,[DeliverCountryEqualsCustomerCountry]
           ,[DeliverCountryEqualsStorageCountry]
           ,[DispatchTypeId]
           ,[TotalWeightTo]
           ,[NumberOfPackagesTo]
           ,[DeliveryTermId]
           ,[ExpenseLinkArticleColorSizeId]
           ,[SpecialPriceForExpense]
           ,[SpecialPriceForArticle])
     VALUES
           (@AutomaticDeliveryConditionId
           ,@Description
           ,@ValueOfGoodsFrom
           ,@ValueOfGoodsTo
           ,@DeliverCountryEqualsCustomerCountry
           ,@DeliverCountryEqualsStorageCountry
           ,@DispatchTypeId
           ,@TotalWeightTo
           ,@NumberOfPackagesTo
           ,@DeliveryTermId
           ,@ExpenseLinkArticleColorSizeId
           ,@SpecialPriceForExpense
           ,@SpecialPriceForArticle)";
            // ReadProperty reads the field values directly, without the authorization checks that
            // the public getters perform.
            cmd.Parameters.Add("AutomaticDeliveryConditionId", Devart.Data.SqlServer.SqlType.UniqueIdentifier).Value = ReadProperty(AutomaticDeliveryConditionIdProperty);
            cmd.Parameters.Add("Description", Devart.Data.SqlServer.SqlType.VarChar, 200).Value = ReadProperty(DescriptionProperty);

            // Money-like fields are sent as decimal(16,4); the same precision and scale is used
            // for all four decimal parameters here and in Child_Update.
            var valueOfGoodsFrom = cmd.Parameters.Add("ValueOfGoodsFrom", Devart.Data.SqlServer.SqlType.Decimal);
            // A null property becomes DBNull.Value, so an unset condition or action is stored as
            // NULL, and Child_Fetch turns that back into null.
            valueOfGoodsFrom.Value = ValueOfGoodsFrom == null ? (object)DBNull.Value : (decimal)ValueOfGoodsFrom;
            valueOfGoodsFrom.Precision = 16;
            valueOfGoodsFrom.Scale = 4;

            var valueOfGoodsTo = cmd.Parameters.Add("ValueOfGoodsTo", Devart.Data.SqlServer.SqlType.Decimal);
            valueOfGoodsTo.Value = ValueOfGoodsTo == null ? (object)DBNull.Value : (decimal)ValueOfGoodsTo;
            valueOfGoodsTo.Precision = 16;
            valueOfGoodsTo.Scale = 4;


            // Flags go as bit and ids, weight and package counts as bigint, each with the same
            // null-to-DBNull mapping.
            cmd.Parameters.Add("DeliverCountryEqualsCustomerCountry", Devart.Data.SqlServer.SqlType.Bit).Value = DeliverCountryEqualsCustomerCountry == null ? (object)DBNull.Value : (bool)DeliverCountryEqualsCustomerCountry;
            cmd.Parameters.Add("DeliverCountryEqualsStorageCountry", Devart.Data.SqlServer.SqlType.Bit).Value = DeliverCountryEqualsStorageCountry == null ? (object)DBNull.Value : (bool)DeliverCountryEqualsStorageCountry;
            cmd.Parameters.Add("DispatchTypeId", Devart.Data.SqlServer.SqlType.BigInt).Value = DispatchTypeId == null ? (object)DBNull.Value : (long)DispatchTypeId;
            cmd.Parameters.Add("TotalWeightTo", Devart.Data.SqlServer.SqlType.BigInt).Value = TotalWeightTo == null ? (object)DBNull.Value : (long)TotalWeightTo;
            cmd.Parameters.Add("NumberOfPackagesTo", Devart.Data.SqlServer.SqlType.BigInt).Value = NumberOfPackagesTo == null ? (object)DBNull.Value : (long)NumberOfPackagesTo;
            cmd.Parameters.Add("DeliveryTermId", Devart.Data.SqlServer.SqlType.BigInt).Value = DeliveryTermId == null ? (object)DBNull.Value : (long)DeliveryTermId;
            cmd.Parameters.Add("ExpenseLinkArticleColorSizeId", Devart.Data.SqlServer.SqlType.BigInt).Value = ExpenseLinkArticleColorSizeId == null ? (object)DBNull.Value : (long)ExpenseLinkArticleColorSizeId;

            var specialPriceForExpense = cmd.Parameters.Add("SpecialPriceForExpense", Devart.Data.SqlServer.SqlType.Decimal);
            specialPriceForExpense.Value = SpecialPriceForExpense == null ? (object)DBNull.Value : (decimal)SpecialPriceForExpense;
            specialPriceForExpense.Precision = 16;
            specialPriceForExpense.Scale = 4;

            var specialPriceForArticle = cmd.Parameters.Add("SpecialPriceForArticle", Devart.Data.SqlServer.SqlType.Decimal);
            specialPriceForArticle.Value = SpecialPriceForArticle == null ? (object)DBNull.Value : (decimal)SpecialPriceForArticle;
            specialPriceForArticle.Precision = 16;
            specialPriceForArticle.Scale = 4;
            
            // The returned row count is not used; errors such as a duplicate key surface as
            // exceptions from the provider.
            cmd.ExecuteNonQuery ();
        }
    }

    /// <summary>
    /// Same parameter set as Child_Insert, but the id is only used in the WHERE clause, so every
    /// other column is overwritten from the current property values.
    /// </summary>
    private void Child_Update()
    {
        using (var ctx = Database.GetConnectionManager())
        using (var cmd = ctx.Connection.CreateCommand())
        {
            cmd.CommandType = System.Data.CommandType.Text;
            cmd.CommandText = @"
UPDATE [dbo].[AutomaticDeliveryCondition]
   SET 
       [Description] = @Description
      ,[ValueOfGoodsFrom] = @ValueOfGoodsFrom
      ,[ValueOfGoodsTo] = @ValueOfGoodsTo
      ,[DeliverCountryEqualsCustomerCountry] = @DeliverCountryEqualsCustomerCountry
      ,[DeliverCountryEqualsStorageCountry] = @DeliverCountryEqualsStorageCountry
      ,[DispatchTypeId] = @DispatchTypeId
      ,[TotalWeightTo] = @TotalWeightTo
      ,[NumberOfPackagesTo] = @NumberOfPackagesTo
      ,[DeliveryTermId] = @DeliveryTermId
      ,[ExpenseLinkArticleColorSizeId] = @ExpenseLinkArticleColorSizeId
      ,[SpecialPriceForExpense] = @SpecialPriceForExpense
      ,[SpecialPriceForArticle] = @SpecialPriceForArticle
 WHERE [AutomaticDeliveryConditionId] = @AutomaticDeliveryConditionId";
            cmd.Parameters.Add("AutomaticDeliveryConditionId", Devart.Data.SqlServer.SqlType.UniqueIdentifier).Value = ReadProperty(AutomaticDeliveryConditionIdProperty);
            cmd.Parameters.Add("Description", Devart.Data.SqlServer.SqlType.VarChar, 200).Value = ReadProperty(DescriptionProperty);


            var valueOfGoodsFrom = cmd.Parameters.Add("ValueOfGoodsFrom", Devart.Data.SqlServer.SqlType.Decimal);
            valueOfGoodsFrom.Value = ValueOfGoodsFrom == null ? (object) DBNull.Value : (decimal) ValueOfGoodsFrom;
            valueOfGoodsFrom.Precision = 16;
            valueOfGoodsFrom.Scale = 4;

            var valueOfGoodsTo = cmd.Parameters.Add("ValueOfGoodsTo", Devart.Data.SqlServer.SqlType.Decimal);
            valueOfGoodsTo.Value = ValueOfGoodsTo == null ? (object) DBNull.Value : (decimal) ValueOfGoodsTo;
            valueOfGoodsTo.Precision = 16;
            valueOfGoodsTo.Scale = 4;

            cmd.Parameters.Add("DeliverCountryEqualsCustomerCountry", Devart.Data.SqlServer.SqlType.Bit).Value = DeliverCountryEqualsCustomerCountry == null ? (object)DBNull.Value : (bool)DeliverCountryEqualsCustomerCountry;
            cmd.Parameters.Add("DeliverCountryEqualsStorageCountry", Devart.Data.SqlServer.SqlType.Bit).Value = DeliverCountryEqualsStorageCountry == null ? (object)DBNull.Value : (bool)DeliverCountryEqualsStorageCountry;
            cmd.Parameters.Add("DispatchTypeId", Devart.Data.SqlServer.SqlType.BigInt).Value = DispatchTypeId == null ? (object)DBNull.Value : (long)DispatchTypeId;
            cmd.Parameters.Add("TotalWeightTo", Devart.Data.SqlServer.SqlType.BigInt).Value = TotalWeightTo == null ? (object)DBNull.Value : (long)TotalWeightTo;
            cmd.Parameters.Add("NumberOfPackagesTo", Devart.Data.SqlServer.SqlType.BigInt).Value = NumberOfPackagesTo == null ? (object)DBNull.Value : (long)NumberOfPackagesTo;
            cmd.Parameters.Add("DeliveryTermId", Devart.Data.SqlServer.SqlType.BigInt).Value = DeliveryTermId == null ? (object)DBNull.Value : (long)DeliveryTermId;
            cmd.Parameters.Add("ExpenseLinkArticleColorSizeId", Devart.Data.SqlServer.SqlType.BigInt).Value = ExpenseLinkArticleColorSizeId == null ? (object)DBNull.Value : (long)ExpenseLinkArticleColorSizeId;

            var specialPriceForExpense = cmd.Parameters.Add("SpecialPriceForExpense", Devart.Data.SqlServer.SqlType.Decimal);
            specialPriceForExpense.Value = SpecialPriceForExpense == null ? (object)DBNull.Value : (decimal)SpecialPriceForExpense;
            specialPriceForExpense.Precision = 16;
            specialPriceForExpense.Scale = 4;

            var specialPriceForArticle = cmd.Parameters.Add("SpecialPriceForArticle", Devart.Data.SqlServer.SqlType.Decimal);
            specialPriceForArticle.Value = SpecialPriceForArticle == null ? (object)DBNull.Value : (decimal)SpecialPriceForArticle;
            specialPriceForArticle.Precision = 16;
            specialPriceForArticle.Scale = 4;

            // The affected row count is ignored, so if no row has this id the update finishes
            // without an error and changes nothing.
            cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Removes the row by its Guid; nothing else in this class refers to other tables.
    /// </summary>
    private void Child_DeleteSelf()
    {
        using (var ctx = Database.GetConnectionManager())
        using (var cmd = ctx.Connection.CreateCommand())
        {
            cmd.CommandType = System.Data.CommandType.Text;

            cmd.CommandText = @"
DELETE FROM [AutomaticDeliveryCondition] WHERE [AutomaticDeliveryCondition].[AutomaticDeliveryConditionId] = @AutomaticDeliveryConditionId";
            cmd.Parameters.Add("AutomaticDeliveryConditionId", Devart.Data.SqlServer.SqlType.UniqueIdentifier).Value = ReadProperty(AutomaticDeliveryConditionIdProperty);
            cmd.ExecuteNonQuery();
        }
    }
    #region Fetch
    /// <summary>
    /// Hands the open reader to the data portal, which calls Child_Fetch with it; the reader must
    /// already be positioned on the row to load.
    /// </summary>
    public static AutomaticDeliveryConditionItem FetchItem(SafeDataReader dr)
    {
        return DataPortal.FetchChild<AutomaticDeliveryConditionItem>(dr);
    }

    /// <summary>
    /// Goes through the data portal to Child_Create, so the result has a fresh Guid and its rules
    /// already set up.
    /// </summary>
    public static AutomaticDeliveryConditionItem Create()
    {
        return DataPortal.CreateChild<AutomaticDeliveryConditionItem>();
    }
    #endregion

    /// <summary>
    /// Compares only the four action fields; conditions and Description are ignored, so two items
    /// with different conditions but the same actions count as duplicates. Nullable comparisons
    /// treat null equal to null and null unequal to any value, and decimals compare by value, so
    /// 1.0 equals 1.00. A null argument throws NullReferenceException.
    /// </summary>
    public bool IsDuplicateOf(AutomaticDeliveryConditionItem conditionItem)
    {
        // Action not equals
        if (ExpenseLinkArticleColorSizeId != conditionItem.ExpenseLinkArticleColorSizeId || DeliveryTermId != conditionItem.DeliveryTermId || (SpecialPriceForExpense != conditionItem.SpecialPriceForExpense) || (SpecialPriceForArticle != conditionItem.SpecialPriceForArticle))
            return false;

        // Reached only when all four action fields match.
        return true;
    }
}
}
