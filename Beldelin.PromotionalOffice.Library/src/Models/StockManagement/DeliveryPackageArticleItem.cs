/*
 * Represents one article line of a delivery package as a CSLA child object stored in the
 * DeliveryPackageArticle table. A new item gets a temporary negative id from a shared static
 * counter. Child_Insert swaps that id for the database identity returned by SCOPE_IDENTITY.
 * Child_Fetch loads the item from the current data reader row, and Child_Update and
 * Child_DeleteSelf address the row by its id. Each write method requires a
 * DeliveryPackageArticleCollection parent and afterwards calls FieldManager.UpdateChildren on this
 * item.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
	[Serializable]
	public class DeliveryPackageArticleItem : DisposableBusinessBase<DeliveryPackageArticleItem>
	{
		/// <summary>
		/// Shared by all instances of the class; it is only ever decremented, so ids handed out in
		/// one process run -1, -2, and so on, and never repeat.
		/// </summary>
		private static long lastNewId;

		#region Business Methods
		private static readonly PropertyInfo<long> DeliveryPackageArticleIdProperty =
			RegisterProperty<long>(p => p.DeliveryPackageArticleId);

		public long DeliveryPackageArticleId
		{
			get { return GetProperty(DeliveryPackageArticleIdProperty); }
			set { SetProperty(DeliveryPackageArticleIdProperty, value); }
		}

		private static readonly PropertyInfo<long> LieferscheinPositionIdProperty =
			RegisterProperty<long>(p => p.LieferscheinPositionId);

		public long LieferscheinPositionId
		{
			get { return GetProperty(LieferscheinPositionIdProperty); }
			set { SetProperty(LieferscheinPositionIdProperty, value); }
		}

		private static readonly PropertyInfo<Quantity> QuantityProperty = RegisterProperty<Quantity>(p => p.Quantity);
		public Quantity Quantity
		{
			get { return GetProperty(QuantityProperty); }
			set { SetProperty(QuantityProperty, value); }
		}
		#endregion
		#region Factory Methods

		protected override void Child_Create()
		{
			base.Child_Create();

			// Interlocked keeps two items created at the same time from getting the same value;
			// for example, the first item gets -1 and the next gets -2.
			LoadProperty(DeliveryPackageArticleIdProperty, System.Threading.Interlocked.Decrement(ref lastNewId));
		}

		protected void Child_Insert()
		{
			// The parent collection's OwnerId supplies the DeliveryPackageId foreign key below, so
			// an item with no such parent cannot be saved.
			var parent = Parent as DeliveryPackageArticleCollection;
			if (parent == null) throw new InvalidOperationException("ParentNotFound");

			using (var cm = Database.GetConnectionManager())
			{
				using (var cmd = cm.Connection.CreateCommand())
				{
					cmd.CommandType = System.Data.CommandType.Text;
					cmd.CommandText = @"
INSERT INTO [DeliveryPackageArticle]
        ( [DeliveryPackageId] ,
          [LieferscheinPositionId] ,
          [QuantityAmount],
          [QuantityUnit]
        )
VALUES  ( @DeliveryPackageId , -- DeliveryPackageId - bigint
          @LieferscheinPositionId , -- LieferscheinPositionId - bigint
          @QuantityAmount,  -- Quantity - int
          @QuantityUnit  -- Quantity - int
        )

SET @NewDeliveryPackageArticleId = SCOPE_IDENTITY();";

					cmd.Parameters.Add("DeliveryPackageId",Devart.Data.SqlServer.SqlType.BigInt).Value = parent.OwnerId;
					cmd.Parameters.Add("LieferscheinPositionId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(LieferscheinPositionIdProperty);
					// The SQL text expects @QuantityAmount and @QuantityUnit; this call is the
					// only step here that supplies quantity values to the command.
					cmd.FillCommand("Quantity", ReadProperty(QuantityProperty));
					// Declared as an output parameter so that it receives the SCOPE_IDENTITY value
					// the statement sets after the insert.
					var parameter = cmd.Parameters.Add("NewDeliveryPackageArticleId", Devart.Data.SqlServer.SqlType.BigInt);
					parameter.Direction= System.Data.ParameterDirection.Output;

					cmd.ExecuteNonQuery();

					// Replaces the temporary negative id with the identity the database assigned,
					// so later updates and deletes match the stored row.
					DeliveryPackageArticleId = (long)cmd.Parameters["NewDeliveryPackageArticleId"].Value;

				}
			}
			FieldManager.UpdateChildren(this);
		}

		protected void Child_Update()
		{
			var parent = Parent as DeliveryPackageArticleCollection;
			if (parent == null) throw new InvalidOperationException("ParentNotFound");

			using (var cm = Database.GetConnectionManager())
			{
				using (var cmd = cm.Connection.CreateCommand())
				{
					cmd.CommandType = System.Data.CommandType.Text;
					cmd.CommandText = @"
UPDATE [DeliveryPackageArticle]
   SET [QuantityAmount] = @QuantityAmount,
       [QuantityUnit] = @QuantityUnit
 WHERE [DeliveryPackageArticleId] = @DeliveryPackageArticleId";
					// Only the quantity columns change; the package and LieferscheinPositionId
					// stay as they were inserted.
					cmd.Parameters.Add("DeliveryPackageArticleId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(DeliveryPackageArticleIdProperty);
					cmd.FillCommand("Quantity", ReadProperty(QuantityProperty));

					cmd.ExecuteNonQuery();
				}
			}
			FieldManager.UpdateChildren(this);
		}

		protected void Child_DeleteSelf()
		{
			var parent = Parent as DeliveryPackageArticleCollection;
			if (parent == null) throw new InvalidOperationException("ParentNotFound");

			using (var cm = Database.GetConnectionManager())
			{
				using (var cmd = cm.Connection.CreateCommand())
				{
					cmd.CommandType = System.Data.CommandType.Text;
					cmd.CommandText = @"
DELETE FROM [DeliveryPackageArticle]
      WHERE [DeliveryPackageArticle].[DeliveryPackageArticleId] = @DeliveryPackageArticleId";
					cmd.Parameters.Add("DeliveryPackageArticleId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(DeliveryPackageArticleIdProperty);

					cmd.ExecuteNonQuery();

				}
			}
			FieldManager.UpdateChildren(this);
		}

		protected void Child_Fetch(Csla.Data.SafeDataReader dr)
		{
			// Expects columns in this order: 0 is the article id, 1 is the package id (read by
			// DeliveryPackageCollection), 2 is LieferscheinPositionId, and 3 and 4 are the
			// quantity amount and unit.
			LoadProperty(DeliveryPackageArticleIdProperty, dr.GetInt64(0));
			LoadProperty(LieferscheinPositionIdProperty, dr.GetInt64(2));
			LoadProperty(QuantityProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, 3, 4));
		}

		public static DeliveryPackageArticleItem CreateNewObject()
		{
			return DataPortal.CreateChild<DeliveryPackageArticleItem>();
		}

		public static DeliveryPackageArticleItem FetchObject(Csla.Data.SafeDataReader dr)
		{
			return DataPortal.FetchChild<DeliveryPackageArticleItem>(dr);
		}

		#endregion
	}
}
