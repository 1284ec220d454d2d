/*
 * Holds all texts of one article and finds them by text type and language. When a requested pair
 * is missing, it creates and adds a blank text, so reading a text can change the list. Fetching
 * builds one ArticleText for each reader row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Csla;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable()]
    public class ArticleTextList : DisposableBusinessListBase<ArticleTextList, ArticleText>
    {
        private ArticleTextList()
        {
            AllowEdit = true;
            AllowNew = true;
            AllowRemove = true;
        }

        private void Child_Fetch(Csla.Data.SafeDataReader dr)
        {
            // Change events are off during the bulk load so bound controls are not notified once
            // per row, and they are switched back on afterwards.
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                Add(ArticleText.GetArticleText(dr));
            }
            RaiseListChangedEvents = true;
        }

        public IEnumerable<Language> AvailableLanguages
        {
            // Each language appears once, even when it has several text types.
            get { return Items.Select(c => c.LanguageId).Distinct(); }
        }

        internal static ArticleTextList NewArticleTextList()
        {
            return DataPortal.CreateChild<ArticleTextList>();
        }

        internal static ArticleTextList GetArticleTextList(Csla.Data.SafeDataReader dr)
        {
            return DataPortal.FetchChild<ArticleTextList>(dr);
        }

        public ArticleText Get(ArticleTextType type, Language language)
        {
            Guard.IsNotNull(language, "language");
            // The language is rebuilt from its two-letter name, and that rebuilt value is used
            // both for matching and for any text created below.
            var culture = (Language)language.Culture.TwoLetterISOLanguageName;
            foreach (var searchtext in Items)
            {
                if (searchtext.LanguageId.Equals(culture) && searchtext.ArticleLanguageTypeId.Equals(type))
                {
                    return searchtext;
                }
            }
            // With no match, a text with a null Value is created and added, so later lookups find
            // it.
            var newtext = ArticleText.NewArticleText(type, culture);
            Add(newtext);
            return newtext;
        }

        public string GetArticleText(ArticleTextType type, Language language)
        {
            // Returns null for a text that was just created here.
            return Get(type, language).Value;
        }

        public IEnumerable<ArticleText> GetByLanguage(Language language)
        {
            // Yields one text per ArticleTextType value, lazily, so missing texts are created only
            // as the sequence is enumerated.
            foreach (var item in Enum.GetValues(typeof(ArticleTextType)))
            {
                var textType = (ArticleTextType)item;
                yield return Get(textType, language);
            }
        }
    }
}
