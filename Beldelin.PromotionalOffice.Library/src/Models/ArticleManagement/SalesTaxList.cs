/*
 * Holds an editable list of SalesTax children and saves them. GetList loads every row through
 * DataPortal_Fetch, while GetSalesTaxList builds a child list from a reader that a parent
 * supplies. DataPortal_Update deletes removed items first, then inserts or updates the rest on one
 * connection manager, and afterwards publishes SalesTaxListUpdatedEvent. When the
 * DisallowDuplicateShowValues setting is on, CheckListForDuplicates runs after loading, after a
 * removal and on every child change, and flags the items that share a Show value.
 */
using System;
using System.Collections.Generic;

using Csla;
using Csla.Core;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
  [Serializable]
  public class SalesTaxList
    : Beldelin.PromotionalOffice.Library.Models.Base.PromoBaseLinkList<SalesTaxList, SalesTax>
  {
    #region Databinding
    /// <summary>
    /// Re-entry guard: if setting HasDuplicates on an item raises a child change, OnChildChanged
    /// calls CheckListForDuplicates again, and this flag makes that inner call return at once.
    /// </summary>
    bool checkDuplicatesRunning = false;
    /// <summary>
    /// Set only in DataPortal_Fetch, so lists made by NewSalesTaxList or GetSalesTaxList keep false
    /// and never flag duplicates.
    /// </summary>
    bool checkDuplicatesEnabled = false;

    /// <summary>
    /// Called by data binding when it asks for a new row; the SalesTax is added to the list before
    /// it is returned.
    /// </summary>
    protected override object AddNewCore()
    {
      SalesTax item = SalesTax.NewSalesTax();
      Add(item);
      return item;
    }
    #endregion

    #region Factory Methods

    internal static SalesTaxList NewSalesTaxList()
    {
      return new SalesTaxList();
    }

    internal static SalesTaxList GetSalesTaxList(SafeDataReader dr)
    {
      return new SalesTaxList(dr);
    }

    private SalesTaxList()
    { /* Require use of factory methods */ }

    private SalesTaxList(SafeDataReader dr)
    {
      MarkAsChild();
      Fetch(dr);
    }

    #endregion

    #region Data Access

    protected void DataPortal_Fetch()
    {
      using (var manager = Beldelin.PromotionalOffice.DataLayer.Database.GetConnectionManager())
      {
        using (var command = manager.CreateCommand())
        {
          SQLSaleTax.GetList.PrepareSqlCommand(command);
          using (var dr = new SafeDataReader(command.ExecuteReader()))
            Fetch(dr);
        }
      }

      // Read after the rows are loaded, so the call below checks the complete list once.
      checkDuplicatesEnabled = Beldelin.PromotionalOffice.Library.Models.SettingsManagement.POSettings.GetSettingObject(false).GetSettingBool("DefaultValues", "DisallowDuplicateShowValues");

      CheckListForDuplicates();
    }

    protected override void DataPortal_Update()
    {
      // Binding notifications stay off while items are saved and come back on after the event is
      // published.
      RaiseListChangedEvents = false;

      using (var manager = Beldelin.PromotionalOffice.DataLayer.Database.GetConnectionManager())
      {
        foreach (var deletedItem in DeletedList)
        {
          deletedItem.DeleteSelf(manager.Connection);
        }
        // Clearing the list stops the same rows from being deleted again on the next save.
        DeletedList.Clear();

        foreach (var item in this)
        {
          if (item.IsNew)
            item.Insert(manager.Connection);
          else
            item.Update(manager.Connection);
        }
      }

      Beldelin.PromotionalOffice.ServiceBus.ServiceBusHelper.Publish(new Beldelin.PromotionalOffice.Servicebus.Messages.SalesTaxListUpdatedEvent());

      RaiseListChangedEvents = true;
    }
    #endregion

    #region Data Access Helpers

    private void Fetch(SafeDataReader dr)
    {
      // Events are off while rows are added, so bound controls are not notified once per row.
      RaiseListChangedEvents = false;
      while (dr.Read())
      {
        Add(SalesTax.GetSalesTax(dr));
      }
      RaiseListChangedEvents = true;
    }

    #endregion

    #region DataQueries

    public static SalesTaxList GetList()
    {
      return DataPortal.Fetch<SalesTaxList>();
    }

    /// <summary>
    /// Linear scan in which the first match wins; an unknown id throws rather than returning null.
    /// TryGetValue below is the non-throwing form and yields only Percent, or 0 with false when the
    /// id is absent.
    /// </summary>
    public SalesTax GetItem(long saleTaxId)
    {
      foreach (var item in this)
      {
        if (item.SaleTaxId == saleTaxId)
          return item;
      }
      throw new ArgumentOutOfRangeException("saleTaxId", "SalesTax with Id: " + saleTaxId + " not found");
    }
    public bool TryGetValue(long saleTaxId, out decimal saleTaxPercentage)
    {
      foreach (var item in this)
      {
        if (item.SaleTaxId == saleTaxId)
        {
          saleTaxPercentage = item.Percent;
          return true;
        }
      }
      saleTaxPercentage = 0;
      return false;
    }

    protected override void RemoveItem(int index)
    {
      //if tax is still used disable removing by throwing an error
      if (this[index].IsInUse == true)
      {
        throw new InvalidOperationException("SaleTaxInUse");
      }
      base.RemoveItem(index);
      // Checked again so that an item whose only duplicate was just removed loses its flag.
      CheckListForDuplicates();
    }

    #endregion

    #region Duplicact Check

    protected override void OnChildChanged(ChildChangedEventArgs e)
    {
      CheckListForDuplicates();
      base.OnChildChanged(e);
    }

    /// <summary>
    /// Counts each Show value, then flags every item whose value occurs more than once. For
    /// example, Show values A, B, A give counts A=2 and B=1, so the first and third items get
    /// HasDuplicates true and the second gets false. Keys compare case-sensitively, so A and a are
    /// not duplicates.
    /// </summary>
    private void CheckListForDuplicates()
    {
      if (checkDuplicatesRunning || !checkDuplicatesEnabled)
        return;

      checkDuplicatesRunning = true;

      Dictionary<string, int> uniqueList = new Dictionary<string, int>();
      foreach (var item in this)
      {
        if (uniqueList.ContainsKey(item.Show))
          uniqueList[item.Show]++;
        else
          uniqueList.Add(item.Show, 1);
      }

      foreach (var item in this)
      {
        item.HasDuplicates = uniqueList[item.Show] > 1;
      }

      checkDuplicatesRunning = false;
    }
    #endregion
  }
}
