/*
 * Represents one link between an article and a webshop as a CSLA child object: the webshop, the
 * language used for export and an optional product group mapping. Child_Fetch, Child_Insert,
 * Child_Update and Child_DeleteSelf are the child data portal methods. The write methods are given
 * an open connection and the parent Article, whose ArticleId is part of the row key. DbWebshopId
 * keeps the webshop id under which the row is stored. Because of it, an update or delete can still
 * find the row after WebshopId has been changed in memory. Four business rules check the webshop
 * selection, duplicates within the parent collection, and the export language together with its
 * webshop text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Beldelin.PromotionalOffice.Common;
using Csla.Core;
using Csla.Rules;
using System.Data;

using Beldelin.PromotionalOffice.Common;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement.Queries;
using Beldelin.PromotionalOffice.Library.Security;
using Beldelin.PromotionalOffice.Module.Translator;
using Csla;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ArticleWebshopRelation : BusinessBase<ArticleWebshopRelation>
    {
        /// <summary>
        /// Instances are created only through the factory methods below, which go through the child
        /// data portal.
        /// </summary>
        private ArticleWebshopRelation()
        {

        }

        #region Overrides
        /// <summary>
        /// CSLA runs lower priorities first. With the default process-through priority of 0, an
        /// error from the priority-1 language rule stops the priority-2 text check from running.
        /// The two webshop rules, at priority 0, always run.
        /// </summary>
        protected override void AddBusinessRules()
        {
            BusinessRules.AddRule(new ValidWebshopSelectedRule(WebshopIdProperty));
            BusinessRules.AddRule(new NoDuplicationWebshopRule(WebshopIdProperty));
            BusinessRules.AddRule(new LanguageRequiredRule(ExportLanguageIdProperty) { Priority = 1 });
            BusinessRules.AddRule(new LocalizedTextAvailableRule(ExportLanguageIdProperty) { Priority = 2 });
        }

        /// <summary>
        /// Deletes by the id the row was last saved under, even if WebshopId has changed since
        /// then, because the key used here is DbWebshopId and not the current WebshopId.
        /// </summary>
        private void Child_DeleteSelf(SqlConnection con, Article parentArticle)
        {
            // This command has no CommandType set, so it runs as plain text. The same applies to
            // the insert and update below.
            using (var cmd = con.CreateCommand())
            {
                cmd.CommandText = "DELETE FROM [dbo].[Article_Webshop] WHERE ArticleId = @articleid and WebshopId = @webshopid";
                cmd.Parameters.Add("@articleid", SqlType.BigInt).Value = parentArticle.ArticleId;
                cmd.Parameters.Add("@webshopid", SqlType.Int).Value = DbWebshopId;
                cmd.ExecuteNonQuery();
            }
        }

        private void Child_Fetch(IDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                // Both ids get the stored value, so a freshly loaded relation points at its own
                // row. The reader's columns are expected in the order webshop id, name, language
                // code, mapping id.
                DbWebshopId = WebshopId = dr.GetInt32(0);
                WebshopName = dr.GetString(1);

                ExportLanguageId = Language.GetLanguage(dr.GetString(2));
                // The "as" cast gives null for a DBNull value. It would also give null for any
                // value that is not a boxed int, such as a bigint.
                ProductGroupMappingId = dr[3] as int?;
            }
        }

        private void Child_Insert(SqlConnection con, Article parentArticle)
        {
            using (var cmd = con.CreateCommand())
            {
                cmd.CommandText = "INSERT INTO [dbo].[Article_Webshop] ([ArticleId] ,[WebshopId], [Language], [ProductGroupMappingId])  VALUES (@articleid ,@webshopid, @languageId, @productGroupMappingId)";
                cmd.Parameters.Add("@articleid", SqlType.BigInt).Value = parentArticle.ArticleId;
                cmd.Parameters.Add("@webshopid", SqlType.Int).Value = WebshopId;
                cmd.Parameters.Add("@languageId", SqlType.VarChar, 15).Value = ExportLanguageId;
                // The cast to object lets both branches of the conditional share a type, and a
                // null mapping is written as SQL NULL.
                cmd.Parameters.Add("@productGroupMappingId", SqlType.Int).Value = (ProductGroupMappingId.HasValue) ? ProductGroupMappingId.Value : (object)DBNull.Value;
                cmd.ExecuteNonQuery();
                // From now on the stored key equals the current webshop, so a later update or
                // delete targets this row.
                DbWebshopId = WebshopId;
            }
        }

        private void Child_Update(SqlConnection con, Article parentArticle)
        {
            using (var cmd = con.CreateCommand())
            {
                // The row is found by the old key and given the new values. For example, a
                // relation moved from webshop 3 to 5 matches the row with WebshopId 3, writes 5,
                // and then DbWebshopId becomes 5.
                cmd.CommandText =
@"UPDATE [dbo].[Article_Webshop]
   SET [ArticleId] = @articleId
      ,[WebshopId] = @webshopId
      ,[Language] = @languageId
      ,[ProductGroupMappingId] = @productGroupMappingId
 WHERE ArticleId = @articleId AND WebshopId = @oldWebshopId";
                cmd.Parameters.Add("@articleId", SqlType.BigInt).Value = parentArticle.ArticleId;
                cmd.Parameters.Add("@webshopId", SqlType.Int).Value = WebshopId;
                cmd.Parameters.Add("@oldWebshopId", SqlType.Int).Value = DbWebshopId;
                
                cmd.Parameters.Add("@languageId", SqlType.VarChar, 15).Value = ExportLanguageId;
                cmd.Parameters.Add("@productGroupMappingId", SqlType.Int).Value = (ProductGroupMappingId.HasValue) ? ProductGroupMappingId.Value : (object)DBNull.Value;
                cmd.ExecuteNonQuery();
                DbWebshopId = WebshopId;
            }
        }
        #endregion

        #region Properties

        public static readonly PropertyInfo<int> WebshopIdProperty = RegisterProperty<int>(
            p => p.WebshopId);

        /// <summary>
        /// The stored row key. It stays 0 for a new relation until Child_Insert sets it.
        /// </summary>
        public static readonly PropertyInfo<int> DbWebshopIdProperty = RegisterProperty<int>(
            p => p.DbWebshopId);

        public static readonly PropertyInfo<Language> ExportLanguageIdProperty = RegisterProperty<Language>(
            p => p.ExportLanguageId);

        public static readonly PropertyInfo<string> WebshopNameProperty = RegisterProperty<string>(
            p => p.WebshopName);

        public static readonly PropertyInfo<int?> ProductGroupMappingIdProperty = RegisterProperty<int?>(
            p => p.ProductGroupMappingId);

        #endregion

        #region Factory

        /// <summary>
        /// With no criteria, CSLA's base Child_Create runs. WebshopId therefore starts at 0, which
        /// ValidWebshopSelectedRule reports until a webshop is chosen.
        /// </summary>
        public static ArticleWebshopRelation CreateNew()
        {
            return DataPortal.CreateChild<ArticleWebshopRelation>();
        }

        /// <summary>
        /// Copies the id and name of the looked-up webshop while property checks are bypassed.
        /// base.Child_Create runs after the bypass ends, so the business rules see the loaded
        /// values.
        /// </summary>
        private void Child_Create(SingleCriteria<ArticleWebshopRelation, int> criteria)
        {
            using (var bypassPropertyCheck = BypassPropertyChecks)
            {
                var webshop = Webshop.GetWebshop(criteria.Value);
                WebshopId = webshop.WebshopId;
                WebshopName = webshop.WebshopName;
            }

            base.Child_Create();
        }

        internal static ArticleWebshopRelation CreateNew(int webshopId)
        {
            return DataPortal.CreateChild<ArticleWebshopRelation>(new SingleCriteria<ArticleWebshopRelation, int>(webshopId));
        }

        /// <summary>
        /// The reader must already be positioned on a row. Child_Fetch reads that single row and
        /// does not advance the reader.
        /// </summary>
        internal static ArticleWebshopRelation Load(IDataReader dr)
        {
            return DataPortal.FetchChild<ArticleWebshopRelation>(dr);
        }

        #endregion

        #region Rules
        /// <summary>
        /// The two checks do not depend on each other. A WebshopId of 0 therefore gives the "please
        /// select" error and also the "does not exist" error, unless the webshop list has a key 0.
        /// </summary>
        private class ValidWebshopSelectedRule : BusinessRule
        {
            public ValidWebshopSelectedRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var webshopWebshopRelation = context.Target as ArticleWebshopRelation;
                if (webshopWebshopRelation == null) return;

                var allWebshops = WebshopList.GetList();
                if (webshopWebshopRelation.WebshopId == 0)
                {
                    var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    var exceptionMessage = translator.GetLanguageString("PleaseSelectWebshop");
                    context.AddErrorResult(PrimaryProperty, exceptionMessage);
                }
                // The webshop list is keyed by webshop id, so the lookup checks whether that id
                // exists.
                if (!allWebshops.ContainsKey(webshopWebshopRelation.WebshopId))
                {
                    var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    var exceptionMessage = translator.GetLanguageString("WebshopDoesNotExists");
                    context.AddErrorResult(PrimaryProperty, exceptionMessage);
                }
            }
        }

        /// <summary>
        /// When the relation is not in an ArticleWebshopCollection, no check is made. Inside one,
        /// each other entry with the same WebshopId adds its own error result. Only the relation
        /// being validated gets the error; its siblings are not rechecked.
        /// </summary>
        private class NoDuplicationWebshopRule : BusinessRule
        {
            public NoDuplicationWebshopRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var tocheck = context.Target as ArticleWebshopRelation;
                if (tocheck == null) return;

                //Webshops
                var workingObject = tocheck.Parent as ArticleWebshopCollection;
                if (workingObject != null)
                {
                    foreach (ArticleWebshopRelation webshop in workingObject)
                        if (webshop != tocheck
                            && webshop.WebshopId == tocheck.WebshopId)
                        {
                            var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                            var exceptionMessage = translator.GetLanguageString("DuplicateWebshop");
                            context.AddErrorResult(PrimaryProperty, exceptionMessage);
                        }

                }
            }
        }

        /// <summary>
        /// For the export language, the parent article must have a WebshopDescription text. If that
        /// text is missing or its Value is an empty string, an error naming the language is added.
        /// </summary>
        private class LocalizedTextAvailableRule : BusinessRule
        {
            public LocalizedTextAvailableRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }


            protected override void Execute(RuleContext context)
            {
                var webshopHead = context.Target as ArticleWebshopRelation;
                if (webshopHead == null) return;
                var workingObject = webshopHead.Parent as ArticleWebshopCollection;
                if (workingObject != null)
                {
                    Article articleParent = workingObject.Article;
                    {
                        if (articleParent != null)
                        {
                            // SingleOrDefault throws when more than one WebshopDescription text
                            // exists for the same language.
                            var articleText = articleParent.ArticleTexts.SingleOrDefault(c => c.LanguageId == webshopHead.ExportLanguageId && c.ArticleLanguageTypeId == ArticleTextType.WebshopDescription);
                            if (articleText == null || articleText.Value == string.Empty)
                            {
                                var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                                var exceptionMessge = translator.GetLanguageStringFormat("CannotExportArticleLanguage_0_Missing", webshopHead.ExportLanguageId);
                                context.AddErrorResult(PrimaryProperty, exceptionMessge);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        public string WebshopName
        {
            get { return GetProperty(WebshopNameProperty); }
            // The setter is private, so the name is only filled from the database row or from the
            // webshop lookup in Child_Create.
            private set { SetProperty(WebshopNameProperty, value); }
        }

        public int WebshopId
        {
            get { return GetProperty(WebshopIdProperty); }
            set { SetProperty(WebshopIdProperty, value); }
        }

        public int DbWebshopId
        {
            get { return GetProperty(DbWebshopIdProperty); }
            set { SetProperty(DbWebshopIdProperty, value); }
        }

        public Language ExportLanguageId
        {
            get { return GetProperty(ExportLanguageIdProperty); }
            set { SetProperty(ExportLanguageIdProperty, value); }
        }

        public int? ProductGroupMappingId
        {
            get { return GetProperty(ProductGroupMappingIdProperty); }
            set { SetProperty(ProductGroupMappingIdProperty, value); }
        }

        public Webshop Webshop
        {
            // Every access loads the webshop again from WebshopId. The result is not stored in
            // this object.
            get { return Webshop.GetWebshop(WebshopId); }
        }
    }
}
