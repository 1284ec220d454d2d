/*
 * Declares a delegate that takes a key and a value and returns nothing.
 */
namespace Beldelin.PromotionalOffice.Common.Mono.Options
{
    public delegate void OptionAction<TKey, TValue>(TKey key, TValue value);
}
