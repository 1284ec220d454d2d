/*
 * Holds one margin calculation row, a total buying price for a position paired with a wanted
 * margin, and maps it to and from SQL Server. Values and a row-version timestamp are read from a
 * data reader. Insert, update and delete each fill a prepared command with parameters. The insert
 * and update hooks then copy the database-assigned id or the new timestamp back, so the object
 * stays in step with its row.
 */
using System;
using Csla;
using System.Linq.Expressions;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Common.Queries;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.TableEnums;


namespace Beldelin.PromotionalOffice.Library.Models.Common
{
	[Serializable()]
	public class MarginCalculationItem : POChildBase<MarginCalculationItem>
	{

		#region Properties

		/// <summary>
		/// A registered CSLA property: GetProperty and SetProperty route access through the
		/// framework, and FetchObject writes it with checks bypassed.
		/// </summary>
		private static readonly PropertyInfo<decimal> PositionTotalBuyingPriceProperty = RegisterProperty<decimal>(p => p.PositionTotalBuyingPrice);
		public decimal PositionTotalBuyingPrice
		{
			get { return GetProperty(PositionTotalBuyingPriceProperty); }
			set { SetProperty(PositionTotalBuyingPriceProperty, value); }
		}

		private static readonly PropertyInfo<decimal> WantedMarginProperty = RegisterProperty<decimal>(p => p.WantedMargin);
		public decimal WantedMargin
		{
			get { return GetProperty(WantedMarginProperty); }
			set { SetProperty(WantedMarginProperty, value); }
		}

		/// <summary>
		/// The row version of the database row, eight bytes like every SQL Server timestamp. It is
		/// sent with updates and deletes, and replaced from output parameters after each insert and
		/// update.
		/// </summary>
		private byte[] timestamp = new byte[8];

		#endregion

		#region Factory Methods

		protected MarginCalculationItem()
		{ 
			/* require use of factory methods */ 
		}

		protected MarginCalculationItem(Csla.Data.SafeDataReader dr) : base(dr)
		{}

		/// <summary>
		/// The entry point for a new, unsaved item; the list's AddNewCore uses it.
		/// </summary>
		public static MarginCalculationItem CreateNewObject()
		{
			var newItem = new MarginCalculationItem();
			newItem.CreateUniqueId();

			return newItem;
		}

		/// <summary>
		/// Builds an item from the reader's current row, so the caller must already have advanced
		/// the reader with Read.
		/// </summary>
		internal static MarginCalculationItem GetObject(Csla.Data.SafeDataReader dr)
		{
			return new MarginCalculationItem(dr);
		}

		#endregion

		#region SQL

			/// <summary>
			/// Column names come from the MarginCalculationColumns enum names, so they must match
			/// the result set exactly. BypassPropertyChecks lets the values load without running
			/// rules or authorization.
			/// </summary>
			protected override void FetchObject(Csla.Data.SafeDataReader dr)
			{
				using (BypassPropertyChecks)
				{
					PrimaryId = dr.GetInt64(MarginCalculationColumns.MarginCalculationId.ToString());
					PositionTotalBuyingPrice = dr.GetDecimal(MarginCalculationColumns.PositionTotalBuyingPrice.ToString());
					WantedMargin = dr.GetDecimal(MarginCalculationColumns.WantedMargin.ToString());
					timestamp = (byte[])dr[MarginCalculationColumns.TIMESTAMP.ToString()];
				}
			}

			protected override void PrepareInsert<TP>(SqlCommand cm, TP parent)
			{
				SQLMarginCalculation.Insert.PrepareSqlCommand(cm);
				cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_MarginCalculation_InsertParameter.PositionTotalBuyingPrice), PositionTotalBuyingPrice);
				cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_MarginCalculation_InsertParameter.WantedMargin), WantedMargin);
				// Sent as an output parameter: whatever PrimaryId holds now is replaced by the key
				// the database returns, which PostInsert reads.
				cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_MarginCalculation_InsertParameter.MarginCalculationId), PrimaryId).Direction = System.Data.ParameterDirection.Output;
				var timestampParameter = cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_MarginCalculation_InsertParameter.TIMESTAMP), timestamp);
				timestampParameter.Direction = System.Data.ParameterDirection.Output;
				timestampParameter.SqlType = SqlType.Timestamp;
			}

			/// <summary>
			/// Runs after the insert has executed, when the output parameters hold their values.
			/// The casts expect a byte array and a long.
			/// </summary>
			protected override void PostInsert<TP>(SqlConnection con, SqlCommand cm, TP parent)
			{
				timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_MarginCalculation_InsertParameter.TIMESTAMP)].Value;
				PrimaryId = (long)cm.Parameters[SQLParams.CreateParamString(CSLA_MarginCalculation_InsertParameter.MarginCalculationId)].Value;
			}

			protected override void PrepareUpdate<TP>(SqlCommand cm, TP parent)
			{
				SQLMarginCalculation.Update.PrepareSqlCommand(cm);
				cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_MarginCalculation_UpdateParameter.MarginCalculationId), PrimaryId);
				// The timestamp the object last saw goes in as input, while NewTIMESTAMP below
				// brings back the row's version after the update.
				cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_MarginCalculation_UpdateParameter.TIMESTAMP), timestamp);
				cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_MarginCalculation_UpdateParameter.PositionTotalBuyingPrice), PositionTotalBuyingPrice);
				cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_MarginCalculation_UpdateParameter.WantedMargin), WantedMargin);
				var newTimestampParameter = cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_MarginCalculation_UpdateParameter.NewTIMESTAMP), timestamp);
				newTimestampParameter.Direction = System.Data.ParameterDirection.Output;
				newTimestampParameter.SqlType = SqlType.Timestamp;
			}

			/// <summary>
			/// Keeps the new row version so that a later update or delete sends the current value.
			/// </summary>
			protected override void PostUpdate<TP>(SqlCommand cm, TP parent)
			{
				timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_MarginCalculation_UpdateParameter.NewTIMESTAMP)].Value;
			}

			protected override void PrepareDelete(SqlCommand cm, GetByIdCriteria criteria)
			{
				SQLMarginCalculation.Delete.PrepareSqlCommand(cm);
				cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_MarginCalculation_DeleteParameter.MarginCalculationId), PrimaryId);
				cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_MarginCalculation_DeleteParameter.TIMESTAMP), timestamp);
			}

		#endregion

	}
}
