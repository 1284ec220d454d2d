/*
 * Carries an int PriRefType, which ToString prints under the label Id. For example, PriRefType 3
 * gives "CatalogListUpdatedEvent: Id=3".
 */
using System;

namespace Beldelin.PromotionalOffice.Servicebus.Messages
{
    [Serializable]
    public class CatalogListUpdatedEvent : CrudEvent
    {
        public int PriRefType { get; set; }

        public override string ToString()
        {
            return $"CatalogListUpdatedEvent: Id={PriRefType}";
        }
    }
}
