/*
 * Lists two members: NewPositionId at 0, which is also the default, and NewTimestamp at 1.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Position_InsertParameter
    {
        NewPositionId,
        NewTimestamp
    }
}
