/*
 * Loads a paged, filtered overview of indents through the CSLA data portal, with one list item per
 * indent position and one per betterment. GetList and GetListAsync pass a criteria object to the
 * portal, which calls DataPortal_Fetch. DataPortal_Fetch builds one SQL batch that numbers the
 * matching indents in a temporary table and returns three result sets: their total count, the
 * position rows of the requested page, and the betterment rows of that page. After reading,
 * CreateRootIds links rows to the root of their position chain, and UpdateProductionArticleData
 * then copies data from that root production article. FillColorColumn and FillSizeColumn can be
 * called afterwards to resolve display names from selection lists.
 */
namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
	using System;
	using System.Collections.Generic;
	using System.Text;

	using Csla;
	using System.ComponentModel;
	using Beldelin.PromotionalOffice.DataLayer;

	/// <summary>
	/// Stellt eine Übersicht zum Bearbeitungsstand der Vorgänge & Positionen dar.
	/// </summary>
	[Serializable]
	public class IndentPositionStateOverviewCollection : DynamicBindingListBase<IndentPositionStateOverviewItem>
	{
		#region "Criteria"

		/// <summary>
		/// Carries the filter and paging values that DataPortal_Fetch turns into SQL conditions and
		/// parameters; it is serializable so the data portal can transfer it to the fetch.
		/// </summary>
		[Serializable]
		public class IndentPositionStateOverviewCriteria
		{
			/// <summary>
			/// Without further settings, a fetch returns only open indents, starting at row 1 of
			/// the numbering and taking 100 indents.
			/// </summary>
			public IndentPositionStateOverviewCriteria()
			{
				ShowOnlyOpenIndents = true;
				// Row numbers come from ROW_NUMBER, so the first indent is row 1, not 0.
				StartRow = 1;
				// Counts indents, not list items, because one indent adds a row for each of its
				// positions and betterments; -1 is mapped to int.MaxValue in the fetch, so it
				// means no limit.
				Rows = 100;
			}

			/// <summary>
			/// Gets or sets the show only open indents.
			/// </summary>
			/// <value>The show only open indents.</value>
			public bool ShowOnlyOpenIndents
			{ get; set; }

			/// <summary>
			/// Gets or sets the customer sign id.
			/// </summary>
			/// <value>The customer sign id.</value>
			public long? CustomerSignId
			{ get; set; }

			/// <summary>
			/// Gets or sets the secondary customer sign id.
			/// </summary>
			/// <value>The secondary customer sign id.</value>
			public long? SecondaryCustomerSignId
			{ get; set; }

			/// <summary>
			/// Gets or sets the start index.
			/// </summary>
			/// <value>The start index.</value>
			public long StartRow
			{ get; set; }

			/// <summary>
			/// Gets or sets the count.
			/// </summary>
			/// <value>The count.</value>
			public long Rows
			{ get; set; }

			/// <summary>
			/// Gets or sets the name of the search for custom colum.
			/// </summary>
			/// <value>The name of the search for custom colum.</value>
			public string SearchForCustomColumName
			{ get; set; }

			/// <summary>
			/// Gets or sets the value of the search for custom colum.
			/// </summary>
			/// <value>The value of the search for custom colum.</value>
			public string SearchForCustomColumValue
			{ get; set; }
		}

		#endregion

		#region "Properties"

		/// <summary>
		/// Gets the maximum count of rows.
		/// </summary>
		/// <value>The maximum count of rows.</value>
		public int MaximumRowCount { get; private set; }

		#endregion

		#region "Factory Methods"

		/// <summary>
		/// Gets the list.
		/// </summary>
		/// <param name="criteria">The criteria.</param>
		/// <returns></returns>
		public static IndentPositionStateOverviewCollection GetList(IndentPositionStateOverviewCriteria criteria)
		{
			// Runs the fetch synchronously; the criteria reach DataPortal_Fetch unchanged.
			try
			{
				return DataPortal.Fetch<IndentPositionStateOverviewCollection>(criteria);
			}
			catch (DataPortalException ex)
			{
				// Unwraps the portal's wrapper so that callers receive the exception raised inside
				// the fetch, not the DataPortalException.
				throw ex.BusinessException;
			}
		}

		/// <summary>
		/// Gets the list async.
		/// </summary>
		/// <param name="criteria">The criteria.</param>
		/// <param name="fetchCompleteEventHandler">The fetch complete event handler.</param>
		public static void GetListAsync(IndentPositionStateOverviewCriteria criteria, EventHandler<DataPortalResult<IndentPositionStateOverviewCollection>> fetchCompleteEventHandler)
		{
			// Returns at once; the loaded list or the failure reaches the handler through its
			// DataPortalResult, and no unwrapping is done here.
			DataPortal.BeginFetch<IndentPositionStateOverviewCollection>(criteria, fetchCompleteEventHandler);
		}

		#endregion

		#region "Methods - Data Access"

		/// <summary>
		/// A method that performs the data retrival operation on the collection.
		/// </summary>
		protected void DataPortal_Fetch(IndentPositionStateOverviewCriteria criteria)
		{
			// Turns off list-changed notifications while many items are added and their roots are
			// set; they are turned back on at the end of the method.
			this.RaiseListChangedEvents = false;

			using (var cm = Beldelin.PromotionalOffice.DataLayer.Database.GetConnectionManager())
			{
				using (var cmd = cm.Connection.CreateCommand())
				{
					cmd.CommandType = System.Data.CommandType.Text;

					// The first statement fills the paging table: each indent with no successor
					// that is not deleted gets a row number in descending IndentNumber order, so
					// row 1 is the highest indent number. The filters appended below extend this
					// WHERE clause.
					var cmdText = new StringBuilder(@"
-- paging bestimmen
CREATE TABLE #indentpaging (RowNum BIGINT NOT NULL, IndentId BIGINT NOT NULL)

INSERT INTO [#indentpaging]
        ( [RowNum], [IndentId] )
SELECT 
    ROW_NUMBER() OVER(ORDER BY [Indent].[IndentNumber] DESC) AS RowNum,
    [Indent].[IndentId]
FROM 
    [Indent]
WHERE
        [Indent].[IndentSuccessor] = 0
    AND
        [Indent].[IsDeleted] = 0");

					// When false, closed and open indents are both numbered.
					if (criteria.ShowOnlyOpenIndents)
					{
						cmdText.AppendLine(@"
    AND
        [Indent].[IsClosed] = 0");
					}

					// Keeps only indents whose customer is linked to the given customer sign; the
					// id is sent as a parameter and is not written into the SQL text.
					if (criteria.CustomerSignId != null)
					{
						cmdText.AppendLine(@"
    AND
        [Indent].[CustomerId] IN 
        (
            SELECT [LinkCustomerCustomerSign].[CustomerId] FROM [LinkCustomerCustomerSign] WHERE [LinkCustomerCustomerSign].[CustomerSignId] = @CustomerSignId
        )");
						cmd.Parameters.Add("CustomerSignId", Devart.Data.SqlServer.SqlType.BigInt).Value = criteria.CustomerSignId;
					}

					// This can be combined with the customer sign filter, and an indent must then
					// pass both subqueries.
					if (criteria.SecondaryCustomerSignId.HasValue)
					{
						cmdText.AppendLine(@"
    AND
        [Indent].[CustomerId] IN 
        (
            SELECT [LinkSecondaryCustomerSign].[CustomerId] FROM [LinkSecondaryCustomerSign] WHERE [LinkSecondaryCustomerSign].[SecondaryCustomerSignId] = @SecondaryCustomerSignId
        )");
						cmd.Parameters.Add("SecondaryCustomerSignId", Devart.Data.SqlServer.SqlType.BigInt).Value = criteria.SecondaryCustomerSignId;
					}

					// With an empty or null column name no search condition is added, and the
					// search value is ignored.
					if (!string.IsNullOrEmpty(criteria.SearchForCustomColumName))
					{
						// The marker text is removed and the rest is used as an IndentPosition
						// column; for example, "PositionIndentArticleNumber" becomes
						// [IndentPosition].[ArticleNumber]. Contains matches the marker anywhere,
						// and Replace removes every occurrence. Any "]" left in the name is
						// doubled, so it stays part of the bracketed identifier.
						if (criteria.SearchForCustomColumName.Contains("PositionIndent"))
						{
							var positionSearch = string.Format(@"
    AND
        [Indent].[IndentId] IN 
        (
            SELECT [IndentPosition].[IndentId] FROM [IndentPosition] WHERE [IndentPosition].[{0}] LIKE @PositionValue
        )", criteria.SearchForCustomColumName.Replace("PositionIndent", string.Empty).Replace("]", "]]"));

							cmdText.AppendLine(positionSearch);
						}
						else
						{
							// Any name without the position marker is treated as an
							// IndentBetterment column after "BettermentIndent" is removed;
							// "BettermentIndentSupplierName" becomes
							// [IndentBetterment].[SupplierName], and a name with neither marker is
							// used unchanged. An indent matches when any betterment of any of its
							// positions matches.
							var bettermentSearch = string.Format(@"
    AND
        [Indent].[IndentId] IN 
        (
             SELECT [IndentPosition].[IndentId] 
             FROM [IndentBetterment]
             INNER JOIN [IndentPosition] ON [IndentBetterment].[IndentPositionId] = [IndentPosition].[IndentPositionId]
             WHERE [IndentBetterment].[{0}] LIKE @PositionValue
        )", criteria.SearchForCustomColumName.Replace("BettermentIndent", string.Empty).Replace("]", "]]"));

							cmdText.AppendLine(bettermentSearch);
						}

						// Both search branches use this parameter. The value is wrapped in % for a
						// substring match, so "Blue" becomes "%Blue%"; a null value gives "%%",
						// which matches every non-null entry. A % or _ inside the value also acts
						// as a wildcard.
						cmd.Parameters.Add("PositionValue", Devart.Data.SqlServer.SqlType.VarChar, 255).Value = string.Format("%{0}%", criteria.SearchForCustomColumValue);
					}

					// Appends the count of all numbered indents, which does not depend on the
					// page, then the position select, then the betterment select, and finally
					// drops the temporary table. The reader below relies on this order of result
					// sets. Both selects keep indents whose row number is at least StartRow and
					// below StartRow + Rows, so StartRow 101 with Rows 100 covers rows 101 to 200.
					// The betterment select repeats the position column list and appends its own
					// columns after it.
					cmd.CommandText = string.Concat(cmdText.ToString(), @"
SELECT count(*) FROM [#indentpaging]
-- Positionen
SELECT 
    [Indent].[IndentId],
    [Indent].[IndentNumberPrefix],
    [Indent].[IndentNumber],
    [Indent].[IndentNumberSuffix],
    [Indent].[CustomerName],

    [Indent].[CustomerNameAffex],
    [Indent].[CustomerText],
    [Indent].[AgentId],
    [Indent].[CreatorId],
    [Indent].[DispatchTypeShow],

    [Indent].[DispatchTypeDescription],
    [Indent].[Warning],
    [Indent].[Notice],
    [Indent].[IndentOrderPositionStateId],
    [Indent].[IndentDeliveryPositionStateId],

    [Indent].[IndentDeliveredPositionStateId],
    [Indent].[IndentCalculatedPositionStateId],
    [Customer].[AdministrativUserId],
	CONVERT(VARCHAR, [IndentAssignedCustomEvent].[Name]) as [IndentUserEventName],
	[IndentAssignedCustomEvent].[ShouldBeCompletedDate] AS [SollEndDatum],

    [DeliveryTerm].[Show] AS DeliveryTermShow,
    [DeliveryTerm].[Description] AS DeliverTermDescription,
    [TenderIndentAddress].[DispatchAddressCountryId],
    [IndentPosition].[IsExpense],
    [IndentPosition].[IsProductionArticle],

    '',
    [IndentPosition].[CustomerTextArticleName],
    [IndentPosition].[ColorId],
    [IndentPosition].[SizeId],
    [IndentPosition].[EarlyDeliveryDate],

    [IndentPosition].[LatestDeliveryDate],
    [IndentPosition].[OrderPositionStateId],
    [IndentPosition].[DeliveryPositionStateId],
    [IndentPosition].[DeliveredPositionStateId],
    [IndentPosition].[CalculatedPositionStateId],

    [IndentPosition].[BelongsToPosition],
    [IndentPosition].[IndentPositionId],
    [IndentPosition].[ArticleNumber],
    [IndentPosition].[MyArticleNumber],
    [IndentPosition].[DirectDispatch],
    
    [IndentPosition].[IndentStateOverviewCustomerDefinedField1],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField2],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField3],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField4],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField5],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField6],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField7],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField8],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField9],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField10],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField11],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField12],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField13],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField14],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField15],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField16],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField17],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField18],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField19],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField20],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField21],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField22],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField23],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField24],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField25],
    [IndentPosition].[SortNumber],
    [Indent].[IndentCategoriesId],
    [Indent].[DateInsert],
    [IndentPosition].[QuantityAmount],
    [IndentPosition].[QuantityUnit],
    [IndentPosition].[SupplierName],
    [Indent].[TIMESTAMP],
    [IndentPosition].[CustomerTextArticleDescription],
    [IndentPosition].[CustomerTextInternText],
    '' -- Platzhalter für weitere felder
