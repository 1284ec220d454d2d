/*
 * Validates a company, user and password in two stages. CheckLoginData builds the command and runs
 * it through the data portal. DataPortal_Execute first looks up the company by login name in the
 * management database, inside a transaction, and rejects a company that is missing or disabled.
 * CheckUserName then opens that company's own database by its identifier, reads the user row,
 * verifies the password hash and builds the LoginResult. Every rejection in these paths is thrown
 * as an exception rather than reported through a flag.
 */
using System;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Extensions;
using Beldelin.PromotionalOffice.Common.Pluginbase;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer.ManagementRepository;
using Beldelin.PromotionalOffice.Module.Translator;
using Csla;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable()]
	internal class CheckLoginCommand : CommandBase<CheckLoginCommand>
	{

		private readonly string _companyName;
		private readonly string _userName;
		private readonly string _password;
		private bool _loginDataCorrect;
		private LoginResult _loginResult;
		private int _companyId;
        private Guid _databaseIdentifier;

        /// <summary>
        /// Private, so callers go through CheckLoginData; Guard rejects a null for any of the three
        /// arguments before they are stored.
        /// </summary>
        private CheckLoginCommand(string companyName, string userName, string password)
		{
			Guard.IsNotNull(companyName, "companyName");
			Guard.IsNotNull(userName, "userName");
			Guard.IsNotNull(password, "password");

			_companyName = companyName;
			_userName = userName;
			_password = password;
		}

		public bool LoginDataCorrect
		{
			get { return _loginDataCorrect; }
		}

		public LoginResult LoginResult
		{
			get { return _loginResult; }
		}


	    protected override void DataPortal_Execute()
	    {
            // Assigned only in the found branch; the else branch throws, which is what lets the
            // compiler accept the read after the using block.
            bool isCompanyAccountDisabled;
	        using (var connection = new ManagementConnection())
	        using (connection.Session.BeginTransaction())
	        {
	            var repository = new PromotionalOfficeDatabaseRepository(connection);
	            var database = repository.GetCompanyByLoginName(_companyName);
	            if (database != null)
	            {
	                isCompanyAccountDisabled = database.CompanyAccountDisabled;
	                _databaseIdentifier = database.DatabaseIdentifier;
	                // The numeric id is cast to int and later copied onto the result as CompanyId;
	                // the company database itself is selected by _databaseIdentifier, not by this
	                // value.
	                _companyId = (int) database.PromotionalOfficeDatabaseId;
	            }
	            else
	            {
	                throw new DataNotFoundException("Company not found.");
	            }
	        }
	        // Tested after the using block, so the management connection and transaction are
	        // already disposed when this throws.
	        if (isCompanyAccountDisabled)
	        {
                throw new LogonFailedException("company account disabled.");
	        }
	        CheckUserName(_companyName, _userName, _password, _databaseIdentifier);
            // Must follow CheckUserName, because that method replaces _loginResult with a new
            // object built from the user row.
            _loginResult.CompanyId = _companyId;
        }

        /// <summary>
        /// Unwraps the portal's DataPortalException so the caller receives the business exception,
        /// such as LogonFailedException, instead of the wrapper.
        /// </summary>
        public static LoginResult CheckLoginData(string companyName, string userName, string password)
        {
            try
            {
                var command = DataPortal.Execute(new CheckLoginCommand(companyName, userName, password));
                return command.LoginResult;
            }
            catch (DataPortalException e)
            {
                throw e.BusinessException;
            }
        }

		/// <summary>
		/// The companyId parameter receives the database identifier Guid, which builds the
		/// repository context for the company's own database.
		/// </summary>
		private void CheckUserName(string companyName, string userName, string password, Guid companyId)
		{
			// Prüft ob der User existiert
			var repositoryContext = new PromotionalOfficeRepositoryContext(companyId);
            using (var connectionManager = Database.GetConnectionManager(repositoryContext))
            {
                using (SqlCommand cmd = connectionManager.CreateCommand())
                {
                    cmd.CommandText = "Select UserId,FirstName, LastName,LoginAllowed,LastLogin,[Language],LoginName, PasswordHashWithSalt FROM [User] WHERE LoginName = @LoginName";

                    cmd.Parameters.AddWithValue("@LoginName", userName);

                    cmd.CommandType = System.Data.CommandType.Text;
                    using (SafeDataReader reader = new SafeDataReader(cmd.ExecuteReader()))
                    {

                        // Only the first row for the login name is used; with no row at all the
                        // login is rejected below.
                        if (reader.Read())
                        {
                            // A wrong password throws InvalidOperationException with a translated
                            // message, while an unknown login throws LogonFailedException instead.
                            if (!password.VerifyHash(null, reader.GetString("PasswordHashWithSalt")))
                            {
                                var service = POServiceProvider.GetService<ITranslatorModule>();
                                throw new InvalidOperationException(service.GetLanguageStringFormat("Login_User_0_not_found_or_password_wrong", userName));
                            }
                            else
                            {
                                _loginResult = new LoginResult(reader);
                                _loginResult.CompanyName = companyName;
                            }
                        }
                        else
                        {
                            throw new LogonFailedException("Login not found");
                        }
                    }
                }

                // Runs after the reader and command are disposed. A user who exists and has the
                // right password but has LoginAllowed false still fails here; _loginDataCorrect
                // becomes true only when every check has passed.
                if (!_loginResult.LoginAllowed)
                    throw new LogonFailedException("Login not allowed");
                else
                    _loginDataCorrect = true;
            }
		}
	}
}
