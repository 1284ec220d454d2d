/*
 * Enumerates six update parameters; MailingSignId is 0 here but 4 in the create enum.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_MailingSign_UpdateParameter
    {
        MailingSignId,
        Timestamp,
        Show,
        Description,
        NewTimestamp,
        NewMailingSignId
    }
}
