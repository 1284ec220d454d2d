using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.InvoiceManagement
{
    /// <summary>
    /// Liste von Zahlungen
    /// </summary>
    [Serializable]
    public class PaymentBookingCollection : List<PaymentBookingItem>
    {
        /// <summary>
        /// The result must be used; after a remote call the returned list is the one that carries
        /// the filled-in results.
        /// </summary>
        public PaymentBookingCollection Execute()
        {
            return BookPaymentCollectionCommand.Execute(this);
        }

        public void Execute(EventHandler<Csla.DataPortalResult<BookPaymentCollectionCommand>> callback)
        {
            BookPaymentCollectionCommand.Execute(this, callback);
        }


        /// <summary>
        /// Defaults to true, so a single upload counts as the last list.
        /// </summary>
        bool _isLastList = true;
        /// <summary>
        /// Property for marking the last list of the uploaded list
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is last list; otherwise, <c>false</c>.
        /// </value>
        public bool IsLastList
        {
            get => _isLastList;
            set => _isLastList = value;
        }
    }
}
