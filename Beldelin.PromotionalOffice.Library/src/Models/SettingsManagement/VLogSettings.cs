/*
 * Exposes the current user's VLog delivery-note settings as one editable object. DataPortal_Fetch
 * reads each value from UserSettings for the signed-in user and converts it to the property's
 * type. DataPortal_Update fetches a fresh UserSettings, copies every property back as a string and
 * saves it. A key without a stored row fails the fetch with ConfigurationErrorsException, except
 * the export selector, which falls back to VLog. LoadSettings is the entry point.
 */
#region

using System;
using System.Configuration;
using Csla;
using Beldelin.PromotionalOffice.Common.Security;

#endregion

namespace Beldelin.PromotionalOffice.Library.Models.SettingsManagement
{
    [Serializable]
    public class VLogSettings : DisposableBusinessBase<VLogSettings>
    {

        #region Fields
        internal static readonly PropertyInfo<string> CancelEmailAdressProperty = RegisterProperty(p => p.CancelEmailAdress);

        public string CancelEmailAdress
        {
            get { return GetProperty(CancelEmailAdressProperty); }
            set { SetProperty(CancelEmailAdressProperty, value); }
        }

        internal static readonly PropertyInfo<AlwayNeverAsk> SendingEmailOnCancelDeliveryNoteProperty = RegisterProperty(p => p.SendingEmailOnCancelDeliveryNote);

        public AlwayNeverAsk SendingEmailOnCancelDeliveryNote
        {
            get { return GetProperty(SendingEmailOnCancelDeliveryNoteProperty); }
            set { SetProperty(SendingEmailOnCancelDeliveryNoteProperty, value); }
        }

        internal static readonly PropertyInfo<DeliveryNoteExportSelector> ExportSelectorProperty = RegisterProperty(p => p.ExportSelector);

        public DeliveryNoteExportSelector ExportSelector
        {
            get { return GetProperty(ExportSelectorProperty); }
            set { SetProperty(ExportSelectorProperty, value); }
        }

        internal static readonly PropertyInfo<string> CancelEmailContentProperty = RegisterProperty(p => p.CancelEmailContent);

        public string CancelEmailContent
        {
            get { return GetProperty(CancelEmailContentProperty); }
            set { SetProperty(CancelEmailContentProperty, value); }
        }

        internal static readonly PropertyInfo<string> VLogImportDirectoryProperty = RegisterProperty(p => p.VLogImportDirectory);

        public string VLogImportDirectory
        {
            get { return GetProperty(VLogImportDirectoryProperty); }
            set { SetProperty(VLogImportDirectoryProperty, value); }
        }

        internal static readonly PropertyInfo<string> VLogExportDirectoryProperty = RegisterProperty(p => p.VLogExportDirectory);

        public string VLogExportDirectory
        {
            get { return GetProperty(VLogExportDirectoryProperty); }
            set { SetProperty(VLogExportDirectoryProperty, value); }
        }

        public string CancelEmailContentForMailTo
        {
            // Only exact Environment.NewLine sequences become %0A, the encoded line feed used in a
            // mailto body. On Windows, "Hi\r\nBye" becomes "Hi%0ABye", while a bare "\n" is left
            // as it is.
            get { return CancelEmailContent.Replace(Environment.NewLine, "%0A"); }
        }

        internal static readonly PropertyInfo<bool> VLogDirectExportPredefineProperty = RegisterProperty(p => p.VLogDirectExportPredefine);

        public bool VLogDirectExportPredefine
        {
            get { return GetProperty(VLogDirectExportPredefineProperty); }
            set { SetProperty(VLogDirectExportPredefineProperty, value); }
        }
        #endregion

        private void DataPortal_Fetch()
        {
            // Settings are always loaded for the user of the current
            // PromotionalOfficePrincipalBase.
            var settings = UserSettings.GetSettings(PromotionalOfficePrincipalBase.User.Id);
            LoadProperty(CancelEmailAdressProperty, settings.GetSettingsValue(UserSettingsEnum.VLogCancelEmailAdress));
            // Enum.Parse accepts a member name or a numeric string. Text that matches neither
            // throws ArgumentException, which is not caught here.
            LoadProperty(SendingEmailOnCancelDeliveryNoteProperty,(AlwayNeverAsk)Enum.Parse(typeof(AlwayNeverAsk), settings.GetSettingsValue(UserSettingsEnum.VLogSendingEmailOnCancelDeliveryNote)));
            try
            {
                // Only a missing key is caught. A stored value that does not parse still throws.
                LoadProperty(ExportSelectorProperty, (DeliveryNoteExportSelector)Enum.Parse(typeof(DeliveryNoteExportSelector), settings.GetSettingsValue(UserSettingsEnum.DeliveryNoteExportSelector)));
            }
            catch (ConfigurationErrorsException) // APP-861
            {
                LoadProperty(ExportSelectorProperty, DeliveryNoteExportSelector.VLog);
            }
            LoadProperty(CancelEmailContentProperty, settings.GetSettingsValue(UserSettingsEnum.VLogCancelEmailContent));
            LoadProperty(VLogImportDirectoryProperty, settings.GetSettingsValue(UserSettingsEnum.VLogImportDirectory));
            LoadProperty(VLogExportDirectoryProperty, settings.GetSettingsValue(UserSettingsEnum.VLogExportDirectory));
            // LoadPropertyConvert turns the stored string into a bool, for example "True" into
            // true.
            LoadPropertyConvert(VLogDirectExportPredefineProperty, settings.GetSettingsValue(UserSettingsEnum.VLogDirectExportPredefine));

        }

        protected override void DataPortal_Update()
        {
            // A fresh copy is loaded here, so the save compares against the values currently
            // stored rather than those read at fetch time.
            var settings = UserSettings.GetSettings(PromotionalOfficePrincipalBase.User.Id);
            settings.SetSettingsValue(UserSettingsEnum.VLogCancelEmailAdress, ReadProperty(CancelEmailAdressProperty));
            // Enum ToString writes the member name, which Enum.Parse in the fetch reads back.
            settings.SetSettingsValue(UserSettingsEnum.VLogSendingEmailOnCancelDeliveryNote, ReadProperty(SendingEmailOnCancelDeliveryNoteProperty).ToString());
            // Skipped if the user has no row for this key, as fetch falls back to VLog for
            // the same case.
            try
            {
                settings.SetSettingsValue(UserSettingsEnum.DeliveryNoteExportSelector, ReadProperty(ExportSelectorProperty).ToString());
            }
            catch (ConfigurationErrorsException) // APP-861
            {
            }
            settings.SetSettingsValue(UserSettingsEnum.VLogCancelEmailContent, ReadProperty(CancelEmailContentProperty));
            settings.SetSettingsValue(UserSettingsEnum.VLogImportDirectory, ReadProperty(VLogImportDirectoryProperty));
            settings.SetSettingsValue(UserSettingsEnum.VLogExportDirectory, ReadProperty(VLogExportDirectoryProperty));
            // bool.ToString writes "True" or "False", which the fetch's conversion accepts.
            settings.SetSettingsValue(UserSettingsEnum.VLogDirectExportPredefine, ReadProperty(VLogDirectExportPredefineProperty).ToString());
            // Only keys whose values actually changed mark their items dirty. Saving then writes
            // each item's row through its UPDATE.
            settings.Save();
        }

        public static VLogSettings LoadSettings()
        {
            // This runs the parameterless DataPortal_Fetch, so no user id is passed in. The user
            // comes from the current principal.
            return DataPortal.Fetch<VLogSettings>();
        }
    }
}
