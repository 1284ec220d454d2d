/*
 * A CSLA status-tracking, busy-notifying expense selection that also reports through CanAdd
 * whether adding is possible.
 */
using Csla.Core;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    public interface IPossibleExpenseSelection : ITrackStatus, INotifyBusy,
        INotifyUnhandledAsyncException
    {
        bool CanAdd { get; }
    }
}
