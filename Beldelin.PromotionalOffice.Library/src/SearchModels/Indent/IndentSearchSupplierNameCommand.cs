/*
 * Collects the ids of indents whose positions, or the betterments of those positions, have a
 * supplier name containing the advanced-search supplier name. Execute routes the command through
 * the data portal or runs it in place, then returns the list held by the instance that ran.
 * DataPortal_Execute runs two LIKE queries on one connection manager and merges their IndentId
 * values into one list without duplicates, position matches first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Resources;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Indent
{
	[Serializable]
	class IndentSearchSupplierNameCommand : POCommandBase<IndentSearchSupplierNameCommand>
	{
		readonly IndentSearchArgument searchArgument;
		/// <summary>
		/// Null until DataPortal_Execute runs; then holds distinct indent ids in the order they
		/// were first read.
		/// </summary>
		List<long> result;

		IndentSearchSupplierNameCommand(IndentSearchArgument arg)
		{
			searchArgument = arg;
		}

        internal static List<long> Execute(IndentSearchArgument arg)
        {
            var cmd = new IndentSearchSupplierNameCommand(arg);

            if (ApplicationContext.LogicalExecutionLocation != ApplicationContext.LogicalExecutionLocations.Server)
            {
                try
                {
                    cmd = DataPortal.Execute(cmd);
                }
                catch (DataPortalException ex)
                {
                    // Callers receive the business exception from inside the portal, not the
                    // portal wrapper.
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
            // Reset on each run so the ids from both queries accumulate in one list.
            result = new List<long>();

            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd1 = cm.CreateCommand())
                {
                    cmd1.CommandText = "SELECT [IndentId] FROM [IndentPosition] WHERE [SupplierName] LIKE @AdvancedSearchOptionSupplierName";
                    cmd1.CommandType = CommandType.Text;
                    // Example: "acme" becomes "%acme%"; an empty supplier name gives "%%", which
                    // matches every non-null SupplierName.
                    cmd1.Parameters.AddWithValue("@AdvancedSearchOptionSupplierName",
                                                 string.Format("%{0}%", searchArgument.AdvancedSearchOption.SupplierName));

                    using (var dr = new SafeDataReader(cmd1.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            var itemId = dr.GetInt64(0);
                            // An indent with several matching positions is added once.
                            if (!result.Contains(itemId))
                            {
                                result.Add(itemId);
                            }
                        }
                    }
                }

                using (var cmd2 = cm.CreateCommand())
                {
                    // Betterment supplier names reach the indent through their position; ids
                    // already found by the first query are not added again.
                    cmd2.CommandText = "SELECT [IndentId] FROM [IndentBetterment] INNER JOIN [IndentPosition] ON [IndentBetterment].[IndentPositionId] = [IndentPosition].[IndentPositionId] WHERE [IndentBetterment].[SupplierName] LIKE @AdvancedSearchOptionSupplierName";
                    cmd2.CommandType = CommandType.Text;
                    cmd2.Parameters.AddWithValue("@AdvancedSearchOptionSupplierName",
                                                 string.Format("%{0}%", searchArgument.AdvancedSearchOption.SupplierName));

                    using (var dr = new SafeDataReader(cmd2.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            var itemId = dr.GetInt64(0);
                            if (!result.Contains(itemId))
                            {
                                result.Add(itemId);
                            }
                        }
                    }
                }
            }
        }
	}
}
