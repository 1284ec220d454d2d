/*
 * Finds the IDs of tenders that have a betterment whose BettermentDetailsLinkLacsPositionId
 * belongs to betterment details with a BettermentTypeName containing the advanced-search
 * betterment detail name. Execute runs DataPortal_Execute through the data portal at the client
 * location, or directly elsewhere, and returns the filled list. That list holds each tender ID
 * once, in the order first read, and is empty when nothing matches.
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
	internal class TenderSearchBettermentDetailNameCommand : POCommandBase<TenderSearchBettermentDetailNameCommand>
	{
		private readonly TenderSearchArgument searchArgument;
		private List<Int64> result;


		private TenderSearchBettermentDetailNameCommand(TenderSearchArgument arg)
		{
			searchArgument = arg;
		}

		internal static List<Int64> Execute(TenderSearchArgument arg)
		{
			TenderSearchBettermentDetailNameCommand cmd = new TenderSearchBettermentDetailNameCommand(arg);

			if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
			{
				try
				{
					cmd = DataPortal.Execute(cmd);
				}
				catch (DataPortalException ex)
				{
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
					// The subquery gathers the link IDs of matching betterment details, and the
					// outer join maps each betterment to its position's tender. A tender with
					// several matching betterments therefore yields several rows.
					cmd.CommandText = @"SELECT [TenderId] FROM [TenderBetterment] INNER JOIN [TenderPosition] ON [TenderBetterment].[TenderPositionId] = [TenderPosition].[TenderPositionId] WHERE [BettermentDetailsLinkLacsPositionId] IN (SELECT [BettermentDetailsLinkLacsPositionId] FROM [BettermentDetails] INNER JOIN [BettermentDetailsLinkLacsPosition] ON [BettermentDetails].[BettermentDetailsId] = [BettermentDetailsLinkLacsPosition].[BettermentDetailsId] WHERE [BettermentTypeName] LIKE @AdvancedSearchOptionBettermentDetailName)";

					cmd.CommandType = System.Data.CommandType.Text;
					// '%name%' matches the name anywhere in the type name.
					cmd.Parameters.AddWithValue("@AdvancedSearchOptionBettermentDetailName", string.Format("%{0}%", searchArgument.AdvancedSearchOption.BettermentDetailName));
					
					using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
					{
						while (dr.Read())
						{
							Int64 id = dr.GetInt64(0);
						    // Drops the repeated rows that the join can produce.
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
