/*
 * Holds one storage correction for a stock receipt: a quantity at a storage location and area,
 * optionally linked to an indent manager position, a betterment item and an order position. The
 * values are CSLA managed properties. On insert, the parent StockReceipt passes itself in; a row
 * is written to StockReceiptStorageCorrection and the negated quantity is booked through
 * StockChangingCommand. Update writes no row. It books the quantity back as a cancellation.
 * MarkToCancel is how a loaded item gets routed to that update on the next save. Fetch maps reader
 * columns 1 to 8 by position.
 */
using System;
using System.Data;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable]
    public class StockReceiptStorageCorrectionItem : BusinessBase<StockReceiptStorageCorrectionItem>
    {
        #region Properties

        /// <summary>
        /// Null means no position link and is written as DBNull on insert.
        /// </summary>
        private static readonly PropertyInfo<Guid?> IndentManagerPositionDataIdProperty =
            RegisterProperty<Guid?>(p => p.IndentManagerPositionDataId);

        public Guid? IndentManagerPositionDataId
        {
            get { return GetProperty(IndentManagerPositionDataIdProperty); }
            set { SetProperty(IndentManagerPositionDataIdProperty, value); }
        }



        /// <summary>
        /// Stored in the IndentManagerBettermentDataItemId column.
        /// </summary>
        private static readonly PropertyInfo<Guid?> IndentManagerBettermentDataIdProperty =
            RegisterProperty<Guid?>(p => p.IndentManagerBettermentDataId);

        public Guid? IndentManagerBettermentDataId
        {
            get { return GetProperty(IndentManagerBettermentDataIdProperty); }
            set { SetProperty(IndentManagerBettermentDataIdProperty, value); }
        }



        /// <summary>
        /// Carries an amount and a unit, which the INSERT stores in two columns.
        /// </summary>
        private static readonly PropertyInfo<Quantity> QuantityProperty =
            RegisterProperty<Quantity>(p => p.Quantity);

        public Quantity Quantity
        {
            get { return GetProperty(QuantityProperty); }
            set { SetProperty(QuantityProperty, value); }
        }



        /// <summary>
        /// Location and area decide where the stock booking on insert and on update is applied.
        /// </summary>
        private static readonly PropertyInfo<int> StorageLocationIdProperty =
            RegisterProperty<int>(p => p.StorageLocationId);

        public int StorageLocationId
        {
            get { return GetProperty(StorageLocationIdProperty); }
            set { SetProperty(StorageLocationIdProperty, value); }
        }



        private static readonly PropertyInfo<int> StorageAreaIdProperty =
            RegisterProperty<int>(p => p.StorageAreaId);

        public int StorageAreaId
        {
            get { return GetProperty(StorageAreaIdProperty); }
            set { SetProperty(StorageAreaIdProperty, value); }
        }



        private static readonly PropertyInfo<long?> OrderPositionIdProperty =
            RegisterProperty<long?>(p => p.OrderPositionId);

        public long? OrderPositionId
        {
            get { return GetProperty(OrderPositionIdProperty); }
            set { SetProperty(OrderPositionIdProperty, value); }
        }



        /// <summary>
        /// The caller does not need to set this; Child_Insert overwrites it from the parent receipt
        /// before the row is written.
        /// </summary>
        private static readonly PropertyInfo<long> StockReceiptIdProperty =
            RegisterProperty<long>(p => p.StockReceiptId);

        public long StockReceiptId
        {
            get { return GetProperty(StockReceiptIdProperty); }
            set { SetProperty(StockReceiptIdProperty, value); }
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// The item is created through the data portal as a child, so it starts as new and is saved
        /// through its parent; initialUnit is passed as the create argument.
        /// </summary>
        public static StockReceiptStorageCorrectionItem NewObject(Unit initialUnit)
        {
            return DataPortal.CreateChild<StockReceiptStorageCorrectionItem>(initialUnit);
        }

        #endregion

        #region DataPortal Methods

        /// <summary>
        /// The parent receipt is passed in, so the receipt id, article, delivery receipt number and
        /// HandleLacs all come from it.
        /// </summary>
        private void Child_Insert(StockReceipt stockReceipt)
        {
            // The value is copied before the INSERT, so the row and the stock booking both use the
            // parent's current id.
            LoadProperty(StockReceiptIdProperty, stockReceipt.StockReceiptId);

            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    cmd.CommandText = @"-- einfach nur inserten
INSERT INTO [StockReceiptStorageCorrection]
        (
         [StockReceiptId],
         [IndentManagerPositionDataId],
         [IndentManagerBettermentDataItemId],
         [QuantityAmount],
         [QuantityUnit],
         [StorageLocationId],
         [StorageAreaId],
         [OrderPositionId]
        )
VALUES
        (
         @StockReceiptId, -- StockReceiptId - bigint
         @IndentManagerPositionDataId, -- IndentManagerPositionDataId - uniqueidentifier
         @IndentManagerBettermentDataItemId, -- IndentManagerBettermentDataItemId - uniqueidentifier
         @QuantityAmount, -- QuantityAmount - decimal
         @QuantityUnit, -- QuantityUnit - varchar(20)
         @StorageLocationId, -- StorageLocationId - int
         @StorageAreaId, -- StorageAreaId - int
         @OrderPositionId  -- OrderPositionId - bigint
        )";

                    cmd.CommandType = CommandType.Text;

                    // The property values are read for the parameters with property checks
                    // bypassed.
                    using (BypassPropertyChecks)
                    {
                        cmd.Parameters.Add("@StockReceiptId", SqlType.BigInt).Value = StockReceiptId;
                        // A missing link is sent as DBNull, so the column stays NULL.
                        cmd.Parameters.Add("@IndentManagerPositionDataId", SqlType.UniqueIdentifier).Value = IndentManagerPositionDataId.HasValue ? IndentManagerPositionDataId.Value : (object)DBNull.Value;
                        cmd.Parameters.Add("@IndentManagerBettermentDataItemId", SqlType.UniqueIdentifier).Value = IndentManagerBettermentDataId.HasValue ? IndentManagerBettermentDataId.Value : (object)DBNull.Value;
                        cmd.Parameters.Add("@StorageLocationId", SqlType.Int).Value = StorageLocationId;
                        cmd.Parameters.Add("@StorageAreaId", SqlType.Int).Value = StorageAreaId;
                        cmd.Parameters.Add("@OrderPositionId", SqlType.VarChar).Value = OrderPositionId.HasValue ? OrderPositionId.Value : (object)DBNull.Value;
                        // Quantity's amount and unit are the only INSERT values not added above,
                        // so they come from this converter call.
                        QuantitySqlConverter.FillCommand(cmd, "@Quantity", Quantity);
                    }
                    // The row is written first; the stock booking that follows subtracts the
                    // quantity, e.g. a correction of 5 lowers the stock by 5.
                    cmd.ExecuteNonQuery();
                }


                // stock automat
                StockChangingCommand.Execute(StorageLocationId, StorageAreaId, stockReceipt.LinkArticleColorSizeId,
                    PrimaryReferenceType.StockReceiptCorrection,
                    stockReceipt.StockReceiptId, stockReceipt.DeliveryReceiptNumber, Quantity.Negate(), stockReceipt.HandleLacs);


            }
        }

        /// <summary>
        /// Reverses the booking made on insert without touching the stored row. A correction of 5
        /// that was booked as -5 is booked back as +5, and the receipt number is prefixed with
        /// "Cancelation: ".
        /// </summary>
        private void Child_Update(StockReceipt stockReceipt)
        {
            StockChangingCommand.Execute(StorageLocationId, StorageAreaId, stockReceipt.LinkArticleColorSizeId,
                    PrimaryReferenceType.StockReceiptCorrection,
                    stockReceipt.StockReceiptId, "Cancelation: " + stockReceipt.DeliveryReceiptNumber, Quantity, stockReceipt.HandleLacs);
        }

        /// <summary>
        /// This only marks the item dirty. For an item loaded from the database, the next save of
        /// the parent then runs Child_Update, which reverses the booking. An item that is still new
        /// is inserted instead.
        /// </summary>
        public void MarkToCancel()
        {
            MarkDirty();
        }

        #endregion

        #region datareaderFactory

        /// <summary>
        /// The reader must already be on a row; the list's Child_Fetch advances it.
        /// </summary>
        internal static StockReceiptStorageCorrectionItem GetObject(SafeDataReader dr)
        {
            return DataPortal.FetchChild<StockReceiptStorageCorrectionItem>(dr);
        }

        private void Child_Fetch(SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                // Column 0 is not read. The caller's SELECT must supply receipt id, position id,
                // betterment id, quantity amount and unit, location, area and order position in
                // columns 1 to 8.
                StockReceiptId = dr.GetInt64(1);
                IndentManagerPositionDataId = (Guid?)dr.GetValue(2);
                IndentManagerBettermentDataId = (Guid?)dr.GetValue(3);
                Quantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 4, 5);
                StorageLocationId = dr.GetInt32(6);
                StorageAreaId = dr.GetInt32(7);
                OrderPositionId = (long?)dr.GetValue(8);
            }
        }

        #endregion
    }
}
