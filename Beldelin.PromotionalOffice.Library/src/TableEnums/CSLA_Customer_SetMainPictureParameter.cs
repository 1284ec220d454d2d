/*
 * Parameters for setting a customer's main picture by PictureId.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Customer_SetMainPictureParameter
    {
        CustomerId,
        PictureId
    }
}
