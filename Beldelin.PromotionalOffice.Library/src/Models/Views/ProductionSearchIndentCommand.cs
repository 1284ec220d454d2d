/*
 * Lists the productions linked to one indent. It selects the ProductionOverview rows whose
 * ProductionId comes from a subquery that joins each production to its reservation and to the
 * indent position that reservation targets. The subquery is restricted to the argument's IndentId,
 * and the resulting list is stored in Result.
 */
using System;
using System.Data;
using System.Text;
using Beldelin.PromotionalOffice.DataLayer;

using Beldelin.PromotionalOffice.Library.Models.Views.SearchArguments;

namespace Beldelin.PromotionalOffice.Library.Models.Views
{
    [Serializable]
    internal class ProductionSearchIndentCommand : ProductionSearchBaseCommand
    {
        /// <summary>
        /// Casts the stored base argument down to the indent type, which is the only type the
        /// constructor accepts.
        /// </summary>
        private new ProductionSearchIndentArgument SearchArgument
        {
            get
            {
                return (base.SearchArgument as ProductionSearchIndentArgument);
            }
        }

        internal ProductionSearchIndentCommand(ProductionSearchIndentArgument myArgument) : base(myArgument)
        {
           
        }

        protected override void DataPortal_Execute()
        {   
            using (var cn = Database.GetConnectionManager())
            {
                
                using (var cmd = cn.CreateCommand())
                {
                    
                    var filter = new StringBuilder();
                    filter.AppendFormat("[ProductionId] IN (");
                    filter.AppendFormat("SELECT [Production].[ProductionId]");
                    filter.AppendFormat("FROM [Production]");
                    filter.AppendFormat(" LEFT OUTER JOIN [Reservation]");
                    filter.AppendFormat("     ON [Production].[ProductionReasonReservationId] = [Reservation].[ReservationId]");
                    filter.AppendFormat(" LEFT OUTER JOIN [IndentPosition]");
                    filter.AppendFormat("     ON [Reservation].[TargetId] = [IndentPosition].[IndentPositionId]");
                    filter.AppendFormat("     AND [Reservation].[PrimaryReferenceTypeId] = 27");
                    // Comparing IndentId keeps only productions whose left joins reached an indent
                    // position, because a missing match leaves IndentId null.
                    filter.AppendFormat("WHERE [IndentId] = @IndentId");
                    filter.AppendFormat(")");
                    
                    var sql = new StringBuilder("SELECT * FROM [ProductionOverview]");

                    // The filter is always filled above, so the WHERE clause is always added.
                    if (filter.Length > 0)
                    {
                        sql.AppendFormat(" WHERE {0}", filter);
                    }

                    cmd.CommandText = sql.ToString();
                    cmd.CommandType = CommandType.Text;
                    
                    cmd.Parameters.AddWithValue("@IndentId", SearchArgument.IndentId);
                    Result = ProductionOverviewList.CreateFromSearch(cmd);
                }
            }


        }
    }
}
