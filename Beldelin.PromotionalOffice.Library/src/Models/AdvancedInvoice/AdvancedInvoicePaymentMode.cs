using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using System.IO;

namespace Beldelin.PromotionalOffice.Library.Models.AdvancedInvoice
{
	/// <summary>
	/// AdvancedInvoicePaymentMode (editable child object).<br/>
	/// This is a generated base class of <see cref="AdvancedInvoicePaymentMode"/> business object.
	/// </summary>
	/// <remarks>
	/// This class is an item of <see cref="AdvancedInvoicePaymentModeList"/> collection.
	/// </remarks>
	[Serializable]
  public class AdvancedInvoicePaymentMode : AssignedPaymentMode<AdvancedInvoicePaymentMode>
		{
		#region Vererbtes

			/// <summary>
			/// Maintains metadata about <see cref="AdvancedInvoiceId"/> property.
			/// </summary>
			internal static readonly PropertyInfo<long> AdvancedInvoiceIdProperty = RegisterProperty<long>(p => p.AdvancedInvoiceId);
			/// <summary>
			/// Gets the AdvancedInvoice Id.
			/// </summary>
			/// <value>The AdvancedInvoice Id.</value>
			public long AdvancedInvoiceId
			{
				get { return GetProperty(AdvancedInvoiceIdProperty); }
				set { SetProperty(AdvancedInvoiceIdProperty, value); }
			}

			/// <summary>
			/// Loads a <see cref="AdvancedInvoicePaymentMode"/> object from the given SafeDataReader.
			/// </summary>
			/// <param name="reader">The SafeDataReader to use.</param>
			protected void Child_Fetch(Csla.Data.SafeDataReader reader)
			{
				// PrimaryId
				LoadProperty(PrimaryIdProperty, reader.GetInt64(0));
				// AdvancedInvoiceId
				LoadProperty(AdvancedInvoiceIdProperty, reader.GetInt64(1));
				// PaymentModeId
				LoadProperty(PaymentModeIdProperty, reader.GetValue(2));
				// PaymentTarget
				LoadProperty(PaymentTargetProperty, reader.GetByte(3));
				// Skonto
				LoadProperty(SkontoProperty, reader.GetByte(4));
				// Show
				LoadProperty(ShowProperty, reader.GetString(5));
				// Description
				LoadProperty(DescriptionProperty, reader.GetString(6));
        // UseOwnShowValue
        LoadProperty(UseOwnShowValueProperty, reader.GetBoolean(8));
        // Deposit
        LoadProperty(DepositProperty, reader.GetDecimal("Deposit"));
        // Timestamp
        Timestamp = (byte[])reader.GetValue(7);

        // Validation runs after every column is loaded, so the rules see the fetched values rather
        // than defaults.
        BusinessRules.CheckRules();

      }

			/// <summary>
			/// Inserts a new <see cref="AdvancedInvoicePaymentMode"/> object in the database.
			/// </summary>
			protected void Child_Insert()
			{
				// The list's owner supplies the foreign key, so an item inserted outside an
				// AdvancedInvoicePaymentModeList has no invoice to attach to and is rejected.
				AdvancedInvoicePaymentModeList parent = Parent as AdvancedInvoicePaymentModeList;
				if (parent == null)
				{
					throw new InvalidDataException("ParentIsNotAAdvancedInvoicePaymentModeList");
				}

				using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> cm = Database.GetConnectionManager())
				{
					using (var cmd = cm.Connection.CreateCommand())
					{
						cmd.CommandType = System.Data.CommandType.Text;
						cmd.CommandText = @"
INSERT INTO [AdvancedInvoicePaymentMode]
       ([AdvancedInvoiceId]
       ,[PaymentModeId]
       ,[PaymentTarget]
       ,[Skonto]
       ,[Show]
       ,[Description]
       ,[UseOwnShowValue]
       ,[Deposit])
 VALUES
       (@AdvancedInvoiceId
       ,@PaymentModeId
       ,@PaymentTarget
       ,@Skonto
       ,@Show
       ,@Description
       ,@UseOwnShowValue
       ,@Deposit)
       
SELECT 
	@NewAdvancedInvoicePaymentModeId = [AdvancedInvoicePaymentModeId],
	@NewTimestamp = [TIMESTAMP]
FROM   
	[AdvancedInvoicePaymentMode]
WHERE  
	[AdvancedInvoicePaymentModeId] = SCOPE_IDENTITY()";
						using (BypassPropertyChecks)
						{
							// The key comes from the parent's owner, not from this item's
							// AdvancedInvoiceId, so a fetched or copied value in that property is
							// ignored on insert.
							cmd.Parameters.Add("AdvancedInvoiceId", Devart.Data.SqlServer.SqlType.BigInt).Value = parent.Owner.OwnerId;
							cmd.Parameters.Add("PaymentModeId", Devart.Data.SqlServer.SqlType.BigInt).Value = PaymentModeId.HasValue ? PaymentModeId.Value : (object)DBNull.Value;
							cmd.Parameters.Add("PaymentTarget", Devart.Data.SqlServer.SqlType.TinyInt).Value = PaymentTarget;
							cmd.Parameters.Add("Skonto", Devart.Data.SqlServer.SqlType.TinyInt).Value = Skonto;
							cmd.Parameters.Add("Show", Devart.Data.SqlServer.SqlType.VarChar, 20).Value = Show;
							cmd.Parameters.Add("Description", Devart.Data.SqlServer.SqlType.VarChar, 80).Value = Description;
							cmd.Parameters.Add("UseOwnShowValue", Devart.Data.SqlServer.SqlType.Bit).Value = UseOwnShowValue;
							var deposit = cmd.Parameters.Add("Deposit", Devart.Data.SqlServer.SqlType.Decimal);
							deposit.Value = Deposit;
            // The scale is taken from the value itself, so any fractional part is stored as given.
            deposit.Precision = 18;
            deposit.Scale = new System.Data.SqlTypes.SqlDecimal(Deposit).Scale;
            cmd.Parameters.Add("NewAdvancedInvoicePaymentModeId", Devart.Data.SqlServer.SqlType.BigInt).Direction = System.Data.ParameterDirection.Output;
							cmd.Parameters.Add("NewTimestamp", Devart.Data.SqlServer.SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;

							// The insert and the follow-up SELECT run as one batch;
							// SCOPE_IDENTITY() finds the row just inserted in this scope and
							// returns its new id and row version through the output parameters.
							cmd.ExecuteNonQuery();

							// Both values must be read back here, because later updates and
							// deletes match on the id and the timestamp together.
							PrimaryId = (long)cmd.Parameters["NewAdvancedInvoicePaymentModeId"].Value;
							Timestamp = (byte[])cmd.Parameters["NewTimestamp"].Value;
						}
					}
				}
			}

