/*
 * Seven positional members, from TenderPMSColorId at 0 to TIMESTAMP at 6.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum TenderPMSColorColumns
    {
        TenderPMSColorId,

        TenderId,

        PMSColorId,

        Name,

        Value,

        Notice,

        TIMESTAMP,
    }
}
