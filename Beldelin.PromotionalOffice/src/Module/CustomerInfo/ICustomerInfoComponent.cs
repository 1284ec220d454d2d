/*
 * Attaches the component to a form object through Register and detaches it through Unregister.
 */
namespace Beldelin.PromotionalOffice.Module.CustomerInfo
{
    public interface ICustomerInfoComponent
    {
        void Register(object form);
        void Unregister();
    }
}
