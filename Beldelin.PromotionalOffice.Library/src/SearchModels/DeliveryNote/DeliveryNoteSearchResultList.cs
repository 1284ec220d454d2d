/*
 * Builds read-only lists of delivery note search results. Search first asks
 * DeliveryNoteSearchCommand for id ranges. It then runs one search per range by writing that range
 * into the argument, and appends each partial list to a list created empty through the data
 * portal. Two filters split an existing result by whether the dispatch target is one of the given
 * suppliers, and MarkAsExported passes export markers on to MarkAsExportedCommand.
 */
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.Models.Views;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Beldelin.PromotionalOffice.Library.SearchModels.DeliveryNote
{
  /// <summary>
  /// Enthält die Erfassungsklasse
  /// DeliveryNoteSearchResultList (read only list).
  /// </summary>
  [Serializable]
  public class DeliveryNoteSearchResultList : DisposableReadOnlyListBase<DeliveryNoteSearchResultList, DeliveryNoteSearchResultItem>
  {
    #region Business Methods

    private DeliveryNoteSearchResultList()
    { /* require use of factory method */ }

    internal static DeliveryNoteSearchResultList CreateFromSearch(SqlCommand cm)
    {
      DeliveryNoteSearchResultList retval = new DeliveryNoteSearchResultList();
      retval.IsReadOnly = false;
      retval.RaiseListChangedEvents = false;
      using (var dr = new Csla.Data.SafeDataReader(cm.ExecuteReader()))
      {
        while (dr.Read())
        {
          retval.Add(DeliveryNoteSearchResultItem.GetObject(dr));

        }
      }

      retval.RaiseListChangedEvents = true;
      retval.IsReadOnly = true;
      return retval;
    }

    public static DeliveryNoteSearchResultList Search(DeliveryNoteSearchArgument myArgument)
    {
    // Each pair gives a start id as Key and an end id as Value; an empty sequence leaves the
    // result empty.
    var idPairs=DeliveryNoteSearchCommand.ExecuteIdSearch(myArgument);
    var result = CreateEmptyList();
      DeliveryNoteSearchResultList miniList;
    foreach (var idPair in idPairs)
    {
      // The range is written into the shared argument, so it is reset to null after each chunk; if
      // Execute throws, the argument keeps the last range.
      myArgument.StartId = idPair.Key;
      myArgument.EndId = idPair.Value;
      
      miniList = DeliveryNoteSearchCommand.Execute(myArgument);
      result.AddPartialList(miniList);

      myArgument.StartId = null;
      myArgument.EndId = null;
    }

      return result;
    }

    private static DeliveryNoteSearchResultList CreateEmptyList()
    {
      // Goes through the data portal, which runs the empty DataPortal_Create below locally, so the
      // list starts with no items.
      return DataPortal.Create<DeliveryNoteSearchResultList>();
    }

    [RunLocal]
    protected void DataPortal_Create(object criteria)
    {
    }

    /// <summary>
    /// Lifts the read-only lock only for the AddRange, so items from earlier chunks stay in place
    /// and the list is read-only again afterwards.
    /// </summary>
    private void AddPartialList(DeliveryNoteSearchResultList partialResult)
    {
        this.IsReadOnly = false;
        this.RaiseListChangedEvents = false;
        this.AddRange(partialResult);
        this.RaiseListChangedEvents = true;
        this.IsReadOnly = true;

    }

    /// <summary>
    /// Creates a new list only with items, which has the given Supplier as dispatchtarget
    /// </summary>
    internal static DeliveryNoteSearchResultList CreateFilteredListWithOnlySupplier(DeliveryNoteSearchResultList searchResult, List<long> supplierIds)
    {
      var retval = new DeliveryNoteSearchResultList();
      retval.IsReadOnly = false;
      retval.RaiseListChangedEvents = false;
      foreach (DeliveryNoteSearchResultItem item in searchResult)
      {
        // Keeps an item only when both tests hold, and the other filter keeps exactly the rest.
        // For the same supplier ids, each item therefore lands in exactly one of the two lists,
        // and an empty id list makes this one empty.
        if (item.DispatchPrimaryReferenceType == PrimaryReferenceType.Supplier && supplierIds.Contains(item.DispatchTargetId))
          retval.Add(item);
      }
      retval.RaiseListChangedEvents = true;
      retval.IsReadOnly = true;
      return retval;
    }

    /// <summary>
    /// Creates a new list only with items, which dont have the given suppliers as dispatchtarget
    /// </summary>
    internal static DeliveryNoteSearchResultList CreateFilteredListWithoutSupplier(DeliveryNoteSearchResultList searchResult, List<long> supplierIds)
    {
      DeliveryNoteSearchResultList retval = new DeliveryNoteSearchResultList();
      retval.IsReadOnly = false;
      retval.RaiseListChangedEvents = false;
      foreach (DeliveryNoteSearchResultItem item in searchResult)
      {
        if (item.DispatchPrimaryReferenceType != PrimaryReferenceType.Supplier || !supplierIds.Contains(item.DispatchTargetId))
          retval.Add(item);
      }
      retval.RaiseListChangedEvents = true;
      retval.IsReadOnly = true;
      return retval;
    }

    public static void MarkAsExported(List<ExportedMarkerItem> exportedMarkerList)
    {
      MarkAsExportedCommand.Execute(exportedMarkerList);
    }
    #endregion
  }
}
