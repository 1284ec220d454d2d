/*
 * Represents one user record as a CSLA child business object. Registered properties hold the
 * login, name, e-mail, sales figures, language and five free-text fields, and the business rules
 * check lengths, required values, e-mail format and login uniqueness. Instances exist only through
 * the data portal: blank via CreateNewChild, which runs Child_Create to set the default language
 * and check the rules, or loaded from a reader row via GetUserInfo and Child_Fetch. Code that
 * writes a user builds its own command and fills it through AddInsertParameters or
 * AddUpdateParameters, whose parameter sizes match the length rules.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using Csla;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Helpers.Commands;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Logging;
using Beldelin.PromotionalOffice.Module.Translator;
using Beldelin.PromotionalOffice.Common.Security;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    /// <summary>
    /// Editable user object; its field values live in CSLA's field manager rather than in plain
    /// fields, so every read and write below goes through GetProperty or SetProperty.
    /// </summary>
    [Serializable()]
    public class UserInfo : BusinessBase<UserInfo>
    {
        #region Private Fields

        /// <summary>
        /// Each registration pairs a property name with a friendly name; CSLA's rule messages, such
        /// as the one from Required, show the friendly name rather than the property name.
        /// </summary>
        private static readonly PropertyInfo<Int64> IdProperty = RegisterProperty<Int64>(typeof(UserInfo), new PropertyInfo<Int64>("Id", "User Id"));
        private static readonly PropertyInfo<string> LoginNameProperty =
            RegisterProperty<string>(typeof(UserInfo), new PropertyInfo<string>("LoginName", "Login Name"));
        
        public static readonly PropertyInfo<string> EmailAddressProperty =
            RegisterProperty<string>(typeof(UserInfo), new PropertyInfo<string>("EmailAddress", "Email address"));
        public static readonly PropertyInfo<bool> EmailAddressValidatedProperty =
            RegisterProperty<bool>(typeof(UserInfo), new PropertyInfo<bool>("EmailAddressValidated", "Email address confirmed"));
        public static readonly PropertyInfo<Guid?> EmailValidationCodeProperty =
            RegisterProperty<Guid?>(typeof(UserInfo), new PropertyInfo<Guid?>("EmailValidationCode", "EmailValidationCode"));
        public static readonly PropertyInfo<bool> IsAgentProperty =
            RegisterProperty<bool>(typeof(UserInfo), new PropertyInfo<bool>("IsAgent", "Is Agent"));
        public static readonly PropertyInfo<bool> IsSystemAccountProperty =
            RegisterProperty<bool>(typeof(UserInfo), new PropertyInfo<bool>("IsSystemAccount", "Is SystemAccount"));
        public static readonly PropertyInfo<string> LastNameProperty =
            RegisterProperty<string>(typeof(UserInfo), new PropertyInfo<string>("LastName", "Last name"));
        public static readonly PropertyInfo<string> FirstNameProperty =
            RegisterProperty<string>(typeof(UserInfo), new PropertyInfo<string>("FirstName", "First name"));
        public static readonly PropertyInfo<string> ShortNameProperty =
            RegisterProperty<string>(typeof(UserInfo), new PropertyInfo<string>("ShortName", "Short name"));
        public static readonly PropertyInfo<decimal> TurnOverTargetProperty =
            RegisterProperty<decimal>(typeof(UserInfo), new PropertyInfo<decimal>("TurnOverTarget", "Turnover target"));
        public static readonly PropertyInfo<bool> PremiumAllowedProperty =
            RegisterProperty<bool>(typeof(UserInfo), new PropertyInfo<bool>("PremiumAllowed", "Premium Allowed"));
        public static readonly PropertyInfo<decimal> PremiumRateProperty =
            RegisterProperty<decimal>(typeof(UserInfo), new PropertyInfo<decimal>("PremiumRate", "Premium Rate"));
        public static readonly PropertyInfo<Language> LanguageIdProperty =
            RegisterProperty<Language>(typeof(UserInfo), new PropertyInfo<Language>("LanguageId", "Language Id"));
        public static readonly PropertyInfo<string> FaxProperty =
            RegisterProperty<string>(typeof(UserInfo), new PropertyInfo<string>("Fax", "Fax Number"));
        public static readonly PropertyInfo<string> TelProperty =
            RegisterProperty<string>(typeof(UserInfo), new PropertyInfo<string>("Tel", "Telephone Number"));
        public static readonly PropertyInfo<string> SelfDefined1Property =
            RegisterProperty<string>(typeof(UserInfo), new PropertyInfo<string>("SelfDefined1", "Self Defined 1"));
        public static readonly PropertyInfo<string> SelfDefined2Property =
            RegisterProperty<string>(typeof(UserInfo), new PropertyInfo<string>("SelfDefined2", "Self Defined 2"));
        public static readonly PropertyInfo<string> SelfDefined3Property =
            RegisterProperty<string>(typeof(UserInfo), new PropertyInfo<string>("SelfDefined3", "Self Defined 3"));
        public static readonly PropertyInfo<string> SelfDefined4Property =
            RegisterProperty<string>(typeof(UserInfo), new PropertyInfo<string>("SelfDefined4", "Self Defined 4"));
        public static readonly PropertyInfo<string> SelfDefined5Property =
            RegisterProperty<string>(typeof(UserInfo), new PropertyInfo<string>("SelfDefined5", "Self Defined 5"));

        private static readonly IPOLog log = POLogManager.GetLogger(typeof(UserInfo));
        #endregion

        #region Scalar
        public Int64 Id
        {
            get { return GetProperty(IdProperty); }
            set { SetProperty(IdProperty, value); }
        }

        public string LoginName
        {
            get { return GetProperty(LoginNameProperty); }
            set { SetProperty(LoginNameProperty, value); }
        }

        public string EmailAddress
        {
            get { return GetProperty(EmailAddressProperty); }
            set { SetProperty(EmailAddressProperty, value); }
        }
        /// <summary>
        /// The confirmation flag and the validation code have internal setters, so only this
        /// assembly can change them; other callers can only read them.
        /// </summary>
        public bool EmailAddressValidated
        {
            get { return GetProperty(EmailAddressValidatedProperty); }
            internal set { SetProperty(EmailAddressValidatedProperty, value); }
        }
        public Guid? EmailValidationCode
        {
            get { return GetProperty(EmailValidationCodeProperty); }
            internal set { SetProperty(EmailValidationCodeProperty, value); }
        }
        public bool IsAgent
        {
            get { return GetProperty(IsAgentProperty); }
            set { SetProperty(IsAgentProperty, value); }
        }

        public bool IsSystemAccount
        {
            get { return GetProperty(IsSystemAccountProperty); }
            set { SetProperty(IsSystemAccountProperty, value); }
        }

        public string LastName
        {
            get { return GetProperty(LastNameProperty); }
            set { SetProperty(LastNameProperty, value); }
        }

        /// <summary>
        /// Built on each read from FirstName and LastName. It is not a registered property, so it
        /// stores no value and no rule applies to it.
        /// </summary>
        public string FullName
        {
            get
            {
                return StringHelper.CreateFullNameWithoutComma(FirstName, LastName);
            }
        }
        
        public string FirstName
        {
            get { return GetProperty(FirstNameProperty); }
            set { SetProperty(FirstNameProperty, value); }
        }

        public string ShortName
        {
            get { return GetProperty(ShortNameProperty); }
            set { SetProperty(ShortNameProperty, value); }
        }

        public decimal TurnoverTarget
        {
            get { return GetProperty(TurnOverTargetProperty); }
            set { SetProperty(TurnOverTargetProperty, value); }
        }

        public bool PremiumAllowed
        {
            get { return GetProperty(PremiumAllowedProperty); }
            set { SetProperty(PremiumAllowedProperty, value); }
        }

        public decimal PremiumRate
        {
            get { return GetProperty(PremiumRateProperty); }
            set { SetProperty(PremiumRateProperty, value); }
        }

        public Language LanguageId
        {
            get { return GetProperty(LanguageIdProperty); }
            set { SetProperty(LanguageIdProperty, value); }
        }

        /// <summary>
        /// Static and independent of any instance's LanguageId: returns the signed-in principal's
        /// language, or German when no principal user is set.
        /// </summary>
        public  static Language UserLanguage
        {
            get
            {
                if (PromotionalOfficePrincipalBase.User != null)
                {
                    return PromotionalOfficePrincipalBase.User.Language;
                }
                else
                {
                    return Language.German;
                }
            }
        }

        public string Fax
        {
            get { return GetProperty(FaxProperty); }
            set { SetProperty(FaxProperty, value); }
        }

        public string Tel
        {
            get { return GetProperty(TelProperty); }
            set { SetProperty(TelProperty, value); }
        }

        public string SelfDefined1
        {
            get { return GetProperty(SelfDefined1Property); }
            set { SetProperty(SelfDefined1Property, value); }
        }

        public string SelfDefined2
        {
            get { return GetProperty(SelfDefined2Property); }
            set { SetProperty(SelfDefined2Property, value); }
        }

        public string SelfDefined3
        {
            get { return GetProperty(SelfDefined3Property); }
            set { SetProperty(SelfDefined3Property, value); }
        }

        public string SelfDefined4
        {
            get { return GetProperty(SelfDefined4Property); }
            set { SetProperty(SelfDefined4Property, value); }
        }

        public string SelfDefined5
        {
            get { return GetProperty(SelfDefined5Property); }
            set { SetProperty(SelfDefined5Property, value); }
        }
        #endregion

        #region BusinessRules

        /// <summary>
        /// CSLA runs rules in ascending Priority, and by default a rule above priority 0 is skipped
        /// once a lower-priority rule has failed. The unmarked rules (priority 0) therefore act as
        /// a gate for the language rule (1) and for the regex and uniqueness rules (2).
        /// </summary>
        protected override void AddBusinessRules()
        {
            // These limits equal the VarChar sizes in AddInsertParameters and AddUpdateParameters,
            // so a value that passes its rule fits its parameter, for example 80 characters for
            // LastName.
            BusinessRules.AddRule(new POMaxLength(LoginNameProperty, 20));
            BusinessRules.AddRule(new POMaxLength(LastNameProperty, 80));
            BusinessRules.AddRule(new POMaxLength(FirstNameProperty, 80));
            BusinessRules.AddRule(new POMaxLength(ShortNameProperty, 20));
            BusinessRules.AddRule(new POMaxLength(EmailAddressProperty, 255));
            BusinessRules.AddRule(new POMaxLength(FaxProperty, 75));
            BusinessRules.AddRule(new POMaxLength(TelProperty, 75));

            BusinessRules.AddRule(new POMaxLength(SelfDefined1Property, 255));
            BusinessRules.AddRule(new POMaxLength(SelfDefined2Property, 255));
            BusinessRules.AddRule(new POMaxLength(SelfDefined3Property, 255));
            BusinessRules.AddRule(new POMaxLength(SelfDefined4Property, 255));
            BusinessRules.AddRule(new POMaxLength(SelfDefined5Property, 255));

            // LoginName must be 3 to 20 characters long: "ab" fails POMinLength, and a
            // 21-character name fails POMaxLength.
            BusinessRules.AddRule(new Required(LoginNameProperty));
            BusinessRules.AddRule(new POMinLength(LoginNameProperty, 3));
            BusinessRules.AddRule(new Required(LastNameProperty));
            BusinessRules.AddRule(new Required(ShortNameProperty));

            BusinessRules.AddRule(new Required(EmailAddressProperty));
            BusinessRules.AddRule(new PORegExMatch(EmailAddressProperty, "^$|^[A-Za-z0-9._%-]+@[A-Za-z0-9.-]+\\.[A-Za-z]{2,4}$") { Priority = 2});
            // At priority 2 the database lookup runs only after the required and length checks on
            // the login name have passed, so empty or over-long names never reach the query.
            BusinessRules.AddRule(new UniqueLoginNameRule(LoginNameProperty) { Priority = 2});
            BusinessRules.AddRule(new LanguageRequiredRule(LanguageIdProperty) { Priority = 1 });


        }

       
        /// <summary>
        /// Queries the User table for rows whose LoginName equals the entered value. A match of
        /// another user is reported as a duplicate.
        /// </summary>
        private class UniqueLoginNameRule : BusinessRule
        {
            /// <summary>
            /// Declaring the primary property as an input makes CSLA copy its current value into
            /// context.InputPropertyValues before Execute runs.
            /// </summary>
            public UniqueLoginNameRule(Csla.Core.IPropertyInfo primaryProperty): base(primaryProperty)
            {
                base.InputProperties = new List<Csla.Core.IPropertyInfo> { PrimaryProperty };
            }
            
            protected override void Execute(RuleContext context)
            {
                var loginName = (string)context.InputPropertyValues[PrimaryProperty];
                // Builds a lookup on the "User" table that selects UserId where LoginName equals
                // the entered value.
                var cmdarg = new GetValueFromTableCommand.GetValueFromTableCommandParameter("User");
                cmdarg.AddField("UserId");
                cmdarg.AddCoundition("LoginName", loginName);

                // The user's own row also matches this condition, so only a row of another user
                // counts as a duplicate.
                var result = GetValueFromTableCommand.Execute(cmdarg);
                // Example: user 5 keeps the login "mueller"; only the row with UserId 5 comes back
                // and no error is added. If a row with UserId 9 also holds that login, the check
                // fails. A new object still has Id 0, so any matching row is treated as a
                // duplicate.
                if (result.Exists(row => Convert.ToInt64(row["UserId"]) != ((UserInfo)context.Target).Id))
                {
                    

                    // The message comes from the translator service of the current rules context,
                    // using the key "UserLoginExists".
                    ITranslatorModule translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    var resultMessage = translator.GetLanguageString("UserLoginExists");


                    context.AddErrorResult(PrimaryProperty, resultMessage);
                }

            }
        #endregion

           
        } 
     
        #region Criteria

        /// <summary>
        /// Serializable, so that a criteria instance can be passed through the data portal.
        /// </summary>
        [Serializable]
        private class Criteria
        {
            public Int64 Id;

            public Criteria(Int64 id)
            {
                Id = id;
            }
        }


        #endregion


        #region Factory Methods
        /// <summary>
        /// The reader must already be on the row to load. FetchChild creates the object through the
        /// private constructor and calls Child_Fetch with this reader.
        /// </summary>
        internal static UserInfo GetUserInfo(SafeDataReader childData)
        {
            return DataPortal.FetchChild<UserInfo>(childData);
        }

        private UserInfo()
        { /* require use of factory methods */ }

        /// <summary>
        /// RunLocal keeps creation on the calling side with no server round trip.
        /// BypassPropertyChecks sets the default language without authorization or rule checks. The
        /// base call then runs CheckRules, so a new object starts with broken rules for its empty
        /// required fields.
        /// </summary>
        [RunLocal]
        protected override void Child_Create()
        {
            using (BypassPropertyChecks)
            {
                LanguageId = Language.DefaultLanguage;

            }
            base.Child_Create();
        }

        /// <summary>
        /// Gives CSLA the user's Id as the object's identity value.
        /// </summary>
        protected override object GetIdValue()
        {
            return Id;
        }

        /// <summary>
        /// BypassPropertyChecks lets FetchObject load every property, including the internal-setter
        /// ones, without running rules or authorization per assignment.
        /// </summary>
        private void Child_Fetch(SafeDataReader rd)
        {
            using (BypassPropertyChecks)
            {
                FetchObject(rd);
            }
        }


        /// <summary>
        /// Column names are the ToString() of UserColumns members. CSLA's SafeDataReader turns
        /// database nulls into empty strings, false or zero for the typed getters used here.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            Id = dr.GetInt64(UserColumns.UserId.ToString());
            LoginName = dr.GetString(UserColumns.LoginName.ToString());
            IsSystemAccount = dr.GetBoolean(UserColumns.IsSystemAccount.ToString());
            IsAgent = dr.GetBoolean(UserColumns.IsAgent.ToString());
            LastName = dr.GetString(UserColumns.LastName.ToString());
            FirstName = dr.GetString(UserColumns.FirstName.ToString());
            ShortName = dr.GetString(UserColumns.ShortName.ToString());
            TurnoverTarget = dr.GetDecimal(UserColumns.TurnoverTarget.ToString());
            PremiumAllowed = dr.GetBoolean(UserColumns.PremiumAllowed.ToString());
            PremiumRate = dr.GetDecimal(UserColumns.PremiumRate.ToString());
            EmailAddress = dr.GetString(UserColumns.EmailAddress.ToString());
            EmailAddressValidated = dr.GetBoolean(UserColumns.EmailAddressValidated.ToString());
            EmailValidationCode = (Guid?) dr.GetValue(UserColumns.EmailValidationCode.ToString());
            // The stored language text is turned into a Language value by Language.GetLanguage.
            LanguageId = Language.GetLanguage(dr.GetString(UserColumns.Language.ToString()));
            // The fax and tel members are lower case, and ToString() returns the member name, so
            // these columns are read as "fax" and "tel".
            Fax = dr.GetString(UserColumns.fax.ToString());
            Tel = dr.GetString(UserColumns.tel.ToString());
            SelfDefined1 = dr.GetString(UserColumns.SelfDefined1.ToString());
            SelfDefined2 = dr.GetString(UserColumns.SelfDefined2.ToString());
            SelfDefined3 = dr.GetString(UserColumns.SelfDefined3.ToString());
            SelfDefined4 = dr.GetString(UserColumns.SelfDefined4.ToString());
            SelfDefined5 = dr.GetString(UserColumns.SelfDefined5.ToString());
        }

        /// <summary>
        /// Adds this user's values to a command that its caller builds and runs. Each VarChar size
        /// equals the POMaxLength limit for the same property.
        /// </summary>
        internal void AddInsertParameters(SqlCommand cm)
        {
            cm.Parameters.Add("LastName", SqlType.VarChar, 80).Value = LastName;
            cm.Parameters.Add("FirstName", SqlType.VarChar, 80).Value = FirstName;
            cm.Parameters.Add("ShortName", SqlType.VarChar, 20).Value = ShortName;
            cm.Parameters.Add("IsAgent", SqlType.Bit).Value = IsAgent;
            // decimal(8,2) allows 6 digits before the point and 2 after, so the largest value is
            // 999999.99.
            var turnoverTargetParameter = cm.Parameters.Add("TurnoverTarget", SqlType.Decimal);
            turnoverTargetParameter.Value = TurnoverTarget;
            turnoverTargetParameter.Precision = 8;
            turnoverTargetParameter.Scale = 2;
            cm.Parameters.Add("@PremiumAllowed", SqlType.TinyInt).Value = PremiumAllowed;
            // decimal(3,1) allows 2 digits before the point and 1 after, so the range goes up to
            // 99.9, for example 12.5.
            var premiumRateParameter = cm.Parameters.Add("@PremiumRate", SqlType.Decimal);
            premiumRateParameter.Value = PremiumRate;
            premiumRateParameter.Precision = 3;
            premiumRateParameter.Scale = 1;
            cm.Parameters.Add("@LanguageId", SqlType.VarChar, 15).Value = LanguageId;
            cm.Parameters.Add("@EmailAddress", SqlType.VarChar, 255).Value = EmailAddress;
            cm.Parameters.Add("@Fax", SqlType.VarChar, 75).Value = Fax;
            cm.Parameters.Add("@Tel", SqlType.VarChar, 75).Value = Tel;
            cm.Parameters.Add("@SelfDefined1", SqlType.VarChar, 255).Value = SelfDefined1;
            cm.Parameters.Add("@SelfDefined2", SqlType.VarChar, 255).Value = SelfDefined2;
            cm.Parameters.Add("@SelfDefined3", SqlType.VarChar, 255).Value = SelfDefined3;
            cm.Parameters.Add("@SelfDefined4", SqlType.VarChar, 255).Value = SelfDefined4;
            cm.Parameters.Add("@SelfDefined5", SqlType.VarChar, 255).Value = SelfDefined5;
        }

        private void Child_Update(SqlConnection sqlConnection)
        {
        }

        private void Child_Insert(SqlConnection sqlConnection)
        {
        }


        /// <summary>
        /// Adds the same parameters, with the same names, types and sizes, as AddInsertParameters.
        /// A column change must be made in both methods.
        /// </summary>
        internal void AddUpdateParameters(SqlCommand cm)
        {
            cm.Parameters.Add("LastName", SqlType.VarChar, 80).Value = LastName;
            cm.Parameters.Add("FirstName", SqlType.VarChar, 80).Value = FirstName;
            cm.Parameters.Add("ShortName", SqlType.VarChar, 20).Value = ShortName;
            cm.Parameters.Add("IsAgent", SqlType.Bit).Value = IsAgent;
            var turnoverTargetParameter = cm.Parameters.Add("TurnoverTarget", SqlType.Decimal);
            turnoverTargetParameter.Value = TurnoverTarget;
            turnoverTargetParameter.Precision = 8;
            turnoverTargetParameter.Scale = 2;
            cm.Parameters.Add("@PremiumAllowed", SqlType.TinyInt).Value = PremiumAllowed;
            var premiumRateParameter = cm.Parameters.Add("@PremiumRate", SqlType.Decimal);
            premiumRateParameter.Value = PremiumRate;
            premiumRateParameter.Precision = 3;
            premiumRateParameter.Scale = 1;
            cm.Parameters.Add("@LanguageId", SqlType.VarChar, 15).Value = LanguageId;
            cm.Parameters.Add("@EmailAddress", SqlType.VarChar, 255).Value = EmailAddress;
            cm.Parameters.Add("@Fax", SqlType.VarChar, 75).Value = Fax;
            cm.Parameters.Add("@Tel", SqlType.VarChar, 75).Value = Tel;
            cm.Parameters.Add("@SelfDefined1", SqlType.VarChar, 255).Value = SelfDefined1;
            cm.Parameters.Add("@SelfDefined2", SqlType.VarChar, 255).Value = SelfDefined2;
            cm.Parameters.Add("@SelfDefined3", SqlType.VarChar, 255).Value = SelfDefined3;
            cm.Parameters.Add("@SelfDefined4", SqlType.VarChar, 255).Value = SelfDefined4;
            cm.Parameters.Add("@SelfDefined5", SqlType.VarChar, 255).Value = SelfDefined5;
        }
        #endregion


        /// <summary>
        /// Creates a new, unsaved user through the data portal, which invokes Child_Create to set
        /// the default language and run the rules.
        /// </summary>
        public static UserInfo CreateNewChild()
        {
            return DataPortal.CreateChild<UserInfo>();
        }
    }

    #region Exceptions

    /// <summary>
    /// Parameterless exception that carries no message of its own.
    /// </summary>
    class UserNotSetException : Exception
    {
        public UserNotSetException()
            : base()
        {
        }
    }
    #endregion Exceptions
}
