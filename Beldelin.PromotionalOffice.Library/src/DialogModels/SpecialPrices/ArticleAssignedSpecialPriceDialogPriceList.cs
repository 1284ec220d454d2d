/*
 * Holds the editable price rows of a special-price dialog as a CSLA child list and checks them for
 * overlapping validity periods. New rows come from the item's CreateNew through AddNewCore, and
 * the list itself only from CreateNew. ContainsDoubleDateRanges compares every pair of rows that
 * share a Quantity.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Library.Models;
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Library.DialogModels.SpecialPrices
{
    [Serializable]
    public class ArticleAssignedSpecialPriceDialogPriceList : DisposableBusinessListBase<ArticleAssignedSpecialPriceDialogPriceList, ArticleAssignedSpecialPriceDialogPriceItem>
    {
        /// <summary>
        /// Runs when AddNew or a bound grid asks for a new row; the item is added to the list
        /// before it is returned.
        /// </summary>
        protected override object AddNewCore()
        {
            ArticleAssignedSpecialPriceDialogPriceItem articleAssignedSpecialPriceDialogPriceItem = ArticleAssignedSpecialPriceDialogPriceItem.CreateNew();
            Add(articleAssignedSpecialPriceDialogPriceItem);
            return articleAssignedSpecialPriceDialogPriceItem;
        }

        private ArticleAssignedSpecialPriceDialogPriceList()
        {
            /* require use of factory method */
        }

        public static ArticleAssignedSpecialPriceDialogPriceList CreateNew()
        {
            // CreateChild makes this a child list, so it is saved through its parent object.
            return DataPortal.CreateChild<ArticleAssignedSpecialPriceDialogPriceList>();
        }

        /// <summary>
        /// Returns true as soon as two rows with the same Quantity and different SpecialPriceId
        /// have overlapping date ranges. Rows with neither date are skipped, so a row with no dates
        /// never conflicts.
        /// </summary>
        public bool ContainsDoubleDateRanges()
        {
            // Distinct quantities, in order of first appearance.
            List<Int64> quantitys = new List<Int64>();
            foreach (ArticleAssignedSpecialPriceDialogPriceItem quantityItem in this)
            {
                if (!quantitys.Contains(quantityItem.Quantity))
                {
                    quantitys.Add(quantityItem.Quantity);
                }
            }
            
            foreach (Int64 quantity in quantitys)
            {
                foreach (ArticleAssignedSpecialPriceDialogPriceItem dialogPriceItem in this)
                {
                    if (dialogPriceItem.Quantity == quantity)
                    {
                        if (dialogPriceItem.ValidFrom == null && dialogPriceItem.ValidTill == null)
                        {
                            continue;
                        }
                        // A missing from date falls back to DateTime.MinValue and a missing till
                        // date to DateTime.MaxValue. For example, a row valid only from 1 March
                        // keeps MaxValue as its till date.
                        var dateRangeFrom = DateTime.MinValue;
                        var dateRangeTill = DateTime.MaxValue;
                        if (dialogPriceItem.ValidFrom != null)
                        {
                            dateRangeFrom = dialogPriceItem.ValidFrom.Value;
                        }
                        if (dialogPriceItem.ValidTill != null)
                        {
                            dateRangeTill = dialogPriceItem.ValidTill.Value;
                        }
                        
                        foreach (ArticleAssignedSpecialPriceDialogPriceItem dialogPriceItem2 in this)
                        {
                            if (dialogPriceItem2.Quantity == quantity)
                            {
                                if (dialogPriceItem2.ValidFrom == null && dialogPriceItem2.ValidTill == null)
                                {
                                    continue;
                                }
                                // This check also keeps a row from being compared with itself.
                                if (dialogPriceItem2.SpecialPriceId != dialogPriceItem.SpecialPriceId)
                                {
                                    var dateRangeFrom2 = DateTime.MinValue;
                                    var dateRangeTill2 = DateTime.MaxValue;
                                    if (dialogPriceItem2.ValidFrom != null)
                                    {
                                        dateRangeFrom2 = dialogPriceItem2.ValidFrom.Value;
                                    }
                                    if (dialogPriceItem2.ValidTill != null)
                                    {
                                        dateRangeTill2 = dialogPriceItem2.ValidTill.Value;
                                    }

                                    // The comparison is strict, so ranges that only touch do not
                                    // count. 1 Jan–31 Mar against 31 Mar–30 Jun fails, because 31
                                    // Mar > 31 Mar is false. 1 Jan–31 Mar against a row from 1 Mar
                                    // with no till date gives true.
                                    if (dateRangeFrom < dateRangeTill2 && dateRangeTill > dateRangeFrom2)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached when no such pair exists, including for an empty list.
            return false;
        }
    }
}
