/*
 * Business object for one row of the LieferscheinPosition table, together with its own list of
 * betterments. FetchObject copies a reader row into the properties while property checks are
 * bypassed, then builds the child lists. PrepareInsert binds every column as a parameter of the
 * CreateNew command, and PostInsert reads back the generated key and row timestamp. PrepareUpdate
 * writes only SaleTaxIsActive; when the parent is canceled and the position was added on the
 * delivery note, it also returns the stored quantity to the linked IndentPosition. The betterment
 * list is saved through UpdateChildren and adds to the price totals and to ArticleName.
 */
namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    using Csla;
    using Csla.Core;
    using Csla.Data;
    using Csla.Rules;
    using Csla.Rules.CommonRules;
    using Csla.Serialization;
    using Devart.Data.SqlServer;
    using global::Beldelin.PromotionalOffice.Common;
    using global::Beldelin.PromotionalOffice.Library.Helpers;
    using global::Beldelin.PromotionalOffice.Library.Interfaces;
    using global::Beldelin.PromotionalOffice.Library.Models.Base;
    using global::Beldelin.PromotionalOffice.Library.Models.IndentManagement;
    using global::Beldelin.PromotionalOffice.Library.Models.StockManagement;
    using global::Beldelin.PromotionalOffice.Library.Models.StockManagement.Queries;
    using global::Beldelin.PromotionalOffice.Library.TableEnums;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Xml.Serialization;

    /// <summary>
    /// Serializable, so that the object and its fields, including the betterment list and the
    /// timestamp bytes, can travel with the object graph.
    /// </summary>
    [Serializable]
    public class LieferscheinPosition : POPositionBase<LieferscheinPosition>, IArticleCRM
    {
        /// <summary>
        /// CSLA-managed flag. It is loaded by FetchObject and sent on insert, and together with the
        /// parent's IsCanceled it decides whether PrepareUpdate gives quantity back to the indent
        /// position.
        /// </summary>
        private static readonly PropertyInfo<bool> AddedOnDeliveryNoteProperty = RegisterProperty<bool>(p => p.AddedOnDeliveryNote);
        /// <summary>
        /// Key of the IndentPosition this position was created from. CopyContent sets it from the
        /// source's PrimaryId, and the cancel branch of the update SQL reads it from the stored
        /// row.
        /// </summary>
        private static readonly PropertyInfo<long> IndentPositionIdProperty = RegisterProperty<long>(p => p.IndentPositionId);
        /// <summary>
        /// Created once per instance and never replaced, so _Betterments,
        /// LieferscheinListBetterments and the price calculations all see the same list. An empty
        /// list makes the price totals equal the base values and sends HaveBetterment as false.
        /// </summary>
        private readonly LieferscheinBettermentList _lieferscheinListBetterments = LieferscheinBettermentList.GetNewList();
        /// <summary>
        /// Holds the 8-byte SQL timestamp of the row. It is overwritten from the NewTIMESTAMP
        /// output parameter after every insert and update.
        /// </summary>
        private byte[] _timestamp = new byte[8];
        /// <summary>
        /// Plain field rather than a registered property, so setting it neither marks the object
        /// dirty nor runs rules. It is read from the IndentPositionBaseId column and sent back as
        /// DBNull when null.
        /// </summary>
        private long? _indentPositionBaseId;
        /// <summary>
        /// Plain field as well. The fetch, insert and update code in this class never reads it from
        /// or writes it to the database.
        /// </summary>
        private long? _rootId;

        public bool AddedOnDeliveryNote
        {
            get { return GetProperty<bool>(AddedOnDeliveryNoteProperty); }
            set { SetProperty<bool>(AddedOnDeliveryNoteProperty, value); }
        }
        public long IndentPositionId
        {
            get { return GetProperty<long>(IndentPositionIdProperty); }
            set { SetProperty<long>(IndentPositionIdProperty, value); }
        }

        #region CRM Kommunikation

        /// <summary>
        /// Marked Browsable so that binding and property grids show the betterment list under this
        /// name. It returns the same instance as LieferscheinListBetterments.
        /// </summary>
        [Browsable(true)]
        public LieferscheinBettermentList _Betterments => LieferscheinListBetterments;

        public long? IndentPositionBaseId
        {
            get
            {
                return this._indentPositionBaseId;
            }
            set
            {
                this._indentPositionBaseId = value;
            }
        }

        public long? RootId
        {
            get
            {
                return this._rootId;
            }
            set
            {
                this._rootId = value;
            }
        }

        #endregion

        #region Overrides
        /// <summary>
        /// Overridden only to read and write QuantityProperty through the CSLA property methods.
        /// FetchObject loads the value directly with LoadProperty, and PrepareInsert writes it out
        /// through QuantitySqlConverter.
        /// </summary>
        public override Quantity Quantity
        {
            get
            {
                return GetProperty(QuantityProperty);
            }

            set
            {
                SetProperty(QuantityProperty, value);
            }
        }
        #endregion

        #region Db columns

        /// <summary>
        /// Internal accessor to the betterment list. ArticleName reads through it, and
        /// PrepareInsert uses its Count to derive HaveBetterment.
        /// </summary>
        internal LieferscheinBettermentList LieferscheinListBetterments
        {
            get
            {
                return this._lieferscheinListBetterments;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Protected so that new instances come from NewObject, which also assigns a unique id.
        /// </summary>
        protected LieferscheinPosition()
        {
        }

        /// <summary>
        /// Reader constructor used by GetObject. It hands the row to the base constructor.
        /// </summary>
        protected LieferscheinPosition(SafeDataReader dr)
            : base(dr)
        {
        }
        #endregion

        /// <summary>
        /// Bindable text for the delivery note line. It returns the customer packing list and
        /// invoice text unchanged.
        /// </summary>
        [Bindable(true)]
        public string LieferscheinPositionText
        {
            get
            {
                return CustomerTextPackingListInvoiceText;
            }
        }

        /// <summary>
        /// Builds the display name from ArticleText1 and the betterment texts. For example, "Shirt"
        /// with betterments "Print" and "Stick" becomes "Shirt &lt;mit&gt; Print &lt;und&gt;
        /// Stick", where the bracketed parts are the static translations for that language.
        /// </summary>
        public string ArticleName
        {
            get
            {
                string positionText = ArticleText1;
                string positionText2 = string.Empty;
                // The language is taken from the first betterment whose ShowLanguage is not null.
                // Later betterments do not change it.
                Language language = null;
                foreach (var betterment in LieferscheinListBetterments)
                {
                    if (language == null)
                        language = betterment.ShowLanguage;
                    // The "und" separator goes only between texts, so the first betterment text is
                    // added without a leading joiner.
                    if (!string.IsNullOrEmpty(positionText2))
                        positionText2 += string.Format(" {0} ", StringHelper.GetStaticTranslation(StringHelper.StaticTranslationTag.und, language));
                    positionText2 += betterment.ArticleText1;
                }

                // With no betterments, or with no betterment that carries a language, the result
                // is ArticleText1 alone.
                if (!string.IsNullOrEmpty(positionText2) && language != null)
                {
                    positionText = string.Format(
                        "{0} {1} {2}",
                        positionText,
                        StringHelper.GetStaticTranslation(StringHelper.StaticTranslationTag.mit, language),
                        positionText2);
                }
                return positionText;
            }
        }

        /// <summary>
        /// Overrides the base property only to skip SetProperty when the new value equals the
        /// current one.
        /// </summary>
        public override decimal BuyingPricePosition
        {
            get { return GetProperty(BuyingPricePositionProperty); }
            set { if (BuyingPricePosition != value) SetProperty(BuyingPricePositionProperty, value); }
        }

        #region Common Data Access

        /// <summary>
        /// Adds the base rules first, then the rules for the selling price of this position type.
        /// </summary>
        protected override void AddCommonRules()
        {
            base.AddCommonRules();

            // Priority 1 makes this rule run after any rules for the same property that keep the
            // default priority 0.
            BusinessRules.AddRule(new POPositionBase<LieferscheinPosition>.SellingPricePositionRule(POPositionBase<LieferscheinPosition>.SellingPricePositionProperty)
            {
                Priority = 1
            });

            // Dependency makes a change to PrintPosition re-check the rules of
            // SellingPricePosition, so the selling price rule above runs again when the print flag
            // is toggled.
            BusinessRules.AddRule(
                new Dependency(
                    POPositionBase<LieferscheinPosition>.PrintPositionProperty,
                    POPositionBase<LieferscheinPosition>.SellingPricePositionProperty));
        }

        /// <summary>
        /// Copies one reader row into the object. BypassPropertyChecks keeps rules and
        /// authorization from running on each assignment. SafeDataReader returns defaults such as
        /// 0, false or an empty string for null columns, except where GetValue is used below.
        /// </summary>
        protected override void FetchObject(SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                Absolute = dr.GetBoolean(LieferscheinPositionColumns.Absolute.ToString());
                AgentColorName = dr.GetString(LieferscheinPositionColumns.AgentColorName.ToString());
                AgentSizeName = dr.GetString(LieferscheinPositionColumns.AgentSizeName.ToString());
                ArticleId = dr.GetInt64(LieferscheinPositionColumns.ArticleId.ToString());
                ArticleNumber = dr.GetString(LieferscheinPositionColumns.ArticleNumber.ToString());
                BuyingPriceList = dr.GetDecimal(LieferscheinPositionColumns.BuyingPriceList.ToString());
                BuyingPricePosition = dr.GetDecimal(LieferscheinPositionColumns.BuyingPricePosition.ToString());
                ColorId = dr.GetInt64(LieferscheinPositionColumns.ColorId.ToString());
                ContactPersonColorName = dr.GetString(LieferscheinPositionColumns.ContactPersonColorName.ToString());
                ContactPersonSizeName = dr.GetString(LieferscheinPositionColumns.ContactPersonSizeName.ToString());
                // The CustomerColorName and CustomerSizeName columns fill the Supplier color and
                // size properties. PrepareInsert writes these same properties back to the Customer
                // parameters, so the values round-trip unchanged.
                SupplierColorName = dr.GetString(LieferscheinPositionColumns.CustomerColorName.ToString());
                SupplierSizeName = dr.GetString(LieferscheinPositionColumns.CustomerSizeName.ToString());
                // A null DateInsert column becomes an empty SmartDate, and EmptyIsMin of the
                // current value decides whether empty counts as the minimum or the maximum date.
                DateInsert = dr.GetSmartDate(LieferscheinPositionColumns.DateInsert.ToString(), DateInsert.EmptyIsMin);
                DirectDispatch = dr.GetBoolean(LieferscheinPositionColumns.DirectDispatch.ToString());
                DiscountArticle = dr.GetBoolean(LieferscheinPositionColumns.DiscountArticle.ToString());
                EarlyDeliveryDateInternal = dr.GetPODate(LieferscheinPositionColumns.EarlyDeliveryDate.ToString());
                HaveBetterment = dr.GetBoolean(LieferscheinPositionColumns.HaveBetterment.ToString());
                HaveSubArticle = dr.GetBoolean(LieferscheinPositionColumns.HaveSubArticle.ToString());
                SetLatestDeliveryDateInternal(dr.GetPODate(LieferscheinPositionColumns.LatestDeliveryDate.ToString()));
                LinkArticleColorSizeId = dr.GetInt64(LieferscheinPositionColumns.LinkArticleColorSizeId.ToString());
                MarginValue = dr.GetInt32(LieferscheinPositionColumns.MarginValue.ToString());
                MyArticleNumber = dr.GetString(LieferscheinPositionColumns.MyArticleNumber.ToString());
                ArticleWarning = dr.GetString("ArticleWarning");
                ArticleNotice = dr.GetString("ArticleNotice");
                OwnerId = dr.GetInt64(LieferscheinPositionColumns.LieferscheinId.ToString());
                ParentPositionId = dr.GetInt64(LieferscheinPositionColumns.ParentArticle.ToString());
                PremiumAllowed = dr.GetBoolean(LieferscheinPositionColumns.PremiumAllowed.ToString());
                // LoadProperty stores PrintPosition without going through SetProperty, so the
                // Dependency on SellingPricePosition is not triggered during the fetch.
                LoadProperty(PrintPositionProperty, dr.GetBoolean(LieferscheinPositionColumns.PrintPosition.ToString()));
                SalePercent = dr.GetDecimal(LieferscheinPositionColumns.SalePercent.ToString());
                SaleTaxId = dr.GetInt64(LieferscheinPositionColumns.SaleTaxId.ToString());
                SaleTaxIsActiv = dr.GetBoolean(LieferscheinPositionColumns.SaleTaxIsActive.ToString());
                SelfDefined1 = dr.GetString(LieferscheinPositionColumns.SelfDefined1.ToString());
                SelfDefined2 = dr.GetString(LieferscheinPositionColumns.SelfDefined2.ToString());
                SelfDefined3 = dr.GetString(LieferscheinPositionColumns.SelfDefined3.ToString());
                SellingPriceDiscountType = dr.GetBoolean(LieferscheinPositionColumns.SellingPriceDiscountType.ToString());
                SellingPriceDiscountValue = dr.GetDecimal(LieferscheinPositionColumns.SellingPriceDiscountValue.ToString());
                SellingPriceList = dr.GetDecimal(LieferscheinPositionColumns.SellingPriceList.ToString());
                SellingPricePosition = dr.GetDecimal(LieferscheinPositionColumns.SellingPricePosition.ToString());
                ShowBetterment = dr.GetBoolean(LieferscheinPositionColumns.ShowBetterment.ToString());
                SizeId = dr.GetInt64(LieferscheinPositionColumns.SizeId.ToString());
                SortNumber = dr.GetInt32(LieferscheinPositionColumns.SortNumber.ToString());
                SupplierCurrencyId = dr.GetInt64("SupplierCurrencyId");
                SupplierCurrencyFactor = dr.GetDecimal("SupplierCurrencyFactor");
                SupplierCurrencyDialogSign = dr.GetString("SupplierCurrencyDialogSign");
                SupplierId = dr.GetInt64(LieferscheinPositionColumns.SupplierId.ToString());
                SupplierName = dr.GetString(LieferscheinPositionColumns.SupplierName.ToString());
                SupplierNameAffex = dr.GetString(LieferscheinPositionColumns.SupplierNameAffex.ToString());
                WeightUnitFactor = dr.GetFloat(LieferscheinPositionColumns.WeightUnitFactor.ToString());
                WeightUnitId = dr.GetInt32(LieferscheinPositionColumns.WeightUnitId.ToString());
                WeightUnitShow = dr.GetString(LieferscheinPositionColumns.WeightUnitShow.ToString());
                WeightValue = dr.GetDecimal(LieferscheinPositionColumns.WeightValue.ToString());

                HandleLacs = dr.GetInt64(LieferscheinPositionColumns.HandleLacs.ToString());
                IndentPositionId = dr.GetInt64(LieferscheinPositionColumns.IndentPositionId.ToString());
                PrimaryId = dr.GetInt64(LieferscheinPositionColumns.LieferscheinPositionId.ToString());
                PrintPositionOnlyPrice = dr.GetBoolean(LieferscheinPositionColumns.PrintPositionOnlyPrice.ToString());

                // Quantity is read from the reader by QuantitySqlConverter under the column prefix
                // "Quantity" and loaded straight into the property.
                LoadProperty(POPositionBettermentBase<LieferscheinPosition>.QuantityProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, "Quantity"));


                CustomerToAppoint = dr.GetBoolean(LieferscheinPositionColumns.CustomerToAppoint.ToString());
                ToHoldOutForCustomer = dr.GetBoolean(LieferscheinPositionColumns.ToHoldOutForCustomer.ToString());
                IsTemp = dr.GetBoolean(LieferscheinPositionColumns.IsTemp.ToString());
                IsProductionArticle = dr.GetBoolean(LieferscheinPositionColumns.IsProductionArticle.ToString());

                // GetValue on SafeDataReader yields null for a DB null, which the nullable casts
                // keep as null. A non-null column must hold the exact boxed type, long or int, for
                // the cast to succeed.
                IndentPositionBaseId = (long?)dr.GetValue(LieferscheinPositionColumns.IndentPositionBaseId.ToString());
                ArticleCountryOfOriginId = (int?)dr.GetValue("ArticleCountryOfOriginId");

                PackageExpenseUnit = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "PackageExpenseUnit");
                MinimumPurchaseOrderQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "MinimumPurchaseOrderQuantity");
                IsExpense = dr.GetBoolean("IsExpense");
                AddedOnDeliveryNote = dr.GetBoolean("AddedOnDeliveryNote");

                BuyingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "BuyingPriceBaseQuantity");
                SellingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "SellingPriceBaseQuantity");
                PurchaseOrderBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "PurchaseOrderBaseQuantity");

                CustomerTextArticleName = dr.GetString("CustomerTextArticleName");
                CustomerTextArticleDescription = dr.GetString("CustomerTextArticleDescription");
                CustomerTextInternText = dr.GetString("CustomerTextInternText");
                CustomerTextTenderPositionText = dr.GetString("CustomerTextTenderPositionText");
                CustomerTextPackingListInvoiceText = dr.GetString("CustomerTextPackingListInvoiceText");
                CustomerTextIndentConfirmationText = dr.GetString("CustomerTextIndentConfirmationText");
                // The language columns are read as strings and converted with an explicit cast to
                // Language.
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

            // Runs after the bypass block has closed, so the child lists are built from the fully
            // loaded properties.
            CreateLists();
        }

        /// <summary>
        /// Binds every persisted property as a parameter of the CreateNew command and adds two
        /// output parameters for the new key and the new timestamp. The owning delivery note's key
        /// comes from parent.PrimaryId, so the parent must already have its key when this runs.
        /// </summary>
        protected override void PrepareInsert<TP>(SqlCommand cm, TP parent)
        {
            SQLLieferscheinPosition.CreateNew.PrepareSqlCommand(cm);
            using (BypassPropertyChecks)
            {
                cm.Parameters.Add("Absolute", SqlType.Bit).Value = Absolute;
                cm.Parameters.Add("AgentColorName", SqlType.VarChar).Value = AgentColorName;
                cm.Parameters.Add("AgentSizeName", SqlType.VarChar).Value = AgentSizeName;
                cm.Parameters.Add("ArticleId", SqlType.BigInt).Value = ArticleId;
                cm.Parameters.Add("ArticleNumber", SqlType.VarChar, 40).Value = ArticleNumber;
                var param = cm.Parameters.Add("BuyingPriceList", SqlType.Decimal);
                param.Value = BuyingPriceList;
                // Precision 16 and scale 4 allow 12 integer digits and 4 decimals. For example,
                // 1234.56789 is sent with 4 decimals.
                param.Precision = 16;
                param.Scale = 4;
                param = cm.Parameters.Add("BuyingPricePosition", SqlType.Decimal);
                param.Value = BuyingPricePosition;
                param.Precision = 16;
                param.Scale = 4;
                cm.Parameters.Add("ColorId", SqlType.BigInt).Value = ColorId;
                cm.Parameters.Add("ContactPersonColorName", SqlType.VarChar).Value = ContactPersonColorName;
                cm.Parameters.Add("ContactPersonSizeName", SqlType.VarChar).Value = ContactPersonSizeName;
                // The Supplier color and size properties go to the Customer parameters, which
                // mirrors the mapping in FetchObject.
                cm.Parameters.Add("CustomerColorName", SqlType.VarChar).Value = SupplierColorName;
                cm.Parameters.Add("CustomerSizeName", SqlType.VarChar).Value = SupplierSizeName;
                cm.Parameters.Add("DirectDispatch", SqlType.Bit).Value = DirectDispatch;
                cm.Parameters.Add("DiscountArticle", SqlType.Bit).Value = DiscountArticle;
                cm.Parameters.Add("EarlyDeliveryDate", SqlType.DateTime).Value = EarlyDeliveryDateInternal.DBValue;
                cm.Parameters.Add("HandleLacs", SqlType.BigInt).Value = HandleLacs;
                // HaveBetterment is derived from the list, not taken from the property. With two
                // betterments it is sent as true, and with none as false.
                cm.Parameters.Add("HaveBetterment", SqlType.Bit).Value = LieferscheinListBetterments.Count != 0;
                cm.Parameters.Add("HaveSubArticle", SqlType.Bit).Value = HaveSubArticle;
                cm.Parameters.Add("IndentPositionId", SqlType.BigInt).Value = IndentPositionId;
                cm.Parameters.Add("LatestDeliveryDate", SqlType.DateTime).Value = LatestDeliveryDateInternal.DBValue;
                cm.Parameters.Add("LieferscheinId", SqlType.BigInt).Value = parent.PrimaryId;
                cm.Parameters.Add("LinkArticleColorSizeId", SqlType.BigInt).Value = LinkArticleColorSizeId;
                cm.Parameters.Add("MarginValue", SqlType.Float).Value = MarginValue;
                cm.Parameters.Add("MyArticleNumber", SqlType.VarChar, 40).Value = MyArticleNumber;
                cm.Parameters.Add("ArticleWarning", SqlType.VarChar).Value = ArticleWarning;
                cm.Parameters.Add("ArticleNotice", SqlType.VarChar).Value = ArticleNotice;
                cm.Parameters.Add("ParentArticle", SqlType.BigInt).Value = ParentPositionId;
                cm.Parameters.Add("PremiumAllowed", SqlType.Bit).Value = PremiumAllowed;
                cm.Parameters.Add("PrintPosition", SqlType.Bit).Value = PrintPosition;
                cm.Parameters.Add("PrintPositionOnlyPrice", SqlType.Bit).Value = PrintPositionOnlyPrice;
                param = cm.Parameters.Add("SalePercent", SqlType.Decimal);
                param.Value = SalePercent;
                // Precision 4 and scale 2 hold values up to 99.99 for SalePercent.
                param.Precision = 4;
                param.Scale = 2;
                cm.Parameters.Add("SaleTaxId", SqlType.BigInt).Value = SaleTaxId;
                cm.Parameters.Add("SaleTaxIsActive", SqlType.Bit).Value = SaleTaxIsActiv;
                cm.Parameters.Add("SelfDefined1", SqlType.VarChar).Value = SelfDefined1;
                cm.Parameters.Add("SelfDefined2", SqlType.VarChar).Value = SelfDefined2;
                cm.Parameters.Add("SelfDefined3", SqlType.VarChar).Value = SelfDefined3;
                cm.Parameters.Add("SellingPriceDiscountType", SqlType.Bit).Value = SellingPriceDiscountType;
                param = cm.Parameters.Add("SellingPriceDiscountValue", SqlType.Decimal);
                param.Value = SellingPriceDiscountValue;
                param.Precision = 16;
                param.Scale = 4;
                param = cm.Parameters.Add("SellingPriceList", SqlType.Decimal);
                param.Value = SellingPriceList;
                param.Precision = 16;
                param.Scale = 4;
                param = cm.Parameters.Add("SellingPricePosition", SqlType.Decimal);
                param.Value = SellingPricePosition;
                param.Precision = 16;
                param.Scale = 4;

                cm.Parameters.Add("ShowBetterment", SqlType.Bit).Value = ShowBetterment;
                cm.Parameters.Add("SizeId", SqlType.BigInt).Value = SizeId;
                cm.Parameters.Add("SortNumber", SqlType.Int).Value = SortNumber;
                cm.Parameters.Add("SupplierCurrencyId", SqlType.BigInt).Value = SupplierCurrencyId;
                cm.Parameters.Add("SupplierId", SqlType.BigInt).Value = SupplierId;
                cm.Parameters.Add("SupplierName", SqlType.VarChar, 80).Value = SupplierName;
                cm.Parameters.Add("SupplierNameAffex", SqlType.VarChar, 80).Value = SupplierNameAffex;
                cm.Parameters.Add("WeightUnitFactor", SqlType.Double).Value = WeightUnitFactor;
                cm.Parameters.Add("WeightUnitId", SqlType.Int).Value = WeightUnitId;
                cm.Parameters.Add("WeightUnitShow", SqlType.VarChar, 50).Value = WeightUnitShow;
                param = cm.Parameters.Add("WeightValue", SqlType.Decimal);
                param.Value = WeightValue;
                param.Precision = 10;
                param.Scale = 3;
                cm.Parameters.Add("CustomerToAppoint", SqlType.Bit).Value = CustomerToAppoint;
                cm.Parameters.Add("ToHoldOutForCustomer", SqlType.Bit).Value = ToHoldOutForCustomer;
                cm.Parameters.Add("IsTemp", SqlType.Bit).Value = IsTemp;
                cm.Parameters.Add("IsProductionArticle", SqlType.Bit).Value = IsProductionArticle;
                // A null IndentPositionBaseId is sent as DBNull.Value, because the nullable value
                // cannot be passed as a null parameter value directly.
                cm.Parameters.Add("IndentPositionBaseId", SqlType.BigInt).Value = IndentPositionBaseId == null ? DBNull.Value : (object)IndentPositionBaseId;
                using (BypassPropertyChecks)
                {
                    cm.Parameters.Add("IsExpense", SqlType.Bit).Value = IsExpense;
                    cm.Parameters.Add("AddedOnDeliveryNote", SqlType.Bit).Value = AddedOnDeliveryNote;
                    cm.Parameters.Add("ArticleCountryOfOriginId", SqlType.Int).Value = ArticleCountryOfOriginId.HasValue ? (object)ArticleCountryOfOriginId.Value : DBNull.Value;
                    // Each quantity is written by QuantitySqlConverter under the same prefix that
                    // FetchObject uses to read it back.
                    QuantitySqlConverter.FillCommand(cm, "BuyingPriceBaseQuantity", BuyingPriceBaseQuantity);
                    QuantitySqlConverter.FillCommand(cm, "PurchaseOrderBaseQuantity", PurchaseOrderBaseQuantity);
                    QuantitySqlConverter.FillCommand(cm, "SellingPriceBaseQuantity", SellingPriceBaseQuantity);
                    QuantitySqlConverter.FillCommand(cm, "PackageExpenseUnit", PackageExpenseUnit);
                    QuantitySqlConverter.FillCommand(cm, "Quantity", Quantity);
                    QuantitySqlConverter.FillCommand(cm, "MinimumPurchaseOrderQuantity", MinimumPurchaseOrderQuantity);
                    param = cm.Parameters.Add("SupplierCurrencyFactor", SqlType.Decimal);
                    param.Value = SupplierCurrencyFactor;
                    // The currency factor uses scale 6, a finer scale than the prices use.
                    param.Precision = 16;
                    param.Scale = 6;

                    cm.Parameters.Add("CustomerTextArticleName", SqlType.VarChar).Value = CustomerTextArticleName;
                    cm.Parameters.Add("CustomerTextArticleDescription", SqlType.VarChar).Value = CustomerTextArticleDescription;
                    cm.Parameters.Add("CustomerTextInternText", SqlType.VarChar).Value = CustomerTextInternText;
                    cm.Parameters.Add("CustomerTextTenderPositionText", SqlType.VarChar).Value = CustomerTextTenderPositionText;
                    cm.Parameters.Add("CustomerTextPackingListInvoiceText", SqlType.VarChar).Value = CustomerTextPackingListInvoiceText;
                    cm.Parameters.Add("CustomerTextIndentConfirmationText", SqlType.VarChar).Value = CustomerTextIndentConfirmationText;
                    cm.Parameters.Add("CustomerTextLanguage", SqlType.VarChar).Value = CustomerTextLanguage;

                    cm.Parameters.Add("SupplierTextArticleName", SqlType.VarChar).Value = SupplierTextArticleName;
                    cm.Parameters.Add("SupplierTextArticleDescription", SqlType.VarChar).Value = SupplierTextArticleDescription;
                    cm.Parameters.Add("SupplierTextInternText", SqlType.VarChar).Value = SupplierTextInternText;
                    cm.Parameters.Add("SupplierTextPurchaseOrderText", SqlType.VarChar).Value = SupplierTextPurchaseOrderText;
                    cm.Parameters.Add("SupplierTextLanguage", SqlType.VarChar).Value = SupplierTextLanguage;

                    cm.Parameters.Add("OwnTextArticleName", SqlType.VarChar).Value = OwnTextArticleName;
                    cm.Parameters.Add("OwnTextArticleDescription", SqlType.VarChar).Value = OwnTextArticleDescription;
                    cm.Parameters.Add("OwnTextPurchaseOrderText", SqlType.VarChar).Value = OwnTextPurchaseOrderText;
                    cm.Parameters.Add("OwnTextInternText", SqlType.VarChar).Value = OwnTextInternText;
                    cm.Parameters.Add("OwnTextTenderPositionText", SqlType.VarChar).Value = OwnTextTenderPositionText;
                    cm.Parameters.Add("OwnTextPackingListInvoiceText", SqlType.VarChar).Value = OwnTextPackingListInvoiceText;
                    cm.Parameters.Add("OwnTextIndentConfirmationText", SqlType.VarChar).Value = OwnTextIndentConfirmationText;
                    cm.Parameters.Add("OwnTextLanguage", SqlType.VarChar).Value = OwnTextLanguage;
                }

                // Output parameter that receives the generated key. The input value is PrimaryId,
                // and PostInsert replaces PrimaryId with the returned value.
                param = cm.Parameters.Add("NewLieferscheinPositionId", SqlType.BigInt);
                param.Value = PrimaryId;
                param.Direction = ParameterDirection.Output;
                // Output parameter that receives the row timestamp. The initial 8-byte buffer
                // gives the parameter its size.
                param = cm.Parameters.Add("NewTIMESTAMP", SqlType.Timestamp);
                param.Value = _timestamp;
                param.Direction = ParameterDirection.Output;
            }
        }

        /// <summary>
        /// Must run after the command that PrepareInsert prepared has executed, because it reads
        /// the two output parameters that PrepareInsert added.
        /// </summary>
        protected override void PostInsert<TP>(SqlConnection con, SqlCommand cm, TP parent)
        {
            PrimaryId = (long)cm.Parameters["NewLieferscheinPositionId"].Value;
            _timestamp = (byte[])cm.Parameters["NewTIMESTAMP"].Value;
        }

        /// <summary>
        /// Saves the betterment list on the same connection and passes this position as the parent
        /// of the betterments.
        /// </summary>
        protected override void UpdateChildren<TP>(SqlConnection cn, TP parent)
        {
            _lieferscheinListBetterments.Update(cn, this);
        }

        /// <summary>
        /// The update changes only SaleTaxIsActive. If the parent delivery note is canceled and
        /// this position was added on the note, it subtracts the position's stored quantity from
        /// the linked IndentPosition. For example, a stored 5 against an ExpenseQuantityUsedAmount
        /// of 12 leaves 7. The parent must be a Lieferschein, because myparent is dereferenced for
        /// IsCanceled.
        /// </summary>
        protected override void PrepareUpdate<TP>(SqlCommand cm, TP parent)
        {
            var myparent = parent as Lieferschein;
            cm.CommandType = CommandType.Text;
            // The quantity and IndentPositionId come from the stored row, not from the object, and
            // this UPDATE leaves QuantityAmount unchanged, so the stored amount is what gets
            // subtracted. The final SELECT returns the row timestamp through @NewTIMESTAMP.
            cm.CommandText = @"
UPDATE [LieferscheinPosition]
SET
    [SaleTaxIsActive] = @SaleTaxIsActive
WHERE
    [LieferscheinPosition].[LieferscheinPositionId] = @LieferscheinPositionId
    

IF(@IsCanceled = 1 AND @AddedOnDeliveryNote = 1)
BEGIN
    DECLARE @oldQuantity DECIMAL(19,6)
    DECLARE @IndentPositionId BIGINT

    SELECT 
        @oldQuantity = [LieferscheinPosition].[QuantityAmount],
        @IndentPositionId = [LieferscheinPosition].[IndentPositionId]
    FROM [LieferscheinPosition] 
    WHERE [LieferscheinPosition].[LieferscheinPositionId] = @LieferscheinPositionId
    
	UPDATE [IndentPosition] SET [ExpenseQuantityUsedAmount] = [IndentPosition].[ExpenseQuantityUsedAmount] - @oldQuantity WHERE [IndentPosition].[IndentPositionId] = @IndentPositionId
END

SELECT
    @NewTIMESTAMP = [LieferscheinPosition].[TIMESTAMP]
FROM
    [LieferscheinPosition]
WHERE
    [LieferscheinPosition].[LieferscheinPositionId] = @LieferscheinPositionId";
            cm.Parameters.Add("LieferscheinPositionId", SqlType.BigInt).Value = PrimaryId;
            cm.Parameters.Add("SaleTaxIsActive", SqlType.Bit).Value = SaleTaxIsActiv;
            cm.Parameters.Add("IsCanceled", SqlType.Bit).Value = myparent.IsCanceled;
            cm.Parameters.Add("AddedOnDeliveryNote", SqlType.Bit).Value = AddedOnDeliveryNote;
            // Output-only parameter. PostUpdate copies its value into _timestamp after the command
            // has run.
            var param = cm.Parameters.Add("NewTIMESTAMP", SqlType.Timestamp);
            param.Direction = ParameterDirection.Output;
            param.SqlType = SqlType.Timestamp;
        }

        /// <summary>
        /// Keeps _timestamp in step with the row after the update, reading the output parameter set
        /// up by PrepareUpdate.
        /// </summary>
        protected override void PostUpdate<TP>(SqlCommand cm, TP parent)
        {
            _timestamp = (byte[])cm.Parameters["NewTIMESTAMP"].Value;
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Factory for a new position. CreateUniqueId gives the object its identifier before it is
        /// returned.
        /// </summary>
        [RunLocal]
        public static LieferscheinPosition NewObject()
        {
            var obj = new LieferscheinPosition();
            obj.CreateUniqueId();
            return obj;
        }

        /// <summary>
        /// Factory used when loading from a reader. It builds the object through the reader
        /// constructor.
        /// </summary>
        internal static LieferscheinPosition GetObject(SafeDataReader dr)
        {
            return new LieferscheinPosition(dr);
        }

        #endregion

        /// <summary>
        /// Adds each betterment's BuyingPrice to BuyingPricePositionTotal. For example, 100 plus
        /// betterments of 12.50 and 7.50 gives 120. With no betterments the result is the position
        /// total alone.
        /// </summary>
        protected override decimal CalculateBuyingPrice()
        {
            decimal total = BuyingPricePositionTotal;
            foreach (LieferscheinBetterment betterment in _lieferscheinListBetterments)
            {
                total = total + betterment.BuyingPrice;
            }
            return total;
        }

        /// <summary>
        /// Same summation as CalculateBuyingPrice, but on the Euro totals of the position and of
        /// each betterment.
        /// </summary>
        protected override decimal CalculateBuyingPriceEuro()
        {
            decimal total = BuyingPricePositionTotalEuro;
            foreach (LieferscheinBetterment betterment in _lieferscheinListBetterments)
            {
                total = total + betterment.BuyingPriceEuro;
            }
            return total;
        }

        /// <summary>
        /// Starts from the discounted position price and adds each betterment's SellingPrice. For
        /// example, 80 plus 15 gives 95.
        /// </summary>
        protected override decimal CalculateSellingPrice()
        {
            decimal total = SellingPricePositionWithDiscount;
            foreach (LieferscheinBetterment betterment in _lieferscheinListBetterments)
            {
                total = total + betterment.SellingPrice;
            }
            return total;
        }

        /// <summary>
        /// Runs the base copy of shared fields from the indent position. It then sets HandleLacs
        /// and links the target to the source through IndentPositionId, using the source's
        /// PrimaryId, and finally rebuilds the lists of this instance with CreateLists.
        /// </summary>
        public void CopyContent(IndentPosition source, LieferscheinPosition target)
        {
            base.CopyContent(source, target);

            target.HandleLacs = source.HandleLacs;
            target.IndentPositionId = source.PrimaryId;

            CreateLists();
        }

        /// <summary>
        /// Marks the object dirty without changing any property, so it counts as changed. The
        /// update for a dirty position is where PrepareUpdate gives the quantity back to the indent
        /// position when the parent is canceled.
        /// </summary>
        public void MarkForCanceling()
        {
            MarkDirty();
        }
    }
}
