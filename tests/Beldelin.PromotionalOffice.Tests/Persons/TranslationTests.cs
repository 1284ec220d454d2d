/*
 * Saves a delivery term with a German description and one English text in its Texts collection. It
 * then checks that the English text is returned both from the reloaded term and from the English
 * list, while the French list, with no text of its own, gives the term's own description.
 */
using System.ComponentModel;
using System.Globalization;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Persons
{
    // A delivery term's translation is saved with it and listed in its language; other
    // languages fall back to the delivery term's own text.
    public class TranslationTests
    {
        [Fact]
        public void DeliveryTermIsListedInTheTranslationOfTheLanguageAsked()
        {
            ClientStart.SignIn();
            var deliveryTerm = DeliveryTermEdit.CreateNew();
            deliveryTerm.Show = CustomerTests.UniqueName("S").Substring(2, 8);
            deliveryTerm.Description = "frei Haus";
            // The text is created through IBindingList.AddNew on the term's Texts, so it is part
            // of the term and is saved with it.
            var text = (DeliveryTermText)((IBindingList)deliveryTerm.Texts).AddNew();
            text.Language = Language.GetLanguage("en");
            text.Show = "FH";
            text.Description = "free house";
            deliveryTerm = deliveryTerm.Save();

            Assert.Equal("free house", DeliveryTermEdit.GetById(deliveryTerm.DeliveryTermId).Texts.GetText(Language.GetLanguage("en")).Description);
            Assert.Equal("free house", DeliveryTermList.GetList(Language.GetLanguage("en")).GetItem(deliveryTerm.DeliveryTermId).Description);
            Assert.Equal("frei Haus", DeliveryTermList.GetList(Language.GetLanguage("fr")).GetItem(deliveryTerm.DeliveryTermId).Description);
        }
    }
}
