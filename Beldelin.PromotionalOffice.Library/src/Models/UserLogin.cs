using System;
using Csla;

namespace Beldelin.PromotionalOffice.Library.Models
{
    /// <summary>
    /// Spezifische Informationen zum User Login.
    /// Nicht identisch mit TR5-User.
    /// </summary>
    [Serializable]
    public class UserLogin : BusinessBase<UserLogin>
    {
        /// <summary>
        /// Primärschlüssel-Id des TR5-Users
        /// </summary>
        public static PropertyInfo<int> UserLoginIdProperty = RegisterProperty<int>(p => p.UserLoginId);
        /// <summary>
        /// Primärschlüssel-Id des TR5-Users
        /// </summary>
        public int UserLoginId
        {
            // The setter is private, so the id is set only inside this class.
            get { return GetProperty(UserLoginIdProperty); }
            private set { SetProperty(UserLoginIdProperty, value); }
        }

        /// <summary>
        /// Login-Name mit dem gearbeitet wird.
        /// Ist nicht identisch mit den User-Namen.
        /// </summary>
        public static PropertyInfo<string> UserNameProperty = RegisterProperty<string>(p => p.UserName);
        /// <summary>
        /// Login-Name mit dem gearbeitet wird.
        /// Ist nicht identisch mit den User-Namen.
        /// </summary>
        public string UserName
        {
            get { return GetProperty(UserNameProperty); }
            set { SetProperty(UserNameProperty, value); }
        }

        /// <summary>
        /// true, falls der User sich nicht einloggen darf.
        /// </summary>
        public static PropertyInfo<bool> LoginDisabledProperty = RegisterProperty<bool>(p => p.LoginDisabled);
        /// <summary>
        /// true, falls der User sich nicht einloggen darf.
        /// </summary>
        public bool LoginDisabled
        {
            get { return GetProperty(LoginDisabledProperty); }
            set { SetProperty(LoginDisabledProperty, value); }
        }

        /// <summary>
        /// The private constructor means instances come only through CSLA's data portal, not
        /// through new.
        /// </summary>
        private UserLogin()
        {
        }
    }
}
