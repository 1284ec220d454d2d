namespace Beldelin.PromotionalOffice.Common.UIExtensionSites
{
    /// <summary>
    /// Creates adapters for UI elements; Supports reports whether this factory can handle an
    /// element.
    /// </summary>
    public interface IUIElementAdapterFactory
    {
        /// <summary>
        /// returns an adapter for the given uiElement
        /// </summary>
        /// <param name="uiElement">an <see cref="IUIElement"/> containing information about the control to add</param>
        IUIElementAdapter GetAdapter(object uiElement);

        /// <summary>
        /// checks if this adapter Supports the DataType of an IUIElement
        /// </summary>
        bool Supports(object uiElement);
    }
}
