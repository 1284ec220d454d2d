/*
 * Holds one user's login data read from a single data reader row. Id, names, login flag, last
 * login, language and login name are fixed at construction. Company name and company id are
 * writable and are not taken from the reader.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class LoginResult
    {
        readonly long userId;
        readonly bool loginAllowed;
        readonly string firstName;
        readonly string lastName;
        readonly SmartDate lastLogin;
        readonly Language languageId;

        /// <summary>
        /// The reader must already be positioned on a row. Columns are looked up by name, so their
        /// order in the query does not matter.
        /// </summary>
        public LoginResult(SafeDataReader reader)
        {
            userId = reader.GetInt64("UserId");
            firstName = reader.GetString("FirstName");
            lastName = reader.GetString("LastName");
            loginAllowed = reader.GetBoolean("LoginAllowed");
            // SafeDataReader turns a null LastLogin into an empty SmartDate instead of failing.
            lastLogin = reader.GetSmartDate("LastLogin");
            // The stored language string is mapped to a Language through Language.GetLanguage.
            languageId = Language.GetLanguage(reader.GetString("Language"));
            loginName = reader.GetString("LoginName");
        }

        readonly string loginName;
        public string LoginName
        {
            get { return this.loginName; }
        }

        public long UserId
        {
            get { return this.userId; }
        }

        public bool LoginAllowed
        {
            get { return this.loginAllowed; }
        }

        public string FirstName { get { return this.firstName; } }
        public string LastName { get { return this.lastName; } }
        public SmartDate LastLogin { get { return this.lastLogin; } }
        public Language LanguageId
        {
            get { return this.languageId; }
        }

        /// <summary>
        /// Not filled by the constructor; callers assign it afterwards.
        /// </summary>
        string companyName;
        public string CompanyName
        {
            get { return this.companyName; }
            set { this.companyName = value; }
        }

        private Guid _databaseIdentifier;
        public Guid DatabaseIdentifier
        {
            get { return this._databaseIdentifier; }
        }

        /// <summary>
        /// Not filled by the constructor; callers assign it afterwards.
        /// </summary>
        private int companyId;
        public int CompanyId
        {
            get { return this.companyId; }
            set { this.companyId = value; }
        }
    }
}
