using System.Security.Principal;

namespace Beldelin.PromotionalOffice.Common.Client
{
    /// <summary>
    /// Gives client code the principal of the user logged on to the application.
    /// </summary>
    public interface IPromotionalOfficeClientContext
    {
        /// <summary>
        /// Gets the principal/identity of the user currently logged on to the application.
        /// </summary>
        IPrincipal CurrentIdentity { get; }
    }
}
