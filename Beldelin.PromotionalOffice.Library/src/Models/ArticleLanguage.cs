/*
 * Holds one article text in one language as a child business object, built either empty or from a
 * positional ArrayList row. Values read from a row are loaded without rule checks, and the object
 * is then marked old, so a freshly loaded text counts as unchanged. After that, a change of Text
 * through its setter runs a business rule that sets HasChanged to true. This is how edited texts
 * are told apart from loaded ones. Every instance is marked as a child, so it is saved through its
 * parent.
 */
using System;
using System.Collections;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Csla;
using Csla.Core;
using Csla.Rules;

namespace Beldelin.PromotionalOffice.Library.Models
{
    [Serializable]
    public class ArticleLanguage : DisposableBusinessBase<ArticleLanguage>
    {
        #region Properties

        /// <summary>
        /// ArticleLanguage-Id
        /// </summary>
        public long Id
        {
            get { return GetProperty(IdProperty); }
            set { SetProperty(IdProperty, value); }
        }

        /// <summary>
        /// Artikeltextart
        /// </summary>
        public ArticleTextType ArticleTextType {
            get { return GetProperty(ArticleTextTypeProperty); }
            set { SetProperty(ArticleTextTypeProperty, value); }
        }

        /// <summary>
        /// ArticleText-Text
        /// </summary>
        public string Text {
            get { return GetProperty(TextProperty); }
            set { SetProperty(TextProperty, value); }
        }

        /// <summary>
        /// Gibt an ob der Text der ArticleTextSprache geändert wurde;
        /// </summary>
        public bool HasChanged
        {
            get { return GetProperty(HasChangedProperty); }
            set { SetProperty(HasChangedProperty, value); }
        }

        #endregion

        #region Contructors
        /// <summary>
        /// Both factories go through this constructor, so every instance is a child that is saved
        /// with its parent rather than on its own.
        /// </summary>
        private ArticleLanguage()
        {
            //require using of factory mehtods
            MarkAsChild();
        }
        #endregion

        #region Factories
        public static ArticleLanguage GetFromArrayList(ArrayList arrayList)
        {
            var articleLanguage = new ArticleLanguage();
            articleLanguage.FillDataFromArrayList(arrayList);
            return articleLanguage;
        }
  
        /// <summary>
        /// Reads the row by position: 0 is the id, 1 a language key passed to Language.GetLanguage,
        /// 2 the text type as an integer, 3 the text and 4 the changed flag as an integer. Inside
        /// BypassPropertyChecks the setters run no rules, so setting Text here does not force
        /// HasChanged. A flag value of 0 gives false and any other integer gives true.
        /// </summary>
        private void FillDataFromArrayList(ArrayList arrayList)
        {
            using (BypassPropertyChecks)
            {
                Id = Convert.ToInt64(arrayList[0]);
                ArticleTextType = (ArticleTextType)Convert.ToInt32(arrayList[2]);
                LoadProperty(LanguageProperty, Language.GetLanguage(Convert.ToString(arrayList[1])));
                Text = Convert.ToString(arrayList[3]);
                HasChanged = Convert.ToBoolean(Convert.ToInt32(arrayList[4]));
                // Marking the object old inside the same block leaves it neither new nor dirty, so
                // the values just loaded are not seen as pending edits.
                MarkOld();
            }
        }
        #endregion

        /// <summary>
        /// Exposes the text type as its underlying integer, the same number read from position 2 of
        /// the row.
        /// </summary>
        public int ArticleTextTypeId
        {
            get { return (int)ArticleTextType; }
        }

        #region Object Identity
        /// <summary>
        /// The Id serves as the identity value CSLA uses for this object.
        /// </summary>
        protected override object GetIdValue()
        {
            return Id;
        }
        #endregion

        #region Methods
        public static ArticleLanguage NewArticleLanguage()
        {
            return new ArticleLanguage();
        }

        #endregion

        #region Child Methods

        private void Child_Update()
        {
        }

        #endregion

        #region Rules

        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
            // Registers MarkAsChangedRule on Text, so any Text assignment made outside
            // BypassPropertyChecks sets HasChanged to true.
            BusinessRules.AddRule(new MarkAsChangedRule(TextProperty));
        }

        /// <summary>
        /// Public entry to MarkOld. Callers use it to declare the current values as saved, so the
        /// object stops reporting itself as dirty.
        /// </summary>
        public void MarkAsOld()
        {
            MarkOld();
        }

        #region CSLA Rules

        /// <summary>
        /// Rule with Text as its primary and only input property. Execute marks the target
        /// ArticleLanguage as changed and does nothing when the target is of another type.
        /// </summary>
        private class MarkAsChangedRule : Csla.Rules.BusinessRule
        {
            // Constructor
            public MarkAsChangedRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                // Declare trigger properties
                InputProperties = new System.Collections.Generic.List<IPropertyInfo> { PrimaryProperty };
            }

            // Logic
            protected override void Execute(RuleContext context)
            {
                var target = context.Target as ArticleLanguage;

                // If null reference passed
                if (target == null)
                    return;

                target.HasChanged = true;
            }
        }

        #endregion

        #endregion

        #region Property Infos

        private static readonly PropertyInfo<long> IdProperty =
            RegisterProperty<long>(c => c.Id);

        private static readonly PropertyInfo<ArticleTextType> ArticleTextTypeProperty =
            RegisterProperty<ArticleTextType>(c => c.ArticleTextType);

        private static readonly PropertyInfo<string> TextProperty =
             RegisterProperty<string>(c => c.Text);

        private static readonly PropertyInfo<bool> HasChangedProperty =
            RegisterProperty<bool>(c => c.HasChanged);

        /// <summary>
        /// The Language object is stored under a property registered for LanguageId.
        /// FillDataFromArrayList fills it with LoadProperty, so no rules or dirty tracking fire for
        /// it.
        /// </summary>
        private static readonly PropertyInfo<Language> LanguageProperty = RegisterProperty<Language>(c => c.LanguageId);
        public Language LanguageId
        {
            get { return GetProperty(LanguageProperty); }
            set { SetProperty(LanguageProperty, value); }
        }

        #endregion
    }
}
