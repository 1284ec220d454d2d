/*
 * Declares thirteen constants numbered 0 to 12, with LoginName first; Timestamp and UserId come
 * last, at 11 and 12.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_User_InsertParameter
    {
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
        Timestamp,
        UserId,
    }
}
