/*
 * Holds the per-language texts of an article as a CSLA editable child list of ArticleLanguage
 * items, and converts the list to and from a flat string. GetArticleLanguageList rebuilds the list
 * from such a string, and GetPositionLanguageString writes it back out, five fields per item
 * joined by "[;]". CreateNewList and FillEmptyList seed a list with items by text type through
 * AddNew, which creates each item in AddNewCore.
 */
using System;
using System.Text;
using Csla;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;

namespace Beldelin.PromotionalOffice.Library.Models
{
	/// <summary>
	/// ArticleLanguageList (editable child list).
	/// </summary>
    [Serializable]
	public class ArticleLanguageList : DisposableBusinessListBase<ArticleLanguageList, ArticleLanguage>
	{		

#region Constructor

        /// <summary>
        /// The constructor is internal, so code outside this assembly must create lists through the
        /// static factory methods.
        /// </summary>
        internal ArticleLanguageList() { }

#endregion

#region Methods

        internal static ArticleLanguageList GetArticleLanguageList(string indentLanguageString)
        {
            ArticleLanguageList instance = new ArticleLanguageList();
            // Change notifications are switched off while the items are added in bulk, and
            // switched back on before the list is returned.
            instance.RaiseListChangedEvents = false;
            // The 5 equals the number of fields per item that GetPositionLanguageString writes.
            ArrayList result = Helpers.StringHelper.GetArray(indentLanguageString, 5);
            foreach (ArrayList data in result)
            {
                instance.Add(ArticleLanguage.GetFromArrayList(data));
            }
            instance.RaiseListChangedEvents = true;
            return instance;
        }

        internal static ArticleLanguageList CreateNewList(PromotionalOffice.Common.Language languageId) 
        {
            ArticleLanguageList list = new ArticleLanguageList();

            // Seven items are added, one for each text type set below, all for the same language;
            // unlike the string load, this path leaves change notifications on.
            ArticleLanguage item = list.AddNew();
            item.ArticleTextType = ArticleTextType.ArticleDescription;
            item.LanguageId = languageId;

            item = list.AddNew();
            item.ArticleTextType = ArticleTextType.ArticleName;
            item.LanguageId = languageId;

            item = list.AddNew();
            item.ArticleTextType = ArticleTextType.IndentConfirmationText;
            item.LanguageId = languageId;

            item = list.AddNew();
            item.ArticleTextType = ArticleTextType.InternText;
            item.LanguageId = languageId;

            item = list.AddNew();
            item.ArticleTextType = ArticleTextType.PackingListInvoiceText;
            item.LanguageId = languageId;

            item = list.AddNew();
            item.ArticleTextType = ArticleTextType.SupplierText;
            item.LanguageId = languageId;

            item = list.AddNew();
            item.ArticleTextType = ArticleTextType.TenderPositionText;
            item.LanguageId = languageId;

            return list;
        }

        protected override object AddNewCore()
        {
            ArticleLanguage item = ArticleLanguage.NewArticleLanguage();
            this.Add(item);
            return item;
        }

        internal string GetPositionLanguageString()
        {
            StringBuilder ArticleLanguageString = new StringBuilder();            
            foreach (ArticleLanguage item in this)
            {
                // The separator is added only once something has been written, so the first item
                // has no leading "[;]" and an empty list yields an empty string; items are joined
                // by the same "[;]" as fields, so two items give ten fields in a row.
                if (ArticleLanguageString.ToString() != "")
                {
                    ArticleLanguageString.Append("[;]");
                }
                // HasChanged is written as 1 or 0 rather than True or False.
                ArticleLanguageString.AppendFormat("{0}[;]{1}[;]{2}[;]{3}[;]{4}",
                     new object[]
                               {
                                   item.Id,
                                   item.LanguageId,
                                   item.ArticleTextTypeId,
                                   item.Text,
                                   Convert.ToInt32(item.HasChanged)
                               });
            }
            return ArticleLanguageString.ToString();
        }

        public ArticleLanguage GetItemByType(ArticleTextType type)
        {
            // When no item has the type, the caller gets this fresh item, which is not added to
            // the list; if several items share a type, the first one wins.
            ArticleLanguage result = ArticleLanguage.NewArticleLanguage();
            foreach (ArticleLanguage al in this)
            {
                if (al.ArticleTextType == type)
                {
                    return al;
                }
            }
            return result;
        }

        public static void FillEmptyList(ArticleLanguageList list)
        {
            // A list that already holds any item is left unchanged; otherwise the loop casts 0
            // through 7 to ArticleTextType, adding eight items with no LanguageId set.
            if (list.Count == 0)
            {
                for (int i = 0; i < 8; i++)
                {
                    ArticleLanguage item = list.AddNew();
                    item.ArticleTextType = (ArticleTextType)i;                    
                }
            }
        }

        public void MarkAsOld()
        {
            foreach (var item in this)
            {
                item.MarkAsOld();
            }
        }

#endregion
	}
}
