/*
 * Returns the IDs of all suppliers flagged as production suppliers. Execute runs
 * DataPortal_Execute through the data portal at the client location, or directly elsewhere, and
 * returns the list that DataPortal_Execute fills. The list is empty, not null, when no supplier is
 * flagged.
 */
using System;
using System.Collections.Generic;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.SearchModels.SearchCommand
{
	[Serializable]
	internal class GetProductionSupplierIdCommand : POCommandBase<GetProductionSupplierIdCommand>
	{
		private List<Int64> result;

		private GetProductionSupplierIdCommand()
		{

		}

		internal static List<Int64> Execute()
		{
			GetProductionSupplierIdCommand cmd = new GetProductionSupplierIdCommand();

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
			// Created before the query, so Execute gets an empty list when no row matches.
			result = new List<Int64>();

			using (var cm = DataLayer.Database.GetConnectionManager())
			{
				using (var cmd = cm.CreateCommand())
				{
					cmd.CommandText = @"SELECT [Supplier].[SupplierId] FROM [Supplier] WHERE [Supplier].[IsProductionSupplier] = 1";
					cmd.CommandType = System.Data.CommandType.Text;

					using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
					{
						while (dr.Read())
						{
							Int64 id = dr.GetInt64(0);
							// Skips repeated IDs and keeps the first-seen order.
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
