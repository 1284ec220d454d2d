/*
 * Enumerates five create parameters, from Show at 0 to MailingSignId at 4.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_MailingSign_CreateNewParameter
    {
        Show,
        Description,
        PrimaryReferenceTypeId,
        Timestamp,
        MailingSignId
    }
}
