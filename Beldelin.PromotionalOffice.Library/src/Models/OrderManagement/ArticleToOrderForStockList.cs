/*
 * Loads a child list of articles to order for stock from the [ArticleToOrderForStock] table,
 * filtered by an ArticleToOrderSearchFilter. CreateList hands the filter to the CSLA data portal,
 * which calls Child_Fetch. Child_Fetch opens a connection and lets PrepareFetch build a SELECT
 * whose WHERE clause holds only the filter fields that are set. It then adds one item per returned
 * row. AddToWhereText joins the conditions with AND, so a filter with nothing set selects every
 * row.
 */
using System;
using System.Data;
using System.Text;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.OrderManagement
{
    [Serializable]
    public class ArticleToOrderForStockList : DisposableBusinessListBase<ArticleToOrderForStockList, ArticleToOrderForStockItem>
    {
        /// <summary>
        /// Called when data binding adds a row: creates a fresh child item, appends it and returns
        /// it so the bound control can edit it.
        /// </summary>
        protected override object AddNewCore()
        {
            ArticleToOrderForStockItem item = ArticleToOrderForStockItem.NewObject();
            Add(item);
            return item;
        }

        #region Endpoints

        /// <summary>
        /// Private so the list can only be made through CreateNew or CreateList, which go through
        /// the data portal.
        /// </summary>
        private ArticleToOrderForStockList() { }

        /// <summary>
        /// Creates an empty list as a child object through the data portal, so a parent object can
        /// own and save it.
        /// </summary>
        internal static ArticleToOrderForStockList CreateNew()
        {
            return DataPortal.CreateChild<ArticleToOrderForStockList>();
        }
        /// <summary>
        /// The filter is passed on unchanged as the criteria that Child_Fetch receives.
        /// </summary>
        internal static ArticleToOrderForStockList CreateList(ArticleToOrderSearchFilter filter)
        {
            return DataPortal.FetchChild<ArticleToOrderForStockList>(filter);
        }

        #endregion

        #region DataPortal

        private void Child_Fetch(ArticleToOrderSearchFilter criteria)
        {
            RaiseListChangedEvents = false;
            using (ConnectionManager <SqlConnection> cm = Database.GetConnectionManager())
            {
                using (SqlCommand cmd = cm.CreateCommand())
                {
                    // Must run before ExecuteReader, because it sets both CommandText and the
                    // parameters.
                    PrepareFetch(cmd, criteria);
                    using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            // Each row is turned into an item by the item's GetObject, which reads
                            // the columns from the reader.
                            Add(ArticleToOrderForStockItem.GetObject(dr));
                        }
                    }
                }
            }
            RaiseListChangedEvents = true;
        }

        private static void PrepareFetch(SqlCommand cm, ArticleToOrderSearchFilter criteria)
        {
            StringBuilder sbWherePart = new StringBuilder();
            if (criteria.SupplierId.HasValue)
            {
                AddToWhereText(sbWherePart, "[ArticleToOrderForStock].[SupplierId] = @SupplierId");
                cm.Parameters.Add("@SupplierId", SqlType.BigInt).Value = criteria.SupplierId.Value;
            }
            if (criteria.StorageLocationId.HasValue)
            {
                AddToWhereText(sbWherePart, "[ArticleToOrderForStock].[StorageLocationId] = @StorageLocationId");
                cm.Parameters.Add("@StorageLocationId", SqlType.Int).Value = criteria.StorageLocationId;
            }
            // Null or empty text adds no condition. The value is wrapped in % so it matches
            // anywhere inside the article number.
            if (!string.IsNullOrEmpty(criteria.ArticleNumber))
            {
                AddToWhereText(sbWherePart, "[ArticleToOrderForStock].[ArticleNumber] LIKE @ArticleNumber ");
                cm.Parameters.AddWithValue("@ArticleNumber", string.Format("%{0}%", criteria.ArticleNumber));
            }
            // ArticleOrderNumber is matched against the MyArticleNumber column, not against
            // ArticleNumber.
            if (!string.IsNullOrEmpty(criteria.ArticleOrderNumber))
            {
                AddToWhereText(sbWherePart, "[ArticleToOrderForStock].[MyArticleNumber] LIKE @MyArticleNumber ");
                cm.Parameters.AddWithValue("@MyArticleNumber", string.Format("%{0}%", criteria.ArticleOrderNumber));
            }
            if (criteria.ColorId.HasValue)
            {
                AddToWhereText(sbWherePart, "[ArticleToOrderForStock].[ColorId] = @ColorId");
                cm.Parameters.AddWithValue("@ColorId", criteria.ColorId);
            }
            if (criteria.SizeId.HasValue)
            {
                AddToWhereText(sbWherePart, "[ArticleToOrderForStock].[SizeId] = @SizeId");
                cm.Parameters.AddWithValue("@SizeId", criteria.SizeId);
            }
            // When the flag is set, only rows whose StockType differs from it are kept.
            if (criteria.StockArticle.HasValue)
            {
                AddToWhereText(sbWherePart, "[ArticleToOrderForStock].[StockType] != @IsStockArticle");
                cm.Parameters.AddWithValue("IsStockArticle", criteria.StockArticle);
            }
            // A null list means no product-group filter. An empty list keeps only articles that
            // appear in no product group. Otherwise, articles in any of the listed groups are
            // kept.
            if (criteria.ArticleGroupIdList != null)
            {
                if (criteria.ArticleGroupIdList.Count == 0)
                {
                    AddToWhereText(sbWherePart, "[ArticleToOrderForStock].[ArticleId] NOT IN (SELECT DISTINCT [ArticleId] FROM [Article_ProductGroup])");
                }
                else
                {
                    // Builds the ids as comma-separated text, e.g. [3, 7] becomes "3,7", which is
                    // placed directly inside the IN (...) list.
                    StringBuilder sbProductGroupId = new StringBuilder();
                    foreach (long pdId in criteria.ArticleGroupIdList)
                    {
                        if (sbProductGroupId.Length == 0)
                        {
                            sbProductGroupId.AppendFormat("{0}", pdId);
                        }
                        else
                        {
                            sbProductGroupId.AppendFormat(",{0}", pdId);
                        }
                    }
                    AddToWhereText(sbWherePart, string.Format("[ArticleToOrderForStock].[ArticleId] IN (SELECT [ArticleId] FROM [Article_ProductGroup] WHERE [Article_ProductGroup].[ProductGroupId] IN ({0}))", sbProductGroupId));
                }
            }
            // SELECT * returns every column of the table, so the item's GetObject can read
            // whatever columns it needs.
            StringBuilder sbCommand = new StringBuilder("SELECT * FROM [ArticleToOrderForStock]");
            if (sbWherePart.Length > 0)
            {
                sbCommand.AppendFormat(" WHERE {0}", sbWherePart);
            }
            cm.CommandText = sbCommand.ToString();
            cm.CommandType = CommandType.Text;
        }

        /// <summary>
        /// Puts " AND " only between conditions, never before the first one, and writes each piece
        /// on its own line.
        /// </summary>
        private static void AddToWhereText(StringBuilder stringBuilder, string text)
        {
            if (stringBuilder.Length > 0)
            {
                stringBuilder.AppendLine(" AND ");
            }
            stringBuilder.AppendLine(text);
        }
        #endregion
    }
}
