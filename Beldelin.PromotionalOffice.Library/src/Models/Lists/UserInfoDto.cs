/*
 * Carries five user values, set only in the constructor, as the criteria object for
 * DataPortal.FetchChild so that UserInfoItem.Child_Fetch can copy them into a new item.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.Models.Lists
{
	[Serializable]
	class UserInfoDto : Csla.CriteriaBase<UserInfoDto>
	{
		#region Constructors
		/// <summary>
		/// Protected parameterless constructor; callers build instances with the five-argument
		/// constructor.
		/// </summary>
		protected UserInfoDto() { }
		public UserInfoDto(Int64 userId, string userName, bool isActive, bool isAgent, string loginName)
		{
			this._userId = userId;
			this._userName = userName;
			this._isActive = isActive;
		    _isAgent = isAgent;
		    _loginName = loginName;
		}
		#endregion
		#region Fields

		private readonly Int64 _userId;

		private readonly string _userName;
		 
		private readonly bool _isActive;

	    private bool _isAgent;

	    private string _loginName;
		#endregion
		#region Properties
		public Int64 UserId
		{
			get { return _userId; }
		}

		public string UserName
		{
			get { return _userName; }
		}

		public bool IsActive
		{
			get { return _isActive; }
		}

        public string LoginName
        {
            get { return _loginName; }
        }

	    public bool IsAgent
	    {
	        get { return _isAgent; }
	    }

		#endregion
	}
}
