namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    /// <summary>
    /// Interface <see cref="ISupplier"/> ist ein generischer Lieferant. Er enh?lt alle f?r Berechnungen im XML relevanten Informationen
    /// </summary>
    public interface ISupplier
    {
        /// <summary>
        /// Currency the supplier's prices are given in.
        /// </summary>
        long SupplierId { get; }
        string Name { get; }
        string NameAffex { get; }
        long CurrencyId { get; }
    }
}
