/*
 * Holds the editable Discount items for one PrimaryReferenceType. A root load reads only base
 * discounts (IsBase = 1), while a child load reads from a reader the caller supplies. When the
 * DisallowDuplicateShowValues setting is on, a fetch, a removal or a child change recomputes each
 * item's HasDuplicates flag by counting Show values. Static helpers filter a list by a sign lookup
 * or a date, and pick the largest discount that applies to an order position. Saving runs the
 * child updates and then publishes DiscountListUpdatedEvent carrying the reference type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Csla;
using Csla.Core;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Servicebus.Messages;
using Beldelin.PromotionalOffice.ServiceBus;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class DiscountList : PromoBaseLinkList<DiscountList, Discount>
    {
        /// <summary>
        /// Stops CheckListForDuplicates from running again if a nested call reaches it while it is
        /// still setting item flags.
        /// </summary>
        private bool _checkDuplicatesRunning;
        /// <summary>
        /// Only DataPortal_Fetch and the filtering GetList set this. Lists from Child_Fetch,
        /// Child_Create or GetIndentDiscountList keep false and never flag duplicates.
        /// </summary>
        private bool _checkDuplicatesEnabled;
        /// <summary>
        /// Passed to Discount.CreateNewObject for new rows and published with the update event
        /// after a save.
        /// </summary>
        private PrimaryReferenceType _referenceType;
        /// <summary>
        /// New rows created through binding get the list's reference type, so they belong to the
        /// same set as the loaded rows.
        /// </summary>
        protected override object AddNewCore()
        {
            Discount item = Discount.CreateNewObject(_referenceType);
            Add(item);
            return item;
        }

        protected override void InsertItem(int index, Discount item)
        {
            base.InsertItem(index, item);

            // Child_Fetch turns RaiseListChangedEvents off while adding, so fetched items are not
            // marked new here. Only items inserted later into a child list are.
            if (IsChild && RaiseListChangedEvents)
                item.MarkAsNew();
        }

        private DiscountList()
        { }

        /// <summary>
        /// The DataPortalException wrapper is removed so callers receive the business exception
        /// thrown during the fetch.
        /// </summary>
        public static DiscountList GetList(PrimaryReferenceType type)
        {
            try {
                return DataPortal.Fetch<DiscountList>(type);
            } catch (DataPortalException dpe) {
                throw dpe.BusinessException;
            }
        }

        private void DataPortal_Fetch(PrimaryReferenceType referenceType)
        {
            _referenceType = referenceType;
            using (var manager = Database.GetConnectionManager()) {
                using (var cmd = manager.Connection.CreateCommand()) {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = @"
SELECT
    [dbo].[Discount].[DiscountId],
    [dbo].[Discount].[Show],
    [dbo].[Discount].[Description],
    [dbo].[Discount].[OrderQuantityMin],
    [dbo].[Discount].[OrderQuantityMax],
    [dbo].[Discount].[OrderValueMin],
    [dbo].[Discount].[OrderValueMax],
    [dbo].[Discount].[Value],
    [dbo].[Discount].[DiscountType],
    [dbo].[Discount].[PrimaryReferenceTypeId],
    [dbo].[Discount].[TIMESTAMP],
    [dbo].[Discount].[ProductGroupId] AS [ArticleGroupId],
    [dbo].[Discount].[CustomerSignId],
    [dbo].[Discount].[ValidFrom],
    [dbo].[Discount].[ValidTill]
FROM
    [Discount]
WHERE
        [Discount].[IsBase] = 1
    AND
        [Discount].[PrimaryReferenceTypeId] = @PrimaryReferenceTypeId";

                    // The enum is sent as its integer value to match PrimaryReferenceTypeId.
                    cmd.Parameters.Add("PrimaryReferenceTypeId", Devart.Data.SqlServer.SqlType.Int).Value = (int)referenceType;
                    using (var dr = cmd.ExecuteSafeReader()) {
                        while (dr.Read())
                            Add(Discount.FetchItem(dr));
                    }
                }
            }
            // The setting is read only after all rows are added, so the following check flags the
            // whole loaded list at once.
            _checkDuplicatesEnabled = POSettings.GetSettingObject(false).GetSettingBool("DefaultValues",
                "DisallowDuplicateShowValues");
            CheckListForDuplicates();
        }

        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            // Notifications stay off while children save and the event is published, and are
            // switched back on afterwards.
            RaiseListChangedEvents = false;
            // Keeps a connection manager open for the whole of Child_Update, so the child saves
            // run inside it.
            using (Database.GetConnectionManager()) {
                Child_Update();
            }
            ServiceBusHelper.Publish(new DiscountListUpdatedEvent() {PriRefType = (int) _referenceType});
            RaiseListChangedEvents = true;
        }

        private void Child_Create(PrimaryReferenceType referenceType)
        {
            base.Child_Create();
            _referenceType = referenceType;
        }

        private void Child_Fetch(PrimaryReferenceType referenceType, SafeDataReader reader)
        {
            _referenceType = referenceType;
            RaiseListChangedEvents = false;
            while (reader.Read())
                Add(Discount.FetchItem(reader));
            RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Keeps a discount with no SignId, or one whose SignId is found in signList, and skips the
        /// rest. For example, with SignIds null, 5 and 7 and a signList holding only 5, the first
        /// two are kept. The kept items are the same objects as in the fetched list, and the
        /// duplicate setting is copied over.
        /// </summary>
        public static DiscountList GetList(PrimaryReferenceType type, ShowDescriptionLookupList signList)
        {
            var parentList = GetList(type);
            var filteredDiscountList = new DiscountList();
            filteredDiscountList._referenceType = type;
            filteredDiscountList._checkDuplicatesEnabled = parentList._checkDuplicatesEnabled;
            foreach (var discount in parentList)
            {
                if (discount.SignId != null)
                {
                    var sign = signList.GetItemByKey(discount.SignId.Value);
                    if (sign == null)
                        continue;
                }
                filteredDiscountList.Add(discount);
            }

            return filteredDiscountList;
        }

        #region Factory Methods

        /// <summary>
        /// Builds a child list from rows the caller's reader is positioned on.
        /// </summary>
        internal static DiscountList GetChildList(PrimaryReferenceType referenceType, SafeDataReader dr)
        {
            return DataPortal.FetchChild<DiscountList>(referenceType, dr);
        }

        /// <summary>
        /// Creates an empty child list bound to the given reference type.
        /// </summary>
        internal static DiscountList CreateList(PrimaryReferenceType referenceType)
        {
            return DataPortal.CreateChild<DiscountList>(referenceType);
        }

        #endregion

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            CheckListForDuplicates();
        }

        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            CheckListForDuplicates();
            base.OnChildChanged(e);
        }

        /// <summary>
        /// First counts how often each Show value occurs, then flags every item whose value occurs
        /// more than once. For example, Show values A, A and B give A:2 and B:1, so both A items
        /// get HasDuplicates true and B gets false. A null Show would make the dictionary throw.
        /// </summary>
        private void CheckListForDuplicates()
        {
            if (_checkDuplicatesRunning || !_checkDuplicatesEnabled)
                return;
            _checkDuplicatesRunning = true;
            var discountPropertyValues = new Dictionary<string, int>();
            foreach (Discount discount in this)
            {
                if (discountPropertyValues.ContainsKey(discount.Show))
                    discountPropertyValues[discount.Show]++;
                else
                    discountPropertyValues.Add(discount.Show, 1);
            }
            foreach (Discount discount in this)
            {
                discount.HasDuplicates = discountPropertyValues[discount.Show] > 1;
            }
            _checkDuplicatesRunning = false;
        }

        /// <summary>
        /// Returns the largest value among the discounts that apply, or 0 when discountArticle is
        /// false or none applies. A discount with article group 3 counts only if 3 is in
        /// articleGroupIds. For example, values 5 (all groups) and 8 (group 3) with groups [3] give
        /// 8.
        /// </summary>
        public static decimal GetDiscountValue(List<long> articleGroupIds, bool discountArticle, IEnumerable<Discount> customerDiscounts, long quantity, decimal sellingPricePositionTotal)
        {
            decimal result = 0;

            if (discountArticle)
            {
                foreach (var discount in customerDiscounts)
                {
                    decimal discountValue = 0;
                    // A null or zero article group means the discount applies to every article
                    // group.
                    if (discount.ArticleGroupId == null || discount.ArticleGroupId.Value == 0)
                    {
                        discountValue = GetDiscountValue(discount, quantity, sellingPricePositionTotal);
                    }
                    else
                    {
                        foreach (var artGrId in articleGroupIds)
                        {
                            if (discount.ArticleGroupId == artGrId && discount.ArticleGroupId != null)
                            {
                                discountValue = GetDiscountValue(discount, quantity, sellingPricePositionTotal);
                            }
                        }
                    }
                    if (discountValue > result)
                    {
                        result = discountValue;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A zero bound counts as no limit. For example, with min quantity 10, max 0, value bounds
        /// 0 and 0, and a quantity of 25, all four checks pass and Value is returned. A quantity of
        /// 5 fails the first check and returns 0.
        /// </summary>
        private static decimal GetDiscountValue(Discount discount, long quantity, decimal sellingPricePositionTotal)
        {
            decimal discountValue = 0;

            if (quantity >= discount.OrderAmountOfUnitsMin || discount.OrderAmountOfUnitsMin == 0)
            {
                if (quantity <= discount.OrderAmountOfUnitsMax || discount.OrderAmountOfUnitsMax == 0)
                {
                    if (sellingPricePositionTotal >= (decimal)discount.OrderValueMin || discount.OrderValueMin == 0)
                    {
                        if (sellingPricePositionTotal <= (decimal)discount.OrderValueMax || discount.OrderValueMax == 0)
                        {
                            discountValue = (decimal)discount.Value;
                        }
                    }
                }
            }

            return discountValue;
        }

        /// <summary>
        /// ValidFrom is compared with the full dateInsert including its time, but ValidTill only by
        /// date, so a discount still applies at any time on its last day. For example, ValidTill
        /// 10th 00:00 with dateInsert 10th 18:00 is kept.
        /// </summary>
        public static DiscountList GetIndentDiscountList(IEnumerable<Discount> list, DateTime dateInsert)
        {
            var ret = new DiscountList();
            foreach (var discount in list)
            {
                if (discount.ValidFrom != null && dateInsert < discount.ValidFrom)
                    continue;

                if (discount.ValidTill != null && dateInsert.Date > discount.ValidTill.Value.Date)
                    continue;

                ret.Add(discount);
            }
            return ret;
        }

    }
}
