/*
 * Base controller whose Run does nothing unless a subclass overrides it.
 */
using Microsoft.Practices.Unity;

namespace Beldelin.PromotionalOffice.Common.UIExtensionSites
{
    public abstract class WorkItemController : IWorkItemController
    {
        public virtual void Run()
        {
        }
    }
}
