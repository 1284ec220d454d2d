/*
 * Serializable options for supplier conversion that add nothing to the person converter options.
 */
namespace Beldelin.PromotionalOffice.Module.Report{

    [System.Serializable]
    public class SupplierConverterOptions : PersonConverterOptions
    {
        public SupplierConverterOptions()
            : base()
        {

        }
    }
}
