/*
 * Tests that change settings through their business objects, save them, and load them again to
 * compare. The general setting test writes back the value it changed, and the viewer test removes
 * the item it added. The expected defaults, such as the default country and the company language,
 * come from the database the tests run on.
 */
using System;
using System.Linq;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Misc
{
    // General settings (POSettings over SettingsView and CSLA_Generalsettings_Update), the user's
    // VLog settings, the external file viewers and the user-defined fields of the position states.
    public class SettingsTests
    {
        [Fact]
        public void GeneralSettingIsSavedAndReadAgainAndAnUnknownOneIsRefused()
        {
            ClientStart.SignIn();
            var settings = POSettings.GetSettingObject(true);
            Assert.Equal(2, settings.GetSettingInt("DefaultValues", "DefaultCountry"));
            Assert.Equal("de", settings.GetLanugage("DefaultValues", "DefaultCompanyLanguage").Culture.TwoLetterISOLanguageName);
            // A setting without a value reads as a null date.
            Assert.Null(settings.GetSettingNullableDate("Limits", "MinimumDeliveryNoteDate"));
            // An unknown setting name throws SettingsNotFoundException instead of returning a
            // default.
            Assert.Throws<SettingsNotFoundException>(() => settings.GetSettingBool("DefaultValues", "NoSuchSetting"));

            var item = settings.GetItem("StartScreenSettings", "ArticleOfTheDay");
            // The old value is kept as a string so it can be written back exactly after the check.
            string before = item.SettingsValueString;
            // Stored as a long and read back through GetSettingLong from a newly loaded settings
            // object.
            item.SettingsValue = 4711L;
            settings.Save();
            Assert.Equal(4711L, POSettings.GetSettingObject(true).GetSettingLong("StartScreenSettings", "ArticleOfTheDay"));
            // The saved object took the new row version, so it saves again.
            settings.GetItem("StartScreenSettings", "ArticleOfTheDay").SettingsValueString = before;
            settings.Save();
            Assert.Equal(before, POSettings.GetSettingObject(true).GetSettingString("StartScreenSettings", "ArticleOfTheDay"));
        }

        [Fact]
        public void VLogSettingsOfTheUserAreSavedAndLoaded()
        {
            ClientStart.SignIn();
            var settings = VLogSettings.LoadSettings();
            Assert.Equal(AlwayNeverAsk.Ask, settings.SendingEmailOnCancelDeliveryNote);
            // The address is new on every run, so the reload can only show it if this save took
            // effect.
            string address = "vlog" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            settings.CancelEmailAdress = address;
            settings.VLogDirectExportPredefine = true;
            settings.Save();

            var loaded = VLogSettings.LoadSettings();
            Assert.Equal(address, loaded.CancelEmailAdress);
            Assert.True(loaded.VLogDirectExportPredefine);
            // With direct export predefined, the export selector is expected to read back as VLog.
            Assert.Equal(DeliveryNoteExportSelector.VLog, loaded.ExportSelector);
        }

        [Fact]
        public void ExternalFileViewerIsAddedOnlyWithAnAbsoluteFilePathAndRemovedAgain()
        {
            ClientStart.SignIn();
            string name = "viewer " + Guid.NewGuid().ToString("N");
            var list = ExternalFileViewerSettingsCollection.GetList();
            // AddNew is called through IBindingList, which creates the item and adds it to the
            // list.
            var item = (ExternalFileViewerSettingsItem)((System.ComponentModel.IBindingList)list).AddNew();
            item.Name = name;
            item.FilePath = "data\\list.csv";
            // A relative path is enough to make the whole list unsavable.
            Assert.False(list.IsSavable);
            item.FilePath = "C:\\data\\list.csv";
            item.HasHeaderLine = true;
            // Save returns the saved list, so the reference is replaced.
            list = list.Save();

            var saved = ExternalFileViewerSettingsCollection.GetList().Single(i => i.Name == name);
            Assert.True(saved.HasHeaderLine);
            // The new viewer is stored without a user.
            Assert.Null(saved.UserId);
            // The list is reloaded so the item is removed from stored state, not from the list
            // saved above.
            list = ExternalFileViewerSettingsCollection.GetList();
            list.Remove(list.Single(i => i.Name == name));
            list.Save();
            Assert.DoesNotContain(ExternalFileViewerSettingsCollection.GetList(), i => i.Name == name);
        }

        [Fact]
        public void CustomerDefinedFieldSettingIsUpdatedByName()
        {
            ClientStart.SignIn();
            const string field = "IndentStateOverviewCustomerDefinedField10";
            var list = IndentPositionStateCustomerDefinedFieldSettingCollection.GetList();
            // GetByName throws IndexOutOfRangeException for a name that is not in the list.
            Assert.Throws<IndexOutOfRangeException>(() => list.GetByName("NoSuchField"));
            string title = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
            list.GetByName(field).Title = title;
            list.GetByName(field).SettingsType = IndentPositionStateCustomerDefinedFieldSettingItem.SettingsTypeEnum.CheckBox;
            list.Save();

            var loaded = IndentPositionStateCustomerDefinedFieldSettingCollection.GetList().GetByName(field);
            // The Title set above comes back as DialogName.
            Assert.Equal(title, loaded.DialogName);
            Assert.Equal(IndentPositionStateCustomerDefinedFieldSettingItem.SettingsTypeEnum.CheckBox, loaded.SettingsType);
        }
    }
}
