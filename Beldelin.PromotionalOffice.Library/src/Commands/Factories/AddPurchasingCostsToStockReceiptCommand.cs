/*
 * Recomputes an article variant's stock price as a weighted average after a goods receipt, and
 * writes the value the new quantity adds to the receipt. ExecuteForOrder or ExecuteForSupplier
 * packs the inputs into the nested parameter object. The command then runs directly when already
 * on the server, or through the CSLA data portal otherwise. ChangeStockPrice sends one SQL batch
 * that reads current stock, the active price, the currency factor and the price unit, inserts the
 * new price through a stored procedure, and updates the StockReceipt row.
 */
using System;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    [Serializable]
    class AddPurchasingCostsToStockReceiptCommand : POCommandBase<AddPurchasingCostsToStockReceiptCommand>
    {
        /// <summary>
        /// Immutable input bundle; the constructor throws InvalidDataException unless an order or a
        /// supplier is given, because one of them selects the currency factor.
        /// </summary>
        [Serializable]
        class AddPurchasingCostsToStockReceiptCommandParameter
        {
            public long LinkArticleColorSizeId { get;private set; }

            public Quantity QuantityToBook { get;private set; }

            /// <summary>
            /// Price per price unit in the supplier's currency; the SQL divides it by the article's
            /// BuyingPriceBaseQuantityAmount and multiplies by the currency's BuyingFactor.
            /// </summary>
            public decimal BuyingPricePerUnit { get;private set; }

            /// <summary>
            /// Added in full to the new quantity's value, without scaling by quantity or currency
            /// factor.
            /// </summary>
            public decimal PurchasingCosts { get;private set; }

            public long? OrderId { get; private set; }

            public long StockReceiptId { get; private set; }

            public long? SupplierId { get;private set; }

            public AddPurchasingCostsToStockReceiptCommandParameter(long linkArticleColorSizeId, Quantity quantityToBook, decimal buyingPricePerUnit, decimal purchasingCosts, long? orderId, long stockReceiptId, long? supplierId)
            {
                // Both may be set, in which case ChangeStockPrice uses the order and ignores
                // SupplierId.
                if (!orderId.HasValue && !supplierId.HasValue)
                {
                    throw new System.IO.InvalidDataException("orderId or supplierId must be set");
                }
                LinkArticleColorSizeId = linkArticleColorSizeId;
                QuantityToBook = quantityToBook;
                BuyingPricePerUnit = buyingPricePerUnit;
                PurchasingCosts = purchasingCosts;
                OrderId = orderId;
                StockReceiptId = stockReceiptId;
                SupplierId = supplierId;
            }
        }


        readonly AddPurchasingCostsToStockReceiptCommandParameter _param;

        AddPurchasingCostsToStockReceiptCommand(AddPurchasingCostsToStockReceiptCommandParameter param)
        {
            _param = param;
        }

        protected override void DataPortal_Execute()
        {
            ChangeStockPrice();
        }

        #region Logic
        void ChangeStockPrice()
        {
            using (ConnectionManager<SqlConnection> connectionManager = Database.GetConnectionManager())
            {
                using (SqlCommand command = connectionManager.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    // The receipt is already booked, so the new quantity is first taken off
                    // current stock before averaging. Example: stock 100 including 10 new gives
                    // 90; at 2.00 per unit of 1 that is 180; 10 new at 3.00 with factor 1 plus 5
                    // costs gives 35; new price (180+35)/100*1 = 2.15. A missing stock, price,
                    // factor or unit falls back to 0, 0, 1 or 1. A remaining stock plus new
                    // quantity of zero makes the division fail. The date is built from year, month
                    // and day only, so it has no time of day.
                    command.CommandText = @"
    DECLARE @StockAmountTotal DECIMAL(19,6)
    DECLARE @CurrentStockPrice DECIMAL(16,4)
    DECLARE @TotalStockValue DECIMAL(16,4)
    DECLARE @TotalValueOfNewQuantity DECIMAL(16,4)
    DECLARE @CurrencyFactor DECIMAL (10,4)
    DECLARE @CalulatedStockPrice DECIMAL(16,4)
    DECLARE @BuyingPriceBaseQuantityAmount DECIMAL(19,6)
    DECLARE @CurrentDateTime DATETIME

    -- Lagermenge auslesen
    SELECT @StockAmountTotal = SUM([StockListView].[StockAmountTotalAmount]) FROM [StockListView] WHERE [StockListView].[LinkArticleColorSizeId] = @LinkArticleColorSizeId AND [StockListView].[HandleLACS] = 0
    IF @StockAmountTotal IS NULL
        SET @StockAmountTotal = 0
PRINT '@StockAmountTotal:' + CONVERT(VARCHAR(max),@StockAmountTotal)
    -- Da der WE schon gebucht ist, muss die neue Menge von der Lagermenge abgezogen werden
    SET @StockAmountTotal = @StockAmountTotal - @NewQuantityAmount
PRINT '@StockAmountTotal:' + CONVERT(VARCHAR(max),@StockAmountTotal  )    
    -- Aktueller LagerPreis Pro Stück in Euro auslesen
    SELECT @CurrentStockPrice = [StockPrice].[StockPrice] FROM [StockPrice] WHERE [StockPrice].[LacsId] = @LinkArticleColorSizeId AND [StockPrice].[IsActive] = 1
    IF @CurrentStockPrice IS NULL
        SET @CurrentStockPrice = 0
PRINT '@CurrentStockPrice:' + CONVERT(VARCHAR(max),@CurrentStockPrice )     
    -- Umrechnungsfaktor anhand der Bestellung holen
    SELECT @CurrencyFactor = [Currency].[BuyingFactor] 
    FROM [Currency] 
    WHERE 
        [Currency].[CurrencyId] = 
        (
            SELECT [Supplier].[CurrencyId] 
            FROM [Supplier] 
            WHERE 
                [Supplier].[SupplierId] = @SupplierId
        )
    IF @CurrencyFactor IS NULL
        SET @CurrencyFactor = 1
PRINT '@CurrencyFactor:' + CONVERT(VARCHAR(max),@CurrencyFactor) 
    -- Preiseinheit bestimmen
    SELECT @BuyingPriceBaseQuantityAmount = [Article].[BuyingPriceBaseQuantityAmount] FROM [Article] WHERE [Article].[ArticleId] = (SELECT [LinkArticleColorSize].[ArticleId] FROM [LinkArticleColorSize] WHERE [LinkArticleColorSize].[LinkArticleColorSizeId] = @LinkArticleColorSizeId)
    IF @BuyingPriceBaseQuantityAmount IS NULL
        SET @BuyingPriceBaseQuantityAmount = 1
PRINT '@BuyingPriceBaseQuantityAmount:' + CONVERT(VARCHAR(max),@BuyingPriceBaseQuantityAmount)

    -- Gesamtlagerwert ausrechnen
    SET @TotalStockValue = @StockAmountTotal * @CurrentStockPrice / @BuyingPriceBaseQuantityAmount
PRINT '@TotalStockValue:' + CONVERT(VARCHAR(max),@BuyingPriceBaseQuantityAmount)
    -- Gesamt EK in Euro berechnen
    SET @TotalValueOfNewQuantity = @NewPricePerUnit / @BuyingPriceBaseQuantityAmount * @NewQuantityAmount * @CurrencyFactor + @NewPurchasingCosts
PRINT '@TotalValueOfNewQuantity:' + CONVERT(VARCHAR(max),@TotalValueOfNewQuantity)
    -- Beide werte zusammenrechnen und durch die Menge Teilen und mit der Preiseinheit multiplizieren ergibt neuen LagerPreis
    SET @CalulatedStockPrice = (@TotalStockValue + @TotalValueOfNewQuantity) / (@StockAmountTotal + @NewQuantityAmount) * @BuyingPriceBaseQuantityAmount
PRINT '@CalulatedStockPrice:' + CONVERT(VARCHAR(max),@CalulatedStockPrice)
    -- DateTime bestimmen
    SELECT @CurrentDateTime = CAST(YEAR(getdate()) as varchar) + RIGHT('00'+CAST(MONTH(getdate()) as varchar), 2) + RIGHT('00'+CAST(DAY(getdate()) as varchar), 2)


    EXEC [CSLA_StockPrice_Insert]
        @LacsId = @LinkArticleColorSizeId, -- bigint
        @StockPrice = @CalulatedStockPrice, -- decimal
        @Date = @CurrentDateTime, -- datetime
        @NewStockPriceId = 0, -- bigint
        @NewTimestamp = NULL -- timestamp

    -- Lagerwertänderung in WE einbauen
    UPDATE [StockReceipt] SET StockValueChange = @TotalValueOfNewQuantity WHERE [StockReceipt].[StockReceiptId] = @StockReceiptId";

                    // With an order, every @SupplierId in the script becomes a subquery on the
                    // order's TargetId, so only @OrderId is bound.
                    if (_param.OrderId!=null && _param.OrderId.HasValue)
                    {
                        command.CommandText = command.CommandText.Replace("@SupplierId", @"
                (
                    SELECT [Order].[TargetId] 
                    FROM [Order] 
                    WHERE [Order].[OrderId] = @OrderId
                )");
                        command.Parameters.Add("@OrderId", SqlType.BigInt).Value = _param.OrderId;
                    }
                    else
                    {

                        // An unknown supplier finds no currency row, so the factor defaults to 1.
                        command.Parameters.Add("@SupplierId", SqlType.BigInt).Value = _param.SupplierId;
                    }
                    command.Parameters.Add("@LinkArticleColorSizeId", SqlType.BigInt).Value = _param.LinkArticleColorSizeId;
                    // The script's @NewQuantityAmount is added nowhere else here, so this call has
                    // to supply it.
                    QuantitySqlConverter.FillCommand(command, "NewQuantity", _param.QuantityToBook);
                    // Precision 16 and scale 4 match the DECIMAL(16,4) the script uses for prices.
                    var pricePerUnitParameter = command.Parameters.Add("@NewPricePerUnit", SqlType.Decimal);
                    pricePerUnitParameter.Precision = 16;
                    pricePerUnitParameter.Scale = 4;
                    pricePerUnitParameter.Value = _param.BuyingPricePerUnit;
                    var parameter = command.Parameters.Add("@NewPurchasingCosts", SqlType.Decimal);
                    parameter.Precision = 16;
                    parameter.Scale = 4;
                    parameter.Value = _param.PurchasingCosts;
                    command.Parameters.Add("@StockReceiptId", SqlType.BigInt).Value = _param.StockReceiptId;
                    // The affected row count is not checked, so a StockReceiptId without a row
                    // still gets the new stock price inserted.
                    command.ExecuteNonQuery();
                }
            }
        }
        #endregion

        #region Execute
        /// <summary>
        /// SupplierId is passed as null; the order alone satisfies the parameter check.
        /// </summary>
        public static void ExecuteForOrder(long linkArticleColorSizeId, Quantity quantityToBook, decimal buyingPricePerUnit, decimal purchasingCosts, long orderId, long stockReceiptId)
        {
            AddPurchasingCostsToStockReceiptCommand cmd = new AddPurchasingCostsToStockReceiptCommand(new AddPurchasingCostsToStockReceiptCommandParameter(linkArticleColorSizeId, quantityToBook, buyingPricePerUnit, purchasingCosts, orderId, stockReceiptId,null));

            // On the server the command runs in-process; elsewhere it goes through the data
            // portal.
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Server)
                cmd.DataPortal_Execute();
            else
            {
                try
                {
                    DataPortal.Execute(cmd);
                }
                catch (DataPortalException ex)
                {
                    // Callers receive the inner business exception instead of the portal wrapper.
                    throw ex.BusinessException;
                }
            }
        }

        /// <summary>
        /// Same flow as ExecuteForOrder, but the currency comes directly from the given supplier.
        /// </summary>
        public static void ExecuteForSupplier(long linkArticleColorSizeId,  Quantity quantityToBook, decimal buyingPricePerUnit, decimal purchasingCosts, long supplier, long stockReceiptId)
        {
            AddPurchasingCostsToStockReceiptCommand cmd = new AddPurchasingCostsToStockReceiptCommand(new AddPurchasingCostsToStockReceiptCommandParameter(linkArticleColorSizeId, quantityToBook, buyingPricePerUnit, purchasingCosts,null, stockReceiptId, supplier));

            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Server)
                cmd.DataPortal_Execute();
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
        #endregion
    }
}