FROM 
    [Indent] WITH (NOLOCK)
        INNER JOIN [Customer] WITH (NOLOCK)
            ON 
                [Indent].[CustomerId] = [Customer].[CustomerId]
        LEFT OUTER JOIN [DeliveryTerm] WITH (NOLOCK)
            ON 
                [Indent].[DeliveryTermId] = [DeliveryTerm].[DeliveryTermId]
        INNER JOIN [TenderIndentAddress] WITH (NOLOCK)
            ON 
                    [Indent].[IndentId] = [TenderIndentAddress].[OwnerId]
                AND
                    [TenderIndentAddress].[OwnerType] = 15
	    LEFT OUTER JOIN [IndentAssignedCustomEvent] WITH (NOLOCK)
		    ON
				    [Indent].[IndentId] = [IndentAssignedCustomEvent].[IndentId]
			    AND
				    [IndentAssignedCustomEvent].[IsCurrent] = 1
			    AND
				    [IndentAssignedCustomEvent].[IsComplete] = 0
        INNER JOIN [IndentPosition] WITH (NOLOCK)
            ON
                [Indent].[IndentId] = [IndentPosition].[IndentId]
WHERE
        [Indent].[IndentId] IN
        (
            SELECT [#indentpaging].[IndentId] FROM [#indentpaging] WHERE [#indentpaging].[RowNum] >= @StartRow AND [#indentpaging].[RowNum] < @StartRow + @Rows
        )
-- Veredelungen
SELECT 
    [Indent].[IndentId],
    [Indent].[IndentNumberPrefix],
    [Indent].[IndentNumber],
    [Indent].[IndentNumberSuffix],
    [Indent].[CustomerName],

    [Indent].[CustomerNameAffex],
    [Indent].[CustomerText],
    [Indent].[AgentId],
    [Indent].[CreatorId],
    [Indent].[DispatchTypeShow],

    [Indent].[DispatchTypeDescription],
    [Indent].[Warning],
    [Indent].[Notice],
    [Indent].[IndentOrderPositionStateId],
    [Indent].[IndentDeliveryPositionStateId],

    [Indent].[IndentDeliveredPositionStateId],
    [Indent].[IndentCalculatedPositionStateId],
    [Customer].[AdministrativUserId],
	CONVERT(VARCHAR, [IndentAssignedCustomEvent].[Name]) as [IndentUserEventName],
	[IndentAssignedCustomEvent].[ShouldBeCompletedDate] AS [SollEndDatum],

    [DeliveryTerm].[Show] AS DeliveryTermShow,
    [DeliveryTerm].[Description] AS DeliverTermDescription,
    [TenderIndentAddress].[DispatchAddressCountryId],
    [IndentPosition].[IsExpense],
    [IndentPosition].[IsProductionArticle],

    '',
    [IndentPosition].[CustomerTextArticleName],
    [IndentPosition].[ColorId],
    [IndentPosition].[SizeId],
    [IndentPosition].[EarlyDeliveryDate],
    
    [IndentPosition].[LatestDeliveryDate],
    [IndentPosition].[OrderPositionStateId],
    [IndentPosition].[DeliveryPositionStateId],
    [IndentPosition].[DeliveredPositionStateId],
    [IndentPosition].[CalculatedPositionStateId],
    
    [IndentPosition].[BelongsToPosition],
    [IndentPosition].[IndentPositionId],
    [IndentPosition].[ArticleNumber],
    [IndentPosition].[MyArticleNumber],
    [IndentPosition].[DirectDispatch],
    
    [IndentPosition].[IndentStateOverviewCustomerDefinedField1],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField2],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField3],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField4],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField5],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField6],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField7],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField8],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField9],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField10],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField11],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField12],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField13],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField14],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField15],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField16],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField17],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField18],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField19],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField20],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField21],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField22],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField23],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField24],
    [IndentPosition].[IndentStateOverviewCustomerDefinedField25],
    [IndentPosition].[SortNumber],
    [Indent].[IndentCategoriesId],
    [Indent].[DateInsert],
    [IndentPosition].[QuantityAmount],
    [IndentPosition].[QuantityUnit],
    [IndentPosition].[SupplierName],
    [Indent].[TIMESTAMP],
    [IndentPosition].[CustomerTextArticleDescription],
    [IndentPosition].[CustomerTextInternText],
    '', -- Platzhalter für weitere felder
    
    [IndentBetterment].[IndentBettermentId],
    [IndentBetterment].[CustomerTextArticleName],
    [IndentBetterment].[ColorId],
    [IndentBetterment].[SizeId],    
    [IndentBetterment].[OrderedState],
    
    [IndentBetterment].[DeliveredState],
    [IndentBetterment].[ReceivedState],
    [BettermentDetails].[BettermentTypeName] ,
    [BettermentDetails].[BettermentDetailsNotice] ,
    [BettermentDetails].[BettermentPosition] ,
    
    [BettermentDetails].[Format] ,
	[LinkLACSPosition].[PositionId],
    [IndentBetterment].[ArticleNumber],
    [IndentBetterment].[MyArticleNumber],
    [IndentBetterment].[DirectDispatch],
    
    [IndentBetterment].[IndentStateOverviewCustomerDefinedField1],
    [IndentBetterment].[IndentStateOverviewCustomerDefinedField2],
    [IndentBetterment].[IndentStateOverviewCustomerDefinedField3],
    [IndentBetterment].[IndentStateOverviewCustomerDefinedField4],
    [IndentBetterment].[IndentStateOverviewCustomerDefinedField5],
    [IndentBetterment].[IndentStateOverviewCustomerDefinedField6],
    [IndentBetterment].[IndentStateOverviewCustomerDefinedField7],
    [IndentBetterment].[IndentStateOverviewCustomerDefinedField8],
    [IndentBetterment].[IndentStateOverviewCustomerDefinedField9],
    [IndentBetterment].[IndentStateOverviewCustomerDefinedField10],
    [IndentBetterment].[IndentStateOverviewCustomerDefinedField11],
    [IndentBetterment].[IndentStateOverviewCustomerDefinedField12],
    [IndentBetterment].[IndentStateOverviewCustomerDefinedField13],
    [IndentBetterment].[IndentStateOverviewCustomerDefinedField14],
    [IndentBetterment].[IndentStateOverviewCustomerDefinedField15],
    [IndentBetterment].[IndentStateOverviewCustomerDefinedField16],
    [IndentBetterment].[IndentStateOverviewCustomerDefinedField17],
    [IndentBetterment].[IndentStateOverviewCustomerDefinedField18],
    [IndentBetterment].[IndentStateOverviewCustomerDefinedField19],
    [IndentBetterment].[IndentStateOverviewCustomerDefinedField20],
    [IndentBetterment].[IndentStateOverviewCustomerDefinedField21],
    [IndentBetterment].[IndentStateOverviewCustomerDefinedField22],
    [IndentBetterment].[IndentStateOverviewCustomerDefinedField23],
    [IndentBetterment].[IndentStateOverviewCustomerDefinedField24],
    [IndentBetterment].[IndentStateOverviewCustomerDefinedField25],
    [IndentBetterment].[SortNumber],
    [IndentBetterment].[SupplierName],
    [IndentBetterment].[CustomerTextArticleDescription],
    [IndentBetterment].[CustomerTextInternText]
