/*
 * Holds advanced order criteria; the constructor defaults to hiding orders at production suppliers
 * and sets both text properties to empty strings, while IndentCategorieId stays null until set.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Order
{
    [System.Serializable]
    public class OrderAdvancedSearchOption
    {
        public OrderAdvancedSearchOption()
        {
            ShowOrdersAtProductionSuppliers = ShowOrdersAtProductionSuppliersEnum.HideOrdersAtProductionSuppliers;
            ArticleOrderNumber = string.Empty;
            ArticleText = string.Empty;
        }

        public string ArticleText { get; set; }
        public string ArticleOrderNumber { get; set; }
        public ShowOrdersAtProductionSuppliersEnum ShowOrdersAtProductionSuppliers { get; set; }
        public long? IndentCategorieId { get; set; }
    }
}
