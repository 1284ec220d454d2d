/*
 * Represents one betterment on a tender position as a CSLA business object, with its prices,
 * discounts, article texts, quantities and an optional file-system tree node. There are two ways
 * to load it. A stored row goes through FetchObject and then FetchNewObject. A new betterment
 * built from an article color/size link goes through GetObject, DataPortal.Fetch,
 * DataPortal_Fetch, PrepareFetchNew and then FetchNewObject. Insert writes the object through the
 * CreateNew command, reads the new id back from an output parameter and then marks the object old.
 * SetDiscount and GetDiscountValue pick the highest matching tender discount, and LoadTreeNode
 * later resolves the tree node id kept by FetchObject.
 */
namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;

    using Csla;
    using Csla.Data;
    using Csla.Rules;
    using Csla.Rules.CommonRules;
    using DialogModels.ArticleCombination;
    using DialogModels.SelectArticleDetailModel;
    using Common;
    using Beldelin.PromotionalOffice.Common;
    using DataLayer;
    using Helpers;

    using Interfaces;

    using Models.Base;
    using Models.Criterias;
    using Models.FileManagement;
    using Models.IndentManagement;
    using Models.PersonManagement;
    using Models.SettingsManagement;

    using Module.Filesystem.ModelContracts;

    using Queries;

    using TableEnums;

    /// <summary>
    /// Serializable is required so CSLA can move the object through the data portal and clone it.
    /// </summary>
    [Serializable]
    public class TenderBetterment : POBettermentBase<TenderBetterment>, IPositionArticle, DialogModels.IBettermentDetailsDataControl, IRelayListDialogBinding, ITreeNodeOwner, IXmlBetterment, ILanguageEdit
    {
        /// <summary>
        /// Holds the tree node loaded by LoadTreeNode. The property is declared with the concrete
        /// file-system type, but the FileSystem setter writes it as IDirectoryInfo.
        /// </summary>
        public static PropertyInfo<TenderBettermentFileSystem> FileSystemProperty = RegisterProperty<TenderBettermentFileSystem>(p => p.FileSystem, "File System");

        /// <summary>
        /// Written through the DirectDispatch setter, which checks DirectDispatchAllowed. It is
        /// also written by LoadProperty in FetchObject and CopyContent, and those writes skip that
        /// check.
        /// </summary>
        public static PropertyInfo<bool> DirectDispatchProperty = RegisterProperty<bool>(p => p.DirectDispatch);

        /// <summary>
        /// Saved as the SyncArticleText bit parameter on insert. When it changes to true,
        /// OnPropertyChanged starts DoSyncArticleText.
        /// </summary>
        private static readonly PropertyInfo<bool> SyncArticleTextProperty = RegisterProperty<bool>(p => p.SyncArticleText);

        /// <summary>
        /// Tree node id read by FetchObject. LoadTreeNode turns it into FileSystem, and Guid.Empty
        /// means there is no node.
        /// </summary>
        private Guid fileSystemId;

        /// <summary>
        /// Legt fest, ob die Sprachen Felder im Betterment synchron gehalten werden sollen.
        /// 
        /// Die Settings entscheiden wie die Felder da drin gehalten werden. Sie werden vom Ownder übernommen
        /// </summary>
        public bool SyncArticleText
        {
            get
            {
                return this.GetProperty(SyncArticleTextProperty);
            }
            set
            {
                // A write made while syncing is not allowed is dropped, and the old value stays.
                // This also applies inside BypassPropertyChecks, because the check is in the
                // setter itself.
                if (!this.SyncArticleTextAllowed)
                {
                    return;
                }

                this.SetProperty(SyncArticleTextProperty, value);
            }
        }

        /// <summary>
        /// Created empty for each instance and filled elsewhere through LinkTenderArticleGroups.
        /// SetDiscount matches group-specific discounts only against these entries, so with no
        /// entries only discounts with ArticleGroupId 0 can apply.
        /// </summary>
        private readonly LinkTenderArticleGroupList linkTenderArticleGroups = LinkTenderArticleGroupList.GetNewList();

        #region CSLA using

        /// <summary>Initializes a new instance of the <see cref="TenderBetterment"/> class.</summary>
        protected TenderBetterment()
        { }
        /// <summary>Initializes a new instance of the <see cref="TenderBetterment"/> class.</summary>
        /// <param name="dr">The parameter.</param>
        protected TenderBetterment(SafeDataReader dr)
            : base(dr)
        { }

        /// <inheritdoc />
        protected override void AddCommonRules()
        {
            // The base rules are registered first, and the selling-price rules of this class are
            // added on top.
            base.AddCommonRules();

            // Priority 1 makes this rule run after rules with the default priority 0 on the same
            // property.
            this.BusinessRules.AddRule(new SellingPricePositionRule(SellingPricePositionProperty) { Priority = 1 });
            // When PrintPosition changes, the rules for SellingPricePosition run again, so the
            // price rule can react to the print flag.
            this.BusinessRules.AddRule(new Dependency(PrintPositionProperty, SellingPricePositionProperty));
        }
        #endregion

        /// <summary>
        /// Marks the id as the primary key for data-bound controls. The value is simply PrimaryId,
        /// which the insert sets from the output parameter.
        /// </summary>
        [DataObjectField(true)]
        public long TenderBettermentId { get { return this.PrimaryId; } }

        /// <summary>Gets the get price.</summary>
        /// <value>The get price.</value>
        [Obsolete("Bitte SellingPrice benutzen")]
        public decimal GetPrice
        {
            get
            {
                // Kept only as an obsolete alias. It computes the price on each read through
                // CalculateSellingPrice.
                return this.CalculateSellingPrice();
            }
        }

        internal LinkTenderArticleGroupList LinkTenderArticleGroups
        {
            get
            {
                // Returns the same list instance every time, so callers add to the object's own
                // group links.
                return this.linkTenderArticleGroups;
            }
        }

        /// <summary>
        /// If is set the position is send to the customer automatically!
        /// </summary>
        public bool DirectDispatch
        {
            get
            {
                return GetProperty(DirectDispatchProperty);
            }
            set
            {
                // Unlike SyncArticleText, a write that is not allowed is not dropped: it stores
                // false. Setting true on a betterment without permission therefore clears the
                // flag.
                if (!this.DirectDispatchAllowed)
                {
                    value = false;
                }

                SetProperty(DirectDispatchProperty, value);
            }
        }

        public override bool IsPositionLockedForChanges
        {
            get
            {
                // Always true, so the lock guard in ChangeColorSizeOfBetterment never returns
                // early for this class.
                return true;
            }
        }

        /// <inheritdoc />
        public override Quantity Quantity
        {
            // Writes go through SetProperty, so rules and change notification run. FetchObject
            // instead uses LoadProperty to set it silently.
            get { return this.GetProperty(QuantityProperty); }
            set { this.SetProperty(QuantityProperty, value); }
        }

        public IDirectoryInfo FileSystem
        {
            get { return this.GetProperty(FileSystemProperty); }
            // The cast to the untyped IPropertyInfo lets an IDirectoryInfo value be stored in a
            // property registered with the concrete file-system type.
            internal set { this.SetProperty<IDirectoryInfo>((Csla.Core.IPropertyInfo)FileSystemProperty, value); }
        }

        IDirectoryInfo ITreeNodeOwner.FileSystem
        {
            get
            {
                // Exposes the same node to tree code that sees the object only as ITreeNodeOwner.
                return this.FileSystem;
            }
        }

        /// <summary>Prepares the fetch.</summary>
        /// <param name="cm">The Sql command object.</param>
        /// <param name="criteria">The criteria.</param>
        protected void PrepareFetchNew(Devart.Data.SqlServer.SqlCommand cm, PositionRowCriteria criteria)
        {
            // Prepares the lookup that loads article data for a new betterment. DataPortal_Fetch
            // runs the command and reads the result with FetchNewObject.
            SQLTenderBetterment.GetByLinkArticleColorSizeIdId.PrepareSqlCommand(cm);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Tender_SelectArticleForPositionParameter.LinkArticleColorSizeId), criteria.LinkArticleColorSizeId);
            // The criteria's ParentId is passed as the tender id, and GetObject puts the tender id
            // into that slot.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Tender_SelectArticleForPositionParameter.tenderId), criteria.ParentId);
            // Both language ids are sent as varchar(15) with an explicit size, rather than letting
            // AddWithValue infer the type.
            cm.Parameters.Add(SQLParams.CreateParamString(CSLA_Tender_SelectArticleForPositionParameter.AgentLanguageId), Devart.Data.SqlServer.SqlType.VarChar, 15).Value = criteria.AgentLanguageId;
            cm.Parameters.Add(SQLParams.CreateParamString(CSLA_Tender_SelectArticleForPositionParameter.ContactPersonLanguageId), Devart.Data.SqlServer.SqlType.VarChar, 15).Value = criteria.ContactPersonLanguageId;
            
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_Tender_SelectArticleForPositionParameter.StorageLocationId), criteria.StorageLocationId);
        }

        /// <summary>Fetches the object.</summary>
        /// <param name="dr">The DataReader.</param>
        protected override void FetchObject(SafeDataReader dr)
        {
            // BypassPropertyChecks lets stored values be assigned without authorization or rule
            // checks while the row is being loaded.
            using (this.BypassPropertyChecks)
            {
                this.BettermentDetailsId = dr.GetInt64("BettermentDetailsId");
                this.BettermentPositionId = dr.GetInt64("PositionId");
                this.BettermentTime = dr.GetInt32(TenderBettermentColumns.BettermentTime.ToString());
                this.BuyingPriceList = dr.GetDecimal(TenderBettermentColumns.BuyingPriceList.ToString());
                this.BuyingPricePosition = dr.GetDecimal(TenderBettermentColumns.BuyingPricePosition.ToString());
                // LoadProperty sets the value without running rules, so the dependency from
                // PrintPosition to SellingPricePosition does not fire during the load.
                this.LoadProperty(PrintPositionProperty, dr.GetBoolean(TenderBettermentColumns.PrintPosition.ToString()));
                this.Relay = dr.GetString(TenderBettermentColumns.Relay.ToString());
                this.RelayComplete = dr.GetBoolean(TenderBettermentColumns.RelayComplete.ToString());
                this.SellingPriceDiscountType = dr.GetBoolean(TenderBettermentColumns.DiscountType.ToString());
                this.SellingPriceDiscountValue = dr.GetDecimal(TenderBettermentColumns.DiscountValue.ToString());
                this.SellingPriceList = dr.GetDecimal(TenderBettermentColumns.SellingPriceList.ToString());
                this.SellingPricePosition = dr.GetDecimal(TenderBettermentColumns.SellingPricePosition.ToString());
                this.SetupCostDescription = dr.GetString(TenderBettermentColumns.SetupCostDescription.ToString());
                this.SetupCostEK = dr.GetDecimal(TenderBettermentColumns.SetupCostEK.ToString());
                this.SetupCostVK = dr.GetDecimal(TenderBettermentColumns.SetupCostVK.ToString());
                this.PrimaryId = dr.GetInt64(TenderBettermentColumns.TenderBettermentId.ToString());
                this.PrintPositionOnlyPrice = dr.GetBoolean(TenderBettermentColumns.PrintPositionOnlyPrice.ToString());
                // Quantity is rebuilt from several reader columns with the prefix "Quantity".
                // FetchNewObject reads it again through the setter.
                this.LoadProperty(QuantityProperty, QuantitySqlConverter.CreateQuantityFromDataReader(dr, "Quantity"));
                this.RelayEK = dr.GetString(TenderBettermentColumns.RelayEK.ToString());
                this.LoadProperty(DoNotPrintIfPriceSummaryOnPositionProperty, dr.GetBoolean(TenderBettermentColumns.DoNotPrintIfPriceSummaryOnPosition.ToString()));
                // Loaded directly, so a stored true survives even where DirectDispatchAllowed
                // would reject it through the setter.
                this.LoadProperty(DirectDispatchProperty, dr.GetBoolean(TenderBettermentColumns.DirectDispatch.ToString()));
                // Only the id is kept here. The node object is loaded later by LoadTreeNode.
                this.fileSystemId = dr.GetGuid(TenderBettermentColumns.TreeNodeId.ToString());
                this.RatioToPosition = QuantitySqlConverter.CreateRatioFromDataReader(dr, "RatioToPosition");
                // The stored text must be an exact member name of QuantityTypeEnum, otherwise
                // Enum.Parse throws and the fetch fails.
                this.BelongsToQuantityType = (QuantityTypeEnum)Enum.Parse(typeof(QuantityTypeEnum), dr.GetString("BelongsToQuantityTypeName"));
                this.BelongsToResultRoundDigits = dr.GetInt32("BelongsToResultRoundDigits");
                // Goes through the setter, so the value is ignored when syncing is not allowed.
                this.SyncArticleText = dr.GetBoolean("SyncArticleText");
            }

            // Article and text fields are shared with the new-betterment path, so both fetch
            // routes finish in FetchNewObject.
            this.FetchNewObject(dr);
        }

        /// <summary>
        /// Reads the article, supplier, currency, quantity and language-text columns from the
        /// current reader row. It then builds the child lists, so it must run after the row is
        /// positioned.
        /// </summary>
        protected void FetchNewObject(SafeDataReader dr)
        {
            using (this.BypassPropertyChecks)
            {
                this.AgentColorName = dr.GetString(TenderBettermentColumns.AgentColorName.ToString());
                this.AgentSizeName = dr.GetString(TenderBettermentColumns.AgentSizeName.ToString());
                this.ArticleId = dr.GetInt64(TenderBettermentColumns.ArticleId.ToString());
                this.ArticleNumber = dr.GetString(TenderBettermentColumns.ArticleNumber.ToString());
                this.ColorId = dr.GetInt64(TenderBettermentColumns.ColorId.ToString());
                this.ContactPersonColorName = dr.GetString(TenderBettermentColumns.ContactPersonColorName.ToString());
                this.ContactPersonSizeName = dr.GetString(TenderBettermentColumns.ContactPersonSizeName.ToString());
                // The supplier color and size names are taken from the CustomerColorName and
                // CustomerSizeName columns.
                this.SupplierColorName = dr.GetString(TenderBettermentColumns.CustomerColorName.ToString());
                this.SupplierSizeName = dr.GetString(TenderBettermentColumns.CustomerSizeName.ToString());
                // The object's current EmptyIsMin setting decides whether an empty date is read as
                // the minimum or the maximum date.
                this.DateInsert = dr.GetSmartDate(TenderBettermentColumns.DateInsert.ToString(), this.DateInsert.EmptyIsMin);
                this.DiscountArticle = dr.GetBoolean(TenderBettermentColumns.DiscountArticle.ToString());
                this.LinkArticleColorSizeId = dr.GetInt64(TenderBettermentColumns.LinkArticleColorSizeId.ToString());
                this.MarginValue = dr.GetInt32(TenderBettermentColumns.MarginValue.ToString());
                this.MyArticleNumber = dr.GetString(TenderBettermentColumns.MyArticleNumber.ToString());
                this.ArticleWarning = dr.GetString("ArticleWarning");
                this.ArticleNotice = dr.GetString("ArticleNotice");
                this.ParentPositionId = dr.GetInt64(TenderBettermentColumns.TenderPositionId.ToString());
                this.PremiumAllowed = dr.GetBoolean(TenderBettermentColumns.PremiumAllowed.ToString());
                this.SalePercent = dr.GetDecimal(TenderBettermentColumns.SalePercent.ToString());
                this.SaleTaxId = dr.GetInt64(TenderBettermentColumns.SaleTaxId.ToString());
                this.SaleTaxIsActiv = dr.GetBoolean(TenderBettermentColumns.SaleTaxIsActive.ToString());
                this.SelfDefined1 = dr.GetString(TenderBettermentColumns.SelfDefined1.ToString());
                this.SelfDefined2 = dr.GetString(TenderBettermentColumns.SelfDefined2.ToString());
                this.SelfDefined3 = dr.GetString(TenderBettermentColumns.SelfDefined3.ToString());
                this.SelfDefined4 = dr.GetString(TenderBettermentColumns.SelfDefined4.ToString());
                this.SelfDefined5 = dr.GetString(TenderBettermentColumns.SelfDefined5.ToString());
                this.ShowBetterment = dr.GetBoolean(TenderBettermentColumns.ShowBetterment.ToString());
                this.SizeId = dr.GetInt64(TenderBettermentColumns.SizeId.ToString());
                this.SortNumber = dr.GetInt32(TenderBettermentColumns.SortNumber.ToString());
                this.SupplierCurrencyId = dr.GetInt64("SupplierCurrencyId");
                this.SupplierCurrencyFactor = dr.GetDecimal("SupplierCurrencyFactor");
                this.SupplierCurrencyDialogSign = dr.GetString("SupplierCurrencyDialogSign");
                this.SupplierId = dr.GetInt64(TenderBettermentColumns.SupplierId.ToString());
                this.SupplierName = dr.GetString(TenderBettermentColumns.SupplierName.ToString());
                this.SupplierNameAffex = dr.GetString(TenderBettermentColumns.SupplierNameAffex.ToString());
                this.UpdateTime = dr.GetSmartDate(TenderBettermentColumns.UpdateTime.ToString(), this.UpdateTime.EmptyIsMin);
                this.Quantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "Quantity");
                this.UseMarginCalculation = dr.GetBoolean(TenderBettermentColumns.UseMarginCalculation.ToString());
                // Each base quantity is rebuilt from its own set of prefixed columns through
                // QuantitySqlConverter.
                this.BuyingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "BuyingPriceBaseQuantity");
                this.SellingPriceBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "SellingPriceBaseQuantity");
                this.PurchaseOrderBaseQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "PurchaseOrderBaseQuantity");
                this.CustomerTextArticleName = dr.GetString("CustomerTextArticleName");
                this.CustomerTextArticleDescription = dr.GetString("CustomerTextArticleDescription");
                this.CustomerTextInternText = dr.GetString("CustomerTextInternText");
                this.CustomerTextTenderPositionText = dr.GetString("CustomerTextTenderPositionText");
                this.CustomerTextPackingListInvoiceText = dr.GetString("CustomerTextPackingListInvoiceText");
                this.CustomerTextIndentConfirmationText = dr.GetString("CustomerTextIndentConfirmationText");
                // Each text block carries its own language, cast explicitly from the stored
                // string. ChangeColorSizeOfBetterment reuses OwnTextLanguage and
                // CustomerTextLanguage.
                this.CustomerTextLanguage = (Language)dr.GetString("CustomerTextLanguage");
                this.SupplierTextArticleName = dr.GetString("SupplierTextArticleName");
                this.SupplierTextArticleDescription = dr.GetString("SupplierTextArticleDescription");
                this.SupplierTextInternText = dr.GetString("SupplierTextInternText");
                this.SupplierTextPurchaseOrderText = dr.GetString("SupplierTextPurchaseOrderText");
                this.SupplierTextLanguage = (Language)dr.GetString("SupplierTextLanguage");
                this.OwnTextArticleName = dr.GetString("OwnTextArticleName");
                this.OwnTextArticleDescription = dr.GetString("OwnTextArticleDescription");
                this.OwnTextPurchaseOrderText = dr.GetString("OwnTextPurchaseOrderText");
                this.OwnTextInternText = dr.GetString("OwnTextInternText");
                this.OwnTextTenderPositionText = dr.GetString("OwnTextTenderPositionText");
                this.OwnTextPackingListInvoiceText = dr.GetString("OwnTextPackingListInvoiceText");
                this.OwnTextIndentConfirmationText = dr.GetString("OwnTextIndentConfirmationText");
                this.OwnTextLanguage = (Language)dr.GetString("OwnTextLanguage");
            }

            // The lists are created only after every field is loaded, so list setup can rely on
            // ids such as ArticleId and LinkArticleColorSizeId.
            this.CreateLists();
        }

        /// <summary>Inserts the specified connection.</summary>
        /// <param name="cn">The connection.</param>
        /// <param name="parent">The parent list.</param>
        /// <param name="tender">The tender.</param>
        internal void Insert(Devart.Data.SqlServer.SqlConnection cn, TenderPosition parent, Tender tender)
        {
            // The insert must succeed before MarkOld. If it throws, the object stays new and can
            // be saved again.
            this.ExecuteInsert(cn, parent, tender);
            // After MarkOld the object counts as clean and existing, so a later save goes down an
            // update path, not this insert.
            this.MarkOld();
        }

        /// <summary>Executes the insert.</summary>
        /// <param name="cn">The connection.</param>
        /// <param name="parent">The parent list.</param>
        /// <param name="tender">The tender.</param>
        private void ExecuteInsert(Devart.Data.SqlServer.SqlConnection cn, TenderPosition parent, Tender tender)
        {
            using (var cm = cn.CreateCommand())
            {
                // The command is prepared first, then the parameters are added, and the id is read
                // back only after ExecuteNonQuery has filled the output parameter.
                SQLTenderBetterment.CreateNew.PrepareSqlCommand(cm);
                this.AddInsertParameters(cm, parent, tender);
                cm.ExecuteNonQuery();
                // The id comes from the output parameter that AddInsertParameters adds last.
                this.PrimaryId = (long)cm.Parameters[SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.newTenderBettermentId)].Value;
            }
        }

        /// <summary>Adds the insert parameters.</summary>
        /// <param name="cm">The connection.</param>
        /// <param name="parent">The parent list.</param>
        /// <param name="tender">The tender.</param>
        private void AddInsertParameters(Devart.Data.SqlServer.SqlCommand cm, TenderPosition parent, Tender tender)
        {
            // Adds one parameter per stored column. Tender and position ids come from the parent
            // position, and the contact-person language comes from the tender's address.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.ArticleId), this.ArticleId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.ArticleNumber), this.ArticleNumber);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.BettermentTime), this.BettermentTime);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.BuyingPriceList), this.BuyingPriceList);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.BuyingPricePosition), this.BuyingPricePosition);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.ColorId), this.ColorId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.DiscountArticle), this.DiscountArticle);
            // The discount columns are filled from the SellingPriceDiscount properties that
            // SetDiscount calculates.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.DiscountType), this.SellingPriceDiscountType);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.DiscountValue), this.SellingPriceDiscountValue);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.LinkArticleColorSizeId), this.LinkArticleColorSizeId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.MarginValue), this.MarginValue);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.MyArticleNumber), this.MyArticleNumber);
            cm.Parameters.AddWithValue("ArticleWarning", this.ArticleWarning);
            cm.Parameters.AddWithValue("ArticleNotice", this.ArticleNotice);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.PremiumAllowed), this.PremiumAllowed);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.PrintPosition), this.PrintPosition);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.PrintPositionOnlyPrice), this.PrintPositionOnlyPrice);
            // The relay text is rebuilt from SellingRelays, not from the Relay value that
            // FetchObject read.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.Relay), this.SellingRelays.GetRelayString());
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.RelayComplete), this.RelayComplete);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.SalePercent), this.SalePercent);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.SaleTaxId), this.SaleTaxId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.SaleTaxIsActive), this.SaleTaxIsActiv);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.SelfDefined1), this.SelfDefined1);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.SelfDefined2), this.SelfDefined2);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.SelfDefined3), this.SelfDefined3);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.SelfDefined4), this.SelfDefined4);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.SelfDefined5), this.SelfDefined5);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.SellingPriceList), this.SellingPriceList);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.SellingPricePosition), this.SellingPricePosition);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.SetupCostDescription), this.SetupCostDescription);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.SetupCostEK), this.SetupCostEK);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.SetupCostVK), this.SetupCostVK);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.ShowBetterment), this.ShowBetterment);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.SizeId), this.SizeId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.SortNumber), this.SortNumber);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.SupplierId), this.SupplierId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.TenderId), parent.OwnerId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.TenderPositionId), parent.TenderPositionId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.UseMarginCalculation), this.UseMarginCalculation);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.DoNotPrintIfPriceSummaryOnPosition), this.ReadProperty(DoNotPrintIfPriceSummaryOnPositionProperty));
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.DirectDispatch), ReadProperty(DirectDispatchProperty));

            // Without a loaded tree node the column is written as DBNull. A betterment whose
            // LoadTreeNode was never called, or whose id was empty, therefore saves with no node.
            if (this.FileSystem != null)
            {
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.TreeNodeId), this.FileSystem.TreeNodeId);
            }
            else
            {
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.TreeNodeId), DBNull.Value);
            }
            
            // Buying relays are serialized the same way as the selling relays.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.RelayEK), this.BuyingRelays.GetRelayString());

            // Property reads inside this block skip authorization checks, so every value reaches
            // the command.
            using (var d = this.BypassPropertyChecks)
            {
                // The contact-person language is taken from the tender's post address, not from
                // CustomerTextLanguage.
                cm.Parameters.Add("languageContactPersonId", Devart.Data.SqlServer.SqlType.VarChar, 15).Value = tender.TenderIndentAddress.PostAddress.Language;
                
                // Each quantity expands into several parameters named with the given prefix,
                // matching the columns that FetchNewObject reads back.
                QuantitySqlConverter.FillCommand(cm, "BuyingPriceBaseQuantity", this.BuyingPriceBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "PurchaseOrderBaseQuantity", this.PurchaseOrderBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "SellingPriceBaseQuantity", this.SellingPriceBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "Quantity", this.Quantity);
                QuantitySqlConverter.FillCommand(cm, "RatioToPosition", this.RatioToPosition);

                cm.Parameters.Add("SupplierCurrencyId", Devart.Data.SqlServer.SqlType.BigInt).Value = SupplierCurrencyId;
                // The factor is declared as decimal(16,6): up to 10 digits before the point and 6
                // after, so for example 1.234567 fits exactly.
                var factorParam = cm.Parameters.Add("SupplierCurrencyFactor", Devart.Data.SqlServer.SqlType.Decimal);
                factorParam.Value = SupplierCurrencyFactor;
                factorParam.Precision = 16;
                factorParam.Scale = 6;

                cm.Parameters.Add("BelongsToResultRoundDigits", Devart.Data.SqlServer.SqlType.Int).Value = BelongsToResultRoundDigits;
                // Sent as varchar(20). FetchObject parses it back with Enum.Parse, so the stored
                // text has to stay a valid member name.
                cm.Parameters.Add("BelongsToQuantityTypeName", Devart.Data.SqlServer.SqlType.VarChar, 20).Value = BelongsToQuantityType;

                // The text parameters are VarChar without a length, and their names match the
                // reader columns used in FetchNewObject.
                cm.Parameters.Add("CustomerTextArticleName", Devart.Data.SqlServer.SqlType.VarChar).Value = this.CustomerTextArticleName;
                cm.Parameters.Add("CustomerTextArticleDescription", Devart.Data.SqlServer.SqlType.VarChar).Value = this.CustomerTextArticleDescription;
                cm.Parameters.Add("CustomerTextInternText", Devart.Data.SqlServer.SqlType.VarChar).Value = this.CustomerTextInternText;
                cm.Parameters.Add("CustomerTextTenderPositionText", Devart.Data.SqlServer.SqlType.VarChar).Value = this.CustomerTextTenderPositionText;
                cm.Parameters.Add("CustomerTextPackingListInvoiceText", Devart.Data.SqlServer.SqlType.VarChar).Value = this.CustomerTextPackingListInvoiceText;
                cm.Parameters.Add("CustomerTextIndentConfirmationText", Devart.Data.SqlServer.SqlType.VarChar).Value = this.CustomerTextIndentConfirmationText;
                cm.Parameters.Add("CustomerTextLanguage", Devart.Data.SqlServer.SqlType.VarChar).Value = this.CustomerTextLanguage;

                cm.Parameters.Add("SupplierTextArticleName", Devart.Data.SqlServer.SqlType.VarChar).Value = this.SupplierTextArticleName;
                cm.Parameters.Add("SupplierTextArticleDescription", Devart.Data.SqlServer.SqlType.VarChar).Value = this.SupplierTextArticleDescription;
                cm.Parameters.Add("SupplierTextInternText", Devart.Data.SqlServer.SqlType.VarChar).Value = this.SupplierTextInternText;
                cm.Parameters.Add("SupplierTextPurchaseOrderText", Devart.Data.SqlServer.SqlType.VarChar).Value = this.SupplierTextPurchaseOrderText;
                cm.Parameters.Add("SupplierTextLanguage", Devart.Data.SqlServer.SqlType.VarChar).Value = this.SupplierTextLanguage;

                cm.Parameters.Add("OwnTextArticleName", Devart.Data.SqlServer.SqlType.VarChar).Value = this.OwnTextArticleName;
                cm.Parameters.Add("OwnTextArticleDescription", Devart.Data.SqlServer.SqlType.VarChar).Value = this.OwnTextArticleDescription;
                cm.Parameters.Add("OwnTextPurchaseOrderText", Devart.Data.SqlServer.SqlType.VarChar).Value = this.OwnTextPurchaseOrderText;
                cm.Parameters.Add("OwnTextInternText", Devart.Data.SqlServer.SqlType.VarChar).Value = this.OwnTextInternText;
                cm.Parameters.Add("OwnTextTenderPositionText", Devart.Data.SqlServer.SqlType.VarChar).Value = this.OwnTextTenderPositionText;
                cm.Parameters.Add("OwnTextPackingListInvoiceText", Devart.Data.SqlServer.SqlType.VarChar).Value = this.OwnTextPackingListInvoiceText;
                cm.Parameters.Add("OwnTextIndentConfirmationText", Devart.Data.SqlServer.SqlType.VarChar).Value = this.OwnTextIndentConfirmationText;
                cm.Parameters.Add("OwnTextLanguage", Devart.Data.SqlServer.SqlType.VarChar).Value = this.OwnTextLanguage;

                // Saves the sync flag as it is at insert time.
                cm.Parameters.Add("SyncArticleText", Devart.Data.SqlServer.SqlType.Bit).Value = SyncArticleText;
            }

            // Added as an output parameter. Its initial value is the current PrimaryId, which
            // ExecuteInsert overwrites after the command runs.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.newTenderBettermentId), this.PrimaryId);
            cm.Parameters[SQLParams.CreateParamString(CSLA_TenderBetterment_InsertParameter.newTenderBettermentId)].Direction = ParameterDirection.Output;
        }

        /// <summary>
        /// Wraps an open reader row that is already positioned. The reader-based constructor hands
        /// it to the base class.
        /// </summary>
        internal static TenderBetterment GetObject(SafeDataReader dr)
        {
            return new TenderBetterment(dr);
        }

        /// <summary>
        /// Goes through DataPortal.Fetch, which calls DataPortal_Fetch with a PositionRowCriteria
        /// made from these arguments.
        /// </summary>
        internal static TenderBetterment GetObject(long linkArticleColorSizeId, Language agentLanguageId, Language contactPersonLanguageId, long tenderId, int storageLocationId)
        {
            return DataPortal.Fetch<TenderBetterment>(new PositionRowCriteria(linkArticleColorSizeId, agentLanguageId, contactPersonLanguageId, tenderId, storageLocationId));
        }

        /// <summary>
        /// RunLocal keeps creation on the calling side, without a round trip through the data
        /// portal.
        /// </summary>
        [RunLocal]
        public static TenderBetterment NewObject()
        {
            var obj = new TenderBetterment();
            // The unique id is created before CheckRules, so rules already see it. Running the
            // rules straight away shows broken rules on a fresh object.
            obj.CreateUniqueId();
            obj.BusinessRules.CheckRules();
            return obj;
        }

        public void CopyContent(TenderBetterment source, TenderBetterment target)
        {
            // The shared fields are copied by the generic base copy. DirectDispatch is then set
            // with LoadProperty, which skips the DirectDispatchAllowed check in the setter.
            this.CopyContent<TenderBetterment>(source, target);

            this.LoadProperty(DirectDispatchProperty, source.DirectDispatch);
        }

        public void CopyContent(IndentBetterment source, TenderBetterment target)
        {
            // Same pattern as the tender overload, but for an indent betterment as the source.
            base.CopyContent<IndentBetterment>(source, target);

            this.LoadProperty(DirectDispatchProperty, source.DirectDispatch);
        }

        /// <summary>
        /// Keeps the highest discount value among all matching tender discounts. For example, a
        /// global discount of 5 and a discount of 8 for a linked group 12 give 8, provided both
        /// pass their quantity and value ranges.
        /// </summary>
        public void SetDiscount(TenderDiscountList tenderDiscountList)
        {
            // The value is reset first, so with no match, or for a non-discount article, the
            // result is 0, not a leftover value.
            this.SellingPriceDiscountValue = 0;
            if (!this.DiscountArticle)
            {
                return;
            }

            foreach (var discount in tenderDiscountList)
            {
                decimal disocuntValue = 0;
                // ArticleGroupId 0 means the discount applies regardless of the article's groups.
                if (discount.ArticleGroupId == 0)
                {
                    disocuntValue = this.GetDiscountValue(discount);
                }
                else
                {
                    // Otherwise the discount applies only when one of the linked article groups
                    // has the same group id.
                    foreach (var lagl in this.LinkTenderArticleGroups)
                    {
                        if (discount.ArticleGroupId == lagl.ArticleGroupId)
                        {
                            disocuntValue = this.GetDiscountValue(discount);
                        }
                    }
                }

                if (disocuntValue > this.SellingPriceDiscountValue)
                {
                    this.SellingPriceDiscountValue = disocuntValue;
                }
            }
        }

        /// <summary>
        /// A discount applies only when both the unit count and the position total are inside its
        /// ranges. A bound of 0 means that side is open. For example, 500 pieces on a base of 100
        /// give 5 units, which passes a range of min 3 and max 0.
        /// </summary>
        private decimal GetDiscountValue(TenderDiscount tenderDiscount)
        {
            decimal disocuntValue = 0;
            // The quantity is divided by the selling-price base quantity, so the ranges count
            // price units rather than single pieces.
            var checkBettermentQuantity = this.Quantity / this.SellingPriceBaseQuantity;
            if (checkBettermentQuantity >= tenderDiscount.OrderAmountOfUnitsMin
               || tenderDiscount.OrderAmountOfUnitsMin == 0)
            {
                if (checkBettermentQuantity <= tenderDiscount.OrderAmountOfUnitsMax
                   || tenderDiscount.OrderAmountOfUnitsMax == 0)
                {
                    // The value range is checked against the position total, not against the unit
                    // price.
                    if (this.SellingPricePositionTotal >= tenderDiscount.OrderValueMin
                       || tenderDiscount.OrderValueMin == 0)
                    {
                        if (this.SellingPricePositionTotal <= tenderDiscount.OrderValueMax
                           || tenderDiscount.OrderValueMax == 0)
                        {
                            disocuntValue = tenderDiscount.Value;
                        }
                    }
                }
            }

            return disocuntValue;
        }

        /// <summary>
        /// Must be called after a fetch to fill FileSystem. With an empty id nothing is loaded and
        /// FileSystem stays unset.
        /// </summary>
        public void LoadTreeNode()
        {
            if (this.fileSystemId != Guid.Empty)
            {
                this.LoadProperty(FileSystemProperty, TenderBettermentFileSystem.FetchTenderBettermentFileSystem(this.fileSystemId, this));
            }
        }

        /// <summary>
        /// Diese Methode tauscht den Artikel im Betterment gegen den aktualisierten.
        /// Die Felder im Betterment , die mit den Artikel collections synchron gehalten werden,
        /// müssen dann entsprechend geändert werden!
        /// SupplierText, CustomerText etc
        /// </summary>
        /// <param name="colorSizeChangeObject"></param>
        public void ChangeColorSizeOfBetterment(DialogModels.SelectArticleDetailModel.ColorSizeChangeParameter colorSizeChangeObject)
        {
            // A position that is not locked leaves the article unchanged.
            if (!IsPositionLockedForChanges)
            {
                return;
            }

            // Loads the replacement article in the betterment's own-text and customer-text
            // languages. The tender id comes from the grandparent position, and a fixed storage
            // location id of 1 is used.
            var newArticle = TenderBetterment.GetObject(colorSizeChangeObject.SelectedLinkArticleColorSizeId, OwnTextLanguage, CustomerTextLanguage, ((TenderPosition)Parent.Parent).OwnerId, 1);
            ChangeColorSize(colorSizeChangeObject, newArticle);
        }

        /// <summary>
        /// Returns no parent info, so callers must handle null.
        /// </summary>
        public ParentInfo GetParentInfo()
        {
            return null;
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            // These CSLA status property names are swallowed and never passed to the base class,
            // so listeners get no change events for them from this object.
            var ignoreList = new List<string>
                                 {
                                     "IsSelfValid",
                                     "IsValid",
                                     "IsSavable",
                                     "IsNew",
                                     "IsSelfDirty",
                                     "IsDirty"
                                 };
            if (ignoreList.Contains(propertyName))
            {
                return;
            }

            base.OnPropertyChanged(propertyName);

            // Syncing starts only when the flag changes to true. Turning it off leaves the text
            // fields as they are.
            if (propertyName == SyncArticleTextProperty.Name && SyncArticleText)
            {
                DoSyncArticleText();
            }
        }

        /// <summary>
        /// Builds a new betterment from an article color/size link. It then applies the global
        /// text-sync setting and runs all rules.
        /// </summary>
        protected void DataPortal_Fetch(Models.Criterias.PositionRowCriteria criteria)
        {
            using (var cn = Database.GetConnectionManager())
            {
                using (var cm = cn.CreateCommand())
                {
                    this.PrepareFetchNew(cm, criteria);

                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        // Only the first row is read. It must describe a betterment, otherwise the
                        // fetch throws.
                        dr.Read();
                        bool isBetterment = dr.GetBoolean("IsBetterment");
                        if (!isBetterment)
                        {
                            throw new InvalidOperationException("OnlyBettermentsCanBeUsedAsBetterments");
                        }

                        // Only the article part is loaded here, and the stored betterment columns
                        // read by FetchObject are not read.
                        this.FetchNewObject(dr);
                    }
                }

                // When the setting does not exist, the exception is swallowed and SyncArticleText
                // keeps its default.
                try
                {
                    var settings = POSettings.GetSettingObject(false);
                    // Set outside BypassPropertyChecks, so the setter's guard and
                    // OnPropertyChanged apply. A change to true can start the text sync during the
                    // fetch.
                    SyncArticleText = settings.GetSettingBool("AutomaticSettings", "UseSyncArticleText");
                }
                catch (SettingsNotFoundException)
                {
                }

                // Rules run last, after all fields and the sync flag are set, so the broken-rule
                // state matches the final values.
                this.BusinessRules.CheckRules();
            }
        }
    }
}