FROM 
    [Indent] WITH (NOLOCK)
        INNER JOIN [Customer] WITH (NOLOCK)
            ON 
                [Indent].[CustomerId] = [Customer].[CustomerId]
        LEFT OUTER JOIN [DeliveryTerm] WITH (NOLOCK)
            ON 
                [Indent].[DeliveryTermId] = [DeliveryTerm].[DeliveryTermId]
        INNER JOIN [TenderIndentAddress] WITH (NOLOCK)
            ON 
                    [Indent].[IndentId] = [TenderIndentAddress].[OwnerId]
                AND
                    [TenderIndentAddress].[OwnerType] = 15
	    LEFT OUTER JOIN [IndentAssignedCustomEvent] WITH (NOLOCK)
		    ON
				    [Indent].[IndentId] = [IndentAssignedCustomEvent].[IndentId]
			    AND
				    [IndentAssignedCustomEvent].[IsCurrent] = 1
			    AND
				    [IndentAssignedCustomEvent].[IsComplete] = 0
        INNER JOIN [IndentPosition] WITH (NOLOCK)
            ON
                [Indent].[IndentId] = [IndentPosition].[IndentId]
        INNER JOIN [IndentBetterment]
            ON
                [IndentPosition].[IndentPositionId] = [IndentBetterment].[IndentPositionId]
		LEFT OUTER JOIN [BettermentDetailsLinkLacsPosition]
			ON
				[IndentBetterment].[BettermentDetailsLinkLacsPositionId] = [BettermentDetailsLinkLacsPosition].[BettermentDetailsLinkLacsPositionId]
		LEFT OUTER JOIN [BettermentDetails]
			ON
				[BettermentDetails].[BettermentDetailsId] = [BettermentDetailsLinkLacsPosition].[BettermentDetailsId]
		LEFT OUTER JOIN [LinkLACSPosition]
			ON
				[LinkLACSPosition].[LinkLACSPositionId] = [BettermentDetailsLinkLacsPosition].[LinkLACSPositionId]
