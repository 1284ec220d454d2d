/*
 * Represents one booking of a credit-note quantity onto a storage location and area, as a CSLA
 * child object. Items are either created in memory with a new id and quantity, or fetched from a
 * reader row. On insert, the owning credit note position and credit note are passed in and supply
 * the position, article and handle ids and the document number. Insert writes the row, adds the
 * quantity to the linked invoice position's credited quantity, then books the stock change.
 * MarkForCanceling turns a stored item into a negated new item, so the next save writes a
 * reversing booking.
 */
#region

using System;
using System.Data;
using System.Globalization;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;

#endregion

namespace Beldelin.PromotionalOffice.Library.Models.GutschriftManagement
{
    [Serializable]
    public class CreditNoteStorageCorrectionItem : DisposableBusinessBase<CreditNoteStorageCorrectionItem>
    {
        #region Business Methods

        private static readonly PropertyInfo<Guid> CreditNoteStorageCorrectionIdProperty = RegisterProperty<Guid>(p => p.CreditNoteStorageCorrectionId);
        public Guid CreditNoteStorageCorrectionId
        {
            get { return GetProperty(CreditNoteStorageCorrectionIdProperty); }
            set { SetProperty(CreditNoteStorageCorrectionIdProperty, value); }
        }

        private static readonly PropertyInfo<int> StorageLocationIdProperty = RegisterProperty<int>(p => p.StorageLocationId);
        public int StorageLocationId
        {
            get { return GetProperty(StorageLocationIdProperty); }
            set { SetProperty(StorageLocationIdProperty, value); }
        }

        private static readonly PropertyInfo<int> StorageAreaIdProperty = RegisterProperty<int>(p => p.StorageAreaId);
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

        /// <summary>
        /// CreditNotePositionId, LinkArticleColorSizeId and HandleLacs are filled only by
        /// Child_Fetch. Child_Insert writes the matching values of the passed position item, so
        /// setting these properties on a new item does not change what is stored.
        /// </summary>
        private static readonly PropertyInfo<Guid> CreditNotePositionIdProperty = RegisterProperty<Guid>(p => p.CreditNotePositionId);
        public Guid CreditNotePositionId
        {
            get { return GetProperty(CreditNotePositionIdProperty); }
            set { SetProperty(CreditNotePositionIdProperty, value); }
        }

        private static readonly PropertyInfo<long> LinkArticleColorSizeIdProperty = RegisterProperty<long>(p => p.LinkArticleColorSizeId);
        public long LinkArticleColorSizeId
        {
            get { return GetProperty(LinkArticleColorSizeIdProperty); }
            set { SetProperty(LinkArticleColorSizeIdProperty, value); }
        }

        private static readonly PropertyInfo<long> HandleLacsProperty = RegisterProperty<long>(p => p.HandleLacs);
        public long HandleLacs
        {
            get { return GetProperty(HandleLacsProperty); }
            set { SetProperty(HandleLacsProperty, value); }
        }

        /// <summary>
        /// Loaded only from column 8 on fetch and never written here, so on a newly created item it
        /// stays at its default.
        /// </summary>
        private static readonly PropertyInfo<SmartDate> UpdateTimeProperty = RegisterProperty<SmartDate>(p => p.UpdateTime);
        public SmartDate UpdateTime
        {
            get { return GetProperty(UpdateTimeProperty); }
            set { SetProperty(UpdateTimeProperty, value); }
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Private, so instances are made only through the data portal factories below.
        /// </summary>
        private CreditNoteStorageCorrectionItem() { }

        /// <summary>
        ///     Factory method. Creates a new <see cref="CreditNoteStorageCorrectionItem" /> child object.
        /// </summary>
        public static CreditNoteStorageCorrectionItem Create(int storageLocationId, int storageAreaId, Quantity assignedQuantity)
        {
            // The data portal passes these three arguments to Child_Create; as a child, the item
            // is saved only through its parent.
            return DataPortal.CreateChild<CreditNoteStorageCorrectionItem>(storageLocationId, storageAreaId, assignedQuantity);
        }

        /// <summary>
        ///     Factory method. Loads a <see cref="CreditNoteStorageCorrectionItem" /> object from the data reader.
        /// </summary>
        public static CreditNoteStorageCorrectionItem Fetch(SafeDataReader dr)
        {
            return DataPortal.FetchChild<CreditNoteStorageCorrectionItem>(dr);
        }

        #endregion

        #region DataAccess

        /// <summary>
        /// LoadProperty sets the values without running rules or marking the object dirty. The id
        /// is made here rather than by the database, so it is known before the insert.
        /// </summary>
        private void Child_Create(int storageLocationId, int storageAreaId, Quantity assignedQuantity)
        {
            LoadProperty(CreditNoteStorageCorrectionIdProperty, Guid.NewGuid());
            LoadProperty(StorageLocationIdProperty, storageLocationId);
            LoadProperty(StorageAreaIdProperty, storageAreaId);
            LoadProperty(QuantityProperty, assignedQuantity);
        }

        /// <summary>
        ///     Loads a <see cref="CreditNoteStorageCorrectionItem" /> object from the database.
        /// </summary>
        /// <param name="dr"></param>
        private void Child_Fetch(SafeDataReader dr)
        {
            // Reads by ordinal, so the feeding query must return its columns in exactly this
            // order; the quantity is built from columns 6 and 7.
            LoadProperty(CreditNoteStorageCorrectionIdProperty, dr.GetGuid(0));
            LoadProperty(CreditNotePositionIdProperty, dr.GetGuid(1));
            LoadProperty(LinkArticleColorSizeIdProperty, dr.GetInt64(2));
            LoadProperty(HandleLacsProperty, dr.GetInt64(3));
            LoadProperty(StorageLocationIdProperty, dr.GetInt32(4));
            LoadProperty(StorageAreaIdProperty, dr.GetInt32(5));
            LoadProperty(QuantityProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, 6, 7));
            LoadProperty(UpdateTimeProperty, dr.GetSmartDate(8));
        }

