/*
 * Seven members valued 0 to 6 by position, with TimeReservationId first and TIMESTAMP last.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum TimeReservationColumns
    {
        TimeReservationId,

        CustomerId,

        Name,

        TimeStart,

        TimeEnd,

        UpdateTime,

        TIMESTAMP,
    }
}