WHERE
        [Indent].[IndentId] IN
        (
            SELECT [#indentpaging].[IndentId] FROM [#indentpaging] WHERE [#indentpaging].[RowNum] >= @StartRow AND [#indentpaging].[RowNum] < @StartRow + @Rows
        )
DROP TABLE [#indentpaging]");

					// StartRow is used as given; a value of 0 or below simply makes the window
					// start at row 1.
					cmd.Parameters.Add("StartRow", Devart.Data.SqlServer.SqlType.BigInt).Value = criteria.StartRow;
					// -1 becomes int.MaxValue, so the window covers every numbered indent; 1 +
					// 2147483647 still fits in BIGINT. Every other value is passed as it is.
					cmd.Parameters.Add("Rows", Devart.Data.SqlServer.SqlType.BigInt).Value = criteria.Rows == -1 ? int.MaxValue : criteria.Rows;
					
					using (var dr = cmd.ExecuteSafeReader())
					{
						// The first result set has a single row, the count(*).
						dr.Read();
						// This is the number of matching indents across all pages, not the number
						// of items loaded. Because the position select uses inner joins, an indent
						// with no positions still counts here but adds no items.
						this.MaximumRowCount = dr.GetInt32(0);

						// Moves to the position rows; the false flag tells FetchItem that these
						// rows are not betterment rows.
						dr.NextResult();
						while (dr.Read())
						{
							this.Add(IndentPositionStateOverviewItem.FetchItem(dr, false));
						}
						// Moves to the betterment rows, so every betterment item is added after
						// all position items.
						dr.NextResult();

						while (dr.Read())
						{
							// The true flag marks rows from the betterment select, which carry the
							// extra betterment columns.
							this.Add(IndentPositionStateOverviewItem.FetchItem(dr, true));
						}
					}

					// Must run before UpdateProductionArticleData, because that method reads the
					// RootId values set here.
					CreateRootIds();
					this.UpdateProductionArticleData();
				}
			}

			// Not reached if the fetch throws, because no finally block surrounds it.
			this.RaiseListChangedEvents = true;
		}

		/// <summary>
		/// Updates the production article data.
		/// </summary>
		private void UpdateProductionArticleData()
		{
			// For each item that has a root, the root production article is looked up in the list,
			// and its quantity and article name are copied to the item. Items whose root is not a
			// production article, or is not in the loaded page, stay unchanged. Each lookup scans
			// the whole list, so n items cost up to n×n comparisons.
			IndentPositionStateOverviewItem productionArticle;
			foreach (var item in this)
			{
				if (item.RootId != null)
				{
					productionArticle = GetProductionArticle(item.RootId.Value);
					if (productionArticle != null)
					{
						item.SetProductionArticleQuantity(productionArticle.Quantity);
						item.SetRootArticleName(productionArticle.IndentPositionArticleName);
					}
				}
			}
		}

		/// <summary>
		/// Gets the production article.
		/// </summary>
		/// <param name="indentPositionId">The indent position id.</param>
		/// <returns></returns>
		private IndentPositionStateOverviewItem GetProductionArticle(long indentPositionId)
		{
			// Returns the first match in list order, so a position row is found before any
			// betterment row that carries the same IndentPositionId.
			foreach (var item in this)
			{
				if (item.IsProductionArticle && item.IndentPositionId == indentPositionId)
				{
					return item;
				}
			}
			// A null result means the root is not in this page or is not flagged as a production
			// article; the caller then skips the item.
			return null;
		}

		/// <summary>
		/// Creates the root ids.
		/// </summary>
		private void CreateRootIds()
		{
			// Maps each position id to the id of the position it belongs to. Betterment rows are
			// left out, so only positions form chains. Dictionary.Add throws an ArgumentException
			// if the same position id appears on two non-betterment rows.
			var pairs = new Dictionary<long, long?>();
			foreach (var item in this)
			{
				if (item.RowType != Beldelin.PromotionalOffice.Common.PrimaryReferenceType.Betterment)
				{
					// A BelongsToPosition value of 0 means the position has no parent and is
					// stored as null.
					pairs.Add(item.IndentPositionId, item.IndentPositionBelongsToId == 0 ? (long?)null : (long?)item.IndentPositionBelongsToId);
				}
			}
			var data = new Dictionary<long, long?>();
			foreach (var pair in pairs)
			{
				if (pair.Value != null)
				{
					// The root is resolved from the parent, using the full map; with pairs {5:
					// null, 7: 5}, position 7 gets GetRootId(pairs, 5), while position 5 gets
					// null.
					data.Add(pair.Key, Models.Base.POTenderIndentInvoiceBase<Indent>.GetRootId(pairs, pair.Value.Value));
				}
				else
				{
					data.Add(pair.Key, pair.Value);
				}
			}

			// Every non-betterment item has an entry in data, because data was built from these
			// same items, so the indexer below cannot miss for them.
			foreach (var item in this)
			{
				if (item.RowType != Beldelin.PromotionalOffice.Common.PrimaryReferenceType.Betterment)
				{
					item.SetRootId(data[item.IndentPositionId]);
				}
				else if(data.ContainsKey(item.IndentPositionId))
				{
					// A betterment item takes the root stored under its IndentPositionId. If no
					// position row has that id, its root is left unset.
					item.SetRootId(data[item.IndentPositionId]);
				}
			}
		}

		/// <summary>
		/// Füllt die ColorName Spalten
		/// </summary>
		/// <param name="colorSelectionList">The color selection list.</param>
		public void FillColorColumn(Models.SelectionLists.ColorSelectionList colorSelectionList)
		{
			// Call this after loading. The position colour and the betterment colour of each item
			// are looked up separately, and an id with no entry in the selection list leaves that
			// name unchanged.
			foreach (var item in this)
			{
				// Items whose colour id has no entry keep their current IndentPositionColorName.
				var colorItem = colorSelectionList.GetItem(item.IndentPositionColorId);
				if (colorItem != null)
				{
					item.IndentPositionColorName = colorItem.Text;
				}
				// Betterment colours use the same selection list as position colours.
				colorItem = colorSelectionList.GetItem(item.IndentBettermentColorId);
				if (colorItem != null)
				{
					item.IndentBettermentColorName = colorItem.Text;
				}
			}
		}

		/// <summary>
		/// Fills the size column.
		/// </summary>
		/// <param name="colorSelectionList">The color selection list.</param>
		public void FillSizeColumn(Models.SelectionLists.SizeSelectionList colorSelectionList)
		{
			// Works like FillColorColumn but for sizes; despite its name, the parameter is a
			// SizeSelectionList, and unmatched size ids leave the names unchanged.
			foreach (var item in this)
			{
				var sizeItem = colorSelectionList.GetItem(item.IndentPositionSizeId);
				if (sizeItem != null)
				{
					item.IndentPositionSizeName = sizeItem.Text;
				}
				// Betterment sizes are looked up in the same size list, and an unmatched id leaves
				// IndentBettermentSizeName as it is.
				sizeItem = colorSelectionList.GetItem(item.IndentBettermentSizeId);
				if (sizeItem != null)
				{
					item.IndentBettermentSizeName = sizeItem.Text;
				}
			}
		}


		#endregion

		#region "Methods - Events"

		/// <summary>
		/// Handles the child PropertyChanged event.
		/// </summary>
		protected override void Child_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Adds no handling of its own; the base class processes child property changes.
			base.Child_PropertyChanged(sender, e);
		}

		/// <summary>
		/// Saves the item.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <returns></returns>
		public override IndentPositionStateOverviewItem SaveItem(int index)
		{
			try
			{
				// A DataPortalException from saving is unwrapped in the same way as in GetList, so
				// callers receive the inner business exception.
				return base.SaveItem(index);
			}
			catch (DataPortalException ex)
			{
				// nothing to do... just rethrow.
				throw ex.BusinessException;
			}
		}
		#endregion
	}
}
