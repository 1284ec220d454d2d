/*
 * Processing kinds: Empty (value 0), Order and DeliveryNote.
 */
namespace Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing
{
    public enum IndentProcessingType
    {
        Empty,
        Order,
        DeliveryNote
    }
}
