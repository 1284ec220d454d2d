/*
 * Three quantity modes, RoundUp, RoundDown and Unique, numbered implicitly from 0.
 */
namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination
{
    public enum QuantityTypeEnum
    {
        RoundUp,
        RoundDown,
        Unique

    }
}
