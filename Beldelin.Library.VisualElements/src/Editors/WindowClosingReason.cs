namespace Beldelin.Library.VisualElements.Editors
{
    /// <summary>
    /// How a dialog was closed: its changes kept (Submit) or thrown away (Cancel).
    /// </summary>
    public enum WindowClosingReason
    {
        Cancel,
        Submit
    }
}
