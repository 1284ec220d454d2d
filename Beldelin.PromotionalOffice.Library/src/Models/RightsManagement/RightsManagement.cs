/*
 * Gives one static shortcut that tells whether the current user's company rights allow use of
 * storage.
 */
using System;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.Common.RightsManagement;

namespace Beldelin.PromotionalOffice.Library.Models.RightsManagement
{
	[Serializable]
	public class RightsManagement
{
		[Obsolete("Use PromotionalOfficeClientPrincipal.User.CompanyRights.CanUse(CompanyRight.Storage) instead")]
		public static bool UseStock()
		{
			return PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.Storage);
		}
	}
}
