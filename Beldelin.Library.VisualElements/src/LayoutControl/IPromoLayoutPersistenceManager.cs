namespace Beldelin.Library.VisualElements.LayoutControl
{
    /// <summary>
    /// Stores the layout of a PromoLayoutControl; the program registers it with POServiceProvider.
    /// </summary>
    public interface IPromoLayoutPersistenceManager
    {
        void SaveLayoutControl(PromoLayoutControl layoutControl);
    }
}
