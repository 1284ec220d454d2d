using System;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models;

namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog {
    /// <summary>
    /// Stell die Infos über Aufträge bereit, auf denen 
    /// ein Artikel/FarbeGoessenverbindung vorkommt.
    /// </summary>
    [Serializable]
    public class ArticleInfoDialogAdditionalInfoIndentItem : DisposableBusinessBase<ArticleInfoDialogAdditionalInfoIndentItem> {

        /// <summary>
        /// Prefix and suffix start empty, so a number set on its own formats as just the digits.
        /// </summary>
        public ArticleInfoDialogAdditionalInfoIndentItem() {
            IndentNumberPrefix = string.Empty;
            IndentNumberSuffix = string.Empty;
        }

        /// <summary>
        /// Auftrags-ID
        /// </summary>
        public long IndentId { get; internal set; }

        internal string IndentNumberPrefix { get; set; }

        internal long IndentNumber { get; set; }

        internal string IndentNumberSuffix { get; set; }

        /// <summary>
        /// Gibt die Auftragsmenge zurück.
        /// </summary>
        public Quantity IndentQuantity { get; internal set; }

        /// <summary>
        /// Gibt die aktuell zu bestellende Menge für diesen Auftrag zurück.
        /// </summary>
        public Quantity Quantity {
            // Open quantity is ordered minus delivered, e.g. 100 ordered and 30 delivered gives
            // 70. Both quantities must be set before this is read.
            get { return IndentQuantity - QuantityDeliveredToCustomer; }
        }

        /// <summary>
        /// Gibt die Nummer des Auftrages (Prefix Number Suffix) zusammengesetzt zurück.
        /// </summary>
        public string IndentNumberFull {
            // Joined with no separator, e.g. "A", 1234, "-X" gives "A1234-X".
            get { return string.Format("{0}{1}{2}", IndentNumberPrefix, IndentNumber, IndentNumberSuffix); }
        }

        /// <summary>
        /// Gibt die ausgelieferte Menge an den Kunden zurück.
        /// (muss abhängig des Auftragsstatus gesetzt werden)
        /// </summary>
        public Quantity QuantityDeliveredToCustomer { get; set; }

        /// <summary>
        /// Gibt die - bis dann ausgelieferte - Menge zurück.
        /// </summary>
        public Quantity QuantityStillAtSupplier { get; set; }

        public string CustomerName { get; set; }

    }
}
