/*
 * Lets library code run a command's `DataPortal_Execute` directly, bypassing the data portal.
 */
namespace Beldelin.PromotionalOffice.Library.Models.Base
{
	using System;
	using System.Security.Permissions;

	using Csla;

	[SerializableAttribute]
	public class POCommandBase<T> : CommandBase<T> where T: POCommandBase<T>
	{
		internal void ExecuteOnServer()
		{
			this.DataPortal_Execute();
		}
	}
}
