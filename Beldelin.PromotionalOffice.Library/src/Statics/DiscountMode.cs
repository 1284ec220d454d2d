/*
 * A discount expressed either as a percentage or as a currency amount. Percent is 0.
 */
namespace Beldelin.PromotionalOffice.Library.Statics
{
    public enum DiscountMode
    {
        Percent,
        Currency
    }
}
