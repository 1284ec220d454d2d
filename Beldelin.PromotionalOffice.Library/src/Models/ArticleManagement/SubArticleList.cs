/*
 * Holds the sub-articles of a parent as a child list, built either empty or by reading every
 * remaining row of a data reader. GetNewSubArticle first tries to add the requested quantity to
 * items that already carry the same LacsId. Only when none exists does it run
 * GetSubArticleByArticleIdCommand through the data portal and append the result with the next sort
 * number. GetCalculatedRelay turns the whole list into a one-entry RelayList whose price is either
 * the selling or the buying total, each price scaled by its article's base quantity.
 */
using System;


#region << System.Data namespaces >>

using Devart.Data.SqlServer;
#endregion


namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    /// <summary>
    /// SubArticleList (editable child list).<br/>
    /// This is a generated <see cref="SubArticleList"/> business object.
    /// This class is a strongly-typed collection.
    /// </summary>
    [Serializable]
    public class SubArticleList : DisposableBusinessListBase<SubArticleList, SubArticle>
    {

        #region Factory Methods

        /// <summary>
        /// Both factories go through private constructors that call MarkAsChild, so the list is
        /// always saved through its parent.
        /// </summary>
        internal static SubArticleList NewSubArticleList()
        {
            return new SubArticleList();
        }



        /// <summary>
        /// Consumes the reader from its current position to the end, one SubArticle per row.
        /// </summary>
        internal static SubArticleList GetSubArticleList(Csla.Data.SafeDataReader dr)
        {
            return new SubArticleList(dr);
        }

        #endregion

        #region Constructor



        private SubArticleList()
        {
            // Use factory methods and do not use direct creation.
            MarkAsChild();
        }



        private SubArticleList(Csla.Data.SafeDataReader dr)
        {
            MarkAsChild();
            Fetch(dr);
        }

        #endregion

        #region Data Access

        #region Object Fetch

        /// <summary>
        /// List-changed events are switched off while rows are added so bound views are not
        /// notified once per row, and are switched back on afterwards.
        /// </summary>
        private void Fetch(Csla.Data.SafeDataReader dr)
        {
            RaiseListChangedEvents = false;
            while (dr.Read())
                Add(SubArticle.GetSubArticle(dr));
            RaiseListChangedEvents = true;
        }
        #endregion

        #endregion

        #region Public Functions
        public SubArticle GetNewSubArticle(long linkArticleColorSizeId, PromotionalOffice.Common.Language languageId, PromotionalOffice.Common.Quantity quantity)
        {
            // When a matching item exists, its quantity has already been increased here and no
            // data portal call is made.
            if(!SumQuantityIfLacsIdExits(linkArticleColorSizeId, quantity))
            {
                GetSubArticleByArticleIdCommand cmd = Csla.DataPortal.Execute(new GetSubArticleByArticleIdCommand(linkArticleColorSizeId, languageId, quantity));
                SubArticle lasArticleItem = cmd.Result;
                // The sort number is taken before Add, so with three items in the list the new one
                // gets 4.
                lasArticleItem.Sortnumber = this.Count + 1;
                this.Add(lasArticleItem);
                return lasArticleItem;
            }
            // After merging, the first item with the requested id is returned.
            foreach (SubArticle article in this)
            {
                if (article.LacsId == linkArticleColorSizeId)
                {
                    return article;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds the quantity to every item with the given id, not only the first, and returns true
        /// if at least one matched.
        /// </summary>
        protected bool SumQuantityIfLacsIdExits(long linkArticleColorSizeId, PromotionalOffice.Common.Quantity quantity)
        {
            bool sum = false;
            foreach (SubArticle article in this)
            {
                if (article.LacsId == linkArticleColorSizeId)
                {
                    article.Quantity += quantity;
                    sum = true;
                }
            }
            return sum;
        }

        /// <summary>
        /// Sums, for each item, price times quantity divided by the article's base quantity; for
        /// example price 10, quantity 200 and base 100 add 10 * 2 = 20 to the total.
        /// </summary>
        public RelayList GetCalculatedRelay(bool onlySellingRelay)
        {
            RelayList relayList = RelayList.NewRelayList();
            decimal sellingTotal = 0;
            decimal buyingTotal = 0;
            foreach(SubArticle subarticle in this)
            {
                // Each item loads its Article by LacsId, so the cost grows with the number of
                // sub-articles.
                Article a = Article.GetByLinkArticleColorSizeId(subarticle.LacsId);
                sellingTotal = sellingTotal + subarticle.SellingPrice * (subarticle.Quantity / a.SellingPriceBaseQuantity);
                buyingTotal = buyingTotal + subarticle.BuyingPrice * (subarticle.Quantity / a.BuyingPriceBaseQuantity);
            }
            // Both totals are computed but only the one chosen by onlySellingRelay is put on the
            // single relay, with AmountOfUnits 1.
            Relay r = relayList.AddNew();
            r.AmountOfUnits = 1;
            if (onlySellingRelay)
                r.Price = sellingTotal;
            else
                r.Price = buyingTotal;
            r.IsSellingRelay = onlySellingRelay;
            return relayList;
        }
        #endregion


    }
}
