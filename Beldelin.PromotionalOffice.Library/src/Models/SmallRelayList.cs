/*
 * Keeps the tiers of a relay as a CSLA child list that shares one PriceBaseQuantity, and converts
 * them to and from a delimited string. GetRelayList reads three fields per tier and, if that
 * throws FormatException, reads again with two fields per tier as the old format. GetRelayString
 * writes the tiers sorted by Amount in the three-field form and marks them old. Other members find
 * or add tiers by Amount or unit count, copy tiers missing from another list, and pick the price
 * that applies to an order size.
 */
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Beldelin.PromotionalOffice.Library.Models
{
    [Serializable]
    public class SmallRelayList : DisposableBusinessListBase<SmallRelayList, SmallRelay>
    {
        /// <summary>
        /// Given to every tier created through AddNewCore, so new tiers work out Amount from the
        /// same base.
        /// </summary>
        private readonly Quantity _priceBaseQuantity;

        internal SmallRelayList(Quantity priceBaseQuantity)
        {
            _priceBaseQuantity = priceBaseQuantity;
        }

        public static SmallRelayList GetRelayList(string relayString, Quantity priceBaseQuantity)
        {
            var retVal = new SmallRelayList(priceBaseQuantity);

            ArrayList allData;

            try
            {
                // Three fields per tier is the current layout; a FormatException raised while
                // splitting or converting sends control to the two-field read below.
                allData = StringHelper.GetArray(relayString, 3);
                foreach (ArrayList myList in allData)
                {
                    retVal.Add(SmallRelay.GetFromArrayList(myList, false, priceBaseQuantity));
                }
            }
            catch (FormatException)
            {
                // Old-format entries carry no complete-price flag, so those tiers keep
                // IsCompletePrice false.
                allData = StringHelper.GetArray(relayString, 2);
                foreach (ArrayList myList in allData)
                {
                    retVal.Add(SmallRelay.GetFromArrayList(myList, true, priceBaseQuantity));
                }
            }
            
            return retVal;

        }

        /// <summary>
        /// Used by AddNew: sets this list's PriceBaseQuantity on the new tier before adding it.
        /// </summary>
        protected override object AddNewCore()
        {
            var item = SmallRelay.NewObject();
            item.PriceBaseQuantity = _priceBaseQuantity;
            this.Add(item);
            return item;
        }

        /// <summary>
        /// Writes units[;]price[;]flag[;] for each tier with an invariant-culture price; for
        /// example units 10, price 1.5 and no complete price give "10[;]1.5[;]False[;]". Tiers are
        /// sorted by Amount, each is marked old and the deleted list is cleared, so once turned
        /// into text the list no longer holds pending changes.
        /// </summary>
        public string GetRelayString()
        {
            StringBuilder retVal = new StringBuilder();
            var sortedList = new List<SmallRelay>();
            foreach (SmallRelay relay in this)
            {
                relay.MarkAsOld();
                sortedList.Add(relay);
            }
            this.DeletedList.Clear();
            sortedList.Sort();

            foreach (SmallRelay sortedRelay in sortedList)
            {
                retVal.AppendFormat("{0}[;]{1}[;]{2}[;]", sortedRelay.AmountOfUnits,
                    sortedRelay.Price.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    sortedRelay.IsCompletePrice);
            }

            return retVal.ToString();
        }

        /// <summary>
        /// Adds to targetList one tier for each source Amount not yet present there, copying its
        /// price; tiers already present keep their own price. AddNew gives the new tier
        /// targetList's base quantity before Amount is set.
        /// </summary>
        public static void CreateMissingAmounts(IEnumerable<SmallRelay> sourceList, SmallRelayList targetList)
        {
            foreach (SmallRelay relay in sourceList)
            {
                var isItemSet = false;
                foreach (SmallRelay targetRelay in targetList)
                {
                    if (targetRelay.Amount == relay.Amount)
                    {
                        isItemSet = true;
                        break;
                    }
                }
                if (!isItemSet)
                {
                    var newRelay = targetList.AddNew();
                    newRelay.Amount = relay.Amount;
                    newRelay.Price = relay.Price;
                }
            }
        }

        /// <summary>
        /// Takes the tier with the given Amount (the last one if several match) or appends a new
        /// one, then stores price times margin; price 2.00 with margin 1.25 stores 2.50.
        /// </summary>
        public void SetOrCreateRelay(Quantity amount, decimal price, decimal margin)
        {
            SmallRelay myRelay = null;
            foreach (SmallRelay relay in this)
            {
                if (relay.Amount == amount)
                {
                    myRelay = relay;
                }
            }
            if (myRelay == null)
            {
                myRelay = this.AddNew();
                myRelay.PriceBaseQuantity = _priceBaseQuantity;
                myRelay.Amount = amount;
            }
            myRelay.Price = price * margin;
        }

        /// <summary>
        /// Works like the Amount overload but matches on unit count and stores the price unchanged.
        /// </summary>
        public void SetOrCreateRelay(long amountOfUnits, decimal price)
        {
            SmallRelay myRelay = null;
            foreach (SmallRelay relay in this)
            {
                if (relay.AmountOfUnits == amountOfUnits)
                {
                    myRelay = relay;
                }
            }
            if (myRelay == null)
            {
                myRelay = this.AddNew();
                myRelay.PriceBaseQuantity = _priceBaseQuantity;
                myRelay.AmountOfUnits = amountOfUnits;
            }
            myRelay.Price = price;
        }

        /// <summary>
        /// Returns the last tier whose Amount equals the argument, or null when none does.
        /// </summary>
        public SmallRelay GetRelayByAmount(Quantity amount)
        {
            SmallRelay retVal = null;
            foreach (SmallRelay relay in this)
            {
                if (relay.Amount == amount)
                {
                    retVal = relay;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Chooses, among tiers whose unit count does not exceed amountOfUnits, the one with the
        /// largest Amount; returns null when the list is empty or every tier is larger. Example:
        /// tiers at 1, 10 and 50 units with a request for 25 select the 10-unit tier.
        /// </summary>
        public decimal? GetPrice(decimal amountOfUnits)
        {
            SmallRelay selectedRelay = null;

            foreach (SmallRelay relay in this)
            {
                if (relay.AmountOfUnits <= amountOfUnits)
                {
                    if (selectedRelay == null || relay.Amount > selectedRelay.Amount)
                    {
                        selectedRelay = relay;
                    }
                }
            }

            if (selectedRelay == null) return null;

            var result = selectedRelay.Price;
            // A complete price covers the whole order, so it is divided down to a per-unit price:
            // price 100 for 25 units gives 4.
            if (selectedRelay.IsCompletePrice)
            {
                result /= amountOfUnits;
            }
            return result;
        }

        /// <summary>
        /// Marks every tier old but, unlike GetRelayString, leaves the deleted list as it is.
        /// </summary>
        public void MarkAsOld()
        {
            foreach (SmallRelay relay in this)
            {
                relay.MarkAsOld();
            }
        }
    }
}
