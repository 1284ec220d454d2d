/*
 * Read-only CSLA child object holding one user's id, display name, active and agent flags, and
 * login name. Load wraps the values in a UserInfoDto and calls DataPortal.FetchChild, which
 * creates the item through the private constructor and runs Child_Fetch. Child_Fetch copies the
 * DTO into the registered properties through the private setters. ToString returns UserName, so
 * bound controls show that text.
 */
using System;
using Csla;

namespace Beldelin.PromotionalOffice.Library.Models.Lists
{
	/// <summary>
	/// Class is used to create list items in client context.
	/// Object contents: UserId, UserName, isActive
	/// </summary>
	[Serializable]
	public class UserInfoItem : ReadOnlyBase<UserInfoItem>
	{
		/// <summary>
		/// Registered property metadata; GetProperty and LoadProperty in the accessors below use
		/// these keys to read and store values in CSLA's field manager.
		/// </summary>
		public static PropertyInfo<Int64> UserIdProperty = RegisterProperty<Int64>(p => p.UserId);

		public static PropertyInfo<string> UserNameProperty = RegisterProperty<string>(p => p.UserName);

		public static PropertyInfo<bool> IsActiveProperty = RegisterProperty<bool>(p => p.IsActive);

        public static PropertyInfo<bool> IsAgentProperty = RegisterProperty<bool>(p => p.IsAgent);

        public static PropertyInfo<string> LoginNameProperty = RegisterProperty<string>(p => p.LoginName);

        #region Constructors
        private UserInfoItem() { }
		#endregion

		#region Properties
		public Int64 UserId
		{
			get
			{
				return GetProperty(UserIdProperty);
			}
			// LoadProperty stores the value without authorization checks, which lets Child_Fetch
			// fill an otherwise read-only object.
			private set
			{
				LoadProperty(UserIdProperty, value);
			}
		}

		public string UserName
		{
			get
			{
				return GetProperty(UserNameProperty);
			}
			private set
			{
				LoadProperty(UserNameProperty, value);
			}
		}

		public bool IsActive
		{
			get
			{
				return GetProperty(IsActiveProperty);
			}
			private set
			{
				LoadProperty(IsActiveProperty, value);
			}
		}

        public bool IsAgent
        {
            get
            {
                return GetProperty(IsAgentProperty);
            }
            private set
            {
                LoadProperty(IsAgentProperty, value);
            }
        }

        public string LoginName
        {
            get
            {
                return GetProperty(LoginNameProperty);
            }
            private set
            {
                LoadProperty(LoginNameProperty, value);
            }
        }

		#endregion
		public override string  ToString()
		{
			return UserName;
		}
		#region DataAccess

		/// <summary>
		/// Invoked by the data portal from Load; each property is set on its own, so the order of
		/// the assignments has no effect.
		/// </summary>
		private void Child_Fetch(UserInfoDto userInfoDto)
		{
			this.UserId = userInfoDto.UserId;
			this.UserName = userInfoDto.UserName;
			this.IsActive = userInfoDto.IsActive;
		    IsAgent = userInfoDto.IsAgent;
		    LoginName = userInfoDto.LoginName;
		}
		#endregion
		#region Factory Methods

		internal static UserInfoItem Load(Int64 userId, string userName, bool isActive, bool isAgent, string loginName)
		{
			return DataPortal.FetchChild<UserInfoItem>(new UserInfoDto(userId, userName, isActive, isAgent, loginName));
		}
		#endregion
	}
}
