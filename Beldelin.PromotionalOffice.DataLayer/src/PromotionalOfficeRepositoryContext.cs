/*
 * Holds one company Guid, fixed at construction and exposed read-only as CompanyId, for repository
 * calls to carry.
 */
using System;

namespace Beldelin.PromotionalOffice.DataLayer
{
    /// <summary>
    /// Kontext, innerhalb dessen jeder Repository-Zugriff stattfindet.
    /// </summary>
    public class PromotionalOfficeRepositoryContext
    {
        private readonly Guid _databaseId;

        public PromotionalOfficeRepositoryContext(Guid companyId)
        {
            _databaseId = companyId;
        }

        public Guid CompanyId
        {
            get { return _databaseId; }
        }
    }
}
