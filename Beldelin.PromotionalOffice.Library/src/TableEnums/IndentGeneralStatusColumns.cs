/*
 * Declares four constants numbered 0 to 3, from IndentGeneralStatusId to Name.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum IndentGeneralStatusColumns
    {
        IndentGeneralStatusId,
        ForerunnerId,
        SuccessorId,
        Name,
    }
}
