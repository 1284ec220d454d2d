namespace Beldelin.Library.VisualElements.LayoutControl
{
    /// <summary>
    /// The layout control of the program's forms; PromoBaseForm.SaveTheThings hands each one on
    /// the form to the IPromoLayoutPersistenceManager.
    /// </summary>
    public class PromoLayoutControl : DevExpress.XtraLayout.LayoutControl
    {
    }
}
