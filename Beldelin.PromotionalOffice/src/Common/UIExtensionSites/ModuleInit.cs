using Microsoft.Practices.Unity;

namespace Beldelin.PromotionalOffice.Common.UIExtensionSites
{
    /// <summary>
    /// Represents the class with that the compolete module can be register to the extension sites.
    /// </summary>
    public abstract class ModuleInit : IModule
    {
        #region IModule Members

        /// <summary>
        /// Used to add the extension services to the parent.
        /// </summary>
        public virtual void AddServices()
        {
        }

        /// <summary>
        /// Used to add the extension views to the parent.
        /// </summary>
        public virtual void Load()
        {
        }

        #endregion
    }
}
