using System;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models;

namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog {
    /// <summary>
    /// Stellt Daten über einen Artikel bereit.
    /// </summary>
    [Serializable]
    public class ArticleInfoDialogAdditionalInfoItem : DisposableBusinessBase<ArticleInfoDialogAdditionalInfoItem> {

        /// <summary>
        /// Strings start empty and the indent list is created here, so IndentItems is never null.
        /// </summary>
        public ArticleInfoDialogAdditionalInfoItem() {
            ColorName = string.Empty;
            SizeName = string.Empty;
            IndentItems = new ArticleInfoDialogAdditionalInfoIndentList();
        }

        /// <summary>
        /// ID der LinkArticleColorSize.
        /// </summary>
        public long LinkArticleColorSizeId { get; internal set; }

        /// <summary>
        /// Name der Farbe für die LinkArticleColorSize.
        /// </summary>
        public string ColorName { get; internal set; }

        /// <summary>
        /// Name der Grösse für die LinkArticleColorSize.
        /// </summary>
        public string SizeName { get; internal set; }

        /// <summary>
        /// Gesamtmenge im Lager.
        /// </summary>
        public Quantity StockAmountTotal { get; internal set; }

        /// <summary>
        /// Aufträge auf denen der Artikel mit der LinkArticleColorSize vorkommt.
        /// </summary>
        public ArticleInfoDialogAdditionalInfoIndentList IndentItems { get; private set; }

        /// <summary>
        /// Anzahl verkauft dieses Jahr.
        /// </summary>
        public long SoldThisYear {
            get; 
            internal set;
        }

        /// <summary>
        /// Anzahl verkauft vorheriges Jahr.
        /// </summary>
        public long SoldLastYear {
            get;
            internal set;
        }


        /// <summary>
        /// Gibt die Summe der aktuell zu bestellenden Mengen 
        /// aller Aufträge zurück, auf denen diese ArtikelFarbeGrössenverbindung
        /// vorkommt.
        /// </summary>
        public Quantity TatalQuantityInIndents {
            get {
                // Starts at null, so an item without indents yields null, not zero. SaveSum
                // combines the open quantities of all indents.
                Quantity sum = null;
                foreach (var item in IndentItems)
                    sum = Quantity.SaveSum(sum, item.Quantity);
                return sum;
            }
        }

        /// <summary>
        /// Gibt die Differenz zwischen Gesamtmenge im Lager und 
        /// der Gesamtzahl die auf Aufträgen vorkommt zurück.
        /// </summary>
        public Quantity DiffenceStockAmountTotalTatalQuantityInIndents {
            get {
                // Stock plus supplier quantity, minus open indent quantity, e.g. 50 + 20 - 45
                // gives 25.
                return Quantity.SaveSub(StockAmountTotalWithAmountDeliveredToSupplier,TatalQuantityInIndents);
            }
        }

        /// <summary>
        /// Gibt die Gesamtmenge der ausgelieferten Artikel für die 
        /// jeweiligen Aufträge zurück, auf denen diese ArtikelFarbeGrössenverbindung
        /// vorkommt.
        /// </summary>
        public Quantity TotalQuantityDeliveredToCustomer {
            get {
                // Same null-start summing, here over delivered quantities.
                Quantity sum = null;
                foreach (var item in IndentItems)
                    sum = Quantity.SaveSum(sum, item.QuantityDeliveredToCustomer);
                return sum;
            }
        }

        /// <summary>
        /// Gibt die Gesamtmenge zurück, die noch an den oder die Lieferanten ausgeliefert in der Zukunft wird.
        /// </summary>
        public Quantity TotalQuantityDeliveredToSupplier {
            get {
                // Same null-start summing, here over quantities still at the supplier.
                Quantity sum = null;
                foreach (var item in IndentItems)
                    sum = Quantity.SaveSum(sum, item.QuantityStillAtSupplier);
                return sum;
            }
        }

        /// <summary>
        /// Gibt die Gesamtmenge im Lager zurück (abzüglich verkaufter aber noch nicht beim Lieferant abgeholter Artikel)
        /// </summary>
        public Quantity StockAmountTotalWithAmountDeliveredToSupplier {
            get {
                // Adds the supplier quantity to stock. Either side may be null, which is left to
                // SaveSum.
                return Quantity.SaveSum(StockAmountTotal, TotalQuantityDeliveredToSupplier);
            }
        }

        /// <summary>
        /// Farbe-ID
        /// </summary>
        public long ColorId {
            get;
            internal set;
        }

        /// <summary>
        /// Grösse-ID
        /// </summary>
        public long SizeId {
            get;
            internal set;
        }

        public Quantity MinimumAmount {
            get;
            set;
        }
    }
}
