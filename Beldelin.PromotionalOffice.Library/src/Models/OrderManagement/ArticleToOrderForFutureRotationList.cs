/*
 * Builds a list with one entry per article-color-size link and storage location, holding four
 * quantities: stock on hand, quantity still due from purchase orders, quantity needed by open
 * indents, and minimum stock. Child_Fetch runs four SQL queries one after another on one
 * connection, each prepared by PrepareCommand. PrepareCommand binds the user's language and
 * splices the same filter conditions into the query's {0} slot. Each result row is matched to an
 * existing entry through GetItem, added if new, and then gets the one quantity that query
 * supplies. Callers get the list through the two static factories, which go through the CSLA data
 * portal.
 */
using System;
using System.Data;
using System.Text;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.Library;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.OrderManagement
{
    /// <summary>
    /// Serializable so CSLA can carry the list and its items across the data portal.
    /// </summary>
    [Serializable]
    public class ArticleToOrderForFutureRotationList : DisposableBusinessListBase<ArticleToOrderForFutureRotationList, ArticleToOrderForFutureRotationItem>
    {
        #region Constructors

        /// <summary>
        /// Private, so instances come only from the factory methods below through the data portal.
        /// </summary>
        private ArticleToOrderForFutureRotationList()
        {
        }

        #endregion

        #region Fetch

        /// <summary>
        /// Called by DataPortal.FetchChild with the filter passed to CreateList. Items keep the
        /// order in which they were first seen: stock rows first, then keys that only later queries
        /// return. An entry returned by only some queries keeps whatever its item type holds for
        /// the quantities that were never assigned.
        /// </summary>
        private void Child_Fetch(ArticleToOrderSearchFilter filter)
        {
            // Suppresses a ListChanged event for every Add during the bulk load; it is switched
            // back on after all four readers are done.
            RaiseListChangedEvents = false;

            // All four commands share this connection manager, and each reader is disposed before
            // the next command runs.
            using (var connectionManager = Database.GetConnectionManager())
            {
                #region SQL Statement

                // Summe aller lagerbestände, die nicht 0 sind
                using (var cm = connectionManager.CreateCommand())
                {
                    // Columns 0 to 7 have the same layout in all four queries, so GetObject can
                    // read any of them; columns 8 and 9 are the amount and unit for the converter.
                    // Only rows with HandleLACS = 0 and a nonzero amount are summed per location
                    // and article variant, and MAX yields a single unit value per group.
                    PrepareCommand(cm, filter, @"
-- Summe aller lagerbestände, die nicht 0 sind
SELECT 
    [Stock].[StorageLocationId], 
    [Stock].[LinkArticleColorSizeId], 
    [LinkArticleColorSize].[ArticleId],
    [LinkArticleColorSize].[SizeId],
    [LinkArticleColorSize].[ColorId],
    [ArticleLanguage].[Value],
    [Article].[ArticleNumber],
    [LinkSupplier].[SourceId],
    SUM([Stock].[QuantityTotalAmount]),
    MAX([Stock].[QuantityTotalUnit])
FROM 
    [Stock] 
    INNER JOIN [LinkArticleColorSize] ON [Stock].[LinkArticleColorSizeId] = [LinkArticleColorSize].[LinkArticleColorSizeId]
    INNER JOIN [Article] ON [LinkArticleColorSize].[ArticleId] = [Article].[ArticleId]
    LEFT OUTER JOIN [LinkSupplier] ON [Article].[ArticleId] = [LinkSupplier].[TargetId] AND [LinkSupplier].[PrimaryReferenceTypeId] = 8
    LEFT OUTER JOIN [ArticleLanguage] ON [LinkArticleColorSize].[ArticleId] = [ArticleLanguage].[ArticleId] AND [ArticleLanguage].[ArticleLanguageTypeId] = 1 AND [ArticleLanguage].[Language] = @language
WHERE
        [Stock].[HandleLACS] = 0
    AND
        [Stock].[QuantityTotalAmount] != 0
    AND
        [Article].[IsBase] = 1 AND [Article].[IsActive] = 1 AND [Article].[IsTemp] = 0
    {0}
GROUP BY 
    [Stock].[StorageLocationId],
    [Stock].[LinkArticleColorSizeId], 
    [LinkArticleColorSize].[ArticleId],
    [LinkArticleColorSize].[SizeId],
    [LinkArticleColorSize].[ColorId],
    [ArticleLanguage].[Value],
    [Article].[ArticleNumber],
    [LinkSupplier].[SourceId]");

                    // The CSLA SafeDataReader returns default values instead of throwing on
                    // database nulls, for example for the language text from the left join.
                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            // Built from columns 0 to 7; when a matching entry already exists,
                            // this object serves only as the search key and is dropped.
                            var newListItem = ArticleToOrderForFutureRotationItem.GetObject(dr);
                            var itemInList = GetItem(newListItem);

                            if (itemInList == null)
                            {
                                Add(newListItem);
                                itemInList = newListItem;
                            }

                            // This is an assignment, not an addition. If a second row arrives for
                            // the same key, for example one differing only in supplier SourceId or
                            // language text, it replaces the value set by the first row.
                            itemInList.QuantityOnStock = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 8, 9);
                        }
                    }
                }

                // Auslesen der Bestellpositionen, die noch reinkommen
                using (var cm = connectionManager.CreateCommand())
                {
                    // The open amount is ordered minus delivered, and only positive amounts count.
                    // Only orders that are not complete are included, positions with
                    // ContainsBetterment set are left out, and the storage location comes from the
                    // order header.
                    PrepareCommand(cm, filter, @"
-- Auslesen der Bestellpositionen, die noch reinkommen
SELECT
    [Order].[StorageLocationId],
    [OrderPosition].[LinkArticleColorSizeId],
    [LinkArticleColorSize].[ArticleId],
    [LinkArticleColorSize].[SizeId],
    [LinkArticleColorSize].[ColorId],
    [ArticleLanguage].[Value],
    [Article].[ArticleNumber],
    [LinkSupplier].[SourceId],
    SUM([OrderPosition].[OrderedQuantityAmount] - [OrderPosition].[DeliveredQuantityAmount]),
    MAX([OrderPosition].[OrderedQuantityUnit])
FROM 
    [OrderPosition] 
    LEFT OUTER JOIN [Order] ON [OrderPosition].[OrderId] = [Order].[OrderId]
    INNER JOIN [LinkArticleColorSize] ON [OrderPosition].[LinkArticleColorSizeId] = [LinkArticleColorSize].[LinkArticleColorSizeId]
    INNER JOIN [Article] ON [LinkArticleColorSize].[ArticleId] = [Article].[ArticleId]
    LEFT OUTER JOIN [LinkSupplier] ON [Article].[ArticleId] = [LinkSupplier].[TargetId] AND [LinkSupplier].[PrimaryReferenceTypeId] = 8
    LEFT OUTER JOIN [ArticleLanguage] ON [LinkArticleColorSize].[ArticleId] = [ArticleLanguage].[ArticleId] AND [ArticleLanguage].[ArticleLanguageTypeId] = 1 AND [ArticleLanguage].[Language] = @language
WHERE 
        [Order].[IsComplete] = 0
    AND
        [OrderPosition].[OrderedQuantityAmount] - [OrderPosition].[DeliveredQuantityAmount] > 0
    AND
        [OrderPosition].[ContainsBetterment] = 0
    AND
        [Article].[IsBase] = 1 AND [Article].[IsActive] = 1 AND [Article].[IsTemp] = 0
    {0}
GROUP BY 
    [Order].[StorageLocationId],
    [OrderPosition].[LinkArticleColorSizeId], 
    [LinkArticleColorSize].[ArticleId],
    [LinkArticleColorSize].[SizeId],
    [LinkArticleColorSize].[ColorId],
    [ArticleLanguage].[Value],
    [Article].[ArticleNumber],
    [LinkSupplier].[SourceId]");

                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            var newListItem = ArticleToOrderForFutureRotationItem.GetObject(dr);
                            var itemInList = GetItem(newListItem);

                            if (itemInList == null)
                            {
                                Add(newListItem);
                                itemInList = newListItem;
                            }

                            // Only this property is set here; stock and the other quantities stay
                            // as earlier queries or the item left them.
                            itemInList.QuantityInPurchaseOrders = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 8, 9);
                        }
                    }
                }

                // Auslesen der Auftragspositionen
                using (var cm = connectionManager.CreateCommand())
                {
                    // Sums missing, ordered and reserved amounts per group. Unlike the other three
                    // queries, this one also excludes production and expense articles.
                    PrepareCommand(cm, filter, @"
-- Auslesen der Auftragspositionen
SELECT 
    [Indent].[StorageLocationId],
    [IndentPosition].[LinkArticleColorSizeId],
    [LinkArticleColorSize].[ArticleId],
    [LinkArticleColorSize].[SizeId],
    [LinkArticleColorSize].[ColorId],
    [ArticleLanguage].[Value],
    [Article].[ArticleNumber],
    [LinkSupplier].[SourceId],
    SUM([IndentManagerPositionData].[ArticleQuantityMissingAmount] + [IndentManagerPositionData].[ArticleQuantityOrderedAmount] + [IndentManagerPositionData].[ArticleQuantityReservatedAmount]) AS OpenQuantity,
    MAX([IndentManagerPositionData].[ArticleQuantityMissingUnit])
FROM 
    [IndentPosition]
    LEFT OUTER JOIN [Indent] ON [IndentPosition].[IndentId] = [Indent].[IndentId]
    LEFT OUTER JOIN [IndentManagerPositionData] ON [IndentPosition].[IndentPositionId] = [IndentManagerPositionData].[IndentPositionId]
    INNER JOIN [LinkArticleColorSize] ON [IndentPosition].[LinkArticleColorSizeId] = [LinkArticleColorSize].[LinkArticleColorSizeId]
    INNER JOIN [Article] ON [LinkArticleColorSize].[ArticleId] = [Article].[ArticleId]
    LEFT OUTER JOIN [LinkSupplier] ON [Article].[ArticleId] = [LinkSupplier].[TargetId] AND [LinkSupplier].[PrimaryReferenceTypeId] = 8
    LEFT OUTER JOIN [ArticleLanguage] ON [LinkArticleColorSize].[ArticleId] = [ArticleLanguage].[ArticleId] AND [ArticleLanguage].[ArticleLanguageTypeId] = 1 AND [ArticleLanguage].[Language] = @language
WHERE
        [Indent].[IsClosed] = 0
    AND
        [IndentManagerPositionData].[ArticleQuantityMissingAmount] + [IndentManagerPositionData].[ArticleQuantityOrderedAmount] + [IndentManagerPositionData].[ArticleQuantityReservatedAmount] != 0
    AND
        [Article].[IsBase] = 1 AND [Article].[IsActive] = 1 AND [Article].[IsTemp] = 0 AND [Article].[IsProductionArticle] = 0 AND [Article].[IsExpense] = 0
    {0}
GROUP BY
    [Indent].[StorageLocationId],
    [IndentPosition].[LinkArticleColorSizeId], 
    [LinkArticleColorSize].[ArticleId],
    [LinkArticleColorSize].[SizeId],
    [LinkArticleColorSize].[ColorId],
    [ArticleLanguage].[Value],
    [Article].[ArticleNumber],
    [LinkSupplier].[SourceId]");

                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            var newListItem = ArticleToOrderForFutureRotationItem.GetObject(dr);
                            var itemInList = GetItem(newListItem);

                            if (itemInList == null)
                            {
                                Add(newListItem);
                                itemInList = newListItem;
                            }

                            // A key first seen here gets only its indent quantity filled.
                            itemInList.QuantityNeededInIndentsOrders = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 8, 9);
                        }
                    }
                }

                // Mindestlagerbestände auslesen
                using (var cm = connectionManager.CreateCommand())
                {
                    // Has no GROUP BY: each minimum row is read as stored, and the filter text
                    // lands right after the article conditions.
                    PrepareCommand(cm, filter, @"
-- Mindestlagerbestände auslesen
SELECT 
    [ArticleMinimumAmount].[StorageLocationId],
    [ArticleMinimumAmount].[LinkArticleColorSizeId], 
    [LinkArticleColorSize].[ArticleId],
    [LinkArticleColorSize].[SizeId],
    [LinkArticleColorSize].[ColorId],
    [ArticleLanguage].[Value],
    [Article].[ArticleNumber],
    [LinkSupplier].[SourceId],
    [ArticleMinimumAmount].[QuantityAmount],
    [ArticleMinimumAmount].[QuantityUnit]
FROM 
    [ArticleMinimumAmount]
    INNER JOIN [LinkArticleColorSize] ON [ArticleMinimumAmount].[LinkArticleColorSizeId] = [LinkArticleColorSize].[LinkArticleColorSizeId]
    INNER JOIN [Article] ON [LinkArticleColorSize].[ArticleId] = [Article].[ArticleId]
    LEFT OUTER JOIN [LinkSupplier] ON [Article].[ArticleId] = [LinkSupplier].[TargetId] AND [LinkSupplier].[PrimaryReferenceTypeId] = 8
    LEFT OUTER JOIN [ArticleLanguage] ON [LinkArticleColorSize].[ArticleId] = [ArticleLanguage].[ArticleId] AND [ArticleLanguage].[ArticleLanguageTypeId] = 1 AND [ArticleLanguage].[Language] = @language
WHERE
        [ArticleMinimumAmount].[QuantityAmount] != 0
    AND
        [Article].[IsBase] = 1 AND [Article].[IsActive] = 1 AND [Article].[IsTemp] = 0
    {0}");

                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            var newListItem = ArticleToOrderForFutureRotationItem.GetObject(dr);
                            var itemInList = GetItem(newListItem);

                            if (itemInList == null)
                            {
                                Add(newListItem);
                                itemInList = newListItem;
                            }

                            // If a key has several minimum rows, the last one read is kept.
                            itemInList.StockMinimumQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 8, 9);
                        }
                    }
                }

                #endregion
            }

            RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Used by all four queries, so every filter condition must name columns that each query's
        /// joins provide.
        /// </summary>
        private void PrepareCommand(SqlCommand cm, ArticleToOrderSearchFilter filter, string query)
        {
            // The two-letter ISO name of the current user's culture, such as "de", selects the
            // ArticleLanguage text; with no text in that language, the left join yields a null
            // name.
            cm.Parameters.Add("@language", SqlType.VarChar, 15).Value = PromotionalOfficePrincipalBase.User.Language.Culture.TwoLetterISOLanguageName;

            // Collects the active conditions; left empty, the query runs with its fixed WHERE part
            // only.
            var whereString = new StringBuilder();

            // Relies on the LinkSupplier left join; once this applies, rows with no supplier link
            // drop out.
            if (filter.SupplierId != null)
            {
                AddToWhereText(whereString, "[LinkSupplier].[SourceId] = @SupplierId");
                cm.Parameters.Add("@SupplierId", SqlType.BigInt).Value = filter.SupplierId.Value;
            }

            if (filter.StorageLocationId != null)
            {
                AddToWhereText(whereString, "[StorageLocationId] = @StorageLocationId");
                cm.Parameters.Add("@StorageLocationId", SqlType.Int).Value = filter.StorageLocationId.Value;
            }

            if (!string.IsNullOrEmpty(filter.ArticleNumber))
            {
                AddToWhereText(whereString, "[Article].[ArticleNumber] LIKE @ArticleNumber ");
                // Wrapped in percent signs for a substring match, so "123" becomes "%123%" and
                // also matches "A1234".
                cm.Parameters.AddWithValue("@ArticleNumber", String.Format("%{0}%", filter.ArticleNumber));
            }

            if (!string.IsNullOrEmpty(filter.ArticleOrderNumber))
            {
                // The filter's ArticleOrderNumber is matched against the MyArticleNumber column.
                AddToWhereText(whereString, "[Article].[MyArticleNumber] LIKE @MyArticleNumber ");
                cm.Parameters.AddWithValue("@MyArticleNumber", String.Format("%{0}%", filter.ArticleOrderNumber));
            }

            if (filter.ColorId != null)
            {
                AddToWhereText(whereString, "[LinkArticleColorSize].[ColorId] = @ColorId");
                cm.Parameters.AddWithValue("@ColorId", filter.ColorId.Value);
            }

            if (filter.SizeId != null)
            {
                AddToWhereText(whereString, "[LinkArticleColorSize].[SizeId] = @SizeId");
                cm.Parameters.AddWithValue("@SizeId", filter.SizeId.Value);
            }

            // Keeps articles whose StockType differs from the given value.
            if (filter.StockArticle != null)
            {
                AddToWhereText(whereString, "[Article].[StockType] != @IsStockArticle");
                cm.Parameters.AddWithValue("IsStockArticle", filter.StockArticle);
            }

            // Null means no group filter, an empty list selects articles in no product group, and
            // a filled list selects articles in any of the listed groups.
            if (filter.ArticleGroupIdList != null)
            {
                if (filter.ArticleGroupIdList.Count == 0)
                {
                    AddToWhereText(whereString, "[LinkArticleColorSize].[ArticleId] NOT IN (SELECT DISTINCT [ArticleId] FROM [Article_ProductGroup])");
                }
                else
                {
                    var ids = new StringBuilder();

                    // Ids are longs formatted straight into the SQL rather than passed as
                    // parameters; for example, ids 4 and 7 give "4,7", and the condition ends in
                    // IN (4,7).
                    foreach (long id in filter.ArticleGroupIdList)
                    {
                        if (ids.Length == 0)
                            ids.AppendFormat("{0}", id);
                        else
                            ids.AppendFormat(",{0}", id);
                    }

                    AddToWhereText(whereString, string.Format("[LinkArticleColorSize].[ArticleId] IN (SELECT [ArticleId] FROM [Article_ProductGroup] WHERE [Article_ProductGroup].[ProductGroupId] IN ({0}))", ids));
                }
            }


            // The conditions replace {0} behind a leading AND. For example, with SupplierId and
            // ColorId set, the text becomes " AND [LinkSupplier].[SourceId] = @SupplierId"
            // followed by " AND " and the color condition, each on its own line. With no filters,
            // {0} becomes empty.
            if (whereString.Length != 0)
                cm.CommandText = string.Format(query, string.Format(" AND {0}", whereString));
            else
                cm.CommandText = string.Format(query, string.Empty);

            cm.CommandType = CommandType.Text;
        }

        /// <summary>
        /// Linear scan matching on the composite key of link id and storage location; returns null
        /// when no entry has that pair, so each row costs one pass over the list.
        /// </summary>
        private ArticleToOrderForFutureRotationItem GetItem(ArticleToOrderForFutureRotationItem searchItem)
        {
            foreach (var listItem in this)
            {
                if (listItem.LinkArticleColorSizeId == searchItem.LinkArticleColorSizeId
                    && listItem.StorageLocationId == searchItem.StorageLocationId)
                    return listItem;
            }

            return null;
        }

        /// <summary>
        /// Puts " AND " only between conditions, never before the first, and ends each piece with a
        /// line break so the spliced SQL stays readable.
        /// </summary>
        private static void AddToWhereText(StringBuilder stringBuilder, string text)
        {
            if (stringBuilder.Length != 0)
                stringBuilder.AppendLine(" AND ");

            stringBuilder.AppendLine(text);
        }

        #region Factory Methods

        /// <summary>
        /// Runs Child_Fetch through the data portal; the filter must not be null, because
        /// PrepareCommand reads its properties directly.
        /// </summary>
        public static ArticleToOrderForFutureRotationList CreateList(ArticleToOrderSearchFilter filter)
        {
            return DataPortal.FetchChild<ArticleToOrderForFutureRotationList>(filter);
        }

        /// <summary>
        /// Returns an empty list without touching the database.
        /// </summary>
        public static ArticleToOrderForFutureRotationList CreateNew()
        {
            return DataPortal.CreateChild<ArticleToOrderForFutureRotationList>();
        }

        #endregion

        #endregion
    }
}
