/*
 * Read-only row for a future stock movement view, built from a positional data-reader row of
 * either an order or an indent. The two factory methods read different column layouts, so each
 * depends on its query's column order. Orders read sixteen columns and supply a total, from which
 * the unit price is derived. Indents read fifteen columns and supply a unit price, from which the
 * total is derived. Indent quantities are negated after that total is computed. ItemDate and
 * ItemDateWeek expose the stored SmartDate for display.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Extensions;

namespace Beldelin.PromotionalOffice.Library.Models.Views
{
    [Serializable]
    public class FutureStockRotationItem
    {
        public string OrderStateIndentEventColor { get; private set; }
        public string OrderStateIndentEventText { get; private set; }
        public Quantity ItemQuantityPriceValue { get; private set; }
        public decimal ItemPriceTotal { get; private set; }
        public Quantity Quantity { get; private set; }
        public string IndentCategorie { get; private set; }
        public bool HasBetterment { get; private set; }
        public decimal ItemPricePosition { get; private set; }
        public SmartDate ItemSmartDate { get; private set; }

        /// <summary>
        /// Maps an empty SmartDate to null so that no date is shown.
        /// </summary>
        public DateTime? ItemDate
        {
            get
            {
                if (ItemSmartDate.IsEmpty)
                {
                    return null;
                }
                else
                {
                    return ItemSmartDate.Date;
                }
            }
        }

        /// <summary>
        /// Reads ItemSmartDate.Date directly, without the IsEmpty check that ItemDate uses.
        /// </summary>
        public string ItemDateWeek => ItemSmartDate.Date.GetWeekString();

        public long ItemOwnerNumber { get; private set; }
        public string ItemOwnerName { get; private set; }
        public string ItemNumber { get; private set; }
        public PrimaryReferenceType ItemType { get; private set;}
        public long ItemId { get; private set; }
        public string OwnOrderNumber { get; set; }
        public bool IsStock { get; set; }
        public int StorageLocationId { get; set; }

        public static FutureStockRotationItem CreateFromOrder(SafeDataReader dr)
        {
            var result = new FutureStockRotationItem();
            result.ItemType = PrimaryReferenceType.Order;
            // Columns 0 and 1 hold the amount and the unit name; a null amount gives a null
            // Quantity.
            result.Quantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 0, 1);
            result.ItemNumber = dr.GetString(2);
            result.ItemOwnerName = dr.GetString(3);
            result.ItemOwnerNumber = dr.GetInt64(4);
            result.ItemSmartDate = dr.GetSmartDate(5);
            result.ItemPriceTotal = dr.GetDecimal(6);
            result.ItemQuantityPriceValue = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 7, 8);
            result.OrderStateIndentEventText = dr.GetString(9);
            result.OrderStateIndentEventColor = dr.GetString(10);
            result.HasBetterment = dr.GetBoolean(11);
            result.OwnOrderNumber = dr.GetString(12);
            result.IsStock = dr.GetBoolean(13);
            result.StorageLocationId = dr.GetInt32(14);
            result.ItemId = dr.GetInt64(15);
            // Unit price times quantity. For example, a total of 50 for 100 pieces priced per 10
            // pieces gives 50 / (100 / 10) = 5. A zero quantity ratio gives a unit price of 0.
            var quantityRatio = result.Quantity / result.ItemQuantityPriceValue;
            result.ItemPricePosition = quantityRatio == 0 ? 0m : result.ItemPriceTotal / quantityRatio;
            return result;
        }

        public static FutureStockRotationItem CreateFromIndent(SafeDataReader dr)
        {
            var result = new FutureStockRotationItem();
            result.ItemType = PrimaryReferenceType.Indent;
            result.Quantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 0, 1);
            // Indent numbers are numeric in the query and are turned into text with the invariant
            // culture, so no group separators appear.
            result.ItemNumber = dr.GetInt64(2).ToString(CultureInfo.InvariantCulture);
            result.ItemOwnerName = dr.GetString(3);
            result.ItemOwnerNumber = dr.GetInt64(4);
            result.ItemSmartDate = dr.GetSmartDate(5);
            // Unlike the order layout, column 6 here is the per-position price, not the total.
            result.ItemPricePosition = dr.GetDecimal(6);
            result.ItemQuantityPriceValue = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 7, 8);
            result.OrderStateIndentEventText = dr.GetString(9);
            result.HasBetterment = dr.GetBoolean(10);
            result.IndentCategorie = dr.GetString(11);
            result.IsStock = !dr.GetBoolean(12); //nur nicht bestand hatte resultdatum möglich, daher muss hier not gemacht werden
            result.StorageLocationId = dr.GetInt32(13);
            result.ItemId = dr.GetInt64(14);
            // Computed before the sign flip below, so the total keeps the sign read from the
            // database. For example, 100 pieces priced per 10 at 5 give (100 / 10) * 5 = 50.
            result.ItemPriceTotal = (result.Quantity / result.ItemQuantityPriceValue) * result.ItemPricePosition; //hinweis; im gegensatz zur order ist der itempricetotal im select immer 0
            // Turns a read quantity of 100 into -100. This line must stay after the total is
            // computed.
            result.Quantity = result.Quantity * -1;
            return result;
        }
    }
}
