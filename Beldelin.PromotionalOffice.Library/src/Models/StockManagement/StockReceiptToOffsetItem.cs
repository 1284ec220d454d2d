/*
 * Represents one offset line of a stock receipt: a received quantity booked into a storage
 * location and area, optionally tied to an indent manager position or betterment record, together
 * with a correction quantity. Fetching fills the item from fixed reader column ordinals. Inserting
 * writes the row, books the quantity into stock through StockChangingCommand, then shifts the
 * linked position's ordered, reserved, packable and betterment quantities and saves that position.
 * Updating never rewrites the row: it books the negated quantity to stock and reverses each indent
 * manager adjustment, so MarkToCancel followed by saving the parent performs a cancellation. The
 * parent StockReceipt's StockReceiptId must be set before its items are inserted, because each
 * item copies it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Csla.Serialization;

using Devart.Data.SqlServer;

using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers.Commands;
using Beldelin.PromotionalOffice.Library.Security;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Factories;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    /// <summary>
    /// StockReceiptToOffsetItem (editable child object).<br/>
    /// This is a generated base class of <see cref="StockReceiptToOffsetItem"/> business object.
    /// </summary>
    /// <remarks>
    /// This class is an item of <see cref="StockReceiptToOffsetList"/> collection.
    /// </remarks>
    [Serializable]
    public class StockReceiptToOffsetItem : BusinessBase<StockReceiptToOffsetItem>
    {
        #region Properties
    
        /// <summary>
        /// Takes precedence over IndentManagerBettermentDataId: when this is set, insert and cancel
        /// use the position branch and the betterment id is ignored.
        /// </summary>
        internal static readonly PropertyInfo<System.Guid?> IndentManagerPositionDataIdProperty = RegisterProperty<System.Guid?>(p => p.IndentManagerPositionDataId);
        /// <summary>
        /// Gets or sets the Indent Manager Position Data Id.
        /// </summary>
        /// <value>The Indent Manager Position Data Id.</value>
        public System.Guid? IndentManagerPositionDataId
        {
            get { return GetProperty(IndentManagerPositionDataIdProperty); }
            set { SetProperty(IndentManagerPositionDataIdProperty, value); }
        }

        /// <summary>
        /// Consulted only when IndentManagerPositionDataId is null; it is resolved to its owning
        /// position through GetValueFromTableCommand and is written to the
        /// IndentManagerBettermentDataItemId column.
        /// </summary>
        internal static readonly PropertyInfo<System.Guid?> IndentManagerBettermentDataIdProperty = RegisterProperty<System.Guid?>(p => p.IndentManagerBettermentDataId);
        /// <summary>
        /// Gets or sets the Indent Manager Betterment Data Id.
        /// </summary>
        /// <value>The Indent Manager Betterment Data Id.</value>
        public System.Guid? IndentManagerBettermentDataId
        {
            get { return GetProperty(IndentManagerBettermentDataIdProperty); }
            set { SetProperty(IndentManagerBettermentDataIdProperty, value); }
        }

        /// <summary>
        /// Received amount; it is booked into stock and offset against the indent manager
        /// quantities, both on insert and, negated, on cancel.
        /// </summary>
        internal static readonly PropertyInfo<Beldelin.PromotionalOffice.Common.Quantity> QuantityProperty = RegisterProperty<Beldelin.PromotionalOffice.Common.Quantity>(p => p.Quantity);
        /// <summary>
        /// Gets or sets the Quantity.
        /// </summary>
        /// <value>The Quantity.</value>
        public Beldelin.PromotionalOffice.Common.Quantity Quantity
        {
            get { return GetProperty(QuantityProperty); }
            set { SetProperty(QuantityProperty, value); }
        }

        /// <summary>
        /// Together with StorageAreaId, this selects where StockChangingCommand books the stock
        /// entry.
        /// </summary>
        internal static readonly PropertyInfo<System.Int32> StorageLocationIdProperty = RegisterProperty<System.Int32>(p => p.StorageLocationId);
        /// <summary>
        /// Gets or sets the Storage Location Id.
        /// </summary>
        /// <value>The Storage Location Id.</value>
        public System.Int32 StorageLocationId
        {
            get { return GetProperty(StorageLocationIdProperty); }
            set { SetProperty(StorageLocationIdProperty, value); }
        }

        /// <summary>
        /// Nullable; an unset value is written as DBNull on insert.
        /// </summary>
        internal static readonly PropertyInfo<System.Int64?> OrderPositionIdProperty = RegisterProperty<System.Int64?>(p => p.OrderPositionId);
        /// <summary>
        /// Gets or sets the Order Position Id.
        /// </summary>
        /// <value>The Order Position Id.</value>
        public System.Int64? OrderPositionId
        {
            get { return GetProperty(OrderPositionIdProperty); }
            set { SetProperty(OrderPositionIdProperty, value); }
        }

        internal static readonly PropertyInfo<System.Int32> StorageAreaIdProperty = RegisterProperty<System.Int32>(p => p.StorageAreaId);
        /// <summary>
        /// Gets or sets the Storage Area Id.
        /// </summary>
        /// <value>The Storage Area Id.</value>
        public System.Int32 StorageAreaId
        {
            get { return GetProperty(StorageAreaIdProperty); }
            set { SetProperty(StorageAreaIdProperty, value); }
        }

        /// <summary>
        /// Overwritten from the parent receipt at the start of Child_Insert, so any value assigned
        /// earlier is not persisted.
        /// </summary>
        internal static readonly PropertyInfo<System.Int64> StockReceiptIdProperty = RegisterProperty<System.Int64>(p => p.StockReceiptId);
        /// <summary>
        /// Gets or sets the Stock Receipt Id.
        /// </summary>
        /// <value>The Stock Receipt Id.</value>
        public System.Int64 StockReceiptId
        {
            get { return GetProperty(StockReceiptIdProperty); }
            set { SetProperty(StockReceiptIdProperty, value); }
        }

        /// <summary>
        /// Added to IndentQuantityCorrection and to betterment to-order quantities, and subtracted
        /// from Quantity before the ordered quantity is reduced; with Quantity 10 and correction 2,
        /// ArticleQuantityOrdered drops by 8 while ArticleQuantityReservated rises by 10.
        /// </summary>
        internal static readonly PropertyInfo<Beldelin.PromotionalOffice.Common.Quantity> QuantityCorrectionProperty = RegisterProperty<Beldelin.PromotionalOffice.Common.Quantity>(p => p.QuantityCorrection);
        /// <summary>
        /// Gets or sets the Quantity Correction.
        /// </summary>
        /// <value>The Quantity Correction.</value>
        public Beldelin.PromotionalOffice.Common.Quantity QuantityCorrection
        {
            get { return GetProperty(QuantityCorrectionProperty); }
            set { SetProperty(QuantityCorrectionProperty, value); }
        }
    
        #endregion

        #region Constructor
    
        /// <summary>
        /// Private, so instances come only from NewObject and GetObject through the data portal;
        /// the attribute lets Newtonsoft.Json still construct the object when deserializing.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        private StockReceiptToOffsetItem() { }

        #endregion
    
        #region Factory Methods
    
        /// <summary>
        /// Both quantities start at amount zero in the caller's unit, so an item that is only
        /// partly edited still has values to insert and to compute with.
        /// </summary>
        protected void Child_Create(Beldelin.PromotionalOffice.Common.Unit initialUnit)
        {
            // Suppresses CSLA authorization and rule checks while the defaults are assigned
            // through the public setters.
            using (BypassPropertyChecks)
            {
                this.Quantity = new Beldelin.PromotionalOffice.Common.Quantity(0,initialUnit );
                this.QuantityCorrection = new Beldelin.PromotionalOffice.Common.Quantity(0,initialUnit );
            }
            // Runs the base CSLA create logic after the defaults exist, so rules see the
            // initialized quantities.
            base.Child_Create();
        }
    
        /// <summary>
        /// Reads the current row by ordinal: column 0 is skipped, 1 is the receipt id, 2 and 3 the
        /// indent manager ids, 4 and 5 the quantity amount and unit, 6 and 7 location and area, 8
        /// the order position, 9 and 10 the correction amount and unit; the list's loop positions
        /// the reader.
        /// </summary>
        private void Child_Fetch(SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            { 
                LoadProperty(StockReceiptIdProperty, dr.GetInt64(1));
                // SafeDataReader returns null for DBNull here, so missing ids stay null;
                // LoadProperty sets the value without marking the item dirty.
                LoadProperty(IndentManagerPositionDataIdProperty, dr.GetValue(2));
                LoadProperty(IndentManagerBettermentDataIdProperty, dr.GetValue(3));
                // Each quantity is rebuilt from an amount column and a unit column by
                // QuantitySqlConverter; assigned inside the bypass block so no rules fire during
                // the fetch.
                this.Quantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 4,5);
                LoadProperty(StorageLocationIdProperty, dr.GetInt32(6));
                LoadProperty(StorageAreaIdProperty, dr.GetInt32(7));
                LoadProperty(OrderPositionIdProperty, dr.GetValue(8));
                this.QuantityCorrection = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 9,10);
            }
        }
    
        /// <summary>
        /// Called for a new item when the parent saves, with the parent receipt supplying the id,
        /// article, receipt number and HandleLacs flag used in the stock booking.
        /// </summary>
        private void Child_Insert(StockReceipt stockReceipt)
        {
            
            // Copied first so the inserted row and the later stock booking both use the saved
            // receipt's id.
            LoadProperty(StockReceiptIdProperty, stockReceipt.StockReceiptId);
            // The row insert, the stock booking and any indent manager save all run inside this
            // connection manager scope, in that order.
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    // A plain parameterized INSERT with one placeholder per column; it returns no
                    // rows.
                    cmd.CommandText = "-- einfach nur inserten\r\nINSERT INTO [StockReceiptToOffset]\r\n" +
                    "\t\t\t([StockReceiptId]\r\n            ,[IndentManagerPositionDataId]\r\n            ,[IndentManagerBettermentDataItemId]\r\n" +
                    "\t\t\t,[QuantityAmount]\r\n\t\t\t,[QuantityUnit]\r\n\t\t\t,[StorageLocationId]" +
                    "\r\n\t\t\t,[StorageAreaId]\r\n\t\t\t,[OrderPositionId]\r\n            ,[QuantityCorrectionAmount]" +
                    "\r\n            ,[QuantityCorrectionUnit])\r\n\t\tVALUES\r\n\t\t\t(@StockReceiptId" +
                    "\r\n            ,@IndentManagerPositionDataId\r\n            ,@IndentManagerBettermentDataItemId" +
                    "\r\n\t\t\t,@QuantityAmount\r\n\t\t\t,@QuantityUnit\r\n\t\t\t,@StorageLocationId" +
                    "\r\n\t\t\t,@StorageAreaId\r\n\t\t\t,@OrderPositionId\r\n            ,@QuantityCorrectionAmount" +
                    "\r\n            ,@QuantityCorrectionUnit)";
                    cmd.CommandType = CommandType.Text;              
                    
                    // Nullable values are sent as DBNull when unset; value-type ids are sent as
                    // they are.
                    cmd.Parameters.Add("StockReceiptId", SqlType.BigInt).Value = this.ReadProperty(StockReceiptIdProperty);
                    cmd.Parameters.Add("@IndentManagerPositionDataId", SqlType.UniqueIdentifier).Value = this.ReadProperty(IndentManagerPositionDataIdProperty) == null ? (object) DBNull.Value : this.ReadProperty(IndentManagerPositionDataIdProperty).Value;
                    cmd.Parameters.Add("@IndentManagerBettermentDataItemId", SqlType.UniqueIdentifier).Value = this.ReadProperty(IndentManagerBettermentDataIdProperty) == null ? (object) DBNull.Value : this.ReadProperty(IndentManagerBettermentDataIdProperty).Value;
                    cmd.Parameters.Add("StorageLocationId", SqlType.Int).Value = this.ReadProperty(StorageLocationIdProperty);
                    cmd.Parameters.Add("StorageAreaId", SqlType.Int).Value = this.ReadProperty(StorageAreaIdProperty);
                    cmd.Parameters.Add("OrderPositionId", SqlType.VarChar).Value = this.ReadProperty(OrderPositionIdProperty) == null ? (object) DBNull.Value : this.ReadProperty(OrderPositionIdProperty).Value;
                    using (BypassPropertyChecks) 
                    {
                        // The prefixes match the @QuantityAmount/@QuantityUnit and
                        // @QuantityCorrectionAmount/@QuantityCorrectionUnit placeholders in the
                        // statement.
                        QuantitySqlConverter.FillCommand(cmd, "Quantity", this.Quantity);
                        QuantitySqlConverter.FillCommand(cmd, "QuantityCorrection", this.QuantityCorrection);
                    }
                    cmd.Parameters.Add("NewStockReceiptId", SqlType.BigInt).Direction = System.Data.ParameterDirection.Output;
                    cmd.Parameters.Add("NewTIMESTAMP", SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;

                    cmd.ExecuteNonQuery();
                }

                // Fill stock entry
                StockChangingCommand.Execute(this.StorageLocationId,this.StorageAreaId, stockReceipt.LinkArticleColorSizeId,Beldelin.PromotionalOffice.Common.PrimaryReferenceType.StockReceipt,stockReceipt.StockReceiptId,stockReceipt.DeliveryReceiptNumber,this.Quantity,stockReceipt.HandleLacs);

                // The position id takes precedence; when both ids are null, only the row and the
                // stock booking are written.
                if(this.IndentManagerPositionDataId != null)
                {
                    // Offset indent managers
                    var managerPosData = Factories.IndentManagerPositionDataItem.GetById((Guid) this.IndentManagerPositionDataId);

                    // Fill Quantitycorrection (after offsets) on position
                    managerPosData.IndentQuantityCorrection += this.QuantityCorrection;
                    // remove the quantity to be offseted from position
                    managerPosData.ArticleQuantityOrdered -= this.Quantity - this.QuantityCorrection;
                    // The whole received quantity is reserved, while the ordered quantity above
                    // drops only by the part not covered by the correction.
                    managerPosData.ArticleQuantityReservated += this.Quantity;

                    // no betterment, fill the customers packagable quantity
                    if (managerPosData.ManagerBetterments.Count == 0)
                    {
                        // Without betterments, the received goods go straight into the customer's
                        // packable quantity.
                        managerPosData.CustomerQuantityPackable += this.Quantity;
                    }
                    else
                    {
                        // remove the quantity from the first betterment item and add to orderable quantity
                        var firstBetterment = managerPosData.ManagerBetterments.GetNextItemWithValueBySortNumber(1);
                        // The received quantity becomes orderable on the first betterment with a
                        // value, scaled by its ratio; Quantity 10 with RatioToPosition 2 adds 20.
                        firstBetterment.BettermentQuantityOrderable += this.Quantity * firstBetterment.RatioToPosition;

                        // fill the quantitycorrection on all items with toOrderquantities
                        foreach (var boo in managerPosData.ManagerBetterments)
                        {
                            // Only betterments that already have a to-order quantity receive the
                            // correction, each scaled by its own ratio.
                            if (boo.BettermentQuantityToOrder != null)
                            {
                                boo.BettermentQuantityToOrder += QuantityCorrection * boo.RatioToPosition;
                            }
                        }
                    }
                
                    // Persists the position together with the betterment changes made on it; the
                    // loaded object is not kept.
                    managerPosData.Save();
                }
                else if(this.IndentManagerBettermentDataId != null)
                {
                    // resolve to position
                    var commandParameter = new Beldelin.PromotionalOffice.Library.Helpers.Commands.GetValueFromTableCommand.GetValueFromTableCommandParameter(tableName : "IndentManagerBettermentData", fieldName : "IndentManagerPositionDataId", conditionFieldName :"IndentManagerBettermentDataId", conditionValue : this.IndentManagerBettermentDataId.Value);
                    
                    // Looks up the IndentManagerPositionDataId column of the
                    // IndentManagerBettermentData row whose id matches, so the whole position can
                    // be loaded and saved.
                    var result = Helpers.Commands.GetValueFromTableCommand.Execute(
                    commandParameter);
                    
                    // fill the ids to offset to manager-object
                    var managerPosDataId = (Guid) result[0]["IndentManagerPositionDataId"];
                    // Loading the full position gives access to its betterment list and its
                    // position-level quantities.
                    var managerPosData = Factories.IndentManagerPositionDataItem.GetById(managerPosDataId); 

                    // Fill Quantitycorrection (after offsets) on position
                    managerPosData.IndentQuantityCorrection += this.QuantityCorrection;

                    // The betterment this item offsets, located inside the loaded position by its
                    // data id.
                    var boData = managerPosData.ManagerBetterments.GetByDataId(this.IndentManagerBettermentDataId.Value);

                    // remove the quantity to be offseted from betterment
                    boData.BettermentQuantityOrdered -= (this.Quantity - this.QuantityCorrection) * boData.RatioToPosition;

                    // if last betterment item, add the quantity to customers packagable
                    if (boData.IndentBettermentSortNumber == managerPosData.ManagerBetterments.Count)
                    {
                        // A betterment whose sort number equals the betterment count is treated as
                        // the last one, so its received goods become packable for the customer.
                        managerPosData.CustomerQuantityPackable += this.Quantity;
                    }
                    else
                    {
                        // remove the quantity from the next betterment item and add to orderable quantity
                        var nextBoData = managerPosData.ManagerBetterments.GetNextItemWithValueBySortNumber(boData.IndentBettermentSortNumber + 1);
                        // Otherwise the next betterment in sort order gains the quantity as
                        // orderable, scaled by its ratio.
                        nextBoData.BettermentQuantityOrderable += this.Quantity * nextBoData.RatioToPosition;

                        // fill the quantitycorrection on all items with toOrderquantities
                        foreach (var boo in managerPosData.ManagerBetterments)
                        {
                            // Only betterments from the next one onward that have a to-order
                            // quantity take the correction; earlier ones and the current one are
                            // left unchanged.
                            if(boo.IndentBettermentSortNumber >= nextBoData.IndentBettermentSortNumber && boo.BettermentQuantityToOrder != null) 
                            {
                                boo.BettermentQuantityToOrder += QuantityCorrection * boo.RatioToPosition;
                            }
                        }
                    }
                
                    // Saves the position with its adjusted betterments.
                    managerPosData.Save();
                }    
            }
        }
    
        /// <summary>
        /// Cancels StockReceipt and updates IndentManager-Stuff
        /// </summary>
        /// <param name="stockReceipt"></param>
        private void Child_Update(StockReceipt stockReceipt)
        {
            // Cancel Stockreceipt (create inverse stock database entry)
            StockChangingCommand.Execute(this.StorageLocationId,this.StorageAreaId, stockReceipt.LinkArticleColorSizeId, Beldelin.PromotionalOffice.Common.PrimaryReferenceType.StockReceipt,stockReceipt.StockReceiptId, "Cancelation: " + stockReceipt.DeliveryReceiptNumber, this.Quantity * -1,stockReceipt.HandleLacs);

            // Mirrors the insert branch step for step with the signs reversed, using the item's
            // current Quantity and QuantityCorrection; the reversal only balances if these still
            // hold the values used at insert.
            if(this.IndentManagerPositionDataId != null)
            {
                // Offset indent-managers
                var managerPosData = Factories.IndentManagerPositionDataItem.GetById((Guid) this.IndentManagerPositionDataId);

                // calculate Quantitycorrection (after offsets) on position
                managerPosData.IndentQuantityCorrection -= this.QuantityCorrection;
                // Put back the removed quantity to the position
                managerPosData.ArticleQuantityOrdered += this.Quantity - this.QuantityCorrection;
                // remove the offseted quantity from the reservated quantity
                managerPosData.ArticleQuantityReservated -= this.Quantity;

                // no betterment, subtract the customers packagable quantity
                if (managerPosData.ManagerBetterments.Count == 0)
                {
                    // Takes back what the insert added to the packable quantity when the position
                    // has no betterments.
                    managerPosData.CustomerQuantityPackable -= this.Quantity;
                }
                else
                {
                    // remove the quantity from the orderable quantity of the first betterment item
                    var firstBetterment = managerPosData.ManagerBetterments.GetNextItemWithValueBySortNumber(1);
                    // Reverses the orderable increase on the first betterment, again scaled by its
                    // ratio.
                    firstBetterment.BettermentQuantityOrderable -= this.Quantity * firstBetterment.RatioToPosition;

                    // remove the quantitycorrection on all items with toOrderquantities
                    foreach (var boo in managerPosData.ManagerBetterments)
                    {
                        if (boo.BettermentQuantityToOrder != null)
                        {
                            // Removes the correction from every betterment that has a to-order
                            // quantity, as the insert added it.
                            boo.BettermentQuantityToOrder -= QuantityCorrection * boo.RatioToPosition;
                        }
                    }
                }
                
                // Persists the reversed quantities on the position.
                managerPosData.Save();
            }
            else if(this.IndentManagerBettermentDataId != null)
            {
                // resolve to position
                var commandParameter = new Beldelin.PromotionalOffice.Library.Helpers.Commands.GetValueFromTableCommand.GetValueFromTableCommandParameter(tableName : "IndentManagerBettermentData", fieldName : "IndentManagerPositionDataId", conditionFieldName :"IndentManagerBettermentDataId", conditionValue : this.IndentManagerBettermentDataId.Value);
                    
                // Resolves the betterment's owning position the same way as on insert.
                var result = Helpers.Commands.GetValueFromTableCommand.Execute(commandParameter);
                    
                // fill the ids to offset to manager-object
                var managerPosDataId = (Guid) result[0]["IndentManagerPositionDataId"];
                // The position is reloaded rather than reused, so the reversal applies to its
                // current stored values.
                var managerPosData = Factories.IndentManagerPositionDataItem.GetById(managerPosDataId); 

                // Put back the correction quantity
                managerPosData.IndentQuantityCorrection -= this.QuantityCorrection;

                // Finds the same betterment record the insert adjusted.
                var boData = managerPosData.ManagerBetterments.GetByDataId(this.IndentManagerBettermentDataId.Value);

                // put back the offseted quantity to the betterment
                boData.BettermentQuantityOrdered += (this.Quantity - this.QuantityCorrection) * boData.RatioToPosition;

                    // if last betterment item remove the quantity to customers packagable
                    if (boData.IndentBettermentSortNumber == managerPosData.ManagerBetterments.Count)
                    {
                        // For the last betterment, the packable quantity given on insert is taken
                        // back.
                        managerPosData.CustomerQuantityPackable -= this.Quantity;
                    }
                    else
                    {
                        // remove the quantity from the orderable quantity of the next betterment item
                        var nextBoData = managerPosData.ManagerBetterments.GetNextItemWithValueBySortNumber(boData.IndentBettermentSortNumber + 1);
                        // Otherwise the orderable quantity added to the next betterment is removed
                        // again.
                        nextBoData.BettermentQuantityOrderable -= this.Quantity * nextBoData.RatioToPosition;

                        // remove the quantitycorrection on all items with toOrderquantities
                        foreach (var boo in managerPosData.ManagerBetterments)
                        {
                            if(boo.IndentBettermentSortNumber >= nextBoData.IndentBettermentSortNumber && boo.BettermentQuantityToOrder != null) 
                            {
                                // Undoes the correction only on the betterments that received it
                                // on insert: the next one onward, and only when they have a
                                // to-order quantity.
                                boo.BettermentQuantityToOrder -= QuantityCorrection * boo.RatioToPosition;
                            }
                        }
                    }
                
                // Saves the position with its reversed betterment values.
                managerPosData.Save();
            }    
        }

        /// <summary>
        /// Creates a new child item whose quantities start at zero in the given unit.
        /// </summary>
        public static StockReceiptToOffsetItem NewObject(Beldelin.PromotionalOffice.Common.Unit initialUnit)
        {
            return DataPortal.CreateChild<StockReceiptToOffsetItem>(initialUnit);
        }

        /// <summary>
        /// Builds one item from the reader's current row through Child_Fetch.
        /// </summary>
        internal static StockReceiptToOffsetItem GetObject(SafeDataReader dr)
        {
            return DataPortal.FetchChild<StockReceiptToOffsetItem>(dr);
        }
    
        #endregion

        /// <summary>
        /// Marking an existing item dirty makes the parent's next save call Child_Update on it,
        /// which cancels the receipt line instead of updating the row.
        /// </summary>
        public void MarkToCancel()
        {
            MarkDirty();
        }
    }
}
