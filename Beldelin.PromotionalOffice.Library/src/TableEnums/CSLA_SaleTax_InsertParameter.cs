/*
 * Declares four constants numbered 0 to 3, from Show to NewSaleTaxId.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_SaleTax_InsertParameter
    {
        Show,
        Percent,
        NewTimestamp,
        NewSaleTaxId,
    }
}
