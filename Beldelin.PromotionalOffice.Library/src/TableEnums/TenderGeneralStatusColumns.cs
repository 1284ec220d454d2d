/*
 * Two members: TenderGeneralStatusId is 0, which is also the default value, and Name is 1.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum TenderGeneralStatusColumns
    {
        TenderGeneralStatusId,

        Name
    }
}
