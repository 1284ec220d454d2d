/*
 * Collects the distinct ids of orders whose positions, or the betterments attached to those
 * positions, match the article text or article number in a search argument's advanced options. On
 * the client, Execute sends the command through the CSLA data portal and reads the result from the
 * returned copy; elsewhere it runs DataPortal_Execute in place. DataPortal_Execute builds two
 * parallel WHERE clauses, queries positions and then betterments joined to their positions, and
 * merges both sets of ids into one list without duplicates.
 */
namespace Beldelin.PromotionalOffice.Library.SearchModels.Order
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;

    using Csla;
    using Csla.Data;
    using Devart.Data.SqlServer;
    using Beldelin.PromotionalOffice.DataLayer;
    using Beldelin.PromotionalOffice.Library.Models.Base;

    [Serializable]
    internal class OrderSearchPositionDataCommand : POCommandBase<OrderSearchPositionDataCommand>
    {

        private readonly OrderSearchArgument searchArgument;

        /// <summary>
        /// Filled by DataPortal_Execute and returned by Execute: order ids in first-seen order,
        /// with position matches before betterment matches.
        /// </summary>
        private List<long> result;

        private OrderSearchPositionDataCommand(OrderSearchArgument arg)
        {
            this.searchArgument = arg;
        }

        internal static List<long> Execute(OrderSearchArgument arg)
        {
            var cmd = new OrderSearchPositionDataCommand(arg);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    // DataPortal.Execute returns the executed object rather than changing cmd, so
                    // the reassignment is what makes result visible below.
                    cmd = DataPortal.Execute(cmd);
                }
                catch (DataPortalException ex)
                {
                    // Surfaces the exception raised by the server-side code instead of the data
                    // portal's wrapper.
                    throw ex.BusinessException;
                }
            }
            else
            {
                //no need to use the dataportal if we are already on the server
                cmd.DataPortal_Execute();
            }

            return cmd.result;
        }

        protected override void DataPortal_Execute()
        {
            this.result = new List<long>();
            var sb = new StringBuilder();
            // sb holds the condition for OrderPosition and sb2 the same condition for
            // OrderBetterment; they are appended in step so both queries filter on the same
            // fields.
            var sb2 = new StringBuilder();

            if (!string.IsNullOrEmpty(this.searchArgument.AdvancedSearchOption.ArticleText))
            {
                sb.Append("[OrderPosition].[ArticleName] LIKE @AdvancedSearchOptionArticleText OR [OrderPosition].[ArticleDescription] LIKE @AdvancedSearchOptionArticleText OR [OrderPosition].[ArticleOrderText] LIKE @AdvancedSearchOptionArticleText");
                sb2.Append(
                    "[OrderBetterment].[ArticleName] LIKE @AdvancedSearchOptionArticleText OR [OrderBetterment].[ArticleDescription] LIKE @AdvancedSearchOptionArticleText OR [OrderBetterment].[ArticleOrderText] LIKE @AdvancedSearchOptionArticleText");
            }

            if (!string.IsNullOrEmpty(this.searchArgument.AdvancedSearchOption.ArticleOrderNumber))
            {
                // The separator is only needed when the text condition came first; with both
                // options set, the clause ends "...ArticleOrderText LIKE
                // @AdvancedSearchOptionArticleText OR" followed by the ArticleNumber term, so any
                // one matching field selects the row.
                if (sb.Length > 0)
                {
                    sb.AppendLine(" OR ");

                    sb2.AppendLine(" OR ");
                }

                sb.Append("[OrderPosition].[ArticleNumber] LIKE @AdvancedSearchOptionArticleNumber");
                sb2.Append("[OrderBetterment].[ArticleNumber] LIKE @AdvancedSearchOptionArticleNumber");
            }

            using (var manager = Database.GetConnectionManager())
            {
                using (SqlCommand cmd = manager.CreateCommand())
                {
                    cmd.CommandText = "SELECT [OrderPosition].[OrderId] FROM [OrderPosition] WHERE " + sb;
                    cmd.CommandType = CommandType.Text;

                    // Each parameter is added under the same condition as its clause, so the
                    // command carries no unused parameter; percent signs give a substring match,
                    // e.g. "pen" becomes "%pen%".
                    if (!string.IsNullOrEmpty(this.searchArgument.AdvancedSearchOption.ArticleText))
                    {
                        cmd.Parameters.AddWithValue("@AdvancedSearchOptionArticleText", string.Format("%{0}%", this.searchArgument.AdvancedSearchOption.ArticleText));
                    }

                    if (!string.IsNullOrEmpty(this.searchArgument.AdvancedSearchOption.ArticleOrderNumber))
                    {
                        // The ArticleOrderNumber option is bound to the parameter named
                        // @AdvancedSearchOptionArticleNumber.
                        cmd.Parameters.AddWithValue("@AdvancedSearchOptionArticleNumber", string.Format("%{0}%", this.searchArgument.AdvancedSearchOption.ArticleOrderNumber));
                    }

                    using (var safeReader = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (safeReader.Read())
                        {
                            var orderId = safeReader.GetInt64(0);

                            // One order can come back once per matching position; Contains keeps
                            // each id once, at the cost of a linear scan per row.
                            if (!this.result.Contains(orderId))
                            {
                                this.result.Add(orderId);
                            }
                        }
                    }
                }


                using (SqlCommand cmd = manager.CreateCommand())
                {
                    // Betterment rows are mapped to an order through the join on OrderPositionId,
                    // which yields the order of the betterment's position.
                    cmd.CommandText = "SELECT [OrderPosition].[OrderId] FROM [OrderBetterment] INNER JOIN [OrderPosition] ON [OrderBetterment].[OrderPositionId] = [OrderPosition].[OrderPositionId] WHERE " + sb2;
                    cmd.CommandType = CommandType.Text;

                    if (!string.IsNullOrEmpty(this.searchArgument.AdvancedSearchOption.ArticleText))
                    {
                        cmd.Parameters.AddWithValue("@AdvancedSearchOptionArticleText", string.Format("%{0}%", this.searchArgument.AdvancedSearchOption.ArticleText));
                    }

                    if (!string.IsNullOrEmpty(this.searchArgument.AdvancedSearchOption.ArticleOrderNumber))
                    {
                        cmd.Parameters.AddWithValue("@AdvancedSearchOptionArticleNumber", string.Format("%{0}%", this.searchArgument.AdvancedSearchOption.ArticleOrderNumber));
                    }

                    using (var safeReader = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (safeReader.Read())
                        {
                            var orderId = safeReader.GetInt64(0);

                            // Ids already found by the position query are skipped, so an order
                            // matching both ways appears once.
                            if (!this.result.Contains(orderId))
                            {
                                this.result.Add(orderId);
                            }
                        }
                    }
                }
            }
        }
    }
}
