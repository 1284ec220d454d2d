/*
 * Enumerates the invoice update parameters from InvoiceId at 0 to NewTimestamp at 19. Timestamp
 * (1) and NewTimestamp (19) are separate members, and Enum.Parse without ignoreCase matches
 * hasBeenPrinted only in that casing.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CSLA_Invoice_UpdateParameter
    {
        InvoiceId,
        Timestamp,
        hasBeenPrinted,
        stornoInvoiceId,
        PostCity,
        CustomerName,
        CustomerNameAffex,
        PostCountryId,
        ContactPersonFirstName,
        ContactPersonLastName,
        PostPostCode,
        Salutation,
        PostStreet,
        PostStreetNumber,
        ContactPersonAlternativeSalutation,
        ContactPersonGender,
        ContactPersonLanguageId,
        EMailContactDetailId,
        EMailValue,
        NewTimestamp
    }
}
