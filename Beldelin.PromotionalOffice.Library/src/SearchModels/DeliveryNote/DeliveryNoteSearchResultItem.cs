/*
 * Holds one read-only row of a delivery note search result. GetObject creates the item, and
 * FetchObject fills every field from the current row of a SafeDataReader by column position; after
 * that, the properties only read the fields. The delivery note number is built from prefix, number
 * and suffix, and the export date is returned as null while it is empty. GetIdValue supplies the
 * primary id as the item's identity.
 */
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models;
using Csla;
using Csla.Data;
using System;

namespace Beldelin.PromotionalOffice.Library.SearchModels.DeliveryNote
{
  /// <summary>
  /// Enthält die Erfassungsklasse
  /// DeliveryNoteSearchResultItem (read only item).
  /// </summary>
  [Serializable]
  public class DeliveryNoteSearchResultItem : DisposableReadOnlyBase<DeliveryNoteSearchResultItem>
  {
    #region Attributes

    private long _primaryId;
    private string _lieferscheinNumberPrefix = string.Empty;
    private long _lieferscheinNumber;
    private string _lieferscheinNumberSuffix = string.Empty;

    /// <summary>
    /// The today defaults are overwritten by FetchObject, which GetObject runs on every item it
    /// creates.
    /// </summary>
    private SmartDate _dateInsert = new SmartDate(DateTime.Today);
    private bool _isClosed;


    private PODate _wishDeliveryDate = new PODate(DateTime.Today);
    private int _storageLocationId;
    private string _storageLocationName = string.Empty;

    private string _packerName=string.Empty;
    private bool _hasBeenPrinted;

    private long _packingListId;

    private long _indentId;
    private long _invoiceId;
    private bool _isCanceled;

    private PrimaryReferenceType _dispatchPrimaryReferenceType;
    private string _dispatchCompanyName = string.Empty;
    private long _dispatchTargetId;

    private SmartDate _exportDate;
    private string _customerName;
    private long _debitorNumber;
    private int _dispatchCountryId;
    private long? _invoiceNumber;
    #endregion

    private DeliveryNoteSearchResultItem()
    { /* require use of factory method */ }

    #region Properties

    public long PrimaryId
    {
      get { return _primaryId; }
    }

    public string LieferscheinNumber
    {
      // The number is appended as plain digits between prefix and suffix, e.g. "LS", 4711 and "-A"
      // give "LS4711-A".
      get { return _lieferscheinNumberPrefix + _lieferscheinNumber + _lieferscheinNumberSuffix; }
    }

    public DateTime DateInsert
    {
      get { return _dateInsert.Date; }
    }

    public bool IsClosed
    {
      get { return _isClosed; }
    }


    public DateTime WishDeliveryDate
    {
      get { return _wishDeliveryDate.Date; }
    }

    public int StorageLocationId
    {
      get { return _storageLocationId; }
    }

    public string StorageLocationName
    {
      get { return _storageLocationName; }
    }

    public string PackerName
    {
      get { return _packerName; }
    }

    public bool HasBeenPrinted
    {
      get { return _hasBeenPrinted; }
    }

    public long PackingListId
    {
      get { return _packingListId; }
    }

    public long IndentId
    {
      get { return _indentId; }
    }

    public long InvoiceId
    {
      get { return _invoiceId; }
    }

    public bool IsCanceled
    {
      get { return _isCanceled; }
    }

    public PrimaryReferenceType DispatchPrimaryReferenceType
    {
      get { return _dispatchPrimaryReferenceType; }
    }

    public string DispatchCompanyName
    {
      get { return _dispatchCompanyName; }
    }

    public long DispatchTargetId
    {
      get { return _dispatchTargetId; }
    }

    public DateTime? ExportDate
    {
      get
      {
        // An empty SmartDate is returned as null instead of a date, so callers must test HasValue.
        if (_exportDate.IsEmpty) return null;
        return _exportDate.Date;
      }
    }

    public string CustomerName
    {
      get { return _customerName; }
    }

    public long DebitorNumber
    {
      get { return _debitorNumber; }
    }

    public int DispatchCountryId
    {
      get { return _dispatchCountryId; }
    }

    public long? InvoiceNumber
    {
      get { return _invoiceNumber; }
    }
    #endregion
    #region Business Methods

    /// <summary>
    /// Gives CSLA the primary id as the value that identifies this item.
    /// </summary>
    protected override object GetIdValue()
    {
      return _primaryId;
    }

    /// <summary>
    /// Reads columns 0 to 22 strictly by position, so the select list of the search query must keep
    /// this order and these types; a shifted or retyped column gives wrong values or a cast error.
    /// </summary>
    private void FetchObject(SafeDataReader dr)
    {
      _primaryId = dr.GetInt64(0);

      _lieferscheinNumberPrefix = dr.GetString(1);
      _lieferscheinNumber = dr.GetInt64(2);
      _lieferscheinNumberSuffix = dr.GetString(3);

      _dateInsert = dr.GetSmartDate(4);

      _isClosed = dr.GetBoolean(5);

      _wishDeliveryDate = dr.GetPODate(6);

      _storageLocationId = dr.GetInt32(7);
      _storageLocationName = dr.GetString(8);

      _hasBeenPrinted = dr.GetBoolean(9);
      _indentId = dr.GetInt64(10);

      _invoiceId = dr.GetInt64(11);

      _packerName = dr.GetString(12);
      _packingListId = dr.GetInt64(13);

      _isCanceled = dr.GetBoolean(14);

      _dispatchCompanyName = dr.GetString(15);
      // Cast from the stored integer; a number with no matching member still passes through as an
      // unnamed enum value.
      _dispatchPrimaryReferenceType = (PrimaryReferenceType)dr.GetInt32(16);
      _dispatchTargetId = dr.GetInt64(17);

      // The true flag turns a null column into an empty SmartDate, which ExportDate then returns
      // as null.
      _exportDate = dr.GetSmartDate(18, true);

      _customerName = dr.GetString(19);
      _debitorNumber = dr.GetInt64(20);
      _dispatchCountryId = dr.GetInt32(21);
      // The cast unboxes the value, so the column must hold a 64-bit integer; a null from the
      // reader gives a null InvoiceNumber.
      _invoiceNumber = (long?)dr.GetValue(22);
    }

    /// <summary>
    /// This is the only way to build an item, and the reader must already be on a row, as it is
    /// inside the Read loop of the list.
    /// </summary>
    internal static DeliveryNoteSearchResultItem GetObject(SafeDataReader rd)
    {
      var retval = new DeliveryNoteSearchResultItem();
      retval.FetchObject(rd);
      return retval;
    }

    #endregion
  }
}
