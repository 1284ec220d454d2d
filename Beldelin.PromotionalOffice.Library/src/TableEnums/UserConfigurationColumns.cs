/*
 * Three members numbered by position: UserId is 0, ConfigurationKeyId is 1 and ConfigurationValue
 * is 2.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum UserConfigurationColumns
    {
        UserId,

        ConfigurationKeyId,

        ConfigurationValue,
    }
}
