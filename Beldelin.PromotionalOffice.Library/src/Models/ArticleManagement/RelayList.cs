#pragma warning disable 1591
using System;
using System.Collections.Generic;
using Csla;
using System.Data.SqlClient;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
  [Serializable]
  public class RelayList : DisposableBusinessListBase<RelayList, Relay>
  {
    #region Static

    public static RelayList GetList(long linkArticleColorSizeId)
    {
      return DataPortal.Fetch<RelayList>(linkArticleColorSizeId);
    }

    /// <summary>
    /// Adds or substracts the specified value to buying or/and selling relays 
    /// </summary>
    public static void ChangePrices(long articleId, decimal changeValue, bool isPercentage, bool isSellingRelay)
    {
      DataPortal.Execute(new ChangeRelaysCommand(articleId, changeValue, isPercentage, isSellingRelay));
    }
    /// <summary>
    /// Calculates the buyingrelay with a percentage of the first buyingrelay for all articles of a specific article
    /// </summary>
    public static void CalculateBuyingRelays(long articleId, int percentage)
    {
      DataPortal.Execute(new CalculateBuyingRelaysCommand(articleId, percentage));
    }

    public static void CalculateSellingRelays(long articleId, int percentage)
    {
      CalculateSellingRelaysCommand.Execute(articleId, percentage);
    }

    #endregion

    #region Methods

    public Relay GetLowestRelay()
    {
      // Starts at int.MaxValue, so a tier at or above that amount is never picked; an empty list
      // returns Relay.Empty rather than null.
      long lowestAmount = int.MaxValue;
      Relay returnValue = Relay.Empty;
      foreach (var relay in this)
      {
        if (relay.AmountOfUnits < lowestAmount)
        {
          lowestAmount = relay.AmountOfUnits;
          returnValue = relay;
        }
      }
      return returnValue;
    }

    public void CreateNonExistingsAmounts(RelayList relayList)
    {
      foreach (var relay in relayList)
      {
        Relay relayFound = null;
        foreach (var relay2 in this)
        {
          if (relay2.AmountOfUnits == relay.AmountOfUnits)
          {
            relayFound = relay2;
            break;
          }
        }
        // Adds only thresholds missing from this list; the new tier's price is left at its
        // default.
        if (relayFound == null)
        {
          Relay newRelay = AddNew();
          newRelay.AmountOfUnits = relay.AmountOfUnits;
        }
      }
    }


    protected override object AddNewCore()
    {
      Relay newRelay = Relay.Create(isSellingRelayList);
      // The currency is copied only when the list belongs to an ArticleColorSize.
      ArticleColorSize articleColorSize = Parent as ArticleColorSize;
      if (articleColorSize != null)
      {
        newRelay.CurrencyId = articleColorSize.CurrencyId;
      }
      // A new tier goes one above the current highest threshold so thresholds stay distinct; the
      // first tier in an empty list gets 1.
      newRelay.AmountOfUnits = GetHighestAmount();
      Add(newRelay);
      return newRelay;
    }

    private long GetHighestAmount()
    {
      long amount = 0;
      if (Count == 0)
      {
        return 1;
      }
      else
      {
        foreach (var item in this)
        {
          if (item.AmountOfUnits > amount)
          {
            amount = item.AmountOfUnits;
          }
        }
        return ++amount;
      }
    }

    #endregion

    #region Factory Methods

    internal static RelayList NewRelayList()
    {
      return DataPortal.CreateChild<RelayList>();
    }

    internal static RelayList GetRelayList(SafeDataReader dr)
    {
      return DataPortal.FetchChild<RelayList>(dr);
    }

    #endregion

    #region Constructor

    private RelayList()
    {
      AllowEdit = true;
      AllowNew = true;
      AllowRemove = true;
      
    }

    #endregion

    #region Data Access

    private long lacsId;

    protected void DataPortal_Fetch(long linkArticleColorSizeId)
    {
      lacsId = linkArticleColorSizeId;
      using (var cn = DataLayer.Database.GetConnectionManager())
      {
        using (var cm = cn.CreateCommand())
        {
          SQLRelay.GetByOwner.PrepareSqlCommand(cm);
          cm.Parameters.Add("@OwnerId", SqlType.BigInt).Value = linkArticleColorSizeId;
          cm.Parameters.Add("@PrimaryReferenceTypeId", SqlType.Int).Value = (int)PrimaryReferenceType.LinkArticleColorSize;
          using (var dr = new SafeDataReader(cm.ExecuteReader()))
          {
            Fetch(dr);
          }
        }
      }
    }

    private void Child_Fetch(SafeDataReader dr)
    {
      Fetch(dr);
    }


    private void Fetch(SafeDataReader dr)
    {
      // Change events are suppressed while loading so bound views are not notified once per row.
      RaiseListChangedEvents = false;
      while (dr.Read())
      {
        Relay return_value = Relay.FetchItem(dr);
        // Column 1 is the owner (TargetId), so a list fetched as a child also knows its id.
        lacsId = dr.GetInt64(1);
        Add(return_value);
      }
      RaiseListChangedEvents = true;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Bepaalt of de quantity in de Rijenlijst aanwezig is
    /// </summary>
    /// <param name="quantity">The quantity.</param>
    public bool Contains(int quantity)
    {
      foreach (var relay in this)
      {
        if (relay.AmountOfUnits == quantity)
        {
          return true;
        }
      }
      return false;
    }


    public decimal GetPrice(decimal amountOfUnits, bool isSellingRelay)
    {
      Relay relayFound = null;
      foreach (var relay in this)
      {
        if (relay.IsSellingRelay == isSellingRelay)
        {
          if (relay.AmountOfUnits <= amountOfUnits)
          {
            // Keeps the tier with the largest threshold not above the ordered quantity; with tiers
            // 1, 100 and 500, an order of 250 gets the 100 tier.
            if (relayFound == null || relay.AmountOfUnits > relayFound.AmountOfUnits)
            {
              relayFound = relay;
            }
          }
        }
      }
      // No tier has a threshold at or below the quantity, so the smallest tier is used only when
      // the setting allows it; otherwise the price is 0.
      if (relayFound == null)
      {
        //if the amount of units is smaller than the smallest amount of units we setup, the settings usesmallestrelayifquantityhasnorelay will be used 
        //as a fallback
        POSettings settings = POSettings.GetSettingObject(false);
        bool value = settings.GetSettingBool("AutomaticSettings", "UseSmallestRelayIfQuantityHasNoRelay");

        if (value)
        {
          foreach (var relay in this)
          {
            if (relay.IsSellingRelay == isSellingRelay)
            {
              if (relayFound == null || relay.AmountOfUnits < relayFound.AmountOfUnits)
              {
                relayFound = relay;
              }
            }
          }
        }
      }
      if (relayFound == null)
      {
        return 0;
      }
      decimal returnValue = relayFound.Price;
      if (relayFound.IsCompletePrice && amountOfUnits!=0)
      {
        // A complete price is the total for the whole quantity, so it is spread over the ordered
        // units; for a price of 50 on 100 units this returns 0.5. A zero quantity skips the
        // division and returns the full price.
        returnValue /= amountOfUnits;
      }
      return returnValue;
    }

    public decimal GetPrice(long amountOfUnits, bool isSellingRelay, DateTime date)
    {
      // The list with future changes is rebuilt only when the date differs from the last call, so
      // repeated calls for one date reuse it; the cached list does not follow later edits to this
      // list.
      if (!tmpRelayListDate.Equals(date) || tmpRelayList == null)
      {
        //this caching will work because the ui refreshes the grid even if the price did not change (same value the amount of units), because the changeditems list also refreshed, so if the amount of units, the buyingrelay
        //and the sellingrelay are the same for all items in 1 grid it will be refreshed only once (but the function will be called for all items in the grid, but will think its the same date and relaylist (they are the same, until the
        //concateno next call)
        tmpRelayListDate = date;
        // This loads from the database by the id kept at fetch, so on a list that was created
        // rather than fetched the id stays 0.
        tmpRelayList = GetListWithFuture(lacsId,  tmpRelayListDate);
      }
      return tmpRelayList.GetPrice(amountOfUnits, isSellingRelay);
    }

    public static RelayList GetListWithFuture(long linkArticleColorSizeId, DateTime date)
    {
      RelayList relayList = RelayList.GetList(linkArticleColorSizeId);
      RelayFutureChangeList relayFutureChangeList = RelayFutureChangeList.GetListByLinkArticleColorSizeId(linkArticleColorSizeId);
      foreach (var relayFutureChangeItem in relayFutureChangeList)
      {
        // Only changes active on or before the given date apply; a relay id of 0 marks a newly
        // added tier, otherwise the change edits or removes an existing tier, and changes to tiers
        // no longer present are ignored.
        if (relayFutureChangeItem.DateActivate <= date)
        {
          if (relayFutureChangeItem.RelayId == 0)
          {
            relayList.Add(Relay.Create(relayFutureChangeItem));
          }
          else
          {
            Relay relay = relayList.GetItem(relayFutureChangeItem.RelayId);
            if(relay != null)
            {
              if (relayFutureChangeItem.DeletedRelay)
              {
                relayList.Remove(relay);
              }
              else
              {
                relay.UseChanges(relayFutureChangeItem);
              }
            }
          }
        }
      }
      return relayList;
    }

    private Relay GetItem(long relayId)
    {
      foreach (var relay in this)
      {
        if (relay.RelayId == relayId)
        {
          return relay;
        }
      }
      return null;
    }


    public Relay GetOrCreateRelay(int quantity)
    {
      foreach (var relay in this)
      {
        if (relay.AmountOfUnits == quantity)
        {
          return relay;
        }
      }
      // The new tier first gets the next free threshold, which is then overwritten with the
      // requested quantity.
      Relay newRelay = AddNew();
      newRelay.AmountOfUnits = quantity;
      return newRelay;
    }
    #endregion


    #region Child Only Factory

    public static RelayList Create(bool isSellingRelayList)
    {
      return DataPortal.CreateChild<RelayList>(isSellingRelayList);
    }



    #endregion

    #region Child Only Data Access

    private RelayList tmpRelayList;
    private DateTime tmpRelayListDate;
    private bool isSellingRelayList;
    protected void Child_Create(bool isSellingRelayList)
    {
      this.isSellingRelayList = isSellingRelayList;
    }

    #endregion

    public void SetOrCreateRelay(long amountOfUnits, decimal price, decimal margin)
    {
      Relay selectedRelay = null;
      foreach (Relay relay in this)
      {
        // No break here, so with duplicate thresholds the last match gets the price.
        if (relay.AmountOfUnits == amountOfUnits)
        {
          selectedRelay = relay;
        }
      }
      if (selectedRelay == null)
      {
        selectedRelay = AddNew();
        selectedRelay.AmountOfUnits = amountOfUnits;
      }
      // The stored price is the given price multiplied by the margin, so a price of 10 with a
      // margin of 1.5 gives 15.
      selectedRelay.Price = (price * margin);
    }

    /// <summary>
    /// Searches the relay collection for a relay that has a AmountOfUnits equal to the parameter value
    /// </summary>
    /// <param name="amountOfUnits">must have AmountOfUnits value equal to this parameter value</param>
    /// <returns>null if no relay conditions apply</returns>
    public Relay GetRelayByAmountOfUnits(long amountOfUnits)
    {
      foreach (Relay relay in this)
      {
        if (relay.AmountOfUnits == amountOfUnits)
        {
          return relay;
        }
      }
      return null;
    }
  }
}
