/*
 * Tests the text data: text blocks with translations per language, the older text block object
 * written on an explicit connection, the predefined text list, and a customer's notice and
 * warning. Each test signs in and marks its rows with a unique value, then saves, reloads and
 * compares, and deletes the rows where the API allows. Saves replace the local reference with the
 * returned object, which carries the stored state; the two tests that save one loaded block again
 * depend on that.
 */
using System;
using System.Globalization;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.NoticeManagment;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.PreDefindText;
using Beldelin.PromotionalOffice.Library.Models.Textbausteine;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Misc
{
    // Text blocks with their translations (TextBlockEdit, TextBlockList), the older text block
    // (TextBaustein) and the predefined texts.
    public class TextTests
    {
        private static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        // A new block starts with a translation in the UI language: a German client's here.
        private static TextBlockEdit NewGermanTextBlock()
        {
            // The current culture is kept so it can be restored.
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                return TextBlockEdit.CreateNew();
            }
            finally
            {
                // The finally block restores the culture even when CreateNew throws, so later code
                // does not run as German.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TextBlockIsSavedWithItsTranslationsLoadedChangedAndDeleted()
        {
            ClientStart.SignIn();
            string tag = Unique("TB");
            var block = NewGermanTextBlock();
            // A new block is invalid until it has a tag.
            Assert.False(block.IsValid);
            block.TextBlockTag = tag;
            block.Description = "greeting";
            // Translations[0] is the German translation that the new block starts with.
            block.Translations[0].Value = "Hallo";
            block.AddTranslation(Language.English, "Hello");
            block = block.Save();

            var loaded = TextBlockEdit.Load(block.TextBlockId);
            Assert.Equal(tag, loaded.TextBlockTag);
            Assert.Equal("Hello", loaded.Translations[Language.English].Value);
            // Exactly the German and the English translation were stored.
            Assert.Equal(2, loaded.Translations.Count);
            Assert.Contains(TextBlockList.GetList(), i => i.TextBlockId == block.TextBlockId && i.TextBlockTag == tag);

            loaded.Description = "greeting 2";
            // The indexer by Language finds the English translation.
            loaded.Translations[Language.English].Value = "Hi";
            loaded = loaded.Save();
            // The row version came back with the update, so a second save is not stale.
            loaded.Description = "greeting 3";
            loaded.Save();
            var changed = TextBlockEdit.Load(block.TextBlockId);
            Assert.Equal("greeting 3", changed.Description);
            Assert.Equal("Hi", changed.Translations[Language.English].Value);

            // After Delete the block is gone from the list.
            TextBlockEdit.Delete(changed);
            Assert.DoesNotContain(TextBlockList.GetList(), i => i.TextBlockId == block.TextBlockId);
        }

        [Fact]
        public void OldTextBlockIsInsertedOnItsConnection()
        {
            ClientStart.SignIn();
            string tag = Unique("TBOLD");
            var block = TextBaustein.CreateTextBaustein();
            // A new old-style block has a negative id until it is stored.
            Assert.True(block.TextBlockId < 0);
            Assert.False(block.IsValid);
            block.TextblockTag = tag;
            using (var manager = Database.GetConnectionManager())
                block.Update(manager.Connection);
            // After the insert the object is no longer new.
            Assert.False(block.IsNew);
            Assert.Contains(TextBlockList.GetList(), i => i.TextBlockTag == tag);
        }

        [Fact]
        public void PredefinedTextIsAddedChangedAndRemoved()
        {
            ClientStart.SignIn();
            string text = Unique("PT");
            var list = PreDefindTextList.GetList();
            var item = (PreDefindText)((System.ComponentModel.IBindingList)list).AddNew();
            item.PredefinedTextShow = text;
            item.PredifinedTextEK = 1.5m;
            item.PredifinedTextVK = 2.25m;
            // Save returns the saved list, so the reference is replaced before the next step.
            list = list.Save();

            list = PreDefindTextList.GetList();
            var saved = list.Single(i => i.PredefinedTextShow == text);
            Assert.Equal(2.25m, saved.PredifinedTextVK);
            // GetStringArray lists the shown text of each predefined text.
            Assert.Contains(text, list.GetStringArray());
            saved.PredifinedTextEK = 1.75m;
            // Two saves in a row on the returned list, each changing one field; both values must
            // survive the reload.
            list = list.Save();
            list.Single(i => i.PredefinedTextShow == text).PredifinedTextVK = 3m;
            list = list.Save();
            list = PreDefindTextList.GetList();
            Assert.Equal(1.75m, list.Single(i => i.PredefinedTextShow == text).PredifinedTextEK);
            Assert.Equal(3m, list.Single(i => i.PredefinedTextShow == text).PredifinedTextVK);

            // Removing the item and saving deletes the stored row.
            list.Remove(list.Single(i => i.PredefinedTextShow == text));
            list.Save();
            Assert.DoesNotContain(text, PreDefindTextList.GetList().GetStringArray());
        }

        [Fact]
        public void CustomersNoticeAndWarningAreUpdatedAndAnUnknownRecordGivesNone()
        {
            ClientStart.SignIn();
            var customer = Customer.NewCustomer();
            customer.Name = Unique("Noticed ");
            customer = customer.Save();

            var notice = NoticeInfo.GetNotice(customer.CustomerId, PrimaryReferenceType.Customer);
            notice.Notice = "call before delivery";
            notice.Warning = "pays late";
            // Notice and warning are written together in one update.
            NoticeInfo.UpdateNotice(notice);
            var loaded = NoticeInfo.GetNotice(customer.CustomerId, PrimaryReferenceType.Customer);
            Assert.Equal("call before delivery", loaded.CustomerNotice);
            Assert.Equal("pays late", loaded.CustomerWarning);
            // The notice reads the same through Notice and through CustomerNotice.
            Assert.Equal("call before delivery", loaded.Notice);

            // An unknown id gives null.
            Assert.Null(NoticeInfo.GetNotice(-1, PrimaryReferenceType.Customer));
            // A customer id paired with the article reference type also gives null.
            Assert.Null(NoticeInfo.GetNotice(customer.CustomerId, PrimaryReferenceType.Article));
        }

        [Fact]
        public void TextBlockSavedByAnotherUserSinceItWasLoadedIsRefused()
        {
            ClientStart.SignIn();
            var block = NewGermanTextBlock();
            block.TextBlockTag = Unique("TB");
            block.Description = "first";
            block.Translations[0].Value = "Hallo";
            block = block.Save();

            var mine = TextBlockEdit.Load(block.TextBlockId);
            // Two loads of the same stored state stand for two users.
            var theirs = TextBlockEdit.Load(block.TextBlockId);
            theirs.Description = "theirs";
            theirs.Save();

            mine.Description = "mine";
            mine.Translations[Language.German].Value = "Servus";
            // The stale save arrives as a DataPortalException whose BusinessException is a
            // DBConcurrencyException.
            var error = Assert.Throws<Csla.DataPortalException>(() => mine.Save());
            Assert.IsType<System.Data.DBConcurrencyException>(error.BusinessException);
            var stored = TextBlockEdit.Load(block.TextBlockId);
            Assert.Equal("theirs", stored.Description);
            // The failed save changed neither the description nor the German translation.
            Assert.Equal("Hallo", stored.Translations[Language.German].Value);
        }
    }
}
