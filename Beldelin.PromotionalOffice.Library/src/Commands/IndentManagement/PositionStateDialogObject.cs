namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement
{
  using System;
  using System.Collections.Generic;
  using Common;

  /// <summary>
  /// Data shown in the position state dialog of an indent.
  /// </summary>
  [Serializable]
  public class PositionStateDialogObject
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="PositionStateDialogObject"/> class.
    /// </summary>
    public PositionStateDialogObject()
    {
      // Created here so callers can add lines without a null check; the setter is private, so the
      // list itself is never replaced.
      Positions = new PositionStateDialogObjectPositionList();
    }

    /// <summary>
    /// Gets or sets the indent id.
    /// </summary>
    /// <value>The indent id.</value>
    public Int64 IndentId { get; set; }

    /// <summary>
    /// Gets or sets the storage location id.
    /// </summary>
    /// <value>The storage location id.</value>
    public Int32 StorageLocationId { get; set; }

    public PositionStateDialogObjectPositionList Positions
    {
      get; 
      private set;
    }    
  }

  /// <summary>
  /// A named subclass so the list can be marked serializable as its own type.
  /// </summary>
  [Serializable]
  public class PositionStateDialogObjectPositionList : List<PositionStateDialogObjectPositionItem>
  {

  }

  /// <summary>
  /// One indent line in the dialog, holding its quantities, states and add-ons.
  /// </summary>
  [Serializable]
  public class PositionStateDialogObjectPositionItem
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="PositionStateDialogObjectPositionItem"/> class.
    /// </summary>
    public PositionStateDialogObjectPositionItem()
    {
      // Created in the constructor so add-ons can be added straight away.
      this.Betterments = new PositionStateDialogObjectBettermentList();
    }

    /// <summary>
    /// Gets or sets the quantity.
    /// </summary>
    /// <value>The quantity.</value>
    public Quantity Quantity { get; set; }

    /// <summary>
    /// Gets or sets the quantity correction.
    /// </summary>
    /// <value>The quantity correction.</value>
    public Quantity QuantityCorrection {get; set;}

    /// <summary>
    /// Gets or sets quantity corrected.
    /// </summary>
    /// <value>The quantity corrected.</value>
    public Quantity QuantityCorrected {get; set;}

    /// <summary>
    /// Corrected quantity minus quantity delivered; for expense lines the delivered quantity stays
    /// null and is passed as such.
    /// </summary>
    public Quantity CustomerQuantityNotDelivered => Quantity.SaveSub(QuantityCorrected, CustomerQuantityDelivered);

    /// <summary>
    /// Gets or sets the quantity unit show.
    /// </summary>
    /// <value>The quantity unit show.</value>
    public Quantity QuantityUnitShow { get; set; }

    /// <summary>
    /// Gets or sets the customer quantity packable.
    /// </summary>
    /// <value>The customer quantity packable.</value>
    public Quantity CustomerQuantityPackable { get; set; }

    /// <summary>
    /// Gets or sets the customer quantity deliverable.
    /// </summary>
    /// <value>The customer quantity deliverable.</value>
    public Quantity CustomerQuantityDeliverable { get; set; }

    /// <summary>
    /// Gets or sets the customer quantity delivered.
    /// </summary>
    /// <value>The customer quantity delivered.</value>
    public Quantity CustomerQuantityDelivered { get; set; }

    /// <summary>
    /// Gets or sets the article quantity missing.
    /// </summary>
    /// <value>The article quantity missing.</value>
    public Quantity ArticleQuantityMissing { get; set; }

    /// <summary>
    /// Gets or sets the my article number.
    /// </summary>
    /// <value>The my article number.</value>
    public string  MyArticleNumber { get; set; }

    /// <summary>
    /// Gets or sets the article number.
    /// </summary>
    /// <value>The article number.</value>
    public string ArticleNumber { get; set; }

    /// <summary>
    /// Gets or sets the article text1.
    /// </summary>
    /// <value>The article text1.</value>
    public string ArticleText1 { get; set; }

    /// <summary>
    /// Gets or sets the color size name.
    /// </summary>
    /// <value>The color size name.</value>
    public string ColorSizeName { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [direct dispatch].
    /// </summary>
    /// <value><c>true</c> if [direct dispatch]; otherwise, <c>false</c>.</value>
    public bool DirectDispatch { get; set; }


    /// <summary>
    /// Gets or sets the early delivery date.
    /// </summary>
    /// <value>The early delivery date.</value>
    public DateTime EarlyDeliveryDate { get; set; }

    /// <summary>
    /// Gets or sets the latest delivery date.
    /// </summary>
    /// <value>The latest delivery date.</value>
    public DateTime LatestDeliveryDate { get; set; }

    /// <summary>
    /// Gets or sets the order position state name.
    /// </summary>
    /// <value>The order position state name.</value>
    public string OrderPositionStateName { get; set; }

    /// <summary>
    /// Gets or sets the delivery position state name.
    /// </summary>
    /// <value>The delivery position state name.</value>
    public string DeliveryPositionStateName { get; set; }

    /// <summary>
    /// Gets or sets the delivered position state name.
    /// </summary>
    /// <value>The delivered position state name.</value>
    public string DeliveredPositionStateName { get; set; }

    /// <summary>
    /// Gets or sets the calculated position state name.
    /// </summary>
    /// <value>The calculated position state name.</value>
    public string CalculatedPositionStateName { get; set; }

    /// <summary>
    /// Filled one entry per add-on of the line; the setter is private, so the list itself is never
    /// replaced.
    /// </summary>
    public PositionStateDialogObjectBettermentList Betterments
    {
      get; 
      private set;
    }

    /// <summary>
    /// Gets or sets the delivered position state id.
    /// </summary>
    /// <value>The delivered position state id.</value>
    public int DeliveredPositionStateId { get; set; }

    /// <summary>
    /// Gets or sets the link article color size id.
    /// </summary>
    public long LinkArticleColorSizeId { get; set; }

    /// <summary>
    /// Gets or sets the supplier name.
    /// </summary>
    public string SupplierName { get; set; }

    /// <summary>
    /// Gets or sets the supplier name affex.
    /// </summary>
    public string SupplierNameAffex { get; set; }
  }

  /// <summary>
  /// A named subclass so the list can be marked serializable as its own type.
  /// </summary>
  [Serializable]
  public class PositionStateDialogObjectBettermentList : List<PositionStateDialogObjectBettermentItem>
  {

  }

  /// <summary>
  /// One add-on of a line, with its own supplier and order states.
  /// </summary>
  [Serializable]
  public class PositionStateDialogObjectBettermentItem
  {
    /// <summary>
    /// Gets or sets the quantity.
    /// </summary>
    /// <value>The quantity.</value>
    public Quantity Quantity { get; set; }

    /// <summary>
    /// Gets or sets the article number.
    /// </summary>
    /// <value>The article number.</value>
    public string ArticleNumber { get; set; }

    /// <summary>
    /// Gets or sets my article number.
    /// </summary>
    /// <value>The my article number.</value>
    public string MyArticleNumber { get; set; }

    /// <summary>
    /// Gets or sets the article text1.
    /// </summary>
    /// <value>The article text1.</value>
    public string ArticleText1 { get; set; }

    /// <summary>
    /// Gets or sets the article description.
    /// </summary>
    /// <value>The article description.</value>
    public string ArticleDescription { get; set; }

    /// <summary>
    /// Gets or sets the supplier.
    /// </summary>
    /// <value>The supplier.</value>
    public string SupplierName { get; set; }

    /// <summary>
    /// Gets or sets the supplier name affex.
    /// </summary>
    /// <value>The supplier name affex.</value>
    public string SupplierNameAffex { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [direct dispatch].
    /// </summary>
    /// <value><c>true</c> if [direct dispatch]; otherwise, <c>false</c>.</value>
    public bool DirectDispatch { get; set; }

    /// <summary>
    /// Gets or sets the order state name.
    /// </summary>
    /// <value>The order state name.</value>
    public string OrderStateName { get; set; }


    /// <summary>
    /// Gets or sets the delivered state name.
    /// </summary>
    /// <value>The delivered state name.</value>
    public string DeliveredStateName { get; set; }


    /// <summary>
    /// Gets or sets the received state name.
    /// </summary>
    /// <value>The received state name.</value>
    public string ReceivedStateName { get; set; }

    /// <summary>
    /// Gets or sets the color size name.
    /// </summary>
    /// <value>The color size name.</value>
    public string ColorSizeName { get; set; }
  }
}
