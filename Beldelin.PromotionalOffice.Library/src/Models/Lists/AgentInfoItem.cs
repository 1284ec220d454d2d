using System;
using Csla;
using Csla.Serialization;

namespace Beldelin.PromotionalOffice.Library.Models.Lists
{
    [Serializable]
    public class AgentInfoItem : ReadOnlyBase<AgentInfoItem>
    {
        /// <summary>
        /// The private constructor means items are made only through the data portal via Load.
        /// </summary>
        private AgentInfoItem()
        {
        }

        #region Business Properties and Methods

        /// <summary>
        /// Backingfield for <see cref="UserIdProperty"/>.
        /// </summary>
        public static PropertyInfo<long> UserIdProperty = RegisterProperty<long>(p => p.UserId);
        /// <summary>
        /// benutzer id
        /// </summary>
        public long UserId
        {
            get { return GetProperty(UserIdProperty); }
            private set { LoadProperty(UserIdProperty, value); }
        }

        /// <summary>
        /// Backingfield for <see cref="UserNameProperty"/>.
        /// </summary>
        public static PropertyInfo<string> UserNameProperty = RegisterProperty<string>(p => p.UserName);
        /// <summary>
        /// Benutzername
        /// </summary>
        public string UserName
        {
            get { return GetProperty(UserNameProperty); }
            private set { LoadProperty(UserNameProperty, value); }
        }

        /// <summary>
        /// Backingfield for <see cref="IsActiveProperty"/>.
        /// </summary>
        public static PropertyInfo<bool> IsActiveProperty = RegisterProperty<bool>(p => p.IsActive);
        /// <summary>
        /// Benutzer ist aktiv
        /// </summary>
        public bool IsActive
        {
            get { return GetProperty(IsActiveProperty); }
            private set { LoadProperty(IsActiveProperty, value); }
        }

        /// <summary>
        /// Backingfield for <see cref="IsAgentProperty"/>.
        /// </summary>
        public static PropertyInfo<bool> IsAgentProperty = RegisterProperty<bool>(p => p.IsAgent);
        /// <summary>
        /// Mitarbeiter ist ein Agent
        /// </summary>
        public bool IsAgent
        {
            get { return GetProperty(IsAgentProperty); }
            private set { LoadProperty(IsAgentProperty, value); }

        }

        /// <summary>
        /// lets the list have the username as textoutput, needed for LookupEdits
        /// </summary>
        /// <returns>The <see cref="UserName"/>.</returns>
        public override string ToString()
        {
            // Lookup editors show this text; a null user name shows as empty.
            return UserName;
        }

        #endregion

        #region Data Access

        /// <summary>
        /// Loads a <see cref="AgentInfoItem"/> from the given user data.
        /// </summary>
        /// <param name="userInfoDto">The user data.</param>
        private void Child_Fetch(UserInfoDto userInfoDto)
        {
            // The setters are private and use LoadProperty, so loading the values runs no rules
            // and no authorization checks.
            UserId = userInfoDto.UserId;
            UserName = userInfoDto.UserName;
            IsActive = userInfoDto.IsActive;
            IsAgent = userInfoDto.IsAgent;
        }

        internal static AgentInfoItem Load(long userId, string userName, bool isActive, bool isAgent, string loginName)
        {
            // The login name is handed on in the data object but not kept as a property of this
            // item.
            return DataPortal.FetchChild<AgentInfoItem>(new UserInfoDto(userId,userName,isActive,isAgent,loginName));
        }

        #endregion
    }
}
