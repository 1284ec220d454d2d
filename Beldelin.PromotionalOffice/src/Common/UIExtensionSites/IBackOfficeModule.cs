namespace Beldelin.PromotionalOffice.Common.UIExtensionSites
{
    /// <summary>
    /// Module Interface to access the BackOffice
    /// </summary>
    public interface IBackOfficeModule : IModule
    {
        /// <summary>
        /// Show Backoffice Dialog for selected Customer
        /// </summary>
        /// <param name="customerId">customer ID</param>
        /// <param name="parent">Parent form object</param>
        void ShowBackOfficeDialogForCustomer(long customerId, object parent);
    }
}
