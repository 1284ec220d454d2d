/*
 * Internal list of importable data kinds. Product is value 0 and the default.
 */
namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    internal enum ImportDataTypes
    {
        Product,
        Supplier,
        Customer
    }
}
