/*
 * Outcome of a client action that carries only a flag saying whether a refresh is needed.
 */
namespace Beldelin.PromotionalOffice.Module.CustomerInfo
{
    public class ClientActionResult
    {
        public bool NeedRefresh { get; set; }
    }
}
