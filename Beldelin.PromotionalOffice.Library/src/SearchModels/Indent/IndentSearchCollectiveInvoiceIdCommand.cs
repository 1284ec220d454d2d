/*
 * Finds the ids of indents whose customer matches a condition on the collective invoice id, and
 * returns them as a list with no repeats. The value of AdvancedSearchOption.CollectionInvoiceId
 * selects the condition. A positive value matches that exact id, -1 matches any customer whose id
 * is above zero, and -2 matches customers whose id is null. Any other value returns an empty list
 * without querying the database. Execute uses the same pattern as the other search commands:
 * through the data portal on the client, and directly anywhere else.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Indent
{
    /// <summary>
    /// Must be serializable so the data portal can carry the command and its result list.
    /// </summary>
    [Serializable()]
    internal class IndentSearchCollectiveInvoiceIdCommand : POCommandBase<IndentSearchCollectiveInvoiceIdCommand>
    {
        #region Properties

        /// <summary>
        /// Only AdvancedSearchOption.CollectionInvoiceId is read from this argument.
        /// </summary>
        private readonly IndentSearchArgument searchArgument;
        /// <summary>
        /// Null until DataPortal_Execute runs. For values with no matching query it stays an empty
        /// list.
        /// </summary>
        private List<long> result;


        #endregion

        #region Constructors

        private IndentSearchCollectiveInvoiceIdCommand(IndentSearchArgument arg)
        {
            searchArgument = arg;
        }

        #endregion

        #region Factory

        /// <summary>
        /// The returned list is never null after a normal return, because DataPortal_Execute
        /// assigns it before making any choice.
        /// </summary>
        internal static List<long> Execute(IndentSearchArgument arg)
        {
            var res = new IndentSearchCollectiveInvoiceIdCommand(arg);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    // The result is read from the command the portal returns, so the reassignment
                    // is needed.
                    res = DataPortal.Execute(res);
                }
                catch (DataPortalException ex)
                {
                    throw ex.BusinessException;
                }
            }
            else
            {
                res.DataPortal_Execute();
            }

            return res.result;
        }

        #endregion

        #region Data Access

        protected override void DataPortal_Execute()
        {
            // The list is assigned before the branch choice, so the early return below still
            // leaves an empty list rather than null.
            result = new List<long>();
            
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    // A positive value such as 42 takes this branch, which returns indents whose
                    // customer has CollectiveInvoiceId 42. A null value fails the > 0 test and
                    // falls through to the later checks.
                    if (searchArgument.AdvancedSearchOption.CollectionInvoiceId > 0 && searchArgument.AdvancedSearchOption.CollectionInvoiceId != null)
                    {
                        cmd.CommandText = "SELECT Indent.IndentId FROM  Indent INNER JOIN Customer ON Indent.CustomerId = Customer.CustomerId WHERE Customer.CollectiveInvoiceId = @AdvancedSearchOptionCollectiveInvoiceId";

                        cmd.CommandType = CommandType.Text;
                        // Only this branch uses a parameter. The two special cases below compare
                        // against fixed SQL conditions.
                        cmd.Parameters.AddWithValue("@AdvancedSearchOptionCollectiveInvoiceId", searchArgument.AdvancedSearchOption.CollectionInvoiceId);
                    }
                    else if(searchArgument.AdvancedSearchOption.CollectionInvoiceId == -1 && searchArgument.AdvancedSearchOption.CollectionInvoiceId != null)
                    { 
                       // -1 is a marker meaning the customer has any positive collective invoice
                       // id, whichever one it is.
                       cmd.CommandText = "SELECT Indent.IndentId FROM  Indent INNER JOIN Customer ON Indent.CustomerId = Customer.CustomerId WHERE Customer.CollectiveInvoiceId > 0";
                    }
                    else if (searchArgument.AdvancedSearchOption.CollectionInvoiceId == -2 && searchArgument.AdvancedSearchOption.CollectionInvoiceId != null)
                    {
                        // -2 is a marker meaning the customer has no collective invoice id at all,
                        // so the test uses IS NULL rather than equality.
                        cmd.CommandText = "SELECT Indent.IndentId FROM  Indent INNER JOIN Customer ON Indent.CustomerId = Customer.CustomerId WHERE Customer.CollectiveInvoiceId is null";
                    }
                    else
                    {
                        // For 0, null or any other negative value there is no query, so the
                        // command is not run and the result stays empty.
                        return;
                    }

                    // GetInt64(0) reads Indent.IndentId, the single selected column.
                    using (SafeDataReader reader = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (reader.Read())
                        {
                            var indentId = reader.GetInt64(0);
                            // Each id is added at most once, in the order the reader first
                            // returned it.
                            if (!result.Contains(indentId))
                            {
                                result.Add(indentId);
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
