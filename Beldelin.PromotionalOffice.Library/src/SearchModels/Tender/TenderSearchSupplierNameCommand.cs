/*
 * Collects the distinct TenderIds of tenders whose positions, or betterments tied to their
 * positions, have a SupplierName containing the advanced-search supplier name. Execute runs the
 * command through the CSLA data portal on the client or directly elsewhere, then returns the list
 * stored on the command. DataPortal_Execute issues two queries over one connection and merges
 * their ids into a single list, position matches first, with no duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Tender
{
    [Serializable]
    class TenderSearchSupplierNameCommand : POCommandBase<TenderSearchSupplierNameCommand>
    {
        readonly TenderSearchArgument searchArgument;
        /// <summary>
        /// Tender ids in first-seen order; set anew at the start of each run, so it is empty rather
        /// than null when nothing matches.
        /// </summary>
        List<long> result;

        TenderSearchSupplierNameCommand(TenderSearchArgument arg)
        {
            this.searchArgument = arg;
        }

        internal static List<long> Execute(TenderSearchArgument arg)
        {
            var cmd = new TenderSearchSupplierNameCommand(arg);
            if (Csla.ApplicationContext.LogicalExecutionLocation == Csla.ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    // Reassigned because the portal hands back the executed command, whose result
                    // field is read below.
                    cmd = Csla.DataPortal.Execute(cmd);
                }
                catch (Csla.DataPortalException e)
                {
                    throw e.BusinessException;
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
            result = new List<long>();

            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    cmd.CommandText = "SELECT [TenderId] FROM [TenderPosition] WHERE [SupplierName] LIKE @AdvancedSearchOptionSupplierName";
                    cmd.CommandType = System.Data.CommandType.Text;
                    
                    // The name is wrapped in % so it matches anywhere; a null SupplierName formats
                    // as an empty string, giving '%%'.
                    cmd.Parameters.AddWithValue("@AdvancedSearchOptionSupplierName", string.Format("%{0}%", searchArgument.AdvancedSearchOption.SupplierName));

                    using(var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while(dr.Read())
                        {
                            var id = dr.GetInt64(0);
                            // Drops the repeated rows produced when a tender has several matching
                            // positions; List.Contains scans linearly, so this check costs more as
                            // ids accumulate.
                            if(!result.Contains(id))
                            {
                                result.Add(id);
                            }
                        }
                    }
                }

                // A second command on the same connection, so its parameter must be added again.
                using (var cmd = ctx.CreateCommand())
                {
                    // Betterments are matched through their TenderPositionId to find the owning
                    // TenderId.
                    cmd.CommandText = "SELECT [TenderId] FROM [TenderBetterment] INNER JOIN [TenderPosition] ON [TenderBetterment].[TenderPositionId] = [TenderPosition].[TenderPositionId] WHERE [TenderBetterment].[SupplierName] LIKE @AdvancedSearchOptionSupplierName";
                    cmd.CommandType = System.Data.CommandType.Text;

                    cmd.Parameters.AddWithValue("@AdvancedSearchOptionSupplierName", string.Format("%{0}%", searchArgument.AdvancedSearchOption.SupplierName));

                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            var id = dr.GetInt64(0);
                            // Ids already found by the position query are skipped, so a tender
                            // matching both ways appears only once.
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
