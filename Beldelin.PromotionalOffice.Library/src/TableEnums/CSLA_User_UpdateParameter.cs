/*
 * Declares fifteen constants numbered 0 to 14. UserId and Timestamp lead here, so LoginName is 2
 * rather than 0 as in the insert enum.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_User_UpdateParameter
    {
        UserId,
        Timestamp,
        LoginName,
        Password,
        IsAgent,
        LastName,
        FirstName,
        ShortName,
        TurnoverTarget,
        PremiumAllowed,
        PremiumRate,
        EmailAddress,
        LanguageId,
        NewTimestamp,
        NewUserId,
    }
}
