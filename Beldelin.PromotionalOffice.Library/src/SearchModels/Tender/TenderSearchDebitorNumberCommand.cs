/*
 * Finds the IDs of tenders whose DebitorNumber equals the advanced-search debitor number exactly;
 * unlike the text searches, no wildcards are added. Execute runs DataPortal_Execute through the
 * data portal at the client location, or directly elsewhere, and returns the list it fills. That
 * list is empty when no tender matches.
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
	internal class TenderSearchDebitorNumberCommand : POCommandBase<TenderSearchDebitorNumberCommand>
	{
		private readonly TenderSearchArgument searchArgument;
		private List<Int64> result;


		private TenderSearchDebitorNumberCommand(TenderSearchArgument arg)
		{
			searchArgument = arg;
		}

		internal static List<Int64> Execute(TenderSearchArgument arg)
		{
			TenderSearchDebitorNumberCommand cmd = new TenderSearchDebitorNumberCommand(arg);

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
				    cmd.CommandText = @"SELECT [TenderId] FROM [Tender] WHERE [DebitorNumber] = @AdvancedSearchOptionDebitorNumber";
					cmd.CommandType = System.Data.CommandType.Text;
					// TenderSearchCommand calls this only for a debitor number that is non-empty
					// and not '0'.
					cmd.Parameters.AddWithValue("@AdvancedSearchOptionDebitorNumber", searchArgument.AdvancedSearchOption.DebitorNumber);

					using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
					{
						while (dr.Read())
						{
							Int64 id = dr.GetInt64(0);
						    // Keeps each tender ID once, even if the query returns it more than
						    // once.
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
