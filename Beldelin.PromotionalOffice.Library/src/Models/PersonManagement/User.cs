/*
 * Loads, creates and saves a user account as a CSLA business object. Most personal data lives in
 * the UserInfo child, and several properties here only forward to it. Roles are held in a
 * UserAssignedRoles child list. New users get a temporary negative id from a static counter until
 * an insert returns the database UserId. Fetches by numeric id or by UserIdentifier run a batch
 * that returns the user row and then the role rows. Insert and update check the license, run
 * prepared commands, read the new id and timestamp from output parameters, save the children and
 * publish a service bus event.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Security.Cryptography;
using Csla;
using Csla.Core;
using Csla.Data;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Logging;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Servicebus.Messages;
using Beldelin.PromotionalOffice.ServiceBus;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    using Beldelin.PromotionalOffice.Library.Helpers;

    /// <summary>
    /// Benutzer Basis Model. Fuer INSERT,SELECT,UPDATE etc auf der Datenbank.
	/// </summary>
	[Serializable]
	public class User : BusinessBase<User>
	{

        static User()
        {
        }

        #region PropertyInfo Overrides

	    /// <summary>
        /// Logger für diese Klasse.
        /// </summary>
		private static readonly IPOLog log = POLogManager.GetLogger(typeof(User));
		/// <summary>
		/// Property for Benutzer Daten.
		/// </summary>
		public static readonly PropertyInfo<UserInfo> UserInformationProperty = RegisterProperty<UserInfo>(p => p.UserInformation, RelationshipTypes.Child);

	    /// <summary>
	    /// Getter für UserInformation
	    /// </summary>
        public UserInfo UserInformation
        {
            get { return GetProperty(UserInformationProperty); }
        }

	    /// <summary>
	    /// Property für Benutzerrollen.
	    /// </summary>
		public static readonly PropertyInfo<UserAssignedRoles> RolesProperty = RegisterProperty(p => p.Roles, "Roles", UserAssignedRoles.CreateNewRoleList());
        /// <summary>
        /// Getter für Roles
        /// </summary>
	    public UserAssignedRoles Roles
	    {
	        get { return GetProperty(RolesProperty); }
	    }

		/// <summary>
		/// Property for Benutzer Id.
		/// </summary>
		private static readonly PropertyInfo<long> IdProperty = RegisterProperty<long>(p => p.Id);

	    /// <summary>
	    /// Getter für UserId
	    /// </summary>
        public long Id
        {
            get { return GetProperty(IdProperty); }
			// Writable only inside the library. DataPortal_Create, FetchObject and ExecuteInsert
			// set it.
			internal set { SetProperty(IdProperty, value); }
        }

		/// <summary>
        /// Getter und Setter für Loginnamen.
		/// </summary>
        public string LoginName
        {
            // Forwards to UserInformation, so UserInformation must already be loaded. FetchObject
            // loads it before setting LoginName.
            get { return UserInformation.LoginName; }
            set { UserInformation.LoginName = value; }
        }

        /// <summary>
        /// Property für Benutzerpasswort.
        /// </summary>
        private static readonly PropertyInfo<string> PasswordProperty = RegisterProperty<string>(p => p.Password);
        /// <summary>
        /// Hides the hash from designer property grids.
        /// </summary>
        [Browsable(false)]
        /// <summary>
        /// Getter und Setter für Passwort.
        /// </summary>
        public string Password
        {
            get { return GetProperty(PasswordProperty); }
            set { SetProperty(PasswordProperty, value); }
        }

        /// <summary>
        /// Property für Agent.
        /// </summary>
        public static readonly PropertyInfo<bool> IsAgentProperty = RegisterProperty<bool>(p => p.IsAgent);

        /// <summary>
        /// Getter/Setter für Agent aus UserInformation.
        /// </summary>
        public bool IsAgent
        {
            get { return UserInformation.IsAgent; }
            set { UserInformation.IsAgent = value; }
        }

        /// <summary>
        /// Flag ob die Email Addresse schon bestaetigt wurde.
        /// </summary>
        public static readonly PropertyInfo<bool> EmailAddressValidatedProperty = RegisterProperty<bool>(p => p.EmailAddressValidated);

        /// <summary>
        /// Property Wrapper für EmailAddress Validated
        /// </summary>
        public bool EmailAddressValidated
        {
            get { return GetProperty(EmailAddressValidatedProperty); }
            internal set { SetProperty(EmailAddressValidatedProperty, value); }
        }

		/// <summary>
		/// Property für EmailValidationCode.
		/// </summary>
		public static readonly PropertyInfo<Guid?> EmailValidationCodeProperty = RegisterProperty<Guid?>(p => p.EmailValidationCode);

        /// <summary>
        /// Implizite Wrapper Property für EmailValidationCode.
        /// </summary>
		public Guid? EmailValidationCode
		{
			get { return GetProperty(EmailValidationCodeProperty); }
			internal set { SetProperty(EmailValidationCodeProperty, value); }
		}

        /// <summary>
        /// Property für IsSystemAccount.
        /// </summary>
        public static readonly PropertyInfo<bool> IsSystemAccountProperty = RegisterProperty<bool>(p => p.IsSystemAccount);
		/// <summary>
		/// Plain field outside CSLA tracking. Only FetchObject assigns it, so a newly created user
		/// keeps the registered default.
		/// </summary>
		private bool isSystemAccount = IsSystemAccountProperty.DefaultValue;
        /// <summary>
        /// Wrapper für IsSystemAccount. Zugriff nur lesend.
        /// </summary>
		public bool IsSystemAccount
		{
			get { return isSystemAccount; }
		}

        /// <summary>
        /// ReadProperty returns the value without the authorization checks that GetProperty
        /// applies.
        /// </summary>
        protected override object GetIdValue()
        {
            return ReadProperty<long>(IdProperty);
        }

		/// <summary>
		/// Property für Erlaubtes login.
		/// </summary>
		public static readonly PropertyInfo<bool> LoginAllowedProperty = RegisterProperty<bool>(p => p.LoginAllowed);
        /// <summary>
        /// Wrapperproperty um eine Aussage zu treffen, ob Login erlaubt ist.
		/// TRUE wenn, false ansonsten.
        /// </summary>
        public bool LoginAllowed
        {
            get { return GetProperty(LoginAllowedProperty); }
            set
            {
                SetProperty(LoginAllowedProperty, value);

                //Wird benoetigt damit das ResellerLowHasERM Business Rule ausgefuehrt wird,
                //wenn der ERM Haken geaendert wird
                BusinessRules.CheckRules(RolesProperty);
            }
        }

	    /// <summary>
        /// Urspruengliches Klartextpassword.
	    /// </summary>
		public static readonly PropertyInfo<string> OriginalPasswordProperty = RegisterProperty<string>(p => p.OriginalPassword, "Original Password");
		/// <summary>
		/// Private and set with LoadProperty, so assigning it neither marks the object dirty nor
		/// runs rules. FetchObject fills it with the same hash as Password.
		/// </summary>
		private string OriginalPassword
		{
			get { return ReadProperty(OriginalPasswordProperty); }
			set { LoadProperty(OriginalPasswordProperty, value); }
		}

        /// <summary>
        /// Standard Sprachid für Benutzer ist Deutsch.
        /// </summary>
        public static Language UserLanguage
        {
            get
            {
                // Uses the language of the currently logged-in principal when there is one, and
                // German otherwise. It does not depend on this instance.
                if (PromotionalOfficePrincipalBase.User != null)
                    return PromotionalOfficePrincipalBase.User.Language;
                return Language.German;
            }
        }

		/// <summary>
        /// Konkruenzproperty fuer Parallelen Zugriff.
		/// </summary>
        public static readonly PropertyInfo<byte[]> TimeStampProperty = RegisterProperty(p => p.Timestamp, "TimeStamp", new Byte[8]);
        /// <summary>
        /// Wrapperproperty.
        /// </summary>
        public byte[] Timestamp
        {
            get { return GetProperty(TimeStampProperty); }
            set { SetProperty(TimeStampProperty, value); }
        }

		/// <summary>
		/// Die global eindeutige ID des Benutzers.
		/// </summary>
		private static readonly PropertyInfo<Guid> UserIdentifierProperty = RegisterProperty<Guid>(p => p.UserIdentifier);
		public Guid UserIdentifier
		{
			get { return GetProperty(UserIdentifierProperty); }
			set { SetProperty(UserIdentifierProperty, value); }
		}

		/// <summary>
		/// Assigned only in FetchObject from the LastLogin column.
		/// </summary>
		private SmartDate lastLoginTime;

		/// <summary>
		/// Shared by all instances and starts at 0. The first created user gets -1, the next gets
		/// -2, and so on. ExecuteInsert overwrites the id with the database value.
		/// </summary>
		private static int _lastNewId;
        #endregion

        #region Backward Compatiblity obsolete stuff here

        /// <summary>
        /// Each of these read-only wrappers forwards to the matching UserInfo member.
        /// </summary>
        [Obsolete("Use this property via userinformation.")]
        public string EmailAddress { get { return UserInformation.EmailAddress; } }
        [Obsolete("Use this property via userinformation.")]
        public string LastName { get { return UserInformation.LastName; } }
        [Obsolete("Use this property via userinformation.")]
        public string FirstName { get { return UserInformation.FirstName; } }
        [Obsolete("Use this property via userinformation.")]
        public string ShortName { get { return UserInformation.ShortName; } }
        [Obsolete("Use this property via userinformation.")]
        public decimal TurnoverTarget { get { return UserInformation.TurnoverTarget; } }
        [Obsolete("Use this property via userinformation.")]
        public bool PremiumAllowed { get { return UserInformation.PremiumAllowed; } }
        [Obsolete("Use this property via userinformation.")]
        public decimal PremiumRate { get { return UserInformation.PremiumRate; } }
        [Obsolete("Use this property via userinformation.")]
        public Language Language { get { return UserInformation.LanguageId; } }

        #endregion


        #region Validierung
        #region Child Event Validation

        /// <summary>
        /// Matches the child by its simple type name, so only a child whose runtime type is named
        /// exactly UserAssignedRoles triggers the recheck of the role rules.
        /// </summary>
        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            //Hack to make setting authorization refresh.
            if (e.ChildObject.GetType().Name == "UserAssignedRoles")
            {
                BusinessRules.CheckRules(RolesProperty);
            }
            base.OnChildChanged(e);
        }

        #endregion


        /// <summary>
        /// Spezialvalidierungsklasse für User. 
		/// Password wird auf eine maximale laenge validiert.
        /// </summary>
        protected override void AddBusinessRules()
        {

            // 255 matches the size of the Password parameter in both insert and update.
            BusinessRules.AddRule(new POMaxLength(PasswordProperty, 255));
        }
        #endregion

		#region Command-Factory Methods

        private User()
        {
        }

        /// <summary>
        /// Erzeugt einen neuen Benutzer.
        /// </summary>
        /// <returns></returns>
        public static User NewUser()
        {
            // Runs DataPortal_Create. Because of RunLocal, that happens in the calling process.
            return DataPortal.Create<User>();
        }

        /// <summary>
        /// Gives each new instance a distinct temporary id until the insert returns the real one.
        /// </summary>
        private void CreateUniqueId()
        {
            _lastNewId--;
            Id = _lastNewId;
        }

        public static User GetUser(Int64 id)
        {
            try
            {
                // Goes through DataPortal_Fetch(Criteria) and ExecuteFetch, which loads the user
                // row and its roles.
                return DataPortal.Fetch<User>(new Criteria(id));
            }
            catch (DataPortalException ex)
            {
                // Rethrows the exception raised inside the fetch, such as DataNotFoundException,
                // instead of the data portal wrapper.
                throw ex.BusinessException;
            }
        }

        public static User GetUserByUserIdentifier(Guid userIdentifier)
        {
            try
            {
                // Goes through DataPortal_Fetch(GetByGuidCriteria), which looks up the numeric id
                // from the Guid first.
                return DataPortal.Fetch<User>(new GetByGuidCriteria(userIdentifier));
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        public void AddRole(int roleId)
        {
            // Changes the roles child. The resulting child-changed notification reaches
            // OnChildChanged, which rechecks the role rules.
            Roles.AddRole(roleId);
        }

        public void RemoveRole(int roleId)
        {
            // Passes this user along with the role id to the list's delete method.
            Roles.DeleteRole(this, roleId);
        }
        #endregion

        #region Command-Implementation Methods
        /// <summary>
        /// Serializable because it is sent through the data portal to select
        /// DataPortal_Fetch(Criteria).
        /// </summary>
        [Serializable]
        class Criteria
        {
            public Int64 Id;
            public Criteria(Int64 id)
            {
                Id = id;
            }
        }
        #endregion


		/// <summary>
		/// Spezial Fetch Methode für esellerate HRM.
		/// Benutzt überladung von User.
		/// </summary>
		/// <param name="dr"></param>
		/// <remarks>
		/// Kann nicht die interne Fetch verwendet werden, 
		/// da OriginalPassword nicht gesetzt werden kann.
		/// </remarks>
		internal static User GetUser(SafeDataReader dr)
		{
			// Runs Child_Fetch on a reader that the caller has already positioned on a row. Roles
			// are not read on this path, so Roles keeps its empty default.
			return DataPortal.FetchChild<User>(dr);
		}

		#region Child Data Access

		protected void Child_Fetch(SafeDataReader rd)
		{
			FetchObject(rd);
		}
		
		#region FetchObject
		private void FetchObject(SafeDataReader dr)
		{
			// Suppresses rule and authorization checks while the setters below run.
			using (BypassPropertyChecks)
			{
				// Must come first, because the LoginName and IsAgent setters write into this
				// child.
				LoadProperty(UserInformationProperty, UserInfo.GetUserInfo(dr));
				Id = dr.GetInt64(UserColumns.UserId.ToString());
				LoginName = dr.GetString(UserColumns.LoginName.ToString());
				// Password and OriginalPassword both receive the salted hash from the same column.
				Password = dr.GetString("PasswordHashWithSalt"); //Schnittstelle erwartet Passwort jetzt im PasswordHash mit Salt Format
                OriginalPassword = dr.GetString("PasswordHashWithSalt");  //Schnittstelle erwartet Passwort jetzt im PasswordHash mit Salt Format
				IsAgent = dr.GetBoolean(UserColumns.IsAgent.ToString());
				Timestamp = (byte[])dr[UserColumns.TIMESTAMP.ToString()];
				LoginAllowed = dr.GetBoolean(UserColumns.LoginAllowed.ToString());
				lastLoginTime = dr.GetSmartDate(UserColumns.LastLogin.ToString());
				EmailAddressValidated = dr.GetBoolean(UserColumns.EmailAddressValidated.ToString());
				EmailValidationCode = (Guid?)dr.GetValue(UserColumns.EmailValidationCode.ToString());
				isSystemAccount = dr.GetBoolean(UserColumns.IsSystemAccount.ToString());
				UserIdentifier = dr.GetGuid("UserIdentifier");
			}
		}
		#endregion
		
		#region Create
		[RunLocal]
		protected override void DataPortal_Create()
		{
			// The temporary id is assigned before the children are created.
			CreateUniqueId();
            LoadProperty(UserInformationProperty, UserInfo.CreateNewChild());
            LoadProperty(RolesProperty, UserAssignedRoles.CreateNewRoleList());
			// The base implementation runs the business rules on the newly initialized values.
			base.DataPortal_Create();
		}
		#endregion
		
		#region Fetch
		private void DataPortal_Fetch(Criteria criteria)
		{
			using (ConnectionManager<SqlConnection> cnManager = Database.GetConnectionManager())
			{
				ExecuteFetch(cnManager, criteria);
			}
			// Rules are checked after the connection is closed, once all properties, including
			// Roles, are loaded.
			BusinessRules.CheckRules();
		}

        private void ExecuteFetch(ConnectionManager<SqlConnection> mgr, Criteria criteria)
		{
			using (var cm = mgr.CreateCommand())
			{
                // The batch returns two result sets: the user row, then one row per UserRoles
                // entry. The left outer join returns a UserRoles row even when no Roles row
                // matches, with null RoleId and IsSystemRole.
                cm.CommandText = "SELECT * FROM [User] WHERE UserId = @UserId; SELECT [Roles].[RoleId], [Roles].[IsSystemRole] FROM [UserRoles] LEFT OUTER JOIN [Roles] ON [UserRoles].[RoleId] = [Roles].[RoleId] WHERE [UserId] = @UserId";
				cm.CommandType = CommandType.Text;
				cm.Parameters.Add("UserId", SqlType.BigInt).Value = criteria.Id;
				using (var dr = new SafeDataReader(cm.ExecuteReader()))
				{
					if (!dr.Read())
					{
						// For example, id 42 produces the message "User@42 does not exists.",
						// which GetUser rethrows after unwrapping.
						throw new DataNotFoundException(String.Format("{0}@{1} does not exists.", "User", criteria.Id));
					}
			FetchObject(dr);
			// Moves to the roles result set. FetchObject reads only from the first one.
			dr.NextResult();
			LoadProperty(RolesProperty, UserAssignedRoles.GetList(dr));
				}
			}
		}
        
        #region fetch by guid
        private void DataPortal_Fetch(GetByGuidCriteria criteria)
        {
            using (var cnManager = Database.GetConnectionManager())
            {
                ExecuteFetch(cnManager, criteria);
            }
            BusinessRules.CheckRules();
        }

        private void ExecuteFetch(ConnectionManager<SqlConnection> mgr, GetByGuidCriteria criteria)
        {
            using (var cm = mgr.CreateCommand())
            {
                // The assignment SELECT returns no result set, so the reader still starts at the
                // user row. An unknown Guid leaves @UserId NULL, and "UserId = NULL" matches no
                // row. Read then returns false, and a DataNotFoundException is thrown.
                cm.CommandText = @"
DECLARE @UserId BIGINT;
SELECT @UserId = [User].[UserId] FROM [User] WHERE [User].[UserIdentifier] = @UserIdentifier;
SELECT * FROM [User] WHERE UserId = @UserId; SELECT [Roles].[RoleId], [Roles].[IsSystemRole] FROM [UserRoles] LEFT OUTER JOIN [Roles] ON [UserRoles].[RoleId] = [Roles].[RoleId] WHERE [UserId] = @UserId";
                cm.CommandType = CommandType.Text;
                cm.Parameters.Add("UserIdentifier", SqlType.UniqueIdentifier).Value = criteria.Identifier;
                using (var dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    if (!dr.Read())
                        throw new DataNotFoundException(String.Format("{0}@{1} does not exists.", "User", criteria.Identifier));
                    FetchObject(dr);
                    dr.NextResult();
                    LoadProperty(RolesProperty, UserAssignedRoles.GetList(dr));
                }
            }
        }
        #endregion
        #endregion

		#region Insert
		/// <summary>
		/// Insert methode von User aufrufen in derselben Transaktion innerhalb der SaveChanges().
		/// </summary>
		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Insert()
		{
			using (ConnectionManager<SqlConnection> cnManager = Database.GetConnectionManager())
			{
				// Runs before any write. If the check throws, the insert does not happen.
				LicenseChecker.CheckLicense(this);
				ExecuteInsert(cnManager.Connection);
			}
		}

		private void ExecuteInsert(SqlConnection cn)
		{
			using (SqlCommand cm = cn.CreateCommand())
			{
				// The command text and type come from SQLUser.CreateNew. Parameters from this
				// object and from UserInformation are then added to the same command.
				SQLUser.CreateNew.PrepareSqlCommand(cm);
        AddInsertParameters(cm);
				UserInformation.AddInsertParameters(cm);

				cm.ExecuteNonQuery();
				// Replaces the temporary negative id with the database key, which the children and
				// the event below rely on.
				Id = (long)cm.Parameters["UserId"].Value;
				Timestamp = (byte[])cm.Parameters["Timestamp"].Value;
			}

			//Update children AFTER the Id and Timestamp are set
			FieldManager.UpdateChildren(cn, this);
			
			#region Publish UserCreated Event
			// Published only after the user row and children are written, with the
			// database-assigned Id.
			UserCreatedEvent message = ServiceBusEventFactory.CreateEvent<UserCreatedEvent>();
			message.Id = Id;
			ServiceBusHelper.Publish(message);
			#endregion
		}

    private void AddInsertParameters(SqlCommand cm)
    {
      // LoginName is limited to 20 characters and Password to 255. UpdateTime is registered as an
      // output but is not read afterwards.
      cm.Parameters.Add("LoginName", SqlType.VarChar, 20).Value = LoginName;
      cm.Parameters.Add("Password", SqlType.NVarChar, 255).Value = Password;
      cm.Parameters.Add("LoginAllowed", SqlType.Bit).Value = LoginAllowed;

      cm.Parameters.Add("UserId", SqlType.BigInt).Direction = ParameterDirection.Output;
      cm.Parameters.Add("Timestamp", SqlType.Timestamp).Direction = ParameterDirection.Output;
      cm.Parameters.Add("UpdateTime", SqlType.DateTime).Direction = ParameterDirection.Output;
    }

    #endregion
		
    #region Update

    /// <summary>
    /// Update methode von User aufrufen in derselben Transaktion innerhalb der SaveChanges().
    /// </summary>
    [Transactional(TransactionalTypes.TransactionScope)]
    protected override void DataPortal_Update()
    {
			using (var cnManager = Database.GetConnectionManager())
			{
				// Runs before any write in the update path as well.
				LicenseChecker.CheckLicense(this);

        //update only root-object and its owned objects if root-object is modifed!
        if (IsSelfDirty || UserInformation.IsDirty)
        {
          ExecuteUpdate(cnManager.Connection);
        }
				// Runs even when only children changed. In that case the row update and the
				// UserUpdated event are skipped.
				FieldManager.UpdateChildren(cnManager, this);
			}

		}

		private void ExecuteUpdate(SqlConnection cn)
		{
			using (SqlCommand cm = cn.CreateCommand())
			{
				// The old Timestamp is sent as an input and the new one comes back in
				// NewTimestamp. That value is stored so the next update sends the current value.
				SQLUser.UpdateUser.PrepareSqlCommand(cm);
				AddUpdateParameters(cm);
				UserInformation.AddUpdateParameters(cm);

				cm.ExecuteNonQuery();
				Timestamp = (byte[])cm.Parameters["NewTimestamp"].Value;
				// Saves the UserInfo child on the same connection after the user row.
				DataPortal.UpdateChild(UserInformation, cn);
			}

			#region Publish UserUpdated Event
			UserUpdatedEvent message = ServiceBusEventFactory.CreateEvent<UserUpdatedEvent>();
			message.Id = Id;
			ServiceBusHelper.Publish(message);
			#endregion
		}

		private void AddUpdateParameters(SqlCommand cm)
		{
			cm.Parameters.Add("UserId", SqlType.BigInt).Value = Id;
			cm.Parameters.Add("Timestamp", SqlType.Timestamp).Value = Timestamp;
			cm.Parameters.Add("Password", SqlType.VarChar, 255).Value = Password;
			cm.Parameters.Add("LoginAllowed", SqlType.Bit).Value = LoginAllowed;
			cm.Parameters.Add("LoginName", SqlType.VarChar, 20).Value = LoginName;

			cm.Parameters.Add("NewTimestamp", SqlType.Timestamp).Direction = ParameterDirection.Output;
		}
		#endregion
		#endregion
	
		#region Client Access (im O/R Mapper, generieren. des es bis jetzt nicht gibt)
		/// <summary>
		/// Lets a caller that owns the connection save this user directly. A clean object is
		/// skipped, and MarkOld afterwards makes later calls take the update path.
		/// </summary>
		internal void Insert(SqlConnection cn)
		{
			if (!IsDirty) return;

			ExecuteInsert(cn);
			MarkOld();
		}

		/// <summary>
		/// Does nothing on a clean object. Otherwise it writes through ExecuteUpdate, which also
		/// publishes UserUpdated, and marks the object old.
		/// </summary>
		internal void Update(SqlConnection cn)
		{
			if (!IsDirty) return;

			if (IsDirty)
			{
        ExecuteUpdate(cn);
				MarkOld();
			}
		}
		#endregion

		#region helper methods


		/// <summary>
		/// Fullname gibt den Klarnamen des Benutzers an
		/// </summary>
		public string Name
		{
			get
			{
				return FullName;
			}
		}

        /// <summary>
        /// Full name for user. "Firstname Lastname" without comma.
        /// </summary>
		public string FullName
		{
			get 
			{
                return StringHelper.CreateFullNameWithoutComma(UserInformation.FirstName, UserInformation.LastName);
			}
		}
		#endregion

        /// <summary>
        /// Erzeugt ein Zufaelliges Passwort.
        /// </summary>
        /// <returns></returns>
        String GenerateRandomPassword()
        {
            // Reads every rule from settings record 1. passwordLength must be at least 1, because
            // the last slot is always filled. A value that TryParse cannot read leaves
            // passwordLength at 0.
            UserSettings systemSettings = UserSettings.GetSettings(1);

            int passwordLength;
            Int32.TryParse(systemSettings.GetSettingsValue(UserSettingsEnum.PasswordLength), out passwordLength);
            string charsOdd = systemSettings.GetSettingsValue(UserSettingsEnum.PasswordCharsOdd);
            string charsEven = systemSettings.GetSettingsValue(UserSettingsEnum.PasswordCharsEven);
            string lastChar = systemSettings.GetSettingsValue(UserSettingsEnum.PasswordCharsLast);
            
            char[] password = new char[passwordLength];

            using (var random = new RNGCryptoServiceProvider())
            {
                // Fills every slot except the last. Even indices use charsOdd and odd indices use
                // charsEven. For length 6, slots 0, 2 and 4 come from charsOdd, slots 1 and 3 from
                // charsEven, and slot 5 from lastChar.
                for (var i = 0; i < passwordLength - 1; i++)
                {
                    if (i % 2 != 0)
                        password[i] = charsEven[GetRandomIndex(random, charsEven.Length)];
                    else
                        password[i] = charsOdd[GetRandomIndex(random, charsOdd.Length)];
                }

                password[passwordLength - 1] = lastChar[GetRandomIndex(random, lastChar.Length)];
            }

            return new string(password);
        }

        /// <summary>
        /// Liefert einen zufaelligen Index kleiner als maxValue.
        /// </summary>
        private static int GetRandomIndex(RandomNumberGenerator random, int maxValue)
        {
            // Guard so the modulo below never divides by zero.
            if (maxValue <= 0)
                return 0;

            var buffer = new byte[4];
            random.GetBytes(buffer);
            // Reads four random bytes as an unsigned int and reduces it modulo maxValue. For
            // example, 4294967295 % 10 gives index 5.
            return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)maxValue);
        }

		/// <summary>
		/// Public access to the protected MarkOld, which clears the new and dirty state so a later
		/// save runs as an update.
		/// </summary>
		public void MakeOld()
		{
			MarkOld();
		}

        /// <summary>
        /// The attribute applies to UserSearchCriteria, because a region directive between them
        /// does not separate an attribute from its class.
        /// </summary>
        [Serializable]
		#region SPCollection - Umstellung
		protected class UserSearchCriteria
		{
			#region Properties


			/// <summary>
			/// Set once in the constructor and exposed only through read-only properties, so the
			/// criteria cannot change after creation.
			/// </summary>
			private readonly string companyName;
			private readonly string userName;
			private readonly string password;

			public string CompanyName { get { return companyName; } }
			public string UserName { get { return userName; } }
			public string Password { get { return password; } }

			#endregion


			public UserSearchCriteria(string companyName, string userName, string password)
			{
				this.companyName = companyName;
				this.userName = userName;
				this.password = password;
			}
		}


		#endregion
	}
}
