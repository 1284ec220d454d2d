/*
 * Represents one allocation of a packing list position to a storage location and area, with a
 * quantity and a closed flag, as a CSLA child object. NewObject and GetObject go through the data
 * portal to Child_Create or Child_Fetch. When the parent is saved, Child_Insert, Child_Update or
 * Child_DeleteSelf runs, and each opens its own connection and calls a stored procedure. The row
 * timestamp is sent with every update and delete and is refreshed from the procedure output, so
 * the object keeps the version from its last read or write.
 */
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Transactions;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Newtonsoft.Json;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.StockManagement.Queries;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.ServiceBus;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable]
    public class StorageAreaPackingListPosition : DisposableBusinessBase<StorageAreaPackingListPosition>
    {
        /// <summary>
        /// Shared counter for temporary ids: each new object takes the next negative value through
        /// Interlocked.Decrement, so two objects created at the same moment never get the same
        /// number.
        /// </summary>
        private static int lastNewId;

        /// <summary>
        /// Holds the temporary negative id until Child_Insert loads the id that the database
        /// generated.
        /// </summary>
        private static readonly PropertyInfo<Int64> StorageAreaPackingListPositionIdProperty = RegisterProperty<Int64>(p => p.StorageAreaPackingListPositionId);
        private Int64 StorageAreaPackingListPositionId
        {
            get { return GetProperty(StorageAreaPackingListPositionIdProperty); }
            set { SetProperty(StorageAreaPackingListPositionIdProperty, value); }
        }

        private static readonly PropertyInfo<Int64> PackingListPositionIdProperty = RegisterProperty<Int64>(p => p.PackingListPositionId);
        internal Int64 PackingListPositionId
        {
            get { return GetProperty(PackingListPositionIdProperty); }
            set { SetProperty(PackingListPositionIdProperty, value); }
        }

        private static readonly PropertyInfo<int> StorageLocationIdProperty = RegisterProperty<Int32>(p => p.StorageLocationId);
        internal int StorageLocationId
        {
            get { return GetProperty(StorageLocationIdProperty); }
            set { SetProperty(StorageLocationIdProperty, value); }
        }

        private static readonly PropertyInfo<int> StorageAreaIdProperty = RegisterProperty<Int32>(p => p.StorageAreaId);
        public int StorageAreaId
        {
            get { return GetProperty(StorageAreaIdProperty); }
            set { SetProperty(StorageAreaIdProperty, value); }
        }

        private static readonly PropertyInfo<Quantity> QuantityProperty = RegisterProperty<Quantity>(p => p.Quantity);
        public Quantity Quantity
        {
            get { return GetProperty(QuantityProperty); }
            set { SetProperty(QuantityProperty, value); }
        }

        private static readonly PropertyInfo<bool> IsClosedProperty = RegisterProperty<bool>(p => p.IsClosed);
        internal bool IsClosed
        {
            get { return GetProperty(IsClosedProperty); }
            set { SetProperty(IsClosedProperty, value); }
        }

        /// <summary>
        /// Row version sent with updates and deletes; it is replaced from column 7 on fetch and
        /// from the NewTIMESTAMP output after each insert and update.
        /// </summary>
        private byte[] _timestamp = new byte[8];


        private StorageAreaPackingListPosition()
        { }

        [RunLocal]
        protected override void Child_Create()
        {
            base.Child_Create();
            // Example: the first object created in the process gets -1 and the second gets -2;
            // each keeps its value until its insert assigns the real id.
            LoadProperty(StorageAreaPackingListPositionIdProperty, System.Threading.Interlocked.Decrement(ref lastNewId));
        }

        private void Child_Fetch(SafeDataReader dr)
        {
            // Values are read by column position 0 to 7, so the query that fills the reader must
            // return its columns in exactly this order; BypassPropertyChecks keeps these loads
            // from running property checks.
            using (BypassPropertyChecks)
            {
                this.StorageAreaPackingListPositionId = dr.GetInt64(0);
                this.PackingListPositionId = dr.GetInt64(1);
                this.StorageLocationId = dr.GetInt32(2);
                this.StorageAreaId = dr.GetInt32(3);
                // The quantity is built from two adjacent columns, 4 and 5.
                this.Quantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 4, 5);
                this.IsClosed = dr.GetBoolean(6);
                _timestamp = (byte[])dr[7];
            }
        }


        /// <summary>
        /// Sends the id together with the stored timestamp; if an update ran earlier, _timestamp
        /// holds the value that update returned.
        /// </summary>
        private void Child_DeleteSelf()
        {
            using (var cm = DataLayer.Database.GetConnectionManager())
            {
                using(var cmd = cm.Connection.CreateCommand())
                {
                    SQLStorageAreaPackingListPosition.Delete.PrepareSqlCommand(cmd);
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_StorageAreaPackingListPosition_DeleteParameter.StorageAreaPackingListPositionId), ReadProperty(StorageAreaPackingListPositionIdProperty));
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_StorageAreaPackingListPosition_DeleteParameter.TIMESTAMP), _timestamp);

                    cmd.ExecuteNonQuery();
               }
            }
        }

        /// <summary>
        /// Only the position, location, area and quantity are sent; the procedure returns the new
        /// id and timestamp as output parameters, which are read after ExecuteNonQuery and replace
        /// the temporary id.
        /// </summary>
        private void Child_Insert(PackingList packingList, PackingListPosition packingListPosition)
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.Connection.CreateCommand())
                {
                    SQLStorageAreaPackingListPosition.CreateNew.PrepareSqlCommand(cmd);

                    cmd.Parameters.Add("PackingListPositionId", SqlType.BigInt).Value = ReadProperty(PackingListPositionIdProperty);
                    cmd.Parameters.Add("StorageLocationId", SqlType.Int).Value = ReadProperty(StorageLocationIdProperty);
                    cmd.Parameters.Add("StorageAreaId", SqlType.Int).Value = ReadProperty(StorageAreaIdProperty);
                    QuantitySqlConverter.FillCommand(cmd, "Quantity", this.ReadProperty(QuantityProperty));

                    cmd.Parameters.Add("NewStorageAreaPackingListPositionId", SqlType.BigInt).Direction = System.Data.ParameterDirection.Output;
                    cmd.Parameters.Add("NewTIMESTAMP", SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;
                    cmd.ExecuteNonQuery();

                    base.LoadProperty(StorageAreaPackingListPositionIdProperty, cmd.Parameters["NewStorageAreaPackingListPositionId"].Value);
                    _timestamp = (byte[])cmd.Parameters["NewTIMESTAMP"].Value;
                }
            }
        }

        private void Child_Update(PackingList packingList, PackingListPosition packingListPosition)
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.Connection.CreateCommand())
                {

                    SQLStorageAreaPackingListPosition.Update.PrepareSqlCommand(cmd);

                    cmd.Parameters.Add("StorageAreaPackingListPositionId", SqlType.BigInt).Value = ReadProperty(StorageAreaPackingListPositionIdProperty);
                    cmd.Parameters.Add("TIMESTAMP", SqlType.Timestamp).Value = _timestamp;
                    // The closed flag comes from the parent packing list and not from this
                    // object's IsClosed, so each row updated here takes the list's state.
                    cmd.Parameters.Add("IsClosed", SqlType.Bit).Value = packingList.IsClosed;
                    QuantitySqlConverter.FillCommand(cmd, "Quantity", this.ReadProperty(QuantityProperty));
                    cmd.Parameters.Add("NewTIMESTAMP", SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;

                    cmd.ExecuteNonQuery();

                    _timestamp = (byte[])cmd.Parameters["NewTIMESTAMP"].Value;
                }
            }
        }

        /// <summary>
        /// Runs on the client with no server round trip; CreateChild calls Child_Create, which
        /// assigns the temporary id.
        /// </summary>
        [RunLocal]
        public static StorageAreaPackingListPosition NewObject()
        {
            return DataPortal.CreateChild<StorageAreaPackingListPosition>();
        }

        /// <summary>
        /// FetchChild passes the reader to Child_Fetch, which reads the current row; the caller
        /// advances the reader.
        /// </summary>
        internal static StorageAreaPackingListPosition GetObject(SafeDataReader dr)
        {
            return DataPortal.FetchChild<StorageAreaPackingListPosition>(dr);
        }
    }
}
