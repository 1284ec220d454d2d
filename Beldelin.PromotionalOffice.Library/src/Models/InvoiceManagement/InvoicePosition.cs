/*
 * Represents one position of an invoice as a CSLA child business object. It loads the position
 * from a SafeDataReader row, writes it through a prepared insert command, and computes selling,
 * buying and tax amounts. Each position owns a list of betterments and a list of sub-articles.
 * Quantity, customer and price-group changes are pushed down into the betterments, and their
 * prices are added into this position's totals. Insert sets the owning invoice id, runs the insert
 * to obtain the new primary key, marks the object old, and only then saves both child lists so
 * they can refer to the new key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Csla;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Devart.Data.SqlServer;
using JetBrains.Annotations;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.DialogModels;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement.Queries;
using Beldelin.PromotionalOffice.Common;
using TableEnums = Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.InvoiceManagement
{
    /// <summary>
    /// Invoice position built on the shared purchase-order position base. Most pricing, text and
    /// article fields are inherited; this class adds invoice-specific fields, the betterment and
    /// sub-article lists, and the SQL mapping for the invoice position tables. Validity and
    /// dirtiness also take the betterment list into account, so a changed or invalid betterment
    /// makes the whole position dirty or invalid.
    /// </summary>
    [Serializable]
    public class InvoicePosition : POPositionBase<InvoicePosition>, IArticleCRM
    {
        /// <summary>
        /// Registered CSLA field. The fetch stores it with LoadProperty, and the insert reads it
        /// with ReadProperty, so neither path runs its rules or authorization.
        /// </summary>
        private static readonly PropertyInfo<bool> SaleTaxFreeProperty =
            RegisterProperty<bool>(p => p.SaleTaxFree);

        /// <summary>
        /// Quantity already covered by credit notes. It can be null; the insert then writes a zero
        /// quantity instead.
        /// </summary>
        private static readonly PropertyInfo<Quantity> QuantityOnCreditNotesProperty =
            RegisterProperty<Quantity>(p => p.QuantityOnCreditNotes);

        /// <summary>
        /// Money amount already covered by credit notes, read from and stored in the
        /// "AmountOnCreditNotes" column.
        /// </summary>
        private static readonly PropertyInfo<decimal> AmountOnCreditNotesProperty =
            RegisterProperty<decimal>(p => p.AmountOnCreditNotes);

        private static readonly PropertyInfo<string> JobReferenceProperty =
            RegisterProperty<string>(p => p.JobReference);

        private static readonly PropertyInfo<string> DeliveryNoticeProperty =
            RegisterProperty<string>(p => p.DeliveryNotice);

        private static readonly PropertyInfo<string> ContactNoticeProperty =
            RegisterProperty<string>(p => p.ContactNotice);

        /// <summary>
        /// Tri-state flag. Together with rootId it decides BelongsToProductionArticle: a null value
        /// on a position that has a root counts as belonging to a production article. The insert
        /// writes null as DBNull.
        /// </summary>
        private static readonly PropertyInfo<bool?> AutoAddWithUseProductSupplierProperty =
            RegisterProperty<bool?>(p => p.AutoAddWithUseProductSupplier);

        /// <summary>
        /// Link to the indent position this invoice position came from. The setter is internal, so
        /// only code in this assembly can relink it.
        /// </summary>
        private static readonly PropertyInfo<long> IndentPositionIdProperty =
            RegisterProperty<long>(p => p.IndentPositionId);

        /// <summary>
        /// Link to the LieferscheinPositionId row as stored in the database. It is settable only
        /// inside this assembly and is passed to the insert unchanged.
        /// </summary>
        private static readonly PropertyInfo<long> LieferscheinPositionIdProperty =
            RegisterProperty<long>(p => p.LieferscheinPositionId);

        /// <summary>
        /// Nullable user id. The fetch reads it through a nullable cast, and the insert sends
        /// DBNull when it has no value.
        /// </summary>
        private static readonly PropertyInfo<long?> IndentAdministrativeUserIdProperty =
            RegisterProperty<long?>(p => p.IndentAdministrativeUserId);

        #region Properties

        public bool SaleTaxFree
        {
            get { return GetProperty(SaleTaxFreeProperty); }
            set { SetProperty(SaleTaxFreeProperty, value); }
        }

        public Quantity QuantityOnCreditNotes
        {
            get { return GetProperty(QuantityOnCreditNotesProperty); }
            set { SetProperty(QuantityOnCreditNotesProperty, value); }
        }

        public decimal AmountOnCreditNotes
        {
            get { return GetProperty(AmountOnCreditNotesProperty); }
            set { SetProperty(AmountOnCreditNotesProperty, value); }
        }

        public string JobReference
        {
            get { return GetProperty(JobReferenceProperty); }
            set { SetProperty(JobReferenceProperty, value); }
        }

        public string DeliveryNotice
        {
            get { return GetProperty(DeliveryNoticeProperty); }
            set { SetProperty(DeliveryNoticeProperty, value); }
        }

        public string ContactNotice
        {
            get { return GetProperty(ContactNoticeProperty); }
            set { SetProperty(ContactNoticeProperty, value); }
        }

        public bool? AutoAddWithUseProductSupplier
        {
            get { return GetProperty(AutoAddWithUseProductSupplierProperty); }
            set { SetProperty(AutoAddWithUseProductSupplierProperty, value); }
        }

        public long IndentPositionId
        {
            get { return GetProperty(IndentPositionIdProperty); }
            internal set { SetProperty(IndentPositionIdProperty, value); }
        }

        public long LieferscheinPositionId 
        {
            get { return GetProperty(LieferscheinPositionIdProperty); }
            internal set { SetProperty(LieferscheinPositionIdProperty, value); }
        }

        public long? IndentAdministrativeUserId
        {
            get { return GetProperty(IndentAdministrativeUserIdProperty); }
            set { SetProperty(IndentAdministrativeUserIdProperty, value); }
        }
        /// <summary>
        /// Only the tax part of the selling price, rounded to cents. With a CalculateSellingPrice
        /// of 200.00 and SalePercent 19 the result is 38.00. When SaleTaxIsActiv is false the
        /// result is 0.00, whatever the percentage.
        /// </summary>
        public decimal SaleTaxValue
        {
            get
            {
                var positionSellingPrice = CalculateSellingPrice();
                if (SaleTaxIsActiv)
                    positionSellingPrice = positionSellingPrice * SalePercent / 100M;
                else
                    positionSellingPrice = 0M;
                // AwayFromZero rounds a midpoint such as 12.345 up to 12.35, instead of to the
                // even 12.34.
                return Math.Round(positionSellingPrice, 2, MidpointRounding.AwayFromZero);
            }
        }

        public InvoicePositionList InvoiceSubArticles
        {
            get { return invoiceSubArticles; }
        }

        public InvoiceBettermentList InvoiceBetterments
        {
            get { return invoiceBetterments; }
        }

        /// <summary>
        /// A position counts as valid only if its own rules pass and the betterment list is valid
        /// too.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                return base.IsValid && invoiceBetterments.IsValid;
            }
        }

        /// <summary>
        /// Edits to betterments alone make the position dirty, so the parent save treats it as
        /// changed even when no field of its own changed.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                return base.IsDirty || invoiceBetterments.IsDirty;
            }
        }

        /// <summary>
        /// The setter forwards the customer to the betterment list. Betterment prices then use the
        /// same customer as the position; assigning only the base property would leave them on the
        /// old value.
        /// </summary>
        internal override long CustomerId
        {
            get
            {
                return base.CustomerId;
            }

            set
            {
                base.CustomerId = value;
                invoiceBetterments.CustomerId = value;
            }
        }

        /// <summary>
        /// Like CustomerId, the price-group list is forwarded to the betterments so their price
        /// lookups use the same groups as the position.
        /// </summary>
        internal override List<long> PriceGroupSignIdList
        {
            get
            {
                return base.PriceGroupSignIdList;
            }
            set
            {
                base.PriceGroupSignIdList = value;
                invoiceBetterments.PriceGroupSignIdList = value;
            }
        }
        /// <summary>
        /// Net selling price plus tax, rounded to cents. For example, a net 95.00 at 19 percent
        /// gives 113.05. When tax is inactive it returns the net price, still rounded.
        /// </summary>
        public decimal SellingPriceWithTax
        {
            get
            {
                return CalculateSellingPriceWithTax();
            }
        }

        /// <summary>
        /// Backing field rootId is null until assigned. A non-null value is what lets
        /// BelongsToProductionArticle become true.
        /// </summary>
        public long? RootId { get { return rootId; } set { rootId = value; } }

        /// <summary>
        /// IndentId and the IndentNumber parts are plain auto-properties, not registered CSLA
        /// fields. They carry no rules or dirty tracking and are not written by the insert.
        /// </summary>
        public long IndentId { get; internal set; }

        public string IndentNumberSuffix { get; set; }

        public long IndentNumber { get; set; }

        public string IndentNumberPrefix { get; set; }

        /// <summary>
        /// Joins prefix, number and suffix. With prefix "A", number 123 and suffix "-1" it gives
        /// "A123-1". A number of 0 is left out, so the same parts give "A-1". The invariant culture
        /// keeps the number free of group separators.
        /// </summary>
        public string IndentNumberFull
        {
            get
            {
                return string.Format("{0}{1}{2}",
                    IndentNumberPrefix,
                    IndentNumber == 0 ? string.Empty : IndentNumber.ToString(CultureInfo.InvariantCulture),
                    IndentNumberSuffix);
            }
        }

        /// <summary>
        /// True only when the position has a root (rootId set) and AutoAddWithUseProductSupplier is
        /// null. Without a root it is always false.
        /// </summary>
        public bool BelongsToProductionArticle
        {
            get { return rootId == null ? false : AutoAddWithUseProductSupplier == null; }
        }

        /// <summary>
        /// The setter stores the new quantity and then copies it into every betterment, so their
        /// quantity-based prices follow the position. The fetch bypasses this setter and uses
        /// LoadProperty instead.
        /// </summary>
        public override Quantity Quantity
        {
            get { return GetProperty(QuantityProperty); }
            set
            {
                SetProperty(QuantityProperty, value);
                foreach (InvoiceBetterment ib in InvoiceBetterments)
                {
                    // Passes the value read back through the getter, which is the value just
                    // stored.
                    ib.SetQuantity(Quantity);
                }
            }
        }

        #endregion Properties

        #region Business Rules

        /// <summary>
        /// SellingPricePositionRule gets priority 1. The Dependency rule re-runs the
        /// SellingPricePosition rules whenever PrintPosition changes, so a print-setting change
        /// re-checks the price.
        /// </summary>
        protected override void AddCustomRules()
        {
            BusinessRules.AddRule(new SellingPricePositionRule(SellingPricePositionProperty) { Priority = 1 });
            BusinessRules.AddRule(new Dependency(PrintPositionProperty, SellingPricePositionProperty));
        }

        #endregion Business Rules

        #region Constructor

        /// <summary>
        /// MarkAsChild makes this object save only through its parent's update, never through a
        /// data-portal call of its own. Use NewPosition rather than this constructor so the unique
        /// id is set.
        /// </summary>
        protected InvoicePosition()
        {
            MarkAsChild();
        }

        /// <summary>
        /// Used only by GetPosition. It marks the object as a child and loads it from the current
        /// reader row through the inherited Fetch.
        /// </summary>
        private InvoicePosition([NotNull] SafeDataReader dr)
        {
            MarkAsChild();
            Fetch(dr);
        }

        #endregion Constructor

        #region Fetch

        /// <summary>
        /// Copies one reader row into the position. The reader must expose every column named here,
        /// including the indent columns read at the end. A missing column makes the reader throw,
        /// and the whole load fails.
        /// </summary>
        protected override void FetchObject([NotNull] SafeDataReader dr)
        {
            // Inside this block the setters skip authorization and business rules. The half-loaded
            // object therefore does not fire rules on partial data, and GetPosition checks the
            // rules afterwards.
            using (BypassPropertyChecksObject bypassPropertyChecks = BypassPropertyChecks)
            {
                Absolute = dr.GetBoolean(TableEnums.InvoicePositionColumns.Absolute.ToString());
                AgentColorName = dr.GetString(TableEnums.InvoicePositionColumns.AgentColorName.ToString());
                AgentSizeName = dr.GetString(TableEnums.InvoicePositionColumns.AgentSizeName.ToString());

                ArticleId = dr.GetInt64(TableEnums.InvoicePositionColumns.ArticleId.ToString());
                ArticleNumber = dr.GetString(TableEnums.InvoicePositionColumns.ArticleNumber.ToString());

                BuyingPriceList = dr.GetDecimal(TableEnums.InvoicePositionColumns.BuyingPriceList.ToString());
                BuyingPricePosition = dr.GetDecimal(TableEnums.InvoicePositionColumns.BuyingPricePosition.ToString());
                ColorId = dr.GetInt64(TableEnums.InvoicePositionColumns.ColorId.ToString());
                ContactPersonColorName =
                    dr.GetString(TableEnums.InvoicePositionColumns.ContactPersonColorName.ToString());
                ContactPersonSizeName = dr.GetString(TableEnums.InvoicePositionColumns.ContactPersonSizeName.ToString());

                // SupplierColorName and SupplierSizeName come from the CustomerColorName and
                // CustomerSizeName columns. AddInsertParameters writes them back to the parameters
                // of the same names, so this pairing must be kept in both places.
                SupplierColorName = dr.GetString(TableEnums.InvoicePositionColumns.CustomerColorName.ToString());
                SupplierSizeName = dr.GetString(TableEnums.InvoicePositionColumns.CustomerSizeName.ToString());

                DateInsert = dr.GetSmartDate(TableEnums.InvoicePositionColumns.DateInsert.ToString(), DateInsert.EmptyIsMin);
                DirectDispatch = dr.GetBoolean(TableEnums.InvoicePositionColumns.DirectDispatch.ToString());
                DiscountArticle = dr.GetBoolean(TableEnums.InvoicePositionColumns.DiscountArticle.ToString());
                EarlyDeliveryDateInternal = dr.GetPODate(TableEnums.InvoicePositionColumns.EarlyDeliveryDate.ToString());
                HandleLacs = dr.GetInt64(TableEnums.InvoicePositionColumns.HandleLacs.ToString());
                HaveBetterment = dr.GetBoolean(TableEnums.InvoicePositionColumns.HaveBetterment.ToString());
                HaveSubArticle = dr.GetBoolean(TableEnums.InvoicePositionColumns.HaveSubArticle.ToString());
                IndentPositionId = dr.GetInt64(TableEnums.InvoicePositionColumns.IndentPositionId.ToString());
                // The latest delivery date goes through SetLatestDeliveryDateInternal, not a
                // property assignment like EarlyDeliveryDateInternal above.
                SetLatestDeliveryDateInternal(dr.GetPODate(TableEnums.InvoicePositionColumns.LatestDeliveryDate.ToString()));
                LieferscheinPositionId = dr.GetInt64(TableEnums.InvoicePositionColumns.LieferscheinPositionId.ToString());

                LinkArticleColorSizeId = dr.GetInt64(TableEnums.InvoicePositionColumns.LinkArticleColorSizeId.ToString());
                MarginValue = dr.GetInt32(TableEnums.InvoicePositionColumns.MarginValue.ToString());
                MyArticleNumber = dr.GetString(TableEnums.InvoicePositionColumns.MyArticleNumber.ToString());

                ArticleWarning = dr.GetString("ArticleWarning");
                ArticleNotice = dr.GetString("ArticleNotice");

                OwnerId = dr.GetInt64(TableEnums.InvoicePositionColumns.InvoiceId.ToString());
                ParentPositionId = dr.GetInt64(TableEnums.InvoicePositionColumns.ParentArticle.ToString());
                PremiumAllowed = dr.GetBoolean(TableEnums.InvoicePositionColumns.PremiumAllowed.ToString());
                PrimaryId = dr.GetInt64(TableEnums.InvoicePositionColumns.InvoicePositionId.ToString());
                // LoadProperty stores PrintPosition without triggering the Dependency rule on
                // SellingPricePosition during the load.
                LoadProperty(PrintPositionProperty, dr.GetBoolean(TableEnums.InvoicePositionColumns.PrintPosition.ToString()));
                PrintPositionOnlyPrice = dr.GetBoolean(TableEnums.InvoicePositionColumns.PrintPositionOnlyPrice.ToString());

                Relay = dr.GetString(TableEnums.InvoicePositionColumns.Relay.ToString());
                RelayComplete = dr.GetBoolean(TableEnums.InvoicePositionColumns.RelayComplete.ToString());
                SalePercent = dr.GetDecimal(TableEnums.InvoicePositionColumns.SalePercent.ToString());
                SaleTaxId = dr.GetInt64(TableEnums.InvoicePositionColumns.SaleTaxId.ToString());
                SaleTaxIsActiv = dr.GetBoolean(TableEnums.InvoicePositionColumns.SaleTaxIsActive.ToString());
                SelfDefined1 = dr.GetString(TableEnums.InvoicePositionColumns.SelfDefined1.ToString());
                SelfDefined2 = dr.GetString(TableEnums.InvoicePositionColumns.SelfDefined2.ToString());
                SelfDefined3 = dr.GetString(TableEnums.InvoicePositionColumns.SelfDefined3.ToString());
                SelfDefined4 = dr.GetString(TableEnums.InvoicePositionColumns.SelfDefined4.ToString());
                SelfDefined5 = dr.GetString(TableEnums.InvoicePositionColumns.SelfDefined5.ToString());

                SellingPriceDiscountType = dr.GetBoolean(TableEnums.InvoicePositionColumns.DiscountType.ToString());
                SellingPriceDiscountValue = dr.GetDecimal(TableEnums.InvoicePositionColumns.DiscountValue.ToString());
                SellingPriceList = dr.GetDecimal(TableEnums.InvoicePositionColumns.SellingPriceList.ToString());
                SellingPricePosition = dr.GetDecimal(TableEnums.InvoicePositionColumns.SellingPricePosition.ToString());
                ShowBetterment = dr.GetBoolean(TableEnums.InvoicePositionColumns.ShowBetterment.ToString());
                SizeId = dr.GetInt64(TableEnums.InvoicePositionColumns.SizeId.ToString());
                SortNumber = dr.GetInt32(TableEnums.InvoicePositionColumns.SortNumber.ToString());

                SupplierCurrencyId = dr.GetInt64("SupplierCurrencyId");
                SupplierCurrencyFactor = dr.GetDecimal("SupplierCurrencyFactor");
                SupplierCurrencyDialogSign = dr.GetString("SupplierCurrencyDialogSign");

                SupplierId = dr.GetInt64(TableEnums.InvoicePositionColumns.SupplierId.ToString());
                SupplierName = dr.GetString(TableEnums.InvoicePositionColumns.SupplierName.ToString());
                SupplierNameAffex = dr.GetString(TableEnums.InvoicePositionColumns.SupplierNameAffex.ToString());

                UpdateTime = dr.GetSmartDate(TableEnums.InvoicePositionColumns.UpdateTime.ToString(), UpdateTime.EmptyIsMin);
                WeightUnitFactor = dr.GetFloat(TableEnums.InvoicePositionColumns.WeightUnitFactor.ToString());
                WeightUnitId = dr.GetInt32(TableEnums.InvoicePositionColumns.WeightUnitId.ToString());
                WeightUnitShow = dr.GetString(TableEnums.InvoicePositionColumns.WeightUnitShow.ToString());
                WeightValue = dr.GetDecimal(TableEnums.InvoicePositionColumns.WeightValue.ToString());

                // LoadProperty is used so the overridden Quantity setter, with its loop over the
                // betterments, does not run while loading.
                LoadProperty(QuantityProperty, dr.CreateQuantityFromDataReader("Quantity"));

                IsExpense = dr.GetBoolean(TableEnums.InvoicePositionColumns.IsExpense.ToString());
                IsProductionArticle = dr.GetBoolean(TableEnums.InvoicePositionColumns.IsProductionArticle.ToString());

                // Converts the stored enum name back into QuantityTypeEnum. A name that matches no
                // member, including an empty string, makes Enum.Parse throw and aborts the fetch.
                BelongsToQuantityType = (QuantityTypeEnum)(Enum.Parse(typeof(QuantityTypeEnum), dr.GetString("BelongsToQuantityTypeName")));

                // SafeDataReader.GetValue returns null for a database null, so the nullable cast
                // yields null, which is stored as 0. The insert turns 0 back into DBNull, so a
                // null stays null across a save.
                var belongsToPosition = (long?)dr.GetValue(TableEnums.InvoicePositionColumns.BelongsToPosition.ToString());
                BelongsToPosition = belongsToPosition.HasValue ? belongsToPosition.Value : 0;

                CustomerToAppoint = dr.GetBoolean(TableEnums.InvoicePositionColumns.CustomerToAppoint.ToString());
                ToHoldOutForCustomer = dr.GetBoolean(TableEnums.InvoicePositionColumns.ToHoldOutForCustomer.ToString());
                IsTemp = dr.GetBoolean(TableEnums.InvoicePositionColumns.IsTemp.ToString());

                RelayEK = dr.GetString(TableEnums.InvoicePositionColumns.RelayEK.ToString());
                LoadProperty(POPositionBase<InvoicePosition>.PrintPriceSummaryProperty, dr.GetBoolean(TableEnums.InvoicePositionColumns.PrintBettermentPriceSummary.ToString()));
                LoadProperty(SaleTaxFreeProperty, dr.GetBoolean(TableEnums.InvoicePositionColumns.SaleTaxFree.ToString()));

                // The StockType column is stored inverted. A column value of true gives
                // IsStockArticle false, and the insert writes !IsStockArticle to restore the same
                // value.
                IsStockArticle = !dr.GetBoolean(TableEnums.InvoicePositionColumns.StockType.ToString());
                // Nullable casts keep a database null as null instead of failing. The same pattern
                // is used for ArticleCountryOfOriginId, AutoAddWithUseProductSupplier and
                // IndentAdministrativeUserId.
                StockPrice = (decimal?)dr.GetValue(TableEnums.InvoicePositionColumns.StockPrice.ToString());

                ArticleCountryOfOriginId = (int?)dr.GetValue("ArticleCountryOfOriginId");

                PackageExpenseUnit = dr.CreateQuantityFromDataReader("PackageExpenseUnit");

                MinimumPurchaseOrderQuantity = dr.CreateQuantityFromDataReader("MinimumPurchaseOrderQuantity");

                AmountOnCreditNotes = dr.GetDecimal("AmountOnCreditNotes");
                JobReference = dr.GetString("JobReference");
                DeliveryNotice = dr.GetString("DeliveryNotice");
                ContactNotice = dr.GetString("ContactNotice");

                BuyingPriceBaseQuantity = dr.CreateQuantityFromDataReader("BuyingPriceBaseQuantity");
                SellingPriceBaseQuantity = dr.CreateQuantityFromDataReader("SellingPriceBaseQuantity");
                PurchaseOrderBaseQuantity = dr.CreateQuantityFromDataReader("PurchaseOrderBaseQuantity");
                QuantityOnCreditNotes = dr.CreateQuantityFromDataReader("QuantityOnCreditNotes");

                BelongsToQuantityNumerator = dr.CreateQuantityFromDataReader("BelongsToQuantityNumerator");
                BelongsToQuantityDenominator = dr.CreateQuantityFromDataReader("BelongsToQuantityDenominator");
                BelongsToResultRoundDigits = dr.GetInt32("BelongsToResultRoundDigits");

                AutoAddWithUseProductSupplier = (bool?)dr.GetValue("AutoAddWithUseProductSupplier");
                IndentAdministrativeUserId = (long?)dr.GetValue("IndentAdministrativeUserId");

                CustomerTextArticleName = dr.GetString("CustomerTextArticleName");
                CustomerTextArticleDescription = dr.GetString("CustomerTextArticleDescription");
                CustomerTextInternText = dr.GetString("CustomerTextInternText");
                CustomerTextTenderPositionText = dr.GetString("CustomerTextTenderPositionText");
                CustomerTextPackingListInvoiceText = dr.GetString("CustomerTextPackingListInvoiceText");
                CustomerTextIndentConfirmationText = dr.GetString("CustomerTextIndentConfirmationText");
                CustomerTextLanguage = (Language)dr.GetString("CustomerTextLanguage");

                SupplierTextArticleName = dr.GetString("SupplierTextArticleName");
                SupplierTextArticleDescription = dr.GetString("SupplierTextArticleDescription");
                SupplierTextInternText = dr.GetString("SupplierTextInternText");
                SupplierTextPurchaseOrderText = dr.GetString("SupplierTextPurchaseOrderText");
                SupplierTextLanguage = (Language)dr.GetString("SupplierTextLanguage");

                OwnTextArticleName = dr.GetString("OwnTextArticleName");
                OwnTextArticleDescription = dr.GetString("OwnTextArticleDescription");
                OwnTextPurchaseOrderText = dr.GetString("OwnTextPurchaseOrderText");
                OwnTextInternText = dr.GetString("OwnTextInternText");
                OwnTextTenderPositionText = dr.GetString("OwnTextTenderPositionText");
                OwnTextPackingListInvoiceText = dr.GetString("OwnTextPackingListInvoiceText");
                OwnTextIndentConfirmationText = dr.GetString("OwnTextIndentConfirmationText");
                OwnTextLanguage = (Language)dr.GetString("OwnTextLanguage");
            }

            // These four indent values are set outside the bypass block; as plain auto-properties
            // they have no CSLA checks to bypass. The IndentId column name comes from the indent
            // position column enum, not the invoice one.
            IndentId = dr.GetInt64(TableEnums.IndentPositionColumns.IndentId.ToString());
            IndentNumberPrefix = dr.GetString("IndentNumberPrefix");
            IndentNumber = dr.GetInt64("IndentNumber");
            IndentNumberSuffix = dr.GetString("IndentNumberSuffix");

            // Runs only after every field has been loaded.
            CreateLists();
        }

        #endregion Fetch

        #region Insert

        /// <summary>
        /// Saves a new position under the given invoice. The order matters: the primary key exists
        /// only after ExecuteInsert, MarkOld then records that the row exists, and only after that
        /// do the children get saved with this position as their parent. Pass the parent position
        /// for a sub-article, or null for a top-level position.
        /// </summary>
        internal void Insert([NotNull] SqlConnection cn, [NotNull] Invoice invoice,
            InvoicePosition parent)
        {
            // OwnerId takes the invoice's PrimaryId, while the insert parameter for the invoice
            // uses invoice.InvoiceId.
            OwnerId = invoice.PrimaryId;
            ExecuteInsert(cn, invoice, parent);
            MarkOld();
            UpdateChildren(cn, invoice);
        }

        private void ExecuteInsert([NotNull] SqlConnection cn, [NotNull] Invoice invoice,
            InvoicePosition parent)
        {
            // The command comes from the connection the caller supplies. Any transaction handling
            // belongs to the caller, and this method only disposes the command.
            using (SqlCommand cm = cn.CreateCommand())
            {
                SQLInvoicePosition.Insert.PrepareSqlCommand(cm);
                AddInsertParameters(cm, invoice, parent);
                cm.ExecuteNonQuery();

                // Reads the key the stored procedure returns in its output parameter. The unboxing
                // cast needs a bigint value there; a null or DBNull would throw instead of
                // assigning PrimaryId.
                PrimaryId = (long)cm.Parameters[SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.NewInvoicePositionId)].Value;
            }

        }

        /// <summary>
        /// Fills every parameter of the prepared insert command. Most names come from the insert
        /// parameter enum via SQLParams.CreateParamString, and the rest are literal names. Nullable
        /// values are sent as DBNull, and some fields are inverted or derived rather than copied.
        /// </summary>
        private void AddInsertParameters([NotNull] SqlCommand cm, [NotNull] Invoice invoice,
            InvoicePosition parent)
        {
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.Absolute), Absolute);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.AgentColorName), AgentColorName);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.AgentSizeName), AgentSizeName);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.ArticleId), ArticleId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.ArticleNumber), ArticleNumber);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.BuyingPriceList), BuyingPriceList);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.BuyingPricePosition), BuyingPricePosition);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.ColorId), ColorId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.ContactPersonColorName), ContactPersonColorName);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.ContactPersonSizeName), ContactPersonSizeName);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.CustomerColorName), SupplierColorName);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.CustomerSizeName), SupplierSizeName);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.DirectDispatch), DirectDispatch);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.DiscountArticle), DiscountArticle);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.DiscountType), SellingPriceDiscountType);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.DiscountValue), SellingPriceDiscountValue);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.EarlyDeliveryDate), EarlyDeliveryDateInternal.DBValue);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.HandleLacs), HandleLacs);
            // HaveBetterment is taken from the betterment list's count at save time, not from the
            // flag loaded by the fetch. The saved flag therefore always matches the list being
            // saved.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.HaveBetterment), InvoiceBetterments.Count != 0);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.HaveSubArticle), HaveSubArticle);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.IndentPositionId), IndentPositionId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.InvoiceId), invoice.InvoiceId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.LatestDeliveryDate), LatestDeliveryDateInternal.DBValue);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.LieferscheinPositionId), LieferscheinPositionId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.LinkArticleColorSizeId), LinkArticleColorSizeId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.MarginValue), MarginValue);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.MyArticleNumber), MyArticleNumber);
            cm.Parameters.AddWithValue("ArticleWarning", ArticleWarning);
            cm.Parameters.AddWithValue("ArticleNotice", ArticleNotice);
            // A top-level position sends 0 as its parent article. A sub-article sends its parent's
            // PrimaryId, which is already set because the parent was inserted before its children.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.ParentArticle), parent == null ? 0 : parent.PrimaryId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.PremiumAllowed), PremiumAllowed);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.PrintPosition), PrintPosition);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.PrintPositionOnlyPrice), PrintPositionOnlyPrice);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.Relay), Relay);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.RelayComplete), RelayComplete);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.SalePercent), SalePercent);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.SaleTaxId), SaleTaxId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.SaleTaxIsActive), SaleTaxIsActiv);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.SelfDefined1), SelfDefined1);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.SelfDefined2), SelfDefined2);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.SelfDefined3), SelfDefined3);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.SelfDefined4), SelfDefined4);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.SelfDefined5), SelfDefined5);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.SellingPriceList), SellingPriceList);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.SellingPricePosition), SellingPricePosition);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.ShowBetterment), ShowBetterment);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.SizeId), SizeId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.SortNumber), SortNumber);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.SupplierId), SupplierId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.SupplierName), SupplierName);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.SupplierNameAffex), SupplierNameAffex);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.WeightUnitFactor), WeightUnitFactor);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.WeightUnitId), WeightUnitId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.WeightUnitShow), WeightUnitShow);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.WeightValue), WeightValue);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.IsExpense), IsExpense);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.IsProductionArticle), IsProductionArticle);
            // A BelongsToPosition of 0 means "none" and is stored as DBNull, matching how the
            // fetch maps null to 0.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.BelongsToPosition), BelongsToPosition == 0 ? (object)DBNull.Value : BelongsToPosition);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.CustomerToAppoint), CustomerToAppoint);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.ToHoldOutForCustomer), ToHoldOutForCustomer);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.IsTemp), IsTemp);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.RelayEK), RelayEK);
            // ReadProperty reads the registered values directly, without the authorization checks
            // a public getter would run.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.PrintBettermentPriceSummary), ReadProperty(POPositionBase<InvoicePosition>.PrintPriceSummaryProperty));
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.SaleTaxFree), ReadProperty(SaleTaxFreeProperty));
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.StockType), !IsStockArticle);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.StockPrice), StockPrice.HasValue ? StockPrice.Value : (object)DBNull.Value);

            // Output parameters. The current PrimaryId only supplies the type and initial value;
            // ExecuteInsert reads the new key back. The 8-byte array sizes the timestamp output,
            // and this class does not read it back.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.NewInvoicePositionId), PrimaryId).Direction = ParameterDirection.Output;
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_InvoicePosition_InsertParameter.NewTIMESTAMP), new byte[8]).Direction = ParameterDirection.Output;

            // Property reads in this block skip CSLA authorization checks, so the parameters are
            // filled whatever the current user's read rights on these fields are.
            using (var bypass = BypassPropertyChecks)
            {
                cm.Parameters.Add("ArticleCountryOfOriginId", Devart.Data.SqlServer.SqlType.Int).Value = ArticleCountryOfOriginId.HasValue ? (object)ArticleCountryOfOriginId.Value : DBNull.Value;
                // 0xff limits these three text parameters to 255 characters.
                cm.Parameters.Add("JobReference", Devart.Data.SqlServer.SqlType.VarChar, 0xff).Value = JobReference;
                cm.Parameters.Add("DeliveryNotice", Devart.Data.SqlServer.SqlType.VarChar, 0xff).Value = DeliveryNotice;
                cm.Parameters.Add("ContactNotice", Devart.Data.SqlServer.SqlType.VarChar, 0xff).Value = ContactNotice;

                cm.FillCommand("BuyingPriceBaseQuantity", BuyingPriceBaseQuantity);
                cm.FillCommand("PurchaseOrderBaseQuantity", PurchaseOrderBaseQuantity);
                cm.FillCommand("SellingPriceBaseQuantity", SellingPriceBaseQuantity);
                cm.FillCommand("PackageExpenseUnit", PackageExpenseUnit);
                cm.FillCommand("Quantity", Quantity);
                // A missing credit-note quantity is saved as an explicit zero quantity, so the
                // parameter always gets a value.
                cm.FillCommand("QuantityOnCreditNotes", QuantityOnCreditNotes ?? Quantity.CreateZero());
                cm.FillCommand("BelongsToQuantityNumerator", BelongsToQuantityNumerator);
                cm.FillCommand("BelongsToQuantityDenominator", BelongsToQuantityDenominator);
                cm.FillCommand("MinimumPurchaseOrderQuantity", MinimumPurchaseOrderQuantity);

                cm.Parameters.Add("BelongsToResultRoundDigits", Devart.Data.SqlServer.SqlType.Int).Value = BelongsToResultRoundDigits;
                cm.Parameters.Add("BelongsToQuantityTypeName", Devart.Data.SqlServer.SqlType.VarChar, 20).Value = BelongsToQuantityType;
                cm.Parameters.Add("SupplierCurrencyId", Devart.Data.SqlServer.SqlType.BigInt).Value = SupplierCurrencyId;

                // Precision 16 and scale 6 allow up to 10 integer digits and 6 decimals, for
                // example 1234.567891.
                var supplierCurrencyFactorParameter = cm.Parameters.Add("SupplierCurrencyFactor", Devart.Data.SqlServer.SqlType.Decimal);
                supplierCurrencyFactorParameter.Value = SupplierCurrencyFactor;
                supplierCurrencyFactorParameter.Precision = 16;
                supplierCurrencyFactorParameter.Scale = 6;

                cm.Parameters.Add("AutoAddWithUseProductSupplier", Devart.Data.SqlServer.SqlType.Bit).Value = AutoAddWithUseProductSupplier.HasValue ? (object)AutoAddWithUseProductSupplier.Value : DBNull.Value;
                // Casting to object first lets ?? replace a null id with DBNull.Value.
                cm.Parameters.Add("IndentAdministrativeUserId", Devart.Data.SqlServer.SqlType.BigInt).Value = (object)IndentAdministrativeUserId ?? DBNull.Value;

                cm.Parameters.Add("CustomerTextArticleName", Devart.Data.SqlServer.SqlType.VarChar).Value = CustomerTextArticleName;
                cm.Parameters.Add("CustomerTextArticleDescription", Devart.Data.SqlServer.SqlType.VarChar).Value = CustomerTextArticleDescription;
                cm.Parameters.Add("CustomerTextInternText", Devart.Data.SqlServer.SqlType.VarChar).Value = CustomerTextInternText;
                cm.Parameters.Add("CustomerTextTenderPositionText", Devart.Data.SqlServer.SqlType.VarChar).Value = CustomerTextTenderPositionText;
                cm.Parameters.Add("CustomerTextPackingListInvoiceText", Devart.Data.SqlServer.SqlType.VarChar).Value = CustomerTextPackingListInvoiceText;
                cm.Parameters.Add("CustomerTextIndentConfirmationText", Devart.Data.SqlServer.SqlType.VarChar).Value = CustomerTextIndentConfirmationText;
                cm.Parameters.Add("CustomerTextLanguage", Devart.Data.SqlServer.SqlType.VarChar).Value = CustomerTextLanguage;

                cm.Parameters.Add("SupplierTextArticleName", Devart.Data.SqlServer.SqlType.VarChar).Value = SupplierTextArticleName;
                cm.Parameters.Add("SupplierTextArticleDescription", Devart.Data.SqlServer.SqlType.VarChar).Value = SupplierTextArticleDescription;
                cm.Parameters.Add("SupplierTextInternText", Devart.Data.SqlServer.SqlType.VarChar).Value = SupplierTextInternText;
                cm.Parameters.Add("SupplierTextPurchaseOrderText", Devart.Data.SqlServer.SqlType.VarChar).Value = SupplierTextPurchaseOrderText;
                cm.Parameters.Add("SupplierTextLanguage", Devart.Data.SqlServer.SqlType.VarChar).Value = SupplierTextLanguage;

                cm.Parameters.Add("OwnTextArticleName", Devart.Data.SqlServer.SqlType.VarChar).Value = OwnTextArticleName;
                cm.Parameters.Add("OwnTextArticleDescription", Devart.Data.SqlServer.SqlType.VarChar).Value = OwnTextArticleDescription;
                cm.Parameters.Add("OwnTextPurchaseOrderText", Devart.Data.SqlServer.SqlType.VarChar).Value = OwnTextPurchaseOrderText;
                cm.Parameters.Add("OwnTextInternText", Devart.Data.SqlServer.SqlType.VarChar).Value = OwnTextInternText;
                cm.Parameters.Add("OwnTextTenderPositionText", Devart.Data.SqlServer.SqlType.VarChar).Value = OwnTextTenderPositionText;
                cm.Parameters.Add("OwnTextPackingListInvoiceText", Devart.Data.SqlServer.SqlType.VarChar).Value = OwnTextPackingListInvoiceText;
                cm.Parameters.Add("OwnTextIndentConfirmationText", Devart.Data.SqlServer.SqlType.VarChar).Value = OwnTextIndentConfirmationText;
                cm.Parameters.Add("OwnTextLanguage", Devart.Data.SqlServer.SqlType.VarChar).Value = OwnTextLanguage;
            }
        }

        /// <summary>
        /// Saves the betterments first, then the sub-articles with the invoice and this position as
        /// their parent. Both calls share the caller's connection, and both need this position's
        /// PrimaryId to be set already.
        /// </summary>
        private void UpdateChildren([NotNull] SqlConnection cn, [NotNull] Invoice parent)
        {
            invoiceBetterments.Update(cn, this);
            invoiceSubArticles.Update(cn, parent, this);
        }

        #endregion Insert

        #region Factory Methods

        /// <summary>
        /// Loads a fetched position and then checks all its rules. The fetch skipped rule
        /// processing, so without this call the object's broken-rule state would not reflect the
        /// loaded data.
        /// </summary>
        internal static InvoicePosition GetPosition([NotNull] SafeDataReader dr)
        {
            InvoicePosition retVal = new InvoicePosition(dr);
            retVal.BusinessRules.CheckRules();
            return retVal;
        }

        /// <summary>
        /// Creates a new, empty child position and gives it a unique id before returning it. The
        /// RunLocal attribute marks it to run on the caller's side.
        /// </summary>
        [RunLocal]
        public static InvoicePosition NewPosition()
        {
            var retVal = new InvoicePosition();
            retVal.CreateUniqueId();
            return retVal;
        }

        #endregion Factory Methods

        #region Internal Functions

        /// <summary>
        /// Returns this position when its PrimaryId matches. Otherwise the sub-article list's
        /// GetPosition decides the result, including what is returned when no position has that id.
        /// </summary>
        internal InvoicePosition GetPositionByPosition(long id)
        {
            return PrimaryId == id ? this : invoiceSubArticles.GetPosition(id);
        }

        /// <summary>
        /// Net selling price: the position total minus its discount, plus each betterment's selling
        /// price. A total of 100 with discount 10 gives 90 in both modes (percent: 100 - 10;
        /// absolute: 100 - 10). One betterment priced 5 then raises it to 95. Betterment prices are
        /// never discounted.
        /// </summary>
        protected override decimal CalculateSellingPrice()
        {
            decimal retVal = SellingPricePositionTotal;

            if (SellingPriceDiscountType) //Prozent
                retVal = retVal - (retVal * SellingPriceDiscountValue / 100);
            else
                retVal = retVal - SellingPriceDiscountValue;

            foreach (InvoiceBetterment ib in invoiceBetterments)
            {
                retVal += ib.SellingPrice;
            }
            return retVal;
        }

        /// <summary>
        /// Buying total plus every betterment's buying price. No discount is taken here, unlike on
        /// the selling side.
        /// </summary>
        protected override decimal CalculateBuyingPrice()
        {
            var result = BuyingPricePositionTotal;

            foreach (InvoiceBetterment ib in invoiceBetterments)
            {
                result += ib.BuyingPrice;
            }

            return result;
        }

        /// <summary>
        /// Same sum as CalculateBuyingPrice, but in euro amounts: BuyingPricePositionTotalEuro plus
        /// each betterment's BuyingPriceEuro.
        /// </summary>
        protected override decimal CalculateBuyingPriceEuro()
        {
            var result = BuyingPricePositionTotalEuro;

            foreach (InvoiceBetterment ib in invoiceBetterments)
            {
                result += ib.BuyingPriceEuro;
            }

            return result;
        }

        /// <summary>
        /// Unlike SaleTaxValue, which returns only the tax, this returns net plus tax. With
        /// inactive tax it is just the net price rounded to two places.
        /// </summary>
        private decimal CalculateSellingPriceWithTax()
        {
            decimal retVal = CalculateSellingPrice();
            if (SaleTaxIsActiv)
                retVal = retVal + (retVal * SalePercent / 100);
            return Math.Round(retVal, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Gives code in this assembly access to MarkNew, so that a later save inserts the position
        /// as a new row.
        /// </summary>
        internal void MarkAsNew()
        {
            MarkNew();
        }

        /// <summary>
        /// Runs the base copy from the indent position into the target, then also copies
        /// HandleLacs.
        /// </summary>
        public void CopyContent(IndentPosition source, InvoicePosition target)
        {
            base.CopyContent(source, target);

            target.HandleLacs = source.HandleLacs;

            CreateLists();
        }
        #endregion
        #region IDisposable Support

        /// <summary>
        /// Only sets _disposedValue; nothing is released here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
            }
            _disposedValue = true;
        }
        #endregion

        /// <summary>
        /// Invoice text shown for this position: the customer text used for packing lists and
        /// invoices.
        /// </summary>
        public string InvoiceText { get { return CustomerTextPackingListInvoiceText; } }

        /// <summary>
        /// Internal value backed by _belongsToIndentPostionId. Neither the fetch nor the insert in
        /// this class reads or writes it.
        /// </summary>
        internal long BelongsToIndentPostionId
        {
            get
            {
                return _belongsToIndentPostionId;
            }

            set
            {
                _belongsToIndentPostionId = value;
            }
        }

        /// <summary>
        /// Created empty with every instance and never replaced, because the field is readonly. The
        /// betterment code in this class (totals, quantity, customer and price-group sync) works on
        /// this one list.
        /// </summary>
        private readonly InvoiceBettermentList invoiceBetterments = InvoiceBettermentList.GetNewList();

        /// <summary>
        /// Sub-article positions under this one. Both GetPositionByPosition and UpdateChildren
        /// delegate to it.
        /// </summary>
        private readonly InvoicePositionList invoiceSubArticles = InvoicePositionList.GetNewList();
        private bool _disposedValue;
        private long _belongsToIndentPostionId;

        /// <summary>
        /// The setter calls SetProperty only when the value actually differs from the current one.
        /// </summary>
        public override decimal BuyingPricePosition
        {
            get
            {
                return GetProperty(BuyingPricePositionProperty);
            }
            set
            {
                if (this.BuyingPricePosition != value)
                {
                    SetProperty(BuyingPricePositionProperty, value);
                }
            }
        }

        /// <summary>
        /// Stays null unless RootId is assigned. Only BelongsToProductionArticle reads it.
        /// </summary>
        private long? rootId = null;
    }
}
