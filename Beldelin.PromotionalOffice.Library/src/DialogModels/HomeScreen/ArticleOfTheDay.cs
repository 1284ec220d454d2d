/*
 * Loads a read-only home-screen article record through the CSLA data portal. A single SQL batch
 * picks the article id from the start-screen settings, or a random active base article when none
 * is set. It then reads the article's numbers, supplier and two language texts in the current
 * user's language, and the relay rows from a stored procedure as a second result set. After the
 * reader is closed, the first picture the file store module lists for the article becomes
 * MainPicture. Get fetches synchronously and GetAsync starts a fetch whose outcome arrives in a
 * callback.
 */
using System;
using System.Linq;
using System.Text;
using Csla;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Csla.Serialization;
using Devart.Data.SqlServer;
using PostSharp.Aspects;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Pluginbase;
using Beldelin.PromotionalOffice.Common.RightsManagement;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Translation;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;
using Beldelin.PromotionalOffice.Module.Filesystem.ServiceContracts;

namespace Beldelin.PromotionalOffice.Library.DialogModels.HomeScreen
{
    [Serializable]
    public class ArticleOfTheDay : ReadOnlyBase<ArticleOfTheDay>
    {
        #region Properties
        private static readonly PropertyInfo<long> ArticleIdProperty = RegisterProperty<long>(p => p.ArticleId);  
        public long ArticleId
        {
            get { return GetProperty(ArticleIdProperty); }
        }

        private static readonly PropertyInfo<RelayList> RelayListProperty = RegisterProperty(p => p.RelayList);
        public Models.ArticleManagement.RelayList RelayList
        {
            get
            {
                // The list is created empty on first read when fetch did not load it, so the
                // getter does not return null for an object built without relay data.
                if (!FieldManager.FieldExists(RelayListProperty))
                {
                    LoadProperty(RelayListProperty, RelayList.NewRelayList());
                }
                return GetProperty(RelayListProperty);
            }
        }
        private static readonly PropertyInfo<string> ArticleNumberProperty = RegisterProperty(p => p.ArticleNumber);
        public string ArticleNumber
        {
            get { return GetProperty(ArticleNumberProperty); }
        }

        private static readonly PropertyInfo<string> MyArticleNumberProperty = RegisterProperty(p => p.MyArticleNumber);
        public string MyArticleNumber
        {
            get { return GetProperty(MyArticleNumberProperty); }
        }

        private static readonly PropertyInfo<string> SupplierNameProperty = RegisterProperty(p => p.SupplierName);
        public string SupplierName
        {
            get { return GetProperty(SupplierNameProperty); }
        }

        private static readonly PropertyInfo<string> ArticleNameProperty = RegisterProperty(p => p.ArticleName);
        public string ArticleName
        {
            get { return GetProperty(ArticleNameProperty); }
        }

        private static readonly PropertyInfo<string> ArticleDescriptionProperty = RegisterProperty(p => p.ArticleDescription);
        public string ArticleDescription
        {
            get { return GetProperty(ArticleDescriptionProperty); }
        }

        #region TextForMemoedit
        /// <summary>
        /// Builds three label/value pairs for a memo box, each translated label with a trailing
        /// colon on its own line and the value on the next, so the result is six lines, each ending
        /// in a line break.
        /// </summary>
        public String TextForMemoedit
        {
            get
            {
                var sb = new StringBuilder();

                sb.AppendLine(String.Format("{0}:", TranslatorClass.GetLanguageString("MyArticleNumber")));
                sb.AppendLine(MyArticleNumber);

                sb.AppendLine(String.Format("{0}:", TranslatorClass.GetLanguageString("ArticleName")));
                sb.AppendLine(ArticleName);

                sb.AppendLine(String.Format("{0}:", TranslatorClass.GetLanguageString("ArticleDescription")));
                sb.AppendLine(ArticleDescription);

                return sb.ToString();
            }
        }
        #endregion TextForMemoedit

        /// <summary>
        /// Stays at its default when the file store lists no picture for the article or returns no
        /// content for the first one.
        /// </summary>
        internal static readonly PropertyInfo<byte[]> MainPictureProperty = RegisterProperty<byte[]>(p => p.MainPicture);
        public byte[] MainPicture
        {
            get
            {
                return GetProperty(MainPictureProperty);
            }
        }
        #endregion Properties

