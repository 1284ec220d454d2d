/*
 * Declares four constants numbered 0 to 3, from TenderId to NewTenderToChangeIndentId.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_TenderToChangeIndent_InsertParameter
    {
        TenderId,
        IndentId,
        Notice,
        NewTenderToChangeIndentId,
    }
}
