using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Common.UIExtensionSites
{
    /// <summary>
    /// The extension sites of a work item, by site name (see UIExtensionSiteNames).
    /// </summary>
    public class UIExtensionSiteCollection : Dictionary<string, IUIElementAdapter>
    {
        private readonly WorkItem _owner;

        public UIExtensionSiteCollection(WorkItem owner)
        {
            _owner = owner;
        }

        public WorkItem Owner
        {
            get { return _owner; }
        }
    }
}
