/*
 * Carries a buying price per unit, a purchasing-cost amount and an order id together as one
 * serializable value holder with no logic of its own.
 */
using System;
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable]
    internal class AddPurchasingCostsOnStockReceiptSavingData
    {
        public AddPurchasingCostsOnStockReceiptSavingData()
        {
        }

        public decimal BuyingPricePerUnit { get; set; }

        public decimal PurchasingCosts { get; set; }

        public long OrderId { get; set; }
    }
}
