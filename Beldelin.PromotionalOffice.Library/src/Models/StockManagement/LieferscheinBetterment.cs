/*
 * Maps one LieferscheinBetterment row between the database and a CSLA business object that derives
 * most of its properties from POBettermentBase. FetchObject copies each column of the current
 * SafeDataReader row into a property, then builds the child lists. PrepareInsert fills a command
 * with every stored value, the parent's id and two output parameters, and PostInsert reads the new
 * id and row timestamp back from them. PrepareUpdate writes only the SaleTaxIsActive column and
 * returns the new timestamp, which PostUpdate stores. NewObject and GetObject are the two ways to
 * get an instance: a fresh one, or one built from a reader row.
 */
using System;
using System.Text;
using Csla;
using Csla.Data;
using System.Data;
using Beldelin.PromotionalOffice.Library.Models.StockManagement.Queries;
using Beldelin.PromotionalOffice.Library.Helpers;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Csla.Rules.CommonRules;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    /// <summary>
    /// Most properties used here, such as ArticleId or SellingPricePosition, are declared in
    /// POBettermentBase; this class adds DirectDispatch and its own column mapping, rules and SQL.
    /// Serializable lets the CSLA data portal copy the object across its boundary.
    /// </summary>
    [Serializable]
    public class LieferscheinBetterment : POBettermentBase<LieferscheinBetterment>
    {
        /// <summary>
        /// Registered with a lambda, so the property name is taken from DirectDispatch itself and
        /// stays in step if the property is renamed.
        /// </summary>
        private static readonly PropertyInfo<bool> DirectDispatchProperty = RegisterProperty<bool>(p => p.DirectDispatch);
        /// <summary>
        /// The property is registered for binding and rules. It is loaded at fetch and written on
        /// insert.
        /// </summary>
        public bool DirectDispatch
        {
            get { return GetProperty<bool>(DirectDispatchProperty); }
            set { SetProperty<bool>(DirectDispatchProperty, value); }
        }

        /// <summary>
        /// Nothing in this class assigns the field for an object made by NewObject, so an insert of
        /// such an object sends the default 0 for this column.
        /// </summary>
        private long _bettermentDetailsLinkLacsPositionId;

        #region PrimitivePropertiesThatDiffer

        /// <summary>
        /// The override still goes through GetProperty and SetProperty on the inherited
        /// QuantityProperty, so an outside set runs rules and change tracking, while FetchObject
        /// bypasses them with LoadProperty.
        /// </summary>
        public override Beldelin.PromotionalOffice.Common.Quantity Quantity
        {
            get { return GetProperty<Beldelin.PromotionalOffice.Common.Quantity>(QuantityProperty); }
            set { SetProperty<Beldelin.PromotionalOffice.Common.Quantity>(QuantityProperty, value); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Protected, so callers get new objects through NewObject.
        /// </summary>
        protected LieferscheinBetterment() { }
        /// <summary>
        /// The reader is handed to the base constructor; GetObject is the only caller shown.
        /// </summary>
        protected LieferscheinBetterment(SafeDataReader dr) : base(dr) { }

        #endregion

        #region Create and Add Rules

        /// <summary>
        /// Base rules are added first, then the rules specific to this class.
        /// </summary>
        protected override void AddCommonRules()
        {
            base.AddCommonRules();

            // CSLA runs rules in ascending Priority, and the default is 0, so this rule runs after
            // the priority-0 rules on SellingPricePosition.
            BusinessRules.AddRule(new SellingPricePositionRule(SellingPricePositionProperty) { Priority = 1 });

            // Dependency makes a change of PrintPosition rerun the rules of SellingPricePosition,
            // including the rule added above.
            BusinessRules.AddRule(new Dependency(PrintPositionProperty, SellingPricePositionProperty));
        }

        #endregion

        /// <summary>
        /// Reads each value by column name from the current row, so every name used here must exist
        /// in the query result or the read fails. The order of assignments has no effect, because
        /// rules are not run inside the bypass block.
        /// </summary>
        protected override void FetchObject(SafeDataReader dr)
        {
            // Inside BypassPropertyChecks the setters skip business rules and authorization, so
            // loading data does not trigger the rules registered in AddCommonRules.
            using (BypassPropertyChecks)
            {
                AgentColorName = dr.GetString(LieferscheinBettermentColumns.AgentColorName.ToString());
                AgentSizeName = dr.GetString(LieferscheinBettermentColumns.AgentSizeName.ToString());
                ArticleId = dr.GetInt64(LieferscheinBettermentColumns.ArticleId.ToString());
                ArticleNumber = dr.GetString(LieferscheinBettermentColumns.ArticleNumber.ToString());
                BettermentDetailsId = dr.GetInt64(LieferscheinBettermentColumns.DetailsId.ToString());
                BettermentPositionId = dr.GetInt64(LieferscheinBettermentColumns.BettermenpositionId.ToString());
                BettermentTime = dr.GetInt32(LieferscheinBettermentColumns.BettermentTime.ToString());
                BuyingPriceList = dr.GetDecimal(LieferscheinBettermentColumns.BuyingPriceList.ToString());
                BuyingPricePosition = dr.GetDecimal(LieferscheinBettermentColumns.BuyingPricePosition.ToString());
                ColorId = dr.GetInt64(LieferscheinBettermentColumns.ColorId.ToString());
                ContactPersonColorName = dr.GetString(LieferscheinBettermentColumns.ContactPersonColorName.ToString());
                ContactPersonSizeName = dr.GetString(LieferscheinBettermentColumns.ContactPersonSizeName.ToString());
                // SupplierColorName and SupplierSizeName come from the CustomerColorName and
                // CustomerSizeName columns, and PrepareInsert writes them to the CustomerColorName
                // and CustomerSizeName parameters, so the pairing is the same in both directions.
                SupplierColorName = dr.GetString(LieferscheinBettermentColumns.CustomerColorName.ToString());
                SupplierSizeName = dr.GetString(LieferscheinBettermentColumns.CustomerSizeName.ToString());
                // The current value's EmptyIsMin flag is passed, so the loaded SmartDate keeps the
                // same convention for an empty date as the property already had.
                DateInsert = dr.GetSmartDate(LieferscheinBettermentColumns.DateInsert.ToString(), DateInsert.EmptyIsMin);
                DiscountArticle = dr.GetBoolean(LieferscheinBettermentColumns.DiscountArticle.ToString());
                LinkArticleColorSizeId = dr.GetInt64(LieferscheinBettermentColumns.LinkArticleColorSizeId.ToString());
                MarginValue = dr.GetInt32(LieferscheinBettermentColumns.MarginValue.ToString());
                MyArticleNumber = dr.GetString(LieferscheinBettermentColumns.MyArticleNumber.ToString());
                // These two columns are named by literal strings, not by
                // LieferscheinBettermentColumns; PrepareInsert uses the same literals as parameter
                // names.
                ArticleWarning = dr.GetString("ArticleWarning");
                ArticleNotice = dr.GetString("ArticleNotice");
                // The parent id is only read here; on insert the LieferscheinPositionId parameter
                // is taken from the parent object's PrimaryId, not from ParentPositionId.
                ParentPositionId = dr.GetInt64(LieferscheinBettermentColumns.LieferscheinPositionId.ToString());
                PremiumAllowed = dr.GetBoolean(LieferscheinBettermentColumns.PremiumAllowed.ToString());
                // PrintPosition is loaded with LoadProperty instead of its setter, so it is stored
                // directly.
                LoadProperty<bool>(PrintPositionProperty, dr.GetBoolean(LieferscheinBettermentColumns.PrintPosition.ToString()));
                Relay = dr.GetString(LieferscheinBettermentColumns.Relay.ToString());
                RelayComplete = dr.GetBoolean(LieferscheinBettermentColumns.RelayComplete.ToString());
                SalePercent = dr.GetDecimal(LieferscheinBettermentColumns.SalePercent.ToString());
                SaleTaxId = dr.GetInt64(LieferscheinBettermentColumns.SaleTaxId.ToString());
                SaleTaxIsActiv = dr.GetBoolean(LieferscheinBettermentColumns.SaleTaxIsActive.ToString());
                SelfDefined1 = dr.GetString(LieferscheinBettermentColumns.SelfDefined1.ToString());
                SelfDefined2 = dr.GetString(LieferscheinBettermentColumns.SelfDefined2.ToString());
                SelfDefined3 = dr.GetString(LieferscheinBettermentColumns.SelfDefined3.ToString());
                SellingPriceDiscountType = dr.GetBoolean(LieferscheinBettermentColumns.SellingPriceDiscountType.ToString());
                SellingPriceDiscountValue = dr.GetDecimal(LieferscheinBettermentColumns.SellingPriceDiscountValue.ToString());
                SellingPriceList = dr.GetDecimal(LieferscheinBettermentColumns.SellingPriceList.ToString());
                SellingPricePosition = dr.GetDecimal(LieferscheinBettermentColumns.SellingPricePosition.ToString());
                SetupCostDescription = dr.GetString(LieferscheinBettermentColumns.SetupCostDescription.ToString());
                SetupCostEK = dr.GetDecimal(LieferscheinBettermentColumns.SetupCostEK.ToString());
                SetupCostVK = dr.GetDecimal(LieferscheinBettermentColumns.SetupCostVK.ToString());
                ShowBetterment = dr.GetBoolean(LieferscheinBettermentColumns.ShowBetterment.ToString());
                SizeId = dr.GetInt64(LieferscheinBettermentColumns.SizeId.ToString());
                SortNumber = dr.GetInt32(LieferscheinBettermentColumns.SortNumber.ToString());
                // The supplier currency columns are also addressed by literal names; PrepareInsert
                // adds matching parameters with explicit SQL types.
                SupplierCurrencyId = dr.GetInt64("SupplierCurrencyId");
                SupplierCurrencyFactor = dr.GetDecimal("SupplierCurrencyFactor");
                SupplierCurrencyDialogSign = dr.GetString("SupplierCurrencyDialogSign");
                SupplierId = dr.GetInt64(LieferscheinBettermentColumns.SupplierId.ToString());
                SupplierName = dr.GetString(LieferscheinBettermentColumns.SupplierName.ToString());
                SupplierNameAffex = dr.GetString(LieferscheinBettermentColumns.SupplierNameAffex.ToString());
                UpdateTime = dr.GetSmartDate(LieferscheinBettermentColumns.UpdateTime.ToString(), UpdateTime.EmptyIsMin);
                // This value is kept in a private field, not a registered property. It is read here
                // and written back unchanged on insert, so it never takes part in rules or dirty
                // tracking.
                _bettermentDetailsLinkLacsPositionId = dr.GetInt64(LieferscheinBettermentColumns.BettermentDetailsLinkLacsPositionId.ToString());
                // Read into the property registered in this class; PrepareInsert writes it back
                // through the DirectDispatch parameter.
                DirectDispatch = dr.GetBoolean(LieferscheinBettermentColumns.DirectDispatch.ToString());


                PrintPositionOnlyPrice = dr.GetBoolean(LieferscheinBettermentColumns.PrintPositionOnlyPrice.ToString());
                // QuantitySqlConverter builds the Quantity from the reader under the name
                // "Quantity", and PrepareInsert passes the same name to FillCommand, so the names
                // used for reading and writing must stay identical.
                LoadProperty(QuantityProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, "Quantity"));
                RelayEK = dr.GetString(LieferscheinBettermentColumns.RelayEK.ToString());
                // RatioToPosition uses the ratio reader, not the quantity reader, matching its own
                // FillCommand call on insert.
                RatioToPosition = QuantitySqlConverter.CreateRatioFromDataReader(dr, "RatioToPosition");
                BuyingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "BuyingPriceBaseQuantity");
                SellingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "SellingPriceBaseQuantity");
                PurchaseOrderBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "PurchaseOrderBaseQuantity");
                // Enum.Parse turns the stored member name into QuantityTypeEnum; it is
                // case-sensitive, and a value that names no member throws and ends the fetch.
                BelongsToQuantityType = (DialogModels.ArticleCombination.QuantityTypeEnum)Enum.Parse(typeof(DialogModels.ArticleCombination.QuantityTypeEnum), dr.GetString("BelongsToQuantityTypeName"));
                // Read as a plain int and written back with SqlType.Int on insert.
                BelongsToResultRoundDigits = dr.GetInt32("BelongsToResultRoundDigits");

                // Customer, supplier and own text blocks each end with a language column converted
                // by cast, and the insert writes the same fields as VarChar parameters.
                CustomerTextArticleName = dr.GetString("CustomerTextArticleName");
                CustomerTextArticleDescription = dr.GetString("CustomerTextArticleDescription");
                CustomerTextInternText = dr.GetString("CustomerTextInternText");
                CustomerTextTenderPositionText = dr.GetString("CustomerTextTenderPositionText");
                CustomerTextPackingListInvoiceText = dr.GetString("CustomerTextPackingListInvoiceText");
                CustomerTextIndentConfirmationText = dr.GetString("CustomerTextIndentConfirmationText");
                // The language column is a string converted to Beldelin.PromotionalOffice.Common.Language by an explicit
                // cast. Insert writes the value back through the same type, so both directions
                // must stay symmetric.
                CustomerTextLanguage = (Beldelin.PromotionalOffice.Common.Language)dr.GetString("CustomerTextLanguage");

                // The supplier block has a PurchaseOrderText but no tender, packing list or
                // confirmation texts, unlike the customer block.
                SupplierTextArticleName = dr.GetString("SupplierTextArticleName");
                SupplierTextArticleDescription = dr.GetString("SupplierTextArticleDescription");
                SupplierTextInternText = dr.GetString("SupplierTextInternText");
                SupplierTextPurchaseOrderText = dr.GetString("SupplierTextPurchaseOrderText");
                SupplierTextLanguage = (Beldelin.PromotionalOffice.Common.Language)dr.GetString("SupplierTextLanguage");

                // The own-text block carries every text kind of both other blocks.
                OwnTextArticleName = dr.GetString("OwnTextArticleName");
                OwnTextArticleDescription = dr.GetString("OwnTextArticleDescription");
                OwnTextPurchaseOrderText = dr.GetString("OwnTextPurchaseOrderText");
                OwnTextInternText = dr.GetString("OwnTextInternText");
                OwnTextTenderPositionText = dr.GetString("OwnTextTenderPositionText");
                OwnTextPackingListInvoiceText = dr.GetString("OwnTextPackingListInvoiceText");
                OwnTextIndentConfirmationText = dr.GetString("OwnTextIndentConfirmationText");
                OwnTextLanguage = (Beldelin.PromotionalOffice.Common.Language)dr.GetString("OwnTextLanguage");
            }
            // Runs after the bypass block, once every column has been read, so the lists are
            // created on a fully loaded object.
            CreateLists();
        }

        #region DataPortal

        #region Create

        /// <summary>
        /// Fills the insert command with one parameter per stored value; parent supplies the
        /// foreign key, and PostInsert must run after the command has executed to read the outputs
        /// added at the end.
        /// </summary>
        protected override void PrepareInsert<TP>(SqlCommand cm, TP parent)
        {
            // Sets up the insert statement on the command before any parameter is added.
            SQLLieferscheinBetterment.CreateNew.PrepareSqlCommand(cm);

            // Parameter names come from CSLA_LieferscheinBetterment_InsertParameter via
            // CreateParamString and must match the parameters the CreateNew statement expects.
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.AgentColorName.CreateParamString(), AgentColorName);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.AgentSizeName.CreateParamString(), AgentSizeName);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.ArticleId.CreateParamString(), ArticleId);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.ArticleNumber.CreateParamString(), ArticleNumber);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.BettermenpositionId.CreateParamString(), BettermentPositionId);
            // The private field read in FetchObject is written back here unchanged.
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.BettermentDetailsLinkLacsPositionId.CreateParamString(), _bettermentDetailsLinkLacsPositionId);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.BettermentTime.CreateParamString(), BettermentTime);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.BuyingPriceList.CreateParamString(), BuyingPriceList);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.BuyingPricePosition.CreateParamString(), BuyingPricePosition);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.ColorId.CreateParamString(), ColorId);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.ContactPersonColorName.CreateParamString(), ContactPersonColorName);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.ContactPersonSizeName.CreateParamString(), ContactPersonSizeName);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.CustomerColorName.CreateParamString(), SupplierColorName);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.CustomerSizeName.CreateParamString(), SupplierSizeName);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.DetailsId.CreateParamString(), BettermentDetailsId);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.DirectDispatch.CreateParamString(), DirectDispatch);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.DiscountArticle.CreateParamString(), DiscountArticle);
            // The foreign key is the parent's PrimaryId at the moment of insert, so the parent
            // must already hold its stored id when this runs.
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.LieferscheinPositionId.CreateParamString(), parent.PrimaryId);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.LinkArticleColorSizeId.CreateParamString(), LinkArticleColorSizeId);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.MarginValue.CreateParamString(), MarginValue);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.MyArticleNumber.CreateParamString(), MyArticleNumber);
            // Literal parameter names mirror the literal column names read in FetchObject.
            cm.Parameters.AddWithValue("ArticleWarning", ArticleWarning);
            cm.Parameters.AddWithValue("ArticleNotice", ArticleNotice); 
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.PremiumAllowed.CreateParamString(), PremiumAllowed);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.PrintPosition.CreateParamString(), PrintPosition);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.PrintPositionOnlyPrice.CreateParamString(), PrintPositionOnlyPrice);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.Relay.CreateParamString(), Relay);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.RelayComplete.CreateParamString(), RelayComplete);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.SalePercent.CreateParamString(), SalePercent);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.SaleTaxId.CreateParamString(), SaleTaxId);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.SaleTaxIsActive.CreateParamString(), SaleTaxIsActiv);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.SelfDefined1.CreateParamString(), SelfDefined1);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.SelfDefined2.CreateParamString(), SelfDefined2);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.SelfDefined3.CreateParamString(), SelfDefined3);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.SellingPriceDiscountType.CreateParamString(), SellingPriceDiscountType);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.SellingPriceDiscountValue.CreateParamString(), SellingPriceDiscountValue);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.SellingPriceList.CreateParamString(), SellingPriceList);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.SellingPricePosition.CreateParamString(), SellingPricePosition);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.SetupCostDescription.CreateParamString(), SetupCostDescription);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.SetupCostEK.CreateParamString(), SetupCostEK);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.SetupCostVK.CreateParamString(), SetupCostVK);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.ShowBetterment.CreateParamString(), ShowBetterment);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.SizeId.CreateParamString(), SizeId);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.SortNumber.CreateParamString(), SortNumber);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.SupplierId.CreateParamString(), SupplierId);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.SupplierName.CreateParamString(), SupplierName);
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.SupplierNameAffex.CreateParamString(), SupplierNameAffex);


            //Quantities

            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.RelayEK.CreateParamString(), RelayEK);

            // Inside BypassPropertyChecks the getters skip authorization checks while the values
            // are read into the command.
            using (BypassPropertyChecks)
            {
                // Each FillCommand call adds the parameters for one quantity under the given name,
                // the same name FetchObject reads.
                QuantitySqlConverter.FillCommand(cm, "BuyingPriceBaseQuantity", BuyingPriceBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "PurchaseOrderBaseQuantity", PurchaseOrderBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "SellingPriceBaseQuantity", SellingPriceBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "Quantity", Quantity);
                QuantitySqlConverter.FillCommand(cm, "RatioToPosition", RatioToPosition);
                // This and the following parameters are added with an explicit SqlType instead of
                // being inferred from the value.
                cm.Parameters.Add("SupplierCurrencyId", SqlType.BigInt).Value = SupplierCurrencyId;
                // Precision and scale are set on the parameter after it is created, since Add with
                // only a type does not fix them.
                SqlParameter supplierCurrencyFactor = cm.Parameters.Add("SupplierCurrencyFactor", SqlType.Decimal);
                supplierCurrencyFactor.Value = SupplierCurrencyFactor;
                // Precision 16 with scale 6 allows 16 digits in all, 6 after the decimal point and
                // so at most 10 before it; for example 1234567890.123456 fits.
                supplierCurrencyFactor.Precision = 16;
                supplierCurrencyFactor.Scale = 6;
                cm.Parameters.Add("BelongsToResultRoundDigits", SqlType.Int).Value = BelongsToResultRoundDigits;
                // The enum value goes into a VarChar of length 20, the column FetchObject parses
                // back with Enum.Parse, so a member name longer than 20 characters would not fit.
                cm.Parameters.Add("BelongsToQuantityTypeName", SqlType.VarChar, 20).Value = BelongsToQuantityType;
                // The text parameters are VarChar without a size.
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


            // Output parameter for the new row id; the PrimaryId value passed in is replaced by
            // the statement's result, which PostInsert reads.
            cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.NewLieferscheinBettermentId.CreateParamString(), PrimaryId).Direction = ParameterDirection.Output;
            // Output parameter for the new row version, read by PostInsert into Timestamp.
            SqlParameter newTimestamp = cm.Parameters.AddWithValue(CSLA_LieferscheinBetterment_InsertParameter.NewTIMESTAMP.CreateParamString(), Timestamp);
            newTimestamp.Direction = ParameterDirection.Output;
            // The type is set after AddWithValue so it does not depend on the Timestamp value
            // passed in.
            newTimestamp.SqlType = SqlType.Timestamp;
        }

        /// <summary>
        /// Reads back the two output parameters added at the end of PrepareInsert; both lookups use
        /// the same CreateParamString names.
        /// </summary>
        protected override void PostInsert<TP>(SqlConnection con, SqlCommand cm, TP parent)
        {
            // The cast expects a bigint output; the new id replaces whatever PrimaryId held before
            // the insert.
            PrimaryId = (long)cm.Parameters[CSLA_LieferscheinBetterment_InsertParameter.NewLieferscheinBettermentId.CreateParamString()].Value;
            // Keeping the returned TIMESTAMP gives later updates the row version that is now
            // stored.
            Timestamp = (byte[])cm.Parameters[CSLA_LieferscheinBetterment_InsertParameter.NewTIMESTAMP.CreateParamString()].Value;
        }

        #endregion Create

        #region Update

        /// <summary>
        /// The update is a text command built here; of all properties only SaleTaxIsActiv is
        /// written, so other changes to the object are not saved by it.
        /// </summary>
        protected override void PrepareUpdate<TP>(SqlCommand cm, TP parent)
        {

            // CommandType.Text, since CommandText below is inline SQL, not a procedure name.
            cm.CommandType = CommandType.Text;
            // The UPDATE changes one column of the row with this LieferscheinBettermentId, and the
            // SELECT then reads that row's TIMESTAMP into the output parameter. If no row has the
            // id, nothing is updated and the output receives no value.
            cm.CommandText = @"
                UPDATE [LieferscheinBetterment]
                SET
                    [SaleTaxIsActive] = @SaleTaxIsActive
                WHERE
                    [LieferscheinBetterment].[LieferscheinBettermentId] = @LieferscheinBettermentId

                SELECT
                    @NewTIMESTAMP = [LieferscheinBetterment].[TIMESTAMP]
                FROM
                    [LieferscheinBetterment]
                WHERE
                    [LieferscheinBetterment].[LieferscheinBettermentId] = @LieferscheinBettermentId
                
                SELECT
		                @NewTIMESTAMP = [TIMESTAMP]
                FROM
		                [LieferscheinBetterment]
                WHERE
		                [LieferscheinBetterment].[LieferscheinBettermentId] = @LieferscheinBettermentId";

            // The names match the @-variables in the SQL text above.
            cm.Parameters.Add("LieferscheinBettermentId", SqlType.BigInt).Value = PrimaryId;
            // Sent as Bit, so the bool maps to 0 or 1.
            cm.Parameters.Add("SaleTaxIsActive", SqlType.Bit).Value = SaleTaxIsActiv;
            // Output only; PostUpdate reads it after execution.
            cm.Parameters.Add("NewTIMESTAMP", SqlType.Timestamp).Direction = ParameterDirection.Output;
        }

        /// <summary>
        /// Stores the row version returned by the update so the object matches the stored row.
        /// </summary>
        protected override void PostUpdate<TP>(SqlCommand cm, TP parent)
        {
            // The output is cast to byte[]; if the SELECT found no row there is no timestamp to
            // cast.
            Timestamp = (byte[])cm.Parameters["NewTIMESTAMP"].Value;
        }

        #endregion Update

        #endregion

        #region Factory Methods

        [RunLocal]
        public static LieferscheinBetterment NewObject()
        {
            // NewObject builds the object directly with the constructor, without a database call.
            LieferscheinBetterment newObject = new LieferscheinBetterment();
            // The unique id is created before the object is returned, so every object from
            // NewObject has one.
            newObject.CreateUniqueId();
            return newObject;
        }
        /// <summary>
        /// Internal, so only code in this assembly builds objects from a reader; each call builds
        /// one object from the reader's current row.
        /// </summary>
        internal static LieferscheinBetterment GetObject(SafeDataReader dr)
        {
            // The reader must already be positioned on a row; this method does not advance it.
            return new LieferscheinBetterment(dr);
        }

        #endregion
    }
}
