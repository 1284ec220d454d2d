/*
 * Declares two constants, TenderCategoriesId valued 0 and Timestamp valued 1.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_TenderCategories_DeleteParameter
    {
        TenderCategoriesId,
        Timestamp,
    }
}
