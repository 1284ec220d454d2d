/*
 * Session context that carries a company id and accepts the session it belongs to.
 */
using System;

namespace Beldelin.PromotionalOffice.DataLayer
{
	public interface IDataStoreSessionContext
	{
		Guid CompanyId { get; }

		void SetConnection(IDataStoreSession dataStoreSession);
	}
}
