using DevExpress.XtraLayout;

namespace Beldelin.Library.VisualElements.LayoutControl
{
    /// <summary>
    /// An item of a PromoLayoutControl that holds one control.
    /// </summary>
    public class PromoLayoutControlItem : LayoutControlItem
    {
    }
}
