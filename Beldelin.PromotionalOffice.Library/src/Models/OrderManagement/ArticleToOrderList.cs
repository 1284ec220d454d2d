/*
 * Builds the order proposal list, with one ArticleToOrder row per article color/size combination
 * and direct-dispatch flag, summing how much must be ordered for indents, for free stock or for
 * future stock receipts. GetList sends the search filter through the CSLA data portal to
 * DataPortal_Fetch. That method either loads only future-rotation needs, or first runs its own SQL
 * for missing indent quantities and then merges the stock list. The three FillWith overloads share
 * GetItem to find an existing row by key before AddNew creates one, so later sources add to rows
 * made by earlier ones. The Has... properties then tell the caller which kinds of quantity the
 * finished list holds.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.Library.Models.OrderManagement.Queries;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Security;

namespace Beldelin.PromotionalOffice.Library.Models.OrderManagement
{
	/// <summary>
	/// Rows are keyed by LinkArticleColorSizeId together with DirectDispatch, a key GetItem
	/// enforces. Only the indent path can create rows with DirectDispatch set.
	/// </summary>
	[Serializable()]
	public class ArticleToOrderList : DisposableBusinessListBase<ArticleToOrderList, ArticleToOrder>
	{
		#region *** Parent ***
		/// <summary>
		/// Insert a new item
		/// </summary>
		protected override object AddNewCore()
		{
            // AddNew, used by the FillWith overloads, lands here. The item is added to the list
            // before it is returned, so GetItem finds it for the next source row.
            ArticleToOrder item = ArticleToOrder.NewObject();
			Add(item);
			return item;
		}
		#endregion

		#region *** Factory & Constructor Methods ***
        private void DataPortal_Fetch(ArticleToOrderSearchFilter myFilter)
		{
			// The connection manager is opened here and handed to FetchForIndent so the indent
			// query runs on it. The other list factories are called while it is still open.
			using (var cn = Database.GetConnectionManager())
			{
				// Future-rotation mode replaces both other sources, so no indent or stock rows are
				// loaded in that case.
				if (myFilter.CreateStorageOrdersOnFutureStockReceipts)
				{
                    var list = ArticleToOrderForFutureRotationList.CreateList(myFilter);
					FillWith(list);
				}
				else
				{
					// Indent rows are filled first. Stock rows filled next join an existing row
					// only if its DirectDispatch is false, so an article also needed for a
					// direct-dispatch indent yields two rows.
					FetchForIndent(myFilter, cn);

                    var list = ArticleToOrderForStockList.CreateList(myFilter);
					FillWith(list);
				}
			}
		}

        /// <summary>
        /// Runs one ad-hoc query for indent positions that still miss quantity, adding a WHERE
        /// fragment and a parameter for each filter value that is set, then merges the rows into
        /// this list.
        /// </summary>
        private void FetchForIndent(ArticleToOrderSearchFilter myFilter, ConnectionManager<SqlConnection> cn)
        {
            using (var cmd = cn.CreateCommand())
            {
                // Collects the optional filter fragments. AddToWhereText joins them with AND so
                // they can be attached after the fixed conditions as one block.
                var whereText = new StringBuilder();

                // The user's two-letter language code selects which ArticleLanguage row supplies
                // the article text. Because that join is a LEFT OUTER JOIN, positions without a
                // text in that language are still returned.
                cmd.Parameters.Add("@language", SqlType.VarChar, 15).Value =
                    PromotionalOfficePrincipalBase.User.Language.Culture.TwoLetterISOLanguageName;

                if (myFilter.StorageLocationId != null)
                {
                    AddToWhereText(whereText, "[Indent].[StorageLocationId] = @StorageLocationId");
                    cmd.Parameters.Add("StorageLocationId", SqlType.Int).Value = myFilter.StorageLocationId.Value;
                }

                if (myFilter.SupplierId != null)
                {
                    AddToWhereText(whereText, "[IndentPosition].[SupplierId] = @SupplierId");
                    cmd.Parameters.Add("SupplierId", SqlType.BigInt).Value = myFilter.SupplierId.Value;
                }

                if (myFilter.IndentCategoriesId != null)
                {
                    AddToWhereText(whereText, "[Indent].[IndentCategoriesId] = @IndentCategoriesId");
                    cmd.Parameters.Add("IndentCategoriesId", SqlType.Int).Value = myFilter.IndentCategoriesId.Value;
                }

                // Keeps positions whose wish delivery day is on or after the early date. For
                // example, early 10th and wish 12th give DATEDIFF -2, which passes; only whole
                // days are compared.
                if (!myFilter.EarlyDeliverydate.IsEmpty)
                {
                    AddToWhereText(whereText, "DATEDIFF(DAY,[Indent].[WishDeliveryDate], @earlyDeliverydate) <= 0");
                    cmd.Parameters.Add("earlyDeliverydate", SqlType.DateTime).Value = myFilter.EarlyDeliverydate.DBValue;
                }

                // Mirror of the early bound: wish 12th against latest 11th gives DATEDIFF -1 and
                // is dropped, so the range includes both end days.
                if (!myFilter.LastestDeliverydate.IsEmpty)
                {
                    AddToWhereText(whereText, "DATEDIFF(DAY,[Indent].[WishDeliveryDate], @lastestDeliverydate) >= 0");
                    cmd.Parameters.Add("lastestDeliverydate", SqlType.DateTime).Value =
                        myFilter.LastestDeliverydate.DBValue;
                }

                // The entered text is wrapped in percent signs for a contains match, so 123 also
                // matches A1234. The parameter is limited to 42 characters.
                if (!string.IsNullOrEmpty(myFilter.ArticleNumber))
                {
                    AddToWhereText(whereText, "[Article].[MyArticleNumber] LIKE @MyArticleNumber ");
                    cmd.Parameters.Add("MyArticleNumber", SqlType.VarChar, 42).Value =
                        string.Format("%{0}%", myFilter.ArticleNumber);
                }

                if (!string.IsNullOrEmpty(myFilter.ArticleOrderNumber))
                {
                    AddToWhereText(whereText, "[Article].[ArticleNumber] LIKE @ArticleNumber ");
                    cmd.Parameters.Add("ArticleNumber", SqlType.VarChar, 42).Value =
                        string.Format("%{0}%", myFilter.ArticleOrderNumber);
                }

                if (myFilter.ColorId != null)
                {
                    AddToWhereText(whereText, "[LinkArticleColorSize].[ColorId] = @ColorId");
                    cmd.Parameters.Add("ColorId", SqlType.BigInt).Value = myFilter.ColorId.Value;
                }

                if (myFilter.SizeId != null)
                {
                    AddToWhereText(whereText, "[LinkArticleColorSize].[SizeId] = @SizeId");
                    cmd.Parameters.Add("SizeId", SqlType.BigInt).Value = myFilter.SizeId.Value;
                }

                if (myFilter.StockArticle != null)
                {
                    AddToWhereText(whereText, "[IndentPosition].[StockType] != @IsStockArticle");
                    cmd.Parameters.Add("IsStockArticle", SqlType.Bit).Value = myFilter.StockArticle.Value;
                }

                // A null list applies no group filter. An empty list is a separate case that
                // selects only articles belonging to no product group.
                if (myFilter.ArticleGroupIdList != null)
                {
                    if (myFilter.ArticleGroupIdList.Count == 0)
                    {
                        AddToWhereText(whereText,
                            "[IndentPosition].[ArticleId] NOT IN (SELECT DISTINCT [ArticleId] FROM [Article_ProductGroup])");
                    }
                    else
                    {
                        // Ids are written into the SQL text rather than passed as parameters, so
                        // ids 3 and 7 give IN (3,7).
                        var articleGroupIdList = new StringBuilder();
                        foreach (var id in myFilter.ArticleGroupIdList)
                        {
                            if (articleGroupIdList.Length == 0)
                                articleGroupIdList.AppendFormat("{0}", id);
                            else
                                articleGroupIdList.AppendFormat(",{0}", id);
                        }
                        AddToWhereText(whereText,
                            string.Format(
                                "[IndentPosition].[ArticleId] IN (SELECT [ArticleId] FROM [Article_ProductGroup] WHERE [Article_ProductGroup].[ProductGroupId] IN ({0}))",
                                articleGroupIdList));
                    }
                }

                // Fixed part of the query: only open position data with a missing amount above
                // zero, on positions that have no sub-articles and are not production articles. It
                // returns one row per position data entry.
                var stringBuilder = new StringBuilder(@"
SELECT
    [Indent].[StorageLocationId],
    [Indent].[IndentId],
    [IndentPosition].[IndentPositionId],
    [Indent].[CustomerName],
    [Indent].[IndentNumberPrefix],
    [Indent].[IndentNumber],
    [Indent].[IndentNumberSuffix],
    [IndentManagerPositionData].[LinkArticleColorSizeId],
    [ArticleLanguage].[Value],
    [Article].[ArticleNumber],
    [LinkArticleColorSize].[ColorId],
    [LinkArticleColorSize].[SizeId],
    [IndentManagerPositionData].[ArticleQuantityMissingAmount],
    [IndentManagerPositionData].[ArticleQuantityMissingUnit],
    [IndentPosition].[DirectDispatch],
    [IndentPosition].[SupplierId],
    [Article].[PurchaseOrderBaseQuantityAmount],
    [Article].[PurchaseOrderBaseQuantityUnit],
    [Indent].[DepositBlocked],
    [Indent].[DepositManualUnblocked]
FROM
    [LinkArticleColorSize]
        INNER JOIN [IndentManagerPositionData]
            ON
                [LinkArticleColorSize].[LinkArticleColorSizeId] = [IndentManagerPositionData].[LinkArticleColorSizeId]
    INNER JOIN [IndentPosition]
        ON
            [IndentPosition].[IndentPositionId] = [IndentManagerPositionData].[IndentPositionId]
    INNER JOIN [Indent]
        ON
            [IndentPosition].[IndentId] = [Indent].[IndentId]
    INNER JOIN [Article]
        ON
            [IndentPosition].[ArticleId] = [Article].[ArticleId]
    LEFT OUTER JOIN [ArticleLanguage] 
        ON 
                [LinkArticleColorSize].[ArticleId] = [ArticleLanguage].[ArticleId] 
            AND 
                [ArticleLanguage].[ArticleLanguageTypeId] = 1 
            AND 
                [ArticleLanguage].[Language] = @language
WHERE
        [IndentManagerPositionData].[ArticleQuantityMissingAmount] > 0
    AND
        [IndentManagerPositionData].[IsClosed] = 0
    AND
        [IndentPosition].[HaveSubArticle] = 0
    AND
        [IndentPosition].[IsProductionArticle] = 0");

                // The filter block is attached only when at least one filter was set, so an empty
                // filter returns every open missing position.
                if (whereText.Length > 0)
                {
                    stringBuilder.AppendFormat("AND {0}", whereText);
                }


                var sql = stringBuilder.ToString();

                cmd.CommandText = sql;
                cmd.CommandType = CommandType.Text;
                ArticleToOrderForIndentList list;
                // SafeDataReader is the CSLA reader that returns default values in place of
                // DBNull. It is closed before the rows are merged.
                using (var reader = new SafeDataReader(cmd.ExecuteReader()))
                {
                    list = ArticleToOrderForIndentList.GetList(reader);
                }

                // Rows pass through GetListFilteredByDepositBlocked before merging; the query
                // selects DepositBlocked and DepositManualUnblocked for this step.
                list = list.GetListFilteredByDepositBlocked(list);
                FillWith(list);
            }
        }

        /// <summary>
        /// Puts " AND " and a line break between fragments but not before the first, so fragments a
        /// and b come out as a, AND, b on separate lines.
        /// </summary>
        private static void AddToWhereText(StringBuilder stringBuilder, string text)
        {
            if (stringBuilder.Length != 0)
            {
                stringBuilder.AppendLine(" AND ");
            }
            stringBuilder.AppendLine(text);
        }

		/// <summary>
        /// Fill list with all free articles from stock
		/// </summary>
        /// <param name="myList"></param>
		private void FillWith(ArticleToOrderForStockList myList)
		{
			// Stock rows always merge into the row whose DirectDispatch is false, creating it with
			// a zero indent amount when absent. Each row adds its QuantityToOrder to
			// AmountForStock.
			foreach(var itemFromList in myList)
			{
                // try to find existing item
                var myItem = GetItem(itemFromList.LinkArticleColorSizeId, false);

				// create new item if not exist
                if (myItem == null)
                {
                    myItem = AddNew();
                    myItem.LinkArticleColorSizeId = itemFromList.LinkArticleColorSizeId;
					myItem.DirectDispatch = false;
					myItem.PurchaseOrderBaseQuantity = itemFromList.PurchaseOrderBaseQuantity;
					// A zero indent amount in the article's base quantity unit keeps
					// HasIndentQuantities false for stock-only rows.
					myItem.AmountForIndent = itemFromList.PurchaseOrderBaseQuantity.CreateZero();
                }

                // add data
                myItem.MyArticleToOrderForStockList.Add(itemFromList);
                myItem.AmountForStock = Quantity.SaveSum(myItem.AmountForStock, itemFromList.QuantityToOrder);
			}
		}

        /// <summary>
        /// Fill list with all articles missing for indents
        /// </summary>
        /// <param name="myList"></param>
        private void FillWith(ArticleToOrderForIndentList myList)
        {
            // Indent rows merge by article color/size and the position's own DirectDispatch flag,
            // and each adds ShouldOrdered to AmountForIndent. For example, two positions with
            // ShouldOrdered 4 and 6 for the same key give one row with 10.
            foreach (var itemFromList in myList)
            {
                // try to find existing item
                var myItem = GetItem(itemFromList.LinkArticleColorSizeId, itemFromList.DirectDispatch);

                // create new item if not exist
                if (myItem == null)
                {
                    myItem = AddNew();
                    myItem.LinkArticleColorSizeId = itemFromList.LinkArticleColorSizeId;
                    myItem.DirectDispatch = itemFromList.DirectDispatch;
                    myItem.PurchaseOrderBaseQuantity = itemFromList.PurchaseOrderBaseQuantity;
                    myItem.AmountForIndent = itemFromList.PurchaseOrderBaseQuantity.CreateZero();
                }

                // add data
                myItem.MyArticleToOrderForIndentList.Add(itemFromList);
                myItem.AmountForIndent = Quantity.SaveSum(myItem.AmountForIndent, itemFromList.ShouldOrdered);
            }
        }
        /// <summary>
		/// Fill list with all articles needed for future stock receipts
		/// </summary>
		/// <param name="myList"></param>
		private void FillWith(ArticleToOrderForFutureRotationList myList)
		{
			foreach (var itemFromList in myList)
			{
				// Entries with no positive need are skipped, so they neither create a row nor
				// appear in its detail list.
				if (itemFromList.NeededQuantity.Amount <= 0) continue;

				// try to find existing item
				var myItem = GetItem(itemFromList.LinkArticleColorSizeId, false);

				// create new item if not exist
				if (myItem == null)
				{
					myItem = AddNew();
					myItem.LinkArticleColorSizeId = itemFromList.LinkArticleColorSizeId;
					myItem.DirectDispatch = false;
					// Unlike the other overloads, this one copies no PurchaseOrderBaseQuantity.
					// The zero indent amount takes its unit from the needed quantity.
					myItem.AmountForIndent = itemFromList.NeededQuantity.CreateZero();
				}

				// add data
				myItem.MyArticleToOrderForFutureRotationList.Add(itemFromList);
				// Needed quantities of the same article color/size add up in
				// QuantityForFutureRotation.
				myItem.QuantityForFutureRotation = Quantity.SaveSum(myItem.QuantityForFutureRotation, itemFromList.NeededQuantity);
			}
		}

        /// <summary>
        /// Try to find existing item in <see cref="ArticleToOrderList"/>.
        /// </summary>
        /// <param name="linkArticleColorSizeId"></param>
        /// <param name="directDispatch"></param>
        private ArticleToOrder GetItem(long linkArticleColorSizeId, bool directDispatch)
        {
            // Linear search, so merging n source rows costs up to n passes over the list. It
            // returns null when no row matches both the id and the flag.
            foreach (var item in this)
            {
                if (item.LinkArticleColorSizeId == linkArticleColorSizeId && item.DirectDispatch == directDispatch)
                    return item;
            }
            return null;
        }

		/// <summary>
        /// Get a list of all <see cref="ArticleToOrder"/>
        /// </summary>
		public static ArticleToOrderList GetList(ArticleToOrderSearchFilter myFilter)
		{
			try
			{
				// The data portal calls DataPortal_Fetch with this filter. Its wrapping exception
				// is unwrapped so callers see the original business exception.
				return DataPortal.Fetch<ArticleToOrderList>(myFilter);
			}
			catch(DataPortalException ex)
			{
				throw ex.BusinessException;
			}
		}
		#endregion

        /// <summary>
        /// True as soon as one row has a non-null, non-zero indent amount, and false for an empty
        /// list. The two properties below follow the same pattern for their own quantities.
        /// </summary>
        public bool HasIndentQuantities
		{
			get
			{
			    foreach(ArticleToOrder item in this)
			    {
				    if (item.AmountForIndent != null && item.AmountForIndent.Amount != 0)
				    {
						return true;
				    }
			    }
				return false;
			}
		}
        
		public bool HasFutureRotationQuantities
		{
			get
			{
			    foreach(ArticleToOrder item in this)
			    {
				    if (item.QuantityForFutureRotation != null && item.QuantityForFutureRotation.Amount != 0)
				    {
						return true;
				    }
			    }
				return false;
			}
		}

		/// <summary>
		/// AmountForStock is only added to by the stock overload of FillWith.
		/// </summary>
		public bool HasStockQuantities
		{
			get
			{
			    foreach(ArticleToOrder item in this)
			    {
					if (item.AmountForStock != null && item.AmountForStock.Amount != 0)
				    {
						return true;
				    }
			    }
				return false;
			}
		}
	}
}
