/*
 * Builds a stock value statistic from four result sets returned by one batched SQL text, each a
 * per-article-color-size summary of quantity, price and localized names. Execute is the entry
 * point: on the client it sends the command through the CSLA data portal, elsewhere it runs
 * DataPortal_Execute in process, and either way it returns the collection held in _result.
 * DataPortal_Execute opens a connection, sets the SQL via AddCommandText, binds the user's
 * two-letter language and hands each result set in turn to the collection's AddFromSearch, with an
 * enum value naming which of the four sets it is.
 */
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Statics;
using System;

namespace Beldelin.PromotionalOffice.Library.Statics.Commands
{
    using Csla;
    using Csla.Security;
    using Devart.Data.SqlServer;
    using Beldelin.PromotionalOffice.Common.Security;
    using System.Data;

    /// <summary>
    /// Serializable lets the data portal carry the command, including its filled _result, across a
    /// process boundary and back.
    /// </summary>
    [ Serializable ]
    internal class CreateStorageValueStatisticCommand : POCommandBase<CreateStorageValueStatisticCommand>
    {
        /// <summary>
        /// Set only by DataPortal_Execute and read by Execute afterwards, so it stays null until
        /// the command has run.
        /// </summary>
        StorageValueStatisticCollection _result;

        protected override void DataPortal_Execute()
        {
            _result = new StorageValueStatisticCollection();
            // The using blocks dispose the command and the connection manager even when reading
            // throws.
            using(var connectionManager = Database.GetConnectionManager())
            {
                using(var cmd = connectionManager.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    AddCommandText(cmd);

                    // The SQL reuses @LanguageId for the article name, color and size lookups, so
                    // a German culture binds "de". Those joins are LEFT OUTER, so a missing
                    // translation leaves the name column null and does not drop the row.
                    cmd.Parameters.Add("LanguageId", SqlType.VarChar, 15).Value = PromotionalOfficePrincipalBase.User.Language.Culture.TwoLetterISOLanguageName;

                    using(var reader = cmd.ExecuteSafeReader())
                    {
                        // The four AddFromSearch calls must follow the order of the SELECT
                        // statements in AddCommandText: NextResult advances to the next
                        // statement's rows, and the enum value tells the collection which set the
                        // rows came from, so reordering either side mislabels the figures.
                        _result.AddFromSearch(reader, StorageValueStatisticCollection.QueryTypeEnum.StorageWithoutBetterment);
                        reader.NextResult();
                        _result.AddFromSearch(reader, StorageValueStatisticCollection.QueryTypeEnum.StorageWithBetterment);
                        reader.NextResult();
                        _result.AddFromSearch(reader, StorageValueStatisticCollection.QueryTypeEnum.InOpenBettermentOrders);
                        reader.NextResult();
                        _result.AddFromSearch(reader, StorageValueStatisticCollection.QueryTypeEnum.InPackingListsFromBettermentOrders);
                    }
                }
            }
        }

