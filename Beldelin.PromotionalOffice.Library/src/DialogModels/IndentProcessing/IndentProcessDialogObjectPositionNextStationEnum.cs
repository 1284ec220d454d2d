/*
 * Where a position goes next: customer, supplier or stock.
 */
namespace Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing
{
    public enum IndentProcessDialogObjectPositionNextStationEnum
    {
        Customer,
        Supplier,
        Stock

    }
}
