/*
 * Describes one candidate expense line for a delivery note. Article identity is read-only, while
 * Quantity, MaximumQuantity and the AddNow selection flag can be set.
 */
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    public interface IDeliveryNotePossibleExpenseItem
    {
        string ColorSizeName { get; }
        string ArticleName { get; }
        string ArticleDescription { get; }
        Quantity MaximumQuantity { get; set; }
        string MyArticleNumber { get; }
        string ArticleNumber { get; }
        bool AddNow { get; set; }
        Quantity Quantity { get; set; }
    }
}
