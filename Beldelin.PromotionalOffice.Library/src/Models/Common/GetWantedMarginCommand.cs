/*
 * Asks the database for the wanted margin that belongs to a position's total buying price by
 * calling a stored procedure. The constructor stores the total. DataPortal_Execute passes the
 * total in and copies the output parameter into result, which Result then exposes. Before
 * execution, Result is zero.
 */
using System;
using Beldelin.PromotionalOffice.DataLayer;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    [Serializable]
    internal class GetWantedMarginCommand : POCommandBase<GetWantedMarginCommand>
    {
        private readonly decimal buyingPricePositionTotal;
        private decimal result;

        public decimal Result
        {
            get { return result; }
        }

        public GetWantedMarginCommand(decimal buyingPricePositionTotal)
        {
            this.buyingPricePositionTotal = buyingPricePositionTotal;
        }

        protected override void DataPortal_Execute()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    cmd.CommandText = "CSLA_MarginCalculation_GetWantedMargin";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;

                    // Input and output are both decimal with precision 16 and scale 4, so values
                    // carry at most four decimal places and twelve integer digits.
                    var param = cmd.Parameters.Add("PositionTotalBuyingPrice", SqlType.Decimal);
                    param.Precision = 16;
                    param.Scale = 4;
                    param.Value = buyingPricePositionTotal;

                    param = cmd.Parameters.Add("WantedMargin", SqlType.Decimal);
                    param.Precision = 16;
                    param.Scale = 4;
                    param.Direction = System.Data.ParameterDirection.Output;

                    cmd.ExecuteNonQuery();
                    result = (decimal)cmd.Parameters["WantedMargin"].Value;
                }
            }
        }
    }
}
