/*
 * Books goods received against an order from the stock receipt dialog and returns the id of the
 * saved stock receipt collection. Execute runs the command through the data portal on a client,
 * and calls it directly anywhere else. DataPortal_Execute first checks that there is a quantity to
 * book and rejects the booking if the order's timestamp differs from the one the dialog carries.
 * It then builds a StockReceiptCollection header, and ProcessPosition adds one stock receipt per
 * position, with offset and storage correction items per reservation. A single Save of the
 * collection writes everything, and the new id travels back in _stockReceiptCollectionId.
 */
using System;
using System.Globalization;
using System.IO;
using Csla;
using Devart.Data.SqlServer.SqlTypes;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptDialog;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
	/// <summary>
	/// Serializable so that the data portal can carry the command there and back, along with its
	/// result field.
	/// </summary>
	[Serializable]
	internal class BookStockReceiptByStockReceiptDialogObjectCommand
		: POCommandBase<BookStockReceiptByStockReceiptDialogObjectCommand>
	{
		readonly StockReceiptDialogObject _myStockReceiptDialogObject;

		/// <summary>
		/// Set only after a successful Save, and read by Execute as its return value. A result of 0
		/// means nothing was booked.
		/// </summary>
		private long _stockReceiptCollectionId;

		/// <summary>
		/// Lädt die Order-Informationen anhand der übergebenen OrderId und legt aus den übergebenen Buchungsdaten vom WE eine neue StockReceiptCollection an
		/// </summary>
		/// <param name="myStockReceiptDialogObject">Übergabe-Objekt-Instanz für das StockReceiptDialog</param>
		private BookStockReceiptByStockReceiptDialogObjectCommand(StockReceiptDialogObject myStockReceiptDialogObject)
		{
			_myStockReceiptDialogObject = myStockReceiptDialogObject;

			// Prepares the dialog object while the command is built, before Execute may hand it to
			// the data portal.
			myStockReceiptDialogObject.OptimizeForTransfer();
		}

		/// <summary>
		/// When the data portal runs this method, CSLA runs the work inside a TransactionScope.
		/// </summary>
		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Execute()
		{

			//Wenn nichts zu buchen, kommt es direkt zurück
			decimal myMengenCheck = 0;
			foreach (StockReceiptDialogPositionItem positionItem in _myStockReceiptDialogObject.Positions)
			{
				// Null quantities are skipped instead of counted. If every position is null or
				// zero, the total is 0 and the method returns without loading the order.
				if (positionItem.QuantityToBook != null)
				{
					myMengenCheck += positionItem.QuantityToBook.Amount;
				}
			}
			if (myMengenCheck == 0)
			{
				return;
			}

			//Order laden
			var myOrder = POSwitchBase<Order>.GetByPrimaryId(_myStockReceiptDialogObject.OrderId);

			//Test auf ChangeConflicts
			SqlBinary orderTimestamp1 = new SqlBinary(myOrder.Timestamp);
			SqlBinary orderTimestamp2 = new SqlBinary(_myStockReceiptDialogObject.OrderTimestamp);

			// Compares the order's current timestamp with the one the dialog carries. A difference
			// means the order row changed in between, so the booking is refused with OrderChanged
			// and nothing is written.
			if (orderTimestamp1.CompareTo(orderTimestamp2) != 0)
			{
				throw new InvalidDataException("OrderChanged");
			}
			else
			{
				//StockreceiptCollection erstellen (Kopfdaten)
				var stockReceiptCollection = StockReceiptCollection.CreateNew();
				stockReceiptCollection.Notice = _myStockReceiptDialogObject.Notice;
				stockReceiptCollection.DeliveryReceiptNumber = _myStockReceiptDialogObject.DeliveryReceptNumber;
				stockReceiptCollection.PrimaryReferenceType = _myStockReceiptDialogObject.TargetPrimaryReferenceType;
				stockReceiptCollection.TargetId = _myStockReceiptDialogObject.TargetId;
				stockReceiptCollection.SupplierNameBackup = _myStockReceiptDialogObject.SupplierName;
				// TargetNumber is formatted with the invariant culture, so the credit number text
				// does not depend on the server's culture settings.
				stockReceiptCollection.SupplierCreditNumber = _myStockReceiptDialogObject.TargetNumber.ToString(CultureInfo.InvariantCulture);
				stockReceiptCollection.StorageLocationId = _myStockReceiptDialogObject.StorageLocationId;
				stockReceiptCollection.StorageLocationNameBackup = _myStockReceiptDialogObject.StorageLocationName;
				stockReceiptCollection.OrderId = _myStockReceiptDialogObject.OrderId;
				stockReceiptCollection.Date = _myStockReceiptDialogObject.DeliveryReceptDate;

				//StockReceipts erstellen (Positionsdaten) 
				//wird neuer StorageBereich angelegt: dieser zuerst erstellen! 
				//dann diese Id im OffsetArray speichern
				foreach (StockReceiptDialogPositionItem stockReceiptDialogPositionItem in _myStockReceiptDialogObject.Positions)
				{
					// Positions with a null or zero quantity get no stock receipt.
					if (stockReceiptDialogPositionItem.QuantityToBook != null)
					{
						if (stockReceiptDialogPositionItem.QuantityToBook.Amount != 0)
						{
							//Neues Stockreceipt füllen
							ProcessPosition(stockReceiptCollection, stockReceiptDialogPositionItem);
						}
					}
				}

				//Stockreceiptcollection speichern (StockReceipts sind enthalten)
				var savedStockreceiptCollection = stockReceiptCollection.Save();
				// Save returns the saved object, so the new id is read from that returned instance
				// and not from the local one.
				_stockReceiptCollectionId = savedStockreceiptCollection.StockReceiptCollectionId;
			}
		}

		/// <summary>
		/// Adds one stock receipt for the position, copying the header values and the position's
		/// article data. It then builds offset and storage correction items from each reservation.
		/// Missing storage areas are resolved first, because the offset items take their
		/// StorageAreaId from the area items.
		/// </summary>
		private static void ProcessPosition(StockReceiptCollection stockReceiptCollection, StockReceiptDialogPositionItem stockReceiptDialogPositionItem)
		{
			CreateMissingStorageAreas(stockReceiptDialogPositionItem, stockReceiptCollection.StorageLocationId);

			//Übergabeparameter mappen
			var stockReceipt = stockReceiptCollection.StockReceipts.AddNew();
			stockReceipt.Quantity = stockReceiptDialogPositionItem.QuantityToBook;
			stockReceipt.Notice = stockReceiptCollection.Notice;
			stockReceipt.DeliveryReceiptNumber = stockReceiptCollection.DeliveryReceiptNumber;
			stockReceipt.Date = stockReceiptCollection.Date;
			stockReceipt.ArticleId = stockReceiptDialogPositionItem.ArticleId;
			stockReceipt.CopyArticleText1 = stockReceiptDialogPositionItem.ArticleNameOrderResult;
			stockReceipt.CopyArticleText2 = stockReceiptDialogPositionItem.ArticleDescription;
			stockReceipt.SizeId = stockReceiptDialogPositionItem.SizeId;
			stockReceipt.SizeNameBackup = stockReceiptDialogPositionItem.SizeName;
			stockReceipt.ColorId = stockReceiptDialogPositionItem.ColorId;
			stockReceipt.ColorNameBackup = stockReceiptDialogPositionItem.ColorName;
			stockReceipt.TargetId = stockReceiptCollection.TargetId;
			stockReceipt.PrimaryReferenceType = stockReceiptCollection.PrimaryReferenceType;
			stockReceipt.SupplierNameBackup = stockReceiptCollection.SupplierNameBackup;
			stockReceipt.SupplierCreditNumber = stockReceiptCollection.SupplierCreditNumber;
			stockReceipt.StorageLocationId = stockReceiptCollection.StorageLocationId;
			stockReceipt.StorageLocationNameBackup = stockReceiptCollection.StorageLocationNameBackup;
			stockReceipt.HandleLacs = stockReceiptDialogPositionItem.HandleLacs;
			stockReceipt.LinkArticleColorSizeId = stockReceiptDialogPositionItem.LinkArticleColorSizeId;
			// Each reservation's target id is also collected on the collection itself, one Add per
			// reservation.
			foreach (StockReceiptDialogReservationItem stockReceiptDialogReservationItem in stockReceiptDialogPositionItem.ReservationList)
			{
				//fill collectionWideIndentIds
				stockReceiptCollection.IndentIds.Add(stockReceiptDialogReservationItem.ReservationTargetId);

				//pro reservation jedes Lagerbereich verarbeiten
				foreach (StockReceiptDialogStorageAreaItem stockReceiptDialogStorageAreaItem in stockReceiptDialogReservationItem.StorageAreas)
				{
					// Creates one offset item per storage area with a nonzero quantity, in that
					// quantity's unit. The item is added to OffsetDatas before its fields are set,
					// and the fields are set on the same reference.
					if (stockReceiptDialogStorageAreaItem.QuantityToBook != null && stockReceiptDialogStorageAreaItem.QuantityToBook.Amount != 0)
					{
						StockReceiptToOffsetItem stockReceiptToOffsetItem = StockReceiptToOffsetItem.NewObject(stockReceiptDialogStorageAreaItem.QuantityToBook.Unit);
						stockReceipt.OffsetDatas.Add(stockReceiptToOffsetItem);
						stockReceiptToOffsetItem.IndentManagerPositionDataId = stockReceiptDialogReservationItem.IndentManagerPositionDataId;
						stockReceiptToOffsetItem.IndentManagerBettermentDataId = stockReceiptDialogReservationItem.IndentManagerBettermentDataId;
						stockReceiptToOffsetItem.Quantity = stockReceiptDialogStorageAreaItem.QuantityToBook;
						stockReceiptToOffsetItem.StorageLocationId = stockReceipt.StorageLocationId;
						stockReceiptToOffsetItem.StorageAreaId = stockReceiptDialogStorageAreaItem.StorageAreaId;
						stockReceiptToOffsetItem.OrderPositionId = stockReceiptDialogPositionItem.OrderPositionId;
					}
				}

				// The correction is the booked quantity minus the open quantity. For example, 12
				// booked against 10 open gives +2, and 8 gives -2. It is attached to the offset
				// item that has the same two indent manager ids.
				if (stockReceiptDialogReservationItem.PutChangedQuantity)
				{
					// Falls mehr oder weniger eingebucht wird als ursprünglich vorhanden -> In Indentmanager durch Korrekturmenge verbuchen
					var quantityDelta = stockReceiptDialogReservationItem.QuantityToBook - stockReceiptDialogReservationItem.OpenQuantityOnReservation;

					if (quantityDelta.Amount != 0)
					{
						var offsetItem = stockReceipt.OffsetDatas.GetByIndentManagerIds(
							stockReceiptDialogReservationItem.IndentManagerPositionDataId,
							stockReceiptDialogReservationItem.IndentManagerBettermentDataId);

						offsetItem.QuantityCorrection = quantityDelta;
					}
				}

				//Wenn Quantity kommisioniert in StorageCorrection buchen
				//Storage-Löschung wurde bereits vorher gebucht

				foreach (StockReceiptDialogStorageAreaItem stockReceiptDialogStorageAreaItem in stockReceiptDialogReservationItem.StorageCorrectionStorageAreas)
				{
					if (stockReceiptDialogStorageAreaItem.QuantityToBook != null)
					{
						if (stockReceiptDialogStorageAreaItem.QuantityToBook.Amount != 0)
						{
							// The item's unit comes from the reservation's
							// StorageCorrectionQuantity, while its quantity comes from the storage
							// area item.
							StockReceiptStorageCorrectionItem stockReceiptStorageCorrectionItem = StockReceiptStorageCorrectionItem.NewObject(stockReceiptDialogReservationItem.StorageCorrectionQuantity.Unit);
							stockReceiptStorageCorrectionItem.IndentManagerPositionDataId = stockReceiptDialogReservationItem.IndentManagerPositionDataId;
							stockReceiptStorageCorrectionItem.IndentManagerBettermentDataId = stockReceiptDialogReservationItem.IndentManagerBettermentDataId;
							stockReceiptStorageCorrectionItem.Quantity = stockReceiptDialogStorageAreaItem.QuantityToBook;
							stockReceiptStorageCorrectionItem.StorageLocationId = stockReceipt.StorageLocationId;
							stockReceiptStorageCorrectionItem.StorageAreaId = stockReceiptDialogStorageAreaItem.StorageAreaId;
							stockReceiptStorageCorrectionItem.OrderPositionId = stockReceiptDialogPositionItem.OrderPositionId;

							stockReceipt.StorageCorrections.Add(stockReceiptStorageCorrectionItem);
						}
					}
				}
			}

			decimal? positionPurchasingCosts = stockReceiptDialogPositionItem.PurchasingCosts;

			// Purchasing cost data is stored on the stock receipt together with the order id, so
			// it is saved with the collection instead of being booked separately.
			if (positionPurchasingCosts != null)
			{
				stockReceipt.AddPurchasingCostsOnStockReceiptSavingData = new AddPurchasingCostsOnStockReceiptSavingData();
				stockReceipt.AddPurchasingCostsOnStockReceiptSavingData.BuyingPricePerUnit = stockReceiptDialogPositionItem.BuyingPricePerUnit;
				stockReceipt.AddPurchasingCostsOnStockReceiptSavingData.PurchasingCosts = stockReceiptDialogPositionItem.PurchasingCosts.Value;
				stockReceipt.AddPurchasingCostsOnStockReceiptSavingData.OrderId = stockReceiptCollection.OrderId;
			}
		}

		/// <summary>
		/// Gives a real id only to areas in each reservation's StorageAreas whose id is 0 or less.
		/// The id is looked up or created from the reservation's LinkArticleColorSizeId, its
		/// HandleLacs and the location. StorageCorrectionStorageAreas keep their ids as given.
		/// </summary>
		private static void CreateMissingStorageAreas(StockReceiptDialogPositionItem stockReceiptDialogPositionItem, int storageLocationId)
		{
			foreach (StockReceiptDialogReservationItem reservation in stockReceiptDialogPositionItem.ReservationList)
			{
				foreach (StockReceiptDialogStorageAreaItem storageAreaItem in reservation.StorageAreas)
				{
					if (storageAreaItem.StorageAreaId <= 0)
					{
						storageAreaItem.StorageAreaId = GetAreaOrCreateAutoAreaCommand.Execute(reservation.LinkArticleColorSizeId, reservation.HandleLacs, storageLocationId);
					}
				}
			}
		}

		public static long Execute(StockReceiptDialogObject myStockReceiptDialogObject)
		{
			var myBookStockReceiptByStockReceiptDialogObjectCommand =
				new BookStockReceiptByStockReceiptDialogObjectCommand(myStockReceiptDialogObject);

			// On the client the data portal runs DataPortal_Execute; elsewhere it is called
			// in-process on this instance.
			if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
			{
				try
				{
					// The data portal returns the executed command, which may be a different
					// instance. The variable is reassigned so that the id set during execution is
					// the one read below.
					myBookStockReceiptByStockReceiptDialogObjectCommand =
						DataPortal.Execute(myBookStockReceiptByStockReceiptDialogObjectCommand);
				}
				catch (DataPortalException ex)
				{
					// Rethrows the exception raised inside DataPortal_Execute, such as the
					// OrderChanged error, instead of the portal's wrapper.
					throw ex.BusinessException;
				}
			}
			else
			{
				myBookStockReceiptByStockReceiptDialogObjectCommand.DataPortal_Execute();
			}

			return myBookStockReceiptByStockReceiptDialogObjectCommand._stockReceiptCollectionId;
		}
	}
}
