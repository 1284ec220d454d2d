/*
 * Writes a buying price and the database server's current time onto one Indent row, with the row
 * chosen either by its id or by its number. Each static Execute overload builds the command with
 * one of the two keys. It runs DataPortal_Execute directly when code is already on the logical
 * server, and otherwise sends it through the data portal. DataPortal_Execute picks the SQL by
 * whichever key was set, preferring the id.
 */
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using System;
using Csla;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    [Serializable]
    internal class SetTwinfieldFinalCalculationValueCommand : POCommandBase<SetTwinfieldFinalCalculationValueCommand>
    {
        /// <summary>
        /// Nullable so that the number-based constructor leaves it null, which makes
        /// DataPortal_Execute take the number branch.
        /// </summary>
        private readonly long? indentId;
        private readonly string indentNumber;
        private readonly decimal buyingPrice;

        public SetTwinfieldFinalCalculationValueCommand(long indentId, decimal buyingPrice)
        {
            this.indentId = indentId;
            this.buyingPrice = buyingPrice;
        }

        public SetTwinfieldFinalCalculationValueCommand(string indentNumber, decimal buyingPrice)
        {
            this.indentNumber = indentNumber;
            this.buyingPrice = buyingPrice;
        }

        protected override void DataPortal_Execute()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    if (indentId != null)
                    {
                        cmd.CommandText = @"
UPDATE [Indent]
SET
	[TwinfieldBuyingPrice] = @buyingPrice,
	[TwinfieldUpdateTime] = CURRENT_TIMESTAMP
WHERE
	[Indent].[IndentId] = @indentId
";
                        cmd.Parameters.AddWithValue("indentId", indentId);
                    }
                    else if (!string.IsNullOrEmpty(indentNumber))
                    {
                        // Resolves the number to the row whose IndentSuccessor is 0. If no row
                        // matches, @indentId stays NULL and the UPDATE changes nothing without
                        // raising an error.
                        cmd.CommandText = @"
DECLARE @indentId BIGINT;
SELECT @indentId = [IndentId] FROM [Indent] WHERE[IndentNumber] = @indentNumber AND [Indent].[IndentSuccessor] = 0
UPDATE [Indent]
SET
	[TwinfieldBuyingPrice] = @buyingPrice,
	[TwinfieldUpdateTime] = CURRENT_TIMESTAMP
WHERE
	[Indent].[IndentId] = @indentId
";
                        cmd.Parameters.AddWithValue("indentNumber", indentNumber);
                    }
                    cmd.Parameters.AddWithValue("buyingPrice", buyingPrice);

                    cmd.ExecuteNonQuery();
                }
            }
        }

        public static void Execute(long indentId, decimal buyingPrice)
        {
            var cmd = new SetTwinfieldFinalCalculationValueCommand(indentId, buyingPrice);
            // Skips the portal hop when execution is already on the server, for example when this
            // is called from other server-side data code.
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Server)
            {
                cmd.DataPortal_Execute();
            }
            else
            {
                try
                {
                    DataPortal.Execute(cmd);
                }
                catch (DataPortalException ex)
                {
                    // Rethrows the inner business exception so callers see the original error
                    // rather than the portal's wrapper.
                    throw ex.BusinessException;
                }
            }
        }

        public static void Execute(string indentNumber, decimal buyingPrice)
        {
            var cmd = new SetTwinfieldFinalCalculationValueCommand(indentNumber, buyingPrice);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Server)
            {
                cmd.DataPortal_Execute();
            }
            else
            {
                try
                {
                    DataPortal.Execute(cmd);
                }
                catch (DataPortalException ex)
                {
                    throw ex.BusinessException;
                }
            }
        }
    }
}
