/*
 * Models one stock receipt booking as a CSLA editable root that owns a child list of receipt lines
 * and carries header data: supplier, storage location and the originating order. CreateFromOrder
 * builds an unsaved booking from an order, with one line per position that has an outstanding
 * amount and one offset item per reservation of that position. The overridden Save drops lines
 * without a quantity before the data portal persists the object. On insert the header row is
 * written first and its generated id and row version are read back. The lines are then saved, and
 * the orders hit by the offset items are adjusted and saved. Fetching reads the header and its
 * lines from two result sets of one command.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.DialogModels.StorageLocationSelection;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Helpers.Commands;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.Models.StockManagement.Queries;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
  [Serializable]
  public class StockReceiptCollection : BusinessBase<StockReceiptCollection>
  {
    /// <summary>
    /// Registered as a child relationship, so FieldManager.UpdateChildren in UpdateChildren saves
    /// this list together with the root.
    /// </summary>
    internal static readonly PropertyInfo<StockReceiptList> StockReceiptsProperty = RegisterProperty<StockReceiptList>(x => x.StockReceipts, RelationshipTypes.Child);
    internal static readonly PropertyInfo<long> StockReceiptCollectionIdProperty = RegisterProperty<long>(x => x.StockReceiptCollectionId);
    internal static readonly PropertyInfo<string> NoticeProperty = RegisterProperty<string>(x => x.Notice);
    internal static readonly PropertyInfo<string> DeliveryReceiptNumberProperty = RegisterProperty<string>(x => x.DeliveryReceiptNumber);
    /// <summary>
    /// The default PODate is built once, when this static field initializes, from the date at that
    /// moment.
    /// </summary>
    internal static readonly PropertyInfo<PODate> DateProperty = RegisterProperty<PODate>(x => x.Date, "Date", new PODate(DateTime.Today));
    internal static readonly PropertyInfo<PrimaryReferenceType> PrimaryReferenceTypeProperty = RegisterProperty<PrimaryReferenceType>(x => x.PrimaryReferenceType);
    internal static readonly PropertyInfo<long> TargetIdProperty = RegisterProperty<long>(x => x.TargetId);
    internal static readonly PropertyInfo<string> SupplierNameBackupProperty = RegisterProperty<string>(x => x.SupplierNameBackup);
    internal static readonly PropertyInfo<string> SupplierCreditNumberProperty = RegisterProperty<string>(x => x.SupplierCreditNumber);
    internal static readonly PropertyInfo<int> StorageLocationIdProperty = RegisterProperty<int>(x => x.StorageLocationId);
    internal static readonly PropertyInfo<string> StorageLocationNameBackupProperty = RegisterProperty<string>(x => x.StorageLocationNameBackup);
    internal static readonly PropertyInfo<long> OrderIdProperty = RegisterProperty<long>(x => x.OrderId);

    /// <summary>
    /// interne Liste der OrderPositionReservation.PrimaryId's, um diese in der 
    /// Methode OrderPosition.CheckRules() einen neuen Wert zu geben. 
    /// Die Verarbeitung ist nur in diesem Fall notwendig.
    /// </summary>
    public List<long> IndentIds
    {
      get
      {
        // Returns the live list rather than a copy, so ids added by callers are seen by
        // DataPortal_Insert, which passes each one to IndentStateCalculator after saving.
        return _indentIds;
      }
    }

    /// <summary>
    /// Details der Wareneingänge
    /// </summary>
    public StockReceiptList StockReceipts
    {
      get
      {
        // Creates an empty child list the first time the property is read on an object that has
        // none, so StockReceipts never returns null; LoadProperty does this without marking the
        // object dirty.
        if (!FieldManager.FieldExists(StockReceiptsProperty))
        {
          LoadProperty(StockReceiptsProperty, StockReceiptList.CreateNew());
        }
        return GetProperty(StockReceiptsProperty);
      }
    }

    public long StockReceiptCollectionId
    {
      get { return GetProperty(StockReceiptCollectionIdProperty); }
      set { SetProperty(StockReceiptCollectionIdProperty, value); }
    }

    public string Notice
    {
      get { return GetProperty(NoticeProperty); }
      set { SetProperty(NoticeProperty, value); }
    }

    public string DeliveryReceiptNumber
    {
      get { return GetProperty(DeliveryReceiptNumberProperty); }
      set { SetProperty(DeliveryReceiptNumberProperty, value); }
    }

    public PODate Date
    {
      get { return GetProperty(DateProperty); }
      set { SetProperty(DateProperty, value); }
    }

    public PrimaryReferenceType PrimaryReferenceType
    {
      get { return GetProperty(PrimaryReferenceTypeProperty); }
      set { SetProperty(PrimaryReferenceTypeProperty, value); }
    }

    public long TargetId
    {
      get { return GetProperty(TargetIdProperty); }
      set { SetProperty(TargetIdProperty, value); }
    }

    public string SupplierNameBackup
    {
      get { return GetProperty(SupplierNameBackupProperty); }
      set { SetProperty(SupplierNameBackupProperty, value); }
    }

    public string SupplierCreditNumber
    {
      get { return GetProperty(SupplierCreditNumberProperty); }
      set { SetProperty(SupplierCreditNumberProperty, value); }
    }

    public int StorageLocationId
    {
      get { return GetProperty(StorageLocationIdProperty); }
      set { SetProperty(StorageLocationIdProperty, value); }
    }

    public string StorageLocationNameBackup
    {
      get { return GetProperty(StorageLocationNameBackupProperty); }
      set { SetProperty(StorageLocationNameBackupProperty, value); }
    }

    public long OrderId
    {
      get { return GetProperty(OrderIdProperty); }
      set { SetProperty(OrderIdProperty, value); }
    }

    private readonly List<long> _indentIds = new List<long>();

    /// <summary>
    /// Holds the header's TIMESTAMP column value, replaced by DataPortal_Fetch and by
    /// DataPortal_Insert.
    /// </summary>
    private byte[] _timestamp = new byte[8];

    #region Database interaction

    /// <summary>
    /// Private, so instances come from CreateNew, from CreateFromOrder or from the data portal.
    /// </summary>
    private StockReceiptCollection() { }

    /// <summary>
    /// Runs one batch with two SELECTs filtered on the same id: the first result set is the header
    /// row, the second holds the receipt lines.
    /// </summary>
    private void DataPortal_Fetch(GetByIdCriteria criteria)
    {
      using (var cm = Database.GetConnectionManager())
      {
        using (var cmd = cm.CreateCommand())
        {
          cmd.CommandText = @"-- einfach nur auslesen
SELECT 
    [StockReceiptCollection].[StockReceiptCollectionId],
    [StockReceiptCollection].[Notice],
    [StockReceiptCollection].[DeliveryReceiptNummer],
    [StockReceiptCollection].[Date],
    [StockReceiptCollection].[PrimaryReferenceTypeId],
    [StockReceiptCollection].[TargetId],
    [StockReceiptCollection].[SupplierNameBackup],
    [StockReceiptCollection].[SupplierCreditNumber],
    [StockReceiptCollection].[StorageLocationId],
    [StockReceiptCollection].[StorageLocationNameBackup],
    [StockReceiptCollection].[OrderId],
    [StockReceiptCollection].[TIMESTAMP] 
FROM [StockReceiptCollection] 
WHERE [StockReceiptCollectionId] = @StockReceiptCollectionId;

SELECT 
    [StockReceipt].[StockReceiptId],
    [StockReceipt].[Quantity],
    [StockReceipt].[Notice],
    [StockReceipt].[DeliveryReceiptNummer],
    [StockReceipt].[Date],
    [StockReceipt].[ArticleId],
    [StockReceipt].[CopyArticleText1],
    [StockReceipt].[CopyArticleText2],
    [StockReceipt].[SizeId],
    [StockReceipt].[SizeNameBackup],
    [StockReceipt].[ColorId],
    [StockReceipt].[ColorNameBackup],
    [StockReceipt].[PrimaryReferenceTypeId],
    [StockReceipt].[TargetId],
    [StockReceipt].[SupplierNameBackup],
    [StockReceipt].[SupplierCreditNumber],
    [StockReceipt].[StorageLocationId],
    [StockReceipt].[StorageLocationNameBackup],
    [StockReceipt].[UpdateTime],
    [StockReceipt].[LinkArticleColorSizeId],
    [StockReceipt].[HandleLacs],
    [StockReceipt].[StockReceiptCollectionId],
    [StockReceipt].[IsCanceled],
    [StockReceipt].[StockValueChange],
    [StockReceipt].[TIMESTAMP] 
FROM [StockReceipt] 
WHERE [StockReceiptCollectionId] = @StockReceiptCollectionId;";
          cmd.CommandType = CommandType.Text;

          cmd.Parameters.Add("StockReceiptCollectionId", SqlType.BigInt).Value = criteria.PrimaryId;

          var dr = cmd.ExecuteSafeReader();

          // The reader must be on the header row before FetchObject, and FetchObject must run
          // before FetchChildren, because FetchChildren moves past the first result set.
          dr.Read();
          FetchObject(dr);
          FetchChildren(dr);
        }
      }
    }

    /// <summary>
    /// Maps columns by ordinal, so each index must match its position in the first SELECT (0 is the
    /// id, 11 the TIMESTAMP); SafeDataReader turns NULL text columns into empty strings.
    /// </summary>
    private void FetchObject(SafeDataReader dr)
    {
      LoadProperty(StockReceiptCollectionIdProperty, dr.GetInt64(0));
      LoadProperty(NoticeProperty, dr.GetString(1));
      LoadProperty(DeliveryReceiptNumberProperty, dr.GetString(2));
      LoadProperty(DateProperty, dr.GetSmartDate(3));
      // Any integer is cast to the enum; values outside its defined members load without
      // complaint.
      LoadProperty(PrimaryReferenceTypeProperty, (PrimaryReferenceType)dr.GetInt32(4));
      LoadProperty(TargetIdProperty, dr.GetInt64(5));
      LoadProperty(SupplierNameBackupProperty, dr.GetString(6));
      LoadProperty(SupplierCreditNumberProperty, dr.GetString(7));
      LoadProperty(StorageLocationIdProperty, dr.GetInt32(8));
      LoadProperty(StorageLocationNameBackupProperty, dr.GetString(9));
      LoadProperty(OrderIdProperty, dr.GetInt64(10));

      // GetValue returns the raw column object; the row version column arrives as a byte array.
      _timestamp = (byte[])dr.GetValue(11);
    }

    /// <summary>
    /// Mit einem Datareader die Children befüllen
    /// </summary>
    /// <param name="dr"></param>
    private void FetchChildren(SafeDataReader dr)
    {
      // Moves to the second result set, whose rows StockReceiptList reads one by one as receipt
      // lines.
      dr.NextResult();

      LoadProperty(StockReceiptsProperty, StockReceiptList.GetList(dr));
    }

    /// <summary>
    /// The header's output parameters give the new id and row version; the id is loaded before the
    /// children are saved, because the lines read it through
    /// StockReceiptList.StockReceiptCollectionId.
    /// </summary>
    protected override void DataPortal_Insert()
    {
      using (var cm = Database.GetConnectionManager())
      {
        using (var cmd = cm.CreateCommand())
        {
          SQLStockReceiptCollection.CreateNew.PrepareSqlCommand(cmd);

					cmd.Parameters.Add("Notice", SqlType.VarChar).Value = ReadProperty(NoticeProperty);
					// Parameter names follow the column spelling DeliveryReceiptNummer, not the
					// property name.
					cmd.Parameters.Add("DeliveryReceiptNummer", SqlType.VarChar, 25).Value = ReadProperty(DeliveryReceiptNumberProperty);
					cmd.Parameters.Add("PrimaryReferenceTypeId", SqlType.Int).Value = (int)ReadProperty(PrimaryReferenceTypeProperty);
					cmd.Parameters.Add("TargetId", SqlType.BigInt).Value = ReadProperty(TargetIdProperty);
					cmd.Parameters.Add("SupplierNameBackup", SqlType.VarChar, 80).Value = ReadProperty(SupplierNameBackupProperty);
					cmd.Parameters.Add("SupplierCreditNumber", SqlType.VarChar, 80).Value = ReadProperty(SupplierCreditNumberProperty);
					cmd.Parameters.Add("StorageLocationId", SqlType.Int).Value = ReadProperty(StorageLocationIdProperty);
					cmd.Parameters.Add("StorageLocationNameBackup", SqlType.VarChar, 80).Value = ReadProperty(StorageLocationNameBackupProperty);
					cmd.Parameters.Add("OrderId", SqlType.BigInt).Value = ReadProperty(OrderIdProperty);
					cmd.Parameters.Add("NewStockReceiptCollectionId", SqlType.BigInt).Direction = ParameterDirection.Output;
					cmd.Parameters.Add("NewTIMESTAMP", SqlType.Timestamp).Direction = ParameterDirection.Output;

					cmd.ExecuteNonQuery();

					// LoadProperty stores the generated id without running rules or marking the
					// object dirty.
					LoadProperty(StockReceiptCollectionIdProperty, cmd.Parameters["NewStockReceiptCollectionId"].Value);
					_timestamp = (byte[])cmd.Parameters["NewTIMESTAMP"].Value;
        }

        // Lines are saved first; the order adjustments then run from their offset items while the
        // connection manager is still open.
        UpdateChildren();
        UpdateAllOrderReservations();
      }

      // Kann erst nach dem Speichern geschehen.
      foreach (var indentId in _indentIds)
      {
        // Runs after the connection scope has closed, once for each entry, so an id listed twice
        // is processed twice.
        IndentStateCalculator.UpdateIndentState(indentId);
      }
    }

    /// <summary>
    /// Applies every offset item of every line to its order. The order id is looked up from
    /// OrderPosition by the item's position id, and each order is loaded only once. The position,
    /// the matching reservation and the betterments are then adjusted. Afterwards every order that
    /// was touched is checked for open quantity and saved.
    /// </summary>
    private void UpdateAllOrderReservations()
    {
      var orders = new Dictionary<long, Order>();

      Order order;
      OrderPosition orderPos;
      OrderPositionReservation reservation;

      foreach (var stockReceipt in StockReceipts)
      {
        foreach (var offsetItem in stockReceipt.OffsetDatas)
        {
          var cmdPar = new GetValueFromTableCommand.GetValueFromTableCommandParameter("OrderPosition", "OrderId", "OrderPositionId", offsetItem.OrderPositionId);
          var vals = GetValueFromTableCommand.Execute(cmdPar);
          // Uses the first returned row of the lookup; Convert.ToInt64 throws if the value cannot
          // be converted.
          var orderId = Convert.ToInt64(vals[0]["OrderId"]);

          // Two offset items on positions of the same order share one loaded Order instance, so
          // their changes add up and the order is saved once.
          if (!orders.ContainsKey(orderId))
          {
            orders.Add(orderId, Order.GetByPrimaryId(orderId));
          }

          order = orders[orderId];

          // OrderPositionId.Value throws InvalidOperationException when the item has no position
          // id.
          orderPos = order.OrderPositions.GetItem(offsetItem.OrderPositionId.Value);

          // Anzahl im Auftrag erhöhen.
          orderPos.DeliveredAmount += offsetItem.Quantity;

          // Korekturänderung berücksichtigen.
          orderPos.OrderedAmount += offsetItem.QuantityCorrection;

          // The reservation is matched by position-data id first, and by betterment-data id only
          // when that is null; an item with neither changes only the position and its betterments.
          if (offsetItem.IndentManagerPositionDataId != null)
          {
            reservation = orderPos.OrderPositionReservations.GetItemByIndentManagerPositionDataId(offsetItem.IndentManagerPositionDataId.GetValueOrDefault());

            // Anzahl im Auftrag erhöhen.
            reservation.ReceivedQuantity += offsetItem.Quantity;
						
            // Korekturänderung berücksichtigen.
            reservation.OrderedQuantityOnLoad += offsetItem.QuantityCorrection;
            reservation.OrderedQuantityMax += offsetItem.QuantityCorrection;
            reservation.OrderedQuantity += offsetItem.QuantityCorrection;
          }
          else if (offsetItem.IndentManagerBettermentDataId != null)
          {
            reservation = orderPos.OrderPositionReservations.GetItemByIndentManagerBettermentDataId(offsetItem.IndentManagerBettermentDataId.GetValueOrDefault());

            // Anzahl im Auftrag erhöhen.
            reservation.ReceivedQuantity += offsetItem.Quantity;
						  
            // Korekturänderung berücksichtigen.
            reservation.OrderedQuantityOnLoad += offsetItem.QuantityCorrection;
            reservation.OrderedQuantityMax += offsetItem.QuantityCorrection;
            reservation.OrderedQuantity += offsetItem.QuantityCorrection;
          }

          // Veredelungen aktualisieren.
          foreach (var bettermentDel in orderPos.OrderBetterments)
          {
            // Betterment deliveries grow in proportion to the received quantity: receiving 10 with
            // a RatioToPosition of 2 adds 20.
            bettermentDel.DeliveredAmount = bettermentDel.DeliveredAmount + (offsetItem.Quantity * bettermentDel.RatioToPosition);
          }

          // Re-evaluates the position's rules once per offset item, after its amounts have
          // changed.
          orderPos.CheckRules();
        }
      }

      // Sums the open quantity (ordered minus delivered) over all positions of each touched order;
      // a position for which Quantity.SaveSub returns null adds nothing.
      foreach (var ord in orders.Values)
      {
        var deliveredAmount = 0.0M;
        foreach (var pos in ord.OrderPositions)
        {
          var quantity = Quantity.SaveSub(pos.OrderedAmount, pos.DeliveredAmount);

          if (quantity != null)
          {
            deliveredAmount = deliveredAmount + quantity.Amount;
          }
        }

				// Example: two positions with ordered 10 and delivered 10 each give a sum of 0, so
				// the order is marked complete; any other sum recalculates the wish delivery date.
				if (deliveredAmount == 0)
					ord.IsComplete = true;
				else
					ord.UpdateWishDeliveryDate();

        // Each touched order is saved here, separately from this receipt's own save.
        ord.Save();
      }
    }

    /// <summary>
    /// Saves every managed child field, which here is the receipt line list.
    /// </summary>
    private void UpdateChildren()
    {
      FieldManager.UpdateChildren();
    }

		/// <summary>
		/// Builds the suggestion and saves it at once through the overridden Save, so lines with
		/// zero quantity are dropped; the saved instance returned by Save is what the caller gets.
		/// </summary>
		internal static StockReceiptCollection BookStockReceiptForDirektDispatch(Order order)
	  {
		  var obj = CreateFromOrder(order);

			obj = obj.Save();

			return obj;
	  }

    /// <summary>
    /// Wareneingang vorschlagen.
    /// </summary>
    /// <param name="order"></param>
    /// <returns></returns>
    public static StockReceiptCollection CreateFromOrder(Order order)
    {
			// Constructed directly rather than through the data portal.
			var obj = new StockReceiptCollection();
      obj.PrimaryReferenceType = order.PrimaryReferenceType;
      obj.TargetId = order.TargetId;
      obj.SupplierNameBackup = order.Address.DispatchAddress.CompanyName;
      // The invariant culture keeps the text form of the number independent of the current
      // culture.
      obj.SupplierCreditNumber = order.SupplierCreditorNumber.ToString(CultureInfo.InvariantCulture);
      obj.StorageLocationId = order.StorageLocationId;
      // When the location id is not in the selection list, the header name backup stays unset and
      // the line name backups become null.
      var storageLocation = StorageLocationSelectionList.GetList().GetItem(order.StorageLocationId);
      if (storageLocation != null)
      {
        obj.StorageLocationNameBackup = storageLocation.StorageLocationName;
      }
      obj.OrderId = order.OrderId;

      Quantity toReceipt;

      foreach (var orderPosition in order.OrderPositions)
      {
        // Outstanding amount per position, for example ordered 100 and delivered 40 gives 60. A
        // negative remainder creates no line, but a remainder of exactly 0 does, and the
        // overridden Save removes that line again.
        toReceipt = orderPosition.OrderedAmount - orderPosition.DeliveredAmount;
      
        // muss größer oder gleich null sein 
        if (toReceipt.Amount >= 0.0M)
        {
          // Position erzeugen
          var stockReceipt = obj.StockReceipts.AddNew();

          // Schrittmenge der ersten StockReceiptToOffsetItem
          stockReceipt.Quantity = toReceipt;

          // Artikel -------------
          stockReceipt.ArticleId = orderPosition.ArticleId;
          // Vorheriger Artikelname
          stockReceipt.CopyArticleText1 = orderPosition.ArticleNameOrderResult;
          // Artikelbeschreibung
          stockReceipt.CopyArticleText2 = orderPosition.ArticleDescription;
          // Artikel end ------------------

          // Zusatzartikel, FarbRingId und Farb_Größennachweis werden nicht weiter gereicht.

          // Größe --------------
          stockReceipt.SizeId = orderPosition.SizeId;
          stockReceipt.SizeNameBackup = orderPosition.SizeName;
          // Grösse end ---------------

          // Farbe --------------
          stockReceipt.ColorId = orderPosition.ColorId;
          stockReceipt.ColorNameBackup = orderPosition.ColorName;
          // Farbe end -----------------

          // Bezugsquelle und Lagerort -----------
          stockReceipt.PrimaryReferenceType = order.PrimaryReferenceType;
          stockReceipt.TargetId = order.TargetId;
          stockReceipt.SupplierNameBackup = order.Address.DispatchAddress.CompanyName;
          stockReceipt.SupplierCreditNumber = order.SupplierCreditorNumber.ToString(CultureInfo.InvariantCulture);
          stockReceipt.StorageLocationId = order.StorageLocationId;
          stockReceipt.StorageLocationNameBackup = storageLocation != null ? storageLocation.StorageLocationName : null;
          // Bezugsquelle und Lagerort  end -----------

          stockReceipt.LinkArticleColorSizeId = orderPosition.LinkArticleColorSizeId;
          stockReceipt.HandleLacs = orderPosition.HandleLacs;
          stockReceipt.OrderPositionId = orderPosition.PrimaryId;

          // Aufgrund des Neuanlage kann recht einfach das reservierte in nicht
          // reserviertes gewandelt werden, da die zugewiesene Menge bereits
          // abgezogen wurde.
          // Dabei beachten, dass es sich um ein Einkauf handelt und alle verplanten Mengen vorhanden sind.
          foreach (var offsetPosition in orderPosition.OrderPositionReservations)
          {
            // Open quantity per reservation: ordered plus extra minus received, for example 50 + 5
            // − 20 gives 35.
            toReceipt = offsetPosition.OrderedQuantity + offsetPosition.OrderedQuantityExtra - offsetPosition.ReceivedQuantity;
            // Umlagerung erzeugen und hinzufügen.
            var offset = StockReceiptToOffsetItem.NewObject(toReceipt.Unit);
            stockReceipt.OffsetDatas.Add(offset);

            // Bindung zur Feinplaung setzen
            // Der FeinPla-Positionseintrag wird in jedem Fall gebraucht.
            // Die Faktoren dazu werden in der BusinessRule ermittelt.
            offset.IndentManagerPositionDataId = offsetPosition.IndentManagerPositionDataId;
            offset.IndentManagerBettermentDataId = offsetPosition.IndentManagerBettermentDataId;
            offset.Quantity = toReceipt;
            offset.StorageLocationId = order.StorageLocationId;
            // On insert, UpdateAllOrderReservations uses this id to find the owning order and its
            // position.
            offset.OrderPositionId = orderPosition.OrderPositionId;

            // Lagerbereich muss hinzugefügt oder erstellt werden.
            var storageAreaId = GetAreaOrCreateAutoAreaCommand.Execute(orderPosition.LinkArticleColorSizeId, orderPosition.HandleLacs, order.StorageLocationId); 

            offset.StorageAreaId = storageAreaId;
          }
        }
      }

      return obj;
    }

    /// <summary>
    /// Die Wareneingänge löschen.
    /// </summary>
    /// <param name="primaryId"></param>
    public static void CancelStockReceiptCollection(long primaryId)
    {
      // Fetches all line ids of the collection and cancels each line on its own; if no rows match,
      // nothing happens.
      var vals = new GetValueFromTableCommand.GetValueFromTableCommandParameter("StockReceipt", "StockReceiptId", "StockReceiptCollectionId", primaryId);
      var ids = GetValueFromTableCommand.Execute(vals);

			long id;
      foreach (var pair in ids)
      {
        id = Convert.ToInt64(pair["StockReceiptId"]);
        StockReceipt.CancelStockReceipt(id, false);
      }

    }

    /// <summary>
    /// Geänderte Wareneingangspositionen löschen, wenn die untergeordnete Wareneingangsposition 
    /// nicht die richtige Menge enthält.
    /// </summary>
    public new StockReceiptCollection Save()
    {
      // Lines are gathered first and removed in a second loop, since removing from StockReceipts
      // while enumerating it would break the enumeration; CSLA drops a removed new line and marks
      // a removed fetched line as deleted.
      var deletes = new List<StockReceipt>();

      foreach (var sReceipt in StockReceipts)
      {
        // Quantity kann null sein, da Frachtkostenpositionen keine Menge enthalten.
        if (sReceipt.Quantity == null || sReceipt.Quantity.Amount == 0.0M)
        {
          deletes.Add(sReceipt);
        }
      }

      foreach (var delete in deletes)
      {
        StockReceipts.Remove(delete);
      }

      // The base save returns the saved instance, and callers must continue with that object.
      return base.Save();
    }

    #endregion

    /// <summary>
    /// Neue Instanz erzeugen
    /// </summary>
    /// <returns></returns>
    public static StockReceiptCollection CreateNew()
    {
      // Goes through the data portal, unlike CreateFromOrder, which constructs the object
      // directly.
      return DataPortal.Create<StockReceiptCollection>();
    }
  }
}
