/*
 * Declares actions a caller triggers for a customer given by id. These cover creating or listing
 * tenders and indents, listing invoices, and showing the customer, its events and event history.
 * The list calls also take the customer's name, and ShowCustomer takes a handler for the dialog
 * closing.
 */
using System;

namespace Beldelin.PromotionalOffice.Module.CustomerInfo
{
    public interface IClientAction
    {
        void CreateAndShowTenderForCustomer(long customerId);
        void ShowTendersForCustomer(long customerId, string customerName);
        void CreateAndShowIndentForCustomer(long customerId);
        void ShowIndentsForCustomer(long customerId, string customerName);
        void ShowInvoicesForCustomer(long customerId, string customerName);
        void ShowCustomerEvents(long customerId);
        void ShowCustomer(long customerId, EventHandler<EventArgs> dialogClosed);
        void ShowCustomerEventHistory(long customerId);
    }
}
