/*
 * Extends the application identity with a partner's numeric id and GUID.
 */
using System;

namespace Beldelin.PromotionalOffice.Common.Security
{
    public interface IBeldelinPartnerIdentity : IPromotionalOfficeIdentity
    {
        long PartnerId { get; }
        Guid PartnerUid { get; }
    }
}
