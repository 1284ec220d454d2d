namespace Beldelin.Library.VisualElements.Editors
{
    /// <summary>
    /// The button of a MultiPromoLookUpEdit that was clicked: assign links or create a new entry.
    /// </summary>
    public enum EditingMode
    {
        EditLinks,
        CreateNew
    }
}
