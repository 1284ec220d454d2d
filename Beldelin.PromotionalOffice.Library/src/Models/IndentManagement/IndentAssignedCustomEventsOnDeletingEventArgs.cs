using System;
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    /// <summary>
    /// Event argument to cancel the Event that might remove objects of type
    /// IndentAssignedCustomEvent
    /// </summary>
    public class IndentAssignedCustomEventsOnDeletingEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the items to be removing.
        /// </summary>
        /// <value>
        /// The items to removing.
        /// </value>
        public List<IndentAssignedCustomEvent> ItemsToRemoved { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IndentAssignedCustomEventsOnDeletingEventArgs"/> is cancel.
        /// </summary>
        /// <value>
        ///   <c>true</c> if cancel; otherwise, <c>false</c>.
        /// </value>
        public bool Cancel {get; set; }
    }
}
