using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Csla;
using Csla.Data;
using Csla.Rules.CommonRules;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination;
using Beldelin.PromotionalOffice.Library.DialogModels.SelectArticleDetailModel;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    /// <summary>
    /// A CSLA business object for one betterment of an indent position. The Insert path writes it
    /// through stored procedure parameters, and the data portal fetch builds it from an article
    /// color/size row.
    /// </summary>
    [Serializable]
    public class IndentBetterment : POBettermentBase<IndentBetterment>, IPositionArticle, IRelayListDialogBinding, ITreeNodeOwner, IXmlBetterment, ILanguageEdit
    {
        #region Properties

        #region Fields

        /// <summary>
        /// Starts empty with each object; SetDiscount matches group-bound discounts against these
        /// links.
        /// </summary>
        private readonly LinkIndentArticleGroupList linkIndentArticleGroups =
            LinkIndentArticleGroupList.GetNewList();

        /// <summary>
        /// A new object starts with these state ids until a fetch overwrites them. An order state
        /// of 3 is one for which BettermentLockedForChanges returns false.
        /// </summary>
        private int orderStateId = 3;

        private int receivedStateId = 1;

        private int deliveredStateId = 1;

        /// <summary>
        /// The tree node id read at fetch. Guid.Empty means no node, and LoadTreeNode then leaves
        /// FileSystem unset.
        /// </summary>
        private Guid fileSystemId;

        #endregion

        #region FileSystem (Get) (10.10.2016)

        internal static readonly PropertyInfo<IndentBettermentFileSystem> FileSystemProperty =
            RegisterProperty<IndentBettermentFileSystem>(p => p.FileSystem, "File System");

        public IndentBettermentFileSystem FileSystem
        {
            get { return GetProperty(FileSystemProperty); }
            internal set { SetProperty(FileSystemProperty, value); }
        }

        /// <summary>
        /// Exposes the same file system object to tree node code through the IDirectoryInfo
        /// interface.
        /// </summary>
        IDirectoryInfo ITreeNodeOwner.FileSystem => this.FileSystem;

        #endregion

        #region public -calculationCorrectionBuyingPrice (Get/Set) (ab 19.03.2020)

        internal static readonly PropertyInfo<decimal> CalculationCorrectionBuyingPriceProperty =
            RegisterProperty<decimal>(p => p.CalculationCorrectionBuyingPrice);

        public decimal CalculationCorrectionBuyingPrice
        {
            get { return ReadProperty(CalculationCorrectionBuyingPriceProperty); }
            set { SetProperty(CalculationCorrectionBuyingPriceProperty, value); }
        }

        #endregion

        #region public -calculationCorrectionSellingPrice (Get/Set) (ab 19.03.2020)

        internal static readonly PropertyInfo<decimal> CalculationCorrectionSellingPriceProperty =
            RegisterProperty<decimal>(p => p.CalculationCorrectionSellingPrice);

        public decimal CalculationCorrectionSellingPrice
        {
            get { return ReadProperty(CalculationCorrectionSellingPriceProperty); }
            set { SetProperty(CalculationCorrectionSellingPriceProperty, value); }
        }

        #endregion

        #region IndentStateOverviewCustomerDefinedField1 (Get/Set) (03.11.2020)

        internal static readonly PropertyInfo<string> IndentStateOverviewCustomerDefinedField1Property =
            RegisterProperty<string>(p => p.IndentStateOverviewCustomerDefinedField1);

        public string IndentStateOverviewCustomerDefinedField1
        {
            get { return this.GetProperty(IndentStateOverviewCustomerDefinedField1Property); }
            set { this.SetProperty(IndentStateOverviewCustomerDefinedField1Property, value); }
        }

        #endregion
        #region IndentStateOverviewCustomerDefinedField2 (Get/Set) (03.11.2020)

        internal static readonly PropertyInfo<string> IndentStateOverviewCustomerDefinedField2Property =
            RegisterProperty<string>(p => p.IndentStateOverviewCustomerDefinedField2);

        public string IndentStateOverviewCustomerDefinedField2
        {
            get { return this.GetProperty(IndentStateOverviewCustomerDefinedField2Property); }
            set { this.SetProperty(IndentStateOverviewCustomerDefinedField2Property, value); }
        }

        #endregion
        #region IndentStateOverviewCustomerDefinedField3 (Get/Set) (03.11.2020)

        internal static readonly PropertyInfo<string> IndentStateOverviewCustomerDefinedField3Property =
            RegisterProperty<string>(p => p.IndentStateOverviewCustomerDefinedField3);

        public string IndentStateOverviewCustomerDefinedField3
        {
            get { return this.GetProperty(IndentStateOverviewCustomerDefinedField3Property); }
            set { this.SetProperty(IndentStateOverviewCustomerDefinedField3Property, value); }
        }

        #endregion
        #region IndentStateOverviewCustomerDefinedField4 (Get/Set) (03.11.2020)

        internal static readonly PropertyInfo<string> IndentStateOverviewCustomerDefinedField4Property =
            RegisterProperty<string>(p => p.IndentStateOverviewCustomerDefinedField4);

        public string IndentStateOverviewCustomerDefinedField4
        {
            get { return this.GetProperty(IndentStateOverviewCustomerDefinedField4Property); }
            set { this.SetProperty(IndentStateOverviewCustomerDefinedField4Property, value); }
        }

        #endregion
        #region IndentStateOverviewCustomerDefinedField5 (Get/Set) (03.11.2020)

        internal static readonly PropertyInfo<string> IndentStateOverviewCustomerDefinedField5Property =
            RegisterProperty<string>(p => p.IndentStateOverviewCustomerDefinedField5);

        public string IndentStateOverviewCustomerDefinedField5
        {
            get { return this.GetProperty(IndentStateOverviewCustomerDefinedField5Property); }
            set { this.SetProperty(IndentStateOverviewCustomerDefinedField5Property, value); }
        }

        #endregion
        #region IndentStateOverviewCustomerDefinedField6 (Get/Set) (03.11.2020)

        internal static readonly PropertyInfo<string> IndentStateOverviewCustomerDefinedField6Property =
            RegisterProperty<string>(p => p.IndentStateOverviewCustomerDefinedField6);

        public string IndentStateOverviewCustomerDefinedField6
        {
            get { return this.GetProperty(IndentStateOverviewCustomerDefinedField6Property); }
            set { this.SetProperty(IndentStateOverviewCustomerDefinedField6Property, value); }
        }

        #endregion
        #region IndentStateOverviewCustomerDefinedField7 (Get/Set) (03.11.2020)

        internal static readonly PropertyInfo<string> IndentStateOverviewCustomerDefinedField7Property =
            RegisterProperty<string>(p => p.IndentStateOverviewCustomerDefinedField7);

        public string IndentStateOverviewCustomerDefinedField7
        {
            get { return this.GetProperty(IndentStateOverviewCustomerDefinedField7Property); }
            set { this.SetProperty(IndentStateOverviewCustomerDefinedField7Property, value); }
        }

        #endregion
        #region IndentStateOverviewCustomerDefinedField8 (Get/Set) (03.11.2020)

        internal static readonly PropertyInfo<string> IndentStateOverviewCustomerDefinedField8Property =
            RegisterProperty<string>(p => p.IndentStateOverviewCustomerDefinedField8);

        public string IndentStateOverviewCustomerDefinedField8
        {
            get { return this.GetProperty(IndentStateOverviewCustomerDefinedField8Property); }
            set { this.SetProperty(IndentStateOverviewCustomerDefinedField8Property, value); }
        }

        #endregion
        #region IndentStateOverviewCustomerDefinedField9 (Get/Set) (03.11.2020)

        internal static readonly PropertyInfo<string> IndentStateOverviewCustomerDefinedField9Property =
            RegisterProperty<string>(p => p.IndentStateOverviewCustomerDefinedField9);

        public string IndentStateOverviewCustomerDefinedField9
        {
            get { return this.GetProperty(IndentStateOverviewCustomerDefinedField9Property); }
            set { this.SetProperty(IndentStateOverviewCustomerDefinedField9Property, value); }
        }

        #endregion
        #region IndentStateOverviewCustomerDefinedField10 (Get/Set) (03.11.2020)

        internal static readonly PropertyInfo<string> IndentStateOverviewCustomerDefinedField10Property =
            RegisterProperty<string>(p => p.IndentStateOverviewCustomerDefinedField10);

        public string IndentStateOverviewCustomerDefinedField10
        {
            get { return this.GetProperty(IndentStateOverviewCustomerDefinedField10Property); }
            set { this.SetProperty(IndentStateOverviewCustomerDefinedField10Property, value); }
        }

        #endregion
        #region IndentStateOverviewCustomerDefinedField11 (Get/Set) (03.11.2020)

        internal static readonly PropertyInfo<string> IndentStateOverviewCustomerDefinedField11Property =
            RegisterProperty<string>(p => p.IndentStateOverviewCustomerDefinedField11);

        public string IndentStateOverviewCustomerDefinedField11
        {
            get { return this.GetProperty(IndentStateOverviewCustomerDefinedField11Property); }
            set { this.SetProperty(IndentStateOverviewCustomerDefinedField11Property, value); }
        }

        #endregion
        #region IndentStateOverviewCustomerDefinedField12 (Get/Set) (03.11.2020)

        internal static readonly PropertyInfo<string> IndentStateOverviewCustomerDefinedField12Property =
            RegisterProperty<string>(p => p.IndentStateOverviewCustomerDefinedField12);

        public string IndentStateOverviewCustomerDefinedField12
        {
            get { return this.GetProperty(IndentStateOverviewCustomerDefinedField12Property); }
            set { this.SetProperty(IndentStateOverviewCustomerDefinedField12Property, value); }
        }

        #endregion
        #region IndentStateOverviewCustomerDefinedField13 (Get/Set) (03.11.2020)

        internal static readonly PropertyInfo<string> IndentStateOverviewCustomerDefinedField13Property =
            RegisterProperty<string>(p => p.IndentStateOverviewCustomerDefinedField13);

        public string IndentStateOverviewCustomerDefinedField13
        {
            get { return this.GetProperty(IndentStateOverviewCustomerDefinedField13Property); }
            set { this.SetProperty(IndentStateOverviewCustomerDefinedField13Property, value); }
        }

        #endregion
        #region IndentStateOverviewCustomerDefinedField14 (Get/Set) (03.11.2020)

        internal static readonly PropertyInfo<string> IndentStateOverviewCustomerDefinedField14Property =
            RegisterProperty<string>(p => p.IndentStateOverviewCustomerDefinedField14);

        public string IndentStateOverviewCustomerDefinedField14
        {
            get { return this.GetProperty(IndentStateOverviewCustomerDefinedField14Property); }
            set { this.SetProperty(IndentStateOverviewCustomerDefinedField14Property, value); }
        }

        #endregion
        #region IndentStateOverviewCustomerDefinedField15 (Get/Set) (03.11.2020)

        internal static readonly PropertyInfo<string> IndentStateOverviewCustomerDefinedField15Property =
            RegisterProperty<string>(p => p.IndentStateOverviewCustomerDefinedField15);

        public string IndentStateOverviewCustomerDefinedField15
        {
            get { return this.GetProperty(IndentStateOverviewCustomerDefinedField15Property); }
            set { this.SetProperty(IndentStateOverviewCustomerDefinedField15Property, value); }
        }

        #endregion
        #region IndentStateOverviewCustomerDefinedField16 (Get/Set) (03.11.2020)

        internal static readonly PropertyInfo<string> IndentStateOverviewCustomerDefinedField16Property =
            RegisterProperty<string>(p => p.IndentStateOverviewCustomerDefinedField16);

        public string IndentStateOverviewCustomerDefinedField16
        {
            get { return this.GetProperty(IndentStateOverviewCustomerDefinedField16Property); }
            set { this.SetProperty(IndentStateOverviewCustomerDefinedField16Property, value); }
        }

        #endregion
        #region IndentStateOverviewCustomerDefinedField17 (Get/Set) (03.11.2020)

        internal static readonly PropertyInfo<string> IndentStateOverviewCustomerDefinedField17Property =
            RegisterProperty<string>(p => p.IndentStateOverviewCustomerDefinedField17);

        public string IndentStateOverviewCustomerDefinedField17
        {
            get { return this.GetProperty(IndentStateOverviewCustomerDefinedField17Property); }
            set { this.SetProperty(IndentStateOverviewCustomerDefinedField17Property, value); }
        }

        #endregion
        #region IndentStateOverviewCustomerDefinedField18 (Get/Set) (03.11.2020)

        internal static readonly PropertyInfo<string> IndentStateOverviewCustomerDefinedField18Property =
            RegisterProperty<string>(p => p.IndentStateOverviewCustomerDefinedField18);

        public string IndentStateOverviewCustomerDefinedField18
        {
            get { return this.GetProperty(IndentStateOverviewCustomerDefinedField18Property); }
            set { this.SetProperty(IndentStateOverviewCustomerDefinedField18Property, value); }
        }

        #endregion
        #region IndentStateOverviewCustomerDefinedField19 (Get/Set) (03.11.2020)

        internal static readonly PropertyInfo<string> IndentStateOverviewCustomerDefinedField19Property =
            RegisterProperty<string>(p => p.IndentStateOverviewCustomerDefinedField19);

        public string IndentStateOverviewCustomerDefinedField19
        {
            get { return this.GetProperty(IndentStateOverviewCustomerDefinedField19Property); }
            set { this.SetProperty(IndentStateOverviewCustomerDefinedField19Property, value); }
        }

        #endregion
        #region IndentStateOverviewCustomerDefinedField20 (Get/Set) (03.11.2020)

        internal static readonly PropertyInfo<string> IndentStateOverviewCustomerDefinedField20Property =
            RegisterProperty<string>(p => p.IndentStateOverviewCustomerDefinedField20);

        public string IndentStateOverviewCustomerDefinedField20
        {
            get { return this.GetProperty(IndentStateOverviewCustomerDefinedField20Property); }
            set { this.SetProperty(IndentStateOverviewCustomerDefinedField20Property, value); }
        }

        #endregion
        #region IndentStateOverviewCustomerDefinedField21 (Get/Set) (03.11.2020)

        internal static readonly PropertyInfo<string> IndentStateOverviewCustomerDefinedField21Property =
            RegisterProperty<string>(p => p.IndentStateOverviewCustomerDefinedField21);

        public string IndentStateOverviewCustomerDefinedField21
        {
            get { return this.GetProperty(IndentStateOverviewCustomerDefinedField21Property); }
            set { this.SetProperty(IndentStateOverviewCustomerDefinedField21Property, value); }
        }

        #endregion
        #region IndentStateOverviewCustomerDefinedField22 (Get/Set) (03.11.2020)

        internal static readonly PropertyInfo<string> IndentStateOverviewCustomerDefinedField22Property =
            RegisterProperty<string>(p => p.IndentStateOverviewCustomerDefinedField22);

        public string IndentStateOverviewCustomerDefinedField22
        {
            get { return this.GetProperty(IndentStateOverviewCustomerDefinedField22Property); }
            set { this.SetProperty(IndentStateOverviewCustomerDefinedField22Property, value); }
        }

        #endregion
        #region IndentStateOverviewCustomerDefinedField23 (Get/Set) (03.11.2020)

        internal static readonly PropertyInfo<string> IndentStateOverviewCustomerDefinedField23Property =
            RegisterProperty<string>(p => p.IndentStateOverviewCustomerDefinedField23);

        public string IndentStateOverviewCustomerDefinedField23
        {
            get { return this.GetProperty(IndentStateOverviewCustomerDefinedField23Property); }
            set { this.SetProperty(IndentStateOverviewCustomerDefinedField23Property, value); }
        }

        #endregion
        #region IndentStateOverviewCustomerDefinedField24 (Get/Set) (03.11.2020)

        internal static readonly PropertyInfo<string> IndentStateOverviewCustomerDefinedField24Property =
            RegisterProperty<string>(p => p.IndentStateOverviewCustomerDefinedField24);

        public string IndentStateOverviewCustomerDefinedField24
        {
            get { return this.GetProperty(IndentStateOverviewCustomerDefinedField24Property); }
            set { this.SetProperty(IndentStateOverviewCustomerDefinedField24Property, value); }
        }

        #endregion
        #region IndentStateOverviewCustomerDefinedField25 (Get/Set) (03.11.2020)

        internal static readonly PropertyInfo<string> IndentStateOverviewCustomerDefinedField25Property =
            RegisterProperty<string>(p => p.IndentStateOverviewCustomerDefinedField25);

        public string IndentStateOverviewCustomerDefinedField25
        {
            get { return this.GetProperty(IndentStateOverviewCustomerDefinedField25Property); }
            set { this.SetProperty(IndentStateOverviewCustomerDefinedField25Property, value); }
        }

        #endregion

        #region public -CalculationCorrectionQuantity (Get/Set) (03.12.2020)

        private static readonly PropertyInfo<Quantity> CalculationCorrectionQuantityProperty =
            RegisterProperty<Quantity>(p => p.CalculationCorrectionQuantity);

        public Quantity CalculationCorrectionQuantity
        {
            get { return this.GetProperty(CalculationCorrectionQuantityProperty); }
            set { this.SetProperty(CalculationCorrectionQuantityProperty, value); }
        }

        #endregion
        #region Direct Dispatch (Get/Set) (03.12.2020)

        private static readonly PropertyInfo<bool> DirectDispatchProperty =
            RegisterProperty<bool>(p => p.DirectDispatch);

        /// <summary>
        /// When DirectDispatchAllowed is false, any assignment stores false, so a true read from
        /// the database or copied from a source is dropped too. The setter body runs even inside
        /// BypassPropertyChecks, so FetchObject and the copy methods are also bound by this check.
        /// </summary>
        public bool DirectDispatch
        {
            get { return this.GetProperty(DirectDispatchProperty); }
            set
            {
                if (!this.DirectDispatchAllowed)
                {
                    value = false;
                }

                this.SetProperty(DirectDispatchProperty, value);
            }
        }

        #endregion

        #region SyncArticleText (Get/Set) (01.02.2022)

        private static readonly PropertyInfo<bool> SyncArticleTextProperty =
            RegisterProperty<bool>(p => p.SyncArticleText);

        /// <summary>
        /// Unlike DirectDispatch, a write that is not allowed is ignored, so the previous value
        /// stays as it was rather than being forced to false.
        /// </summary>
        public bool SyncArticleText
        {
            get { return this.GetProperty(SyncArticleTextProperty); }
            set
            {
                if (!this.SyncArticleTextAllowed)
                {
                    return;
                }

                this.SetProperty(SyncArticleTextProperty, value);
            }
        }

        #endregion SyncArticleText

        #endregion

        #region Constructor

        protected IndentBetterment()
        {
        }

        protected IndentBetterment(SafeDataReader dr)
            : base(dr)
        {
        }
        #endregion

        #region Rules

        /// <summary>
        /// The selling price rule gets priority 1, so CSLA runs it after the rules at the default
        /// priority 0 on the same property.
        /// </summary>
        protected override void AddCommonRules()
        {
            base.AddCommonRules();

            this.BusinessRules.AddRule(new POPositionBettermentBase<IndentBetterment>.SellingPricePositionRule(POPositionBettermentBase<IndentBetterment>.SellingPricePositionProperty)
            {
                Priority = 1
            });

            // A change to PrintPosition reruns the rules on SellingPricePosition.
            this.BusinessRules.AddRule(new Dependency(POPositionBettermentBase<IndentBetterment>.PrintPositionProperty, POPositionBettermentBase<IndentBetterment>.SellingPricePositionProperty));
        }

        #endregion

        #region POBaseClass Override

        /// <summary>
        /// Marks the id as the primary key, and not as an identity column, for data-bound
        /// designers.
        /// </summary>
        [DataObjectField(true, false)]
        public long IndentBettermentId
        {
            get { return PrimaryId; }
        }

        /// <summary>
        /// Looks the state up by id and passes its name through the translator, so the text follows
        /// the current UI language.
        /// </summary>
        public string OrderStateName
        {
            get
            {
                    var translator =
                    DefaultApplicationContext.Current.GetService<ITranslatorModule>();
                return translator.GetLanguageString(PositionStateList.GetById(OrderStateId).Name);
            }
        }

        public string ReceivedStateName
        {
            get
            {
                var translator =
                    DefaultApplicationContext.Current.GetService<ITranslatorModule>();
                return translator.GetLanguageString(PositionStateList.GetById(ReceivedStateId).Name);
            }
        }

        public string DeliveredStateName
        {
            get
            {
                var translator =
                    DefaultApplicationContext.Current.GetService<ITranslatorModule>();
                return translator.GetLanguageString(PositionStateList.GetById(DeliveredStateId).Name);
            }
        }

        internal LinkIndentArticleGroupList LinkIndentArticleGroups
        {
            get { return linkIndentArticleGroups ; }
        }

        public int OrderStateId
        {
            get { return orderStateId; }
            internal set { orderStateId = value; }
        }

        public int ReceivedStateId
        {
            get { return receivedStateId; }
        }

        public int DeliveredStateId
        {
            get { return deliveredStateId; }
        }

        /// <summary>
        /// Always the negation of BettermentLockedForChanges, so it is true exactly when that
        /// property is false.
        /// </summary>
        public override bool IsPositionLockedForChanges
        {
            get { return !this.BettermentLockedForChanges; }
        }

        /// <summary>
        /// Decides from the order state ids alone. Any state other than 1 decides directly: locked
        /// unless it is 3. A betterment in state 1 takes its answer from the next betterment after
        /// it, by sort number, whose state is not 1. Example: this one at sort 2 in state 1, sort 3
        /// in state 1, sort 4 in state 3 gives false; if sort 4 were in state 2 it would give true.
        /// </summary>
        public override bool BettermentLockedForChanges
        {
            get
            {
                if (orderStateId != 1)
                {
                    return orderStateId != 3;
                }

                // The scan needs the parent to be an IndentBettermentList. It walks sort numbers
                // from SortNumber + 1 up to Count, so it expects sort numbers that run from 1 to
                // the list's count.
                var indentBettermentList = Parent as IndentBettermentList;
                for (int i = this.SortNumber + 1; i <= indentBettermentList.Count; i++)
                {
                    var betterment = indentBettermentList.GetItemBySortNumber(i);
                    if (betterment.orderStateId != 1)
                    {
                        return betterment.orderStateId != 3;
                    }
                }

                // Reached when every later betterment is also in state 1, or when this one is the
                // last. State 1 has no answer of its own, so the lookup fails with an exception
                // instead of returning a value.
                throw new InvalidDataException($"NextBettermentNotFoundForSortnumber IndentBettermentId: {this.IndentBettermentId}, SortNumber: {this.SortNumber}");
            }
        }

        public Guid IndentManagerBettermentDataId { get; set; }


        #region Quantity (Set) (15.06.2015)

        public override Quantity Quantity
        {
            get { return this.GetProperty(POPositionBettermentBase<IndentBetterment>.QuantityProperty); }
            set { this.SetProperty(POPositionBettermentBase<IndentBetterment>.QuantityProperty, value); }
        }

        #endregion

        #endregion POBaseClass Override

        #region Stored Procedure calls

        /*################################################################################*/

        protected void PrepareFetchNew(SqlCommand cm, PositionRowCriteria criteria)
        {
            SQLIndentBetterment.GetByLinkArticleColorSizeIdId.PrepareSqlCommand(cm);

            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_Indent_SelectArticleForPositionParameter.LinkArticleColorSizeId),
                criteria.LinkArticleColorSizeId);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_Indent_SelectArticleForPositionParameter.IndentId),
                criteria.ParentId);
            // The two language ids are sent as VarChar of length 10.
            cm.Parameters.Add(
                SQLParams.CreateParamString(CSLA_Indent_SelectArticleForPositionParameter.AgentLanguageId),
                SqlType.VarChar, 10).Value = criteria.AgentLanguageId;
            cm.Parameters.Add(
                    SQLParams.CreateParamString(CSLA_Indent_SelectArticleForPositionParameter
                        .ContactPersonLanguageId),
                    SqlType.VarChar, 10)
                .Value = criteria.ContactPersonLanguageId;
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_Indent_SelectArticleForPositionParameter.StorageLocationId),
                criteria.StorageLocationId);
        }

        /// <summary>
        /// Loads the stored betterment columns first, then FetchNewObject adds the article,
        /// supplier, quantity and text columns that are shared with a freshly looked-up article
        /// row. The reader must supply both sets of columns.
        /// </summary>
        protected override void FetchObject(SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                base.BettermentDetailsId = dr.GetInt64("BettermentDetailsId");
                base.BettermentPositionId = dr.GetInt64("PositionId");
                base.BettermentTime = dr.GetInt32(IndentBettermentColumns.BettermentTime.ToString());
                base.BuyingPriceList = dr.GetDecimal(IndentBettermentColumns.BuyingPriceList.ToString());
                base.BuyingPricePosition =
                    dr.GetDecimal(IndentBettermentColumns.BuyingPricePosition.ToString());
                this.LoadProperty(POPositionBettermentBase<IndentBetterment>.PrintPositionProperty,
                    dr.GetBoolean(IndentBettermentColumns.PrintPosition.ToString()));
                base.Relay = dr.GetString(IndentBettermentColumns.Relay.ToString());
                base.RelayComplete = dr.GetBoolean(IndentBettermentColumns.RelayComplete.ToString());
                base.SellingPriceDiscountType =
                    dr.GetBoolean(IndentBettermentColumns.DiscountType.ToString());
                base.SellingPriceDiscountValue =
                    dr.GetDecimal(IndentBettermentColumns.DiscountValue.ToString());
                base.SellingPriceList = dr.GetDecimal(IndentBettermentColumns.SellingPriceList.ToString());
                base.SellingPricePosition =
                    dr.GetDecimal(IndentBettermentColumns.SellingPricePosition.ToString());
                base.SetupCostDescription =
                    dr.GetString(IndentBettermentColumns.SetupCostDescription.ToString());
                base.SetupCostEK = dr.GetDecimal(IndentBettermentColumns.SetupCostEK.ToString());
                base.SetupCostVK = dr.GetDecimal(IndentBettermentColumns.SetupCostVK.ToString());

                this.deliveredStateId = dr.GetInt32(IndentBettermentColumns.DeliveredState.ToString());
                // This assignment goes through the setter, so DirectDispatchAllowed is checked at
                // this step of loading, before FetchNewObject has filled the article fields.
                this.DirectDispatch = dr.GetBoolean(IndentBettermentColumns.DirectDispatch.ToString());
                this.orderStateId = dr.GetInt32(IndentBettermentColumns.OrderedState.ToString());
                this.PrimaryId = dr.GetInt64(IndentBettermentColumns.IndentBettermentId.ToString());
                this.PrintPositionOnlyPrice =
                    dr.GetBoolean(IndentBettermentColumns.PrintPositionOnlyPrice.ToString());
                this.receivedStateId = dr.GetInt32(IndentBettermentColumns.ReceivedState.ToString());
                this.RelayEK = dr.GetString(IndentBettermentColumns.RelayEK.ToString());
                this.LoadProperty(POBettermentBase<IndentBetterment>.DoNotPrintIfPriceSummaryOnPositionProperty,
                    dr.GetBoolean(IndentBettermentColumns.DoNotPrintIfPriceSummaryOnPosition.ToString()));
                this.fileSystemId = dr.GetGuid(IndentBettermentColumns.TreeNodeId.ToString());
                this.LoadProperty(CalculationCorrectionBuyingPriceProperty,
                    dr.GetDecimal("CalculationCorrectionBuyingPrice"));
                this.LoadProperty(CalculationCorrectionSellingPriceProperty,
                    dr.GetDecimal("CalculationCorrectionSellingPrice"));
                this.LoadProperty(IndentStateOverviewCustomerDefinedField1Property,
                    dr.GetString("IndentStateOverviewCustomerDefinedField1"));
                this.LoadProperty(IndentStateOverviewCustomerDefinedField2Property,
                    dr.GetString("IndentStateOverviewCustomerDefinedField2"));
                this.LoadProperty(IndentStateOverviewCustomerDefinedField3Property,
                    dr.GetString("IndentStateOverviewCustomerDefinedField3"));
                this.LoadProperty(IndentStateOverviewCustomerDefinedField4Property,
                    dr.GetString("IndentStateOverviewCustomerDefinedField4"));
                this.LoadProperty(IndentStateOverviewCustomerDefinedField5Property,
                    dr.GetString("IndentStateOverviewCustomerDefinedField5"));
                this.LoadProperty(IndentStateOverviewCustomerDefinedField6Property,
                    dr.GetString("IndentStateOverviewCustomerDefinedField6"));
                this.LoadProperty(IndentStateOverviewCustomerDefinedField7Property,
                    dr.GetString("IndentStateOverviewCustomerDefinedField7"));
                this.LoadProperty(IndentStateOverviewCustomerDefinedField8Property,
                    dr.GetString("IndentStateOverviewCustomerDefinedField8"));
                this.LoadProperty(IndentStateOverviewCustomerDefinedField9Property,
                    dr.GetString("IndentStateOverviewCustomerDefinedField9"));
                this.LoadProperty(IndentStateOverviewCustomerDefinedField10Property,
                    dr.GetString("IndentStateOverviewCustomerDefinedField10"));
                this.LoadProperty(IndentStateOverviewCustomerDefinedField11Property,
                    dr.GetString("IndentStateOverviewCustomerDefinedField11"));
                this.LoadProperty(IndentStateOverviewCustomerDefinedField12Property,
                    dr.GetString("IndentStateOverviewCustomerDefinedField12"));
                this.LoadProperty(IndentStateOverviewCustomerDefinedField13Property,
                    dr.GetString("IndentStateOverviewCustomerDefinedField13"));
                this.LoadProperty(IndentStateOverviewCustomerDefinedField14Property,
                    dr.GetString("IndentStateOverviewCustomerDefinedField14"));
                this.LoadProperty(IndentStateOverviewCustomerDefinedField15Property,
                    dr.GetString("IndentStateOverviewCustomerDefinedField15"));
                this.LoadProperty(IndentStateOverviewCustomerDefinedField16Property,
                    dr.GetString("IndentStateOverviewCustomerDefinedField16"));
                this.LoadProperty(IndentStateOverviewCustomerDefinedField17Property,
                    dr.GetString("IndentStateOverviewCustomerDefinedField17"));
                this.LoadProperty(IndentStateOverviewCustomerDefinedField18Property,
                    dr.GetString("IndentStateOverviewCustomerDefinedField18"));
                this.LoadProperty(IndentStateOverviewCustomerDefinedField19Property,
                    dr.GetString("IndentStateOverviewCustomerDefinedField19"));
                this.LoadProperty(IndentStateOverviewCustomerDefinedField20Property,
                    dr.GetString("IndentStateOverviewCustomerDefinedField20"));
                this.LoadProperty(IndentStateOverviewCustomerDefinedField21Property,
                    dr.GetString("IndentStateOverviewCustomerDefinedField21"));
                this.LoadProperty(IndentStateOverviewCustomerDefinedField22Property,
                    dr.GetString("IndentStateOverviewCustomerDefinedField22"));
                this.LoadProperty(IndentStateOverviewCustomerDefinedField23Property,
                    dr.GetString("IndentStateOverviewCustomerDefinedField23"));
                this.LoadProperty(IndentStateOverviewCustomerDefinedField24Property,
                    dr.GetString("IndentStateOverviewCustomerDefinedField24"));
                this.LoadProperty(IndentStateOverviewCustomerDefinedField25Property,
                    dr.GetString("IndentStateOverviewCustomerDefinedField25"));
                this.CalculationCorrectionQuantity =
                    QuantitySqlConverter.CreateQuantityFromDataReader(dr, "CalculationCorrectionQuantity");
                this.RatioToPosition =
                    QuantitySqlConverter.CreateRatioFromDataReader(dr, "RatioToPosition");
                // Enum.Parse is case-sensitive here and throws ArgumentException when the stored
                // name is not a member of QuantityTypeEnum.
                this.BelongsToQuantityType = (QuantityTypeEnum) Enum.Parse(typeof(QuantityTypeEnum),
                    dr.GetString("BelongsToQuantityTypeName"));
                this.BelongsToResultRoundDigits = dr.GetInt32("BelongsToResultRoundDigits");
                this.SyncArticleText = dr.GetBoolean("SyncArticleText");
            }
            this.FetchNewObject(dr);
            this.LoadProperty(CalculationCorrectionQuantityProperty,
                QuantitySqlConverter.CreateQuantityFromDataReader(dr, "CalculationCorrectionQuantity"));
        }

        /// <summary>
        /// Also used on its own by DataPortal_Fetch for a row from the article lookup. CreateLists
        /// runs only after all fields are loaded, so the lists can see them.
        /// </summary>
        protected void FetchNewObject(SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                base.AgentColorName = dr.GetString(IndentBettermentColumns.AgentColorName.ToString());
                base.AgentSizeName = dr.GetString(IndentBettermentColumns.AgentSizeName.ToString());
                base.ArticleId = dr.GetInt64(IndentBettermentColumns.ArticleId.ToString());
                base.ArticleNumber = dr.GetString(IndentBettermentColumns.ArticleNumber.ToString());
                base.ColorId = dr.GetInt64(IndentBettermentColumns.ColorId.ToString());
                base.ContactPersonColorName =
                    dr.GetString(IndentBettermentColumns.ContactPersonColorName.ToString());
                base.ContactPersonSizeName =
                    dr.GetString(IndentBettermentColumns.ContactPersonSizeName.ToString());
                base.SupplierColorName = dr.GetString(IndentBettermentColumns.CustomerColorName.ToString());
                base.SupplierSizeName = dr.GetString(IndentBettermentColumns.CustomerSizeName.ToString());
                // EmptyIsMin makes an empty stored date compare as the smallest date rather than
                // the largest.
                base.DateInsert = dr.GetSmartDate(IndentBettermentColumns.DateInsert.ToString(),
                    DateInsert.EmptyIsMin);
                base.DiscountArticle = dr.GetBoolean(IndentBettermentColumns.DiscountArticle.ToString());
                base.LinkArticleColorSizeId =
                    dr.GetInt64(IndentBettermentColumns.LinkArticleColorSizeId.ToString());
                base.MarginValue = dr.GetInt32(IndentBettermentColumns.MarginValue.ToString());
                base.MyArticleNumber = dr.GetString(IndentBettermentColumns.MyArticleNumber.ToString());
                base.ArticleWarning = dr.GetString("ArticleWarning");
                base.ArticleNotice = dr.GetString("ArticleNotice");
                base.PremiumAllowed = dr.GetBoolean(IndentBettermentColumns.PremiumAllowed.ToString());
                base.SalePercent = dr.GetDecimal(IndentBettermentColumns.SalePercent.ToString());
                base.SaleTaxId = dr.GetInt64(IndentBettermentColumns.SaleTaxId.ToString());
                base.SaleTaxIsActiv = dr.GetBoolean(IndentBettermentColumns.SaleTaxIsActive.ToString());
                base.SelfDefined1 = dr.GetString(IndentBettermentColumns.SelfDefined1.ToString());
                base.SelfDefined2 = dr.GetString(IndentBettermentColumns.SelfDefined2.ToString());
                base.SelfDefined3 = dr.GetString(IndentBettermentColumns.SelfDefined3.ToString());
                base.SelfDefined4 = dr.GetString(IndentBettermentColumns.SelfDefined4.ToString());
                base.SelfDefined5 = dr.GetString(IndentBettermentColumns.SelfDefined5.ToString());
                base.ShowBetterment = dr.GetBoolean(IndentBettermentColumns.ShowBetterment.ToString());
                base.SizeId = dr.GetInt64(IndentBettermentColumns.SizeId.ToString());
                base.SortNumber = dr.GetInt32(IndentBettermentColumns.SortNumber.ToString());
                base.SupplierCurrencyId = dr.GetInt64("SupplierCurrencyId");
                base.SupplierCurrencyFactor = dr.GetDecimal("SupplierCurrencyFactor");
                base.SupplierCurrencyDialogSign = dr.GetString("SupplierCurrencyDialogSign");
                base.SupplierId = dr.GetInt64(IndentBettermentColumns.SupplierId.ToString());
                base.SupplierName = dr.GetString(IndentBettermentColumns.SupplierName.ToString());
                base.SupplierNameAffex = dr.GetString(IndentBettermentColumns.SupplierNameAffex.ToString());
                base.UpdateTime = dr.GetSmartDate(IndentBettermentColumns.UpdateTime.ToString(),
                    UpdateTime.EmptyIsMin);
                base.ParentPositionId =
                    dr.GetInt64(IndentBettermentColumns.IndentPositionId.ToString());
                this.LoadProperty(POPositionBettermentBase<IndentBetterment>.QuantityProperty,
                    QuantitySqlConverter.CreateQuantityFromDataReader(dr, "Quantity"));
                base.UseMarginCalculation =
                    dr.GetBoolean(IndentBettermentColumns.UseMarginCalculation.ToString());
                base.BuyingPriceBaseQuantity =
                    QuantitySqlConverter.CreateQuantityFromDataReader(dr, "BuyingPriceBaseQuantity");
                base.SellingPriceBaseQuantity =
                    QuantitySqlConverter.CreateQuantityFromDataReader(dr, "SellingPriceBaseQuantity");
                base.PurchaseOrderBaseQuantity =
                    QuantitySqlConverter.CreateQuantityFromDataReader(dr, "PurchaseOrderBaseQuantity");

                this.CalculationCorrectionQuantity = Quantity.CreateZero();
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
            this.CreateLists();
        }

        /// <summary>
        /// MarkOld runs only after the insert succeeded and the new id was read back, so a later
        /// save goes down the update path. If the command throws, the object stays new.
        /// </summary>
        internal void Insert(SqlConnection cn, IndentPosition parent, Indent indent)
        {
            this.ExecuteInsert(cn, parent, indent);
            this.MarkOld();
        }

        private void ExecuteInsert(SqlConnection cn, IndentPosition parent, Indent indent)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                SQLIndentBetterment.CreateNew.PrepareSqlCommand(cm);
                this.AddInsertParameters(cm, parent, indent);
                cm.ExecuteNonQuery();
                // The key comes back through the output parameter set up at the end of
                // AddInsertParameters. The unboxing cast needs a boxed long; a NULL or a value of
                // another type throws InvalidCastException.
                this.PrimaryId =
                    (long)
                    cm.Parameters[
                        SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.newIndentBettermentId)]
                        .Value;
            }
        }

        private void AddInsertParameters(SqlCommand cm, IndentPosition parent, Indent indent)
        {
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.ArticleId), this.ArticleId);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.ArticleNumber),
                this.ArticleNumber);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.BettermentTime),
                this.BettermentTime);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.BuyingPriceList),
                this.BuyingPriceList);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.BuyingPricePosition),
                this.BuyingPricePosition);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.ColorId), this.ColorId);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.DirectDispatch),
                this.DirectDispatch);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.DiscountArticle),
                this.DiscountArticle);

            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.DiscountType),
                this.SellingPriceDiscountType);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.DiscountValue),
                this.SellingPriceDiscountValue);

            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.IndentId),
                parent.OwnerId);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.IndentPositionId),
                parent.IndentPositionId);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.LinkArticleColorSizeId),
                this.LinkArticleColorSizeId);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.MarginValue),
                this.MarginValue);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.MyArticleNumber),
                this.MyArticleNumber);
            cm.Parameters.AddWithValue("ArticleWarning", this.ArticleWarning);
            cm.Parameters.AddWithValue("ArticleNotice", this.ArticleNotice);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.PremiumAllowed),
                this.PremiumAllowed);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.PrintPosition),
                this.PrintPosition);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.PrintPositionOnlyPrice),
                this.PrintPositionOnlyPrice);
            // Relay texts are written from the relay lists rather than from the Relay and RelayEK
            // fields read at fetch, so the lists are what gets saved.
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.Relay),
                this.SellingRelays.GetRelayString());
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.RelayComplete),
                this.RelayComplete);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.SalePercent),
                this.SalePercent);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.SaleTaxId), this.SaleTaxId);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.SaleTaxIsActive),
                this.SaleTaxIsActiv);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.SelfDefined1),
                this.SelfDefined1);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.SelfDefined2),
                this.SelfDefined2);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.SelfDefined3),
                this.SelfDefined3);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.SelfDefined4),
                this.SelfDefined4);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.SelfDefined5),
                this.SelfDefined5);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.SellingPriceList),
                this.SellingPriceList);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.SellingPricePosition),
                this.SellingPricePosition);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.SetupCostDescription),
                this.SetupCostDescription);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.SetupCostEK),
                this.SetupCostEK);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.SetupCostVK),
                this.SetupCostVK);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.ShowBetterment),
                this.ShowBetterment);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.SizeId), this.SizeId);
            // The column takes a byte. In the default unchecked context, a sort number above 255
            // wraps around, for example 300 becomes 44.
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.SortNumber),
                (byte) this.SortNumber);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.SupplierId),
                this.SupplierId);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.UseMarginCalculation),
                this.UseMarginCalculation);
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(
                    CSLA_IndentBetterment_InsertParameter.DoNotPrintIfPriceSummaryOnPosition),
                this.ReadProperty(POBettermentBase<IndentBetterment>.DoNotPrintIfPriceSummaryOnPositionProperty));
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter
                    .CalculationCorrectionBuyingPrice), this.ReadProperty(CalculationCorrectionBuyingPriceProperty));
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter
                    .CalculationCorrectionSellingPrice), this.ReadProperty(CalculationCorrectionSellingPriceProperty));

            // FileSystem stays null until LoadTreeNode has run with a non-empty id; in that case
            // the tree node column is written as NULL.
            if (FileSystem != null)
            {
                cm.Parameters.AddWithValue(
                    SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.TreeNodeId),
                    FileSystem.TreeNodeId);
            }
            else
            {
                cm.Parameters.AddWithValue(
                    SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.TreeNodeId), DBNull.Value);
            }
            // The customer-defined fields are sent with a declared size of 1024.
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField1", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField1Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField2", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField2Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField3", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField3Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField4", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField4Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField5", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField5Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField6", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField6Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField7", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField7Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField8", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField8Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField9", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField9Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField10", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField10Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField11", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField11Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField12", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField12Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField13", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField13Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField14", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField14Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField15", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField15Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField16", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField16Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField17", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField17Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField18", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField18Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField19", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField19Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField20", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField20Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField21", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField21Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField22", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField22Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField23", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField23Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField24", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField24Property);
            cm.Parameters.Add("IndentStateOverviewCustomerDefinedField25", SqlType.VarChar, 1024).Value = ReadProperty(IndentStateOverviewCustomerDefinedField25Property);



            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.RelayEK),
                this.BuyingRelays.GetRelayString());

            // Reads the properties without per-property authorization checks, so the insert always
            // gets every value.
            using (BypassPropertyChecks)
            {
                // The language written with the row comes from the post address on the indent's
                // tender address, not from this betterment's text languages.
                cm.Parameters.Add("languageContactPersonId", SqlType.VarChar, 15).Value =
                    indent.TenderIndentAddress.PostAddress.Language;
                QuantitySqlConverter.FillCommand(cm, "BuyingPriceBaseQuantity", BuyingPriceBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "PurchaseOrderBaseQuantity", PurchaseOrderBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "SellingPriceBaseQuantity", SellingPriceBaseQuantity);
                QuantitySqlConverter.FillCommand(cm, "Quantity", Quantity);
                QuantitySqlConverter.FillCommand(cm, "RatioToPosition", RatioToPosition);
                QuantitySqlConverter.FillCommand(cm, "CalculationCorrectionQuantity", CalculationCorrectionQuantity);
                cm.Parameters.Add("SupplierCurrencyId", SqlType.BigInt).Value = SupplierCurrencyId;
                // Precision 16 with scale 6 leaves 10 digits before the point and 6 after, so the
                // largest factor that fits is 9999999999.999999.
                var supplierCurrencyParameter = cm.Parameters.Add("SupplierCurrencyFactor", SqlType.Decimal);
                supplierCurrencyParameter.Value = SupplierCurrencyFactor;
                supplierCurrencyParameter.Precision = 16;
                supplierCurrencyParameter.Scale = 6;
                cm.Parameters.Add("BelongsToResultRoundDigits", SqlType.Int).Value = BelongsToResultRoundDigits;
                cm.Parameters.Add("BelongsToQuantityTypeName", SqlType.VarChar, 20).Value = BelongsToQuantityType;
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
                cm.Parameters.Add("SyncArticleText", SqlType.Bit).Value = SyncArticleText;
            }

            // Added last and turned into an output parameter; the value passed in only sets its
            // type, and ExecuteInsert reads the new key from it after the call.
            cm.Parameters.AddWithValue(
                SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.newIndentBettermentId),
                this.PrimaryId);
            cm.Parameters[SQLParams.CreateParamString(CSLA_IndentBetterment_InsertParameter.newIndentBettermentId)]
                .Direction = global::System.Data.ParameterDirection.Output;
        }

        /*################################################################################*/

        #endregion

        #region Factory Methods

        internal static IndentBetterment GetObject(SafeDataReader dr)
        {
            return new IndentBetterment(dr);
        }

        /// <summary>
        /// Goes through the data portal, which calls DataPortal_Fetch with these values wrapped in
        /// a PositionRowCriteria.
        /// </summary>
        internal static IndentBetterment GetObject(long linkArticleColorSizeId, Language agentLanguageId, Language contactPersonLanguageId, long indentId, int storageLocationId)
        {
            return
                DataPortal.Fetch<IndentBetterment>(
                    new PositionRowCriteria(linkArticleColorSizeId, agentLanguageId, contactPersonLanguageId, indentId, storageLocationId));
        }

        /// <summary>
        /// RunLocal keeps creation on the client without a data portal round trip. Rules are
        /// checked at once so a new object shows its broken rules right away.
        /// </summary>
        [RunLocal]
        public static IndentBetterment NewObject()
        {
            var newObject = new IndentBetterment();

            newObject.CreateUniqueId();
            newObject.CheckValidationRules();
            return newObject;
        }

        #region Copy methods

        public void CopyContent(IndentBetterment source, IndentBetterment target)
        {
            base.CopyContent(source, target);

            using (BypassPropertyChecks)
            {
                target.DirectDispatch = source.DirectDispatch;
                target.CalculationCorrectionQuantity = source.CalculationCorrectionQuantity;
            }

            CheckValidationRules();
        }

        /// <summary>
        /// The correction quantity is not taken over from the tender; it starts at zero, built from
        /// the tender betterment's quantity.
        /// </summary>
        public void CopyContent(TenderBetterment source, IndentBetterment target)
        {
            base.CopyContent(source, target);

            using (target.BypassPropertyChecks)
            {
                target.DirectDispatch = source.DirectDispatch;
                target.CalculationCorrectionQuantity = source.Quantity.CreateZero();
            }

            CheckValidationRules();
        }

        #endregion Copy rows

        #region Special behavoir for discount

        /// <summary>
        /// Recomputes the selling discount from scratch: it first clears it to 0 and leaves it at 0
        /// for articles that are not discount articles or when the list is empty. Otherwise the
        /// largest matching value wins, and an equal value does not replace an earlier one.
        /// Example: 5 with no group, 8 for a group this article is linked to, and 10 for a group it
        /// is not linked to gives 8.
        /// </summary>
        public void SetDiscount(IEnumerable<IndentDiscount> indentDiscountList)
        {
            // Loesche alten Discount
            SetSellingPriceDiscountValue(0);

            if (!DiscountArticle)
            {
                return;
            }

            // Rabatte ohne Artikelgruppe
            foreach (IndentDiscount discount in indentDiscountList)
            {
                decimal newDiscountValue = 0;

                // An ArticleGroupId of 0 means the discount is not bound to a group and applies to
                // every discount article.
                if (discount.ArticleGroupId == 0)
                {
                    newDiscountValue = this.GetDiscountValue( discount );
                }
                // Wenn für den Rabatt eine Artikelgruppe angegeben wurde, darf der Artikel
                // nur in der Artikelgruppe liegen. Dann erst kommt der Rabatt zur Geltung.
                else
                {
                    // Group-bound discounts count only when one of this betterment's article group
                    // links has the same group id.
                    foreach (LinkIndentArticleGroup linkArticleGroup in this.LinkIndentArticleGroups)
                    {
                        if (discount.ArticleGroupId == linkArticleGroup.ArticleGroupId)
                        {
                            newDiscountValue = this.GetDiscountValue(discount);
                        }
                    }
                }

                if (newDiscountValue > this.SellingPriceDiscountValue)
                {
                    //neuer Discount
                    SetSellingPriceDiscountValue(newDiscountValue);
                }
            }
        }

        /// <summary>
        /// Returns the discount's value when all four bounds hold, otherwise 0. Each bound is
        /// inclusive, and a bound of 0 means no limit on that side. Example: 500 pieces at a
        /// selling base of 100 is 5 units; with a units range of 3 to 0 and both value bounds at 0,
        /// the discount applies.
        /// </summary>
        private decimal GetDiscountValue(IndentDiscount indentDiscount)
        {
            decimal newDiscountValue = 0;

            // Counts the quantity in selling price units, so the unit bounds are compared against
            // price units rather than raw pieces.
            var sellingPriceQuantity = (this.Quantity / this.SellingPriceBaseQuantity);

            // Rabattmenge
            if (sellingPriceQuantity >= indentDiscount.OrderAmountOfUnitsMin
                || indentDiscount.OrderAmountOfUnitsMin == 0)
            {
                if (sellingPriceQuantity <= indentDiscount.OrderAmountOfUnitsMax
                    || indentDiscount.OrderAmountOfUnitsMax == 0)
                {
                    // The order value bounds are checked against this betterment's total selling
                    // price for the position.
                    if (SellingPricePositionTotal >= indentDiscount.OrderValueMin
                        || indentDiscount.OrderValueMin == 0)
                    {
                        if (SellingPricePositionTotal <= indentDiscount.OrderValueMax
                            || indentDiscount.OrderValueMax == 0)
                        {
                            newDiscountValue = indentDiscount.Value;
                        }
                    }
                }
            }

            return newDiscountValue;
        }

        #endregion

        #endregion

        public void LoadTreeNode()
        {
            if (this.fileSystemId != Guid.Empty)
            {
                // LoadProperty keeps the object from being marked dirty just because the file
                // system was attached.
                this.LoadProperty(FileSystemProperty, IndentBettermentFileSystem.FetchIndentBettermentFileSystem(this.fileSystemId, this));
            }
        }

        public void ChangeColorSizeOfBetterment(ColorSizeChangeParameter colorSizeChangeObject)
        {
            // Goes on only while IsPositionLockedForChanges is true, which holds when
            // BettermentLockedForChanges is false.
            if (!this.IsPositionLockedForChanges)
                return;

            // Fetches a fresh betterment for the chosen color/size link through the data portal;
            // ChangeColorSize takes its values from that object.
            var objectWithChangedColorSizeValues = IndentBetterment.GetObject(
                    colorSizeChangeObject.SelectedLinkArticleColorSizeId,
                    OwnTextLanguage, 
                    CustomerTextLanguage, 
                    ((IndentPosition)Parent.Parent).OwnerId,
                    1
                    );
            this.ChangeColorSize(colorSizeChangeObject, objectWithChangedColorSizeValues);
        }

        #region IRelayListDialogBinding Members

        /// <summary>
        /// Always returns null.
        /// </summary>
        public ParentInfo GetParentInfo()
        {
            return null;
        }

        #endregion

        /// <summary>
        /// Change notifications for these status properties stop here, so neither the base class
        /// nor the sync check below ever sees them. The list is rebuilt on every call.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            var inProgressNames = new List<string>()
            {
                "IsSelfValid",
                "IsValid",
                "IsSavable",
                "IsNew",
                "IsSelfDirty",
                "IsDirty"
            };

            if (inProgressNames.Contains(propertyName))
            {
                return;
            }

            base.OnPropertyChanged(propertyName);

            // Only a change to true starts the text sync; setting it to false leaves the texts as
            // they are.
            if (propertyName == SyncArticleTextProperty.Name && this.SyncArticleText)
            {
                this.DoSyncArticleText();
            }
        }
        #region Data Access

        protected void DataPortal_Fetch(PositionRowCriteria criteria)
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    this.PrepareFetchNew(cmd, criteria);

                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        dr.Read();

                        // The lookup by color/size link can return articles that are not
                        // betterments; those are rejected before any field is loaded into this
                        // object.
                        var isBetterment = dr.GetBoolean("IsBetterment");

                        if (!isBetterment)
                        {
                            throw new InvalidOperationException("OnlyBettermentsCanBeUsedAsBetterments");
                        }

                        this.FetchNewObject(dr);
                    }
                }

                try
                {
                    var settings = POSettings.GetSettingObject(false);
                    // Set through the public setter, so the allowed check applies, and a change to
                    // true raises the sync in OnPropertyChanged. When the settings are missing,
                    // the exception is swallowed and the flag keeps its default.
                    this.SyncArticleText = settings.GetSettingBool("AutomaticSettings", "UseSyncArticleText");
                }
                catch (SettingsNotFoundException)
                {
                }

                // The fields above were loaded with property checks bypassed, so rules are run
                // once at the end to bring the broken-rule state up to date.
                this.BusinessRules.CheckRules();
            }
        }

        #endregion
    }
}
