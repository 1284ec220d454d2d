/*
 * Carries the signed-in user's company, names, account flags, rights, language and identifiers as
 * CSLA managed properties on a serializable identity. Each property is registered once as a static
 * PropertyInfo and read with GetProperty. Values are written only through protected setters that
 * use LoadProperty, so derived classes fill them while loading. Two identities are equal, and hash
 * alike, when CompanyId and Id match, whatever derived type or other values they carry.
 */
using System;
using Csla;
using Csla.Security;
using Beldelin.PromotionalOffice.Common.RightsManagement;

namespace Beldelin.PromotionalOffice.Common.Security
{
  /// <summary>
  /// Specific identity which contains more then the default identity for business applications
  /// </summary>
  [Serializable]
  public abstract class PromotionalOfficeIdentityBase : CslaIdentity, IPromotionalOfficeIdentity
  {
    /// <summary>
    /// Enables the derived classes to use the private constructor
    /// </summary>
    protected PromotionalOfficeIdentityBase()
    {
    }

    /// <summary>
    /// Returns the name of the company the user works for
    /// </summary>
    public string CompanyName
    {
      get { return GetProperty(CompanyNameProperty); }
      // LoadProperty stores the value without CSLA authorization checks or rule runs, which lets
      // read-only identity data be filled during loading.
      protected set { LoadProperty(CompanyNameProperty, value); }
    }

    /// <summary>
    /// Static registration happens once per type; this PropertyInfo object is the key that
    /// GetProperty and LoadProperty use in the field store.
    /// </summary>
    public static readonly PropertyInfo<string> CompanyNameProperty = RegisterProperty<string>(typeof (PromotionalOfficeIdentityBase), new PropertyInfo<string>("CompanyName"));

    /// <summary>
    /// Indicates whether the current user is a agent user
    /// </summary>
    public bool IsAgent
    {
      get { return GetProperty(IsAgentProperty); }
      protected set { LoadProperty(IsAgentProperty, value); }
    }

    public static readonly PropertyInfo<bool> IsAgentProperty = RegisterProperty<bool>(typeof (PromotionalOfficeIdentityBase), new PropertyInfo<bool>("IsAgent"));

    public string FirstName
    {
      get { return GetProperty(FirstNameProperty); }
      protected set { LoadProperty(FirstNameProperty, value); }
    }

    public static readonly PropertyInfo<string> FirstNameProperty = RegisterProperty<string>(typeof (PromotionalOfficeIdentityBase), new PropertyInfo<string>("FirstName"));

    public string LastName
    {
      get { return GetProperty(LastNameProperty); }
      protected set { LoadProperty(LastNameProperty, value); }
    }

    public static readonly PropertyInfo<string> LastNameProperty = RegisterProperty<string>(typeof (PromotionalOfficeIdentityBase), new PropertyInfo<string>("LastName"));

    public bool CompanyAccountDisabled
    {
      get { return GetProperty(CompanyAccountDisabledProperty); }
      protected set { LoadProperty(CompanyAccountDisabledProperty, value); }
    }

    public static readonly PropertyInfo<bool> CompanyAccountDisabledProperty = RegisterProperty<bool>(typeof(PromotionalOfficeIdentityBase), new PropertyInfo<bool>("CompanyAccountDisabled"));

    /// <summary>
    /// Returns the Unique Id of the Company the user works for
    /// </summary>
    public int CompanyId
    {
      get { return GetProperty(CompanyIdProperty); }
      protected set { LoadProperty(CompanyIdProperty, value); }
    }

    public static readonly PropertyInfo<int> CompanyIdProperty = RegisterProperty<int>(typeof (PromotionalOfficeIdentityBase), new PropertyInfo<int>("CompanyId"));

    /// <summary>
    /// The new modifier hides the inherited Id member with a long, so code typed as the base class
    /// reads the base member instead.
    /// </summary>
    public new long Id
    {
      get { return GetProperty(IdProperty); }
      protected set { LoadProperty(IdProperty, value); }
    }

    public static readonly PropertyInfo<long> IdProperty = RegisterProperty<long>(typeof (PromotionalOfficeIdentityBase), new PropertyInfo<long>("Id"));

    /// <summary>
    /// Holds the CompanyRights object whose CanUse tests a right's bits against the stored bitmask.
    /// </summary>
    public CompanyRights CompanyRights
    {
      get { return GetProperty(CompanyRightsProperty); }
      protected set { LoadProperty(CompanyRightsProperty, value); }
    }

    public static readonly PropertyInfo<CompanyRights> CompanyRightsProperty = RegisterProperty<CompanyRights>(typeof (PromotionalOfficeIdentityBase), new PropertyInfo<CompanyRights>("CompanyRights"));

    /// <summary>
    /// Returns the login name for the user
    /// </summary>
    public string LoginName
    {
      get { return GetProperty(LoginNameProperty); }
      protected set { LoadProperty(LoginNameProperty, value); }
    }

    public static readonly PropertyInfo<string> LoginNameProperty = RegisterProperty<string>(typeof (PromotionalOfficeIdentityBase), new PropertyInfo<string>("LoginName"));

    /// <summary>
    /// Returns the preferred language for the user
    /// </summary>
    public Language Language
    {
      get { return GetProperty(LanguageProperty); }
      protected set { LoadProperty(LanguageProperty, value); }
    }

    public static readonly PropertyInfo<Language> LanguageProperty = RegisterProperty<Language>(typeof (PromotionalOfficeIdentityBase), new PropertyInfo<Language>("Language"));

    public bool IsSystemAccount
    {
      get { return GetProperty(IsSystemAccountProperty); }
      protected set { LoadProperty(IsSystemAccountProperty, value); }
    }

    public static readonly PropertyInfo<bool> IsSystemAccountProperty = RegisterProperty<bool>(typeof(PromotionalOfficeIdentityBase), new PropertyInfo<bool>("IsSystemAccount"));

    /// <summary>
    /// Private, unlike the other PropertyInfo fields, so only this class can address
    /// DatabaseIdentifier through the field store.
    /// </summary>
    private static readonly PropertyInfo<Guid> DatabaseIdentifierProperty = RegisterProperty<Guid>(typeof(PromotionalOfficeIdentityBase), new PropertyInfo<Guid>("DatabaseIdentifier"));

    public Guid DatabaseIdentifier
    {
      get { return GetProperty(DatabaseIdentifierProperty); }
      protected set { LoadProperty(DatabaseIdentifierProperty, value); }
    }

    public override string ToString()
    {
      // Example: CompanyId 12 and Id 345 give "PromotionalOfficeIdentityBase|12|345".
      return string.Format("PromotionalOfficeIdentityBase|{0}|{1}", CompanyId, Id);
    }

    public override bool Equals(object obj)
    {
      // The as-cast accepts any derived type, so identities of different derived classes are equal
      // when both ids match; null and other types give false.
      PromotionalOfficeIdentityBase p = obj as PromotionalOfficeIdentityBase;
      if (p == null)
      {
        return false;
      }

      return p.CompanyId == CompanyId && p.Id == Id;
    }

    public override int GetHashCode()
    {
      // Hashes the ToString text, which is built from the same two ids that Equals compares, so
      // equal identities hash alike.
      return string.Format("PromotionalOfficeIdentityBase|{0}|{1}", CompanyId, Id).GetHashCode();
    }
  }
}
