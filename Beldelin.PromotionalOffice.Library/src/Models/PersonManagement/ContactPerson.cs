#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Devart.Data.SqlServer;
using System.Data;
using System.Data.Common;
using Beldelin.PromotionalOffice.Common;
using System.Linq;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Translation;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Library.TableEnums;

#endregion

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
	/// <summary>
	/// This class contains all the functions and
	/// logic for managing Contacts.<br/>
	/// This class is an CSLA .NET business object.
	/// </summary>
	[Serializable()]
	public class ContactPerson : Person<ContactPerson>, IOwnerReference, IHasContactDetails
	{
        /// <summary>
        /// Rule on IsMailRecipient that empties every mailing sign list when the person stops being
        /// a mail recipient; the cleared items are lost and switching the flag back does not
        /// restore them.
        /// </summary>
        private class CheckMailRecipientRule : BusinessRule
        {
            public CheckMailRecipientRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                // The primary property is the only input, so the rule reruns whenever
                // IsMailRecipient changes.
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }
            //the parameter for the rules method is Csla.Rules.RuleContext
            protected override void Execute(RuleContext context)
            {
                // The rule does nothing when the target is not a ContactPerson.
                var cp = context.Target as ContactPerson;
                if (cp == null)
                    return;
      
                if (!cp.IsMailRecipient)
                {
                    cp.MailingSigns.Clear();
                    cp.ContactPersonAssignedSecondaryMailingSigns.Clear();
                    cp.ContactPersonAssignedAdditionalMailingSigns.Clear();
                }
            }
        }

        #region Business Properties and Methods

        private byte[] timestamp;
        private static long _lastNewId;

        private static readonly PropertyInfo<ShowDescriptionAssignedList> ContactPersonAssignedSecondaryMailingSignsProperty = RegisterProperty<ShowDescriptionAssignedList>(p => p.ContactPersonAssignedSecondaryMailingSigns);
        public ShowDescriptionAssignedList ContactPersonAssignedSecondaryMailingSigns
        {
            get
            {
                // Each lazy list getter creates an empty list on first access, so callers never
                // see null for these properties.
                if (!FieldManager.FieldExists(ContactPersonAssignedSecondaryMailingSignsProperty))
                {
                    LoadProperty(ContactPersonAssignedSecondaryMailingSignsProperty, ShowDescriptionAssignedList.Create(ShowDescriptionSourceEnum.SecondaryMailingSign));
                }
                return GetProperty(ContactPersonAssignedSecondaryMailingSignsProperty);
            }
        }

        private static readonly PropertyInfo<ShowDescriptionAssignedList> ContactPersonAssignedAdditionalMailingSignsProperty = RegisterProperty<ShowDescriptionAssignedList>(p => p.ContactPersonAssignedAdditionalMailingSigns);
        public ShowDescriptionAssignedList ContactPersonAssignedAdditionalMailingSigns
        {
            get
            {
                if (!FieldManager.FieldExists(ContactPersonAssignedAdditionalMailingSignsProperty))
                {
                    LoadProperty(ContactPersonAssignedAdditionalMailingSignsProperty, ShowDescriptionAssignedList.Create(ShowDescriptionSourceEnum.AdditionalMailingSign));
                }
                return GetProperty(ContactPersonAssignedAdditionalMailingSignsProperty);
            }
        }
        
		private static readonly PropertyInfo<PODate> BirthdayInternalProperty = RegisterProperty<PODate>(p => p.BirthdayInternal);
		/// <summary>
        /// Gets or sets the birthday attribute.
		/// </summary>
        /// <value>The value of the birthday attribute.</value>
		public PODate BirthdayInternal
		{
			get { return GetProperty(BirthdayInternalProperty); }
			set { SetProperty(BirthdayInternalProperty, value); }
		}

        private static readonly PropertyInfo<String> NoticeProperty = RegisterProperty<String>(p => p.Notice);
		/// <summary>
        /// Gets or sets the notice attribute.
		/// </summary>
        /// <value>The value of the notice attribute.</value>
		public String Notice
		{
			get { return GetProperty(NoticeProperty); }
			set { SetProperty(NoticeProperty, value); }
		}

        /// <summary>
        /// A new contact person is a mail recipient by default.
        /// </summary>
        private static readonly PropertyInfo<bool> IsMailRecipientProperty = RegisterProperty<bool>(p => p.IsMailRecipient, "IsMailRecipient", true);
		/// <summary>
        /// Gets or sets the isMailRecipient attribute.
		/// </summary>
        /// <value>The value of the isMailRecipient attribute.</value>
		public bool IsMailRecipient
		{
			get { return GetProperty(IsMailRecipientProperty); }
			set { SetProperty(IsMailRecipientProperty, value); }
		}

        private static readonly PropertyInfo<bool> IsMainProperty = RegisterProperty<bool>(p => p.IsMain);
		/// <summary>
        /// Gets or sets the isMain attribute.
		/// </summary>
        /// <value>The value of the isMain attribute.</value>
		public bool IsMain
		{
			get { return GetProperty(IsMainProperty); }
			set { SetProperty(IsMainProperty, value); }
		}

        private static readonly PropertyInfo<SmartDate> UpdateTimeInternalProperty = RegisterProperty<SmartDate>(p => p.UpdateTimeInternal);
		/// <summary>
        /// Gets or sets the updateTime attribute.
		/// </summary>
        /// <value>The value of the updateTime attribute.</value>
		public SmartDate UpdateTimeInternal
		{
			get { return GetProperty(UpdateTimeInternalProperty); }
			set { SetProperty(UpdateTimeInternalProperty, value); }
		}

        private static readonly PropertyInfo<bool> IsTempProperty = RegisterProperty<bool>(p => p.IsTemp);
		/// <summary>
        /// Gets or sets the isTemp attribute.
		/// </summary>
        /// <value>The value of the isTemp attribute.</value>
		public bool IsTemp
		{
			get { return GetProperty(IsTempProperty); }
			set { SetProperty(IsTempProperty, value); }
		}

        private static readonly PropertyInfo<bool> IsBaseProperty = RegisterProperty<bool>(p => p.IsBase);
		/// <summary>
        /// Gets or sets the isBase attribute.
		/// </summary>
        /// <value>The value of the isBase attribute.</value>
		public bool IsBase
		{
			get { return GetProperty(IsBaseProperty); }
			set { SetProperty(IsBaseProperty, value); }
		}

        private static readonly PropertyInfo<long> BaseIdProperty = RegisterProperty<long>(p => p.BaseId);
		/// <summary>
        /// Gets or sets the baseId attribute.
		/// </summary>
        /// <value>The value of the baseId attribute.</value>
		public long BaseId
		{
			get { return GetProperty(BaseIdProperty); }
			set { SetProperty(BaseIdProperty, value); }
		}

        private static readonly PropertyInfo<ContactDetailList> ContactDetailsProperty = RegisterProperty<ContactDetailList>(p => p.ContactDetails, RelationshipTypes.Child);
        public ContactDetailList ContactDetails
        {
            get
            {
                if (!FieldManager.FieldExists(ContactDetailsProperty))
                {
                    LoadProperty(ContactDetailsProperty, ContactDetailList.NewContactDetailList());
                }
                return GetProperty(ContactDetailsProperty);
            }
        }

        private static readonly PropertyInfo<MailingSignList> MailingSignsProperty = RegisterProperty<MailingSignList>(p => p.MailingSigns, RelationshipTypes.Child);
        public MailingSignList MailingSigns
        {
            get
            {
                if (!FieldManager.FieldExists(MailingSignsProperty))
                {
                    LoadProperty(MailingSignsProperty, MailingSignList.NewMailingSignList(true));
                }
                return GetProperty(MailingSignsProperty);
            }
        }

        private static PropertyInfo<Language> LanguageProperty = RegisterProperty<Language>(p => p.LanguageId);
	    /// <summary>
	    /// Gets or sets the language.
	    /// </summary>
	    /// <value>The language.</value>
	    public Language Language
	    {
		    get { return GetProperty(LanguageProperty); }
		    set { SetProperty(LanguageProperty, value); }
	    }

        public static PropertyInfo<long> ContactPersonIdProperty = RegisterProperty<long>(p => p.ContactPersonId);
        /// <summary>
        /// Gets the ContactPersonId.
        /// </summary>
        /// <value>The value of the contactPersonId attribute.</value>
        public long ContactPersonId
        {
            get { return GetProperty(ContactPersonIdProperty); }
            private set { SetProperty(ContactPersonIdProperty, value); }
        }

        private static readonly PropertyInfo<string> AlternativeSalutationProperty = RegisterProperty<string>(p => p.AlternativeSalutation);
		/// <summary>
        /// Gets or sets the alternativeSalutation attribute.
		/// </summary>
        /// <value>The value of the alternativeSalutation attribute.</value>
		public string AlternativeSalutation
		{
			get { return GetProperty(AlternativeSalutationProperty); }
			set { SetProperty(AlternativeSalutationProperty, value); }
		}

        private static readonly PropertyInfo<bool> GenderInternalProperty = RegisterProperty<bool>(p => p.GenderInternal, "GenderInternal", true);
		/// <summary>
        /// Gets or sets the gender attribute.
		/// </summary>
        /// <value>The value of the gender attribute.</value>
		public bool GenderInternal
		{
			get { return GetProperty(GenderInternalProperty); }
			set { SetProperty(GenderInternalProperty, value); }
		}

        private static readonly PropertyInfo<string> SalutationProperty = RegisterProperty<string>(p => p.Salutation);
		/// <summary>
        /// Gets or sets the salutation attribute.
		/// </summary>
        /// <value>The value of the salutation attribute.</value>
		public string Salutation
		{
			get { return GetProperty(SalutationProperty); }
			set { SetProperty(SalutationProperty, value); }
		}

        private static readonly PropertyInfo<string> InitialsProperty = RegisterProperty<string>(p => p.Initials);
		/// <summary>
        /// Gets or sets the initials attribute.
		/// </summary>
        /// <value>The value of the initials attribute.</value>
		public string Initials
		{
			get { return GetProperty(InitialsProperty); }
			set { SetProperty(InitialsProperty, value); }
		}

        private static readonly PropertyInfo<string> FirstNameProperty = RegisterProperty<string>(p => p.FirstName);
		/// <summary>
        /// Gets or sets the firstName attribute.
		/// </summary>
        /// <value>The value of the firstName attribute.</value>
		public string FirstName
		{
			get { return GetProperty(FirstNameProperty); }
			set { SetProperty(FirstNameProperty, value); }
		}

        private static readonly PropertyInfo<string> LastNameProperty = RegisterProperty<string>(p => p.LastName);
		/// <summary>
        /// Gets or sets the lastName attribute.
		/// </summary>
        /// <value>The value of the lastName attribute.</value>
		public string LastName
		{
			get { return GetProperty(LastNameProperty); }
			set { SetProperty(LastNameProperty, value); }
		}

        private static readonly PropertyInfo<string> NameAffexProperty = RegisterProperty<string>(p => p.NameAffex);
		/// <summary>
        /// Gets or sets the nameAffex attribute.
		/// </summary>
        /// <value>The value of the nameAffex attribute.</value>
		public string NameAffex
		{
			get { return GetProperty(NameAffexProperty); }
			set { SetProperty(NameAffexProperty, value); }
		}

        private static readonly PropertyInfo<GenderType> GenderProperty = RegisterProperty<GenderType>(p => p.Gender);

		/// <summary>
        /// Gets the ShowShortString attribute.
		/// </summary>
        /// <value>The value of the ShowShortString attribute.</value>
        public string ShowShortString
        {
            get
            {
                var shortString = string.Format("{0} {1} {2} <{3}>", Salutation, FirstName, LastName, EMailAddress);
                shortString = shortString.Trim();
                return shortString;
            }
        }

        /// <summary>
        /// Gets or sets the birthday attribute.
        /// </summary>
        /// <value>The value of the birthday attribute.</value>
        public DateTime Birthday
        {
            get
            {
                return BirthdayInternal.Date;
            }
            set
            {
                BirthdayInternal = new PODate(value);
            }
        }

        /// <summary>
        /// Gets or sets the birthday attribute.
        /// </summary>
        /// <value>The value of the birthday attribute.</value>
        public DateTime? BirthdayForDialog
        {
            get
            {
                // BirthdayInternal converts to a nullable DateTime here, so the dialog can show an
                // empty date.
                return BirthdayInternal;
            }
            set
            {
                BirthdayInternal = new PODate(value);
            }
        }

        /// <summary>
        /// Gets the updateTime attribute.
        /// </summary>
        /// <value>The value of the updateTime attribute.</value>
        [Browsable(false)]
        public DateTime UpdateTime
        {
            get
            {
                return UpdateTimeInternal.Date;
            }
        }

        /// <summary>
        /// Gets or sets the updateTime attribute.
        /// </summary>
        /// <value>The value of the updateTime attribute.</value>
        public string UpdateTimeString
        {
            get
            {
                return UpdateTimeInternal.Text;
            }
            set
            {
                UpdateTimeInternal = new SmartDate(value);
            }
        }

        public override PrimaryReferenceType PrimaryReferenceType { get { return PrimaryReferenceType.ContactPerson; } }

        public Language LanguageId
        {
            get
            {
                return Language;
            }
            set
            {
                var translatorModule = DefaultApplicationContext.Current.GetService<Module.Translator.ITranslatorModule>();
                // The default salutation for the current gender is looked up in the old language
                // before Language is overwritten, so a salutation still equal to that default
                // counts as automatic and can be retranslated.
                var definedLanguageId = (LanguageId != null) ? translatorModule.GetLanguageString(string.Format("AutoInput{0}", Gender), LanguageId) : string.Empty;
                Language = value;
                
                // Salutation is only replaced when it is empty, equals the untranslated key, or
                // equals the old language's default, so a salutation typed by the user survives a
                // language change.
                if (definedLanguageId == Salutation
                    || string.Format("AutoInput{0}", Gender) == Salutation
                    || string.IsNullOrEmpty(Salutation))
                {
                    // LanguageId now returns the new value, so this reads the default salutation
                    // of the new language.
                    Salutation = translatorModule.GetLanguageString(
                                                                                            string.Format("AutoInput{0}", Gender)
                                                                                            , LanguageId
                                                                                            );
                }
            }
        }

        /// <summary>
        /// Gets or sets the Gender attribute.
        /// </summary>
        /// <value>The value of the Gender attribute.</value>
        public GenderType Gender
        {
            get
            {
                // GenderInternal true means female and false means male, and it is registered with
                // a default of true.
                if (GenderInternal)
                {
                    return GenderType.Female;
                }
                return GenderType.Male;
            }
            set
            {

                // Any value other than Male is stored as female.
                var genderInternal = (value == GenderType.Male) ? false : true;
                // The key and its translation are built from the gender before the change, because
                // they are compared against the current salutation to decide whether it was filled
                // in automatically.
                var definedLanguageId = string.Format("AutoInput{0}", Gender);
                var translatableString = TranslatorClass.GetLanguageString(definedLanguageId, LanguageId);

                // Nothing happens when the gender is unchanged, which also means no change
                // notification is raised for Gender.
                if (!GenderInternal.Equals(genderInternal))
                {

                    GenderInternal = genderInternal;
                    if (translatableString == Salutation
                            || definedLanguageId == Salutation
                            || string.IsNullOrEmpty(Salutation))
                    {
                        // Gender now reflects the new value, so this picks the salutation key of
                        // the new gender.
                        Salutation = TranslatorClass.GetLanguageString(
                                                                                                string.Format("AutoInput{0}", Gender)
                                                                                                , LanguageId
                                                                                                );
                    }
                    // Gender has no backing field of its own, so its change is announced by hand
                    // after GenderInternal has been set.
                    PropertyHasChanged(GenderProperty);
                }
            }
        }

        public string GenderString
        {
            get
            {
                return TranslatorClass.GetLanguageString(Gender.ToString());
            }
            set
            {
                // Only the translated text for Male maps to Male; any other text, including null
                // or empty, sets Female.
                if (value == TranslatorClass.GetLanguageString(GenderType.Male.ToString()))
                    Gender = GenderType.Male;
                else
                    Gender = GenderType.Female;
            }
        }

        public string PhoneNumber
        {
            get
            {
                // These accessors assume a detail of each type is present in ContactDetails, as
                // Child_Create and CreateChilds add all five types.
                return ContactDetails.GetContactDetail(ContactDetailType.Phone).Value;
            }
            set
            {
                ContactDetails.GetContactDetail(ContactDetailType.Phone).Value = value;
            }
        }

        public string FaxNumber
        {
            get
            {
                return ContactDetails.GetContactDetail(ContactDetailType.Fax).Value;
            }
            set
            {
                ContactDetails.GetContactDetail(ContactDetailType.Fax).Value = value;
            }
        }

        public string SkypeName
        {
            get
            {
                return ContactDetails.GetContactDetail(ContactDetailType.Skype).Value;
            }
            set
            {
                ContactDetails.GetContactDetail(ContactDetailType.Skype).Value = value;
            }
        }

        public string EMailAddress
        {
            get
            {
                return ContactDetails.GetContactDetail(ContactDetailType.EMail).Value;
            }
            set
            {
                ContactDetails.GetContactDetail(ContactDetailType.EMail).Value = value;
            }
        }

        public string MobilePhone
        {
            get
            {
                return ContactDetails.GetContactDetail(ContactDetailType.Mobil).Value;
            }
            set
            {
                ContactDetails.GetContactDetail(ContactDetailType.Mobil).Value = value;
            }
        }

	    /// <summary>
        /// Add Business rules using the BusinessRule class from the Csla.Rules namespace
	    /// </summary>
	    protected override void AddBusinessRules()
	    {
	        // LanguageRequiredRule is attached to LanguageProperty, which is registered under the
	        // name LanguageId.
	        BusinessRules.AddRule(new LanguageRequiredRule(LanguageProperty));
	        BusinessRules.AddRule(new CheckMailRecipientRule(IsMailRecipientProperty));
	    }

        #endregion

        #region Factory Methods

        private ContactPerson()
        {
        }

	    /// <summary>
        /// Factory method. Creates a new <see cref="ContactPerson"/> object. In most cases, only called by its parent Supplier and Customer
	    /// </summary>
	    /// <returns>A reference to the created <see cref="ContactPerson"/> object.</returns>
	    public static ContactPerson NewContactPerson()
	    {
	        return DataPortal.CreateChild<ContactPerson>();
        }

	    /// <summary>
        /// Factory method. Loads a <see cref="ContactPerson"/> object, based on the given parameters.
	    /// </summary>
        /// <param name="contactPersonId">The Id parameter of the ContactPerson to fetch.</param>
	    /// <returns>A reference to the fetched <see cref="ContactPerson"/> object.</returns>
	    public static ContactPerson GetContactPerson(long contactPersonId)
        {
            try
            {
                // The DataPortalException is unwrapped so callers get the business exception
                // raised on the server side.
                return DataPortal.Fetch<ContactPerson>(new Criteria(contactPersonId));
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        internal static ContactPerson NewContactPersonChild()
        {
            return DataPortal.CreateChild<ContactPerson>();
        }

	    /// <summary>
        /// Factory method. Loads a <see cref="ContactPerson"/> object, based on the given SafeDataReader.
	    /// </summary>
        /// <param name="dr">The SafeDataReader to use.</param>
	    /// <returns>A reference to the fetched <see cref="ContactPerson"/> object.</returns>
	    internal static ContactPerson GetContactPerson(SafeDataReader dr)
        {
            return DataPortal.FetchChild<ContactPerson>(dr);
        }

	    /// <summary>
	    /// This method is called if a 
        /// new <see cref="ContactPerson"/> object is created.
	    /// </summary>        
	    [RunLocal]
		protected void DataPortal_Create()
		{
            CreateChilds();
		}

	    /// <summary>
        /// This method is called if a 
        /// new <see cref="ContactPerson"/> object is created. By a Supplier or Customer, which are the only childs allowed in the defined application scope
	    /// </summary>
	    [RunLocal]
        protected override void Child_Create()
        {
            using (BypassPropertyChecks)
            {
                // Unsaved children get decreasing negative ids from a counter shared by all
                // instances, so each new contact person gets a distinct id before the database
                // assigns a real one. Interlocked keeps the decrement atomic when several threads
                // create children.
                ContactPersonId = System.Threading.Interlocked.Decrement(ref _lastNewId);
                // ContactPersonIdOld keeps the temporary id so that references made with it can
                // still be matched after the insert replaces ContactPersonId.
                ContactPersonIdOld = ContactPersonId;
                ContactDetails.Add(ContactDetail.NewContactDetail(ContactDetailType.EMail, true));
                ContactDetails.Add(ContactDetail.NewContactDetail(ContactDetailType.Skype, true));
                ContactDetails.Add(ContactDetail.NewContactDetail(ContactDetailType.Fax, true));
                ContactDetails.Add(ContactDetail.NewContactDetail(ContactDetailType.Phone, true));
                ContactDetails.Add(ContactDetail.NewContactDetail(ContactDetailType.Mobil, true));

                // LanguageId is set inside BypassPropertyChecks but still goes through its setter,
                // which fills in an empty salutation for the default company language.
                LanguageId =
                POSettings.GetSettingObject(false).GetLanugage("DefaultValues", "DefaultCompanyLanguage");
            }
            // The base call comes after the fields are set, so base creation logic sees the
            // filled-in contact details and language.
            base.Child_Create();
        }

        private void CreateChilds()
        {
            // The root create path adds the same five detail types as Child_Create, without the
            // extra flag, and uses Language.DefaultLanguage instead of the company setting.
            ContactDetails.Add(ContactDetail.NewContactDetail(ContactDetailType.EMail));
            ContactDetails.Add(ContactDetail.NewContactDetail(ContactDetailType.Skype));
            ContactDetails.Add(ContactDetail.NewContactDetail(ContactDetailType.Fax));
            ContactDetails.Add(ContactDetail.NewContactDetail(ContactDetailType.Phone));
            ContactDetails.Add(ContactDetail.NewContactDetail(ContactDetailType.Mobil));
            LanguageId = Language.DefaultLanguage;
        }

	    /// <summary>
        /// Loads a <see cref="ContactPerson"/> object from the database, based on the given <see cref="Criteria"/>.
	    /// </summary>
        /// <param name="criteria">The ContactPersonId value of the ContactPerson to fetch.</param>
	    [Transactional(TransactionalTypes.TransactionScope)]
        protected void DataPortal_Fetch(Criteria criteria)
		{
            using (ConnectionManager<SqlConnection> cnnMgr = Database.GetConnectionManager())
			{
                ExecuteFetch(cnnMgr.Connection, criteria);
			}
        }

        private void ExecuteFetch(SqlConnection cn, Criteria criteria)
        {
			using (SqlCommand cm = cn.CreateCommand())
			{
                SQLContactPerson.GetDetailById.PrepareSqlCommand(cm);
				cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactPerson_GetByIdParameter.ContactPersonId), criteria.ContactPersonId);
				using (var dr = new SafeDataReader(cm.ExecuteReader()))
				{
					// An id with no matching row raises DataNotFoundException instead of leaving
					// an empty object behind.
					if (!dr.Read())
						throw new DataNotFoundException(String.Format("ContactPerson with ID: {0}", criteria.ContactPersonId));
					// The stored procedure returns the person row first and then the child result
					// sets that FetchChildren reads in order.
					FetchObject(dr);
                    FetchChildren(dr);
				}
			}
        }

        private void Child_Fetch(SafeDataReader dr)
		{
			FetchObject(dr);
		    // Child_Fetch marks the object old itself, because a child fetched from a parent's
		    // reader has to count as saved and unchanged.
		    MarkOld();
            FetchChildren(dr);
        }

        protected void DataPortal_Fetch(GetMainContactPersonByAddressIdCriteria criteria)
        {
            using (ConnectionManager<SqlConnection> cnnMgr = Database.GetConnectionManager())
            {
                using (var cm = cnnMgr.CreateCommand())
                {
                    cm.CommandType = CommandType.Text;
                    // The batch finds the main contact person of the customer or supplier owning
                    // the root address, then runs the same stored procedure as the fetch by id so
                    // the result sets have the same layout. When nothing matches, the id stays
                    // NULL and the procedure gets NULL.
                    cm.CommandText =
@"
DECLARE @ContactPersonId BIGINT
SELECT @ContactPersonId = COALESCE([ContactPersonCustomer].[ContactPersonId], [ContactPersonSupplier].[ContactPersonId]) FROM 
[RootAddress] 
	LEFT OUTER JOIN [Customer] CROSS JOIN [LinkContactPerson] AS LinkContactPersonCustomer CROSS JOIN [ContactPerson] AS ContactPersonCustomer
		ON 
			[RootAddress].[CustomerId] = [Customer].[CustomerId] AND
			[Customer].[CustomerId] = [LinkContactPersonCustomer].[TargetId] AND
			[LinkContactPersonCustomer].[PrimaryReferenceTypeId] = 2 AND
			[ContactPersonCustomer].[ContactPersonId] = [LinkContactPersonCustomer].[SourceId] AND
			[ContactPersonCustomer].[IsMain] = 1
	LEFT OUTER JOIN [Supplier] CROSS JOIN [LinkContactPerson] AS LinkContactPersonSupplier CROSS JOIN [ContactPerson] AS ContactPersonSupplier
		ON 
			[RootAddress].[SupplierId] = [Supplier].[SupplierId] AND
			[Supplier].[SupplierId] = [LinkContactPersonSupplier].[TargetId] AND
			[LinkContactPersonSupplier].[PrimaryReferenceTypeId] = 3 AND
			[ContactPersonSupplier].[ContactPersonId] = [LinkContactPersonSupplier].[SourceId] AND
			[ContactPersonSupplier].[IsMain] = 1
WHERE [RootAddress].[RootAddressId] = @RootAddressId

EXEC [CSLA_ContactPerson_GetById] @ContactPersonId = @ContactPersonId -- bigint";
                    cm.Parameters.Add("RootAddressId", SqlType.BigInt).Value = criteria.RootAddressId;
                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        // GetMainContactPersonByAddressId turns this DataNotFoundException into a
                        // null result.
                        if (!dr.Read())
                            throw new DataNotFoundException(String.Format("ContactPerson for RootAddress with ID: {0}", criteria.RootAddressId));
                        FetchObject(dr);
                        FetchChildren(dr);
                    }
                }
            }
        }

        /// <summary>
        /// Loads a <see cref="ContactPerson"/> object from the given SafeDataReader.
        /// </summary>
        /// <param name="dr">The SafeDataReader to use.</param>
        private void FetchObject(SafeDataReader dr)
		{
			using (BypassPropertyChecks)
			{
				// The column positions follow the result set of the get-by-id procedure; changing
				// that procedure's column order breaks this mapping.
				BaseId = dr.GetInt64(13);
				BirthdayInternal = dr.GetPODate(6);
				Initials = dr.GetString(2);
				IsBase = dr.GetBoolean(12);
				IsMailRecipient = dr.GetBoolean(8);
				IsMain = dr.GetBoolean(9);
				IsTemp = dr.GetBoolean(11);
				NameAffex = dr.GetString(5);
				Notice = dr.GetString(7);
				Salutation = dr.GetString(1);
				// The row version is kept for the optimistic concurrency check in the update.
				timestamp = (byte[]) dr[17];
				UpdateTimeInternal = dr.GetSmartDate(10, UpdateTimeInternal.EmptyIsMin);
				AlternativeSalutation = dr.GetString(15);
				ContactPersonId = dr.GetInt64(0);
				FirstName = dr.GetString(3);
				GenderInternal = dr.GetBoolean(16);
				// Language is set directly instead of through LanguageId, so loading never
				// rewrites the stored salutation.
				Language = Language.GetLanguage(dr.GetString(14));
				LastName = dr.GetString(4);

                // After loading, the old id equals the database id.
                ContactPersonIdOld = ContactPersonId;
			}
		}

        /// <summary>
        /// The result sets must come in this order: contact details, mailing signs, secondary
        /// signs, additional signs. The final NextResult moves past one more result set.
        /// </summary>
        private void FetchChildren(SafeDataReader dr)
        {
            dr.NextResult();
            LoadProperty(ContactDetailsProperty, ContactDetailList.GetContactDetailList(dr));

            dr.NextResult();
            LoadProperty(MailingSignsProperty, MailingSignList.GetMailingSignList(dr));

            dr.NextResult();
            LoadProperty(ContactPersonAssignedSecondaryMailingSignsProperty, ShowDescriptionAssignedList.FetchList(dr, ShowDescriptionSourceEnum.SecondaryMailingSign));

            dr.NextResult();
            LoadProperty(ContactPersonAssignedAdditionalMailingSignsProperty, ShowDescriptionAssignedList.FetchList(dr, ShowDescriptionSourceEnum.AdditionalMailingSign));

            dr.NextResult();
        }

		/// <summary>
        /// Called when a <see cref="ContactPerson"/> object gets added to the database by its parent Supplier.
		/// </summary>
        /// <param name="parent">The parent object, from which is called.</param>
		/// <param name="cn">The sql connection.</param>        
		protected void Child_Insert(Supplier parent, SqlConnection cn)
		{
            Insert(cn, parent);
        }

	    /// <summary>
        /// Called when a <see cref="ContactPerson"/> object gets added to the database by its parent Customer.
	    /// </summary>
        /// <param name="parent">The parent object, from which is called.</param>
	    /// <param name="cn">The sql connection.</param>
        protected void Child_Insert(SqlConnection cn, Customer parent)
		{
            Insert(cn, parent);
        }

		/// <summary>
        /// Called when a <see cref="ContactPerson"/> object gets addedto the database by its parent
		/// </summary>
        /// <param name="parent">The parent object, from which is called.</param>
        /// <param name="cn">The sql connection.</param>
        /// <typeparam name="T">The type of the parent object.</typeparam>
		internal void Insert<T>(SqlConnection cn, Person<T> parent) where T : Person<T>
		{
            // A clean object is skipped entirely, including its children.
            if (!IsDirty)
                return;

            ExecuteInsert(cn, parent);
            // The object is marked old before the children are saved, so they are stored with the
            // parent's new database id.
            MarkOld();
            UpdateChildren(cn);
        }

        public long ContactPersonIdOld { get; set; }

        private void ExecuteInsert<T>(SqlConnection cn, Person<T> parent) where T : Person<T>
        {
            using (BypassPropertyChecks)
			{
                using (SqlCommand cm = cn.CreateCommand())
                {

                    SQLContactPerson.CreateNew.PrepareSqlCommand(cm);
                    AddInsertParameters(cm, parent);
                    cm.ExecuteNonQuery();
                    // The procedure returns the new row version and the database id, which
                    // replaces the temporary negative id.
                    timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_ContactPerson_InsertParameter.Timestamp)].Value;
                    ContactPersonId = (Int64)cm.Parameters[SQLParams.CreateParamString(CSLA_ContactPerson_InsertParameter.ContactPersonId)].Value;
                }
            }
        }

        private void AddInsertParameters<T>(SqlCommand cm, Person<T> parent) where T : Person<T>
        {

            cm.Parameters.Add("@OwnerId", SqlType.BigInt).Value = parent.OwnerId;
            // The owner reference type enum is passed as the Int parameter value.
            cm.Parameters.Add("@OwnerReferenceTypeId", SqlType.Int).Value = parent.PrimaryReferenceType;
            cm.Parameters.Add("@Salutation", SqlType.NVarChar, 20).Value = Salutation;
            cm.Parameters.Add("@Initial", SqlType.NVarChar, 20).Value = Initials;
            cm.Parameters.Add("@NameAffex", SqlType.NVarChar, 75).Value = NameAffex;
            cm.Parameters.Add("@FirstName", SqlType.NVarChar, 75).Value = FirstName;
            cm.Parameters.Add("@LastName", SqlType.NVarChar, 75).Value = LastName;
            cm.Parameters.Add("@Birthday", SqlType.DateTime).Value = BirthdayInternal.DBValue;
            cm.Parameters.Add("@Notice", SqlType.NVarChar, 2147483647).Value = Notice;
            cm.Parameters.Add("@IsMain", SqlType.Bit).Value = IsMain;
            cm.Parameters.Add("@IsMailRecipient", SqlType.Bit).Value = IsMailRecipient;
            cm.Parameters.Add("@LanguageId", SqlType.NVarChar, 15).Value = LanguageId;
            cm.Parameters.Add("@AlternativeSalutation", SqlType.NVarChar, 2147483647).Value = AlternativeSalutation;
            cm.Parameters.Add("@Gender", SqlType.Bit).Value = GenderInternal;
            
            cm.Parameters.Add("@ContactPersonId", SqlType.BigInt).Direction = ParameterDirection.Output;
            var paramTimestamp = cm.Parameters.Add("@Timestamp", SqlType.Timestamp);
            // An 8-byte buffer is preset to match the size of the rowversion output value.
            paramTimestamp.Value = new byte[8];
            paramTimestamp.Direction = ParameterDirection.Output;
        }

		/// <summary>
        /// Called when a <see cref="ContactPerson"/> object is updated to the database by its parent Supplier.
		/// </summary>
        /// <param name="parent">The parent object, from which is called.</param>
		/// <param name="cn">The sql connection.</param>        
		protected void Child_Update(Supplier parent, SqlConnection cn)
		{
            Update(cn);
		}

		/// <summary>
        /// Called when a <see cref="ContactPerson"/> object is updated to the database by its parent Customer.
		/// </summary>
        /// <param name="parent">The parent object, from which is called.</param>
		/// <param name="cn">The sql connection.</param>        
		protected void Child_Update(SqlConnection cn, Customer parent)
		{
            Update(cn);
        }

		/// <summary>
        /// Called when a <see cref="ContactPerson"/> object is updated to the database by its parent
		/// </summary>        
        /// <param name="cn">The sql connection.</param>
        internal void Update(SqlConnection cn)
		{
            if (!IsDirty)
                return;

            // IsDirty covers children too; base.IsDirty is checked separately so the row itself is
            // only written when its own fields changed, while children are saved either way.
            if (base.IsDirty)
            {
                ExecuteUpdate(cn);
                MarkOld();
            }
            UpdateChildren(cn);
        }

		/// <summary>
        /// Method to initiate the update of and existing <see cref="ContactPerson"/> object. With Managing the New created TimeStamp.
		/// </summary>
        /// <param name="cn"><see cref="SqlConnection"/> to pass down to the stored procedure.</param>
        private void ExecuteUpdate(SqlConnection cn)
        {
			using (SqlCommand cm = cn.CreateCommand())
			{
                SQLContactPerson.Update.PrepareSqlCommand(cm);
                AddUpdateParameters(cm);
                cm.ExecuteNonQuery();
                // The update returns a new row version and possibly a new id; both are taken over
                // so the next update matches the stored row.
                timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_ContactPerson_UpdateParameter.NewTimestamp)].Value;
                ContactPersonId = (Int64)cm.Parameters[SQLParams.CreateParamString(CSLA_ContactPerson_UpdateParameter.NewContactPersonId)].Value;
			}
		}

        private void AddUpdateParameters(SqlCommand cm)
        {
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactPerson_UpdateParameter.ContactPersonId), ContactPersonId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactPerson_UpdateParameter.Timestamp), timestamp);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactPerson_UpdateParameter.AlternativeSalutation), AlternativeSalutation);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactPerson_UpdateParameter.Birthday), BirthdayInternal.DBValue);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactPerson_UpdateParameter.FirstName), FirstName);
            // Gender is passed as the enum here, while the insert passes the GenderInternal bit.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactPerson_UpdateParameter.Gender), Gender);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactPerson_UpdateParameter.Initial), Initials);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactPerson_UpdateParameter.IsMailRecipient), IsMailRecipient);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactPerson_UpdateParameter.IsMain), IsMain);
            cm.Parameters.Add("@LanguageId", SqlType.NVarChar, 15).Value = LanguageId;
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactPerson_UpdateParameter.LastName), LastName);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactPerson_UpdateParameter.NameAffex), NameAffex);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactPerson_UpdateParameter.Notice), Notice);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactPerson_UpdateParameter.Salutation), Salutation);

            var paramNewContactPersonId = cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactPerson_UpdateParameter.NewContactPersonId), ContactPersonId);
            paramNewContactPersonId.Direction = ParameterDirection.Output;

            var paramNewTimestamp = cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ContactPerson_UpdateParameter.NewTimestamp), timestamp);
            paramNewTimestamp.SqlType = SqlType.Timestamp;
            paramNewTimestamp.Direction = ParameterDirection.Output;
        }
        private void UpdateChildren(SqlConnection cn)
        {
            // ContactDetails is saved explicitly first; FieldManager then saves every child, which
            // includes the mailing sign lists.
            DataPortal.UpdateChild(ContactDetails, cn, this);
            FieldManager.UpdateChildren(cn, this);
        }

		/// <summary>
        /// Called when a <see cref="ContactPerson"/> object is deleted to the database by its parent Customer.
		/// </summary>
        /// <param name="parent">The parent object, from which is called.</param>
		/// <param name="cn">The sql connection.</param>
		protected void Child_DeleteSelf(SqlConnection cn, Customer parent)
		{
            ExecuteDelete(cn, new Criteria(ContactPersonId));
		}

        /// <summary>
        /// Called when a <see cref="ContactPerson"/> object is deleted to the database by its parent Supplier.
        /// </summary>
        /// <param name="parent">The parent object, from which is called.</param>
        /// <param name="cn">The sql connection.</param>
        protected void Child_DeleteSelf(Supplier parent, SqlConnection cn)
        {
            ExecuteDelete(cn, new Criteria(ContactPersonId));
        }

         [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(new Criteria(ContactPersonId));
        }

		/// <summary>
        /// Self deletion for <see cref="ContactPerson"/> object. Called from its parent Supplier or Customer
		/// </summary>
        /// <param name="criteria">The ContactPersonId value of the ContactPerson to delete.</param>
		[Transactional(TransactionalTypes.TransactionScope)]
		protected void DataPortal_Delete(Criteria criteria)
		{
            using (ConnectionManager<SqlConnection> cnnMgr = Database.GetConnectionManager())
			{
                ExecuteDelete(cnnMgr.Connection, criteria);
			}
        }

        private static void ExecuteDelete(SqlConnection cn, Criteria criteria)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                SQLContactPerson.Delete.PrepareSqlCommand(cm);
                cm.Parameters.Add("ContactPersonId", SqlType.BigInt).Value = criteria.ContactPersonId;
                cm.ExecuteNonQuery();
            }
        }

        internal void DeleteSelf(SqlConnection cn)
        {
            // A clean or never-saved object needs no delete; after deletion it is marked new so a
            // later save inserts it again.
            if (!IsDirty)
                return;

            if (IsNew)
                return;

            ExecuteDelete(cn, new Criteria(ContactPersonId));
            MarkNew();
        }

        public int OwnerReferenceType
        {
            get { return (int)PrimaryReferenceType.ContactPerson; }
        }

        public override long OwnerId
        {
            get { return ContactPersonId; }
        }

        #endregion

        #region Criteria

        [Serializable]
        protected class Criteria
        {
            public readonly long ContactPersonId;

            public Criteria(long contactPersonId)
            {
                this.ContactPersonId = contactPersonId;
            }
        }

        [Serializable]
        protected class GetMainContactPersonByAddressIdCriteria
        {
            public long RootAddressId { get; set; }

            public GetMainContactPersonByAddressIdCriteria(long rootAddressId)
            {
                this.RootAddressId = rootAddressId;
            }
        }
        #endregion

        internal void MakeOld()
        {
            base.MarkOld();
        }



        /// <summary>
        /// Builds an in-memory contact person with a given id that is marked old, so saving it does
        /// not insert a row.
        /// </summary>
        internal static ContactPerson CreateNonSaveableContactPerson(long contactPersonId, string lastName, string firstName, Language languageId)
        {
            var cp = ContactPerson.NewContactPerson();
            cp.ContactPersonId = contactPersonId;
            cp.ContactPersonIdOld = cp.ContactPersonId;
            cp.LastName = lastName;
            cp.FirstName = firstName;
            cp.LanguageId = languageId;
            // MakeOld comes last, after all setters have run, so the object ends up old.
            cp.MakeOld();
            return cp;
        }

        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);

            // Only list changes raise PropertyHasChanged for the matching child list, which marks
            // this person as changed and reruns its rules.
            if (e.ListChangedArgs != null)
            {
                if (e.ChildObject == ContactDetails)
                    _contactDetails_ListChanged(e.ChildObject, e.ListChangedArgs);
                if (e.ChildObject == MailingSigns)
                    _mailingSigns_ListChanged(e.ChildObject, e.ListChangedArgs);
                if (e.ChildObject == ContactPersonAssignedSecondaryMailingSigns)
                    ContactPersonAssignedSecondaryMailingSigns_ListChanged(e.ChildObject, e.ListChangedArgs);
                if (e.ChildObject == ContactPersonAssignedAdditionalMailingSigns)
                    ContactPersonAssignedAdditionalMailingSigns_ListChanged(e.ChildObject, e.ListChangedArgs);
            }
        }

        void ContactPersonAssignedAdditionalMailingSigns_ListChanged(object sender, ListChangedEventArgs e)
        {
            PropertyHasChanged(ContactPersonAssignedAdditionalMailingSignsProperty);
        }

        void ContactPersonAssignedSecondaryMailingSigns_ListChanged(object sender, ListChangedEventArgs e)
        {
            PropertyHasChanged(ContactPersonAssignedSecondaryMailingSignsProperty);
        }

        void _mailingSigns_ListChanged(object sender, ListChangedEventArgs e)
        {
            PropertyHasChanged(MailingSignsProperty);
        }

        void _contactDetails_ListChanged(object sender, ListChangedEventArgs e)
        {
            PropertyHasChanged(ContactDetailsProperty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && MailingSigns != null)
                MailingSigns.Dispose();
            base.Dispose(disposing);
        }

        public ContactPerson CreateCopy()
        {
            var result = ContactPerson.NewContactPerson();
            // The copy keeps child mode so its parent can save it as a child.
            if (IsChild)
                result.MarkAsChild();

            result.Birthday = Birthday;
            result.Initials = Initials;
            result.IsMailRecipient = IsMailRecipient;
            result.IsMain = IsMain;
            result.NameAffex = NameAffex;
            result.Notice = Notice;
            result.Salutation = Salutation;
            result.AlternativeSalutation = AlternativeSalutation;
            result.FirstName = FirstName;
            result.Gender = Gender;
            result.Language = Language;
            result.LastName = LastName;

            result.EMailAddress = EMailAddress;
            result.SkypeName = SkypeName;
            result.FaxNumber = FaxNumber;
            result.PhoneNumber = PhoneNumber;
            result.MobilePhone = MobilePhone;


            // Mailing sign items are added to the copy as they are, not recreated.
            foreach (var i in MailingSigns)
                result.MailingSigns.Add(i);

            // Assigned signs are copied by id into lists of the same source.
            foreach (var i in ContactPersonAssignedSecondaryMailingSigns)
                result.ContactPersonAssignedSecondaryMailingSigns.AddId(i.Id);

            foreach (var i in ContactPersonAssignedAdditionalMailingSigns)
                result.ContactPersonAssignedAdditionalMailingSigns.AddId(i.Id);

            return result;
        }

        public static ContactPerson GetMainContactPersonByAddressId(long rootAddressId)
        {
            try
            {
                return DataPortal.Fetch<ContactPerson>(new GetMainContactPersonByAddressIdCriteria(rootAddressId));
            }
            catch (DataPortalException ex)
            {
                // A missing main contact person gives null; every other failure is thrown.
                if (ex.BusinessException is DataNotFoundException)
                    return null;
                else
                    throw ex.BusinessException;
            }
        }
    }
}
