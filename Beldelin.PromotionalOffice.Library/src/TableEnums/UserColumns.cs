/*
 * Numbers 28 names from 0 to 27 in declaration order, with UserId at 0 and SelfDefined5 at 27.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum UserColumns
    {
        UserId,

        LoginName,

        Password,

        IsAgent,

        LastName,

        FirstName,

        ShortName,

        TurnoverTarget,

        PremiumAllowed,

        PremiumRate,

        UpdateTime,

        IsBase,

        BaseId,

        LoginAllowed,

        LastLogin,

        EmailAddress,

        EmailValidationCode,

        EmailAddressValidated,

        Language,

        TIMESTAMP,

        IsSystemAccount,

        /// <summary>
        /// fax and tel are lowercase identifiers, and ToString() returns them that way, unlike the
        /// Pascal-cased members around them.
        /// </summary>
        fax,

        tel,

        SelfDefined1,

        SelfDefined2,

        SelfDefined3,

        SelfDefined4,

        SelfDefined5,
    }
}
