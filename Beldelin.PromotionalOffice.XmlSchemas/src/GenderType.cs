/*
 * Gender values for address data; Male is 0, so it is the default.
 */
namespace Beldelin.PromotionalOffice.XmlSchemas
{
    [System.Serializable()]
    public enum GenderType {
        Male,
        Female,
    }
}
