/*
 * Declares a single constant, Date, whose underlying value is 0.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_RelayUpdateFromRelayFutureChangeParameter
    {
        Date,
    }
}
