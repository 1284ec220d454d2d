/*
 * Holds one event cell of the status overview: a date, a notice, whether the event is the current
 * one, an optional article number and the assignee. The implicit conversions let it stand in for a
 * DateTime, and CompareTo and Equals look only at MyDate, so sorting and equality ignore every
 * other field.
 */
using System;
using Beldelin.PromotionalOffice.Library.Models.Common;

namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement
{
  [Serializable()]
  public class StateOverViewDetailItem : IComparable
  {
    public DateTime MyDate { get; set; }
    public String Notice { get; set; }
    public bool IsCurrentEvent { get; set; }
    public string MyArticleNumber { get; set; }
    public EventAssigneeBase EventAssignee { get; set; }


    public StateOverViewDetailItem()
    {
      MyDate = DateTime.MinValue;
      Notice = string.Empty;
    }

      public StateOverViewDetailItem(DateTime dateTime, string notice, bool isCurrentEvent, EventAssigneeBase eventAssignee)
      {
          MyDate = dateTime;
          Notice = notice;
          IsCurrentEvent = isCurrentEvent;
          EventAssignee = eventAssignee;
      }

      /// <summary>
      /// Shows only the date part, formatted with the current culture's short date pattern.
      /// </summary>
      public override String ToString()
      {
          return MyDate.Date.ToString("d");
      }

    public static implicit operator StateOverViewDetailItem(DateTime date)
    {
      return new StateOverViewDetailItem { MyDate = date };
    }

    public static implicit operator StateOverViewDetailItem(String dateText)
    {
      // Convert.ToDateTime parses with the current culture; a null string gives DateTime.MinValue.
      return new StateOverViewDetailItem { MyDate = Convert.ToDateTime(dateText) };
    }

    public static implicit operator DateTime(StateOverViewDetailItem item) 
    {
      // A null item converts to DateTime.MinValue, the default constructor's date, so CompareTo
      // treats a null argument as the earliest date.
      return item == null ? new StateOverViewDetailItem().MyDate : item.MyDate;
    }

    #region IComparable Members

        public int CompareTo(Object obj)
        {
          // An argument of any other type throws InvalidCastException here.
          StateOverViewDetailItem other = (StateOverViewDetailItem)obj;
          DateTime theDate = (DateTime)this;
          DateTime otherDate = (DateTime)other;
          return theDate.CompareTo(otherDate);
        }

        #endregion


    public override bool Equals(object obj)
    {
      if (obj is StateOverViewDetailItem)
      {
        return MyDate.Equals((obj as StateOverViewDetailItem).MyDate);
      }

      return base.Equals(obj);
    }


    public override int GetHashCode()
    {
      return base.GetHashCode();
    }     
  }
}
