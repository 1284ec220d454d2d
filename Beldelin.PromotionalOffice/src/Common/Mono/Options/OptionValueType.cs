/*
 * Lists whether an option takes no value, an optional value or a required value.
 */
namespace Beldelin.PromotionalOffice.Common.Mono.Options
{
    public enum OptionValueType
    {
        None,
        Optional,
        Required
    }
}
