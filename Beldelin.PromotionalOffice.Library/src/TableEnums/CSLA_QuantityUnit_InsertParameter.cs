/*
 * Lists three insert parameters: Show is 0, NewQuantityUnitId is 1 and NewTIMESTAMP is 2.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_QuantityUnit_InsertParameter
    {
        Show,
        NewQuantityUnitId,
        NewTIMESTAMP
    }
}
