/*
 * Enumerates five update parameters; PrintGroupId is 0 here but 3 in the create enum.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_PrintGroup_UpdateParameter
    {
        PrintGroupId,
        Timestamp,
        Show,
        Description,
        NewTimestamp
    }
}
