/*
 * Enumerates four create parameters, from Show at 0 to PrintGroupId at 3.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_PrintGroup_CreateNewParameter
    {
        Show,
        Description,
        Timestamp,
        PrintGroupId
    }
}
