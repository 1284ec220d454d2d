/*
 * Holds the rows of an invoice betterment statistic, one item per invoice position, read by fixed
 * column index from a data reader and extended with derived totals. CreateFromSearch reads the
 * reader to its end and creates one item per row. The selling and buying totals both scale a
 * position price by the ratio of the ordered quantity to a price base quantity and add a setup
 * cost. The selling total then deducts a percentage discount.
 */
using System.Collections.Generic;
using System.Data;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Statics
{
	[System.Serializable]
	public class InvoiceBettermentStatisticCollection : List<InvoiceBettermentStatisticItem>
	{
		/// <summary>
		/// Reads from the reader's current position until Read returns false. An empty result gives
		/// an empty collection, and the reader is not closed here.
		/// </summary>
		public static InvoiceBettermentStatisticCollection CreateFromSearch(SafeDataReader dr)
		{
			var ret = new InvoiceBettermentStatisticCollection();
			while (dr.Read())
			{
				ret.Add(InvoiceBettermentStatisticItem.Create(dr));
			}
			return ret;
		}
	}

	[System.Serializable]
	public class InvoiceBettermentStatisticItem
	{
		public decimal DiscountValue { get; set; }
		public Quantity QuantityPriceValue { get; set; }
		public string PostCode { get; set; }
		public int CountryId { get; set; }
		public Quantity Quantity { get; set; }

		public decimal QuantityAmount
		{
			// QuantityAmount and QuantityUnit dereference Quantity and its Unit, so both must be
			// set; Create always assigns Quantity.
			get { return Quantity.Amount; }
		}

		public string QuantityUnit
		{
			get { return Quantity.Unit.Name; }
		}

		public decimal SellingPricePosition { get; set; }

		public string SizeName { get; set; }
		public string ColorName { get; set; }
		public string CustomerNameAffex { get; set; }
		public string CustomerName { get; set; }
		public long DebitorNumber { get; set; }
		public System.DateTime DateInsert { get; set; }
		public string IndentNumberSuffix { get; set; }
		public long IndentNumber { get; set; }
		public string IndentNumberPrefix { get; set; }
		public long InvoiceNumber { get; set; }

		public string IndentNumberFull
		{
			get
			{
				// Concatenates the parts without separators: prefix "A", number 123 and suffix
				// "-1" give "A123-1", and a null prefix or suffix is formatted as empty.
				return string.Format("{0}{1}{2}", IndentNumberPrefix, IndentNumber,
					IndentNumberSuffix);
			}
		}

		public string ArticleName { get; set; }
		public string ArticleDescription { get; set; }

		public decimal SellingPricePositionTotalWithDiscount
		{
			get
			{
				// Example: price 10 with a Quantity/QuantityPriceValue ratio of 5 gives 50, adding
				// setup cost 20 gives 70, and a discount of 10 gives 70 - 7 = 63. Because the
				// discount is applied after the setup cost is added, the setup cost is discounted
				// too.
				var positionTotal = SellingPricePosition*(Quantity/QuantityPriceValue);
				positionTotal += SetupCostVK;
				positionTotal = positionTotal - (positionTotal*DiscountValue/100);
				return positionTotal;
			}
		}

		public decimal SetupCostEK { get; set; }

		public decimal BuyingPricePositionTotal
		{
			get
			{
				// Same scaling as the selling total, using the buying price base quantity and
				// setup cost EK, but with no discount applied.
				var positionTotal = BuyingPricePosition*(Quantity/BuyingPriceBaseQuantity);
				positionTotal += SetupCostEK;
				return positionTotal;
			}
		}

		public decimal SetupCostVK { get; set; }
		public string SetupCostDescription { get; set; }
		public string MyArticleNumber { get; set; }
		public string OrderNumber { get; set; }
		public string City { get; set; }
		public decimal BuyingPricePosition { get; set; }
		public Quantity BuyingPriceBaseQuantity { get; set; }

		public static InvoiceBettermentStatisticItem Create(SafeDataReader dr)
		{
			// Columns are read by ordinal, so the query must return them in exactly this order.
			// Each Quantity spans two adjacent columns (12 and 13, 16 and 17, 24 and 25).
			var ret = new InvoiceBettermentStatisticItem
				{
					InvoiceNumber = dr.GetInt64(0),
					IndentNumberPrefix = dr.GetString(1),
					IndentNumber = dr.GetInt64(2),
					IndentNumberSuffix = dr.GetString(3),
					DateInsert = dr.GetDateTime(4),
					DebitorNumber = dr.GetInt64(5),
					CustomerName = dr.GetString(6),
					CustomerNameAffex = dr.GetString(7),
					ArticleName = dr.GetString(8),
					ColorName = dr.GetString(9),
					SizeName = dr.GetString(10),
					SellingPricePosition = dr.GetDecimal(11),
					Quantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 12, 13),
					CountryId = dr.GetInt32(14),
					PostCode = dr.GetString(15),
					QuantityPriceValue = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 16, 17),
					DiscountValue = dr.GetDecimal(18),
					SetupCostDescription = dr.GetString(19),
					SetupCostVK = dr.GetDecimal(20),
					OrderNumber = dr.GetString(21),
					MyArticleNumber = dr.GetString(22),
					City = dr.GetString(23),
					BuyingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 24, 25),
					BuyingPricePosition = dr.GetDecimal(26),
					SetupCostEK = dr.GetDecimal(27),
					ArticleDescription = dr.GetString(28),
				};
			return ret;
		}
	}
}
