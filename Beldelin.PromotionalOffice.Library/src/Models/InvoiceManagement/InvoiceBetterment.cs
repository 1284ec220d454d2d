/*
 * Maps one invoice position betterment row between the database and a CSLA business object built
 * on POBettermentBase. Reading goes through FetchObject, which copies the columns of a
 * SafeDataReader into properties with property checks off and then calls CreateLists. Saving goes
 * through PrepareInsert, which fills a Devart SQL Server command with the same values plus the
 * parent position key, and then PostInsert, which copies the new key and row version back from
 * output parameters. Column names on the fetch side and parameter names on the insert side must
 * stay paired. Two extra rules tie the selling price to the print flag, and relay price
 * recalculation does nothing for this type.
 */
using System;
using Csla;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.InvoiceManagement
{
    /// <summary>
    /// Invoice Position Betterment <see cref="PromotionalOffice.Library.Models.InvoiceManagement.InvoiceBetterment"/> (BO)
    /// </summary>
    
    [Serializable]
    public class InvoiceBetterment : POBettermentBase<InvoiceBetterment>
    {
        #region constructors

        /// <summary>
        /// Used only by NewObject; being protected, it keeps creation inside the factory methods.
        /// </summary>
        protected InvoiceBetterment() { } // prevent direct creation

        /// <summary>
        /// Hands the reader to the base constructor; GetObject(SafeDataReader) is the only caller
        /// shown.
        /// </summary>
        protected InvoiceBetterment(SafeDataReader dr)
            : base(dr)
        {
        }

        #endregion

        #region Common Rules

        /// <summary>
        /// Add object-specific rules.
        /// </summary>
        protected override void AddCommonRules()
        {
            // The base rules are registered first so the two rules below add to them and do not
            // replace them.
            base.AddCommonRules();
            // CSLA runs the rules of a property in ascending Priority order, so this rule runs
            // after any default priority 0 rules on SellingPricePosition.
            BusinessRules.AddRule(new SellingPricePositionRule(SellingPricePositionProperty) { Priority = 1 });
            // With this Dependency, every change to PrintPosition re-runs the rules of
            // SellingPricePosition, including SellingPricePositionRule above.
            BusinessRules.AddRule(new Dependency(PrintPositionProperty, SellingPricePositionProperty));
        }

        #endregion

        #region Properties
        /// <summary>
        /// DataObjectField(true, false) marks the property as a primary key that is not an identity
        /// column for data-binding consumers.
        /// </summary>
        [System.ComponentModel.DataObjectField(true, false)]
        public long InvoiceBettermentId
        {
            // Read-only alias for PrimaryId, which FetchObject sets from the database and
            // PostInsert sets from the insert output.
            get { return PrimaryId; }
        }

        /// <summary>
        /// Overridden so the value goes through this class's registered QuantityProperty with the
        /// normal CSLA property pipeline.
        /// </summary>
        public override Quantity Quantity
        {
            // GetProperty applies CSLA read authorization before returning the field value.
            get { return GetProperty<Quantity>(QuantityProperty); }
            // SetProperty runs authorization, the business rules of Quantity and change
            // notification; FetchObject avoids all of these by using LoadProperty.
            set { SetProperty(QuantityProperty, value); }
        }


        #endregion

        #region data access

        protected override void FetchObject(SafeDataReader dr)
        {

            // Inside this scope, property setters skip authorization and rule checks, so a
            // half-loaded object does not run SellingPricePositionRule or other rules against
            // values from other columns that are not yet read.
            using (BypassPropertyChecks)
            {
                // SafeDataReader returns empty strings, zero and false in place of DBNull, so null
                // columns load as defaults and not as exceptions.
                AgentColorName = dr.GetString(InvoiceBettermentColumns.AgentColorName.ToString());
                AgentSizeName = dr.GetString(InvoiceBettermentColumns.AgentSizeName.ToString());
                ArticleId	= dr.GetInt64(InvoiceBettermentColumns.ArticleId.ToString());
                ArticleNumber = dr.GetString(InvoiceBettermentColumns.ArticleNumber.ToString());
                BettermentDetailsId = dr.GetInt64(InvoiceBettermentColumns.BettermentDetailsId.ToString());
                BettermentPositionId = dr.GetInt64(InvoiceBettermentColumns.BettermentPositionId.ToString());
                BettermentTime = dr.GetInt32(InvoiceBettermentColumns.BettermentTime.ToString());
                BuyingPriceList = dr.GetDecimal(InvoiceBettermentColumns.BuyingPriceList.ToString());
                BuyingPricePosition = dr.GetDecimal(InvoiceBettermentColumns.BuyingPricePosition.ToString());
                ColorId = dr.GetInt64(InvoiceBettermentColumns.ColorId.ToString());
                ContactPersonColorName = dr.GetString(InvoiceBettermentColumns.ContactPersonColorName.ToString());
                ContactPersonSizeName = dr.GetString(InvoiceBettermentColumns.ContactPersonSizeName.ToString());
                // SupplierColorName and SupplierSizeName are read from the CustomerColorName and
                // CustomerSizeName columns, and PrepareInsert writes them back under the
                // CustomerColorName and CustomerSizeName parameters, so the pairing is consistent
                // in both directions.
                SupplierColorName = dr.GetString(InvoiceBettermentColumns.CustomerColorName.ToString());
                SupplierSizeName = dr.GetString(InvoiceBettermentColumns.CustomerSizeName.ToString());
                // GetSmartDate turns a DBNull date into an empty SmartDate, which PrepareInsert
                // later turns back into DBNull through DBValue.
                DateInsert = dr.GetSmartDate(InvoiceBettermentColumns.DateInsert.ToString());
                DiscountArticle = dr.GetBoolean(InvoiceBettermentColumns.DiscountArticle.ToString());
                LinkArticleColorSizeId	= dr.GetInt64(InvoiceBettermentColumns.LinkArticleColorSizeId.ToString());
                MarginValue = dr.GetInt32(InvoiceBettermentColumns.MarginValue.ToString());
                MyArticleNumber = dr.GetString(InvoiceBettermentColumns.MyArticleNumber.ToString());
                // These two columns use literal names instead of InvoiceBettermentColumns, so the
                // result set, this call and the matching insert parameters must use the same
                // spelling.
                ArticleWarning = dr.GetString("ArticleWarning");
                ArticleNotice = dr.GetString("ArticleNotice");
                // ParentPositionId comes from the InvoicePositionId column, but the insert takes
                // the parent key from the parent object and not from this property.
                ParentPositionId = dr.GetInt64(InvoiceBettermentColumns.InvoicePositionId.ToString());
                PremiumAllowed = dr.GetBoolean(InvoiceBettermentColumns.PremiumAllowed.ToString());
                // PrimaryId is also what InvoiceBettermentId returns.
                PrimaryId = dr.GetInt64(InvoiceBettermentColumns.InvoiceBettermentId.ToString());
                // LoadProperty stores the value without running rules, so the Dependency on
                // PrintPosition does not re-check SellingPricePosition during the load.
                LoadProperty(PrintPositionProperty, dr.GetBoolean(InvoiceBettermentColumns.PrintPosition.ToString()));
                PrintPositionOnlyPrice = dr.GetBoolean(InvoiceBettermentColumns.PrintPositionOnlyPrice.ToString());
                Relay = dr.GetString(InvoiceBettermentColumns.Relay.ToString());
                RelayComplete = dr.GetBoolean(InvoiceBettermentColumns.RelayComplete.ToString());
                SalePercent = dr.GetDecimal(InvoiceBettermentColumns.SalePercent.ToString());
                SaleTaxId = dr.GetInt64(InvoiceBettermentColumns.SaleTaxId.ToString());
                SaleTaxIsActiv = dr.GetBoolean(InvoiceBettermentColumns.SaleTaxIsActive.ToString());
                SelfDefined1 = dr.GetString(InvoiceBettermentColumns.SelfDefined1.ToString());
                SelfDefined2 = dr.GetString(InvoiceBettermentColumns.SelfDefined2.ToString());
                SelfDefined3 = dr.GetString(InvoiceBettermentColumns.SelfDefined3.ToString());
                SelfDefined4 = dr.GetString(InvoiceBettermentColumns.SelfDefined4.ToString());
                SelfDefined5 = dr.GetString(InvoiceBettermentColumns.SelfDefined5.ToString());
                SellingPriceDiscountType = dr.GetBoolean(InvoiceBettermentColumns.DiscountType.ToString());
                SellingPriceDiscountValue = dr.GetDecimal(InvoiceBettermentColumns.DiscountValue.ToString());
                SellingPriceList = dr.GetDecimal(InvoiceBettermentColumns.SellingPriceList.ToString());
                SellingPricePosition = dr.GetDecimal(InvoiceBettermentColumns.SellingPricePosition.ToString());
                SetupCostDescription = dr.GetString(InvoiceBettermentColumns.SetupCostDescription.ToString());
                SetupCostEK = dr.GetDecimal(InvoiceBettermentColumns.SetupCostEK.ToString());
                SetupCostVK = dr.GetDecimal(InvoiceBettermentColumns.SetupCostVK.ToString());
                ShowBetterment = dr.GetBoolean(InvoiceBettermentColumns.ShowBetterment.ToString());
                SizeId = dr.GetInt64(InvoiceBettermentColumns.SizeId.ToString());
                SortNumber = dr.GetInt32(InvoiceBettermentColumns.SortNumber.ToString());
                SupplierCurrencyId = dr.GetInt64("SupplierCurrencyId");
                SupplierCurrencyFactor = dr.GetDecimal("SupplierCurrencyFactor");
                SupplierCurrencyDialogSign = dr.GetString("SupplierCurrencyDialogSign");
                SupplierId = dr.GetInt64(InvoiceBettermentColumns.SupplierId.ToString());
                SupplierName = dr.GetString(InvoiceBettermentColumns.SupplierName.ToString());
                SupplierNameAffex = dr.GetString(InvoiceBettermentColumns.SupplierNameAffex.ToString());
                // Read through the plain indexer and cast, not through a SafeDataReader getter, so
                // this column must hold a binary value; DBNull here would throw an
                // InvalidCastException.
                Timestamp =(byte[])dr[InvoiceBettermentColumns.TIMESTAMP.ToString()];
                UpdateTime = dr.GetSmartDate(InvoiceBettermentColumns.UpdateTime.ToString());
                // QuantitySqlConverter builds the Quantity from the columns named by the
                // "Quantity" prefix, and PrepareInsert writes it back under the same name through
                // FillCommand.
                LoadProperty(QuantityProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, "Quantity"));
                RelayEK = dr.GetString(InvoiceBettermentColumns.RelayEK.ToString());
                // Loaded like PrintPosition, without rules, and read back in PrepareInsert with
                // ReadProperty.
                LoadProperty(DoNotPrintIfPriceSummaryOnPositionProperty, dr.GetBoolean(InvoiceBettermentColumns.DoNotPrintIfPriceSummaryOnPosition.ToString()));

                // The ratio uses CreateRatioFromDataReader and not the quantity reader;
                // PrepareInsert writes it back under the same "RatioToPosition" name.
                RatioToPosition = QuantitySqlConverter.CreateRatioFromDataReader(dr, "RatioToPosition");
                BuyingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "BuyingPriceBaseQuantity");
                SellingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "SellingPriceBaseQuantity");
                PurchaseOrderBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "PurchaseOrderBaseQuantity");

                // Enum.Parse is case-sensitive and needs a stored name that matches a
                // QuantityTypeEnum member, for example a stored name that matches no member throws
                // ArgumentException; a DBNull column comes back from SafeDataReader as an empty
                // string, which also throws.
                BelongsToQuantityType = (QuantityTypeEnum)Enum.Parse(typeof(QuantityTypeEnum), dr.GetString("BelongsToQuantityTypeName"));
                // Read and written with the literal name "BelongsToResultRoundDigits", so both
                // sides must match.
                BelongsToResultRoundDigits = dr.GetInt32("BelongsToResultRoundDigits");

                CustomerTextArticleName = dr.GetString("CustomerTextArticleName");
                CustomerTextArticleDescription = dr.GetString("CustomerTextArticleDescription");
                CustomerTextInternText = dr.GetString("CustomerTextInternText");
                CustomerTextTenderPositionText = dr.GetString("CustomerTextTenderPositionText");
                CustomerTextPackingListInvoiceText = dr.GetString("CustomerTextPackingListInvoiceText");
                CustomerTextIndentConfirmationText = dr.GetString("CustomerTextIndentConfirmationText");
                // Each of the three language columns is read as a string and converted with the
                // explicit conversion to Language.
                CustomerTextLanguage = (Language) dr.GetString("CustomerTextLanguage");

                SupplierTextArticleName = dr.GetString("SupplierTextArticleName");
                SupplierTextArticleDescription = dr.GetString("SupplierTextArticleDescription");
                SupplierTextInternText = dr.GetString("SupplierTextInternText");
                SupplierTextPurchaseOrderText = dr.GetString("SupplierTextPurchaseOrderText");
                SupplierTextLanguage = (Language) dr.GetString("SupplierTextLanguage");

                OwnTextArticleName = dr.GetString("OwnTextArticleName");
                OwnTextArticleDescription = dr.GetString("OwnTextArticleDescription");
                OwnTextPurchaseOrderText = dr.GetString("OwnTextPurchaseOrderText");
                OwnTextInternText = dr.GetString("OwnTextInternText");
                OwnTextTenderPositionText = dr.GetString("OwnTextTenderPositionText");
                OwnTextPackingListInvoiceText = dr.GetString("OwnTextPackingListInvoiceText");
                OwnTextIndentConfirmationText = dr.GetString("OwnTextIndentConfirmationText");
                OwnTextLanguage = (Language) dr.GetString("OwnTextLanguage");
            }

            // Called after the using block ends, so anything CreateLists sets runs with property
            // checks turned back on.
            CreateLists();
        }

        protected override void PrepareInsert<TP>(Devart.Data.SqlServer.SqlCommand cm, TP parent)
        {
            // The command is prepared before any parameter is appended, and all parameters below
            // are added to that prepared command.
            SQLInvoiceBetterment.Insert.PrepareSqlCommand(cm);

            // AddWithValue lets the provider infer each SQL type from the .NET value; these
            // getters run outside BypassPropertyChecks, so normal read authorization applies to
            // them.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.AgentColorName), AgentColorName);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.AgentSizeName), AgentSizeName);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.ArticleId), ArticleId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.ArticleNumber), ArticleNumber);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.BettermentTime), BettermentTime);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.BuyingPriceList), BuyingPriceList);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.BuyingPricePosition), BuyingPricePosition);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.ColorId), ColorId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.ContactPersonColorName), ContactPersonColorName);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.ContactPersonSizeName), ContactPersonSizeName);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.CustomerColorName), SupplierColorName);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.CustomerSizeName), SupplierSizeName);
            // SmartDate.DBValue gives DBNull for an empty date and the DateTime otherwise, so an
            // unset insert date is stored as NULL.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.DateInsert), DateInsert.DBValue);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.DiscountArticle), DiscountArticle);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.DiscountType), SellingPriceDiscountType);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.DiscountValue), SellingPriceDiscountValue);
            // The position key comes from the parent object passed into the call, not from
            // ParentPositionId, so the insert uses whatever key the parent holds when
            // PrepareInsert runs.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.InvoicePositionId), parent.PrimaryId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.LinkArticleColorSizeId), LinkArticleColorSizeId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.MarginValue), MarginValue);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.MyArticleNumber), MyArticleNumber);
            // Literal names matching the literal column names used in FetchObject.
            cm.Parameters.AddWithValue("ArticleWarning", ArticleWarning);
            cm.Parameters.AddWithValue("ArticleNotice", ArticleNotice);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.PremiumAllowed), PremiumAllowed);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.PrintPosition), PrintPosition);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.PrintPositionOnlyPrice), PrintPositionOnlyPrice);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.Relay), Relay);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.RelayComplete), RelayComplete);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.SalePercent), SalePercent);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.SaleTaxId), SaleTaxId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.SaleTaxIsActive), SaleTaxIsActiv);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.SelfDefined1), SelfDefined1);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.SelfDefined2), SelfDefined2);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.SelfDefined3), SelfDefined3);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.SelfDefined4), SelfDefined4);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.SelfDefined5), SelfDefined5);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.SellingPriceList), SellingPriceList);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.SellingPricePosition), SellingPricePosition);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.SetupCostDescription), SetupCostDescription);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.SetupCostEK), SetupCostEK);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.SetupCostVK), SetupCostVK);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.ShowBetterment), ShowBetterment);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.SizeId), SizeId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.SortNumber), SortNumber);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.SupplierId), SupplierId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.SupplierName), SupplierName);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.SupplierNameAffex), SupplierNameAffex);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.BettermentDetailsId), BettermentDetailsId );
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.BettermentPositionId), BettermentPositionId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.RelayEK), RelayEK);
            // ReadProperty reads the field without the authorization check a public getter would
            // run.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.DoNotPrintIfPriceSummaryOnPosition), ReadProperty(DoNotPrintIfPriceSummaryOnPositionProperty ));

            // The getters inside this block skip authorization checks, and each parameter here
            // gets an explicit SQL type instead of an inferred one.
            using (BypassPropertyChecks)
            {
                // FillCommand writes each quantity under the same name that FetchObject reads with
                // CreateQuantityFromDataReader, so renaming one side breaks the round trip.
                QuantitySqlConverter.FillCommand(cm, "BuyingPriceBaseQuantity", BuyingPriceBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "PurchaseOrderBaseQuantity", PurchaseOrderBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "SellingPriceBaseQuantity", SellingPriceBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "Quantity", Quantity);
                QuantitySqlConverter.FillCommand(cm, "RatioToPosition", RatioToPosition);
                // BigInt matches the GetInt64 read of the same column in FetchObject.
                cm.Parameters.Add("SupplierCurrencyId", Devart.Data.SqlServer.SqlType.BigInt).Value = SupplierCurrencyId;
                // Numeric with precision 16 and scale 6 leaves 10 digits before the decimal point
                // and 6 after, for example 1234567890.123456, which matches the GetDecimal read of
                // the factor in FetchObject.
                Devart.Data.SqlServer.SqlParameter p = cm.Parameters.Add("SupplierCurrencyFactor", Devart.Data.SqlServer.SqlType.Numeric);
                p.Value = SupplierCurrencyFactor;
                p.Precision = 16;
                p.Scale = 6;
                cm.Parameters.Add("BelongsToResultRoundDigits", Devart.Data.SqlServer.SqlType.Int).Value = BelongsToResultRoundDigits;
                // The enum value is passed with a length of 20; FetchObject parses the stored name
                // back with Enum.Parse, so the stored text must be a member name.
                cm.Parameters.Add("BelongsToQuantityTypeName", Devart.Data.SqlServer.SqlType.NVarChar, 20).Value = BelongsToQuantityType;
                cm.Parameters.Add("CustomerTextArticleName", Devart.Data.SqlServer.SqlType.NVarChar).Value = CustomerTextArticleName;
                cm.Parameters.Add("CustomerTextArticleDescription", Devart.Data.SqlServer.SqlType.NVarChar).Value = CustomerTextArticleDescription;
                cm.Parameters.Add("CustomerTextInternText", Devart.Data.SqlServer.SqlType.NVarChar).Value = CustomerTextInternText;
                cm.Parameters.Add("CustomerTextTenderPositionText", Devart.Data.SqlServer.SqlType.NVarChar).Value = CustomerTextTenderPositionText;
                cm.Parameters.Add("CustomerTextPackingListInvoiceText", Devart.Data.SqlServer.SqlType.NVarChar).Value = CustomerTextPackingListInvoiceText;
                cm.Parameters.Add("CustomerTextIndentConfirmationText", Devart.Data.SqlServer.SqlType.NVarChar).Value = CustomerTextIndentConfirmationText;
                // Each language parameter is typed NVarChar, and FetchObject reads the same
                // columns back as strings and converts them to Language.
                cm.Parameters.Add("CustomerTextLanguage", Devart.Data.SqlServer.SqlType.NVarChar).Value = CustomerTextLanguage;
                cm.Parameters.Add("SupplierTextArticleName", Devart.Data.SqlServer.SqlType.NVarChar).Value = SupplierTextArticleName;
                cm.Parameters.Add("SupplierTextArticleDescription", Devart.Data.SqlServer.SqlType.NVarChar).Value = SupplierTextArticleDescription;
                cm.Parameters.Add("SupplierTextInternText", Devart.Data.SqlServer.SqlType.NVarChar).Value = SupplierTextInternText;
                cm.Parameters.Add("SupplierTextPurchaseOrderText", Devart.Data.SqlServer.SqlType.NVarChar).Value = SupplierTextPurchaseOrderText;
                cm.Parameters.Add("SupplierTextLanguage", Devart.Data.SqlServer.SqlType.NVarChar).Value = SupplierTextLanguage;
                cm.Parameters.Add("OwnTextArticleName", Devart.Data.SqlServer.SqlType.NVarChar).Value = OwnTextArticleName;
                cm.Parameters.Add("OwnTextArticleDescription", Devart.Data.SqlServer.SqlType.NVarChar).Value = OwnTextArticleDescription;
                cm.Parameters.Add("OwnTextPurchaseOrderText", Devart.Data.SqlServer.SqlType.NVarChar).Value = OwnTextPurchaseOrderText;
                cm.Parameters.Add("OwnTextInternText", Devart.Data.SqlServer.SqlType.NVarChar).Value = OwnTextInternText;
                cm.Parameters.Add("OwnTextTenderPositionText", Devart.Data.SqlServer.SqlType.NVarChar).Value = OwnTextTenderPositionText;
                cm.Parameters.Add("OwnTextPackingListInvoiceText", Devart.Data.SqlServer.SqlType.NVarChar).Value = OwnTextPackingListInvoiceText;
                cm.Parameters.Add("OwnTextIndentConfirmationText", Devart.Data.SqlServer.SqlType.NVarChar).Value = OwnTextIndentConfirmationText;
                cm.Parameters.Add("OwnTextLanguage", Devart.Data.SqlServer.SqlType.NVarChar).Value = OwnTextLanguage;
            }

            // Marked as Output, so PostInsert reads the key that the insert command returns under
            // this name.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.NewInvoiceBettermentId), PrimaryId).Direction = System.Data.ParameterDirection.Output;
            // Output row version of the inserted row, read by PostInsert.
            cm.Parameters.Add(SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.NewTIMESTAMP), Devart.Data.SqlServer.SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;
        }

        protected override void PostInsert<TP>(Devart.Data.SqlServer.SqlConnection con, Devart.Data.SqlServer.SqlCommand cm, TP parent)
        {
            // The cast to long needs the provider to return a boxed Int64; after this,
            // InvoiceBettermentId returns the database key.
            PrimaryId = (long)cm.Parameters[SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.NewInvoiceBettermentId)].Value;
            // Stores the row version from the insert so the object holds the same Timestamp that
            // FetchObject would read for this row.
            Timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_InvoiceBetterment_InsertParameter.NewTIMESTAMP)].Value;
        }
        #endregion


        #region factory methods

        /// <summary>
        /// For callers that already hold a reader on a betterment row; the reader constructor
        /// passes it to the base class.
        /// </summary>
        internal static InvoiceBetterment GetObject(SafeDataReader dr)
        {
            return new InvoiceBetterment(dr);
        }

        internal static InvoiceBetterment GetObject(long linkArticleColorSizeId, Language agentLanguageId, Language contactPersonLanguageId, long invoiceId, int storageLocationId)
        {
            // Goes through the CSLA data portal, packing the five arguments into a
            // PositionRowCriteria for the fetch.
            return DataPortal.Fetch<InvoiceBetterment>(new PositionRowCriteria(linkArticleColorSizeId, agentLanguageId, contactPersonLanguageId, invoiceId, storageLocationId));
        }

        /// <summary>
        /// Builds the object in place with no data portal call.
        /// </summary>
        [RunLocal]
        public static InvoiceBetterment NewObject()
        {
            // Returns an object from the protected constructor; nothing is loaded here.
            return new InvoiceBetterment();
        }

        internal void MarkAsNew()
        {
            // Exposes CSLA's protected MarkNew to the assembly; it flags the object as new and
            // dirty, so the next save takes the insert path through PrepareInsert and PostInsert.
            MarkNew();
        }

        /// <summary>
        /// The quantity argument is ignored, so prices stay as they were loaded or entered.
        /// </summary>
        protected internal override void CalculatePricesFromRelays(Quantity quantity)
        {
            // nothing to do in the case of invoice position!
        }
        #endregion
    }
}