			/// <summary>
			/// Updates in the database all changes made to the <see cref="AdvancedInvoicePaymentMode"/> object.
			/// </summary>
			protected void Child_Update()
			{
				using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> cm = Database.GetConnectionManager())
				{
					using (var cmd = cm.Connection.CreateCommand())
					{
						cmd.CommandType = System.Data.CommandType.Text;
						// AdvancedInvoiceId and PaymentModeId are not in the SET list, so an
						// update never moves an item to another invoice or payment mode.
						cmd.CommandText = @"
UPDATE [AdvancedInvoicePaymentMode]
   SET [PaymentTarget] = @PaymentTarget
      ,[Skonto] = @Skonto
      ,[Show] = @Show
      ,[Description] = @Description
      ,[UseOwnShowValue] = @UseOwnShowValue
      ,[Deposit] = @Deposit
 WHERE
        [AdvancedInvoicePaymentModeId] = @AdvancedInvoicePaymentModeId
    AND
        [TIMESTAMP] = @Timestamp
       
SELECT 
	@NewTimestamp = [TIMESTAMP]
FROM   
	[AdvancedInvoicePaymentMode]
WHERE  
	[AdvancedInvoicePaymentModeId] = @AdvancedInvoicePaymentModeId";
						using (BypassPropertyChecks)
						{
							cmd.Parameters.Add("AdvancedInvoicePaymentModeId", Devart.Data.SqlServer.SqlType.BigInt).Value = PrimaryId;
							// The timestamp check makes this an optimistic-concurrency update: if
							// the row changed since it was read, no row matches, nothing is
							// written and an error is thrown.
							cmd.Parameters.Add("Timestamp", Devart.Data.SqlServer.SqlType.Timestamp).Value = Timestamp;
							cmd.Parameters.Add("PaymentTarget", Devart.Data.SqlServer.SqlType.TinyInt).Value = PaymentTarget;
							cmd.Parameters.Add("Skonto", Devart.Data.SqlServer.SqlType.TinyInt).Value = Skonto;
							cmd.Parameters.Add("Show", Devart.Data.SqlServer.SqlType.VarChar, 20).Value = Show;
							cmd.Parameters.Add("Description", Devart.Data.SqlServer.SqlType.VarChar, 80).Value = Description;
							cmd.Parameters.Add("UseOwnShowValue", Devart.Data.SqlServer.SqlType.Bit).Value = UseOwnShowValue;
							var deposit = cmd.Parameters.Add("Deposit", Devart.Data.SqlServer.SqlType.Decimal);
							deposit.Value = Deposit;
            deposit.Precision = 18;
            deposit.Scale = new System.Data.SqlTypes.SqlDecimal(Deposit).Scale;
            cmd.Parameters.Add("NewTimestamp", Devart.Data.SqlServer.SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;

							if (cmd.ExecuteNonQuery() == 0)
								throw new DataLayerException("The row was changed or deleted by another user.");

							// The new row version is stored so a later save from this same object
							// still matches the row.
							Timestamp = (byte[])cmd.Parameters["NewTimestamp"].Value;
						}
					}
				}
			}

			/// <summary>
			/// Self deletes the <see cref="AdvancedInvoicePaymentMode"/> object from database.
			/// </summary>
			protected void Child_DeleteSelf()
			{
				using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> cm = Database.GetConnectionManager())
				{
					using (var cmd = cm.Connection.CreateCommand())
					{
						cmd.CommandType = System.Data.CommandType.Text;
						// The delete also matches on the timestamp, so a row changed by someone
						// else since it was read is left in place.
						cmd.CommandText = @"
DELETE FROM 
    [AdvancedInvoicePaymentMode]
WHERE
        [AdvancedInvoicePaymentModeId] = @AdvancedInvoicePaymentModeId
    AND
        [TIMESTAMP] = @Timestamp";
						using (BypassPropertyChecks)
						{
							cmd.Parameters.Add("AdvancedInvoicePaymentModeId", Devart.Data.SqlServer.SqlType.BigInt).Value = PrimaryId;
							cmd.Parameters.Add("Timestamp", Devart.Data.SqlServer.SqlType.Timestamp).Value = Timestamp;

							cmd.ExecuteNonQuery();
						}
					}
				}
			}

		#endregion

		#region Factory Methods
			/// <summary>
			/// Initializes a new instance of the <see cref="AdvancedInvoicePaymentMode"/> class.
			/// </summary>
			/// <remarks> Do not use to create a Csla object. Use factory methods instead.</remarks>
			public AdvancedInvoicePaymentMode()
			{
			}

		#endregion
	}
}
