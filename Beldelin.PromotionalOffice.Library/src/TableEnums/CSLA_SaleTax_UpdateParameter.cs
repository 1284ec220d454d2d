/*
 * Declares six constants numbered 0 to 5, starting with Timestamp and ending with NewSaleTaxId.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_SaleTax_UpdateParameter
    {
        Timestamp,
        SaleTaxId,
        Show,
        Percent,
        NewTimestamp,
        NewSaleTaxId,
    }
}
