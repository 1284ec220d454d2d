/*
 * Turns rows of articles still to be ordered for indents into read-only child business objects,
 * and filters them by deposit lock. The list's GetList passes a data reader through the CSLA data
 * portal to the list's Child_Fetch, which advances the reader. For each row, GetObject has the
 * item's Child_Fetch copy the current row's columns by position. Locked is derived from
 * DepositBlocked and DepositManualUnblocked. GetListFilteredByDepositBlocked combines Locked and
 * DirectDispatch with two IndentSettings flags to build a new list from any given sequence of
 * items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.OrderManagement
{
    [Serializable()]
    public class ArticleToOrderForIndent: DisposableBusinessBase<ArticleToOrderForIndent>
    {
        #region Business Methods

        /// <summary>
        /// Most properties have private setters, so after loading they can only be set through
        /// Child_Fetch, which runs inside BypassPropertyChecks.
        /// </summary>
        private static readonly Csla.PropertyInfo<int> StorageLocationIdProperty = RegisterProperty<int>(p => p.StorageLocationId);
        public int StorageLocationId
        {
            get { return GetProperty(StorageLocationIdProperty); }
            private set { SetProperty(StorageLocationIdProperty, value); }
        }

        private static readonly Csla.PropertyInfo<long> IndentIdProperty = RegisterProperty<long>(p => p.IndentId);
        public long IndentId
        {
            get { return GetProperty(IndentIdProperty); }
            private set { SetProperty(IndentIdProperty, value); }
        }

        private static readonly Csla.PropertyInfo<long> IndentPositionIdProperty = RegisterProperty<long>(p => p.IndentPositionId);
        public long IndentPositionId
        {
            get { return GetProperty(IndentPositionIdProperty); }
            private set { SetProperty(IndentPositionIdProperty, value); }
        }

        private static readonly Csla.PropertyInfo<string> CustomerNameProperty = RegisterProperty<string>(p => p.CustomerName);
        public string CustomerName
        {
            get { return GetProperty(CustomerNameProperty); }
            private set { SetProperty(CustomerNameProperty, value); }
        }

        private static readonly Csla.PropertyInfo<string> IndentNumberProperty = RegisterProperty<string>(p => p.IndentNumber);
        public string IndentNumber
        {
            get { return GetProperty(IndentNumberProperty); }
            private set { SetProperty(IndentNumberProperty, value); }
        }

        private static readonly Csla.PropertyInfo<long> LinkArticleColorSizeIdProperty = RegisterProperty<long>(p => p.LinkArticleColorSizeId);
        public long LinkArticleColorSizeId
        {
            get { return GetProperty(LinkArticleColorSizeIdProperty); }
            private set { SetProperty(LinkArticleColorSizeIdProperty, value); }
        }

        private static readonly Csla.PropertyInfo<string> ArticleNameProperty = RegisterProperty<string>(p => p.ArticleName);
        public string ArticleName
        {
            get { return GetProperty(ArticleNameProperty); }
            private set { SetProperty(ArticleNameProperty, value); }
        }

        private static readonly Csla.PropertyInfo<string> ArticleNumberProperty = RegisterProperty<string>(p => p.ArticleNumber);
        public string ArticleNumber
        {
            get { return GetProperty(ArticleNumberProperty); }
            private set { SetProperty(ArticleNumberProperty, value); }
        }

        private static readonly Csla.PropertyInfo<long> SizeIdProperty = RegisterProperty<long>(p => p.SizeId);
        public long SizeId
        {
            get { return GetProperty(SizeIdProperty); }
            private set { SetProperty(SizeIdProperty, value); }
        }

        private static readonly Csla.PropertyInfo<long> ColorIdProperty = RegisterProperty<long>(p => p.ColorId);
        public long ColorId
        {
            get { return GetProperty(ColorIdProperty); }
            private set { SetProperty(ColorIdProperty, value); }
        }

        /// <summary>
        /// This quantity is built from two reader columns by QuantitySqlConverter, unlike the plain
        /// scalar properties.
        /// </summary>
        private static readonly Csla.PropertyInfo<Quantity> ShouldOrderedProperty = RegisterProperty<Quantity>(p => p.ShouldOrdered);
        public Quantity ShouldOrdered
        {
            get { return GetProperty(ShouldOrderedProperty); }
            private set { SetProperty(ShouldOrderedProperty, value); }
        }

        private static readonly Csla.PropertyInfo<bool> DirectDispatchProperty = RegisterProperty<bool>(p => p.DirectDispatch);
        public bool DirectDispatch
        {
            get { return GetProperty(DirectDispatchProperty); }
            private set { SetProperty(DirectDispatchProperty, value); }
        }

        private static readonly Csla.PropertyInfo<long> SupplierIdProperty = RegisterProperty<long>(p => p.SupplierId);
        public long SupplierId
        {
            get { return GetProperty(SupplierIdProperty); }
            private set { SetProperty(SupplierIdProperty, value); }
        }

        private static readonly Csla.PropertyInfo<Quantity> PurchaseOrderBaseQuantityProperty = RegisterProperty<Quantity>(p => p.PurchaseOrderBaseQuantity);
        /// <summary>
        /// Wird im Sverweis <-> Anzahl für Einkauf in der Spalte Anzahl für Einkauf nur angezeigt wenn keine Bestellung vorhanden ist, sonst restquantity.
        /// </summary>
        public Quantity PurchaseOrderBaseQuantity
        {
            get { return GetProperty(PurchaseOrderBaseQuantityProperty); }
            // The setter is public, unlike most others here, so callers can change this quantity
            // after the fetch.
            set { SetProperty(PurchaseOrderBaseQuantityProperty, value); }
        }

        private static readonly Csla.PropertyInfo<bool> DepositManualUnblockedProperty = RegisterProperty<bool>(p => p.DepositManualUnblocked);
        public bool DepositManualUnblocked
        {
            get
            {
                return GetProperty(DepositManualUnblockedProperty);
            }
            set
            {
                SetProperty(DepositManualUnblockedProperty, value);
            }
        }

        private static readonly Csla.PropertyInfo<bool?> DepositBlockedProperty = RegisterProperty<bool?>(p => p.DepositBlocked);
        /// <summary>
        /// Nullable, so an unknown blocked state stays distinct from false; Locked passes that null
        /// through.
        /// </summary>
        public bool? DepositBlocked
        {
            get
            {
                return GetProperty(DepositBlockedProperty);
            }
            set
            {
                SetProperty(DepositBlockedProperty, value);
            }
        }

        public bool? Locked
        {
            // Null when the blocked state is unknown; otherwise locked only if blocked and not
            // manually unblocked. Example: blocked true and manually unblocked true gives false;
            // blocked true and manually unblocked false gives true.
            get { return (DepositBlocked == null) ? (bool?)null : (DepositBlocked.Value && (DepositManualUnblocked == false)); }
        }

        #endregion

        #region CSLA generated Code

        private ArticleToOrderForIndent()
        {
        }

        public static ArticleToOrderForIndent NewObject()
        {
            // CreateChild builds the object as a child, so it is saved through its parent rather
            // than on its own.
            return Csla.DataPortal.CreateChild<ArticleToOrderForIndent>();
        }

        /// <summary>
        /// The reader must already be on a row; this method does not call Read, the list's fetch
        /// loop does.
        /// </summary>
        internal static ArticleToOrderForIndent GetObject(Csla.Data.SafeDataReader dr)
        {
            return Csla.DataPortal.FetchChild<ArticleToOrderForIndent>(dr);
        }

        /// <summary>
        /// Columns are read by ordinal 0 to 19, so the query's column order must match these
        /// positions exactly; adding or reordering columns shifts every later value.
        /// </summary>
        private void Child_Fetch(Csla.Data.SafeDataReader dr)
        {
            // BypassPropertyChecks lets the private setters load values without running the rules
            // and authorization checks that SetProperty would otherwise apply.
            using (BypassPropertyChecks)
            {
                StorageLocationId = dr.GetInt32(0);
                IndentId = dr.GetInt64(1);
                IndentPositionId = dr.GetInt64(2);
                CustomerName = dr.GetString(3);
                // The display number is three columns joined with no separator; for example "A",
                // 123 and "/B" give "A123/B".
                IndentNumber = dr.GetString(4) + dr.GetInt64(5) + dr.GetString(6);
                LinkArticleColorSizeId = dr.GetInt64(7);
                ArticleName = dr.GetString(8);
                ArticleNumber = dr.GetString(9);
                ColorId = dr.GetInt64(10);
                SizeId = dr.GetInt64(11);
                // Columns 12 and 13 together form one quantity, and 16 and 17 form the purchase
                // base quantity below.
                ShouldOrdered = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 12, 13);
                DirectDispatch = dr.GetBoolean(14);
                SupplierId = dr.GetInt64(15);
                PurchaseOrderBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, 16, 17);
                // The raw value is cast to a nullable bool, so column 18 must hold a boolean.
                DepositBlocked = (bool?)dr.GetValue(18);
                DepositManualUnblocked = dr.GetBoolean(19);
            }
        }

        #endregion
    }

    [Serializable]
    public class ArticleToOrderForIndentList : DisposableBusinessListBase<ArticleToOrderForIndentList, ArticleToOrderForIndent>
    {
        /// <summary>
        /// Used by data binding when a new row is requested: an empty child is created, appended,
        /// and returned to the caller.
        /// </summary>
        protected override object AddNewCore()
        {
            var item = ArticleToOrderForIndent.NewObject();
            Add(item);
            return item;
        }

        private ArticleToOrderForIndentList()
        {
        }

        public static ArticleToOrderForIndentList CreateNew()
        {
            return Csla.DataPortal.CreateChild<ArticleToOrderForIndentList>();
        }

        internal static ArticleToOrderForIndentList GetList(Csla.Data.SafeDataReader dr)
        {
            return Csla.DataPortal.FetchChild<ArticleToOrderForIndentList>(dr);
        }

        /// <summary>
        /// Each pass of the loop moves the reader one row forward and maps that row into a new
        /// item.
        /// </summary>
        private void Child_Fetch(Csla.Data.SafeDataReader dr)
        {
            // List-changed events are switched off during the bulk load so bound views are not
            // refreshed once per added row.
            RaiseListChangedEvents = false;
            while (dr.Read())
            {
                Add(ArticleToOrderForIndent.GetObject(dr));
            }
            RaiseListChangedEvents = true;
        }

        /// <summary>
        /// It will filter for locked or nonlocked Articles
        /// </summary>
        public ArticleToOrderForIndentList GetListFilteredByDepositBlocked(IEnumerable<ArticleToOrderForIndent> list)
        {
            // Both flags are read once per call, so every item is judged by the same settings.
            POSettings settings = POSettings.GetSettingObject(false);
            var canDeliverBlockedIndentToCustomer = settings.GetSettingBool("IndentSettings", "CanDeliverBlockedIndentToCustomer");
            var canOrderReservateBlockedIndent = settings.GetSettingBool("IndentSettings", "CanOrderReservateBlockedIndent");
            ArticleToOrderForIndentList artikelToOrderForIndentList = new ArticleToOrderForIndentList();
            foreach (ArticleToOrderForIndent item in list)
            {
                // Unlocked items, whether Locked is false or unknown (null), are always kept; only
                // locked ones are tested further.
                if ((item.Locked != null) && (item.Locked == true))
                {
                    // A locked item is dropped when ordering or reserving blocked indents is
                    // disabled, or when delivering blocked indents to the customer is disabled and
                    // the item ships directly. Example: delivery flag false, order flag true, and
                    // DirectDispatch true gives skip; the same flags with DirectDispatch false
                    // give keep.
                    if ((!canDeliverBlockedIndentToCustomer && item.DirectDispatch) || !canOrderReservateBlockedIndent)
                        continue;
                }

                artikelToOrderForIndentList.Add(item);
            }
            return artikelToOrderForIndentList;
        }
    }
}
