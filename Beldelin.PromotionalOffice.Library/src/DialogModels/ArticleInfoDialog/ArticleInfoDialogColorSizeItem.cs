/*
 * Holds the stock figures of one color/size variant of an article and builds its display label.
 * Its StorageLocationList owns the per-location items. Every Quantity property here re-walks that
 * list on each read and adds up the matching property of each location through Quantity.SaveSum.
 * Each location in turn sums its own storage areas, reservations and orders. Nothing is cached, so
 * the figures follow whatever the list holds when they are read.
 */
namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog
{
    using Common;
    using Module.Translator;
    using Models;
    using System;

    [Serializable]
    public class ArticleInfoDialogColorSizeItem : DisposableBusinessBase<ArticleInfoDialogColorSizeItem>
    {
        /// <summary>
        /// Names start empty so that ColorSizeName can compare against string.Empty. The location
        /// list is created here and cannot be replaced from outside, since its setter is private.
        /// </summary>
        public ArticleInfoDialogColorSizeItem()
        {
            this.ColorName = string.Empty;
            this.SizeName = string.Empty;
            this.StorageLocationList = new ArticleInfoDialogStorageLocationList();
        }

        public long LinkArticleColorSizeId { get; internal set; }

        protected override object GetIdValue()
        {
            return LinkArticleColorSizeId;
        }

        public long SizeId { get; internal set; }

        public long ColorId { get; internal set; }

        public string ColorName { get; internal set; }

        public string SizeName { get; internal set; }

        public bool Enabled { get; internal set; }

        /// <summary>
        /// Joins the parts whose id is not 1. ColorName "Red" with SizeName "XL" gives "Red / XL",
        /// and with ColorId 1 it gives just "XL". If both ids are 1, the label is the translated
        /// text for the key "keine", fetched from the translator module of the current application
        /// context.
        /// </summary>
        public string ColorSizeName
        {
            get
            {
                var colorSize = String.Empty;
                
                //Color
                if (ColorId != 1)
                    colorSize = ColorName;

                //Size
                if (SizeId != 1)
                {
                    // The separator is added only when a color part is already present, so a
                    // size-only label has no leading slash.
                    if(colorSize != string.Empty)
                        colorSize += " / ";
                    colorSize += SizeName;
                }

                //Standart - wenn Farbe und Größe ungesetzt sind
                if (colorSize == string.Empty)
                {
                    var translateService = DefaultApplicationContext.Current.GetService<ITranslatorModule>();
                    colorSize = translateService.GetLanguageString("keine");
                }     
                
                return colorSize;
            }
        }


        public ArticleInfoDialogStorageLocationList StorageLocationList { get; private set; }

        //SummedUpValues

        public Quantity TotalAmount
        {
            get
            {
                // Starting at null means an empty location list yields null, not a zero quantity.
                Quantity totalAmount = null;

                foreach (var item in this.StorageLocationList)
                {
                    totalAmount = Quantity.SaveSum(totalAmount, item.TotalAmount);
                }

                return totalAmount;
            }
        }

        public Quantity AmountInUse
        {
            get
            {
                Quantity amountInUse = null;

                foreach (var item in this.StorageLocationList)
                {
                    amountInUse = Quantity.SaveSum(amountInUse, item.AmountInUse);
                }

                return amountInUse;
            }
        }

        public Quantity ReservatedAmount
        {
            get
            {
                Quantity reservatedAmount = null;

                foreach (var item in this.StorageLocationList)
                {
                    reservatedAmount = Quantity.SaveSum(reservatedAmount, item.ReservatedAmount);
                }

                return reservatedAmount;
            }
        }

        /// <summary>
        /// Total minus reserved: 10 in stock with 3 reserved gives 7. With no reserved sum, the
        /// total is returned unchanged, and it may be null. With no total, the reserved amount is
        /// returned negated, for example -3. Each check re-reads the summing properties, so the
        /// list is walked again each time.
        /// </summary>
        public Quantity AmountFreeToUse
        {
            get
            {
                if (this.ReservatedAmount == null)
                    return TotalAmount;

                if (this.TotalAmount == null)
                    return this.ReservatedAmount.Negate();

                return this.TotalAmount - this.ReservatedAmount;
            }
        }

        public Quantity TotalQuantityInOpenPurchaseOrders
        {
            get
            {
                Quantity amount = null;

                foreach (var item in this.StorageLocationList)
                {
                    amount = Quantity.SaveSum(amount, item.TotalQuantityInOpenPurchaseOrders);
                }

                return amount;
            }
        }

        public Quantity FreeQuantityInOpenPurchaseOrders
        {
            get
            {
                Quantity amount = null;

                foreach (var item in this.StorageLocationList)
                {
                    amount = Quantity.SaveSum(amount, item.FreeQuantityInOpenPurchaseOrders);
                }

                return amount;
            }
        }
    }
}
