/*
 * Four members, from BranchId at 0 to DiscountId at 3, named after
 * StoredProcedures._CustomerListView_GetPreviewForReplace with the suffix Parameter.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum _CustomerListView_GetPreviewForReplaceParameter
    {
        BranchId,

        SignId,

        UserId,

        DiscountId,
    }
}
