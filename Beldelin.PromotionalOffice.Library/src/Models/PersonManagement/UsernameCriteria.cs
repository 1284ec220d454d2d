/*
 * Carries a company name, user name and password as serializable CSLA criteria. The public
 * constructor rejects null values through Guard and then empty strings with an ArgumentException
 * whose message is a code such as "Login_InvalidUserName". Values are stored with LoadProperty
 * through private setters, and each getter passes the stored value through Guard.IsNotNull. The
 * private parameterless constructor exists for CSLA's own instantiation.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;


namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
	[Serializable]
	public class UsernameCriteria : CriteriaBase<UsernameCriteria>
	{
        public static PropertyInfo<string> CompanyNameProperty = RegisterProperty<string>(typeof (UsernameCriteria), new PropertyInfo<string>("Companyname"));

        public string Companyname
        {
            get { return Guard.IsNotNull(ReadProperty(CompanyNameProperty)); }
            private set { LoadProperty(CompanyNameProperty, value); }
        }

        public static PropertyInfo<string> UserNameProperty = RegisterProperty<string>(typeof (UsernameCriteria), new PropertyInfo<string>("Username"));

        public string Username
        {
            get { return Guard.IsNotNull(ReadProperty(UserNameProperty)); }
            private set { LoadProperty(UserNameProperty, value); }
        }

        public static PropertyInfo<string> PasswordProperty = RegisterProperty<string>(typeof (UsernameCriteria), new PropertyInfo<string>("Password"));

        public string Password
        {
            get { return Guard.IsNotNull(ReadProperty(PasswordProperty)); }
            private set { LoadProperty(PasswordProperty, value); }
        }

        private UsernameCriteria()
        {
            
        }

        public UsernameCriteria(string companyName, string userName, string password)
        {
            Guard.IsNotNull(companyName, "companyName");
            Guard.IsNotNull(userName, "userName");
            Guard.IsNotNull(password, "password");

            // The Guard calls above deal with null; these checks reject "", so an empty company
            // name fails with the code "Login_InvalidCompanyName".
            if (string.IsNullOrEmpty(companyName))
                throw new ArgumentException("Login_InvalidCompanyName");

            if (string.IsNullOrEmpty(userName))
                throw new ArgumentException("Login_InvalidUserName");
            
            if (string.IsNullOrEmpty(password))
                throw new ArgumentException("Login_InvalidPassword");

            Companyname = companyName;
            Username = userName;
            Password = password;
        }
        
	}
}
