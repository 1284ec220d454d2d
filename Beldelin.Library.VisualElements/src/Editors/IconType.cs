namespace Beldelin.Library.VisualElements.Editors
{
    /// <summary>
    /// Image shown on a PromoSimpleButton. NoImage is the same as None: the button shows no image.
    /// </summary>
    public enum IconType
    {
        None,
        NoImage = None
    }
}
