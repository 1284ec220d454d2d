namespace Beldelin.PromotionalOffice.Common.UIExtensionSites
{
    /// <summary>
    /// Adds UI elements to and removes them from one referenced control; Add returns an object.
    /// </summary>
    public interface IUIElementAdapter
    {
        /// <summary>
        /// adds a uiElement to the referenced control element
        /// </summary>
        /// <param name="uiElement">an <see cref="IUIElement"/> containing information about the control to add</param>
        object Add(object uiElement);

        /// <summary>
        /// removes a UI-Element specified by <paramref name="uiElement"/> from the presentation
        /// </summary>
        /// <param name="uiElement"> </param>
        void Remove(object uiElement);
    }
}
