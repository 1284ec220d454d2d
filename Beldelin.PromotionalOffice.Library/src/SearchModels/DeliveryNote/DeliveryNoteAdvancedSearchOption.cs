/*
 * Holds the advanced delivery note search option, which the constructor sets to hide delivery
 * notes at production suppliers.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.SearchModels.DeliveryNote
{
    [Serializable]
    public class DeliveryNoteAdvancedSearchOption
    {
        public DeliveryNoteAdvancedSearchOption()
        {
            ShowDeliveryNotesAtProductionSuppliers = ShowDeliveryNotesAtProductionSuppliersEnum.HideDeliveryNotesAtProductionSuppliers;
        }

        public ShowDeliveryNotesAtProductionSuppliersEnum ShowDeliveryNotesAtProductionSuppliers { get; set; }
    }
}