        #region Data Access
        /// <summary>
        /// Takes no criteria, so every fetch resolves the article anew from the settings, and a
        /// random fallback can differ between calls.
        /// </summary>
        protected void DataPortal_Fetch()
        {
            using (var connectionManager = Database.GetConnectionManager())
            {
                using (var spqCommand = connectionManager.CreateCommand())
                {
                    spqCommand.CommandType = System.Data.CommandType.Text;
                    // Only the SELECT statements without variable assignments return rows, so the
                    // reader sees the article row first and the stored procedure's rows second; if
                    // no matching colour/size row exists, the procedure is called with a NULL id.
                    spqCommand.CommandText = @"
-- ArticleId der eingestellten Artikels holen
DECLARE @articleId BIGINT
SELECT @articleId = [SettingsView].[SettingsValue] FROM [SettingsView] WHERE [SettingsView].[Group] = 'StartScreenSettings' AND [SettingsView].[Value] = 'ArticleOfTheDay' AND ISNUMERIC([SettingsView].[SettingsValue]) = 1

-- wenn kein Artikel definiert ist, dann einen beliebigen holen
IF @articleId IS NULL OR @articleId = 0
BEGIN
    SELECT TOP 1 
        @articleId = [Article].[ArticleId]
    FROM 
        [Article]
    WHERE 
            [Article].[IsActive] = 1
        AND
            [Article].[IsBase] = 1
        AND
            [Article].[IsTemp] = 0
        AND
            [Article].[ArticleId] != 9223372036854775807
    ORDER BY NEWID()
END

-- lacs von keine farbe/größe holen
DECLARE @linkArticleColorSizeId BIGINT
SELECT TOP 1 
    @linkArticleColorSizeId = [LinkArticleColorSize].[LinkArticleColorSizeId]
FROM 
    [LinkArticleColorSize]
WHERE 
        [LinkArticleColorSize].[ColorId] = 1
    AND
        [LinkArticleColorSize].[SizeId] = 1
    AND
        [LinkArticleColorSize].[HandleLacs] = 0
    AND
        [LinkArticleColorSize].[ArticleId] = @articleId

-- Daten aus Artikel auslesen
SELECT 
	 [ArticleListView_Part1].[ArticleId]
	,[ArticleListView_Part1].[ArticleNumber]
	,[ArticleListView_Part1].[MyArticleNumber]
	,[ArticleListView_Part1].[SupplierName]
	,[al1].[Value] as ArticleName1
	,[al2].[Value] AS ArticleName2
FROM
	[ArticleListView_Part1] WITH (NOLOCK)
		LEFT OUTER JOIN [ArticleLanguage] AS al1 WITH (NOLOCK)
			ON
					[al1].[ArticleId] = [ArticleListView_Part1].[ArticleId] 
				AND
					[al1].[ArticleLanguageTypeId] = 1 
				AND
					[al1].[Language] = @LanguageId 
				AND 
					[al1].[IsBase] = 1
		LEFT OUTER JOIN [ArticleLanguage] AS al2 WITH (NOLOCK)
			ON
					[al2].[ArticleId] = [ArticleListView_Part1].[ArticleId] 
				AND
					[al2].[ArticleLanguageTypeId] = 2 
				AND
					[al2].[Language] = @LanguageId 
				AND 
					[al2].[IsBase] = 1
WHERE
	[ArticleListView_Part1].[ArticleId] = @articleId

-- Staffeln auslesen
EXECUTE _Relay_GetByOwner @linkArticleColorSizeId, 14";
                    // The language filter for both text joins is the two-letter ISO name of the
                    // current user's culture, converted through the Language type before binding.
                    spqCommand.Parameters.Add("LanguageId", SqlType.VarChar, 15).Value = (Language)PromotionalOfficePrincipalBase.User.Language.Culture.TwoLetterISOLanguageName;
                    using (var reader = spqCommand.ExecuteSafeReader())
                    {
                        // No row means no setting and no qualifying article, or an id the view
                        // does not contain; the exception carries a key, not a message.
                        if (!reader.Read())
                        {
                            throw new DataNotFoundException("ArticleOfTheDayNotFound");
                        }
                        // Ordinals follow the SELECT list: 0 id, 1 article number, 2 own number, 3
                        // supplier, 4 the type 1 text (name) and 5 the type 2 text, which fills
                        // ArticleDescription.
                        LoadProperty(ArticleIdProperty, reader.GetInt64(0));
                        LoadProperty(ArticleNumberProperty, reader.GetString(1));
                        LoadProperty(MyArticleNumberProperty, reader.GetString(2));
                        LoadProperty(SupplierNameProperty, reader.GetString(3));
                        LoadProperty(ArticleNameProperty, reader.GetString(4));
                        LoadProperty(ArticleDescriptionProperty, reader.GetString(5));

                        // Moves past the article row to the stored procedure's result set, which
                        // RelayList.GetRelayList reads from the same open reader.
                        reader.NextResult();
                        LoadProperty(RelayListProperty, RelayList.GetRelayList(reader));
                    }        
                }
                { 
                    // Runs after the reader is disposed and relies on ArticleId having been loaded
                    // above; only the first listed picture is considered.
                    var fileStoreModule = POServiceProvider.GetService<IFileStoreModule>();
                    var pictureList = fileStoreModule.GetPictureList(PrimaryReferenceType.Article, ArticleId);

                    var image = pictureList.FirstOrDefault();
                    if (image != null)
                    {
                        var picData = fileStoreModule.GetFileContent(image);
                        if (picData != null)
                        {
                            LoadProperty(MainPictureProperty, picData);
                        }
                    }
                }

            }           

        }
        #endregion
        #region Factory Methods

        /// <summary>
        /// Unwraps the portal exception so callers catch the business exception itself, for example
        /// the DataNotFoundException raised in fetch.
        /// </summary>
        public static ArticleOfTheDay Get()
        {
            try
            {
                return DataPortal.Fetch<ArticleOfTheDay>();
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        /// <summary>
        /// Failures are not thrown here; they reach the handler through its DataPortalResult.
        /// </summary>
        public static void GetAsync(EventHandler<DataPortalResult<ArticleOfTheDay>> fetchCompleteEventHandler)
        {
            DataPortal.BeginFetch<ArticleOfTheDay>(fetchCompleteEventHandler);
        }

        #endregion
    }
}
