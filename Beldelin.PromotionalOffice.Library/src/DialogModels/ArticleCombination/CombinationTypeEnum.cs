/*
 * Three combination modes with implicit underlying values 0, 1 and 2.
 */
namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination
{
    public enum CombinationTypeEnum
    {
        AddEach,
        SelectOne,
        Multiselect
    }
}
