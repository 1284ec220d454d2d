/*
 * Holds one betterment entry that belongs to a packing list position. It is either read from a
 * database row or created empty, and it is written back through an insert command. FetchObject
 * copies the reader's columns into properties while property checks are bypassed, then builds the
 * child lists. PrepareInsert fills the insert command's parameters and takes the position id from
 * the parent being saved. It also declares output parameters for the new id and timestamp, which
 * PostInsert reads back once the command has run. NewObject and GetObject are the only ways in,
 * because both constructors are protected.
 */
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.StockManagement.Queries;
using Beldelin.PromotionalOffice.Library.TableEnums;
using System;
using System.Data;
using System.Linq.Expressions;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    /// <summary>
    /// Packing-list version of the betterment base class. It adds the DirectDispatch flag and a
    /// public, settable override of Quantity on top of the shared betterment properties.
    /// </summary>
    [Serializable]
    public class PackingListBetterment : POBettermentBase<PackingListBetterment>
    {
        #region properties

        /// <summary>
        /// Has no property. It is filled only by FetchObject and passed to the insert unchanged, so
        /// an object made by NewObject sends the field's default of 0.
        /// </summary>
        private long _bettermentDetailsLinkLacsPositionId;

        #region direct dispatch

        /// <summary>
        /// Registered as a managed property, so reads and writes go through GetProperty and
        /// SetProperty with the framework's rule handling. It is internal, so only code inside the
        /// library can set it.
        /// </summary>
        private static readonly PropertyInfo<bool> DirectDispatchProperty = RegisterProperty<bool>(p => p.DirectDispatch);

        internal bool DirectDispatch
        {
            get { return GetProperty(DirectDispatchProperty); }
            set { SetProperty(DirectDispatchProperty, value); }
        }

        #endregion

        #region Quantity

        /// <summary>
        /// Backed by the QuantityProperty registered in the base class. FetchObject fills it with
        /// LoadProperty, so loading a row does not go through this setter.
        /// </summary>
        public override Quantity Quantity
        {
            get { return GetProperty(QuantityProperty); }
            set { SetProperty(QuantityProperty, value); }
        }

        #endregion

        #endregion

        #region FieldDataportal

        /// <summary>
        /// Konstruktor für create new
        /// </summary>
        protected PackingListBetterment()
        { }

        /// <summary>
        /// Konstruktor für Fetch
        /// </summary>
        /// <param name="dr">SafeDataReader</param>
        protected PackingListBetterment(SafeDataReader dr) : base(dr)
        {}

        /// <summary>
        /// Reads the current row of dr without advancing it; the caller must already have called
        /// Read. Most column names come from the ToString of a PackingListBettermentColumns member,
        /// and the rest are literal strings. Either way, each name must match a column in the
        /// result set or the reader will fail. Inside BypassPropertyChecks the setters skip
        /// authorization and rule checks, which keeps loading from triggering validation on
        /// half-filled data.
        /// </summary>
        protected override void FetchObject(SafeDataReader dr)
        {

            using (BypassPropertyChecks)
            {
                ArticleId = dr.GetInt64(PackingListBettermentColumns.ArticleId.ToString());
                ArticleNumber = dr.GetString(PackingListBettermentColumns.ArticleNumber.ToString());
                BettermentDetailsId = dr.GetInt64(PackingListBettermentColumns.DetailsId.ToString());
                BettermentPositionId = dr.GetInt64(PackingListBettermentColumns.BettermenpositionId.ToString());
                BettermentTime = dr.GetInt32(PackingListBettermentColumns.BettermentTime.ToString());
                BuyingPriceList = dr.GetDecimal(PackingListBettermentColumns.BuyingPriceList.ToString());
                BuyingPricePosition = dr.GetDecimal(PackingListBettermentColumns.BuyingPricePosition.ToString());
                ColorId = dr.GetInt64(PackingListBettermentColumns.ColorId.ToString());
                DateInsert = dr.GetSmartDate(PackingListBettermentColumns.DateInsert.ToString());
                DirectDispatch = dr.GetBoolean(PackingListBettermentColumns.DirectDispatch.ToString());
                LinkArticleColorSizeId = dr.GetInt64(PackingListBettermentColumns.LinkArticleColorSizeId.ToString());
                MarginValue = dr.GetInt32(PackingListBettermentColumns.MarginValue.ToString());
                MyArticleNumber = dr.GetString(PackingListBettermentColumns.MyArticleNumber.ToString());
                ParentPositionId = dr.GetInt64(PackingListBettermentColumns.PackingListPositionId.ToString());
                PrimaryId = dr.GetInt64(PackingListBettermentColumns.PackingListBettermentId.ToString());
                // PrintPosition and Quantity are written with LoadProperty on their registered
                // property, which goes around their setters completely instead of just skipping
                // checks.
                LoadProperty(PrintPositionProperty, dr.GetBoolean(PackingListBettermentColumns.PrintPosition.ToString()));
                PrintPositionOnlyPrice = dr.GetBoolean(PackingListBettermentColumns.PrintPositionOnlyPrice.ToString());
                // Quantity is built by the converter from the columns it reads under the
                // "Quantity" name. The same name is used when the converter writes the insert
                // parameters in PrepareInsert.
                LoadProperty(QuantityProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, "Quantity"));
                Relay = dr.GetString(PackingListBettermentColumns.Relay.ToString());
                RelayComplete = dr.GetBoolean(PackingListBettermentColumns.RelayComplete.ToString());
                SalePercent = dr.GetDecimal(PackingListBettermentColumns.SalePercent.ToString());
                SaleTaxId = dr.GetInt64(PackingListBettermentColumns.SaleTaxId.ToString());
                SaleTaxIsActiv = dr.GetBoolean(PackingListBettermentColumns.SaleTaxIsActive.ToString());
                SellingPriceDiscountType = dr.GetBoolean(PackingListBettermentColumns.SellingPriceDiscountType.ToString());
                SellingPriceDiscountValue = dr.GetDecimal(PackingListBettermentColumns.SellingPriceDiscountValue.ToString());
                SellingPriceList = dr.GetDecimal(PackingListBettermentColumns.SellingPriceList.ToString());
                SellingPricePosition = dr.GetDecimal(PackingListBettermentColumns.SellingPricePosition.ToString());
                SetupCostDescription = dr.GetString(PackingListBettermentColumns.SetupCostDescription.ToString());
                SetupCostEK = dr.GetDecimal(PackingListBettermentColumns.SetupCostEK.ToString());
                SetupCostVK = dr.GetDecimal(PackingListBettermentColumns.SetupCostVK.ToString());
                ShowBetterment = dr.GetBoolean(PackingListBettermentColumns.ShowBetterment.ToString());
                SizeId = dr.GetInt64(PackingListBettermentColumns.SizeId.ToString());
                SortNumber = dr.GetInt32(PackingListBettermentColumns.SortNumber.ToString());
                // The three supplier currency columns are addressed by literal names rather than
                // through the column enum.
                SupplierCurrencyId = dr.GetInt64("SupplierCurrencyId");
                SupplierCurrencyFactor = dr.GetDecimal("SupplierCurrencyFactor");
                SupplierCurrencyDialogSign = dr.GetString("SupplierCurrencyDialogSign");
                SupplierId = dr.GetInt64(PackingListBettermentColumns.SupplierId.ToString());
                SupplierName = dr.GetString(PackingListBettermentColumns.SupplierName.ToString());
                SupplierNameAffex = dr.GetString(PackingListBettermentColumns.SupplierNameAffex.ToString());
                // The raw indexer value is cast straight to byte[]. A database NULL arrives as
                // DBNull, and that cast throws, so this column must never be null.
                Timestamp = (byte[])dr[PackingListBettermentColumns.TIMESTAMP.ToString()];
                UpdateTime = dr.GetSmartDate(PackingListBettermentColumns.UpdateTime.ToString());
                _bettermentDetailsLinkLacsPositionId = dr.GetInt64(PackingListBettermentColumns.BettermentDetailsLinkLacsPositionId.ToString());
                RelayEK = dr.GetString(PackingListBettermentColumns.RelayEK.ToString());
                RatioToPosition = QuantitySqlConverter.CreateRatioFromDataReader(dr, "RatioToPosition");
                BuyingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "BuyingPriceBaseQuantity");
                SellingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "SellingPriceBaseQuantity");
                PurchaseOrderBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "PurchaseOrderBaseQuantity");
                // Enum.Parse is case-sensitive and throws ArgumentException when the text is not a
                // member name of QuantityTypeEnum. That includes an empty string, which
                // SafeDataReader.GetString can return for a NULL.
                BelongsToQuantityType = (QuantityTypeEnum)Enum.Parse(typeof(QuantityTypeEnum), dr.GetString("BelongsToQuantityTypeName"));
                BelongsToResultRoundDigits = dr.GetInt32("BelongsToResultRoundDigits");
                OwnTextArticleName = dr.GetString("OwnTextArticleName");
                OwnTextArticleDescription = dr.GetString("OwnTextArticleDescription");
                OwnTextPurchaseOrderText = dr.GetString("OwnTextPurchaseOrderText");
                OwnTextInternText = dr.GetString("OwnTextInternText");
                OwnTextTenderPositionText = dr.GetString("OwnTextTenderPositionText");
                OwnTextPackingListInvoiceText = dr.GetString("OwnTextPackingListInvoiceText");
                OwnTextIndentConfirmationText = dr.GetString("OwnTextIndentConfirmationText");
                // Depends on an explicit conversion from string that is declared on Language.
                OwnTextLanguage = (Language)dr.GetString("OwnTextLanguage");
            }

            // Runs after the bypass block has closed and every column has been loaded.
            CreateLists();
        }

        /// <summary>
        /// PrepareSqlCommand comes first so the command is set up before any parameters are added.
        /// Each name is produced by CreateParamString on an insert-parameter enum member or given
        /// as a literal, and it must match the insert command's parameter list. The values are read
        /// from the current property state, so the object must be fully filled before it is saved.
        /// </summary>
        protected override void PrepareInsert<TP>(SqlCommand cm, TP parent)
        {
            SQLPackingListBetterment.CreateNew.PrepareSqlCommand(cm);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.ArticleId.CreateParamString(), ArticleId);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.ArticleNumber.CreateParamString(), ArticleNumber);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.BettermenpositionId.CreateParamString(), BettermentPositionId);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.BettermentDetailsLinkLacsPositionId.CreateParamString(), _bettermentDetailsLinkLacsPositionId);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.BettermentTime.CreateParamString(), BettermentTime);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.BuyingPriceList.CreateParamString(), BuyingPriceList);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.BuyingPricePosition.CreateParamString(), BuyingPricePosition);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.ColorId.CreateParamString(), ColorId);
            // The colour and size names are worked out by the ColorName and SizeName extension
            // calls at save time and stored next to their ids.
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.ColorName.CreateParamString(), this.ColorName());
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.DetailsId.CreateParamString(), BettermentDetailsId);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.DirectDispatch.CreateParamString(), DirectDispatch);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.LinkArticleColorSizeId.CreateParamString(), LinkArticleColorSizeId);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.MarginValue.CreateParamString(), MarginValue);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.MyArticleNumber.CreateParamString(), MyArticleNumber);
            // The position id comes from parent.PrimaryId, not from ParentPositionId. The row is
            // therefore tied to whichever parent saves it, and the parent must already have its
            // own id.
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.PackingListPositionId.CreateParamString(), parent.PrimaryId);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.PrintPosition.CreateParamString(), PrintPosition);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.PrintPositionOnlyPrice.CreateParamString(), PrintPositionOnlyPrice);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.Relay.CreateParamString(), Relay);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.RelayComplete.CreateParamString(), RelayComplete);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.SalePercent.CreateParamString(), SalePercent);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.SaleTaxId.CreateParamString(), SaleTaxId);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.SaleTaxIsActive.CreateParamString(), SaleTaxIsActiv);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.SellingPriceDiscountType.CreateParamString(), SellingPriceDiscountType);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.SellingPriceDiscountValue.CreateParamString(), SellingPriceDiscountValue);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.SellingPriceList.CreateParamString(), SellingPriceList);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.SellingPricePosition.CreateParamString(), SellingPricePosition);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.SetupCostDescription.CreateParamString(), SetupCostDescription);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.SetupCostEK.CreateParamString(), SetupCostEK);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.SetupCostVK.CreateParamString(), SetupCostVK);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.ShowBetterment.CreateParamString(), ShowBetterment);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.SizeId.CreateParamString(), SizeId);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.SizeName.CreateParamString(), this.SizeName());
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.SortNumber.CreateParamString(), SortNumber);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.SupplierId.CreateParamString(), SupplierId);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.SupplierName.CreateParamString(), SupplierName);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.SupplierNameAffex.CreateParamString(), SupplierNameAffex);
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.RelayEK.CreateParamString(), RelayEK);
            // Reading properties inside BypassPropertyChecks skips authorization checks on the
            // getters while the remaining parameters are filled.
            using (BypassPropertyChecks)
            {
                // Each FillCommand call adds the parameters for one quantity or ratio under the
                // given name. These are the same names FetchObject passes to QuantitySqlConverter.
                QuantitySqlConverter.FillCommand(cm, "BuyingPriceBaseQuantity", BuyingPriceBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "PurchaseOrderBaseQuantity", PurchaseOrderBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "SellingPriceBaseQuantity", SellingPriceBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "Quantity", Quantity);
                QuantitySqlConverter.FillCommand(cm, "RatioToPosition", RatioToPosition);
                cm.Parameters.Add("SupplierCurrencyId", SqlType.BigInt).Value = SupplierCurrencyId;
                // The factor is sent as decimal(16,6), which allows at most 10 digits before the
                // point and 6 after it. For example, 1.234567 fits as is.
                var precisionParam=cm.Parameters.Add("SupplierCurrencyFactor", SqlType.Decimal);
                precisionParam.Value = SupplierCurrencyFactor;
                precisionParam.Precision = 16;
                precisionParam.Scale = 6;
                cm.Parameters.Add("BelongsToResultRoundDigits", SqlType.Int).Value = BelongsToResultRoundDigits;
                // The enum value is given to an NVarChar(20) parameter. This lines up with the
                // name column that FetchObject turns back into the enum with Enum.Parse.
                cm.Parameters.Add("BelongsToQuantityTypeName", SqlType.NVarChar, 20).Value = BelongsToQuantityType;
                cm.Parameters.Add("OwnTextArticleName", SqlType.NVarChar).Value = OwnTextArticleName;
                cm.Parameters.Add("OwnTextArticleDescription", SqlType.NVarChar).Value = OwnTextArticleDescription;
                cm.Parameters.Add("OwnTextPurchaseOrderText", SqlType.NVarChar).Value = OwnTextPurchaseOrderText;
                cm.Parameters.Add("OwnTextInternText", SqlType.NVarChar).Value = OwnTextInternText;
                cm.Parameters.Add("OwnTextTenderPositionText", SqlType.NVarChar).Value = OwnTextTenderPositionText;
                cm.Parameters.Add("OwnTextPackingListInvoiceText", SqlType.NVarChar).Value = OwnTextPackingListInvoiceText;
                cm.Parameters.Add("OwnTextIndentConfirmationText", SqlType.NVarChar).Value = OwnTextIndentConfirmationText;
                cm.Parameters.Add("OwnTextLanguage", SqlType.NVarChar).Value = OwnTextLanguage;
            }
            // These are output parameters. The current PrimaryId and Timestamp only give them an
            // initial value and type. The timestamp parameter is switched to RawBinary so it can
            // carry the row version bytes that PostInsert casts to byte[].
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.NewPackingListBettermentId.CreateParamString(), PrimaryId).Direction = ParameterDirection.Output;
            cm.Parameters.AddWithValue(CSLA_PackingListBetterment_InsertParameter.NewTIMESTAMP.CreateParamString(), Timestamp).Direction = ParameterDirection.Output; cm.Parameters[CSLA_PackingListBetterment_InsertParameter.NewTIMESTAMP.CreateParamString()].SqlType = SqlType.RawBinary;
        }

        /// <summary>
        /// Must run after cm has executed, because only then do the output parameters hold the new
        /// id and timestamp. The casts to long and byte[] throw if the command returned NULL for
        /// either one.
        /// </summary>
        protected override void PostInsert<TP>(SqlConnection con, SqlCommand cm, TP parent)
        {
            PrimaryId = (long)cm.Parameters[CSLA_PackingListBetterment_InsertParameter.NewPackingListBettermentId.CreateParamString()].Value;
            Timestamp = (byte[])cm.Parameters[CSLA_PackingListBetterment_InsertParameter.NewTIMESTAMP.CreateParamString()].Value;
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Creates an unsaved object without touching the database and gives it the base class's
        /// unique id before returning it.
        /// </summary>
        [RunLocal]
        public static PackingListBetterment NewObject()
        {
            var packingListBetterment = new PackingListBetterment();
            packingListBetterment.CreateUniqueId();
            return packingListBetterment;
        }

        /// <summary>
        /// Wraps the row the reader is currently on, through the protected fetch constructor.
        /// </summary>
        internal static PackingListBetterment GetObject(SafeDataReader dr)
        {
            return new PackingListBetterment(dr);
        }

        #endregion
    }
}
