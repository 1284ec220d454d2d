/*
 * Enumerates seven update parameters; PMSColorId is 0 here but 3 in the insert enum.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_PMSColor_UpdateParameter
    {
        PMSColorId,
        Name,
        Value,
        Notice,
        Timestamp,
        NewPMSColorId,
        NewTimestamp
    }
}