        /// <summary>
        ///     Inserts a new <see cref="CreditNoteStorageCorrectionItem" /> object in the database.
        /// </summary>
        private void Child_Insert(CreditNotePositionItem creditNotePositionItem, CreditNote creditNote)
        {
            // The stock change below runs before this using block ends, so both the insert and the
            // stock booking happen while ctx is held.
            using (ConnectionManager<SqlConnection> ctx = Database.GetConnectionManager())
            {
                using (SqlCommand cmd = ctx.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    // One batch inserts the correction row, then looks up the invoice position of
                    // the credit note position. If there is one, it adds @QuantityAmount to
                    // QuantityOnCreditNotesAmount and overwrites QuantityOnCreditNotesUnit, so a
                    // negative quantity from MarkForCanceling lowers the credited amount again.
                    cmd.CommandText = "\r\nINSERT INTO [dbo].[CreditNoteStorageCorrection]\r\n           ([CreditNoteStorageCorrectionId]\r\n           ,[CreditNotePositionId]\r\n           ,[LinkArticleColorSizeId]\r\n           ,[HandleLacs]\r\n           ,[StorageLocationId]\r\n           ,[StorageAreaId]\r\n           ,[QuantityAmount]\r\n           ,[QuantityUnit])\r\n     VALUES\r\n           (@CreditNoteStorageCorrectionId\r\n           ,@CreditNotePositionId\r\n           ,@LinkArticleColorSizeId\r\n           ,@HandleLacs\r\n           ,@StorageLocationId\r\n           ,@StorageAreaId\r\n           ,@QuantityAmount\r\n           ,@QuantityUnit)\r\n\r\n-- Rückliefermenge in Rechnung eintragen\r\nDECLARE @InvoicePositionId BIGINT\r\nSELECT @InvoicePositionId = [CreditNotePosition].[InvoicePositionId] FROM [CreditNotePosition] WHERE [CreditNotePosition].[CreditNotePositionId] = @CreditNotePositionId\r\n\r\nIF @InvoicePositionId IS NOT NULL\r\n    UPDATE [InvoicePosition] SET [QuantityOnCreditNotesAmount] = [QuantityOnCreditNotesAmount] + @QuantityAmount, [QuantityOnCreditNotesUnit] = @QuantityUnit WHERE [InvoicePosition].[InvoicePositionId] = @InvoicePositionId";

                    cmd.Parameters.Add("CreditNoteStorageCorrectionId", SqlType.UniqueIdentifier).Value = ReadProperty(CreditNoteStorageCorrectionIdProperty);
                    // These three values come from the parent position item, not from this
                    // object's own properties.
                    cmd.Parameters.Add("CreditNotePositionId", SqlType.UniqueIdentifier).Value = creditNotePositionItem.CreditNotePositionId;
                    cmd.Parameters.Add("LinkArticleColorSizeId", SqlType.BigInt).Value = creditNotePositionItem.LinkArticleColorSizeId;
                    cmd.Parameters.Add("HandleLacs", SqlType.BigInt).Value = creditNotePositionItem.HandleLacs;
                    cmd.Parameters.Add("StorageLocationId", SqlType.Int).Value = ReadProperty(StorageLocationIdProperty);
                    cmd.Parameters.Add("StorageAreaId", SqlType.Int).Value = ReadProperty(StorageAreaIdProperty);
                    // BypassPropertyChecks lets the Quantity getter be read without authorization
                    // checks. The SQL uses @QuantityAmount and @QuantityUnit and no other line
                    // adds them, so this call with the Quantity prefix must supply both.
                    using (BypassPropertyChecks)
                        QuantitySqlConverter.FillCommand(cmd, "Quantity", Quantity);

                    cmd.ExecuteNonQuery();
                }

                // Books the same signed quantity into stock for this location, area and article,
                // referencing the credit note id and its number. The number is formatted with the
                // invariant culture, so the text does not depend on the thread culture. This runs
                // after ExecuteNonQuery, so an insert that throws stops before any stock change.
                StockChangingCommand.Execute(StorageLocationId, StorageAreaId, creditNotePositionItem.LinkArticleColorSizeId, PrimaryReferenceType.Gutschrift,
                    creditNote.CreditNoteId, creditNote.CreditNoteNumber.ToString(CultureInfo.InvariantCulture),
                    Quantity, creditNotePositionItem.HandleLacs);
            }
        }

        #endregion

        /// <summary>
        /// Turns a stored booking into its reversal. Negating the quantity (5 becomes -5) and
        /// issuing a new id makes the next save insert a second row instead of updating the first,
        /// and Child_Insert then passes -5 to the invoice update and the stock command. It uses the
        /// public setters, so property rules and dirty tracking apply.
        /// </summary>
        public void MarkForCanceling()
        {
            // Menge drehen
            Quantity *= -1;
            // neue Guid
            CreditNoteStorageCorrectionId = Guid.NewGuid();
            // als neu markieren zum speichern
            MarkNew();
        }
    }
}