        /// <summary>
        /// Every statement returns the same eleven columns in the same order: LinkArticleColorSize
        /// id, article number, own article number, article name, summed quantity, the largest unit
        /// value (MAX), a unit price, color name, size name, and the buying price base quantity
        /// amount and unit. The price is the active StockPrice if one exists, otherwise the Price
        /// of a matching non-selling Relay with quantity 1. Rows are grouped per
        /// LinkArticleColorSize id, and the price and name columns are part of the grouping, so
        /// each distinct price combination for one id becomes its own row.
        /// </summary>
        private void AddCommandText(SqlCommand cmd)
        {
            cmd.CommandType = System.Data.CommandType.Text;
            // The first two statements split current stock by HandleLACS, zero first and then
            // nonzero, and skip rows with zero quantity. For example, two stock rows for one id
            // with amounts 5 and 3 yield one row with 8. The third statement sums ordered minus
            // delivered quantity over positions with nonzero HandleLacs in orders not marked
            // complete. The fourth sums IndentDeliveryQuantityAmount over the positions of packing
            // lists that reference an order and are not closed.
            cmd.CommandText = @"
-- physikalisch auf lager nicht veredelt
SELECT 
    [Stock].[LinkArticleColorSizeId],
    [Article].[ArticleNumber],
    [Article].[MyArticleNumber],
    [ArticleLanguage].[Value],
    SUM([Stock].[QuantityTotalAmount]),
    MAX([Stock].[QuantityTotalUnit]),
    COALESCE([StockPrice].[StockPrice], [Relay].[Price]),
    [ColorLanguage].[Value],
    [SizeLanguage].[Value],
    [Article].[BuyingPriceBaseQuantityAmount],
    [Article].[BuyingPriceBaseQuantityUnit]
FROM 
    [Stock]
        LEFT OUTER JOIN [LinkArticleColorSize] ON [Stock].[LinkArticleColorSizeId] = [LinkArticleColorSize].[LinkArticleColorSizeId]
        LEFT OUTER JOIN [Article] ON [LinkArticleColorSize].[ArticleId] = [Article].[ArticleId]
        LEFT OUTER JOIN [ArticleLanguage] ON [Article].[ArticleId] = [ArticleLanguage].[ArticleId] AND [ArticleLanguage].[ArticleLanguageTypeId] = 1 AND [ArticleLanguage].[Language] = @LanguageId
        LEFT OUTER JOIN [StockPrice] ON [LinkArticleColorSize].[LinkArticleColorSizeId] = [StockPrice].[LacsId] AND [StockPrice].[IsActive] = 1
        LEFT OUTER JOIN [ColorLanguage] ON [LinkArticleColorSize].[ColorId] = [ColorLanguage].[ColorId] AND [ColorLanguage].[Language] = @LanguageId
        LEFT OUTER JOIN [SizeLanguage] ON [LinkArticleColorSize].[SizeId] = [SizeLanguage].[SizeId] AND [SizeLanguage].[Language] = @LanguageId
        LEFT OUTER JOIN [Relay] ON [LinkArticleColorSize].[LinkArticleColorSizeId] = [Relay].[TargetId] AND [Relay].[PrimaryReferenceTypeId] = 14 AND [Relay].[Quantity] = 1 AND [Relay].[IsSellingRelay] = 0
WHERE 
    [Stock].[QuantityTotalAmount] != 0
    AND
    [Stock].[HandleLACS] = 0
GROUP BY 
    [Stock].[LinkArticleColorSizeId],
    [Article].[ArticleNumber],
    [Article].[MyArticleNumber],
    [ArticleLanguage].[Value],
    COALESCE([StockPrice].[StockPrice], [Relay].[Price]),
    [ColorLanguage].[Value],
    [SizeLanguage].[Value],
    [Article].[BuyingPriceBaseQuantityAmount],
    [Article].[BuyingPriceBaseQuantityUnit],
    [Relay].[Price]
    
-- physikalisch auf lager veredelt
SELECT 
    [Stock].[LinkArticleColorSizeId],
    [Article].[ArticleNumber],
    [Article].[MyArticleNumber],
    [ArticleLanguage].[Value],
    SUM([Stock].[QuantityTotalAmount]),
    MAX([Stock].[QuantityTotalUnit]),
    COALESCE([StockPrice].[StockPrice], [Relay].[Price]),
    [ColorLanguage].[Value],
    [SizeLanguage].[Value],
    [Article].[BuyingPriceBaseQuantityAmount],
    [Article].[BuyingPriceBaseQuantityUnit]
FROM 
    [Stock] 
        LEFT OUTER JOIN [LinkArticleColorSize] ON [Stock].[LinkArticleColorSizeId] = [LinkArticleColorSize].[LinkArticleColorSizeId]
        LEFT OUTER JOIN [Article] ON [LinkArticleColorSize].[ArticleId] = [Article].[ArticleId]
        LEFT OUTER JOIN [ArticleLanguage] ON [Article].[ArticleId] = [ArticleLanguage].[ArticleId] AND [ArticleLanguage].[ArticleLanguageTypeId] = 1 AND [ArticleLanguage].[Language] = @LanguageId
        LEFT OUTER JOIN [StockPrice] ON [LinkArticleColorSize].[LinkArticleColorSizeId] = [StockPrice].[LacsId] AND [StockPrice].[IsActive] = 1
        LEFT OUTER JOIN [ColorLanguage] ON [LinkArticleColorSize].[ColorId] = [ColorLanguage].[ColorId] AND [ColorLanguage].[Language] = @LanguageId
        LEFT OUTER JOIN [SizeLanguage] ON [LinkArticleColorSize].[SizeId] = [SizeLanguage].[SizeId] AND [SizeLanguage].[Language] = @LanguageId
        LEFT OUTER JOIN [Relay] ON [LinkArticleColorSize].[LinkArticleColorSizeId] = [Relay].[TargetId] AND [Relay].[PrimaryReferenceTypeId] = 14 AND [Relay].[Quantity] = 1 AND [Relay].[IsSellingRelay] = 0
WHERE 
    [Stock].[QuantityTotalAmount] != 0
    AND
    [Stock].[HandleLACS] != 0
GROUP BY 
    [Stock].[LinkArticleColorSizeId],
    [Article].[ArticleNumber],
    [Article].[MyArticleNumber],
    [ArticleLanguage].[Value],
    [StockPrice].[StockPrice],
    [ColorLanguage].[Value],
    [SizeLanguage].[Value],
    [Article].[BuyingPriceBaseQuantityAmount],
    [Article].[BuyingPriceBaseQuantityUnit],
    [Relay].[Price]

-- was ist beim veredler in offenen bestellungen:
SELECT 
    [OrderPosition].[LinkArticleColorSizeId],
    [Article].[ArticleNumber],
    [Article].[MyArticleNumber],
    [ArticleLanguage].[Value],
    SUM([OrderPosition].[OrderedQuantityAmount] - [OrderPosition].[DeliveredQuantityAmount]),
    MAX([OrderPosition].[OrderedQuantityUnit]),
    COALESCE([StockPrice].[StockPrice], [Relay].[Price]),
    [ColorLanguage].[Value],
    [SizeLanguage].[Value],
    [Article].[BuyingPriceBaseQuantityAmount],
    [Article].[BuyingPriceBaseQuantityUnit]
FROM 
    [Order]
        LEFT OUTER JOIN [OrderPosition]
            ON 
                [Order].[OrderId] = [OrderPosition].[OrderId]
        LEFT OUTER JOIN [LinkArticleColorSize] ON [OrderPosition].[LinkArticleColorSizeId] = [LinkArticleColorSize].[LinkArticleColorSizeId]
        LEFT OUTER JOIN [Article] ON [LinkArticleColorSize].[ArticleId] = [Article].[ArticleId]
        LEFT OUTER JOIN [ArticleLanguage] ON [Article].[ArticleId] = [ArticleLanguage].[ArticleId] AND [ArticleLanguage].[ArticleLanguageTypeId] = 1 AND [ArticleLanguage].[Language] = @LanguageId
        LEFT OUTER JOIN [StockPrice] ON [LinkArticleColorSize].[LinkArticleColorSizeId] = [StockPrice].[LacsId] AND [StockPrice].[IsActive] = 1
        LEFT OUTER JOIN [ColorLanguage] ON [LinkArticleColorSize].[ColorId] = [ColorLanguage].[ColorId] AND [ColorLanguage].[Language] = @LanguageId
        LEFT OUTER JOIN [SizeLanguage] ON [LinkArticleColorSize].[SizeId] = [SizeLanguage].[SizeId] AND [SizeLanguage].[Language] = @LanguageId
        LEFT OUTER JOIN [Relay] ON [LinkArticleColorSize].[LinkArticleColorSizeId] = [Relay].[TargetId] AND [Relay].[PrimaryReferenceTypeId] = 14 AND [Relay].[Quantity] = 1 AND [Relay].[IsSellingRelay] = 0
WHERE
        [Order].[IsComplete] = 0
    AND
        [OrderPosition].[HandleLacs] != 0
GROUP BY 
    [OrderPosition].[LinkArticleColorSizeId],
    [Article].[ArticleNumber],
    [Article].[MyArticleNumber],
    [ArticleLanguage].[Value],
    [StockPrice].[StockPrice],
    [ColorLanguage].[Value],
    [SizeLanguage].[Value],
    [Article].[BuyingPriceBaseQuantityAmount],
    [Article].[BuyingPriceBaseQuantityUnit],
    [Relay].[Price]
    
-- Menge in noch nicht gelieferten Packlisten zu veredelungsbestellungen?
SELECT 
    [PackingListPosition].[LinkArticleColorSizeId],
    [Article].[ArticleNumber],
    [Article].[MyArticleNumber],
    [ArticleLanguage].[Value],
    SUM([PackingListPosition].[IndentDeliveryQuantityAmount]),
    MAX([PackingListPosition].[IndentDeliveryQuantityUnit]),
    COALESCE([StockPrice].[StockPrice], [Relay].[Price]),
    [ColorLanguage].[Value],
    [SizeLanguage].[Value],
    [Article].[BuyingPriceBaseQuantityAmount],
    [Article].[BuyingPriceBaseQuantityUnit]
FROM 
    [PackingList]
        LEFT OUTER JOIN [PackingListPosition]
            ON [PackingList].[PackingListId] = [PackingListPosition].[PackingListId]
        LEFT OUTER JOIN [LinkArticleColorSize] ON [PackingListPosition].[LinkArticleColorSizeId] = [LinkArticleColorSize].[LinkArticleColorSizeId]
        LEFT OUTER JOIN [Article] ON [LinkArticleColorSize].[ArticleId] = [Article].[ArticleId]
        LEFT OUTER JOIN [ArticleLanguage] ON [Article].[ArticleId] = [ArticleLanguage].[ArticleId] AND [ArticleLanguage].[ArticleLanguageTypeId] = 1 AND [ArticleLanguage].[Language] = @LanguageId
        LEFT OUTER JOIN [StockPrice] ON [LinkArticleColorSize].[LinkArticleColorSizeId] = [StockPrice].[LacsId] AND [StockPrice].[IsActive] = 1
        LEFT OUTER JOIN [ColorLanguage] ON [LinkArticleColorSize].[ColorId] = [ColorLanguage].[ColorId] AND [ColorLanguage].[Language] = @LanguageId
        LEFT OUTER JOIN [SizeLanguage] ON [LinkArticleColorSize].[SizeId] = [SizeLanguage].[SizeId] AND [SizeLanguage].[Language] = @LanguageId
        LEFT OUTER JOIN [Relay] ON [LinkArticleColorSize].[LinkArticleColorSizeId] = [Relay].[TargetId] AND [Relay].[PrimaryReferenceTypeId] = 14 AND [Relay].[Quantity] = 1 AND [Relay].[IsSellingRelay] = 0
WHERE
    [PackingList].[OrderId] != 0
    AND
    [PackingList].[IsClosed] = 0
GROUP BY
    [PackingListPosition].[LinkArticleColorSizeId],
    [Article].[ArticleNumber],
    [Article].[MyArticleNumber],
    [ArticleLanguage].[Value],
    [StockPrice].[StockPrice],
    [ColorLanguage].[Value],
    [SizeLanguage].[Value],
    [Article].[BuyingPriceBaseQuantityAmount],
    [Article].[BuyingPriceBaseQuantityUnit],
    [Relay].[Price]";
        }

        /// <summary>
        /// Entry point used by StatisticFactory. It picks where the query runs from the CSLA
        /// logical execution location and returns the filled collection.
        /// </summary>
        public static StorageValueStatisticCollection Execute()
        {
            var cmd = new CreateStorageValueStatisticCommand();
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    // The command returned by the portal is the one that carries _result, so the
                    // reassignment is needed before reading it.
                    cmd = DataPortal.Execute(cmd);
                }
                catch(DataPortalException ex)
                {
                    // Unwraps the portal exception so callers see the exception thrown inside
                    // DataPortal_Execute.
                    throw ex.BusinessException;
                }
            }
            else
            {
                // This path is already off the client, so the query runs in process without
                // another portal call.
                cmd.DataPortal_Execute();
            }

            return cmd._result;
        }
    }
}
