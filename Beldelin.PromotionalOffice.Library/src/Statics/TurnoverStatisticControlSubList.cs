/*
 * A bindable list of turnover sub-items, with no behavior of its own.
 */
using System;
using System.ComponentModel;

namespace Beldelin.PromotionalOffice.Library.Statics
{
  [Serializable]
  public class TurnoverStatisticControlSubList : BindingList<TurnoverStatisticControlSubItem>
  {
  }
}
