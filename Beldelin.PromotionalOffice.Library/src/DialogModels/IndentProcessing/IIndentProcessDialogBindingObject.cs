/*
 * Contract for one row bound in an indent-processing dialog. It holds settable quantities for free
 * stock, reserved, to reserve, ordered and to order, extra reserve and order amounts, the next
 * station, dispatch flags and an order-allowed flag.
 */
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing
{
    public interface IIndentProcessDialogBindingObject
    {
        string OrderNumber { get; set; }
        string MyArticleNumber { get; set; }
        string ArticleName { get; set; }
        Quantity FreeStockQuantity { get; set; }
        Quantity QuantityReserved { get; set; }
        Quantity QuantityToReserve { get; set; }
        Quantity QuantityOrdered { get; set; }
        Quantity QuantityToOrder { get; set; }
        IndentProcessDialogObjectPositionNextStationEnum NextStationType { get; set; }
        bool IsDirectDispatch { get; set; }
        bool DeliverToNextStation { get; set; }
        /// <summary>
        /// Read-only, like the two supplier flags and IsStockArticle, so the dialog can show these
        /// values but not set them.
        /// </summary>
        PrimaryReferenceType BindingType { get; }
        bool SupplierIsProductionSupplier { get; }
        bool NextStationIsProductionSupplier { get; }
        /// <summary>
        /// Nullable, so an implementation may report no stock status at all.
        /// </summary>
        bool? IsStockArticle { get; }
        Quantity QuantityToReserveExtra { get; set; }
        Quantity QuantityToOrderExtra { get; set; }
        bool OrderAllowed { get; set; }
    }
}
