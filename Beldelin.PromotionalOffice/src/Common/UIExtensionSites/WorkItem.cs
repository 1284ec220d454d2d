/*
 * Groups a work item's UI extension sites with a Unity container of its own, exposed as Services,
 * so each WorkItem has a separate container.
 */
using Microsoft.Practices.Unity;
using Beldelin.PromotionalOffice.Common.UIExtensionSites;

namespace Beldelin.PromotionalOffice.Common.UIExtensionSites
{
    /// <summary>
    /// A UI extension site
    /// </summary>
    public class WorkItem
    {
        private readonly UIExtensionSiteCollection _uiExtensionSiteCollection;
        private readonly IUnityContainer _container = new UnityContainer();

        public WorkItem()
        {
            // The collection receives this work item when it is created, tying each collection to
            // exactly one WorkItem.
            _uiExtensionSiteCollection = new UIExtensionSiteCollection(this);
        }

        /// <summary>
        /// Gets a collection of workspaces.
        /// </summary>
        public UIExtensionSiteCollection Workspaces
        {
            get { return _uiExtensionSiteCollection; }
        }

        public IUnityContainer Services
        {
            get { return _container; }
        }
    }
}
