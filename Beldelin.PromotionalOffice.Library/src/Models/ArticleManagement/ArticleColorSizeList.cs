/*
 * Editable child collection of an article's color/size combinations, together with the buying and
 * selling relays attached to each. It is created or fetched through the CSLA child data portal
 * using private criteria that carry the owner type and, for a fetch, an open reader. The fetch
 * reads two consecutive result sets, the combinations first and then relays that are routed to
 * their combination by link id. A list-wide currency id is pushed to every item when set, and new
 * buying relays or combinations also take it. Removal is guarded so one specific combination
 * cannot be deleted.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    using Csla;
    using Csla.Data;
    using Beldelin.PromotionalOffice.Common;

    [Serializable]
    public class ArticleColorSizeList : BusinessBindingListBase<ArticleColorSizeList, ArticleColorSize>
    {
        #region Field Declaration

        private PrimaryReferenceType ownerType = PrimaryReferenceType.Article;
        /// <summary>
        /// Currency applied to new combinations and new buying relays; it starts at 2 until a
        /// caller sets CurrencyId.
        /// </summary>
        private long currencyId = 2;
        #endregion

        #region Properties

        public PrimaryReferenceType OwnerType { get { return this.ownerType; } set { this.ownerType = value; } }
        /// <summary>
        /// Backs AddNew(): creates a fresh child through its factory and adds it, so it is parented
        /// to this list.
        /// </summary>
        protected override object AddNewCore()
        {
            ArticleColorSize newItem = ArticleColorSize.Create();
            this.Add(newItem);
            return newItem;
        }

        public Article Article
        {
            get
            {
                return this.Parent as Article;
            }
        }

        /// <summary>
        /// Setting this overwrites the currency on each existing item as well, not just on items
        /// added later.
        /// </summary>
        public long CurrencyId
        {
            get { return currencyId; }
            set
            {
                currencyId = value;
                foreach (var item in this)
                {
                    item.SetCurrencyId(value);
                }
            }
        }
        #endregion

        #region Criteria

        [Serializable]
        private class CreateArticleColorSizeListCriteria : CriteriaBase<CreateArticleColorSizeListCriteria>
        {
            private readonly PrimaryReferenceType _primaryReferenceType;

            private CreateArticleColorSizeListCriteria() { }

            public CreateArticleColorSizeListCriteria(PrimaryReferenceType primaryReferenceType)
            {
                _primaryReferenceType = primaryReferenceType;
            }

            public PrimaryReferenceType PrimaryReferenceType { get { return _primaryReferenceType; } }
        }

        /// <summary>
        /// Carries an open reader instead of plain values, so the fetch consumes whatever result
        /// sets the caller's command has left.
        /// </summary>
        [Serializable]
        private class FetchArticleColorSizeListCriteria
        {
            private readonly SafeDataReader _safeDataReader;
            private readonly PrimaryReferenceType _primaryReferenceType;

            private FetchArticleColorSizeListCriteria() { }

            public FetchArticleColorSizeListCriteria(SafeDataReader safeDataReader, PrimaryReferenceType primaryReferenceType)
            {
                _safeDataReader = safeDataReader;
                _primaryReferenceType = primaryReferenceType;
            }
            
            public SafeDataReader SafeDataReader { get { return _safeDataReader; } }
            public PrimaryReferenceType PrimaryReferenceType { get { return _primaryReferenceType; } }
        }

        #endregion

        #region Child Factory Methods

        private void Child_Create(CreateArticleColorSizeListCriteria criteria)
        {
            this.OwnerType = criteria.PrimaryReferenceType;
        }

        internal static ArticleColorSizeList NewArticleColorSizeList(PrimaryReferenceType ownerType)
        {
            return DataPortal.CreateChild<ArticleColorSizeList>(new CreateArticleColorSizeListCriteria(ownerType));
        }

        internal static ArticleColorSizeList GetArticleColorSizeList(SafeDataReader dr, PrimaryReferenceType ownerType)
        {
            return DataPortal.FetchChild<ArticleColorSizeList>(new FetchArticleColorSizeListCriteria(dr, ownerType));
        }
        #endregion Factory Methods

        #region Constructors

        private ArticleColorSizeList()
        {
        }
        #endregion Constructors
        #region Data Access

        /// <summary>
        /// Expects two result sets in order: combination rows, then relay rows that each include a
        /// TargetId column. Events stay off for the whole load so binding sees one consistent list.
        /// </summary>
        private void Child_Fetch(FetchArticleColorSizeListCriteria critieria)
        {
            this.RaiseListChangedEvents = false;
            this.ownerType = critieria.PrimaryReferenceType;
            while (critieria.SafeDataReader.Read())
            {
                this.Add(ArticleColorSize.FetchItem(critieria.SafeDataReader));
            }
            // Advances to the relay result set; all combinations must already be in the list
            // before relays can be matched to them.
            critieria.SafeDataReader.NextResult();
            while (critieria.SafeDataReader.Read())
            {
                var relay = Relay.FetchItem(critieria.SafeDataReader);
                var targetId = critieria.SafeDataReader.GetInt64("TargetId");
                this.AddRelayToItem(relay, targetId);
            }
            this.RaiseListChangedEvents = true;

        }

        /// <summary>
        /// Attaches the relay to the first combination whose link id equals targetId, choosing the
        /// selling or buying collection by the relay's flag; if none matches, the relay is dropped
        /// silently. Events on the target collection are switched off around the Add so the load
        /// does not mark it as a user change.
        /// </summary>
        private void AddRelayToItem(Relay relay, long targetId)
        {
            foreach (var item in this)
            {
                if (item.LinkArticleColorSizeId == targetId)
                {
                    if (relay.IsSellingRelay)
                    {
                        item.SellingRelays.RaiseListChangedEvents = false;
                        item.SellingRelays.Add(relay);
                        item.SellingRelays.RaiseListChangedEvents = true;
                    }
                    else
                    {
                        item.BuyingRelays.RaiseListChangedEvents = false;
                        item.BuyingRelays.Add(relay);
                        item.BuyingRelays.RaiseListChangedEvents = true;
                    }
                    return;
                }
            }
        }
        #endregion Data Access

        /// <summary>
        /// Refuses a second entry for the same color and size pair, then adds through AddNew and
        /// stamps the list's currency onto the new item.
        /// </summary>
        internal ArticleColorSize AddNewArticleColorSize(long colorId, long sizeId)
        {
            if (GetItem(sizeId, colorId) != null)
            {
                throw new InvalidOperationException("DuplicateArticleColorSize");
            }
            var newColorSize = AddNew();
            newColorSize.ColorId = colorId;
            newColorSize.SizeId = sizeId;
            newColorSize.CurrencyId = this.currencyId;
            return newColorSize;
            
        }
        /// <summary>
        /// Any removal goes through here, including Remove and ClearItems; the combination whose
        /// color id and size id are both 1 raises an exception instead of being removed.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            var item = this[index];
            if (item.ColorId == 1 && item.SizeId == 1)
            {
                throw new InvalidOperationException("CannotDeleteArticleColorSizeCombination");
            }
            base.RemoveItem(index);
        }

        /// <summary>
        /// Copies the items first because removing while enumerating the live list would invalidate
        /// the enumerator; each Remove runs through RemoveItem, so clearing stops with the
        /// exception if it reaches the protected combination.
        /// </summary>
        protected override void ClearItems()
        {
            var toUnparent = new System.Collections.Generic.List<ArticleColorSize>(this);
            foreach (ArticleColorSize colorSize in toUnparent)
            {
                Remove(colorSize);
            }
        }
        public ArticleColorSize GetItem(long linkArticleColorSizeId)
        {
            foreach (var item in this)
            {
                if (item.LinkArticleColorSizeId == linkArticleColorSizeId)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Parameter order is size then color, unlike the read-only list's GetItem, which takes
        /// color first.
        /// </summary>
        public ArticleColorSize GetItem(long sizeId, long colorId)
        {
            foreach (var item in this)
            {
                if (item.SizeId == sizeId && item.ColorId == colorId)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds a copy of the given relay's units, price and complete-price flag to every
        /// combination, in its selling or buying collection; only buying copies take the list's
        /// currency id.
        /// </summary>
        public void AddRelayToAllColorSizes(Relay relay)
        {
            foreach (var item in this)
            {
                Relay newRelay;
                if (relay.IsSellingRelay)
                {
                    newRelay = item.SellingRelays.AddNew();
                }
                else
                {
                    newRelay = item.BuyingRelays.AddNew();
                    newRelay.CurrencyId = this.currencyId;
                }
                newRelay.AmountOfUnits = relay.AmountOfUnits;
                newRelay.Price = relay.Price;
                newRelay.IsCompletePrice = relay.IsCompletePrice;
            }
        }
    }
}
