/*
 * Exposes the client context that holds the logged-on principal, and a call that starts user
 * administration.
 */
using Beldelin.PromotionalOffice.Common.Client;

namespace Beldelin.PromotionalOffice.Module.Administration
{
    public interface IAdministrationService
    {
        IPromotionalOfficeClientContext ClientContext { get; }

        void StartUserAdministration();
    }
}
