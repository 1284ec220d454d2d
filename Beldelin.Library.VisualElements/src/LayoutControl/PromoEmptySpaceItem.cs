using DevExpress.XtraLayout;

namespace Beldelin.Library.VisualElements.LayoutControl
{
    /// <summary>
    /// Empty space between the items of a PromoLayoutControl.
    /// </summary>
    public class PromoEmptySpaceItem : EmptySpaceItem
    {
    }
}
