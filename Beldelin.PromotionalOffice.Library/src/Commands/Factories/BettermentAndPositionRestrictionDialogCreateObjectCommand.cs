/*
 * Builds the data object for the betterment and position restriction dialog of one article, either
 * through the CSLA data portal or in the current process. DataPortal_Execute loads the article's
 * betterment restrictions and gives each betterment the color/size rows read by
 * GetColorSizeHelperList. It then adds an active position item for each stored position
 * restriction whose color/size is still present. The static Execute runs the follow-up steps on
 * the finished object. ColorSizeHelper holds one row of the SQL query and builds the display name
 * of a color/size.
 */
namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    using Csla;
    using Csla.Data;

    using Devart.Data.SqlServer;

    using DataLayer;
    using DialogModels.BettermentAndPositionRestrictionDialog;
    using Common;
    using Common.Security;
    using Module.Translator;
    using Models.ArticleManagement;
    using Models.Base;
    using Models.TenderManagement;

    /// <summary>
    /// Serializable so the command can cross the data portal with articleId as input and come back
    /// with result filled.
    /// </summary>
    [Serializable]
    internal class BettermentAndPositionRestrictionDialogCreateObjectCommand : POCommandBase<BettermentAndPositionRestrictionDialogCreateObjectCommand>
    {
        private readonly long articleId;

        private BettermentAndPositionRestrictionDialogObject result;

        // methods ------------------------------------------------------------
        private BettermentAndPositionRestrictionDialogCreateObjectCommand(long articleId)
        {
            this.articleId = articleId;
        }

        protected override void DataPortal_Execute()
        {
            // Only an article whose ColorSizeOwnerType is Article is accepted; any other owner
            // type throws before anything is built, so result stays null.
            Article currentArticle = Article.GetArticle(this.articleId);
            if (currentArticle.ColorSizeOwnerType != PrimaryReferenceType.Article)
            {
                throw new InvalidOperationException("TargetIsNotAnArticle");
            }

            this.result = BettermentAndPositionRestrictionDialogObject.NewObject();
            this.result.ArticleId = this.articleId;
            // The dialog later fills every color/size with all positions from this list.
            this.result.BettermentPositionList = BettermentPositionList.GetList(showNoPositions: false);

            LinkForBettermentRestrictionList bettermentRestrictionList =
                LinkForBettermentRestrictionList.GetListByArticleId(this.articleId);

            // Read once before the loop and scanned again for each betterment, because it holds
            // the color/size rows of every betterment linked to this article at once.
            IEnumerable<ColorSizeHelper> colorSizeHelpList = GetColorSizeHelperList(articleId);

            foreach (LinkForBettermentRestrictionItem linkForBettermentRestrictionItem in bettermentRestrictionList)
            {
                BettermentAndPositionRestrictionDialogBettermentItem dialogItem = new BettermentAndPositionRestrictionDialogBettermentItem();
                dialogItem.LinkForBettermentRestrictionId = linkForBettermentRestrictionItem.PrimaryId;
                dialogItem.BettermentId = linkForBettermentRestrictionItem.BettermentId;

                foreach (ColorSizeHelper colorSizeHelp in colorSizeHelpList)
                {
                    // Rows are matched to this betterment by their article id. BettermentName is
                    // set from each matching row, so a betterment with no color/size rows ends up
                    // with no name and an empty ColorSizes list.
                    if (colorSizeHelp.ArticleId == dialogItem.BettermentId)
                    {
                        dialogItem.BettermentName = colorSizeHelp.BettermentName;

                        BettermentAndPositionRestrictionDialogColorSizeItem colorSizeItem = new BettermentAndPositionRestrictionDialogColorSizeItem();
                        colorSizeItem.LacsId = colorSizeHelp.LinkArticleColorSizeId;
                        colorSizeItem.ColorSizeName = colorSizeHelp.ColorSizeName;

                        dialogItem.ColorSizes.Add(colorSizeItem);
                    }
                }

                // Stored restrictions point to a color/size by its LinkArticleColorSize id; when
                // GetItem finds no such color/size among the rows just added, it gives null and
                // the restriction is left out of the dialog.
                foreach (LinkForPositionRestrictionItem linkForPositionRestrictionItem in linkForBettermentRestrictionItem.PositionRestrictionList)
                {
                    BettermentAndPositionRestrictionDialogColorSizeItem colorSize = dialogItem.ColorSizes.GetItem(linkForPositionRestrictionItem.LacsId);
                    if (colorSize != null)
                    {
                        BettermentAndPositionRestrictionDialogPositionItem positionItem = new BettermentAndPositionRestrictionDialogPositionItem();
                        positionItem.LinkForPositionRestrictionId = linkForPositionRestrictionItem.PrimaryId;
                        positionItem.PositionId = linkForPositionRestrictionItem.PositionId;
                        // Only stored restrictions create items here, so every item that comes
                        // from the database starts active.
                        positionItem.IsActive = true;

                        // The display name is looked up in the loaded position list, in the
                        // current user's language.
                        positionItem.PositionName =
                            this.result.BettermentPositionList.GetItem(positionItem.PositionId).MyLanguageList.GetItem(PromotionalOfficePrincipalBase.User.Language)
                                .Value;
                        
                        colorSize.Positions.Add(positionItem);
                    }
                }

                this.result.Betterments.Add(dialogItem);
            }
        }

        /// <summary>
        /// Runs one text query and turns each row into a ColorSizeHelper. The subquery limits rows
        /// to articles listed as betterments of articleId in LinkForBettermentRestriction, and the
        /// LEFT joins keep a row even when a name is missing in the user's language.
        /// </summary>
        private static IEnumerable<ColorSizeHelper> GetColorSizeHelperList(long articleId)
        {
            List<ColorSizeHelper> colorSizeHelperList = new List<ColorSizeHelper>();

            using (var connectionManager = Database.GetConnectionManager())
            {
                using (var cmd = connectionManager.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;

                    cmd.CommandText = @"
SELECT 
    [LinkArticleColorSize].[LinkArticleColorSizeId],
    [ArticleLanguage].[Value] AS 'ArticleName',
    [LinkArticleColorSize].[ColorId] AS 'ColorId',
    [ColorLanguage].[Value] AS 'ColorName',
    [LinkArticleColorSize].[SizeId] AS 'SizeId',
    [SizeLanguage].[Value] AS 'SizeName',
    [LinkArticleColorSize].[ArticleId]
FROM 
    [LinkArticleColorSize]
        LEFT OUTER JOIN [ArticleLanguage] 
            ON 
                    [LinkArticleColorSize].[ArticleId] = [ArticleLanguage].[ArticleId]
                AND
                    [ArticleLanguage].[Language] = @LanguageId
                AND
                    [ArticleLanguage].[ArticleLanguageTypeId] = 1
        LEFT OUTER JOIN [ColorLanguage]
            ON 
                    [LinkArticleColorSize].[ColorId] = [ColorLanguage].[ColorId]
                AND
                    [ColorLanguage].[Language] = @LanguageId
        LEFT OUTER JOIN [SizeLanguage]
            ON 
                    [LinkArticleColorSize].[SizeId] = [SizeLanguage].[SizeId]
                AND
                    [SizeLanguage].[Language] = @LanguageId
WHERE 
    [LinkArticleColorSize].[ArticleId] IN 
    (
        SELECT 
            [LinkForBettermentRestriction].[BettermentId] 
        FROM 
            [LinkForBettermentRestriction] 
        WHERE 
            [LinkForBettermentRestriction].[ArticleId] = @ArticleId
    )";
                    
                    cmd.Parameters.Add("ArticleId", SqlType.BigInt).Value = articleId;
                    // The language tables are matched on the two-letter ISO code of the current
                    // user's culture, so all three names follow the user's language.
                    cmd.Parameters.Add("LanguageId", SqlType.VarChar, 15).Value = PromotionalOfficePrincipalBase.User.Language.Culture.TwoLetterISOLanguageName;

                    using (SafeDataReader dataReader = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (dataReader.Read())
                        {
                            // The helper reads columns by position, so the SELECT list must keep
                            // its order; SafeDataReader turns a NULL name from the LEFT joins into
                            // an empty string.
                            colorSizeHelperList.Add(new ColorSizeHelper(dataReader));
                        }
                    }
                }
            }

            return colorSizeHelperList;
        }

        /// <summary>
        /// On the client the command goes through DataPortal.Execute; in any other execution
        /// location DataPortal_Execute runs directly in this process.
        /// </summary>
        internal static BettermentAndPositionRestrictionDialogObject Execute(long articleId)
        {
            var cmd = new BettermentAndPositionRestrictionDialogCreateObjectCommand(articleId);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    // The data portal returns the executed command, which can be a serialized
                    // copy, so cmd is reassigned before result is read.
                    cmd = DataPortal.Execute(cmd);
                }
                catch (DataPortalException ex)
                {
                    // Rethrows the exception raised inside DataPortal_Execute rather than the
                    // portal's wrapper, so callers get InvalidOperationException and the like
                    // directly.
                    throw ex.BusinessException;
                }
            }
            else
            {
                cmd.DataPortal_Execute();
            }

            // These steps run after both paths. Positions are completed first, then the object is
            // marked as not new so that a save treats it as existing, and validation rules run
            // last on the finished lists.
            cmd.result.CompletePositionsLists();
            cmd.result.MarkAsOld();
            cmd.result.CheckValidationRules();

            return cmd.result;
        }

        // helper-classes ----------------------------
        private class ColorSizeHelper
        {
            /// <summary>
            /// Reads columns by ordinal; the order must match the SELECT list in
            /// GetColorSizeHelperList, where column 1 is the article name used as BettermentName.
            /// </summary>
            public ColorSizeHelper(SafeDataReader dr)
            {
                this.LinkArticleColorSizeId = dr.GetInt64(0);
                this.BettermentName = dr.GetString(1);
                this.ColorId = dr.GetInt64(2);
                this.ColorName = dr.GetString(3);
                this.SizeId = dr.GetInt64(4);
                this.SizeName = dr.GetString(5);
                this.ArticleId = dr.GetInt64(6);
            }

            public long LinkArticleColorSizeId { get; private set; }

            public string BettermentName { get; private set; }

            public long ArticleId { get; private set; }

            /// <summary>
            /// Example: color 5 named "Red" with size 7 named "XL" gives "Red / XL". Color 1 with
            /// size 7 gives "XL". Color 1 with size 1 gives the translated placeholder.
            /// </summary>
            public string ColorSizeName
            {
                get
                {
                    string colorSizeName = string.Empty;
                    // A color or size id of 1 is left out of the name. The separator is added only
                    // when a non-empty color name came first.
                    if (this.ColorId != 1)
                    {
                        colorSizeName = this.ColorName;
                    }

                    if (this.SizeId != 1)
                    {
                        if (!string.IsNullOrEmpty(colorSizeName))
                        {
                            colorSizeName += @" / ";
                        }

                        colorSizeName += this.SizeName;
                    }

                    if (string.IsNullOrEmpty(colorSizeName))
                    {
                        ITranslatorModule translatorModule = DefaultApplicationContext.Current.GetService<ITranslatorModule>();

                        colorSizeName = translatorModule.GetLanguageString(@"keine");
                    }

                    return colorSizeName;
                }
            }

            private string SizeName { get; set; }

            private long SizeId { get; set; }

            private string ColorName { get; set; }

            private long ColorId { get; set; }
        }
    }
}
