/*
 * Finds the distinct ids of orders whose order positions are linked to indent-manager data of
 * indents in one indent category. Only indents with IndentSuccessor = 0 and IsDeleted = 0 count.
 * Execute sends the command through the CSLA data portal on the client, or runs it in-process
 * elsewhere, and returns the id list. When no category id is set, the list is empty and no query
 * runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Order
{
    [Serializable]
    class OrderSearchIndentCategorieCommand : POCommandBase<OrderSearchIndentCategorieCommand>
    {
        /// <summary>
        /// Read by DataPortal_Execute; only AdvancedSearchOption.IndentCategorieId is used.
        /// </summary>
        private readonly OrderSearchArgument searchArgument;
        /// <summary>
        /// Created at the start of DataPortal_Execute, so Execute returns an empty list rather than
        /// null when no category is set.
        /// </summary>
        private List<long> result;

        private OrderSearchIndentCategorieCommand(OrderSearchArgument arg)
        {
            searchArgument = arg;
        }

        internal static List<long> Execute(OrderSearchArgument arg)
        {
            OrderSearchIndentCategorieCommand cmd = new OrderSearchIndentCategorieCommand(arg);

            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    // The portal returns the executed command, so the result is read from the
                    // returned object.
                    cmd = DataPortal.Execute(cmd);
                }
                catch (DataPortalException e)
                {
                    // Rethrows the wrapped business exception instead of the portal exception.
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

            // No category means no restriction to evaluate, so the empty list is returned.
            if (!searchArgument.AdvancedSearchOption.IndentCategorieId.HasValue) { return; }

            using (var cm = Database.GetConnectionManager())
            using (var cmd = cm.CreateCommand())
            {

                // A link row matches either the position data directly or one of its betterment
                // rows, which the LEFT JOIN and the OR in the join condition allow. Only position
                // data belonging to positions of indents in the chosen category is considered.
                cmd.CommandText = @"
SELECT DISTINCT
    [OrderPosition].[OrderId]
FROM 
    [IndentManagerPositionData]
    LEFT OUTER JOIN [IndentManagerBettermentData]
        ON [IndentManagerPositionData].[IndentManagerPositionDataId] = [IndentManagerBettermentData].[IndentManagerPositionDataId]
    INNER JOIN [LinkOrderPositionIndentManagementData]
        ON 
            [IndentManagerPositionData].[IndentManagerPositionDataId] = [LinkOrderPositionIndentManagementData].[IndentManagerPositionDataId]
            OR
            [IndentManagerBettermentData].[IndentManagerBettermentDataId] = [LinkOrderPositionIndentManagementData].[IndentManagerBettermentDataItemId]
    INNER JOIN [OrderPosition]
        ON [LinkOrderPositionIndentManagementData].[OrderPositionId] = [OrderPosition].[OrderPositionId]
WHERE
    [IndentManagerPositionData].[IndentPositionId] IN 
    (
        SELECT [IndentPosition].[IndentPositionId] FROM [IndentPosition] WHERE [IndentPosition].[IndentId] IN
        (
            SELECT [Indent].[IndentId] FROM [Indent] WHERE [Indent].[IndentCategoriesId] = @IndentCategorieId AND [Indent].[IndentSuccessor] = 0 AND [Indent].[IsDeleted] = 0
        )
    )";
                    cmd.CommandType = System.Data.CommandType.Text;
                    // IndentCategorieId is sent as a 32-bit Int, while the order ids read back are
                    // 64-bit.
                    cmd.Parameters.Add("@IndentCategorieId", Devart.Data.SqlServer.SqlType.Int).Value =
                        searchArgument.AdvancedSearchOption.IndentCategorieId.Value;

                
                    using (var dataReader = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (dataReader.Read())
                        {
                           // SafeDataReader returns a default value instead of throwing when a
                           // column is null.
                           long orderId = dataReader.GetInt64(0) ;
                            // DISTINCT already removes duplicate ids in SQL; this check also keeps
                            // the list free of repeats as it is filled.
                            if(!result.Contains(orderId)){
                                result.Add(orderId);
                            }
                        }
                    }
            }
        }
    }
}
