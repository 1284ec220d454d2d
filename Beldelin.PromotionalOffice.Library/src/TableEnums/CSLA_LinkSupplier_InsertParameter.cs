/*
 * Enumerates eight insert parameters with the values 0 to 7; IsMain is 5 and NewLinkSupplierId is
 * 6.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_LinkSupplier_InsertParameter
    {
        SourceId,
        TargetId,
        PrimaryReferenceTypeId,
        ArticleNumber,
        Notice,
        IsMain,
        NewLinkSupplierId,
        NewTimestamp
    }
}
