using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Common.UIExtensionSites
{
    public interface IUIElementAdapterFactoryCatalog
    {
        IList<IUIElementAdapterFactory> Factories { get; }

        /// <summary>
        /// This Method returns the first Adapter which supports an IUIElement
        /// The Adapters will be checked in th Order, they are added to the Catalog
        /// </summary>
        IUIElementAdapterFactory GetFactory(object element);

        /// <summary>
        /// Registration order matters: GetFactory picks the first supporting factory, so register
        /// specific factories before general ones.
        /// </summary>
        void RegisterFactory(IUIElementAdapterFactory factory);
    }
}
