/*
 * Carries the tender events about to be deleted, and a Cancel flag a handler can set to stop the
 * deletion.
 */
using System;
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
    public class TenderAssignedCustomEventsOnDeletingEventArgs : EventArgs
    {
        /// <summary>
        /// Stays null unless the raiser assigns it.
        /// </summary>
        public List<TenderAssignedCustomEvent> ItemsToRemoved { get; set; }

        public bool Cancel { get; set; }

        public TenderAssignedCustomEventsOnDeletingEventArgs()
        {
        }
    }

    
}
