/*
 * Books goods received from a supplier when there is no order to book against. The public Execute
 * runs the command through the CSLA data portal on a client, and calls it directly anywhere else.
 * DataPortal_Execute first totals the quantities of all dialog positions. It then inserts one
 * stock receipt collection header and reads back its new id. For each position with a nonzero
 * quantity, it first creates any new storage areas and then books one stock receipt by stored
 * procedure. CreateStorageAreas writes the new storage area ids back into the dialog items, and
 * BookStockReceipts reads them afterwards, so that order of calls must hold.
 */
using System;
using System.Collections;
using System.Data;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Devart.Data.SqlServer.SqlTypes;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptWithoutOrderDialog;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement.Queries;
using SQLParams = Beldelin.PromotionalOffice.Library.Helpers.SQLParams;
using StringHelper = Beldelin.PromotionalOffice.Library.Helpers.StringHelper;
using ServiceBusEventFactory = Beldelin.PromotionalOffice.Library.Helpers.ServiceBusEventFactory;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
	/// <summary>
	/// Serializable so that the data portal can carry the command, with the dialog object inside
	/// it, between client and server.
	/// </summary>
	[System.Serializable]
	internal class BookStockReceiptByBookStockReceiptWithoutOrderDialogObjectCommand
		: POCommandBase<
			BookStockReceiptByBookStockReceiptWithoutOrderDialogObjectCommand>
	{
		/// <summary>
		/// Set at construction. Its storage area items are also changed during execution, when
		/// newly created areas get their ids.
		/// </summary>
		private readonly BookStockReceiptWithoutOrderDialogObject
			_dialogObject;

		/// <summary>
		/// Id of the header row inserted at the start of DataPortal_Execute. It stays 0 when there
		/// is nothing to book.
		/// </summary>
		private long _stockReceiptCollectionId;


		private BookStockReceiptByBookStockReceiptWithoutOrderDialogObjectCommand(
			BookStockReceiptWithoutOrderDialogObject dialogObject)
		{
			_dialogObject = dialogObject;
		}


		/// <summary>
		/// When the data portal runs this method, CSLA wraps it in a TransactionScope, so the
		/// header insert and the position bookings belong to one transaction.
		/// </summary>
		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Execute()
		{
			//Wenn nichts zu buchen, kommt es direkt zurück
			Quantity myQuantityCheck = null;
			// Adds with the Quantity + operator and starts from the first position's quantity
			// instead of a zero value, so no unit has to be chosen beforehand.
			foreach (BookStockReceiptWithoutOrderDialogPositionItem positionItem
				in _dialogObject.Positions)
			{
				if (myQuantityCheck == null)
				{
					myQuantityCheck = positionItem.QuantityToBook;
				}
				else
				{
					myQuantityCheck += positionItem.QuantityToBook;
				}
			}
			// With no positions the total stays null. A zero total also ends here before any row
			// is written, for example positions of 5 and -5.
			if ((myQuantityCheck == null) || (myQuantityCheck.Amount == 0))
			{
				return;
			}

			// This connection manager stays open across the header insert and every
			// ProcessPosition call below. The inner GetConnectionManager calls are made while it
			// is still open.
			using (ConnectionManager<SqlConnection> connMgr = Database.GetConnectionManager())
			{
				//Zuerst den StockReceiptCollection einfügen
				using (SqlCommand cmd = connMgr.CreateCommand())
				{
					SQLStockReceiptCollection.CreateNew.PrepareSqlCommand(cmd);
					cmd.Parameters.AddWithValue(
						SQLParams.CreateParamString(
							TableEnums.CSLA_StockReceiptCollection_InsertParameter
								.Notice), _dialogObject.Notice);
					cmd.Parameters.AddWithValue(
						SQLParams.CreateParamString(
							TableEnums.CSLA_StockReceiptCollection_InsertParameter
								.DeliveryReceiptNummer), _dialogObject.DeliveryReceptNumber);
					cmd.Parameters.AddWithValue(
						SQLParams.CreateParamString(
							TableEnums.CSLA_StockReceiptCollection_InsertParameter
								.PrimaryReferenceTypeId), 3);
					cmd.Parameters.AddWithValue(
						SQLParams.CreateParamString(
							TableEnums.CSLA_StockReceiptCollection_InsertParameter
								.TargetId), _dialogObject.SupplierId);
					cmd.Parameters.AddWithValue(
						SQLParams.CreateParamString(
							TableEnums.CSLA_StockReceiptCollection_InsertParameter
								.SupplierNameBackup), _dialogObject.SupplierName);
					cmd.Parameters.AddWithValue(
						SQLParams.CreateParamString(
							TableEnums.CSLA_StockReceiptCollection_InsertParameter
								.SupplierCreditNumber), _dialogObject.SupplierCreditNumber);
					cmd.Parameters.AddWithValue(
						SQLParams.CreateParamString(
							TableEnums.CSLA_StockReceiptCollection_InsertParameter
								.StorageLocationId), _dialogObject.StorageLocationId);
					cmd.Parameters.AddWithValue(
						SQLParams.CreateParamString(
							TableEnums.CSLA_StockReceiptCollection_InsertParameter
								.StorageLocationNameBackup), _dialogObject.StorageLocationName);
					// This booking has no order reference, so the OrderId parameter is passed as
					// 0.
					cmd.Parameters.AddWithValue(
						SQLParams.CreateParamString(
							TableEnums.CSLA_StockReceiptCollection_InsertParameter
								.OrderId), 0);
					// Output only. The field's current value, 0 on a new command, merely seeds the
					// parameter.
					cmd.Parameters.AddWithValue(
						SQLParams.CreateParamString(
							TableEnums.CSLA_StockReceiptCollection_InsertParameter
								.NewStockReceiptCollectionId), _stockReceiptCollectionId)
					.Direction = ParameterDirection.Output;

					// Eight bytes is the size of a SQL Server rowversion. The parameter is typed
					// as Timestamp below so the provider binds it that way.
					byte[] value = new byte[8];
					cmd.Parameters.AddWithValue(
							SQLParams.CreateParamString(
								TableEnums.CSLA_StockReceiptCollection_InsertParameter
									.NewTIMESTAMP), value)
						.Direction = ParameterDirection.Output;
					cmd.Parameters[
							SQLParams.CreateParamString(
								TableEnums.CSLA_StockReceiptCollection_InsertParameter
									.NewTIMESTAMP)]
						.SqlType = SqlType.Timestamp;

					cmd.ExecuteNonQuery();

					// Output values are only filled in after ExecuteNonQuery. The cast expects the
					// procedure to return a bigint.
					_stockReceiptCollectionId =
						(long)
						cmd.Parameters[
								SQLParams.CreateParamString(
									TableEnums
										.CSLA_StockReceiptCollection_InsertParameter
										.NewStockReceiptCollectionId)]
							.Value;
				}

				//Dann die StockReceipt einfügen
				foreach (BookStockReceiptWithoutOrderDialogPositionItem positionItem
					in _dialogObject.Positions)
				{
					// Filters per position, skipping positions with a zero quantity. The early
					// return above only looked at the total.
					if (positionItem.QuantityToBook.Amount != 0)
					{
						ProcessPosition(positionItem, _stockReceiptCollectionId);
					}
				}
			}
		}


		/// <summary>
		/// Storage areas must be created first. BookStockReceipts passes StorageAreaId, which stays
		/// 0 or negative for new areas until CreateStorageAreas replaces it.
		/// </summary>
		private void ProcessPosition(
			BookStockReceiptWithoutOrderDialogPositionItem positionItem,
			long stockReceiptCollectionId)
		{
			CreateStorageAreas(positionItem);
			BookStockReceipts(positionItem, stockReceiptCollectionId);
		}


		/// <summary>
		/// Books one position as a single stock receipt against its LacsId and passes its storage
		/// area split as three parallel strings. It then publishes a creation event with the new
		/// receipt id and finally records purchasing costs if the position has any.
		/// </summary>
		private void BookStockReceipts(
			BookStockReceiptWithoutOrderDialogPositionItem positionItem,
			long stockReceiptCollectionId)
		{
			//Lagerbereiche auf arrays mappen
			ArrayList amountArray = new ArrayList();
			ArrayList unitArray = new ArrayList();
			ArrayList storageareaArray = new ArrayList();
			foreach (BookStockReceiptWithoutOrderDialogStorageAreaItem storageAreaItem
				in positionItem.StorageAreaList)
			{
				// Only positive amounts are passed on, and entry i of each of the three lists
				// belongs to the same area. For example, area 4 with 10 and area 7 with 0 give a
				// single entry, for area 4.
				if (storageAreaItem.QuantityToBook.Amount > 0)
				{
					amountArray.Add(storageAreaItem.QuantityToBook.Amount);
					unitArray.Add(storageAreaItem.QuantityToBook.Unit.Name);
					storageareaArray.Add(storageAreaItem.StorageAreaId);
				}
			}

			//Semikolonseparierte strings aus den arrays erstellen
			string myAmountArray = StringHelper.CreateFromArray(amountArray);
			string myUnitArray = StringHelper.CreateFromArray(unitArray);
			string myStorageAreaArray = StringHelper.CreateFromArray(storageareaArray);
			long stockReceiptId;
			using (ConnectionManager<SqlConnection> connMgr = Database.GetConnectionManager())
			{
				using (SqlCommand cmd = connMgr.CreateCommand())
				{
					SQLStockReceipt.BookByArticle.PrepareSqlCommand(cmd);
					cmd.Parameters.AddWithValue(
							SQLParams.CreateParamString(
								TableEnums
									.CSLA_StockReceipt_BookByLinkArticleColorSizeIdParameter
									.LinkArticleColorSizeId
							), positionItem.LacsId
						);
					cmd.Parameters.AddWithValue(
							SQLParams.CreateParamString(
								TableEnums
									.CSLA_StockReceipt_BookByLinkArticleColorSizeIdParameter
									.TargetId
							), _dialogObject.SupplierId
						);
					cmd.Parameters.AddWithValue(
							SQLParams.CreateParamString(
								TableEnums
									.CSLA_StockReceipt_BookByLinkArticleColorSizeIdParameter
									.PrimaryReferenceTypeId
							), 3
						);
					cmd.Parameters.AddWithValue(
							SQLParams.CreateParamString(
								TableEnums
									.CSLA_StockReceipt_BookByLinkArticleColorSizeIdParameter
									.StorageLocationId
							), _dialogObject.StorageLocationId
						);
					// These two parameters are named by literal instead of through SQLParams, and
					// their VarChar type is set explicitly.
					cmd.Parameters.Add(
						"QuantityAmountArray", SqlType.VarChar).Value = myAmountArray;
					cmd.Parameters.Add(
						"QuantityUnitArray", SqlType.VarChar).Value = myUnitArray;
					cmd.Parameters.AddWithValue(
							SQLParams.CreateParamString(
								TableEnums
									.CSLA_StockReceipt_BookByLinkArticleColorSizeIdParameter
									.StorageAreaIdArray
							), myStorageAreaArray
						);
					cmd.Parameters.AddWithValue(
							SQLParams.CreateParamString(
								TableEnums
									.CSLA_StockReceipt_BookByLinkArticleColorSizeIdParameter
									.DeliveryReceiptNummer
							), _dialogObject.DeliveryReceptNumber
						);
					cmd.Parameters.AddWithValue(
							SQLParams.CreateParamString(
								TableEnums
									.CSLA_StockReceipt_BookByLinkArticleColorSizeIdParameter
									.Notice
							), _dialogObject.Notice
						);
					cmd.Parameters.AddWithValue(
							SQLParams.CreateParamString(
								TableEnums
									.CSLA_StockReceipt_BookByLinkArticleColorSizeIdParameter
									.HandleLacs
							), 0);
					cmd.Parameters.AddWithValue(
							SQLParams.CreateParamString(
								TableEnums
									.CSLA_StockReceipt_BookByLinkArticleColorSizeIdParameter
									.StockReceiptCollectionId)
						, stockReceiptCollectionId);
					// Output that receives the id of the new stock receipt. The event and the
					// purchasing costs below both use this id.
					cmd.Parameters.Add(
							"StockReceiptId", SqlType.BigInt
						)
						.Direction =
						ParameterDirection.Output;
					try
					{
						cmd.ExecuteNonQuery();
					}
					catch (SqlException ex)
					{
						// An error whose message mentions CopyArticleText1 becomes an
						// InvalidOperationException carrying a message key for the client. Every
						// other SQL error is rethrown unchanged.
						if (ex.Message.Contains("CopyArticleText1"))
						{
							throw new InvalidOperationException(
								"ArticleTextNotFoundInCompanyLanguage");
						}
						throw;
					}

					stockReceiptId = (long)cmd.Parameters["StockReceiptId"]
						.Value;
				}

				//Stockreceipt-Event fire and forget
				var stockReceiptCreatedEvent = ServiceBusEventFactory.CreateEvent<Servicebus.Messages.StockReceiptCreatedEvent>();
				// The event carries only the new stock receipt id. It is published after the
				// command has executed, and nothing waits for a result.
				stockReceiptCreatedEvent.PriId = stockReceiptId;
				ServiceBus.ServiceBusHelper.Publish(stockReceiptCreatedEvent);
			}

			//EK Preis/Kosten ggf setzen
			decimal? positionPurchasingCosts = positionItem.PurchasingCosts;

			// Costs are added only when the position has purchasing costs. The whole position
			// quantity is passed, not just the positive storage area amounts.
			if (positionPurchasingCosts != null)
			{
				AddPurchasingCostsToStockReceiptCommand.ExecuteForSupplier(
					positionItem.LacsId, positionItem.QuantityToBook
					, positionItem.BuyingPricePerUnit,
					positionItem.PurchasingCosts.Value, _dialogObject.SupplierId, stockReceiptId);
			}
		}


		/// <summary>
		/// Inserts each storage area item whose id is 0 or less under the dialog's storage
		/// location, then stores the id returned by the procedure on the item. Items are created
		/// whatever their quantity, including zero.
		/// </summary>
		private void CreateStorageAreas(
			BookStockReceiptWithoutOrderDialogPositionItem positionItem)
		{
			foreach (BookStockReceiptWithoutOrderDialogStorageAreaItem storageAreaItem
				in positionItem.StorageAreaList)
			{
				if (storageAreaItem.StorageAreaId <= 0)
				{
					using (
						ConnectionManager<SqlConnection> connMgr =
							Database.GetConnectionManager())
					{
						using (SqlCommand cmd = connMgr.CreateCommand())
						{
							cmd.CommandType = CommandType.StoredProcedure;
							cmd.CommandText =
								TableEnums.StoredProcedures.CSLA_StorageArea_Insert.ToString();
							cmd.Parameters.AddWithValue(
									SQLParams.CreateParamString(
										TableEnums.CSLA_StorageArea_InsertParameter
											.StorageLocationId
									), _dialogObject.StorageLocationId
								);
							cmd.Parameters.AddWithValue(
									SQLParams.CreateParamString(
										TableEnums.CSLA_StorageArea_InsertParameter
											.Name
									), storageAreaItem.StorageAreaName
								);
							cmd.Parameters.AddWithValue(
									SQLParams.CreateParamString(
										TableEnums.CSLA_StorageArea_InsertParameter
											.Notice), storageAreaItem.Notice
								);
							//INSERT
							using (SafeDataReader sdr = new SafeDataReader(cmd.ExecuteReader()))
							{
								// Takes the StorageAreaId column of the first result row as the
								// new id.
								sdr.Read();
								storageAreaItem.StorageAreaId =
									sdr.GetInt32(
										TableEnums.StockColumns.StorageAreaId.ToString());
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Methode zur Buchung von Wareneingängen für Lieferanten ohne Bestellbezug
		/// Es wird für jede Zeile ein Wareneingang gegen LaCS-Id gebucht
		/// </summary>
		/// <param name="dialogObject"></param>
		public static void Execute(BookStockReceiptWithoutOrderDialogObject dialogObject)
		{
			// Runs before the command is built, so the dialog object is already prepared when the
			// data portal carries it.
			dialogObject.OptimizeForTransfer();
			BookStockReceiptByBookStockReceiptWithoutOrderDialogObjectCommand command = new BookStockReceiptByBookStockReceiptWithoutOrderDialogObjectCommand(dialogObject);

			// On the client the data portal runs DataPortal_Execute; elsewhere it is called
			// in-process. The returned command is ignored because this booking yields no result.
			if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
			{
				try
				{
					DataPortal.Execute(command);
				}
				catch (DataPortalException ex)
				{
					// Rethrows the exception raised inside DataPortal_Execute instead of the
					// portal's wrapper, so callers see, for example, the
					// ArticleTextNotFoundInCompanyLanguage exception itself.
					throw ex.BusinessException;
				}
			}
			else
			{
				command.DataPortal_Execute();
			}
		}
	}
}
