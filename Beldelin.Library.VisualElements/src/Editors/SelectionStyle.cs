namespace Beldelin.Library.VisualElements.Editors
{
    /// <summary>
    /// Whether a MultiPromoLookUpEdit selects one value or edits a list of linked values.
    /// </summary>
    public enum SelectionStyle
    {
        SingleSelection,
        MultiSelection
    }
}
