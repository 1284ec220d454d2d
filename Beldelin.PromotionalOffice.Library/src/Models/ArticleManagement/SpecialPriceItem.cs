/*
 * Represents one special price row, with quantity, price, optional customer and price group, and
 * an optional validity window. Instances come from CreateNew or from FetchObject, which reads a
 * row from a reader. The parent SpecialPriceList passes its connection manager to Child_Insert,
 * Child_Update and Child_DeleteSelf. Each write compares the row's TIMESTAMP and reads it back,
 * which gives optimistic concurrency. IsValidForDate tells whether a given date falls inside the
 * window.
 */
using System;
using System.Linq;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
	[Serializable]
	public class SpecialPriceItem : DisposableBusinessBase<SpecialPriceItem>
	{
		/// <summary>
		/// Private, so instances are built only through the data portal child calls below.
		/// </summary>
		private SpecialPriceItem()
		{ /* Require use of factory methods */ }

		#region Business Methods

		private static readonly PropertyInfo<long> SpecialPriceIdProperty = RegisterProperty<long>(p => p.SpecialPriceId);
		public long SpecialPriceId
		{
			get { return GetProperty(SpecialPriceIdProperty); }
			// Set only from the database: read in Child_Fetch, or taken from the identity output
			// parameter in Child_Insert.
			private set { SetProperty(SpecialPriceIdProperty, value); }
		}

		private static readonly PropertyInfo<long> LacsIdProperty = RegisterProperty<long>(p => p.LacsId);
		public long LacsId
		{
			get { return GetProperty(LacsIdProperty); }
			set { SetProperty(LacsIdProperty, value); }
		}

		private static readonly PropertyInfo<long?> CustomerIdProperty = RegisterProperty<long?>(p => p.CustomerId);
		public long? CustomerId
		{
			get { return GetProperty(CustomerIdProperty); }
			set { SetProperty(CustomerIdProperty, value); }
		}

		private static readonly PropertyInfo<long> QuantityProperty = RegisterProperty<long>(p => p.Quantity);
		public long Quantity
		{
			get { return GetProperty(QuantityProperty); }
			set { SetProperty(QuantityProperty, value); }
		}

		private static readonly PropertyInfo<decimal> PriceProperty = RegisterProperty<decimal>(p => p.Price);
		public decimal Price
		{
			get { return GetProperty(PriceProperty); }
			set { SetProperty(PriceProperty, value); }
		}

		private static readonly PropertyInfo<SmartDate> UpdateTimeProperty = RegisterProperty<SmartDate>(p => p.UpdateTime);
		/// <summary>
		/// Private and never written from a parameter; the server sets it to CURRENT_TIMESTAMP on
		/// insert and update, and the new value is read back.
		/// </summary>
		private SmartDate UpdateTime
		{
			get { return GetProperty(UpdateTimeProperty); }
			set { SetProperty(UpdateTimeProperty, value); }
		}

		private static readonly PropertyInfo<byte[]> TimestampProperty = RegisterProperty<byte[]>(p => p.Timestamp);
		/// <summary>
		/// Row version last seen for this item. Child_Update and Child_DeleteSelf match on it, and
		/// it is replaced after every successful insert or update.
		/// </summary>
		private byte[] Timestamp
		{
			get { return GetProperty(TimestampProperty); }
			set { SetProperty(TimestampProperty, value); }
		}

		private static readonly PropertyInfo<bool> IsCompletePriceProperty = RegisterProperty<bool>(p => p.IsCompletePrice);
		public bool IsCompletePrice
		{
			get { return GetProperty(IsCompletePriceProperty); }
			set { SetProperty(IsCompletePriceProperty, value); }
		}

		private static readonly PropertyInfo<PODate> ValidFromProperty = RegisterProperty<PODate>(p => p.ValidFrom);
		public PODate ValidFrom
		{
            get { return GetProperty(ValidFromProperty); }
			set { SetProperty(ValidFromProperty, value); }
		}

		private static readonly PropertyInfo<PODate> ValidTillProperty = RegisterProperty<PODate>(p => p.ValidTill);
		public PODate ValidTill
		{
            get { return GetProperty(ValidTillProperty); }
			set { SetProperty(ValidTillProperty, value); }
		}

		private static readonly PropertyInfo<long?> PriceGroupSignIdProperty = RegisterProperty<long?>(p => p.PriceGroupSignId);
		public long? PriceGroupSignId
		{
			get { return GetProperty(PriceGroupSignIdProperty); }
			set { SetProperty(PriceGroupSignIdProperty, value); }
		}
		#endregion

		#region Factory Methods

		/// <summary>
		/// Factory method. Loads a SpecialPrice object from a SafeDataReader.
		/// </summary>
		public static SpecialPriceItem FetchObject(SafeDataReader reader)
		{
			// Runs Child_Fetch with the reader positioned on the current row; the reader is not
			// advanced here.
			return DataPortal.FetchChild<SpecialPriceItem>(reader);
		}


		public static SpecialPriceItem CreateNew()
		{
			// Creates a new child whose SpecialPriceId stays 0 until Child_Insert assigns the
			// generated identity.
			return DataPortal.CreateChild<SpecialPriceItem>();
		}
		#endregion

		#region Child Data Access
		/// <summary>
		/// Reads by ordinal, so the columns of the query that fed the reader must come in exactly
		/// this order, 0 to 10.
		/// </summary>
		private void Child_Fetch(SafeDataReader reader)
		{
			// BypassPropertyChecks lets the private setters load values without running
			// authorization and business rules.
			using (BypassPropertyChecks)
			{
				SpecialPriceId = reader.GetInt64(0);
				LacsId = reader.GetInt64(1);
				// A database NULL arrives as DBNull, and the as cast turns it into null rather
				// than throwing.
				CustomerId = reader.GetValue(2) as long?;
				Quantity = reader.GetInt64(3);
				Price = reader.GetDecimal(4);
				UpdateTime = reader.GetSmartDate(5);
				Timestamp = reader[6] as byte[];
				IsCompletePrice = reader.GetBoolean(7);
                ValidFrom = reader.GetPODate(8);
                ValidTill = reader.GetPODate(9);
				PriceGroupSignId = reader.GetValue(10) as long?;

			}
		}

		private void Child_Insert(Csla.Data.ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager, SpecialPriceList parent)
		{
			using (BypassPropertyChecks)
			{
				using (var cmd = manager.CreateCommand())
				{
					cmd.CommandType = System.Data.CommandType.Text;
					// The batch inserts the row, takes the new key from SCOPE_IDENTITY and then
					// reads back the server-set UpdateTime and TIMESTAMP. The object can then take
					// part in a later concurrency-checked update without being reloaded.
					cmd.CommandText = @"
INSERT INTO [SpecialPrice]
(
    [LacsId],
    [CustomerId],
    [Quantity],
    [Price],
    [UpdateTime],
    [IsCompletePrice],
    [ValidFrom],
    [ValidTill],
    [PriceGroupSignId]
)
VALUES
(
    @LacsId, -- LacsId - bigint
    @CustomerId, -- CustomerId - bigint
    @Quantity, -- Quantity - int
    @Price, -- Price - decimal
    CURRENT_TIMESTAMP, -- UpdateTime - datetime
    @IsCompletePrice, -- IsCompletePrice - bit
    @ValidFrom, -- ValidFrom - datetime
    @ValidTill,  -- ValidTill - datetime
    @PriceGroupSignId
)

SET @SpecialPriceId = SCOPE_IDENTITY()

SELECT
	@NewUpdateTime = [UpdateTime],
	@NewTimestamp = [TIMESTAMP]
FROM
	[SpecialPrice]
WHERE
	[SpecialPriceId] = @SpecialPriceId";

					cmd.Parameters.Add("@LacsId", Devart.Data.SqlServer.SqlType.BigInt).Value = this.LacsId;
					// Null properties are sent as DBNull.Value, because a null parameter value
					// would not be sent as SQL NULL.
					cmd.Parameters.Add("@CustomerId", Devart.Data.SqlServer.SqlType.BigInt).Value = (object)this.CustomerId ?? DBNull.Value;
					cmd.Parameters.Add("@Quantity", Devart.Data.SqlServer.SqlType.BigInt).Value = this.Quantity;
					// Declared as decimal(16,4): up to 12 digits before the decimal point and 4
					// after it.
					var priceParam = cmd.Parameters.Add("@Price", Devart.Data.SqlServer.SqlType.Decimal);
					priceParam.Precision = 16;
					priceParam.Scale = 4;
					priceParam.Value = this.Price;
					cmd.Parameters.Add("@IsCompletePrice", Devart.Data.SqlServer.SqlType.Bit).Value = this.IsCompletePrice;
					cmd.Parameters.Add("@ValidFrom", Devart.Data.SqlServer.SqlType.DateTime).Value = this.ValidFrom.DBValue;
					cmd.Parameters.Add("@ValidTill", Devart.Data.SqlServer.SqlType.DateTime).Value = this.ValidTill.DBValue;
					cmd.Parameters.Add("@PriceGroupSignId", Devart.Data.SqlServer.SqlType.BigInt).Value = (object)this.PriceGroupSignId ?? DBNull.Value;
					cmd.Parameters.Add("@SpecialPriceId", Devart.Data.SqlServer.SqlType.BigInt).Direction = System.Data.ParameterDirection.Output;
					cmd.Parameters.Add("@NewUpdateTime", Devart.Data.SqlServer.SqlType.DateTime).Direction = System.Data.ParameterDirection.Output;
					cmd.Parameters.Add("@NewTimestamp", Devart.Data.SqlServer.SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;
					cmd.ExecuteNonQuery();
					// The output values are copied back while property checks are still bypassed,
					// because these setters are private.
					SpecialPriceId = (long)cmd.Parameters["@SpecialPriceId"].Value;
					UpdateTime = (DateTime)cmd.Parameters["@NewUpdateTime"].Value;
					Timestamp = (byte[])cmd.Parameters["@NewTimestamp"].Value;
				}
			}
		}

		/// <summary>
		/// LacsId is not in the SET list, so a change to LacsId after the first insert never
		/// reaches the database.
		/// </summary>
		private void Child_Update(Csla.Data.ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager, SpecialPriceList parent)
		{
			using (BypassPropertyChecks)
			{
				using (var cmd = manager.CreateCommand())
				{
					cmd.CommandType = System.Data.CommandType.Text;
					// When the stored TIMESTAMP differs because another user saved first, the
					// UPDATE changes no row and an error is raised, so Timestamp and UpdateTime
					// keep their values.
					cmd.CommandText = @"
UPDATE 
	[SpecialPrice]
SET
	[CustomerId] = @CustomerId,
	[Quantity] = @Quantity,
	[Price] = @Price,
	[UpdateTime] = CURRENT_TIMESTAMP,
	[IsCompletePrice] = @IsCompletePrice,
    [ValidFrom] = @ValidFrom,
    [ValidTill] = @ValidTill,
    [PriceGroupSignId] = @PriceGroupSignId
WHERE
		[SpecialPriceId] = @SpecialPriceId
	AND
		[TIMESTAMP] = @Timestamp

SELECT
	@NewUpdateTime = [UpdateTime],
	@NewTimestamp = [TIMESTAMP]
FROM
	[SpecialPrice]
WHERE
	[SpecialPriceId] = @SpecialPriceId";

					// The key and the last-seen TIMESTAMP together select the row; any save by
					// someone else since loading changes TIMESTAMP.
					cmd.Parameters.Add("@SpecialPriceId", Devart.Data.SqlServer.SqlType.BigInt).Value = this.SpecialPriceId;
					cmd.Parameters.Add("@Timestamp", Devart.Data.SqlServer.SqlType.Timestamp).Value = this.Timestamp;
					cmd.Parameters.Add("@Quantity", Devart.Data.SqlServer.SqlType.BigInt).Value = this.Quantity;
					var priceParam = cmd.Parameters.Add("@Price", Devart.Data.SqlServer.SqlType.Decimal);
					priceParam.Precision = 16;
					priceParam.Scale = 4;
					priceParam.Value = this.Price;
					cmd.Parameters.Add("@IsCompletePrice", Devart.Data.SqlServer.SqlType.Bit).Value = this.IsCompletePrice;
                    cmd.Parameters.Add("@ValidFrom", Devart.Data.SqlServer.SqlType.DateTime).Value = this.ValidFrom.DBValue;
                    cmd.Parameters.Add("@ValidTill", Devart.Data.SqlServer.SqlType.DateTime).Value = this.ValidTill.DBValue;
					cmd.Parameters.Add("@CustomerId", Devart.Data.SqlServer.SqlType.BigInt).Value = (object)this.CustomerId ?? DBNull.Value;
					cmd.Parameters.Add("@PriceGroupSignId", Devart.Data.SqlServer.SqlType.BigInt).Value = (object)this.PriceGroupSignId ?? DBNull.Value;
					cmd.Parameters.Add("@NewUpdateTime", Devart.Data.SqlServer.SqlType.DateTime).Direction = System.Data.ParameterDirection.Output;
					cmd.Parameters.Add("@NewTimestamp", Devart.Data.SqlServer.SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;
					if (cmd.ExecuteNonQuery() == 0)
						throw new System.Data.DBConcurrencyException("The special price was changed or deleted by another user.");
					UpdateTime = (DateTime)cmd.Parameters["@NewUpdateTime"].Value;
					Timestamp = (byte[])cmd.Parameters["@NewTimestamp"].Value;
				}
			}
		}

		/// <summary>
		/// The DELETE matches on both the key and TIMESTAMP, so a row that has changed since it was
		/// loaded stays in place. The row count is not checked, so that case raises no error.
		/// </summary>
		private void Child_DeleteSelf(Csla.Data.ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager, SpecialPriceList parent)
		{
			using (BypassPropertyChecks)
			{
				using (var manager2 = Beldelin.PromotionalOffice.DataLayer.Database.GetConnectionManager())
				{
					using (var cmd = manager2.CreateCommand())
					{
						cmd.CommandType = System.Data.CommandType.Text;
						cmd.CommandText = @"
DELETE 
	[SpecialPrice] 
WHERE 
		[SpecialPriceId] = @SpecialPriceId 
	AND 
		[TIMESTAMP] = @Timestamp";

						cmd.Parameters.Add("@SpecialPriceId", Devart.Data.SqlServer.SqlType.BigInt).Value = this.SpecialPriceId;
						cmd.Parameters.Add("@Timestamp", Devart.Data.SqlServer.SqlType.Timestamp).Value = this.Timestamp;
						cmd.ExecuteNonQuery();
					}
				}
			}
		}

		#endregion

        /// <summary>
        /// An empty bound leaves that side open, and both bounds are inclusive. With ValidFrom set
        /// and ValidTill empty, any date on or after ValidFrom returns true. A date equal to
        /// ValidTill.Date also passes, because only a later date fails.
        /// </summary>
        public bool IsValidForDate(DateTime date)
        {
            if (!ValidFrom.IsEmpty)
            {
                if (date < ValidFrom.Date)
                    return false;
            }
            if (!ValidTill.IsEmpty)
            {
                if (date > ValidTill.Date)
                    return false;
            }
            return true;
        }
	}
}
