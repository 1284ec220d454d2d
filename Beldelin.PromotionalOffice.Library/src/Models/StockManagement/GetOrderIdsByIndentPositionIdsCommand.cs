/*
 * Looks up the ids of all orders linked to one indent position, using a prepared SQL command from
 * SQLOrder and reading the OrderId column of every returned row into a list. Execute builds the
 * command and sends it through the CSLA data portal when running on the client, or runs
 * DataPortal_Execute directly on the server. It then returns the collected ids, so no match gives
 * an empty list.
 */
using System;
using System.Collections.Generic;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.DataLayer;
using System.Data;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.StockManagement.Queries;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable]
    internal class GetOrderIdsByIndentPositionIdsCommand : CommandBase<GetOrderIdsByIndentPositionIdsCommand>
    {
        private readonly long indentPositionId;
        /// <summary>
        /// Filled by DataPortal_Execute and read by Execute. It is part of the serialized command,
        /// so the ids travel back from a remote data portal.
        /// </summary>
        private readonly List<long> orderIdList = new List<long>();

        private GetOrderIdsByIndentPositionIdsCommand(long indentPositionId)
        {
            this.indentPositionId = indentPositionId;
        }

        protected override void DataPortal_Execute()
        {
            using (var cmg = Database.GetConnectionManager())
            {
                using(var cmd = cmg.CreateCommand())
                {
                    SQLOrder.GetOrderIdsByIndentPositionIds.PrepareSqlCommand(cmd);

                    // The single indent position id is bound to the parameter named after
                    // IndentPositionList.
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderIds_GetByIndentPositionIdsParameter.IndentPositionList), this.indentPositionId);

                    using (var reader = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (reader.Read()) { orderIdList.Add(reader.GetInt64(OrderColumns.OrderId.ToString())); }
                    }
                }
            }
        }

        public  static List<long> Execute(long indentPositionId)
        {
            var cmd = new GetOrderIdsByIndentPositionIdsCommand(indentPositionId);

            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try {

                    // The data portal returns the executed command object, which may be a
                    // different instance after a remote call, so the variable is replaced before
                    // orderIdList is read.
                    cmd = DataPortal.Execute(cmd);

                }
                catch(DataPortalException ex) {
                    // Unwraps the portal exception so callers receive the original business
                    // exception.
                    throw ex.BusinessException;
                }
            }
            else
            {
                cmd.DataPortal_Execute();
            }

            return cmd.orderIdList;
        }
    }
}
