/*
 * Loads every special price of one article and arranges it for the special-price dialog. Execute
 * runs the command either through the CSLA data portal or directly, depending on where it is
 * called. DataPortal_Execute then reads seven result sets from one batched query into flat lookup
 * collections on a new dialog object. Back in Execute, PrepareForDisplay turns those flat
 * collections into a tree of color-size variants, each holding companies and price groups with
 * their prices, and returns the finished object.
 */
using System.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.DialogModels.SpecialPrices
{
    /// <summary>
    /// Serializable so the command can cross the data portal; its only inputs are the article id
    /// and language, and its output is the Result.
    /// </summary>
    [System.Serializable]
    internal class ArticleAssignedSpecialPriceDialogObjectGetByArticleIdCommand : POCommandBase<ArticleAssignedSpecialPriceDialogObjectGetByArticleIdCommand>
    {
        private readonly long _articleId;
        /// <summary>
        /// Filled only by DataPortal_Execute; after a remote run it lives in the copy the data
        /// portal returns.
        /// </summary>
        private ArticleAssignedSpecialPriceDialogObject _result;
        private Language _language;

        private ArticleAssignedSpecialPriceDialogObjectGetByArticleIdCommand(long articleId, Language articleLanguage)
        {
            _articleId = articleId;
            _language = articleLanguage;
        }

        private ArticleAssignedSpecialPriceDialogObject Result
        {
            get { return _result; }
        }

        /// <summary>
        /// Creates the result first and then fills it strictly in SELECT order. Each NextResult
        /// below advances to the next statement of the batch, so adding, removing or reordering a
        /// SELECT means moving the matching read loop too.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            _result = ArticleAssignedSpecialPriceDialogObject.CreateNew();
            _result.ArticleId = _articleId;

            using (var connectionManager = Database.GetConnectionManager())
            {
                using (var cmd = connectionManager.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;

                    #region sqlselect

                    // Seven statements, read in this order: article name, special prices, usable
                    // variants, customer names, color names, size names and price group labels.
                    // All but the name are scoped to the variants of @ArticleId. The variant set
                    // excludes rows with HandleLacs or HasBetterment set or with a MainLACSId,
                    // while prices, customers and groups cover all variants.
                    cmd.CommandText = @"	
-- abrufen der Artikelinformationen
SELECT 
	[Value] 
FROM 
	[ArticleLanguage] 
WHERE 
		[ArticleId] = @ArticleId 
	AND 
		[Language] = @LanguageId
	AND
		[ArticleLanguage].[ArticleLanguageTypeId] = 1

-- Abrufen der Preiseinträge
SELECT 
	[SpecialPriceId],
	[LacsId],
	[CustomerId],
	[Quantity],
	[Price],
	[UpdateTime],
	[TIMESTAMP],
	[IsCompletePrice],
    [ValidFrom],
    [ValidTill],
    [PriceGroupSignId]
FROM 
	[SpecialPrice] 
WHERE 
	[LacsId] IN 
		(
			SELECT 
				[LinkArticleColorSizeId] 
			FROM 
				[LinkArticleColorSize] 
			WHERE 
				[ArticleId] = @ArticleId
		)
		
-- abrufen der Verfügbaren farbgrößenkombinationen
SELECT 
	[LinkArticleColorSizeId],
	[ColorId],
	[SizeId]
FROM 
	[LinkArticleColorSize]
WHERE 
		[ArticleId] = @ArticleId
	AND
		[HandleLacs] = 0
	AND
		[HasBetterment] = 0
	AND
		[MainLACSId] IS NULL

-- Abrufen der Namensliste
SELECT 
	[CustomerId],
	[Name]
FROM 
	[Customer] 
WHERE 
	[CustomerId] IN 
		(
			SELECT 
				[CustomerId]
			FROM 
				[SpecialPrice] 
			WHERE 
				[LacsId] IN 
					(
						SELECT 
							[LinkArticleColorSizeId] 
						FROM 
							[LinkArticleColorSize] 
						WHERE 
							[ArticleId] = @ArticleId
					)
		)

-- Abrufen der ColorListe
SELECT DISTINCT    
    [LinkArticleColorSize].[ColorId], [ColorLanguage].[Value]
FROM 
    [LinkArticleColorSize] 
    LEFT OUTER JOIN [ColorLanguage] 
        ON
            [LinkArticleColorSize].[ColorId] = [ColorLanguage].[ColorId]
            AND
            [ColorLanguage].[Language] = @LanguageId
WHERE 
    [ArticleId] = @ArticleId

-- Abrufen der SizeListe
SELECT DISTINCT    
    [LinkArticleColorSize].[SizeId], [SizeLanguage].[Value]
FROM 
    [LinkArticleColorSize] 
    LEFT OUTER JOIN [SizeLanguage] 
        ON
            [LinkArticleColorSize].[SizeId] = [SizeLanguage].[SizeId]
            AND
            [SizeLanguage].[Language] = @LanguageId
WHERE 
    [ArticleId] = @ArticleId

-- Abrufen der Preisgruppendaten
SELECT 
    [PriceGroupSign].[PriceGroupSignId],
    [PriceGroupSign].[Show]
FROM
    [PriceGroupSign]
WHERE
    [PriceGroupSign].[PriceGroupSignId] IN
    (
        SELECT 
            [PriceGroupSignId] 
        FROM 
            [SpecialPrice] 
        WHERE
            [LacsId] IN 
            (
                SELECT 
                    [LinkArticleColorSizeId] 
                FROM 
                    [LinkArticleColorSize] 
                WHERE 
                    [ArticleId] = @ArticleId 
            )
    )";

                    #endregion

                    cmd.Parameters.Add("@ArticleId", SqlType.BigInt).Value = _articleId;
                    // The culture's two-letter code, such as "de" for a German culture, selects
                    // the localized article, color and size texts.
                    cmd.Parameters.Add("@LanguageId", SqlType.VarChar, 15).Value =
                        _language.Culture.TwoLetterISOLanguageName;

                    using (var dataReader = cmd.ExecuteSafeReader())
                    {
                        while (dataReader.Read())
                        {
                            // The name query may return no row, which leaves the name unset, or
                            // several rows, in which case the last one read wins.
                            Result.ArticleName = dataReader.GetString(0);
                        }

                        dataReader.NextResult();

                        while (dataReader.Read())
                        {
                            // FetchObject receives the reader positioned on a row of the second
                            // SELECT, so its column expectations must match that column list.
                            Result.SpecialPrices.Add(SpecialPriceItem.FetchObject(dataReader));
                        }

                        dataReader.NextResult();

                        while (dataReader.Read())
                        {
                            // Keyed by variant id; the value holds the color id and size id, which
                            // are columns 1 and 2 of the third SELECT.
                            Result.LacsList.Add(dataReader.GetInt64(0),
                                                new ArticleAssignedSpecialPriceDialogObject.LacsItem(dataReader.GetInt64(1),
                                                                                                     dataReader.GetInt64(2)));
                        }

                        dataReader.NextResult();

                        while (dataReader.Read())
                        {
                            // Customer ids map to names, and PrepareForDisplay looks up a name
                            // here for every price that has a customer.
                            Result.CustomerNameList.Add(dataReader.GetInt64(0),
                                                        new ArticleAssignedSpecialPriceDialogObject.CustomerItem(
                                                            dataReader.GetString(1)));
                        }

                        dataReader.NextResult();

                        while (dataReader.Read())
                        {
                            var colorName = dataReader.GetString(1);
                            // The left join yields no text when a color lacks a translation in the
                            // language, so a null or empty name becomes 'Missing' and
                            // PrepareForDisplay still finds a name for each color id.
                            if (string.IsNullOrEmpty(colorName))
                            {
                                colorName = "Missing";
                            }
                            Result.ColorNameList.Add(dataReader.GetInt64(0), colorName);
                        }

                        dataReader.NextResult();

                        while (dataReader.Read())
                        {
                            var sizeName = dataReader.GetString(1);
                            // Same fallback as for colors, applied to size names.
                            if (string.IsNullOrEmpty(sizeName))
                            {
                                sizeName = "Missing";
                            }
                            Result.SizeNameList.Add(dataReader.GetInt64(0), sizeName);
                        }

                        dataReader.NextResult();

                        while (dataReader.Read())
                        {
                            // The price group's Show column serves as its display name, with the
                            // same 'Missing' fallback.
                            var sizeName = dataReader.GetString(1);
                            if (string.IsNullOrEmpty(sizeName))
                            {
                                sizeName = "Missing";
                            }
                            Result.PriceGroupNameList.Add(dataReader.GetInt64(0), sizeName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the data arrive, on the caller's side. First it creates one color-size item
        /// per usable variant, naming it through the color and size lookups. Then it attaches each
        /// special price to its variant, once under its customer and once under its price group
        /// when it has both. For example, a price on variant 10 with customer 5 and group 2 is
        /// added to company 5 and to price group 2 of variant 10's item.
        /// </summary>
        private static void PrepareForDisplay(ArticleAssignedSpecialPriceDialogObject dialogObject)
        {
            foreach (var item in dialogObject.LacsList)
            {
                dialogObject.ColorSizeList.Add(ArticleAssignedSpecialPriceDialogColorSizeItem.FetchItem(item.Key,
                                                                                                        item.Value.ColorId,
                                                                                                        dialogObject
                                                                                                            .
                                                                                                            ColorNameList
                                                                                                            [
                                                                                                                item.Value.
                                                                                                                    ColorId
                                                                                                            ],
                                                                                                        item.Value.SizeId,
                                                                                                        dialogObject
                                                                                                            .
                                                                                                            SizeNameList
                                                                                                            [
                                                                                                                item.Value.
                                                                                                                    SizeId
                                                                                                            ]));
            }

            ArticleAssignedSpecialPriceDialogColorSizeItem colorSize;

            foreach (var item in dialogObject.SpecialPrices)
            {
                // Returns null for a price whose variant was filtered out of the variant list; such
                // a price is not shown.
                colorSize = dialogObject.ColorSizeList.GetItem(item.LacsId);
                if (colorSize == null)
                {
                    continue;
                }

                if (item.CustomerId.HasValue)
                {
                    // A company entry is created on the first price for a customer and reused for
                    // later prices of the same customer on this variant.
                    ArticleAssignedSpecialPriceDialogCompanyItem company = colorSize.CompanyList.GetItem(item.CustomerId.Value);

                    if (company == null)
                    {
                        var name = dialogObject.CustomerNameList[item.CustomerId.Value];

                        company =
                            ArticleAssignedSpecialPriceDialogCompanyItem.FetchItem(item.CustomerId.Value, name.Name);
                        colorSize.CompanyList.Add(company);
                    }

                    company.Prices.Add(
                        ArticleAssignedSpecialPriceDialogPriceItem.FetchItem(item.SpecialPriceId, item.Quantity,
                                                                             item.Price, item.IsCompletePrice,
                                                                             item.ValidFrom, item.ValidTill));
                }

                if (item.PriceGroupSignId.HasValue)
                {
                    // Price groups are grouped the same way, per variant, with an entry created on
                    // the group's first price.
                    ArticleAssignedSpecialPriceDialogPriceGroupItem priceGroup = colorSize.PriceGroupList.GetItem(item.PriceGroupSignId.Value);

                    if (priceGroup == null)
                    {
                        var name = dialogObject.PriceGroupNameList[item.PriceGroupSignId.Value];

                        priceGroup =
                            ArticleAssignedSpecialPriceDialogPriceGroupItem.FetchItem(item.PriceGroupSignId.Value, name);
                        colorSize.PriceGroupList.Add(priceGroup);
                    }

                    priceGroup.Prices.Add(
                        ArticleAssignedSpecialPriceDialogPriceItem.FetchItem(item.SpecialPriceId, item.Quantity,
                                                                             item.Price, item.IsCompletePrice,
                                                                             item.ValidFrom, item.ValidTill));
                }
            }

            // Called last, once every child list has been filled, so the whole assembled object is
            // flagged through MarkAsOld.
            dialogObject.MarkAsOld();
        }

        /// <summary>
        /// Public entry point; the returned object is already shaped for display.
        /// </summary>
        public static ArticleAssignedSpecialPriceDialogObject Execute(long articleId, Language language)
        {
            var command = new ArticleAssignedSpecialPriceDialogObjectGetByArticleIdCommand(articleId, language);

            // On the client the command goes through the data portal, which may run
            // DataPortal_Execute elsewhere; anywhere else it runs in place.
            if (Csla.ApplicationContext.LogicalExecutionLocation ==
                Csla.ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    // The data portal returns the executed command, so the variable is replaced to
                    // pick up its filled Result.
                    command = Csla.DataPortal.Execute<ArticleAssignedSpecialPriceDialogObjectGetByArticleIdCommand>(command);
                }
                catch (Csla.DataPortalException exception)
                {
                    // Unwraps the portal exception so callers see the original business exception.
                    throw exception.BusinessException;
                }
            }
            else
            {
                command.DataPortal_Execute();
            }

            // Shaping happens here, after the data portal returns, so it works on whichever copy
            // holds the result.
            PrepareForDisplay(command.Result);
            return command.Result;
        }
    }
}
