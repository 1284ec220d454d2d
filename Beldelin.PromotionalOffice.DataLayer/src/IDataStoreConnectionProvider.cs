/*
 * Contract for opening data store sessions, either by default or tied to a company id.
 */
using System;

namespace Beldelin.PromotionalOffice.DataLayer
{
	public interface IDataStoreConnectionProvider
	{
		IDataStoreSession CreateSession ();

		IDataStoreSession CreateSession (Guid companyId);
	}
}
