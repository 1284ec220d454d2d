/*
 * Finds the IDs of tenders whose article texts contain the advanced-search article text.
 * DataPortal_Execute runs two queries, each on its own connection manager. The first checks
 * seventeen text and color columns on TenderPosition; the second checks the same columns on
 * TenderBetterment and reaches the tender through the betterment's position. Both write into the
 * one result list, which keeps each tender ID once, in the order first found. Execute chooses
 * between the data portal at the client location and a direct call elsewhere, then returns that
 * list.
 */
using System;
using System.Collections.Generic;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Tender
{
	[Serializable]
	internal class TenderSearchArticleTextCommand : POCommandBase<TenderSearchArticleTextCommand>
	{
		/// <summary>
		/// Only AdvancedSearchOption.ArticleText is read from it.
		/// </summary>
		private readonly TenderSearchArgument searchArgument;
		/// <summary>
		/// Shared by both queries and created fresh at the start of each run.
		/// </summary>
		private List<Int64> result;


		private TenderSearchArticleTextCommand(TenderSearchArgument arg)
		{
			searchArgument = arg;
		}

		internal static List<Int64> Execute(TenderSearchArgument arg)
		{
			TenderSearchArticleTextCommand cmd = new TenderSearchArticleTextCommand(arg);

			// At the client location the command goes through the data portal, and the returned
			// instance carries the result; elsewhere the queries run in-process.
			if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
			{
				try
				{
					cmd = DataPortal.Execute(cmd);
				}
				catch (DataPortalException ex)
				{
					// Surfaces the exception from DataPortal_Execute rather than the portal's
					// wrapper.
					throw ex.BusinessException;
				}
			}
			else
			{
				cmd.DataPortal_Execute();
			}

			return cmd.result;
		}

		protected override void DataPortal_Execute()
		{
			result = new List<Int64>();

			using (var cm = DataLayer.Database.GetConnectionManager())
			{
				using (var cmd = cm.CreateCommand())
				{
					// One matching column is enough. The query returns one row per matching
					// position, so the same tender can appear several times before deduplication.
					cmd.CommandText = @"
SELECT [TenderId] 
FROM [TenderPosition]
WHERE 
	[CustomerColorName] LIKE @AdvancedSearchOptionArticleText OR 
	[CustomerTextArticleDescription] LIKE @AdvancedSearchOptionArticleText OR 
	[CustomerTextIndentConfirmationText] LIKE @AdvancedSearchOptionArticleText OR 
	[CustomerTextInternText] LIKE @AdvancedSearchOptionArticleText OR 
	[CustomerTextPackingListInvoiceText] LIKE @AdvancedSearchOptionArticleText OR 
	[CustomerTextTenderPositionText] LIKE @AdvancedSearchOptionArticleText OR 
	[SupplierTextArticleName] LIKE @AdvancedSearchOptionArticleText OR 
	[SupplierTextArticleDescription] LIKE @AdvancedSearchOptionArticleText OR 
	[SupplierTextInternText] LIKE @AdvancedSearchOptionArticleText OR 
	[SupplierTextPurchaseOrderText] LIKE @AdvancedSearchOptionArticleText OR 
	[OwnTextArticleName] LIKE @AdvancedSearchOptionArticleText OR 
	[OwnTextArticleDescription] LIKE @AdvancedSearchOptionArticleText OR 
	[OwnTextPurchaseOrderText] LIKE @AdvancedSearchOptionArticleText OR 
	[OwnTextInternText] LIKE @AdvancedSearchOptionArticleText OR 
	[OwnTextTenderPositionText] LIKE @AdvancedSearchOptionArticleText OR 
	[OwnTextPackingListInvoiceText] LIKE @AdvancedSearchOptionArticleText OR 
	[OwnTextIndentConfirmationText] LIKE @AdvancedSearchOptionArticleText";
					cmd.CommandType = System.Data.CommandType.Text;
					// The term is wrapped in % so it matches anywhere in a column; for example
					// 'red' is sent as '%red%'. An empty term would become '%%' and match every
					// non-null value, which is why TenderSearchCommand calls this only for
					// non-empty text.
					cmd.Parameters.AddWithValue("@AdvancedSearchOptionArticleText", string.Format("%{0}%", searchArgument.AdvancedSearchOption.ArticleText));

					using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
					{
						while (dr.Read())
						{
							Int64 id = dr.GetInt64(0);
							// A tender ID seen earlier is not added again.
							if (!result.Contains(id))
							{
								result.Add(id);
							}
						}
					}
				}
			}

			using (var cm = DataLayer.Database.GetConnectionManager())
			{
				using (var cmd = cm.CreateCommand())
				{
					// Betterment columns are qualified with the table name because TenderPosition
					// has columns of the same names. The join supplies the tender of each
					// betterment's position.
					cmd.CommandText = @"
SELECT [TenderId] 
FROM 
	[TenderBetterment] 
	INNER JOIN [TenderPosition] 
		ON [TenderBetterment].[TenderPositionId] = [TenderPosition].[TenderPositionId]  
WHERE 
	[TenderBetterment].[CustomerColorName] LIKE @AdvancedSearchOptionArticleText OR 
	[TenderBetterment].[CustomerTextArticleDescription] LIKE @AdvancedSearchOptionArticleText OR 
	[TenderBetterment].[CustomerTextIndentConfirmationText] LIKE @AdvancedSearchOptionArticleText OR 
	[TenderBetterment].[CustomerTextInternText] LIKE @AdvancedSearchOptionArticleText OR 
	[TenderBetterment].[CustomerTextPackingListInvoiceText] LIKE @AdvancedSearchOptionArticleText OR 
	[TenderBetterment].[CustomerTextTenderPositionText] LIKE @AdvancedSearchOptionArticleText OR 
	[TenderBetterment].[SupplierTextArticleName] LIKE @AdvancedSearchOptionArticleText OR 
	[TenderBetterment].[SupplierTextArticleDescription] LIKE @AdvancedSearchOptionArticleText OR 
	[TenderBetterment].[SupplierTextInternText] LIKE @AdvancedSearchOptionArticleText OR 
	[TenderBetterment].[SupplierTextPurchaseOrderText] LIKE @AdvancedSearchOptionArticleText OR 
	[TenderBetterment].[OwnTextArticleName] LIKE @AdvancedSearchOptionArticleText OR 
	[TenderBetterment].[OwnTextArticleDescription] LIKE @AdvancedSearchOptionArticleText OR 
	[TenderBetterment].[OwnTextPurchaseOrderText] LIKE @AdvancedSearchOptionArticleText OR 
	[TenderBetterment].[OwnTextInternText] LIKE @AdvancedSearchOptionArticleText OR 
	[TenderBetterment].[OwnTextTenderPositionText] LIKE @AdvancedSearchOptionArticleText OR 
	[TenderBetterment].[OwnTextPackingListInvoiceText] LIKE @AdvancedSearchOptionArticleText OR 
	[TenderBetterment].[OwnTextIndentConfirmationText] LIKE @AdvancedSearchOptionArticleText";
					cmd.CommandType = System.Data.CommandType.Text;
					// The parameter is added again because this is a new command object with its
					// own parameter collection.
					cmd.Parameters.AddWithValue("@AdvancedSearchOptionArticleText", string.Format("%{0}%", searchArgument.AdvancedSearchOption.ArticleText));

					using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
					{
						while (dr.Read())
						{
							Int64 id = dr.GetInt64(0);
							// Merges with the position results: a tender found by both queries is
							// listed once, at the place of its first match.
							if (!result.Contains(id))
							{
								result.Add(id);
							}
						}
					}
				}
			}
		}
	}
}
