namespace Beldelin.PromotionalOffice.Module
{
    /// <summary>
    /// The address list of a customer or supplier, as handed to modules.
    /// </summary>
    public interface IAddressList
    {
    }
}
