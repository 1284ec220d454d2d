/*
 * Enumerates five insert parameters, from Name at 0 to Timestamp at 4.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_PMSColor_InsertParameter
    {
        Name,
        Value,
        Notice,
        PMSColorId,
        Timestamp
    }
}
