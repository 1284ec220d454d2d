/*
 * Plain data holder pairing an article's id, name and direct-dispatch flag with several Quantity
 * values; it has no logic and checks nothing.
 */
namespace Beldelin.PromotionalOffice.Library.Models.Commands {
    using Beldelin.PromotionalOffice.Common;

    public class QuantityCheckHelper {
        public long ArticleId { get; set; }

        public Quantity Quantity { get; set; }
        public Quantity RestQuantity { get; set; }

        public Quantity MinimumPurchaseOrderQuantity { get; set; }
        public Quantity PurchaseOrderBaseQuantity { get; set; }

        public string ArticleName { get; set; }
        public bool DirectDispatch { get; set; }
    }
}
