/*
 * Represents one packing list position. It carries article, price, supplier and text data copied
 * from an indent position, three packing quantities (removal from storage, delivery, and delivery
 * counted against the indent position), and the split of the removed amount over storage areas.
 * FetchObject loads a row and snapshots the three quantities in the OnLoad properties. The insert,
 * update and delete hooks write the row with its row version; for a PackingList parent whose
 * OrderId is 0, UpdateIndentManagerData then books the change since the snapshot to the indent
 * manager data, and the snapshots move forward. IndentPositionCheckQuantityRule on Quantity checks
 * the quantities against each other, against free stock and against the storage area assignments,
 * and the Dependency rules and OnChildChanged re-run it when one of these changes.
 */
using System;

using Csla;
using Csla.Core;
using Csla.Serialization;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;

using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using System.Data;
using System.Reflection;
using Beldelin.PromotionalOffice.Library.Helpers;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using System.Collections.Generic;
using System.Linq;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Module.Translator;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement.Queries;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Factories;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{

    /// <summary>
    /// CSLA business object for one packing list position. Most price, article and text properties
    /// come from POPositionBase. This class adds the storage quantities, the storage area
    /// assignment, the betterments and the persistence hooks it overrides.
    /// </summary>
    [Serializable()]
    public class PackingListPosition : POPositionBase<PackingListPosition>
    {
        #region Statics

        /// <summary>
        /// The <see cref="StorageAreaPackingListPositions" /> property.
        /// </summary>
        private static readonly PropertyInfo<StorageAreaPackingListPositionList> StorageAreaPackingListPositionsProperty = 
            RegisterProperty<StorageAreaPackingListPositionList>(p => p.StorageAreaPackingListPositions, RelationshipTypes.Child);

        #endregion


        #region Propertys

        /// <summary>
        /// Created lazily on first read: when the field manager holds no value yet, an empty list
        /// from GetNewList is loaded with LoadProperty, so no rules run and no dirty mark is set,
        /// and the getter never returns an unset field. It holds the stored links between this
        /// position and storage areas, which UpdateChildren rebuilds from StorageAreaList before
        /// saving them.
        /// </summary>
        public StorageAreaPackingListPositionList StorageAreaPackingListPositions
        {
            get
            {
                if (!FieldManager.FieldExists(StorageAreaPackingListPositionsProperty))
                {
                    LoadProperty(StorageAreaPackingListPositionsProperty, StorageAreaPackingListPositionList.GetNewList());
                }
                return GetProperty(StorageAreaPackingListPositionsProperty);
            }
        }

        /// <summary>
        /// The betterment list is created once with the object and never replaced. Its count
        /// decides the HaveBetterment value written on insert, and its items feed ArticleName and
        /// the three price calculations.
        /// </summary>
        public PackingListBettermentList PackingListBetterments
        {
            get { return _packingListBetterments; }
        }

        /// <summary>
        /// Backed by a plain field instead of a registered CSLA property, so setting it neither
        /// marks the object dirty nor runs rules. FetchObject reads it, and PrepareInsert writes
        /// DBNull when it has no value.
        /// </summary>
        public long? IndentPositionBaseId
        {
            get { return _indentPositionBaseId; }
            set { _indentPositionBaseId = value; }
        }

        /// <summary>
        /// Plain field-backed value; like IndentPositionBaseId, the field manager does not track
        /// it.
        /// </summary>
        public long? RootId
        {
            get { return _rootId; }
            set { _rootId = value; }
        }

        /// <summary>
        /// Free, unreserved amount on storage. It is not read from the data reader here.
        /// IndentPositionCheckQuantityRule uses it and skips its free-stock check while it is null.
        /// </summary>
        public Quantity UnreservatedQuantityOnStorage { get; set; }

        #endregion

        #region Member

        /// <summary>
        /// Row version of the position. FetchObject replaces it with the database value, and the
        /// output parameters replace it after insert and update. The delete batch removes the row
        /// only while this value still matches.
        /// </summary>
        private byte[] _timestamp = new byte[8];
        /// <summary>
        /// Readonly, so the same list instance lives as long as the position; betterments are added
        /// to it, never swapped in.
        /// </summary>
        private readonly PackingListBettermentList _packingListBetterments = PackingListBettermentList.GetNewList();
        /// <summary>
        /// Article texts by type; ArticleName and ArticleDescription take their base text from it.
        /// </summary>
        private ArticleLanguageList _articleLanguageList = new ArticleLanguageList();
        private long? _indentPositionBaseId;
        private long? _rootId;
        #endregion


        #region Properties & Methods

        #region PackingAmountMaximumProperty

        /// <summary>
        /// The <see cref="PackingAmountMaximum" /> property.
        /// </summary>
        static readonly PropertyInfo<Quantity> PackingAmountMaximumProperty =
            RegisterProperty<Quantity>(p => p.PackingAmountMaximum);
        /// <summary>
        /// Gets / sets the PackingAmountMaximum value.
        /// </summary>
        internal Quantity PackingAmountMaximum
        {
            get
            {
                // Upper limit for IndentDeliveryQuantity, checked by
                // IndentPositionCheckQuantityRule. FetchObject fills it from the
                // IndentDeliveryQuantity column, and SetQuantity sets it together with the other
                // quantities. A loaded position with indent delivery 8 therefore fails the rule
                // once the indent delivery is raised to 9.
                return GetProperty(PackingAmountMaximumProperty);
            }
            set
            {
                SetProperty(PackingAmountMaximumProperty, value);
            }
        }

        #endregion


        #region QuantityFixedToProperty

        /// <summary>
        /// The <see cref="QuantityFixedTo" /> property.
        /// </summary>
        private static readonly PropertyInfo<Quantity> QuantityFixedToProperty = RegisterProperty<Quantity>(p => p.QuantityFixedTo);
        /// <summary>
        /// used if the quantity at the indent position was changed the quantity has to be kept fixed to enable saving
        /// </summary>
        Quantity QuantityFixedTo
        {
            get
            {
                // Only set through SetQuantityFixed with LoadProperty. While it is null, the
                // rule's first check is skipped; once it is set, any IndentDeliveryQuantity that
                // differs from it yields the YouNeedAmount error.
                return GetProperty(QuantityFixedToProperty);
            }
            set
            {
                SetProperty(QuantityFixedToProperty, value);
            }
        }



        #endregion

        #region RemovalQuantity

        /// <summary>
        /// The <see cref="RemovalQuantity" /> property.
        /// </summary>
        static readonly PropertyInfo<Quantity> RemovalQuantityProperty = RegisterProperty<Quantity>(p => p.RemovalQuantity);

        /// <summary>
        /// amount which physically left the storage area and needs to be removed from the storage area
        /// </summary>
        public Quantity RemovalQuantity
        {
            // A change re-runs the rules on Quantity through a Dependency. There, for
            // non-production articles, it must equal the sum of the storage area assignments, and
            // it must be at least DeliveryQuantity.
            get { return GetProperty(RemovalQuantityProperty); }
            set { SetProperty(RemovalQuantityProperty, value); }
        }

        #endregion

        #region DeliveryQuantity
        /// <summary>
        /// The <see cref="DeliveryQuantity" /> property.
        /// </summary>
        static readonly PropertyInfo<Quantity> DeliveryQuantityProperty = RegisterProperty<Quantity>(p => p.DeliveryQuantity);

        public Quantity DeliveryQuantity
        {
            // Must not exceed RemovalQuantity. A change re-runs IndentDeliveryQuantity's rules
            // through a Dependency.
            get { return GetProperty(DeliveryQuantityProperty); }
            set { SetProperty(DeliveryQuantityProperty, value); }
        }
        #endregion

        #region IndentDeliveryQuantity

        static readonly PropertyInfo<Quantity> IndentDeliveryQuantityProperty = RegisterProperty<Quantity>(p => p.IndentDeliveryQuantity);
        /// <summary>
        /// amount which passes to the indent position and count as manifested
        /// </summary>
        public Quantity IndentDeliveryQuantity
        {
            // Drives the indent manager bookkeeping: UpdateIndentManagerData subtracts its change
            // since load from CustomerQuantityPackable. PackingAmountMaximum caps it, and after
            // SetQuantityFixed it must match QuantityFixedTo.
            get { return GetProperty(IndentDeliveryQuantityProperty); }
            set { SetProperty(IndentDeliveryQuantityProperty, value); }
        }
        #endregion

        #region Childs
        /// <summary>
        /// maintain link to indentposition.
        /// </summary>
        static readonly PropertyInfo<long> IndentPositionIdProperty = RegisterProperty<long>(p => p.IndentPositionId);
        /// <summary>
        /// maintain link to indentposition.
        /// </summary>
        internal long IndentPositionId
        {
            // UpdateIndentManagerData uses this key to fetch the indent manager data. FillData
            // takes it from the indent position's PrimaryId, and only the insert command sends it.
            get { return GetProperty(IndentPositionIdProperty); }
            set { SetProperty(IndentPositionIdProperty, value); }
        }

        #region StorageAreaList
        /// <summary>
        /// The <see cref="StorageAreaList" /> child object
        /// </summary>
        static readonly PropertyInfo<StorageAreaList> StorageAreaListProperty = RegisterProperty<StorageAreaList>(p => p.StorageAreaList);
        /// <summary>
        /// includes the list of storage areas connected to the choosen storage for the packing list position
        /// </summary>
        public StorageAreaList StorageAreaList
        {
            get
            {
                // Created empty on first read when nothing was loaded, so the rule's sum loop and
                // UpdateChildren can iterate it without a null check. SetStorageAreaList replaces
                // it.
                if (!FieldManager.FieldExists(StorageAreaListProperty))
                {
                    LoadProperty(StorageAreaListProperty, Models.StockManagement.StorageAreaList.NewStorageAreaList());
                }
                return GetProperty(StorageAreaListProperty);
            }
        }
        #endregion
        #endregion

        #endregion

        #region OwnText

        public string ArticleName
        {
            get
            {
                // Starts with the base article name. When betterments exist, it appends the static
                // translation for mit and then the betterment names joined by the translation for
                // und, using the first non-null ShowLanguage among the betterments. Example: base
                // Pen with betterments Print and Laser gives Pen, the mit text, Print, the und
                // text, Laser.
                string ownText = _articleLanguageList.GetItemByType(ArticleTextType.ArticleName).Text;
                string betterMentText = string.Empty;
                Language betterMentLanguage = null;
                foreach (PackingListBetterment PLBetterment in _packingListBetterments)
                {
                    // Only the first non-null ShowLanguage is taken; later betterments keep that
                    // language.
                    if (betterMentLanguage == null)
                        betterMentLanguage = PLBetterment.ShowLanguage;

                    // The separator goes before every name except the first, so three names get
                    // two separators.
                    if (!string.IsNullOrEmpty(betterMentText))
                        betterMentText += string.Format(" {0} ", StringHelper.GetStaticTranslation(StringHelper.StaticTranslationTag.und, betterMentLanguage));

                    betterMentText += PLBetterment.OwnTextArticleName;
                }

                // When no betterment has a language, the collected names are dropped and only the
                // base name is returned.
                if (!String.IsNullOrEmpty(betterMentText) && betterMentLanguage != null)
                    ownText = string.Format("{0} {1} {2}", ownText, StringHelper.GetStaticTranslation(StringHelper.StaticTranslationTag.mit, betterMentLanguage), betterMentText);

                return ownText;
            }
        }

        public string ArticleDescription
        {
            get
            {
                // Unlike ArticleName, the description is not extended by betterments.
                return _articleLanguageList.GetItemByType(ArticleTextType.ArticleDescription).Text;
            }
        }



        #endregion

        #region OnLoad-Handling
        #region OnLoad-Propertys
        /// <summary>
        /// Quantity value on load
        /// </summary>
        Quantity RemovalQuantityOnLoad { get; set; }
        /// <summary>
        /// "DeliveryQuantity" on load
        /// </summary>
        Quantity DeliveryQuantityOnLoad { get; set; }
        /// <summary>
        /// "IndentDeliveryQuantity" value on load
        /// </summary>
        Quantity IndentDeliveryQuantityOnLoad { get; set; }
        #endregion

        #region On-Load-Calc


        /// <summary>
        /// returns the difference in regards to the current property value
        /// </summary>
        Quantity DifferenceRemovalQuantityOnLoad
        {
            get
            {
                // Current value minus the snapshot, computed with Quantity.SaveSub. Example:
                // loaded 10 and now 12 gives 2, meaning 2 more were removed from storage since the
                // last load or save.
                return Quantity.SaveSub(RemovalQuantity, RemovalQuantityOnLoad);
            }
        }
        /// <summary>
        /// returns the difference in regards to the current property value
        /// </summary>
        Quantity DifferenceDeliveryQuantityOnLoad
        {
            get
            {
                // Change of DeliveryQuantity since the last load or save; UpdateIndentManagerData
                // does not read it.
                return Quantity.SaveSub(DeliveryQuantity, DeliveryQuantityOnLoad);
            }
        }

        /// <summary>
        /// returns the difference in regards to the current property value
        /// </summary>
        Quantity DifferenceIndentDeliveryQuantityOnLoad
        {
            get
            {
                // Change of IndentDeliveryQuantity since the last load or save;
                // UpdateIndentManagerData uses it directly and inside its deliveryDifference.
                return Quantity.SaveSub(IndentDeliveryQuantity, IndentDeliveryQuantityOnLoad);
            }
        }
        #endregion
        #endregion

        #region Rules and Validation
        /// <summary>
        /// Every cross-quantity error is reported on this property, because
        /// IndentPositionCheckQuantityRule is registered for it. FetchObject loads it from the
        /// IndentDeliveryQuantity column.
        /// </summary>
        public override Quantity Quantity { get { return GetProperty(QuantityProperty); } set { SetProperty(QuantityProperty, value); } }

        protected override void AddCustomRules()
        {
            // All custom rules run at priority 0. The positive-quantity rules cover the base
            // quantities used in price and order calculations and the three packing quantities;
            // PackageExpenseUnit only needs to be non-negative.
            BusinessRules.AddRule(new PositiveQuantityRequiredRule(BuyingPriceBaseQuantityProperty)
            {
                Priority = 0
            });

            BusinessRules.AddRule(new PositiveQuantityRequiredRule(PurchaseOrderBaseQuantityProperty)
            {
                Priority = 0
            });

            BusinessRules.AddRule(new PositiveQuantityRequiredRule(SellingPriceBaseQuantityProperty)
            {
                Priority = 0
            });

            BusinessRules.AddRule(new NonNegativeQuantityRequiredRule(PackageExpenseUnitProperty)
            {
                Priority = 0
            });

            BusinessRules.AddRule(new PositiveQuantityRequiredRule(RemovalQuantityProperty)
            {
                Priority = 0
            });

            BusinessRules.AddRule(new PositiveQuantityRequiredRule(DeliveryQuantityProperty)
            {
                Priority = 0
            });

            BusinessRules.AddRule(new PositiveQuantityRequiredRule(IndentDeliveryQuantityProperty)
            {
                Priority = 0
            });
            // All checks that relate quantities to each other sit in this one rule on Quantity, so
            // their messages appear on Quantity, not on the property the user changed.
            BusinessRules.AddRule(new IndentPositionCheckQuantityRule(QuantityProperty)
            {
                Priority = 0
            });

            // Each Dependency(a, b) re-runs the rules of b when a changes. These pairs make
            // delivery and indent delivery recheck each other. They also make changes to
            // IndentDeliveryQuantity, RemovalQuantity or IsProductionArticle recheck Quantity,
            // where IndentPositionCheckQuantityRule is attached.
            BusinessRules.AddRule(new Dependency(IndentDeliveryQuantityProperty, DeliveryQuantityProperty));
            BusinessRules.AddRule(new Dependency(DeliveryQuantityProperty, IndentDeliveryQuantityProperty));
            BusinessRules.AddRule(new Dependency(IndentDeliveryQuantityProperty, QuantityProperty));
            BusinessRules.AddRule(new Dependency(QuantityProperty, IndentDeliveryQuantityProperty));
            BusinessRules.AddRule(new Dependency(RemovalQuantityProperty, QuantityProperty));
           
            // IsProductionArticle switches the storage area sum check on or off, so changing it
            // must recheck Quantity.
            BusinessRules.AddRule(new Dependency(IsProductionArticleProperty, QuantityProperty));
            BusinessRules.AddRule(new Dependency(QuantityProperty,IsProductionArticleProperty));
        }

        /// <summary>
        /// Checks the packing quantities of a PackingListPosition together. Each failing check adds
        /// its own translated error to the primary property, so one run can produce several errors.
        /// </summary>
        class IndentPositionCheckQuantityRule : BusinessRule
        {
            public IndentPositionCheckQuantityRule(IPropertyInfo primaryProperty) : base(primaryProperty)
            {
                // Only the primary property is declared as input. The other quantities are read
                // directly from the target object, not from the context's input values.
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                PackingListPosition target = context.Target as PackingListPosition;
                // Returns without any result when the rule runs on an object of another type.
                if (target == null)
                    return;

                // Fixed-quantity check: after SetQuantityFixed, IndentDeliveryQuantity must keep
                // the fixed value. The message appends the current Quantity, for example the
                // YouNeedAmount text followed by ": 8".
                if (target.QuantityFixedTo != null && target.QuantityFixedTo != target.IndentDeliveryQuantity)
                {
                    var ts = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    string result = ts.GetLanguageString("YouNeedAmount");
                    result += string.Format(": {0}", target.Quantity);

                    context.AddErrorResult(PrimaryProperty, result);
                }

                // Maximum check: with a maximum of 8, an indent delivery of 9 fails. The check is
                // skipped while no maximum is set.
                if (target.PackingAmountMaximum != null && target.IndentDeliveryQuantity > target.PackingAmountMaximum)
                {
                    var ts = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    string result = ts.GetLanguageString("CantDeliverMoreThanIndentNeed");
                    context.AddErrorResult(PrimaryProperty, result);
                }

                // Delivery cannot exceed what was taken from stock: removal 10 with delivery 11
                // fails. A null value on either side skips the check.
                if(target.RemovalQuantity!=null && target.DeliveryQuantity != null && target.DeliveryQuantity > target.RemovalQuantity)
                {
                    var ts = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    string result = ts.GetLanguageString("CantDeliverMoreThanTakenFromStock");
                    context.AddErrorResult(PrimaryProperty, result);
                }

                // Free-stock check: the amount removed beyond the indent delivery must fit into
                // the unreserved stock. Example: removal 10 and indent delivery 4 leave 6, which
                // fails with 5 unreserved and passes with 6. A null in any of the three values
                // skips the check.
                if (target.UnreservatedQuantityOnStorage != null && target.RemovalQuantity != null && target.IndentDeliveryQuantity != null && target.RemovalQuantity -  target.IndentDeliveryQuantity > target.UnreservatedQuantityOnStorage)
                {
                    var ts = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    string result = ts.GetLanguageString("NotEnoughFreeQuantityOnStorage");
                    context.AddErrorResult(PrimaryProperty, result);
                }

                // Production articles skip this check. For all other articles, the assigned
                // storage area amounts must add up exactly to RemovalQuantity.
                if(!target.IsProductionArticle)
                {
                    Quantity sumAreaQuantity = null;
                    foreach (var area in target.StorageAreaList)
                    {
                        // The sum starts at null and accumulates with Quantity.SaveSum; with no
                        // storage areas the loop never runs and the sum stays null.
                        sumAreaQuantity = Quantity.SaveSum(sumAreaQuantity, area.AssignedValue);
                    }

                    // A null sum, from an empty area list, always fails, as does any mismatch:
                    // areas of 4 and 6 match a removal of 10, areas of 4 and 5 do not.
                    if (sumAreaQuantity == null || sumAreaQuantity != target.RemovalQuantity)
                    {
                        var ts = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                        string result = ts.GetLanguageString("PleaseAssignRightValuesInAreaAssignment");
                        context.AddErrorResult(PrimaryProperty, result);
                    }
                }
            }
        }


        #endregion

        #region Private Methodes

        /// <summary>
        /// Reads one position row from the reader. Most values go through their property setters,
        /// while the quantities and own texts are set inside BypassPropertyChecks. At the end the
        /// betterment lists are created and validation runs, so a freshly loaded row can already
        /// carry broken rules.
        /// </summary>
        protected override void FetchObject(SafeDataReader dr)
        {
            Absolute = dr.GetBoolean(PackingListPositionColumns.Absolute.ToString());
            ArticleId = dr.GetInt64(PackingListPositionColumns.ArticleId.ToString());
            ArticleNumber = dr.GetString(PackingListPositionColumns.ArticleNumber.ToString());
            BuyingPriceList = dr.GetDecimal(PackingListPositionColumns.BuyingPriceList.ToString());
            BuyingPricePosition = dr.GetDecimal(PackingListPositionColumns.BuyingPricePosition.ToString());
            ColorId = dr.GetInt64(PackingListPositionColumns.ColorId.ToString());
            DateInsert = dr.GetSmartDate(PackingListPositionColumns.DateInsert.ToString(), DateInsert.EmptyIsMin);
            DirectDispatch = dr.GetBoolean(PackingListPositionColumns.DirectDispatch.ToString());
            DiscountArticle = dr.GetBoolean(PackingListPositionColumns.DiscountArticle.ToString());
            EarlyDeliveryDateInternal = dr.GetPODate(PackingListPositionColumns.EarlyDeliveryDate.ToString());
            HaveBetterment = dr.GetBoolean(PackingListPositionColumns.HaveBetterment.ToString());
            HaveSubArticle = dr.GetBoolean(PackingListPositionColumns.HaveSubArticle.ToString());
            SetLatestDeliveryDateInternal(dr.GetPODate(PackingListPositionColumns.LatestDeliveryDate.ToString()));
            LinkArticleColorSizeId = dr.GetInt64(PackingListPositionColumns.LinkArticleColorSizeId.ToString());
            MarginValue = dr.GetInt32(PackingListPositionColumns.MarginValue.ToString());
            MyArticleNumber = dr.GetString(PackingListPositionColumns.MyArticleNumber.ToString());
            OwnerId= dr.GetInt64(PackingListPositionColumns.PackingListId.ToString());
            ParentPositionId = dr.GetInt64(PackingListPositionColumns.ParentArticle.ToString());
            LoadProperty(PrintPositionProperty, dr.GetBoolean(PackingListPositionColumns.PrintPosition.ToString()));
            Relay = dr.GetString(PackingListPositionColumns.Relay.ToString());
            RelayComplete = dr.GetBoolean(PackingListPositionColumns.RelayComplete.ToString());
            SalePercent = dr.GetDecimal(PackingListPositionColumns.SalePercent.ToString());
            SaleTaxId = dr.GetInt64(PackingListPositionColumns.SaleTaxId.ToString());
            SaleTaxIsActiv = dr.GetBoolean(PackingListPositionColumns.SaleTaxIsActive.ToString());
            SellingPriceDiscountType = dr.GetBoolean(PackingListPositionColumns.SellingPriceDiscountType.ToString());
            SellingPriceDiscountValue = dr.GetDecimal(PackingListPositionColumns.SellingPriceDiscountValue.ToString());
            SellingPriceList = dr.GetDecimal(PackingListPositionColumns.SellingPriceList.ToString());
            SellingPricePosition = dr.GetDecimal(PackingListPositionColumns.SellingPricePosition.ToString());
            ShowBetterment = dr.GetBoolean(PackingListPositionColumns.ShowBetterment.ToString());
            SizeId = dr.GetInt64(PackingListPositionColumns.SizeId.ToString());
            SortNumber = dr.GetInt32(PackingListPositionColumns.SortNumber.ToString());

            // The supplier currency columns are read by literal column names, not through the
            // PackingListPositionColumns enum.
            SupplierCurrencyId = dr.GetInt64("SupplierCurrencyId");
            SupplierCurrencyFactor = dr.GetDecimal("SupplierCurrencyFactor");
            SupplierCurrencyDialogSign = dr.GetString("SupplierCurrencyDialogSign");

            SupplierId = dr.GetInt64(PackingListPositionColumns.SupplierId.ToString());
            SupplierName = dr.GetString(PackingListPositionColumns.SupplierName.ToString());
            SupplierNameAffex = dr.GetString(PackingListPositionColumns.SupplierNameAffex.ToString());
            WeightUnitFactor = dr.GetFloat(PackingListPositionColumns.WeightUnitFactor.ToString());
            WeightUnitId = dr.GetInt32(PackingListPositionColumns.WeightUnitId.ToString());
            WeightUnitShow = dr.GetString(PackingListPositionColumns.WeightUnitShow.ToString());
            WeightValue = dr.GetDecimal(PackingListPositionColumns.WeightValue.ToString());

            AgentColorName = dr.GetString(PackingListPositionColumns.ColorName.ToString());
            HandleLacs = dr.GetInt64(PackingListPositionColumns.HandleLacs.ToString());

            IndentPositionId = dr.GetInt64(PackingListPositionColumns.IndentPositionId.ToString());

            PrimaryId = dr.GetInt64(PackingListPositionColumns.PackingListPositionId.ToString());
            PrintPositionOnlyPrice = dr.GetBoolean(PackingListPositionColumns.PrintPositionOnlyPrice.ToString());

            // Quantity is loaded from the IndentDeliveryQuantity column, not from a column of its
            // own.
            LoadProperty(QuantityProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, "IndentDeliveryQuantity"));
            AgentSizeName = dr.GetString(PackingListPositionColumns.SizeName.ToString());
            // The raw row version is kept here for the later update and delete commands.
            _timestamp = (byte[])dr[PackingListPositionColumns.TIMESTAMP.ToString()];
            CustomerToAppoint = dr.GetBoolean(PackingListPositionColumns.CustomerToAppoint.ToString());
            ToHoldOutForCustomer = dr.GetBoolean(PackingListPositionColumns.ToHoldOutForCustomer.ToString());
            IsTemp = dr.GetBoolean(PackingListPositionColumns.IsTemp.ToString());
            RelayEK = dr.GetString(PackingListPositionColumns.RelayEK.ToString());
            IsProductionArticle = dr.GetBoolean(PackingListPositionColumns.IsProductionArticle.ToString());

            IndentPositionBaseId = (long?) dr.GetValue(PackingListPositionColumns.IndentPositionBaseId.ToString());

			// BypassPropertyChecks sets these properties without the per-property rule and
			// authorization checks that normal setters run.
			using (BypassPropertyChecks)
			{
                ArticleCountryOfOriginId = (int?)dr.GetValue("ArticleCountryOfOriginId");
                PackageExpenseUnit = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "PackageExpenseUnit");
				MinimumPurchaseOrderQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "MinimumPurchaseOrderQuantity");
				BuyingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "BuyingPriceBaseQuantity");
				SellingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "SellingPriceBaseQuantity");
				PurchaseOrderBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "PurchaseOrderBaseQuantity");
                // Each packing quantity is assigned both as the current value and as its OnLoad
                // snapshot. Current value and snapshot therefore start equal, and the next save
                // books only later changes.
                DeliveryQuantity = DeliveryQuantityOnLoad = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "DeliveryQuantity");
                RemovalQuantity = RemovalQuantityOnLoad = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "RemovalQuantity");
                IndentDeliveryQuantity = IndentDeliveryQuantityOnLoad = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "IndentDeliveryQuantity");
                // PackingAmountMaximum also comes from the IndentDeliveryQuantity column, so the
                // loaded indent delivery becomes the cap the rule checks.
                PackingAmountMaximum = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "IndentDeliveryQuantity");
				OwnTextArticleName = dr.GetString("OwnTextArticleName");
				OwnTextArticleDescription = dr.GetString("OwnTextArticleDescription");
				OwnTextPurchaseOrderText = dr.GetString("OwnTextPurchaseOrderText");
				OwnTextInternText = dr.GetString("OwnTextInternText");
				OwnTextTenderPositionText = dr.GetString("OwnTextTenderPositionText");
				OwnTextPackingListInvoiceText = dr.GetString("OwnTextPackingListInvoiceText");
				OwnTextIndentConfirmationText = dr.GetString("OwnTextIndentConfirmationText");
                OwnTextLanguage = (Language)dr.GetString("OwnTextLanguage");

			}
            	
            //packingListBetterments. normal behaviour, not changed
            CreateLists();


            //// check rules
            CheckValidationRules();
        }

        /// <summary>
        /// Fills the create command with every persisted field. PackingListId comes from the
        /// parent, which must be a POBusinessBase&lt;TP&gt;, otherwise the cast throws. The new id
        /// and row version come back through output parameters that PostInsert reads.
        /// </summary>
        protected override void PrepareInsert<TP>(SqlCommand cm, TP parent)
        {
            SQLPackingListPosition.CreateNew.PrepareSqlCommand(cm);

            // Parameter zuordnen

            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.Absolute), Absolute);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.ArticleId), ArticleId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.ArticleNumber), ArticleNumber);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.BuyingPriceList), BuyingPriceList);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.BuyingPricePosition), BuyingPricePosition);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.ColorId), ColorId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.ColorName), AgentColorName);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.DirectDispatch), DirectDispatch);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.DiscountArticle), DiscountArticle);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.EarlyDeliveryDate), EarlyDeliveryDateInternal.DBValue);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.HandleLacs), HandleLacs);
            // HaveBetterment is written from the actual betterment count, not from the
            // HaveBetterment property.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.HaveBetterment), !(PackingListBetterments.Count == 0));
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.HaveSubArticle), HaveSubArticle);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.LatestDeliveryDate), LatestDeliveryDateInternal.DBValue);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.LinkArticleColorSizeId), LinkArticleColorSizeId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.MarginValue), MarginValue);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.MyArticleNumber), MyArticleNumber);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.PackingListId), ((POBusinessBase<TP>)parent).PrimaryId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.ParentArticle), ParentPositionId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.PrintPosition), PrintPosition);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.PrintPositionOnlyPrice), PrintPositionOnlyPrice);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.Relay), Relay);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.RelayComplete), RelayComplete);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.SalePercent), SalePercent);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.SaleTaxId), SaleTaxId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.SaleTaxIsActive), SaleTaxIsActiv);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.SellingPriceDiscountType), SellingPriceDiscountType);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.SellingPriceDiscountValue), SellingPriceDiscountValue);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.SellingPriceList), SellingPriceList);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.SellingPricePosition), SellingPricePosition);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.ShowBetterment), ShowBetterment);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.SizeId), SizeId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.SizeName), AgentSizeName);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.SortNumber), SortNumber);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.SupplierId), SupplierId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.SupplierName), SupplierName);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.SupplierNameAffex), SupplierNameAffex);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.WeightUnitFactor), WeightUnitFactor);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.WeightUnitId), WeightUnitId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.WeightUnitShow), WeightUnitShow);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.WeightValue), WeightValue);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.IndentPositionId), IndentPositionId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.CustomerToAppoint), CustomerToAppoint);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.ToHoldOutForCustomer), ToHoldOutForCustomer);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.IsTemp), IsTemp);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.RelayEK), RelayEK);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.IsProductionArticle), IsProductionArticle);
            // A missing IndentPositionBaseId is sent as DBNull.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.IndentPositionBaseId), IndentPositionBaseId.HasValue ? (object)IndentPositionBaseId : DBNull.Value);


            // Output parameter: its input value is the current PrimaryId, and PostInsert reads the
            // generated id from it.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.NewPackingListPositionId), PrimaryId).Direction = ParameterDirection.Output;
            
            var parameter = cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.NewTIMESTAMP), _timestamp);
            parameter.Direction = ParameterDirection.Output;
            // Declared as a timestamp, so the command returns the new row version bytes in it.
            parameter.SqlType = SqlType.Timestamp;

			using (BypassPropertyChecks)
			{
				cm.Parameters.Add("ArticleCountryOfOriginId", SqlType.Int).Value = ArticleCountryOfOriginId.HasValue ? (object)ArticleCountryOfOriginId.Value : DBNull.Value;
				QuantitySqlConverter.FillCommand(cm, "BuyingPriceBaseQuantity", BuyingPriceBaseQuantity);
				QuantitySqlConverter.FillCommand(cm, "PurchaseOrderBaseQuantity", PurchaseOrderBaseQuantity);
				QuantitySqlConverter.FillCommand(cm, "SellingPriceBaseQuantity", SellingPriceBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "PackageExpenseUnit", PackageExpenseUnit);
                QuantitySqlConverter.FillCommand(cm, "IndentDeliveryQuantity", IndentDeliveryQuantity);
                QuantitySqlConverter.FillCommand(cm, "RemovalQuantity", RemovalQuantity);
                QuantitySqlConverter.FillCommand(cm, "DeliveryQuantity", DeliveryQuantity);
                QuantitySqlConverter.FillCommand(cm, "MinimumPurchaseOrderQuantity", MinimumPurchaseOrderQuantity);
				cm.Parameters.Add("SupplierCurrencyId", SqlType.BigInt).Value = SupplierCurrencyId;
				// SupplierCurrencyFactor is sent with precision 16 and scale 6, that is, up to ten
				// integer digits and six decimals.
				parameter = cm.Parameters.Add("SupplierCurrencyFactor", SqlType.Decimal);
				parameter.Value = SupplierCurrencyFactor;
				parameter.Precision = 16;
				parameter.Scale = 6;
				cm.Parameters.Add("OwnTextArticleName", SqlType.VarChar).Value = OwnTextArticleName;
				cm.Parameters.Add("OwnTextArticleDescription", SqlType.VarChar).Value = OwnTextArticleDescription;
				cm.Parameters.Add("OwnTextPurchaseOrderText", SqlType.VarChar).Value = OwnTextPurchaseOrderText;
				cm.Parameters.Add("OwnTextInternText", SqlType.VarChar).Value = OwnTextInternText;
				cm.Parameters.Add("OwnTextTenderPositionText", SqlType.VarChar).Value = OwnTextTenderPositionText;
				cm.Parameters.Add("OwnTextPackingListInvoiceText", SqlType.VarChar).Value = OwnTextPackingListInvoiceText;
				cm.Parameters.Add("OwnTextIndentConfirmationText", SqlType.VarChar).Value = OwnTextIndentConfirmationText;
				cm.Parameters.Add("OwnTextLanguage", SqlType.VarChar).Value = OwnTextLanguage;
			}

        }
        /// <summary>
        /// Must run after the command has executed. It copies the generated id and row version from
        /// the output parameters; the id cast throws if the returned value is not a long.
        /// </summary>
        protected override void PostInsert<TP>(SqlConnection con, SqlCommand cm, TP parent)
        {
            PrimaryId = (long)cm.Parameters[SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.NewPackingListPositionId)].Value;
            _timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_CreateNewParameter.NewTIMESTAMP)].Value;
        }

        /// <summary>
        /// Books the inserted quantities to the indent manager data, then moves the snapshots to
        /// the saved values. The order matters: resetting the snapshots first would make the
        /// differences zero, and skipping the reset would book the same change again on the next
        /// save.
        /// </summary>
        protected override void AfterInsert<TP>(TP parent)
        {
            base.AfterInsert<TP>(parent);

            UpdateIndentManagerData(parent);

            RemovalQuantityOnLoad = RemovalQuantity;
            DeliveryQuantityOnLoad = DeliveryQuantity;
            IndentDeliveryQuantityOnLoad = IndentDeliveryQuantity;
        }

        /// <summary>
        /// The update command carries only the id, the row version and the three packing
        /// quantities; no other field of the object is written by it.
        /// </summary>
        protected override void PrepareUpdate<TP>(SqlCommand cm, TP parent)
        {

            SQLPackingListPosition.Update.PrepareSqlCommand(cm);

            // Parameter zuordnen
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_UpdateParameter.PackingListPositionId), PrimaryId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_UpdateParameter.TIMESTAMP), _timestamp);

            using (BypassPropertyChecks)
            {
                QuantitySqlConverter.FillCommand(cm, "DeliveryQuantity", DeliveryQuantity);
                QuantitySqlConverter.FillCommand(cm, "IndentDeliveryQuantity", IndentDeliveryQuantity);
                QuantitySqlConverter.FillCommand(cm, "RemovalQuantity", RemovalQuantity);
            }

            // The same _timestamp is sent as input and declared as output; PostUpdate then
            // replaces the field with the returned version.
            var parameter = cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_UpdateParameter.NewTIMESTAMP), _timestamp);
            parameter.Direction = ParameterDirection.Output;
            parameter.SqlType = SqlType.Timestamp;
        }

        /// <summary>
        /// Keeps the row version current, so a following update or delete still matches the row.
        /// </summary>
        protected override void PostUpdate<TP>(SqlCommand cm, TP parent)
        {

            _timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(TableEnums.CSLA_PackingListPosition_UpdateParameter.NewTIMESTAMP)].Value;
        }

        /// <summary>
        /// Same order as AfterInsert: book the change since the snapshot, then move the snapshot
        /// forward. Example: loaded removal 10, now 12; this save books +2, and a second save
        /// without edits books nothing.
        /// </summary>
        protected override void AfterUpdate<TP>(TP parent)
        {
            base.AfterUpdate<TP>(parent);

            UpdateIndentManagerData(parent);

            RemovalQuantityOnLoad = RemovalQuantity;
            DeliveryQuantityOnLoad = DeliveryQuantity;
            IndentDeliveryQuantityOnLoad = IndentDeliveryQuantity;
        }

        /// <summary>
        /// Saves the betterments first, then rebuilds the storage area links from StorageAreaList
        /// and saves them through the data portal.
        /// </summary>
        protected override void UpdateChildren<TP>(SqlConnection cn, TP parent)
        {
            PackingListBetterments.Update(cn, this);

            this.StorageAreaList.MarkAsOld();

            StorageAreaPackingListPosition packingListStorageArea;
            foreach (StorageArea area in StorageAreaList)
            {
                // Looks up an existing link by position id, storage location and storage area.
                packingListStorageArea = StorageAreaPackingListPositions.GetItem(PrimaryId, area.StorageLocationId, area.StorageAreaId);

                // A link is written when the area has a null or non-zero assigned value, or when a
                // link already exists; only a zero assignment without a link is skipped. Example:
                // area A assigned 5 without a link gets a new link of 5, area B assigned 0 without
                // a link is skipped, and area C assigned 0 with an existing link of 3 gets 0.
                if (area.AssignedValue == null || area.AssignedValue.Amount != 0 || packingListStorageArea != null)
                {
                    if (packingListStorageArea == null)
                    {
                        packingListStorageArea = StorageAreaPackingListPositions.AddNew();
                        packingListStorageArea.PackingListPositionId = PrimaryId;
                        packingListStorageArea.StorageLocationId = area.StorageLocationId;
                        packingListStorageArea.StorageAreaId = area.StorageAreaId;
                    }

                    packingListStorageArea.Quantity = area.AssignedValue;
                }
            }

            // Second pass: links left with a null or zero quantity are collected and removed, so
            // area C above is dropped. Collecting them first avoids changing the list while it is
            // being enumerated.
            List<StorageAreaPackingListPosition> itemsToDelete = new List<StorageAreaPackingListPosition>();
            foreach(var item in StorageAreaPackingListPositions)
            {
                if (item.Quantity == null || item.Quantity.Amount == 0)
                    itemsToDelete.Add(item);
            }

            foreach (var item in itemsToDelete)
                StorageAreaPackingListPositions.Remove(item);

            // Saves the link list, passing the parent and this position to the data portal.
            DataPortal.UpdateChild(StorageAreaPackingListPositions, parent, this);
        }

        /// <summary>
        /// Runs only for a PackingList parent whose OrderId is 0; any other parent leaves the
        /// indent manager data untouched. It loads the data item for IndentPositionId, books the
        /// change in removal and indent delivery since the snapshot, and saves the item.
        /// </summary>
        private void UpdateIndentManagerData(object parent)
        {
            if(parent is PackingList && (parent as PackingList).OrderId == 0)
            {
                var indentManagerData = IndentManagerPositionDataItem.GetByIndentPositionId(IndentPositionId);

                // Example: snapshot removal 10 and indent delivery 8, now 12 and 9. Packable falls
                // by 1 and deliverable rises by 2.
                indentManagerData.CustomerQuantityPackable -= DifferenceIndentDeliveryQuantityOnLoad;
                indentManagerData.CustomerQuantityDeliverable += DifferenceRemovalQuantityOnLoad;

                // The part of the removal change that did not go to the indent position, here 2 -
                // 1 = 1, is added to both the reserved quantity and the correction quantity.
                var deliveryDifference = DifferenceRemovalQuantityOnLoad - DifferenceIndentDeliveryQuantityOnLoad;
                indentManagerData.ArticleQuantityReservated += deliveryDifference;
                indentManagerData.IndentQuantityCorrection += deliveryDifference;

                indentManagerData.Save();
            }
        }

        /// <summary>
        /// Builds an inline SQL batch. It refuses to delete when the owning packing list is
        /// cancelled or closed (PackingListNotEditable). It deletes the row only while the row
        /// version still matches, otherwise it raises PackingListPositionChanged, and it then
        /// deletes the betterments and storage area links. The CATCH block re-raises the error with
        /// its original message, severity and state.
        /// </summary>
        protected override void PrepareDelete<TP>(SqlCommand cm, Models.Criterias.GetByIdCriteria criteria, TP parent)
        {

            cm.CommandType = CommandType.Text;
            cm.CommandText = @"
BEGIN TRY

    -- prüfen, ob die Packliste geschlossen ist
    IF EXISTS (SELECT * FROM [PackingList] WHERE ([PackingList].[IsCanceled] = 1 OR [PackingList].[IsClosed] = 1) AND [PackingList].[PackingListId] = (SELECT [PackingListPosition].[PackingListId] FROM [PackingListPosition] WHERE [PackingListPosition].[PackingListPositionId] = @PackingListPositionId))
    BEGIN
        RAISERROR ('PackingListNotEditable', 16, 1) WITH log;
    END

    DELETE FROM [PackingListPosition] WHERE [PackingListPosition].[PackingListPositionId] = @PackingListPositionId AND [PackingListPosition].[TIMESTAMP] = @TimeStamp
    IF @@ROWCOUNT = 0
    BEGIN
        RAISERROR ('PackingListPositionChanged', 16, 1);
    END
    DELETE FROM [PackingListBetterment] WHERE [PackingListBetterment].[PackingListPositionId] = @PackingListPositionId
    DELETE FROM [StorageAreaPackingListPosition] WHERE [StorageAreaPackingListPosition].[PackingListPositionId] = @PackingListPositionId

END TRY
BEGIN CATCH
    DECLARE @ErrorMessage NVARCHAR(4000);
    DECLARE @ErrorSeverity INT;
    DECLARE @ErrorState INT;

    SELECT 
        @ErrorMessage = ERROR_MESSAGE(),
        @ErrorSeverity = ERROR_SEVERITY(),
        @ErrorState = ERROR_STATE();

    -- Use RAISERROR inside the CATCH block to return error
    -- information about the original error that caused
    -- execution to jump to the CATCH block.
    RAISERROR (@ErrorMessage, -- Message text.
               @ErrorSeverity, -- Severity.
               @ErrorState -- State.
               );
END CATCH;";

        // The batch needs both parameters; the row version makes the delete fail if another save
        // changed the row since it was read.
        cm.Parameters.Add("PackingListPositionId", SqlType.BigInt).Value = PrimaryId;
        cm.Parameters.Add("TimeStamp", SqlType.Timestamp).Value = _timestamp;
        }

        /// <summary>
        /// Sets every quantity to zero, so each difference equals minus its snapshot, then books
        /// them. A position loaded with removal 10 and indent delivery 8 returns 8 to packable,
        /// takes 10 off deliverable and lowers reserved and correction by 2.
        /// </summary>
        protected override void AfterDelete<TP>(SqlConnection cm, Models.Criterias.GetByIdCriteria criteria, TP parent)
        {
            base.AfterDelete(cm, criteria, parent);

            // SetQuantity must come before UpdateIndentManagerData; in the other order the
            // differences would still reflect only the edits since the last save.
            SetQuantity(DeliveryQuantity.CreateZero());

            UpdateIndentManagerData(parent);
        }
        #endregion
        #region Factory Methods
        /// <summary>
        /// Factory method. Creates a new <see cref="PackingListPosition" /> object.
        /// </summary>
        /// <returns>A reference to the created <see cref="PackingListPosition" /> object.</returns>
        [RunLocal]
        public static PackingListPosition NewObject()
        {
            // CreateUniqueId is called before the object is returned; its quantities and storage
            // lists start unset.
            PackingListPosition obj = new PackingListPosition();
            obj.CreateUniqueId();
            return obj;
        }

        internal static PackingListPosition GetObject(SafeDataReader dr)
        {
            // Builds a position from the reader's current row through the protected constructor.
            return new PackingListPosition(dr);
        }

        /// <summary>
        /// Creates a new object from the specified data reader.
        /// </summary>
        /// <param name="dr">The data reader containing the source record.</param>
        protected PackingListPosition(SafeDataReader dr)
        {
            // Rows are loaded through FetchObject, which also runs validation; a loaded row is stored.
            FetchObject(dr);
            // MarkOld clears the new and dirty flags set by the assignments in FetchObject, so a
            // later save takes the update path instead of insert.
            MarkOld();
        }

        /// <summary>
        /// It is used for creating a new empty object.
        /// </summary>
        protected PackingListPosition()
        {
            // Prevent direct creation
            // Use factory methods instead

        }
        #endregion



        /// <summary>
        /// Sets the storage area assignment. Can be used if board members are known and therefore a pre selection of the
        /// storage areas can be offered for assignment.
        /// </summary>
        /// <param name="areaList"></param>
        public void SetStorageAreaList(StorageAreaList areaList)
        {
            // LoadProperty replaces the list without running rules or marking the object dirty.
            // Quantity is rechecked only when an area in the new list later reports an
            // AssignedValue change.
            LoadProperty(StorageAreaListProperty, areaList);
        }


        /// <summary>
        /// Fixes the actuall quantity of the indent position. Required to track if the quantity was changed after
        /// packing list position creation to make a new saveable operation possible.
        /// </summary>
        public void SetQuantityFixed()
        {
            // Records the current IndentDeliveryQuantity as the fixed value without running rules;
            // from then on the rule's first check compares against it.
            LoadProperty(QuantityFixedToProperty, IndentDeliveryQuantity);
        }

        /// <summary>
        /// Fill the indent position data to the packing list position.
        /// </summary>
        /// <param name="indentPosition"></param>
        public void FillData(IndentPosition indentPosition)
        {
            // Copies article, price, supplier, weight and text data from the indent position
            // through the property setters, so each setter's rules run. The delivery, removal and
            // indent delivery quantities are not among the copied values.
            Absolute = indentPosition.Absolute;
            AgentColorName = indentPosition.AgentColorName;
            AgentSizeName = indentPosition.AgentSizeName;
            ArticleId = indentPosition.ArticleId;
            ArticleNumber = indentPosition.ArticleNumber;
            BuyingPriceList = indentPosition.BuyingPriceList;
            BuyingPricePosition = indentPosition.BuyingPricePosition;
            ColorId = indentPosition.ColorId;
            DirectDispatch = indentPosition.DirectDispatch;
            DiscountArticle = indentPosition.DiscountArticle;
            EarlyDeliveryDate = indentPosition.EarlyDeliveryDate;
            HandleLacs = indentPosition.HandleLacs;
            HaveBetterment = indentPosition.HaveBetterment;
            HaveSubArticle = indentPosition.HaveSubArticle;
            // Links this position to the indent position; UpdateIndentManagerData uses this id to
            // find its data item.
            IndentPositionId = indentPosition.PrimaryId;
            LatestDeliveryDate = indentPosition.LatestDeliveryDate;
            LinkArticleColorSizeId = indentPosition.LinkArticleColorSizeId;
            MarginValue = indentPosition.MarginValue;
            MyArticleNumber = indentPosition.MyArticleNumber;
            ParentPositionId = indentPosition.ParentPositionId;
            // PrintPosition is loaded, not set, so its rules do not run and no dirty mark is set
            // for it.
            LoadProperty(PrintPositionProperty, indentPosition.PrintPosition);
            PrintPositionOnlyPrice = indentPosition.PrintPositionOnlyPrice;
            Relay = indentPosition.Relay;
            RelayComplete = indentPosition.RelayComplete;
            SalePercent = indentPosition.SalePercent;
            SaleTaxId = indentPosition.SaleTaxId;
            SaleTaxIsActiv = indentPosition.SaleTaxIsActiv;
            SellingPriceDiscountType = indentPosition.SellingPriceDiscountType;
            SellingPriceDiscountValue = indentPosition.SellingPriceDiscountValue;
            SellingPriceList = indentPosition.SellingPriceList;
            SellingPricePosition = indentPosition.SellingPricePosition;
            ShowBetterment = indentPosition.ShowBetterment;
            SizeId = indentPosition.SizeId;
            SortNumber = indentPosition.SortNumber;
            SupplierCurrencyId = indentPosition.SupplierCurrencyId;
            SupplierCurrencyFactor = indentPosition.SupplierCurrencyFactor;
            SupplierCurrencyDialogSign = indentPosition.SupplierCurrencyDialogSign;
            SupplierId = indentPosition.SupplierId;
            SupplierName = indentPosition.SupplierName;
            SupplierNameAffex = indentPosition.SupplierNameAffex;
            WeightUnitFactor = indentPosition.WeightUnitFactor;
            WeightUnitId = indentPosition.WeightUnitId;
            WeightUnitShow = indentPosition.WeightUnitShow;
            WeightValue = indentPosition.WeightValue;
            ArticleCountryOfOriginId = indentPosition.ArticleCountryOfOriginId;
            PackageExpenseUnit = indentPosition.PackageExpenseUnit;
            MinimumPurchaseOrderQuantity = indentPosition.MinimumPurchaseOrderQuantity;
            BuyingPriceBaseQuantity = indentPosition.BuyingPriceBaseQuantity;
            PurchaseOrderBaseQuantity = indentPosition.PurchaseOrderBaseQuantity;
            SellingPriceBaseQuantity = indentPosition.SellingPriceBaseQuantity;
            CustomerTextArticleName = indentPosition.CustomerTextArticleName;
            CustomerTextArticleDescription = indentPosition.CustomerTextArticleDescription;
            CustomerTextInternText = indentPosition.CustomerTextInternText;
            CustomerTextTenderPositionText = indentPosition.CustomerTextTenderPositionText;
            CustomerTextPackingListInvoiceText = indentPosition.CustomerTextPackingListInvoiceText;
            CustomerTextIndentConfirmationText = indentPosition.CustomerTextIndentConfirmationText;
            CustomerTextLanguage = indentPosition.CustomerTextLanguage;
            SupplierTextArticleName = indentPosition.SupplierTextArticleName;
            SupplierTextArticleDescription = indentPosition.SupplierTextArticleDescription;
            SupplierTextInternText = indentPosition.SupplierTextInternText;
            SupplierTextPurchaseOrderText = indentPosition.SupplierTextPurchaseOrderText;
            SupplierTextLanguage = indentPosition.SupplierTextLanguage;
            OwnTextArticleName = indentPosition.OwnTextArticleName;
            OwnTextArticleDescription = indentPosition.OwnTextArticleDescription;
            OwnTextPurchaseOrderText = indentPosition.OwnTextPurchaseOrderText;
            OwnTextInternText = indentPosition.OwnTextInternText;
            OwnTextTenderPositionText = indentPosition.OwnTextTenderPositionText;
            OwnTextPackingListInvoiceText = indentPosition.OwnTextPackingListInvoiceText;
            OwnTextIndentConfirmationText = indentPosition.OwnTextIndentConfirmationText;
            OwnTextLanguage = indentPosition.OwnTextLanguage;

            //packingListBetterments. normal behaviour, not changed
            CreateLists();

        }

        /// <summary>
        /// Used to meet requirements from packing list position for splitting a position.
        /// </summary>
        /// <param name="quantity"></param>
        public void SetQuantity(Quantity quantity)
        {
            // Sets all five quantities to the same value. That satisfies the rule's relations
            // between them: delivery equals removal, indent delivery equals its new maximum, and
            // removal minus indent delivery is zero. The storage area sum and a fixed quantity can
            // still fail.
            DeliveryQuantity = quantity;
            RemovalQuantity = quantity;
            IndentDeliveryQuantity = quantity;
            Quantity = quantity;
            PackingAmountMaximum = quantity;
        }


        /// <summary>
        /// Re-runs Quantity's rules whenever a child reports an AssignedValue change, so editing a
        /// storage area amount revalidates the area sum; other child changes only reach the base
        /// handler.
        /// </summary>
        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);
            if (e.PropertyChangedArgs != null && e.PropertyChangedArgs.PropertyName == "AssignedValue")
            {
                BusinessRules.CheckRules(QuantityProperty);
            }
        }


        /// <summary>
        /// The setter calls SetProperty only when the value actually changes.
        /// </summary>
        public override decimal BuyingPricePosition
        {
            get
            {
                return GetProperty(BuyingPricePositionProperty);
            }
            set
            {
                if (BuyingPricePosition != value)
                {
                    SetProperty(BuyingPricePositionProperty, value);
                }
            }
        }

        /// <summary>
        /// Buying price is the position total plus the buying price of every betterment.
        /// </summary>
        protected override decimal CalculateBuyingPrice()
        {
            // Example: a position total of 100 with betterments costing 5 and 7 gives 112; with no
            // betterments the result is the position total alone.
            decimal total = BuyingPricePositionTotal;
            foreach (PackingListBetterment betterment in PackingListBetterments)
            {
                total = total + betterment.BuyingPrice;
            }
            return total;
        }

        protected override decimal CalculateBuyingPriceEuro()
        {
            // Same sum, built from the Euro values of the position and of each betterment.
            decimal total = BuyingPricePositionTotalEuro;
            foreach (PackingListBetterment betterment in PackingListBetterments)
            {
                total = total + betterment.BuyingPriceEuro;
            }
            return total;
        }

        /// <summary>
        /// Selling price starts from the discounted position price, then adds each betterment's
        /// selling price.
        /// </summary>
        protected override decimal CalculateSellingPrice()
        {
            // Example: a discounted position price of 90 with betterments selling at 10 and 15
            // gives 115.
            decimal total = SellingPricePositionWithDiscount;
            foreach (PackingListBetterment betterment in PackingListBetterments)
            {
                total = total + betterment.SellingPrice;
            }
            return total;
        }
    }
}
