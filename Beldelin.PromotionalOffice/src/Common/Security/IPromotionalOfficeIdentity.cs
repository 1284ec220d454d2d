/*
 * Extends the standard IIdentity with the user's account data: id, login and personal names,
 * language, company id, name and rights, database identifier, and flags for system and agent
 * accounts.
 */
using System;
using System.Security.Principal;
using Beldelin.PromotionalOffice.Common.RightsManagement;

namespace Beldelin.PromotionalOffice.Common.Security
{
    public interface IPromotionalOfficeIdentity : IIdentity
    {
        long Id { get; }
        string FirstName { get; }
        string LastName { get; }
        Language Language { get; }
        CompanyRights CompanyRights { get; }
        int CompanyId { get; }
        Guid DatabaseIdentifier { get; }
        bool IsSystemAccount { get; }
        string LoginName { get; }
        string CompanyName { get; }
        bool IsAgent { get; }
    }
}
