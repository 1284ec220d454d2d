/*
 * Looks up a single BeldelinPartner by exact PartnerName through the management session.
 */
using NHibernate.Criterion;

namespace Beldelin.PromotionalOffice.DataLayer.ManagementRepository
{
    /// <summary>
    /// Repository class for <see cref="BeldelinPartner"/> definition.
    /// </summary>
    public class PromotionalOfficePartnerRepository : ManagementRepository
    {
        public PromotionalOfficePartnerRepository(ManagementConnection managementConnection)
            : base(managementConnection)
        {
        }

        public BeldelinPartner GetPartnerByName(string userName)
        {
            // The userName argument is matched against PartnerName. No match gives null, and
            // duplicate names make UniqueResult throw.
            return ManagementConnection
                .Session
                .CreateCriteria<BeldelinPartner>()
                .Add(Restrictions.Eq("PartnerName", userName))
                .UniqueResult<BeldelinPartner>()
                ;
        }
    }
}
