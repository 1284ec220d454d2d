/*
 * Internal keys for user settings. The values follow declaration order, except that
 * VLogCancelEmailAdress is pinned to 9.
 */
namespace Beldelin.PromotionalOffice.Library.Models.SettingsManagement
{
    internal enum UserSettingsEnum
    {
        Empty,
        DefaultLanguage,
        DefaultCountry,
        DebitorNumberBegin,
        DebitorNumberEnd,
        CreditorNumberBegin,
        CreditorNumberEnd,
        CompanyRights,
        /// <summary>
        /// Pinning this member to 9 skips 8, because CompanyRights is 7. Later members continue
        /// from 10 up to DeliveryNoteExportSelector at 19.
        /// </summary>
        VLogCancelEmailAdress = 9,
        VLogSendingEmailOnCancelDeliveryNote,
        VLogCancelEmailContent,
        VLogImportDirectory,
        VLogExportDirectory,
        PasswordLength,
        PasswordCharsOdd,
        PasswordCharsEven,
        PasswordCharsLast,
        VLogDirectExportPredefine,
        DeliveryNoteExportSelector,
    }
}
