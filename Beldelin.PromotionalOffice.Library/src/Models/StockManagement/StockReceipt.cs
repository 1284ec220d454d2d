/*
 * Models one stock receipt row, for an article color/size at a storage location, as a CSLA
 * business object with two child lists: offset rows and storage corrections. New receipts are
 * created as children of a StockReceiptList and get a temporary negative id. Child_Insert then
 * writes the row, takes the collection id from the parent, saves the children, optionally books
 * purchasing costs and publishes a created event. Existing receipts are fetched by id in one query
 * with three result sets. DataPortal_Update writes IsCanceled, saves the children, moves stock out
 * for receipts without offset rows and recalculates the stock price in one transaction scope, then
 * publishes an updated event. MarkToCancel prepares that update by flagging the receipt and each
 * loaded child.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Helpers.Commands;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.Module.Report;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable]
    [ReportType(ReportType.StockReceipt)]
    public class StockReceipt : BusinessBase<StockReceipt>
    {
        #region Static Constructor

        /// <summary>
        /// CSLA needs each PropertyInfo field assigned here, once per type, before any instance
        /// calls GetProperty or LoadProperty on it.
        /// </summary>
        static StockReceipt()
        {

            #region Properties

            StockReceiptIdProperty = RegisterProperty(p => p.StockReceiptId);

            QuantityProperty = RegisterProperty(p => p.Quantity);

            NoticeProperty = RegisterProperty(p => p.Notice);

            DeliveryReceiptNumberProperty = RegisterProperty(p => p.DeliveryReceiptNumber);


            // The default is today's date; Child_Create loads the same value again for new
            // children after the base defaults run.
            DateProperty = RegisterProperty(p => p.Date, "Date", new PODate(DateTime.Today));

            ArticleIdProperty = RegisterProperty(p => p.ArticleId);


            CopyArticleText1Property = RegisterProperty(p => p.CopyArticleText1);

            CopyArticleText2Property = RegisterProperty(p => p.CopyArticleText2);

            SizeIdProperty = RegisterProperty(p => p.SizeId);

            SizeNameBackupProperty = RegisterProperty(p => p.SizeNameBackup);

            ColorIdProperty = RegisterProperty(p => p.ColorId);

            ColorNameBackupProperty = RegisterProperty(p => p.ColorNameBackup);


            PrimaryReferenceTypeProperty = RegisterProperty(p => p.PrimaryReferenceType);

            TargetIdProperty = RegisterProperty(p => p.TargetId);

            SupplierNameBackupProperty = RegisterProperty(p => p.SupplierNameBackup);

            SupplierCreditNumberProperty = RegisterProperty(p => p.SupplierCreditNumber);

            StorageLocationIdProperty = RegisterProperty(p => p.StorageLocationId);

            StorageLocationNameBackupProperty = RegisterProperty(p => p.StorageLocationNameBackup);


            LinkArticleColorSizeIdProperty = RegisterProperty(p => p.LinkArticleColorSizeId);

            HandleLacsProperty = RegisterProperty(p => p.HandleLacs);


            IsCanceledProperty = RegisterProperty(p => p.IsCanceled);


            StockReceiptCollectionIdProperty = RegisterProperty(p => p.StockReceiptCollectionId);


            // Both lists are registered as child relationships, so FieldManager.UpdateChildren
            // saves them and CSLA counts their state toward this object's dirty and valid state.
            OffsetDatasProperty = RegisterProperty(p => p.OffsetDatas, RelationshipTypes.Child);

            StorageCorrectionsProperty = RegisterProperty(p => p.StorageCorrections, RelationshipTypes.Child);


            OrderPositionIdProperty = RegisterProperty(p => p.OrderPositionId);

            #endregion
        }

        #endregion

        #region Properties

        /// <summary>
        /// Holds the database identity after fetch or insert; a new, unsaved receipt holds a
        /// negative value from CreateUniqueId until Child_Insert replaces it.
        /// </summary>
        internal static readonly PropertyInfo<long> StockReceiptIdProperty;
        public long StockReceiptId
        {
            get { return GetProperty(StockReceiptIdProperty); }
            set { SetProperty(StockReceiptIdProperty, value); }
        }

        /// <summary>
        /// Stored as two columns, an amount and a unit; QuantitySqlConverter maps between those
        /// columns and this value on fetch and insert.
        /// </summary>
        internal static readonly PropertyInfo<Quantity> QuantityProperty;
        public Quantity Quantity
        {
            get { return GetProperty(QuantityProperty); }
            set { SetProperty(QuantityProperty, value); }
        }

        internal static readonly PropertyInfo<String> NoticeProperty;
        public String Notice
        {
            get { return GetProperty(NoticeProperty); }
            set { SetProperty(NoticeProperty, value); }
        }

        internal static readonly PropertyInfo<String> DeliveryReceiptNumberProperty;
        public String DeliveryReceiptNumber
        {
            get { return GetProperty(DeliveryReceiptNumberProperty); }
            set { SetProperty(DeliveryReceiptNumberProperty, value); }
        }


        internal static readonly PropertyInfo<PODate> DateProperty;
        public PODate Date
        {
            get { return GetProperty(DateProperty); }
            set { SetProperty(DateProperty, value); }
        }

        internal static readonly PropertyInfo<long> ArticleIdProperty;
        public long ArticleId
        {
            get { return GetProperty(ArticleIdProperty); }
            set { SetProperty(ArticleIdProperty, value); }
        }

        internal static readonly PropertyInfo<string> CopyArticleText1Property;
        public string CopyArticleText1
        {
            get { return GetProperty(CopyArticleText1Property); }
            set { SetProperty(CopyArticleText1Property, value); }
        }

        internal static readonly PropertyInfo<string> CopyArticleText2Property;
        public string CopyArticleText2
        {
            get { return GetProperty(CopyArticleText2Property); }
            set { SetProperty(CopyArticleText2Property, value); }
        }

        internal static readonly PropertyInfo<long> SizeIdProperty;
        public long SizeId
        {
            get { return GetProperty(SizeIdProperty); }
            set { SetProperty(SizeIdProperty, value); }
        }

        internal static readonly PropertyInfo<string> SizeNameBackupProperty;
        public string SizeNameBackup
        {
            get { return GetProperty(SizeNameBackupProperty); }
            set { SetProperty(SizeNameBackupProperty, value); }
        }

        internal static readonly PropertyInfo<long> ColorIdProperty;
        public long ColorId
        {
            get { return GetProperty(ColorIdProperty); }
            set { SetProperty(ColorIdProperty, value); }
        }

        internal static readonly PropertyInfo<string> ColorNameBackupProperty;
        public string ColorNameBackup
        {
            get { return GetProperty(ColorNameBackupProperty); }
            set { SetProperty(ColorNameBackupProperty, value); }
        }

        /// <summary>
        /// Stored as its integer value in PrimaryReferenceTypeId: FetchObject casts the int back to
        /// the enum and the insert casts the enum to int.
        /// </summary>
        internal static readonly PropertyInfo<PrimaryReferenceType> PrimaryReferenceTypeProperty;
        public PrimaryReferenceType PrimaryReferenceType
        {
            get { return GetProperty(PrimaryReferenceTypeProperty); }
            set { SetProperty(PrimaryReferenceTypeProperty, value); }
        }

        internal static readonly PropertyInfo<long> TargetIdProperty;
        public long TargetId
        {
            get { return GetProperty(TargetIdProperty); }
            set { SetProperty(TargetIdProperty, value); }
        }

        internal static readonly PropertyInfo<string> SupplierNameBackupProperty;
        public string SupplierNameBackup
        {
            get { return GetProperty(SupplierNameBackupProperty); }
            set { SetProperty(SupplierNameBackupProperty, value); }
        }

        internal static readonly PropertyInfo<string> SupplierCreditNumberProperty;
        public string SupplierCreditNumber
        {
            get { return GetProperty(SupplierCreditNumberProperty); }
            set { SetProperty(SupplierCreditNumberProperty, value); }
        }

        /// <summary>
        /// Unlike the other ids this is Int32; FetchObject reads it with GetInt32 and the insert
        /// sends SqlType.Int, so those three places must change together.
        /// </summary>
        internal static readonly PropertyInfo<Int32> StorageLocationIdProperty;
        public Int32 StorageLocationId
        {
            get { return GetProperty(StorageLocationIdProperty); }
            set { SetProperty(StorageLocationIdProperty, value); }
        }

        internal static readonly PropertyInfo<string> StorageLocationNameBackupProperty;
        public string StorageLocationNameBackup
        {
            get { return GetProperty(StorageLocationNameBackupProperty); }
            set { SetProperty(StorageLocationNameBackupProperty, value); }
        }


        internal static readonly PropertyInfo<long> LinkArticleColorSizeIdProperty;
        public long LinkArticleColorSizeId
        {
            get { return GetProperty(LinkArticleColorSizeIdProperty); }
            set { SetProperty(LinkArticleColorSizeIdProperty, value); }
        }

        /// <summary>
        /// ResetPurchasingCosts recalculates only when the stored column is 0 or NULL;
        /// MoveStockQuantityFromOrderLessStockReceipt passes this value on to StockChangingCommand.
        /// </summary>
        internal static readonly PropertyInfo<long> HandleLacsProperty;
        public long HandleLacs
        {
            get { return GetProperty(HandleLacsProperty); }
            set { SetProperty(HandleLacsProperty, value); }
        }


        internal static readonly PropertyInfo<bool> IsCanceledProperty;
        public bool IsCanceled
        {
            get { return GetProperty(IsCanceledProperty); }
            set { SetProperty(IsCanceledProperty, value); }
        }


        /// <summary>
        /// Callers need not set this before insert: Child_Insert overwrites it with the parent
        /// list's StockReceiptCollectionId.
        /// </summary>
        internal static readonly PropertyInfo<long> StockReceiptCollectionIdProperty;
        public long StockReceiptCollectionId
        {
            get { return GetProperty(StockReceiptCollectionIdProperty); }
            set { SetProperty(StockReceiptCollectionIdProperty, value); }
        }


        internal static readonly PropertyInfo<StockReceiptToOffsetList> OffsetDatasProperty;
        public StockReceiptToOffsetList OffsetDatas
        {
            get
            {
                // When the field was never loaded, an empty list is created, so new receipts and
                // MarkToCancel never see null. An empty list is also what
                // MoveStockQuantityFromOrderLessStockReceipt treats as a receipt booked without
                // orders.
                if (!FieldManager.FieldExists(OffsetDatasProperty))
                {
                    LoadProperty(OffsetDatasProperty, StockReceiptToOffsetList.CreateNew());
                }

                return GetProperty(OffsetDatasProperty);
            }
        }

        private static readonly PropertyInfo<StockReceiptStorageCorrectionList> StorageCorrectionsProperty;
        public StockReceiptStorageCorrectionList StorageCorrections
        {
            get
            {
                // Same lazy creation as OffsetDatas: a receipt that was never fetched gets an
                // empty correction list on first access.
                if (!FieldManager.FieldExists(StorageCorrectionsProperty))
                {
                    LoadProperty(StorageCorrectionsProperty, StockReceiptStorageCorrectionList.CreateNew());
                }

                return GetProperty(StorageCorrectionsProperty);
            }
        }


        private static readonly PropertyInfo<long> OrderPositionIdProperty;

        internal long OrderPositionId
        {
            get { return GetProperty(OrderPositionIdProperty); }
            set { SetProperty(OrderPositionIdProperty, value); }
        }

        /// <summary>
        /// A plain property, not registered with CSLA, so setting it does not mark the object
        /// dirty. Child_Insert reads it only after the row and the children are written; when it is
        /// null, no purchasing-cost step runs.
        /// </summary>
        internal AddPurchasingCostsOnStockReceiptSavingData AddPurchasingCostsOnStockReceiptSavingData { get; set; }
        #endregion

        private byte[] _timestamp = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
        /// <summary>
        /// This counter is per instance and is used only by CreateUniqueId; starting at 0, the
        /// first decrement yields -1.
        /// </summary>
        private long _lastNewId = 0;

        #region Constructor
        /// <summary>
        /// Private, so instances come only from the factory methods and the data portal.
        /// </summary>
        private StockReceipt()
        {
            /* required by MobileFormatter */
        } // cannot be used directly
        #endregion


        #region Factory Methods

        /// <summary>
        /// Reached through DataPortal.CreateChild from NewObject. After the base defaults, it
        /// resets Date to today and assigns the temporary negative id.
        /// </summary>
        protected override void Child_Create()
        {
            base.Child_Create();
            LoadProperty(DateProperty, new PODate(DateTime.Today));
            CreateUniqueId();
        }

        private void CreateUniqueId()
        {
            // Interlocked.Decrement returns the new value, so the id is loaded without a separate
            // read of the counter.
            LoadProperty(StockReceiptIdProperty, System.Threading.Interlocked.Decrement(ref _lastNewId));
        }

        /// <summary>
        /// RunLocal keeps creation on the calling side, so no data portal round trip is made just
        /// to get a blank receipt.
        /// </summary>
        [RunLocal]
        public static StockReceipt NewObject()
        {
            return DataPortal.CreateChild<StockReceipt>();
        }

        internal static StockReceipt GetObject(SafeDataReader dr)
        {
            return DataPortal.Fetch<StockReceipt>(dr);
        }

        /// <summary>
        /// Delegates entirely to CancelStockReceiptCommand; the flag is passed through unchanged
        /// and this class does no work of its own here.
        /// </summary>
        public static void CancelStockReceipt(long stockReceiptId, bool suppressIndentStateRefresh = false)
        {
            CancelStockReceiptCommand.Execute(stockReceiptId, suppressIndentStateRefresh);
        }

        /// <summary>
        /// Both list lookups delegate to commands; which receipts match an order and an
        /// indent-manager id is decided there, not in this class.
        /// </summary>
        public static List<StockReceipt> GetByOrderIdIndentManagerPositionDataId(long orderId, Guid indentManagerPositionDataId)
        {
            return StockReceiptGetByOrderIdIndentManagerPositionDataIdCommand.Execute(orderId, indentManagerPositionDataId);
        }

        public static List<StockReceipt> GetByOrderIdIndentManagerBettermentDataId(long orderId, Guid indentManagerBettermentDataId)
        {
            return StockReceiptGetByOrderIdIndentManagerBettermentDataIdCommand.Execute(orderId, indentManagerBettermentDataId);
        }

        /// <summary>
        /// Runs DataPortal_Fetch(long) below, which throws DataNotFoundException when no receipt
        /// row has this id.
        /// </summary>
        public static StockReceipt GetByStockReceiptId(long stockReceiptId)
        {
            return DataPortal.Fetch<StockReceipt>(stockReceiptId);
        }
        #endregion

        #region Fetch
        /// <summary>
        /// The TransactionScope covers only this read; the three SELECTs share one reader, so each
        /// runs in the same scope.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        private void DataPortal_Fetch(long stockReceiptId)
        {

            using (var dalManager = Database.GetConnectionManager())
            {
                using (var command = dalManager.CreateCommand())
                {

                    // Three SELECTs in one batch, all filtered by @StockReceiptId: the receipt
                    // row, then its offset rows, then its storage corrections. The order of these
                    // result sets is the order FetchObject and FetchChildren consume them in.
                    command.CommandText = "-- einfach nur auslesen\r\n" +
                                          "SELECT \r\n" +
                                          "    [StockReceipt].[StockReceiptId],\r\n" +
                                          "    [StockReceipt].[QuantityAmount],\r\n" +
                                          "    [StockReceipt].[QuantityUnit],\r\n" +
                                          "    [StockReceipt].[Notice],\r\n" +
                                          "    [StockReceipt].[DeliveryReceiptNummer],\r\n" +
                                          "    [StockReceipt].[Date],\r\n" +
                                          "    [StockReceipt].[ArticleId],\r\n" +
                                          "    [StockReceipt].[CopyArticleText1],\r\n" +
                                          "    [StockReceipt].[CopyArticleText2],\r\n" +
                                          "    [StockReceipt].[SizeId],\r\n" +
                                          "    [StockReceipt].[SizeNameBackup],\r\n" +
                                          "    [StockReceipt].[ColorId],\r\n" +
                                          "    [StockReceipt].[ColorNameBackup],\r\n" +
                                          "    [StockReceipt].[PrimaryReferenceTypeId],\r\n" +
                                          "    [StockReceipt].[TargetId],\r\n" +
                                          "    [StockReceipt].[SupplierNameBackup],\r\n" +
                                          "    [StockReceipt].[SupplierCreditNumber],\r\n" +
                                          "    [StockReceipt].[StorageLocationId],\r\n" +
                                          "    [StockReceipt].[StorageLocationNameBackup],\r\n" +
                                          "    [StockReceipt].[LinkArticleColorSizeId],\r\n" +
                                          "    [StockReceipt].[HandleLacs],\r\n" +
                                          "    [StockReceipt].[StockReceiptCollectionId],\r\n" +
                                          "    [StockReceipt].[IsCanceled],\r\n" +
                                          "    [StockReceipt].[StockValueChange],\r\n" +
                                          "    [StockReceipt].[TIMESTAMP] \r\n" +
                                          "FROM [StockReceipt] \r\n" +
                                          "WHERE [StockReceiptId] = @StockReceiptId;\r\n\r\n" +
                                          "SELECT \r\n" +
                                          "    [StockReceiptToOffset].[StockReceiptToOffsetId],\r\n" +
                                          "    [StockReceiptToOffset].[StockReceiptId],\r\n" +
                                          "    [StockReceiptToOffset].[IndentManagerPositionDataId],\r\n" +
                                          "    [StockReceiptToOffset].[IndentManagerBettermentDataItemId],\r\n" +
                                          "    [StockReceiptToOffset].[QuantityAmount],\r\n" +
                                          "    [StockReceiptToOffset].[QuantityUnit],\r\n" +
                                          "    [StockReceiptToOffset].[StorageLocationId],\r\n" +
                                          "    [StockReceiptToOffset].[StorageAreaId],\r\n" +
                                          "    [StockReceiptToOffset].[OrderPositionId],\r\n" +
                                          "    [StockReceiptToOffset].[QuantityCorrectionAmount],\r\n" +
                                          "    [StockReceiptToOffset].[QuantityCorrectionUnit]\r\n" +
                                          "FROM [StockReceiptToOffset]\r\n" +
                                          "WHERE [StockReceiptToOffset].[StockReceiptId] = @StockReceiptId;\r\n\r\n" +
                                          "SELECT \r\n" +
                                          "    [StockReceiptStorageCorrection].[StockReceiptStorageCorrectionId],\r\n" +
                                          "    [StockReceiptStorageCorrection].[StockReceiptId],\r\n" +
                                          "    [StockReceiptStorageCorrection].[IndentManagerPositionDataId],\r\n" +
                                          "    [StockReceiptStorageCorrection].[IndentManagerBettermentDataItemId],\r\n" +
                                          "    [StockReceiptStorageCorrection].[QuantityAmount],\r\n" +
                                          "    [StockReceiptStorageCorrection].[QuantityUnit],\r\n" +
                                          "    [StockReceiptStorageCorrection].[StorageLocationId],\r\n" +
                                          "    [StockReceiptStorageCorrection].[StorageAreaId],\r\n" +
                                          "    [StockReceiptStorageCorrection].[OrderPositionId] \r\n" +
                                          "FROM [StockReceiptStorageCorrection]\r\n" +
                                          "WHERE [StockReceiptStorageCorrection].[StockReceiptId] = @StockReceiptId";

                    command.CommandType = CommandType.Text;

                    command.Parameters.Add("StockReceiptId", Devart.Data.SqlServer.SqlType.BigInt).Value = stockReceiptId;

                    using (var dr = command.ExecuteSafeReader())
                    {
                        // Only the first result set is checked; an empty second or third set is
                        // not an error, so a receipt without offset rows or corrections still
                        // loads.
                        if (!dr.Read())
                        {
                            throw new DataNotFoundException(
                                string.Format("stockReceiptId: {0}", stockReceiptId));
                        }

                        // FetchObject must run first because it reads the current row of the first
                        // result set; FetchChildren then advances the reader with NextResult.
                        FetchObject(dr);

                        FetchChildren(dr);
                    }
                }
            }
        }

        /// <summary>
        /// Ordinals follow the first SELECT exactly: 0 is StockReceiptId, 1 and 2 are the quantity
        /// amount and unit, 3 is Notice, and so on up to 24 for TIMESTAMP. Adding or reordering a
        /// column in the SQL means shifting these indexes.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            LoadProperty(StockReceiptIdProperty, dr.GetInt64(0));
            LoadProperty(QuantityProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, 1, 2));
            LoadProperty(NoticeProperty, dr.GetString(3));
            LoadProperty(DeliveryReceiptNumberProperty, dr.GetString(4));
            LoadProperty(DateProperty, dr.GetPODate(5));
            LoadProperty(ArticleIdProperty, dr.GetInt64(6));
            LoadProperty(CopyArticleText1Property, dr.GetString(7));
            LoadProperty(CopyArticleText2Property, dr.GetString(8));
            LoadProperty(SizeIdProperty, dr.GetInt64(9));
            LoadProperty(SizeNameBackupProperty, dr.GetString(10));
            LoadProperty(ColorIdProperty, dr.GetInt64(11));
            LoadProperty(ColorNameBackupProperty, dr.GetString(12));
            LoadProperty(PrimaryReferenceTypeProperty, (PrimaryReferenceType)dr.GetInt32(13));
            LoadProperty(TargetIdProperty, dr.GetInt64(14));
            LoadProperty(SupplierNameBackupProperty, dr.GetString(15));
            LoadProperty(SupplierCreditNumberProperty, dr.GetString(16));
            LoadProperty(StorageLocationIdProperty, dr.GetInt32(17));
            LoadProperty(StorageLocationNameBackupProperty, dr.GetString(18));
            LoadProperty(LinkArticleColorSizeIdProperty, dr.GetInt64(19));
            LoadProperty(HandleLacsProperty, dr.GetInt64(20));
            LoadProperty(StockReceiptCollectionIdProperty, dr.GetInt64(21));
            LoadProperty(IsCanceledProperty, dr.GetBoolean(22));

            // Ordinal 23, StockValueChange, is selected but not loaded into any property; the row
            // version is read from 24 as raw bytes.
            _timestamp = (byte[])dr.GetValue(24);
        }

        private void FetchChildren(SafeDataReader dr)
        {

            // Each NextResult moves to the next SELECT: first the offset rows, then the storage
            // corrections. Swapping the two calls would hand each list the other one's result set.
            dr.NextResult();
            LoadProperty(OffsetDatasProperty, StockReceiptToOffsetList.GetList(dr));

            dr.NextResult();
            LoadProperty(StorageCorrectionsProperty, StockReceiptStorageCorrectionList.GetList(dr));
        }

        #endregion

        #region Insert
        /// <summary>
        /// Reached through the parent list's child save for new receipts. There is no Transactional
        /// attribute here, so any transaction comes from the parent's save.
        /// </summary>
        private void Child_Insert()
        {
            // The parent must be a StockReceiptList: the as cast yields null otherwise, and the
            // next line then throws NullReferenceException.
            var stockReceipts = Parent as StockReceiptList;
            LoadProperty(StockReceiptCollectionIdProperty, stockReceipts.StockReceiptCollectionId);

            using (var dalManager = Database.GetConnectionManager())
            {
                using (var command = dalManager.CreateCommand())
                {
                    // The insert leaves out StockReceiptId and TIMESTAMP, which the database
                    // fills. SCOPE_IDENTITY() returns the identity from this insert, and the
                    // follow-up SELECT reads that row's new version; both values leave through
                    // output parameters.
                    command.CommandText = "-- einfach nur inserten\r\n" +
                                          "INSERT INTO [dbo].[StockReceipt]\r\n" +
                                          "           ([QuantityAmount]\r\n" +
                                          "           ,[QuantityUnit]\r\n" +
                                          "           ,[Notice]\r\n" +
                                          "           ,[DeliveryReceiptNummer]\r\n" +
                                          "           ,[Date]\r\n" +
                                          "           ,[ArticleId]\r\n" +
                                          "           ,[CopyArticleText1]\r\n" +
                                          "           ,[CopyArticleText2]\r\n" +
                                          "           ,[SizeId]\r\n" +
                                          "           ,[SizeNameBackup]\r\n" +
                                          "           ,[ColorId]\r\n" +
                                          "           ,[ColorNameBackup]\r\n" +
                                          "           ,[PrimaryReferenceTypeId]\r\n" +
                                          "           ,[TargetId]\r\n" +
                                          "           ,[SupplierNameBackup]\r\n" +
                                          "           ,[SupplierCreditNumber]\r\n" +
                                          "           ,[StorageLocationId]\r\n" +
                                          "           ,[StorageLocationNameBackup]\r\n" +
                                          "           ,[LinkArticleColorSizeId]\r\n" +
                                          "           ,[HandleLacs]\r\n" +
                                          "           ,[StockReceiptCollectionId]\r\n" +
                                          "           ,[IsCanceled])\r\n" +
                                          "     VALUES\r\n" +
                                          "           (@QuantityAmount\r\n" +
                                          "           ,@QuantityUnit\r\n" +
                                          "           ,@Notice\r\n" +
                                          "           ,@DeliveryReceiptNummer\r\n" +
                                          "           ,@Date\r\n" +
                                          "           ,@ArticleId\r\n" +
                                          "           ,@CopyArticleText1\r\n" +
                                          "           ,@CopyArticleText2\r\n" +
                                          "           ,@SizeId\r\n" +
                                          "           ,@SizeNameBackup\r\n" +
                                          "           ,@ColorId\r\n" +
                                          "           ,@ColorNameBackup\r\n" +
                                          "           ,@PrimaryReferenceTypeId\r\n" +
                                          "           ,@TargetId\r\n" +
                                          "           ,@SupplierNameBackup\r\n" +
                                          "           ,@SupplierCreditNumber\r\n" +
                                          "           ,@StorageLocationId\r\n" +
                                          "           ,@StorageLocationNameBackup\r\n" +
                                          "           ,@LinkArticleColorSizeId\r\n" +
                                          "           ,@HandleLacs\r\n" +
                                          "           ,@StockReceiptCollectionId\r\n" +
                                          "           ,@IsCanceled)\r\n" +
                                          "\r\n" +
                                          "\r\n" +
                                          "       \r\n" +
                                          "\t\tSET @NewStockReceiptId = SCOPE_IDENTITY()\r\n" +
                                          "\r\n" +
                                          "\t\tSELECT\r\n" +
                                          "\t\t\t\t@NewTIMESTAMP = [TIMESTAMP]\r\n" +
                                          "\t\tFROM\r\n" +
                                          "\t\t\t\t[StockReceipt]\r\n" +
                                          "\t\tWHERE\r\n" +
                                          "\t\t\t\t[StockReceiptId] = @NewStockReceiptId";


                    command.CommandType = CommandType.Text;

                    command.Parameters.Add("Notice", Devart.Data.SqlServer.SqlType.VarChar).Value = ReadProperty(NoticeProperty);
                    command.Parameters.Add("DeliveryReceiptNummer", Devart.Data.SqlServer.SqlType.VarChar).Value = ReadProperty(DeliveryReceiptNumberProperty);
                    command.Parameters.Add("Date", Devart.Data.SqlServer.SqlType.DateTime).Value = ReadProperty(DateProperty);
                    command.Parameters.Add("ArticleId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(ArticleIdProperty);
                    command.Parameters.Add("CopyArticleText1", Devart.Data.SqlServer.SqlType.VarChar).Value = ReadProperty(CopyArticleText1Property);
                    command.Parameters.Add("CopyArticleText2", Devart.Data.SqlServer.SqlType.VarChar).Value = ReadProperty(CopyArticleText2Property);
                    command.Parameters.Add("SizeId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(SizeIdProperty);
                    command.Parameters.Add("SizeNameBackup", Devart.Data.SqlServer.SqlType.VarChar).Value = ReadProperty(SizeNameBackupProperty);
                    command.Parameters.Add("ColorId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(ColorIdProperty);
                    command.Parameters.Add("ColorNameBackup", Devart.Data.SqlServer.SqlType.VarChar).Value = ReadProperty(ColorNameBackupProperty);
                    // The enum is sent as its int value, which matches the PrimaryReferenceTypeId
                    // column and the cast back in FetchObject.
                    command.Parameters.Add("PrimaryReferenceTypeId", Devart.Data.SqlServer.SqlType.Int).Value = (int)ReadProperty(PrimaryReferenceTypeProperty);
                    command.Parameters.Add("TargetId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(TargetIdProperty);
                    command.Parameters.Add("SupplierNameBackup", Devart.Data.SqlServer.SqlType.VarChar).Value = ReadProperty(SupplierNameBackupProperty);
                    command.Parameters.Add("SupplierCreditNumber", Devart.Data.SqlServer.SqlType.VarChar).Value = ReadProperty(SupplierCreditNumberProperty);
                    command.Parameters.Add("StorageLocationId", Devart.Data.SqlServer.SqlType.Int).Value = ReadProperty(StorageLocationIdProperty);
                    command.Parameters.Add("StorageLocationNameBackup", Devart.Data.SqlServer.SqlType.VarChar).Value = ReadProperty(StorageLocationNameBackupProperty);
                    command.Parameters.Add("LinkArticleColorSizeId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(LinkArticleColorSizeIdProperty);
                    command.Parameters.Add("HandleLacs", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(HandleLacsProperty);
                    command.Parameters.Add("StockReceiptCollectionId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(StockReceiptCollectionIdProperty);
                    command.Parameters.Add("IsCanceled", Devart.Data.SqlServer.SqlType.Bit).Value = ReadProperty(IsCanceledProperty);

                    // BypassPropertyChecks lets the public Quantity getter be read without CSLA's
                    // property checks. The INSERT expects @QuantityAmount and @QuantityUnit, which
                    // are not added above, so this call has to supply them.
                    using (BypassPropertyChecks)
                    {
                        QuantitySqlConverter.FillCommand(command, "Quantity", Quantity);
                    }

                    // Both output parameters must exist before execution, so that the batch's SET
                    // and SELECT can assign them.
                    command.Parameters.Add("NewStockReceiptId", Devart.Data.SqlServer.SqlType.BigInt).Direction = ParameterDirection.Output;
                    command.Parameters.Add("NewTIMESTAMP", Devart.Data.SqlServer.SqlType.Timestamp).Direction = ParameterDirection.Output;

                    command.ExecuteNonQuery();

                    // The temporary negative id is replaced by the database identity here, before
                    // the children are saved and before the purchasing-cost call and the event
                    // read StockReceiptId.
                    LoadProperty(StockReceiptIdProperty, command.Parameters["NewStockReceiptId"].Value);
                    _timestamp = (byte[])command.Parameters["NewTIMESTAMP"].Value;
                }

                // Children are saved only after the database id is on this object.
                UpdateChildren();

                // Runs after the receipt row and its children exist and passes the new
                // StockReceiptId; the article color/size, quantity, buying price, costs and order
                // id all come from this receipt and the saving data.
                if (AddPurchasingCostsOnStockReceiptSavingData != null)
                {
                    // neue Stockpreisberechnung wg. Frachtkosten
                    AddPurchasingCostsToStockReceiptCommand.ExecuteForOrder(LinkArticleColorSizeId, Quantity, AddPurchasingCostsOnStockReceiptSavingData.BuyingPricePerUnit, AddPurchasingCostsOnStockReceiptSavingData.PurchasingCosts, AddPurchasingCostsOnStockReceiptSavingData.OrderId, StockReceiptId);
                }
            }
            // Published after the connection manager is disposed, so a failure in the insert, a
            // child save or the purchasing-cost step throws before any event is sent.
            var message = ServiceBusEventFactory.CreateEvent<Servicebus.Messages.StockReceiptCreatedEvent>();
            message.PriId = StockReceiptId;
            ServiceBus.ServiceBusHelper.Publish(message);
        }

        #endregion

        #region Update
        /// <summary>
        /// The TransactionScope covers the row update, the child saves, the stock move and the
        /// price reset, so an exception in any of them undoes the whole save. The updated event is
        /// sent only after all of them succeed.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            using (var dalManager = Database.GetConnectionManager())
            {
                using (var command = dalManager.CreateCommand())
                {
                    // Only IsCanceled is written; every other column keeps the value it got at
                    // insert. The trailing SELECT puts the row's current TIMESTAMP into
                    // @timestamp.
                    command.CommandText = "-- einfach nur updaten, was geupdated werden darf\r\n" +
                                          "UPDATE [dbo].[StockReceipt]\r\n" +
                                          "   SET \r\n" +
                                          "        [IsCanceled] = @IsCanceled\r\n" +
                                          "  WHERE [StockReceipt].[StockReceiptId] = @StockReceiptId --AND [StockReceipt].[TIMESTAMP] = @timestamp;\r\n       " +
                                          "\r\n" +
                                          "SELECT\r\n" +
                                          "\t\t@timestamp = [TIMESTAMP]\r\n" +
                                          "FROM\r\n" +
                                          "\t\t[StockReceipt]\r\n" +
                                          "WHERE\r\n" +
                                          "\t\t[StockReceipt].[StockReceiptId] = @StockReceiptId";

                    command.CommandType = CommandType.Text;

                    command.Parameters.Add("@StockReceiptId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(StockReceiptIdProperty);

                    // The parameter is InputOutput: it carries the held row version in and the
                    // fresh one back out.
                    var timestampParameter = command.Parameters.Add("@timestamp", Devart.Data.SqlServer.SqlType.Timestamp);
                    timestampParameter.Direction = ParameterDirection.InputOutput;
                    timestampParameter.Value = _timestamp;

                    command.Parameters.Add("@IsCanceled", Devart.Data.SqlServer.SqlType.Bit).Value = ReadProperty(IsCanceledProperty);

                    // ExecuteReader is used so RecordsAffected can be checked. If no row has this
                    // id, 0 rows are affected, and anything other than exactly one row aborts the
                    // save with InvalidOperationException.
                    using (var returnValue = command.ExecuteReader())
                    {
                        if (returnValue.RecordsAffected != 1)
                        {
                            throw new InvalidOperationException("StockReceiptNotUpdated");
                        }
                    }

                    // Output parameter values are read after the reader is disposed, which is when
                    // ADO.NET providers fill them in.
                    _timestamp = (byte[])command.Parameters["@timestamp"].Value;
                }

                // Child saves run before the stock move and the price reset, so the canceled
                // offset rows and corrections are written before stock and prices are adjusted.
                UpdateChildren();

                // Runs on every update, whatever IsCanceled holds. The only column the update
                // writes is IsCanceled, and MarkToCancel is the path in this class that sets it.
                MoveStockQuantityFromOrderLessStockReceipt();

                // Passes the same connection manager, so the price batch runs on the connection
                // this update already holds.
                ResetPurchasingCosts(dalManager);
            }
            // Sent only after the using block ends without an exception, with the receipt's id as
            // PriId.
            var message = ServiceBusEventFactory.CreateEvent<Servicebus.Messages.StockReceiptUpdatedEvent>();
            message.PriId = StockReceiptId;
            ServiceBus.ServiceBusHelper.Publish(message);
        }

        /// <summary>
        /// Only receipts without offset rows are moved back out of stock here. Ones booked against
        /// orders return early, and any stock change for them happens elsewhere. The check throws
        /// when the free amount at this location is below the receipt quantity. Because this runs
        /// inside the Update transaction scope, that exception also rolls back the IsCanceled
        /// update. It runs before the price reset, which expects the receipt's stock to be gone,
        /// as the offset rows take it out for receipts against orders.
        /// </summary>
        private void MoveStockQuantityFromOrderLessStockReceipt()
        {
            if (OffsetDatas.Count != 0)
            {
                // is no orderless stockreceipt
                return;
            }
            var thisArticle = ArticleInfoDialogItem.GetByArticleId(ArticleId, false);
            var lacs = thisArticle.ColorSizeList.GetItem(LinkArticleColorSizeId);
            var stockLocation = lacs.StorageLocationList.GetItem(StorageLocationId);
            if (stockLocation.AmountFreeToUse < Quantity)
            {
                throw new NotCancelableException("ArticleNotFreeAvailableNow");
            }

            var getStockAreaCommand = new GetValueFromTableCommand.GetValueFromTableCommandParameter("StockRotation", "StorageAreaId", "TargetId", StockReceiptId);
            var returnList = GetValueFromTableCommand.Execute(getStockAreaCommand);
            var storageAreaId = Convert.ToInt32(returnList[0]["StorageAreaId"]);

            StockChangingCommand.Execute(StorageLocationId, storageAreaId, LinkArticleColorSizeId,
                                         PrimaryReferenceType.StockReceipt, StockReceiptId,
                                         "Cancelation: " + DeliveryReceiptNumber,
                                         Quantity.Negate(), HandleLacs);
        }

        /// <summary>
        /// Takes back the stock value this receipt added. Example: stock for the article color/size
        /// with HandleLACS 0 sums to 90 and the receipt quantity is 10, giving 100. At a price of
        /// 2.0000 and a base quantity of 1, the total value is 200.0000. Subtracting a
        /// StockValueChange of 30 leaves 170, and 170 / (100 − 10) ≈ 1.8889 is inserted as the new
        /// price. The divisor equals the original sum, which the earlier check keeps from being
        /// zero.
        /// </summary>
        private void ResetPurchasingCosts(Csla.Data.ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager)
        {
            using (var command = manager.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                // Returns early without a new price in three cases. The receipt row matches no row
                // or has a nonzero HandleLacs, which leaves @StockValueChange NULL. The row has no
                // StockValueChange. The summed stock is NULL or 0. A missing active price counts
                // as 0, and a missing base quantity counts as 1. @CurrentDateTime is today's date
                // at midnight, built from year, month and day.
                command.CommandText =
                    "\r\n-- variablen\r\n" +
                    "DECLARE @LinkArticleColorSizeId BIGINT\r\n" +
                    "DECLARE @StockValueChange DECIMAL(16,4)\r\n" +
                    "DECLARE @StockReceiptQuantity INT\r\n" +
                    "DECLARE @StockAmountTotal BIGINT\r\n" +
                    "DECLARE @CurrentStockPrice DECIMAL(16,4)\r\n" +
                    "DECLARE @QuantityPriceValue INT\r\n" +
                    "DECLARE @TotalStockValue DECIMAL(16,4)\r\n" +
                    "DECLARE @NewTotalStockValue DECIMAL(16,4)\r\n" +
                    "DECLARE @NewStockPrice DECIMAL(16,4)\r\n" +
                    "DECLARE @CurrentDateTime DATETIME\r\n" +
                    "\r\n" +
                    "-- benötigte werte aus dem WE auslesen, dabei rausgfiltern, wenn der WE Veredelt war\r\n" +
                    "SELECT \r\n" +
                    "    @LinkArticleColorSizeId = [StockReceipt].[LinkArticleColorSizeId],\r\n" +
                    "    @StockValueChange = [StockReceipt].[StockValueChange],\r\n" +
                    "    @StockReceiptQuantity = [StockReceipt].[QuantityAmount]\r\n" +
                    "FROM [StockReceipt]\r\n" +
                    "WHERE \r\n" +
                    "        [StockReceipt].[StockReceiptId] = @StockReceiptId\r\n" +
                    "    AND\r\n" +
                    "        ([StockReceipt].[HandleLacs] = 0 OR [StockReceipt].[HandleLacs] IS NULL)\r\n" +
                    "\r\n" +
                    "IF @StockValueChange IS NULL\r\n" +
                    "    RETURN -- wenn beim WE keine Lagerwertsänderung erfasst wurde, dann hie auch nciht zurückrechnen\r\n" +
                    "\r\n" +
                    "-- Lagermenge auslesen\r\n" +
                    "SELECT @StockAmountTotal = SUM([StockListView].[StockAmountTotalAmount]) FROM [StockListView] WHERE [StockListView].[LinkArticleColorSizeId] = @LinkArticleColorSizeId AND [StockListView].[HandleLACS] = 0\r\n" +
                    "IF @StockAmountTotal IS NULL OR @StockAmountTotal = 0\r\n" +
                    "    RETURN -- Wenn keine Menge da ist, dann kann das nicht berechnet werden\r\n" +
                    "    \r\n" +
                    "-- Da der WE schon storniert ist, muss die neue Menge auf die Lagermenge gerechnet werden\r\n" +
                    "SET @StockAmountTotal = @StockAmountTotal + @StockReceiptQuantity\r\n" +
                    "\r\n" +
                    "-- Aktueller LagerPreis Pro Stück in Euro auslesen\r\n" +
                    "SELECT @CurrentStockPrice = [StockPrice].[StockPrice] FROM [StockPrice] WHERE [StockPrice].[LacsId] = @LinkArticleColorSizeId AND [StockPrice].[IsActive] = 1\r\n" +
                    "IF @CurrentStockPrice IS NULL\r\n" +
                    "    SET @CurrentStockPrice = 0\r\n" +
                    "    \r\n" +
                    "-- Preiseinheit bestimmen\r\n" +
                    "SELECT @QuantityPriceValue = [Article].[BuyingPriceBaseQuantityAmount] FROM [Article] WHERE [Article].[ArticleId] = (SELECT [LinkArticleColorSize].[ArticleId] FROM [LinkArticleColorSize] WHERE [LinkArticleColorSize].[LinkArticleColorSizeId] = @LinkArticleColorSizeId)\r\n" +
                    "IF @QuantityPriceValue IS NULL\r\n" +
                    "    SET @QuantityPriceValue = 1\r\n" +
                    "\r\n" +
                    "---- Gesamtlagerwert ausrechnen\r\n" +
                    "SET @TotalStockValue = @StockAmountTotal * @CurrentStockPrice / @QuantityPriceValue\r\n" +
                    "\r\n" +
                    "-- Den neuen Lagerwert berechnen\r\n" +
                    "SET @NewTotalStockValue = @TotalStockValue - @StockValueChange\r\n" +
                    "\r\n" +
                    "-- Feuen StockPrice berechnen\r\n" +
                    "SET @NewStockPrice = @NewTotalStockValue / (@StockAmountTotal - @StockReceiptQuantity);\r\n" +
                    "\r\n" +
                    "-- DateTime bestimmen\r\n" +
                    "SELECT @CurrentDateTime = CAST(YEAR(getdate()) as varchar) + RIGHT('00'+CAST(MONTH(getdate()) as varchar), 2) + RIGHT('00'+CAST(DAY(getdate()) as varchar), 2)\r\n" +
                    "\r\n" +
                    "\r\n" +
                    "EXEC [CSLA_StockPrice_Insert]\r\n" +
                    "    @LacsId = @LinkArticleColorSizeId, -- bigint\r\n" +
                    "    @StockPrice = @NewStockPrice, -- decimal\r\n" +
                    "    @Date = @CurrentDateTime, -- datetime\r\n" +
                    "    @NewStockPriceId = 0, -- bigint\r\n" +
                    "    @NewTimestamp = NULL -- timestamp";

                // AddWithValue infers the parameter type from the long StockReceiptId, the batch's
                // only input.
                command.Parameters.AddWithValue("@StockReceiptId", StockReceiptId);

                command.ExecuteNonQuery();
            }
        }

        #endregion

        #region Children

        private void UpdateChildren()
        {
            // Saves the loaded child lists, the offset rows and the storage corrections.
            // Child_Insert and DataPortal_Update both call this only after the receipt row itself
            // is written.
            FieldManager.UpdateChildren(this);
        }
        #endregion

        #region Cancel

        /// <summary>
        /// Changes only in-memory state: the flag and each child's own MarkToCancel. Nothing is
        /// written until a fetched receipt is saved, which runs DataPortal_Update with its stock
        /// move and price reset.
        /// </summary>
        public void MarkToCancel()
        {
            IsCanceled = true;

            // Reading OffsetDatas and StorageCorrections creates empty lists when none were
            // loaded, so these loops then run zero times.
            foreach (var item in OffsetDatas)
            {
                item.MarkToCancel();
            }

            foreach (var item in StorageCorrections)
            {
                item.MarkToCancel();
            }
        }

        #endregion
    }
}
