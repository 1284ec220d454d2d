/*
 * Collects several dated items for one event cell, such as one per indent position, and reduces
 * them to a display date and a mixed-state flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement
{
  [Serializable()]
  public class StateOverViewDetailList
  {
    public List<StateOverViewDetailItem> InnerList { get; private set; }

    public StateOverViewDetailList()
    {
      InnerList = new List<StateOverViewDetailItem>();
    }

    public void Add(StateOverViewDetailItem stateOverViewDetailItem)
    {
      InnerList.Add(stateOverViewDetailItem);
    }

    public StateOverViewDetailItem GetFirstItem()
    {
      // Sorts InnerList in place by date, then returns the earliest item dated after
      // DateTime.MinValue. Items holding MinValue, which CreateIndentOverviewWithStatusCommand
      // uses for completed events, are skipped, and null is returned if none remain.
      InnerList.Sort((emp1, emp2) => emp1.MyDate.CompareTo(emp2.MyDate));
      return InnerList.FirstOrDefault(c=>c.MyDate > new DateTime(1,1,1).Date);
    }

    public override string ToString()
    {
      var firstItem = GetFirstItem();
      // When no dated item exists, the text is DateTime.MinValue formatted as a short date.
      return firstItem != null ? firstItem.MyDate.Date.ToString("d") : DateTime.MinValue.ToString("d");
    }

    /// <summary>
    /// True only when the list holds both a MinValue item and a dated one, for example one
    /// completed and one pending position; an empty list gives false.
    /// </summary>
    public bool IsPartly
    {
      get
      {
        if (InnerList == null || InnerList.Count == 0)
        {
          return false;
        }

        var hasPartly = false;
        var hasAll = false;
        foreach (var item in InnerList)
        {
          if (item.MyDate == DateTime.MinValue)
          {
            hasPartly = true;
          }
          else
          {
            hasAll = true;
          }
          if (hasPartly && hasAll)
          {
            return true;
          }
        }
        return false;
      }
    }
  }
}
