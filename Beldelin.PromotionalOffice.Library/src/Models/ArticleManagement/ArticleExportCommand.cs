/*
 * A CSLA command that links a set of articles to a webshop and then hands them to an export
 * module. The public and private ExportArticle methods build the command from a webshop, article
 * ids, language and optional product group mapping, then run it through the data portal either
 * blocking or with a callback. DataPortal_Execute inserts one Article_Webshop row per article id
 * that is not yet linked, reusing one parameterized command. It then calls ExportArticles, which
 * resolves IExportModule and passes it the same ids. Data portal failures reach callers as
 * ArticleExportException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Csla;
using Beldelin.PromotionalOffice.Common.Pluginbase;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Module.Export;
using NHibernate.Linq;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ArticleExportCommand : CommandBase<ArticleExportCommand>
    {
        /// <summary>
        /// Registered as CSLA managed properties so their values travel with the command when it is
        /// serialized through the data portal.
        /// </summary>
        public static PropertyInfo<int> WebshopIdProperty = RegisterProperty<int>(typeof (ArticleExportCommand), new PropertyInfo<int>("WebshopId"));

        public static PropertyInfo<long[]> ArticleIdsProperty = RegisterProperty<long[]>(typeof (ArticleExportCommand), new PropertyInfo<long[]>("ArticleIds"));

        public static PropertyInfo<Language> LanguageIdProperty = RegisterProperty<Language>(typeof (ArticleExportCommand), new PropertyInfo<Language>("LanguageId"));

        public static PropertyInfo<int?> ProductGroupMappingIdProperty = RegisterProperty<int?>(typeof (ArticleExportCommand), new PropertyInfo<int?>("ProductGroupMappingId"));

        /// <summary>
        /// Parameterless constructor for the data portal; callers create the command only through
        /// the static ExportArticle methods.
        /// </summary>
        private ArticleExportCommand()
        {
        }

        private ArticleExportCommand(int webshopId, long[] articleIds, Language languageId, int? productGroupMappingId)
        {
            WebshopId = webshopId;
            ArticleIds = articleIds;
            LanguageId = languageId;
            ProductGroupMappingId = productGroupMappingId;
        }

        public int WebshopId
        {
            get { return ReadProperty(WebshopIdProperty); }
            // LoadProperty stores the value without running rules; the setter is private, so the
            // values are fixed once the constructor has run.
            private set { LoadProperty(WebshopIdProperty, value); }
        }

        public int? ProductGroupMappingId
        {
            get { return ReadProperty(ProductGroupMappingIdProperty); }
            private set { LoadProperty(ProductGroupMappingIdProperty, value); }
        }

        public long[] ArticleIds
        {
            get { return ReadProperty(ArticleIdsProperty); }
            private set { LoadProperty(ArticleIdsProperty, value); }
        }

        public Language LanguageId
        {
            get { return ReadProperty(LanguageIdProperty); }
            private set { LoadProperty(LanguageIdProperty, value); }
        }

        /// <summary>
        /// The connection manager stays open across all the inserts and the ExportArticles call
        /// that follows them.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var comm = cm.CreateCommand())
                {
                    // The IF NOT EXISTS guard skips articles already linked to this webshop, and
                    // it leaves their stored language and mapping unchanged. Example: ids {5, 7}
                    // with 5 already linked insert only the row for 7.
                    comm.CommandText =
                        @"IF NOT EXISTS (SELECT * FROM Article_Webshop WHERE WebshopId = @webshopId AND ArticleId = @articleId) INSERT INTO [Article_Webshop] ([WebshopId], [ArticleId], [Language], [ProductGroupMappingId]) VALUES(@webshopId ,@articleId, @languageId, @productGroupMappingId)";
                    // Parameters are created once; only @articleId changes on each pass of the
                    // loop below.
                    var articleIdParameter = comm.Parameters.Add("@articleId", Devart.Data.SqlServer.SqlType.BigInt);
                    var webshopIdParameter = comm.Parameters.Add("@webshopId", Devart.Data.SqlServer.SqlType.Int);
                    var languageIdParameter = comm.Parameters.Add("@languageId", Devart.Data.SqlServer.SqlType.VarChar, 15);
                    var productGroupMappingIdPArameter = comm.Parameters.Add("@productGroupMappingId", Devart.Data.SqlServer.SqlType.Int);

                    webshopIdParameter.Value = WebshopId;
                    languageIdParameter.Value = LanguageId;
                    // A null mapping id is sent as DBNull so the column gets SQL NULL; the cast to
                    // object lets both branches of the conditional share a type.
                    productGroupMappingIdPArameter.Value = ProductGroupMappingId.HasValue ? (object) ProductGroupMappingId.Value : DBNull.Value;
                    // An empty array runs no inserts, but ExportArticles is still called.
                    foreach (var articleId in ArticleIds)
                    {
                        articleIdParameter.Value = articleId;
                        comm.ExecuteNonQuery();
                    }
                }
                // Runs only after every insert has succeeded; an exception from ExecuteNonQuery
                // skips the export.
                ExportArticles();
            }
        }

        private void ExportArticles()
        {
            var exportModuleService = POServiceProvider.GetService<IExportModule>();
            var selectedWebshop = Webshop.GetWebshop(WebshopId);
            exportModuleService.Export(selectedWebshop, ArticleIds, LanguageId, ProductGroupMappingId);
        }

        /// <summary>
        /// Non-blocking variant, reached through the IEnumerable overload. The catch only sees
        /// exceptions thrown by BeginExecute itself; the outcome of the run is delivered to the
        /// callback.
        /// </summary>
        private static void ExportArticle(Webshop webshop, 
            long[] articleIds, 
            Language languageId, 
            int? productGroupMappingId,
            EventHandler<DataPortalResult<ArticleExportCommand>> callback)
        {
            webshop.IsNotNull("webshop");
            articleIds.IsNotNull("articleIds");
            var command = new ArticleExportCommand(webshop.WebshopId, articleIds, languageId, productGroupMappingId);

            try
            {
                DataPortal.BeginExecute(command, callback);
            }
            catch (DataPortalException ex)
            {
                throw new ArticleExportException("Article Export failed. " + ex.Message, ex.BusinessException);
            }
        }

        public static void ExportArticle(Webshop webshop, 
            long[] articleIds, 
            Language languageId,
            int? productGroupMappingId)
        {
            webshop.IsNotNull("webshop");
            articleIds.IsNotNull("articleIds");
            var command = new ArticleExportCommand(webshop.WebshopId, articleIds, languageId, productGroupMappingId);

            try
            {
                // Blocks until DataPortal_Execute has finished, so both the inserts and the export
                // are done when this returns.
                DataPortal.Execute(command);
            }
            catch (DataPortalException ex)
            {
                // Unlike the callback variant, the message is taken from the business exception
                // without a prefix.
                throw new ArticleExportException(ex.BusinessException.Message, ex.BusinessException);
            }
        }

        public static void ExportArticle(Webshop webshop,
            IEnumerable<ExportDataItem> articleSearchResultItems,
            Language languageId,
            int? productGroupMappingId,
            EventHandler<DataPortalResult<ArticleExportCommand>> callback)
        {
            webshop.IsNotNull("webshop");
            articleSearchResultItems.IsNotNull("articleSearchResultItems");
            // Each item contributes its ArticleId. Duplicate ids stay in the array, but the IF NOT
            // EXISTS guard makes a second insert of the same id do nothing.
            ExportArticle(webshop, articleSearchResultItems.Select(c => c.ArticleId).ToArray(), languageId, productGroupMappingId, callback); 
        }
    }
}
