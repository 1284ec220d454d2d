/*
 * Looks up the ids of indents recorded with the payment mode chosen in an IndentSearchArgument's
 * advanced search options. Execute creates the command, runs it through the CSLA data portal on
 * the client or directly elsewhere, and returns the list that DataPortal_Execute fills. Without a
 * payment mode the result is an empty list and no query runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Indent
{
	[Serializable]
	internal class IndentSearchPaymentModeIdCommand : Models.Base.POCommandBase<IndentSearchPaymentModeIdCommand>
	{

		#region Fields

		private readonly IndentSearchArgument searchArgument;

		#endregion Field		

		#region Creation

		private IndentSearchPaymentModeIdCommand(IndentSearchArgument arg)
		{
			searchArgument = arg;
		}

		/// <summary>
		/// Executes a search and gives you the ids of the matching indents as result
		/// </summary>
		internal static List<long> Execute(IndentSearchArgument arg)
		{
			var cmd = new IndentSearchPaymentModeIdCommand(arg);

			if (Csla.ApplicationContext.LogicalExecutionLocation == Csla.ApplicationContext.LogicalExecutionLocations.Client)
			{
				try
				{
					cmd = Csla.DataPortal.Execute(cmd);
				}
				catch (Csla.DataPortalException ex)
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

		#endregion Creation

		#region Result 

		private List<long> result;

		#endregion Result

		#region Database Methods

		/// <summary>
		/// Execute the search command in the database.
		/// </summary>
		protected override void DataPortal_Execute()
		{
			// Set before the early return so that a missing payment mode yields an empty list
			// rather than null.
			result = new List<long>();

			if (!searchArgument.AdvancedSearchOption.PaymentModeId.HasValue)
			{
				return;
			}

			using (var cm = Beldelin.PromotionalOffice.DataLayer.Database.GetConnectionManager())
			{
				using (var cmd = cm.CreateCommand())
				{
					cmd.CommandText = @"SELECT [IndentId] FROM [IndentPaymentMode] WHERE [PaymentModeId] = @PaymentModeId";
					cmd.CommandType = CommandType.Text;
					// Bound as BigInt to match the long value. The loop keeps each indent id once,
					// so an indent with several rows for this mode appears only once.
					cmd.Parameters.Add("@PaymentModeId", SqlType.BigInt).Value = searchArgument.AdvancedSearchOption.PaymentModeId.Value;
					using (var dataReader = new Csla.Data.SafeDataReader(cmd.ExecuteReader()))
					{
						while (dataReader.Read())
						{
							var id = dataReader.GetInt64(0);
							if (!result.Contains(id))
							{
								result.Add(id);
							}
						}
					}
				}

			}
		}

		#endregion

	}
}
