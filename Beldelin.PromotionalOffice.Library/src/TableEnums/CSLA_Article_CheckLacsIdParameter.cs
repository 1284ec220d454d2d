/*
 * Parameters for checking a LacsId, paired with an IfTrue slot.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Article_CheckLacsIdParameter
    {
        LacsId,
        IfTrue
    }
}
