namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    /// <summary>
    /// A customer identified by its id.
    /// </summary>
    public interface ICustomer
    {
        long CustomerId { get; }
        string Name { get; }
    }
}
