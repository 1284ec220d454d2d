using System;

namespace Beldelin.PromotionalOffice.Module.Security
{
    /// <summary>
    /// Checks the current user's rights by method name, or by an action id given as a Guid or a
    /// string.
    /// </summary>
    public interface IAuthorizationService
    {
        /// <summary>
        /// This method authorize the running method of the authorization service
        /// With this method you can use Proceed the necessary Authorisation
        /// </summary>
        void Authorized(string methodName, IProceed proceed);

        /// <summary>
        /// Checks if current user is allowed to execute provided actionId
        /// </summary>
        /// <param name="actionId">Action-Guid to execute</param>
        /// <returns>true if current user is allowed to execute; false is not</returns>
        bool IsAllowedToExecute(Guid actionId);

        /// <summary>
        /// Checks if current user is allowed to execute provided actionId
        /// </summary>
        /// <param name="actionId">Action-Guid to execute</param>
        /// <returns>true if current user is allowed to execute; false is not</returns>
        bool IsAllowedToExecute(string actionId);
    }

    /// <summary>
    /// Continuation passed to Authorized together with the method name.
    /// </summary>
    public interface IProceed
    {
        void Proceed();
    }
}
