/*
 * Holds one indent position row for a mass reservation dialog as a CSLA child object, built from
 * the current row of a SafeDataReader. The static Fetch method hands the reader to
 * DataPortal.FetchChild, which runs Child_Fetch to load seventeen columns by ordinal. Most values
 * are read-only after loading. ArticleQuantityFree, ReservateNow and FutureStockRotationNegative
 * can be edited, and CheckQuantityRule validates them together, reporting any error on the
 * free-quantity property.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library;

namespace Beldelin.PromotionalOffice.Library.DialogModels
{
    [Serializable]
    public class MassReservationDialogObjectPositionItem : BusinessBase<MassReservationDialogObjectPositionItem>
    {
        /// <summary>
        /// Has no setter, so Child_Fetch is the only place in this class that gives it a value,
        /// built from columns 8 and 9.
        /// </summary>
        private static readonly PropertyInfo<Quantity> ArticleQuantityMissingProperty =
            RegisterProperty<Quantity>(p => p.ArticleQuantityMissing);
        public Quantity ArticleQuantityMissing
        {
            get { return GetProperty(ArticleQuantityMissingProperty); }
        }

        private static readonly PropertyInfo<Quantity> ArticleQuantityFreeProperty = 
            RegisterProperty<Quantity>(p => p.ArticleQuantityFree);
        /// <summary>
        /// SetProperty runs the rules attached to this property, so CheckQuantityRule re-checks the
        /// value each time it is assigned.
        /// </summary>
        public Quantity ArticleQuantityFree
        {
            get { return GetProperty(ArticleQuantityFreeProperty); }
            set { SetProperty(ArticleQuantityFreeProperty, value); }
        }

        private static readonly PropertyInfo<bool> ReservateNowProperty =
            RegisterProperty<bool>(p => p.ReservateNow);
        /// <summary>
        /// Assigning this flag also re-runs the free-quantity rule through the Dependency
        /// registered in AddBusinessRules, so its error can appear or clear without editing the
        /// quantity.
        /// </summary>
        public bool ReservateNow
        {
            get { return GetProperty(ReservateNowProperty); }
            set { SetProperty(ReservateNowProperty, value); }
        }

        private static readonly PropertyInfo<bool> FutureStockRotationNegativeProperty = 
            RegisterProperty<bool>(p => p.FutureStockRotationNegative);
        /// <summary>
        /// Works like ReservateNow: a change re-validates ArticleQuantityFree, and a true value
        /// makes that property invalid unless the negative-amount error was reported first.
        /// </summary>
        public bool FutureStockRotationNegative
        {
            get { return GetProperty(FutureStockRotationNegativeProperty); }
            set { SetProperty(FutureStockRotationNegativeProperty, value); }
        }

        private static readonly PropertyInfo<long> IndentIdProperty =
            RegisterProperty<long>(p => p.IndentId);
        public long IndentId
        {
            get { return GetProperty(IndentIdProperty); }
        }

        private static readonly PropertyInfo<string> IndentNumberSuffixProperty =
            RegisterProperty<string>(p => p.IndentNumberSuffix);
        public string IndentNumberSuffix
        {
            get { return GetProperty(IndentNumberSuffixProperty); }
        }

        private static readonly PropertyInfo<long> IndentNumberProperty =
            RegisterProperty<long>(p => p.IndentNumber);
        public long IndentNumber
        {
            get { return GetProperty(IndentNumberProperty); }
        }

        private static readonly PropertyInfo<string> IndentNumberPrefixProperty =
            RegisterProperty<string>(p => p.IndentNumberPrefix);
        public string IndentNumberPrefix
        {
            get { return GetProperty(IndentNumberPrefixProperty); }
        }

        private static readonly PropertyInfo<string> CustomerNameProperty =
            RegisterProperty<string>(p => p.CustomerName);
        public string CustomerName
        {
            get { return GetProperty(CustomerNameProperty); }
        }

        private static readonly PropertyInfo<PODate> WishDeliveryDateProperty =
            RegisterProperty<PODate>(p => p.WishDeliveryDate);
        public PODate WishDeliveryDate
        {
            get { return GetProperty(WishDeliveryDateProperty); }
        }

        private static readonly PropertyInfo<string> MyArticleNumberProperty =
            RegisterProperty<string>(p => p.MyArticleNumber);
        public string MyArticleNumber
        {
            get { return GetProperty(MyArticleNumberProperty); }
        }

        private static readonly PropertyInfo<string> ArticleNumberProperty =
            RegisterProperty<string>(p => p.ArticleNumber);
        public string ArticleNumber
        {
            get { return GetProperty(ArticleNumberProperty); }
        }

        private static readonly PropertyInfo<string> ArticleNameProperty =
            RegisterProperty<string>(p => p.ArticleName);
        public string ArticleName
        {
            get { return GetProperty(ArticleNameProperty); }
        }

        private static readonly PropertyInfo<int> StorageLocationIdProperty =
            RegisterProperty<int>(p => p.StorageLocationId);
        public int StorageLocationId
        {
            get { return GetProperty(StorageLocationIdProperty); }
        }

        private static readonly PropertyInfo<Guid> IndentManagerPositionDataIdProperty =
            RegisterProperty<Guid>(p => p.IndentManagerPositionDataId);
        public Guid IndentManagerPositionDataId
        {
            get { return GetProperty(IndentManagerPositionDataIdProperty); }
        }

        /// <summary>
        /// Filled by casting the raw value of column 12 to a byte array, not by a typed reader
        /// call.
        /// </summary>
        private static readonly PropertyInfo<byte[]> IndentManagerPositionDataTimestampProperty =
            RegisterProperty<byte[]>(p => p.IndentManagerPositionDataTimestamp);
        public byte[] IndentManagerPositionDataTimestamp
        {
            get { return GetProperty(IndentManagerPositionDataTimestampProperty); }
        }

        private static readonly PropertyInfo<long> IndentPositionIdProperty =
           RegisterProperty<long>(p => p.IndentPositionId);
        public long IndentPositionId
        {
            get { return GetProperty(IndentPositionIdProperty); }
        }

        private static readonly PropertyInfo<long> LinkArticleColorSizeIdProperty =
          RegisterProperty<long>(p => p.LinkArticleColorSizeId);
        public long LinkArticleColorSizeId
        {
            get { return GetProperty(LinkArticleColorSizeIdProperty); }
        }

        private static readonly PropertyInfo<long> ArticleIdProperty =
          RegisterProperty<long>(p => p.ArticleId);
        public long ArticleId
        {
            get { return GetProperty(ArticleIdProperty); }
        }

        /// <summary>
        /// Joins ArticleId, LinkArticleColorSizeId and StorageLocationId with hyphens. For example,
        /// 5, 12 and 3 give "5-12-3". Positions that share all three values produce equal strings.
        /// </summary>
        public string CompareString
        {
            get { return string.Format("{0}-{1}-{2}",ArticleId,LinkArticleColorSizeId,StorageLocationId); }
        }

        /// <summary>
        /// Concatenates prefix, number and suffix with no separator. For example, "A", 42 and "B"
        /// give "A42B". A null prefix or suffix contributes nothing, because C# string
        /// concatenation treats null as empty.
        /// </summary>
        public string IndentNumberFull
        {
            get { return IndentNumberPrefix + IndentNumber + IndentNumberSuffix; }
        }

        /// <summary>
        /// Calls the base rules first, then attaches all validation to ArticleQuantityFree, so
        /// every message from this class shows up on that one property.
        /// </summary>
        protected override void AddBusinessRules()
        {
          base.AddBusinessRules();
          BusinessRules.AddRule(new CheckQuantityRule(ArticleQuantityFreeProperty));
          // Without these two Dependency rules, toggling either flag would leave a stale or
          // missing error on ArticleQuantityFree until the quantity itself changed.
          BusinessRules.AddRule(new Dependency(ReservateNowProperty, ArticleQuantityFreeProperty));
          BusinessRules.AddRule(new Dependency(FutureStockRotationNegativeProperty, ArticleQuantityFreeProperty));
        }

        /// <summary>
        /// Nested private rule, used only by this class, that combines the reservation flag, the
        /// free amount and the stock-rotation flag into a single result for the primary property.
        /// </summary>
        private class CheckQuantityRule : BusinessRule
        {
            public CheckQuantityRule(IPropertyInfo primaryProperty) : base(primaryProperty)
            {
                // Declares the primary property as the input. Execute, however, reads all three
                // values directly from the target object.
                InputProperties = new List<IPropertyInfo>() { PrimaryProperty };
                
            }

            protected override void Execute(RuleContext context)
            {
                // If the target is not this type, the rule returns without adding a result, so the
                // property stays valid.
                var currentObject = context.Target as MassReservationDialogObjectPositionItem;
                if (currentObject == null)
                {
                    return;
                }

                // A negative free amount is an error only while ReservateNow is true. For example,
                // Amount -2 with ReservateNow false passes this check and falls through to the
                // flag test below.
                if (currentObject.ReservateNow && currentObject.ArticleQuantityFree.Amount < 0)
                {
                    // The message text comes from the translator module in the current rules
                    // context, looked up by language key, rather than being a fixed string.
                    var strNegative = DefaultBusinessRulesContext.Current
                      .GetService<Module.Translator.ITranslatorModule>()
                      .GetLanguageString("CantUseMoreThanFree");
                    context.AddErrorResult(PrimaryProperty, strNegative);

                    // Returning here means at most one error is added per run. The negative-amount
                    // message takes precedence over the stock-rotation one.
                    return;
                }

                // The flag is not computed here. Whoever sets FutureStockRotationNegative decides
                // this outcome, and a true value fails validation even when ReservateNow is false.
                if (currentObject.FutureStockRotationNegative)
                {
                    var strFutureStockRotation = DefaultBusinessRulesContext.Current
                     .GetService<Module.Translator.ITranslatorModule>()
                     .GetLanguageString("FutureStockRotationWillBeNegative");
                    context.AddErrorResult(PrimaryProperty, strFutureStockRotation);
                }
                
            }

        }

        /// <summary>
        /// Reached through DataPortal.FetchChild from Fetch. Columns are read by fixed position 0
        /// to 16, so the producing query must return them in exactly this order and with these
        /// types.
        /// </summary>
        private void Child_Fetch(SafeDataReader dr)
        {
            LoadProperty<string>(IndentNumberSuffixProperty, dr.GetString(0));
            LoadProperty<long>(IndentNumberProperty, dr.GetInt64(1));
            LoadProperty<string>(IndentNumberPrefixProperty, dr.GetString(2));
            LoadProperty<string>(CustomerNameProperty, dr.GetString(3));
            LoadProperty<PODate>(WishDeliveryDateProperty, dr.GetPODate(4));
            LoadProperty<string>(MyArticleNumberProperty, dr.GetString(5));
            LoadProperty<string>(ArticleNumberProperty, dr.GetString(6));
            LoadProperty<string>(ArticleNameProperty, dr.GetString(7));
            // Quantity is assembled from two adjacent columns, 8 and 9, by QuantitySqlConverter
            // instead of being read from a single field.
            LoadProperty<Quantity>(ArticleQuantityMissingProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, 8, 9));
            LoadProperty<int>(StorageLocationIdProperty, dr.GetInt32(10));
            LoadProperty<Guid>(IndentManagerPositionDataIdProperty, dr.GetGuid(11));
            LoadProperty<Byte[]>(IndentManagerPositionDataTimestampProperty, (Byte[])dr.GetValue(12));
            // From here on, the generic type argument is inferred from the property info, which is
            // equivalent to the explicit form used above.
            LoadProperty(IndentPositionIdProperty, dr.GetInt64(13));
            LoadProperty(IndentIdProperty, dr.GetInt64(14));
            LoadProperty(LinkArticleColorSizeIdProperty, dr.GetInt64(15));
            LoadProperty(ArticleIdProperty, dr.GetInt64(16));
        }

        /// <summary>
        /// The reader must already sit on the row to load. This method does not advance it, so the
        /// caller loops over rows and calls Fetch once per row.
        /// </summary>
        public static MassReservationDialogObjectPositionItem Fetch(SafeDataReader dr)
        {
            return DataPortal.FetchChild<MassReservationDialogObjectPositionItem>(dr);
        }
    }

}
