/*
 * Asks the database for the buying price and the selling price of one article colour-size entry at
 * a given quantity. DataPortal_Execute hands the work to ExecuteCommand and turns a SqlException
 * into a DataLayerException. ExecuteCommand binds the id and the quantity, declares two decimal
 * output parameters and runs the procedure. It then copies the two outputs into the fields behind
 * BuyingPrice and SellingPrice.
 */
using System;
using System.Data;
using Csla;
using Queries = Beldelin.PromotionalOffice.Library.Models.ArticleManagement.Queries;
using TableEnums = Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Common;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable()]
    internal class SubArticleCalculatePriceCommand : CommandBase<SubArticleCalculatePriceCommand>
    {
        private readonly Int64 linkArticleColorSizeId;
        private readonly Quantity quantity;

        /// <summary>
        /// Both stay 0 until the command has run.
        /// </summary>
        private decimal buyingPrice;
        private decimal sellingPrice;

        public SubArticleCalculatePriceCommand(long linkArticleColorSizeId, Quantity quantity)
        {
            this.linkArticleColorSizeId = linkArticleColorSizeId;
            this.quantity = quantity;
        }

        public decimal BuyingPrice
        { get { return buyingPrice; } }

        public decimal SellingPrice
        { get { return sellingPrice; } }

        protected override void DataPortal_Execute()
        {
            try
            {
                this.ExecuteCommand();
            }
            catch (SqlException ex)
            {
                throw new DataLayerException(ex.Message);
            }
        }

        private void ExecuteCommand()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    SQLRelay.CalculatePrice.PrepareSqlCommand(cmd);
                    cmd.Parameters.Add("LinkArticleColorSizeId", SqlType.BigInt).Value = this.linkArticleColorSizeId;
                    // The amount is cast to long to match the BigInt parameter.
                    cmd.Parameters.Add("Quantity", SqlType.BigInt).Value = (long)this.quantity.Amount;
                    var buyingPriceParameter = cmd.Parameters.Add("BuyingPrice", SqlType.Decimal);
                    // Precision 11 with scale 4 allows seven digits before the decimal point and
                    // four after it, for example 1234567.8901.
                    buyingPriceParameter.Precision = 11;
                    buyingPriceParameter.Scale = 4;
                    buyingPriceParameter.Direction = ParameterDirection.Output;

                    var sellingPriceParameter = cmd.Parameters.Add("SellingPrice", SqlType.Decimal);
                    sellingPriceParameter.Precision = 11;
                    sellingPriceParameter.Scale = 4;
                    sellingPriceParameter.Direction = ParameterDirection.Output;
                    
                    cmd.ExecuteNonQuery();

                    // The decimal cast throws InvalidCastException if the procedure leaves an
                    // output parameter as DBNull.
                    this.buyingPrice = (decimal)cmd.Parameters["BuyingPrice"].Value;
                    this.sellingPrice = (decimal)cmd.Parameters["SellingPrice"].Value;
                }
            }
        }



    }
}
