/*
 * Represents one sales-tax rate (a short label, a percent and a row timestamp) as a CSLA child
 * object that a list or an owner saves on a connection the caller supplies. Objects come from a
 * data-reader row, from a given id, or as new items that get a temporary negative id until the
 * insert returns the real one. Insert, Update and DeleteSelf act only when the object is dirty and
 * then reset its new/old state, while Link and Unlink attach it to an owner identified by IPerson.
 * Validation combines a required label of up to 10 characters, a percent cap, and a duplicate flag
 * pushed in from outside.
 */
#pragma warning disable 1591 // Missing XML comment for publicly visible type or member
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Module.Translator;
using System.Collections.Generic;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Csla.Data;
using System.Data;
using System.Data.Common;
using Csla.Core;
using Csla.Rules.CommonRules;
using Csla.Rules;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
  [Serializable]
  public class SalesTax : DisposableBusinessBase<SalesTax>, ILinkedTable
  {

    #region Static Methods

    #endregion

    #region Business Properties and Methods

    private static readonly PropertyInfo<bool> HasDuplicatesProperty = RegisterProperty<bool>(p => p.HasDuplicates);
    private static readonly PropertyInfo<string> ShowProperty = RegisterProperty<string>(p => p.Show);
    private static readonly PropertyInfo<long> SaleTaxIdProperty = RegisterProperty<long>(p => p.SaleTaxId);
    private static readonly PropertyInfo<decimal> PercentProperty = RegisterProperty<decimal>(p => p.Percent);

    /// <summary>
    /// Shared by every instance and only ever decremented, so temporary ids run -1, -2, -3 and so
    /// on for the lifetime of the process.
    /// </summary>
    private static long _lastNewId;
    /// <summary>
    /// Holds the row version read from the TIMESTAMP column; it is sent with updates and replaced
    /// by the output value after each insert or update.
    /// </summary>
    private byte[] timestamp;
    /// <summary>
    /// Set only by FetchObject from UsageCount, so objects that were never fetched report false
    /// here.
    /// </summary>
    private bool isInUse;

    public string Show
    {
      get { return GetProperty(ShowProperty); }
      set { SetProperty(ShowProperty, value); }
    }

    public long SaleTaxId
    {
      get { return GetProperty(SaleTaxIdProperty); }
      private set { SetProperty(SaleTaxIdProperty, value); }
    }

    public decimal Percent
    {
      get { return GetProperty(PercentProperty); }
      set { SetProperty(PercentProperty, value); }
    }

    #region Id Property Business Methods
    private void CreateUniqueId()
    {
      // Example: with _lastNewId at -2, the next new object gets -3.
      _lastNewId--;
      SaleTaxId = _lastNewId;
    }

    #endregion

    #region Description Property Business Methods

    public string Description
    {
      get
      {
        return PercentString;
      }
    }

    #region HasDuplicates Property Business Methods

    /// <summary>
    /// Set by outside code; LoadProperty stores the value without running rules, so CheckRules is
    /// called here, and the Dependency rule extends that check to Show, where NoDuplicatesRule
    /// reports the error.
    /// </summary>
    internal bool HasDuplicates
    {
      private get
      {
        return GetProperty(HasDuplicatesProperty);
      }
      set
      {
        LoadProperty(HasDuplicatesProperty, value);
        BusinessRules.CheckRules(HasDuplicatesProperty);
      }
    }

    #endregion

    public string PercentString
    {
      get
      {
        // Uses the current culture's decimal formatting, so 21.5 can read "21.5 %" or "21,5 %".
        return Percent.ToString() + " %";
      }
    }

    #endregion

    /// <summary>
    /// not used for objects that are part of a list!
    /// </summary>
    public void UnLink(SqlConnection cn, IPerson parent)
    {
      // Unlinking is skipped for clean objects and for new ones, which have no stored link yet.
      if (!IsDirty)
      {
        return;
      }
      if (IsNew)
      {
        return;
      }
      PromoDBLinkHelper.Unlink(cn, SQLSaleTax.Unlink.CommandText, SaleTaxId, parent.OwnerId, parent.PrimaryReferenceType);
      // MarkNew also marks the object dirty, so a later Link call on it is not skipped.
      MarkNew();
    }

    /// <summary>
    /// not used for objects that are part of a list!
    /// </summary>
    public void Link(SqlConnection cn, IPerson parent)
    {
      if (!IsDirty)
      {
        return;
      }
      // Link runs for any dirty object, new or not; MarkOld afterwards clears the dirty flag, so
      // repeated calls do nothing until a property changes again.
      PromoDBLinkHelper.Link(cn, SQLSaleTax.Link.CommandText, SaleTaxId, parent.OwnerId, parent.PrimaryReferenceType);
      MarkOld();
    }

    public long GetId
    {
      get { return SaleTaxId; }
    }

    public void SetAsNew()
    {
      MarkNew();
    }


    public string ShortShowString
    {
      get { return Show; }
    }



    /// <summary>
    /// Boolean value which states here is this salestax attached to a unfinished ordering or an article?
    /// </summary>
    public bool IsInUse
    {
      get
      {
        // The rate with id 1 reports itself in use whatever its usage count.
        if (SaleTaxId == 1)
        {
          return true;
        }
        return isInUse;
      }
    }

    #endregion

    #region BusinessRules

    /// <summary>
    /// Voegt alle aangepaste businessrules toe
    /// </summary>
    private void AddCustomRules()
    {
      BusinessRules.AddRule(new NoDuplicatesRule(ShowProperty));
      // Rechecking HasDuplicates also reruns the rules on Show, which is where the duplicate error
      // appears.
      BusinessRules.AddRule(new Dependency(HasDuplicatesProperty, ShowProperty));
      // A percent of 100 or more fails validation; 99.99 is the highest accepted value.
      BusinessRules.AddRule(new MaxValue<decimal>(PercentProperty, 99.99m));
    }

    /// <summary>
    /// Checkt op dubbele waarden
    /// </summary>
  
    private class NoDuplicatesRule : BusinessRule
    {
      /// <summary>
      /// Maakt een nieuwe <c>NoDuplicatesRule</c> object
      /// </summary>
      /// <param name="primaryProperty">De property waarvoor je check uitvoert</param>
      public NoDuplicatesRule(IPropertyInfo primaryProperty)
        : base(primaryProperty)
      {
        InputProperties = new List<IPropertyInfo> { PrimaryProperty };
      }

      /// <summary>
      /// Voert de check uit op de BusinessRule
      /// </summary>
      /// <param name="context">De <c>RuleContext</c> samen met de target object en variabelen</param>
      protected override void Execute(RuleContext context)
      {
        SalesTax target = context.Target as SalesTax;
        if (target == null)
        {
          return;
        }
        // The error is attached to Show, with its text looked up by key from the translator
        // module.
        if (target.HasDuplicates)
        {
          string returnString = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("DuplicateValuesNotAllowed");
          context.AddErrorResult(PrimaryProperty, returnString);
          return;
        }
      }
    }


    #region CommonRules

    /// <summary>
    /// Businessrules for this object that are NOT ArticleRules, CompanyPackageRules, CountryRules, LanguageRules, ManufacturerRules, UserRules
    /// </summary>
    private void AddCommonRules()
    {
      ///////////////////////////////////////////////
      // ShowProperty                              //
      ///////////////////////////////////////////////
      BusinessRules.AddRule(new Required(ShowProperty));
      // Labels longer than 10 characters fail validation.
      BusinessRules.AddRule(new POMaxLength(ShowProperty, 10));
    }
    #endregion

    /// <summary>
    /// Voegt alle BusinessRules toe
    /// </summary>
    protected override void AddBusinessRules()
    {
      AddCommonRules();
      AddCustomRules();
    }
    #endregion   

    #region Constructor
    /// <summary>
    /// Maakt een nieuw <c>SalesTax</c> object
    /// </summary>
    private SalesTax()   
    {
      // Rules run right away, so a fresh object with an empty Show starts out broken by the
      // Required rule.
      MarkAsChild();
      BusinessRules.CheckRules();
    }
    #endregion

    #region Factory Methods

    [RunLocal]
    public static SalesTax NewSalesTax()
    {
      SalesTax item = new SalesTax();
      // Gives the new object a temporary negative id so it can be told apart before saving.
      item.CreateUniqueId();
      return item;      
    }

    internal static SalesTax NewSalesTax(long saleTaxId) 
    {
      return new SalesTax(saleTaxId); 
    }

    internal static SalesTax GetSalesTax(SafeDataReader dr) 
    {
      return new SalesTax(dr); 
    }

    #endregion

    #region Constructors
    private SalesTax(Int64 saleTaxId)
    {
      // Unlike NewSalesTax(), the caller's id is used as given and no temporary id is drawn.
      SaleTaxId = saleTaxId;
      BusinessRules.CheckRules();      
      MarkAsChild();

    }

    private SalesTax(SafeDataReader dr)
    {
      MarkAsChild();
      Fetch(dr);
    }
    #endregion

    #region Data Access

    public void MakeOld()
    {
      MarkOld();
    }
    public void MakeNew()

    {
      MarkNew();
    }

    internal void MakeChild()
    {
      MarkAsChild();
    }

    private void Fetch(SafeDataReader dr)
    {
      // Loading goes through property setters, which would leave the object new and dirty; MarkOld
      // resets that, and the following rule check validates the loaded values.
      FetchObject(dr);
      MarkOld();
      BusinessRules.CheckRules();
    }  
    
    private void FetchObject(SafeDataReader dr)

    {
      // Suspends rule and authorization checks during loading, which also allows the private
      // SaleTaxId setter.
      using (BypassPropertyChecks)
      {
        SaleTaxId = dr.GetInt64((SaleTaxColumns.SaleTaxId).ToString());
        Show = dr.GetString((SaleTaxColumns.Show).ToString());
        Percent = dr.GetDecimal((SaleTaxColumns.Percent).ToString());
        timestamp = (byte[])dr[(SaleTaxColumns.TIMESTAMP).ToString()];
        // Any nonzero usage count marks the rate as in use; a count of 0 leaves it free.
        int useCount = dr.GetInt32("UsageCount");
        isInUse = useCount != 0;        
      }
    }

    /// <summary>
    /// Saves the item to the database when the list gets saved.
    /// </summary>
    internal void Insert(SqlConnection cn)
    {
      // Clean objects are skipped; after a successful insert MarkOld keeps the next save from
      // inserting the row again.
      if (!IsDirty)
      {
        return;
      }
      ExecuteInsert(cn);
      MarkOld();
    }

    private void ExecuteInsert(SqlConnection cn)
    {
      using (SqlCommand cm = cn.CreateCommand())

      {
        SQLSaleTax.CreateNew.PrepareSqlCommand(cm);
        AddInsertParameters(cm);

        cm.ExecuteNonQuery();
        // Output parameters are read only after ExecuteNonQuery; the database id here replaces the
        // temporary negative id.
        timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_SaleTax_InsertParameter.NewTimestamp)].Value;
        SaleTaxId = (Int64)cm.Parameters[SQLParams.CreateParamString(CSLA_SaleTax_InsertParameter.NewSaleTaxId)].Value;
      }
    }

    private void AddInsertParameters(SqlCommand cm)
    {
      //hier alle waarden doorgeven die nodig zijn om te inserten
      cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_SaleTax_InsertParameter.Show), Show);
      cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_SaleTax_InsertParameter.Percent), Percent);
      // The current id is sent as the initial value of an output parameter that returns the stored
      // id.
      cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_SaleTax_InsertParameter.NewSaleTaxId), SaleTaxId);
      cm.Parameters[SQLParams.CreateParamString(CSLA_SaleTax_InsertParameter.NewSaleTaxId)].Direction = ParameterDirection.Output;
      cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_SaleTax_InsertParameter.NewTimestamp), timestamp);
      cm.Parameters[SQLParams.CreateParamString(CSLA_SaleTax_InsertParameter.NewTimestamp)].Direction = ParameterDirection.Output;
      // The timestamp output parameter's type is set explicitly so it is bound as a row version
      // rather than inferred from the value.
      cm.Parameters[SQLParams.CreateParamString(CSLA_SaleTax_InsertParameter.NewTimestamp)].SqlType = SqlType.Timestamp;
    }

    /// <summary>
    /// Saves the changes of the item to the database when the list gets saved.
    /// </summary>
    internal void Update(SqlConnection cn)
    {
      // Only dirty objects are written, and MarkOld then clears the dirty state.
      if (!IsDirty)
      {
        return;
      }
      if (IsDirty)
      {
        ExecuteUpdate(cn);
        MarkOld();
      }
    }

    private void ExecuteUpdate(SqlConnection cn)
    {
      using (SqlCommand cm = cn.CreateCommand())
      {
        SQLSaleTax.Update.PrepareSqlCommand(cm);//SP = stored procedure
        AddUpdateParameters(cm);
        cm.ExecuteNonQuery();
        timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_SaleTax_UpdateParameter.NewTimestamp)].Value;
        SaleTaxId = (Int64)cm.Parameters[SQLParams.CreateParamString(CSLA_SaleTax_UpdateParameter.NewSaleTaxId)].Value;
      }
    }

    private void AddUpdateParameters(SqlCommand cm)
    {
      //variabelen meegeven 
      cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_SaleTax_UpdateParameter.SaleTaxId), SaleTaxId);    
      // Sends the timestamp last loaded or returned by a save, so this field must stay in step
      // with the stored row.
      cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_SaleTax_UpdateParameter.Timestamp), timestamp);    
      cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_SaleTax_UpdateParameter.Show), Show);    
      cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_SaleTax_UpdateParameter.Percent), Percent);    
      cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_SaleTax_UpdateParameter.NewSaleTaxId), SaleTaxId);    
      cm.Parameters[SQLParams.CreateParamString(CSLA_SaleTax_UpdateParameter.NewSaleTaxId)].Direction = ParameterDirection.Output;    
      cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_SaleTax_UpdateParameter.NewTimestamp), timestamp);
      cm.Parameters[SQLParams.CreateParamString(CSLA_SaleTax_UpdateParameter.NewTimestamp)].Direction = ParameterDirection.Output;
      cm.Parameters[SQLParams.CreateParamString(CSLA_SaleTax_UpdateParameter.NewTimestamp)].SqlType = SqlType.Timestamp;
    }

    /// <summary>
    /// Self deletes the <c>SalesTax</c> object from database
    /// </summary>
    internal void DeleteSelf(SqlConnection cn)
    {
      // Clean objects and new objects, which have no stored row, are skipped.
      if (!IsDirty)
      {
        return;
      }
      if (IsNew)
      {
        return;
      }
      ExecuteDelete(cn);
      // After deletion the object is marked new again, which also makes it dirty, so a later save
      // would go through Insert instead of Update.
      MarkNew();
    }
    
    private void ExecuteDelete(SqlConnection cn)
    {
      using (SqlCommand cm = cn.CreateCommand())
      {
        SQLSaleTax.Delete.PrepareSqlCommand(cm);
        // The id parameter takes its name from the column enum, not from a parameter enum as in
        // insert and update.
        cm.Parameters.AddWithValue(SQLParams.CreateParamString(SaleTaxColumns.SaleTaxId), SaleTaxId);
        cm.ExecuteNonQuery();
      }
    }
    #endregion
  }
}
