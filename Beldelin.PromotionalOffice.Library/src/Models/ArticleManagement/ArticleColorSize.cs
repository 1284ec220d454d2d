using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Module.Translator;

using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement.Queries;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement.Queries;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Helpers;
using SqlConnection = Devart.Data.SqlServer.SqlConnection;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ArticleColorSize : BusinessBase<ArticleColorSize>
    {
        #region Initialization

        /// <summary>
        /// Last temporary id handed out to a new ArticleColorSize
        /// </summary>
        private static long _lastNewId;

        /// <summary>
        /// Private Constructor because the model is only used inside of 
        /// its aggregate root (child object), @see CreateUniqueId()
        /// </summary>
        private ArticleColorSize() { }

        /// <summary>
        /// Assigns a temporary unique id to a new ArticleColorSize
        /// </summary>
        private void CreateUniqueId()
        {
            // Decrements first, so the first new object gets -1 and the next -2. Values stay below
            // zero and so never clash with ids the database returned on fetch. The counter is
            // static and shared by every new ArticleColorSize in the process, with no locking
            // around the decrement.
            _lastNewId--;
            // set unique id - negative numbers to avoid any conflicts
            LinkArticleColorSizeId = _lastNewId;
        }

        #endregion

        #region Business Properties & Methods

        /// <summary>
        /// ColorSizeFreeText1 for this ArticleColorSize
        /// </summary>
        public string ColorSizeFreeText1
        {
            get { return GetProperty(ColorSizeFreeText1Property); }
            set { SetProperty(ColorSizeFreeText1Property, value); }
        }
        /// <summary>
        /// Backing Field for ColorSizeFreeText1 Property
        /// </summary>
        internal static readonly PropertyInfo<string> ColorSizeFreeText1Property = RegisterProperty<string>(p => p.ColorSizeFreeText1);

        /// <summary>
        /// ColorSizeFreeText2 for this ArticleColorSize
        /// </summary>
        public string ColorSizeFreeText2
        {
            get { return GetProperty(ColorSizeFreeText2Property); }
            set { SetProperty(ColorSizeFreeText2Property, value); }
        }
        /// <summary>
        /// Backing Field for ColorSizeFreeText2 Property
        /// </summary>
        internal static readonly PropertyInfo<string> ColorSizeFreeText2Property = RegisterProperty<string>(p => p.ColorSizeFreeText2);

        /// <summary>
        /// ColorSizeFreeText3 for this ArticleColorSize
        /// </summary>
        public string ColorSizeFreeText3
        {
            get { return GetProperty(ColorSizeFreeText3Property); }
            set { SetProperty(ColorSizeFreeText3Property, value); }
        }
        /// <summary>
        /// Backing Field for ColorSizeFreeText3 Property
        /// </summary>
        internal static readonly PropertyInfo<string> ColorSizeFreeText3Property = RegisterProperty<string>(p => p.ColorSizeFreeText3);

        /// <summary>
        /// DefaultPurchasingCosts for this ArticleColorSize
        /// </summary>
        public decimal? DefaultPurchasingCosts
        {
            get { return GetProperty(DefaultPurchasingCostsProperty); }
            set { SetProperty(DefaultPurchasingCostsProperty, value); }
        }
        /// <summary>
        /// Backing field for DefaultPurchasingCosts Property
        /// </summary>
        internal static readonly PropertyInfo<decimal?> DefaultPurchasingCostsProperty = RegisterProperty<decimal?>(p => p.DefaultPurchasingCosts);

        /// <summary>
        /// LinkArticleColorSizeId for this ArticleColorSize (Primary Key)
        /// </summary>
        public long LinkArticleColorSizeId
        {
            get { return GetProperty(LinkArticleColorSizeIdProperty); }
            set { SetProperty(LinkArticleColorSizeIdProperty, value); }
        }
        /// <summary>
        /// Backing Field for LinkArticleColorSizeId Property
        /// </summary>
        internal static readonly PropertyInfo<long> LinkArticleColorSizeIdProperty = RegisterProperty<long>(p => p.LinkArticleColorSizeId);

        /// <summary>
        /// ColorId for this ArticleColorSize
        /// </summary>
        public long ColorId
        {
            get { return GetProperty(ColorIdProperty); }
            set { SetProperty(ColorIdProperty, value); }
        }
        /// <summary>
        /// Backing Field for ColorId Property
        /// </summary>
        internal static readonly PropertyInfo<long> ColorIdProperty = RegisterProperty<long>(p => p.ColorId);

        /// <summary>
        /// SizeId for this ArticleColorSize
        /// </summary>
        public long SizeId
        {
            get { return GetProperty(SizeIdProperty); }
            set { SetProperty(SizeIdProperty, value); }
        }
        /// <summary>
        /// Backing Field for SizeId Property
        /// </summary>
        internal static readonly PropertyInfo<long> SizeIdProperty = RegisterProperty<long>(p => p.SizeId);

        /// <summary>
        /// ArticleText1 for this ArticleColorSize
        /// </summary>
        public string ArticleText1
        {
            get { return GetProperty(ArticleText1Property); }
            set { SetProperty(ArticleText1Property, value); }
        }
        /// <summary>
        /// Backing Field for ArticleText1 Property
        /// </summary>
        internal static readonly PropertyInfo<string> ArticleText1Property = RegisterProperty<string>(p => p.ArticleText1);

        /// <summary>
        /// ArticleText2 for this ArticleColorSize
        /// </summary>
        public string ArticleText2
        {
            get { return GetProperty(ArticleText2Property); }
            set { SetProperty(ArticleText2Property, value); }
        }
        /// <summary>
        /// Backing Field for ArticleText2 Property
        /// </summary>
        internal static readonly PropertyInfo<string> ArticleText2Property = RegisterProperty<string>(p => p.ArticleText2);

        /// <summary>
        /// ArticleNumber for this ArticleColorSize
        /// </summary>
        public string ArticleNumber
        {
            get { return GetProperty(ArticleNumberProperty); }
            private set { SetProperty(ArticleNumberProperty, value); }
        }
        /// <summary>
        /// Backing Field for ArticleNumber Property
        /// </summary>
        internal static readonly PropertyInfo<string> ArticleNumberProperty = RegisterProperty<string>(p => p.ArticleNumber);

        /// <summary>
        /// Notice for this ArticleColorSize
        /// </summary>
        public string Notice
        {
            get { return GetProperty(NoticeProperty); }
            set { SetProperty(NoticeProperty, value); }
        }
        /// <summary>
        /// Backing Field for Notice Property
        /// </summary>
        internal static readonly PropertyInfo<string> NoticeProperty = RegisterProperty<string>(p => p.Notice);

        /// <summary>
        /// EanCode for this ArticleColorSize
        /// </summary>
        public string EanCode
        {
            get { return GetProperty(EanCodeProperty); }
            set { SetProperty(EanCodeProperty, value); }
        }
        /// <summary>
        /// Backing Field for EanCode Property
        /// </summary>
        internal static readonly PropertyInfo<string> EanCodeProperty = RegisterProperty<string>(p => p.EanCode);

        /// <summary>
        /// AdditionalEk for this ArticleColorSize
        /// </summary>
        public string AdditionalEk
        {
            get { return GetProperty(AdditionalEkProperty); }
            set { SetProperty(AdditionalEkProperty, value); }
        }
        /// <summary>
        /// Backing Field for AdditionalEk Property
        /// </summary>
        internal static readonly PropertyInfo<string> AdditionalEkProperty = RegisterProperty<string>(p => p.AdditionalEk);

        /// <summary>
        /// AdditionalVk for this ArticleColorSize
        /// </summary>
        public string AdditionalVk
        {
            get { return GetProperty(AdditionalVkProperty); }
            set { SetProperty(AdditionalVkProperty, value); }
        }
        /// <summary>
        /// Backing Field for AdditionalVk Property
        /// </summary>
        internal static readonly PropertyInfo<string> AdditionalVkProperty = RegisterProperty<string>(p => p.AdditionalVk);

        /// <summary>
        /// Timestamp for this ArticleColorSize
        /// </summary>
        private byte[] Timestamp
        {
            get { return GetProperty(TimestampProperty); }
            set { SetProperty(TimestampProperty, value); }
        }
        /// <summary>
        /// Backing Field for Timestamp Property
        /// </summary>
        internal static readonly PropertyInfo<byte[]> TimestampProperty = RegisterProperty<byte[]>(p => p.Timestamp);

        /// <summary>
        /// HasBetterment for this ArticleColorSize
        /// </summary>
        public bool HasBetterment
        {
            get { return GetProperty(HasBettermentProperty); }
            set { SetProperty(HasBettermentProperty, value); }
        }
        /// <summary>
        /// Backing Field for HasBetterment Property
        /// </summary>
        internal static readonly PropertyInfo<bool> HasBettermentProperty = RegisterProperty<bool>(p => p.HasBetterment);
        
        /// <summary>
        /// IsInUse for this ArticleColorSize
        /// </summary>
        public bool IsInUse
        {
            get { return GetProperty(IsInUseProperty); }
            set { SetProperty(IsInUseProperty, value); }
        }
        /// <summary>
        /// Backing Field for IsInUse Property
        /// </summary>
        internal static readonly PropertyInfo<bool> IsInUseProperty = RegisterProperty<bool>(p => p.IsInUse);

        /// <summary>
        /// CurrencyId
        /// </summary>
        public long CurrencyId
        {
            get { return GetProperty(CurrencyIdProperty); }
            internal set { SetProperty(CurrencyIdProperty, value); }
        }
        /// <summary>
        /// Backing Field for CurrencyId Property
        /// </summary>
        internal static readonly PropertyInfo<long> CurrencyIdProperty = RegisterProperty<long>(p => p.CurrencyId);

       
        /// <summary>
        /// Contains the Buying properties for this ArticleColorSize
        /// </summary>
        public RelayList BuyingRelays
        {
            get { return GetProperty(BuyingRelaysProperty); }
        }
        /// <summary>
        /// Backing Field for BuyingRelays Property
        /// </summary>
        internal static readonly PropertyInfo<RelayList> BuyingRelaysProperty = RegisterProperty<RelayList>(p => p.BuyingRelays, RelationshipTypes.Child);

        /// <summary>
        /// Contains the Selling properties for this ArticleColorSize
        /// </summary>
        public RelayList SellingRelays
        {
            get { return GetProperty(SellingRelaysProperty); }
        }
        /// <summary>
        /// Backing Field for SellingRelays Property
        /// </summary>
        internal static readonly PropertyInfo<RelayList> SellingRelaysProperty = RegisterProperty<RelayList>(p => p.SellingRelays, RelationshipTypes.Child);

        /// <summary>
        /// Contains the ArticleMinimumAmount properties for this ArticleColorSize
        /// </summary>
        public ArticleMinimumAmountList ArticleMinimumAmounts
        {
            get 
            {
                if (!FieldManager.FieldExists(ArticleMinimumAmountsProperty))
                {
                    LoadProperty(ArticleMinimumAmountsProperty, ArticleMinimumAmountList.Create());
                }
                // Created lazily on first read and placed with LoadProperty, so reading the list
                // does not mark this object dirty. It is registered without
                // RelationshipTypes.Child, unlike the relay and link lists.
                return GetProperty(ArticleMinimumAmountsProperty);
            }
        }
        /// <summary>
        /// Backing Field for ArticleMinimumAmounts Property
        /// </summary>
        internal static readonly PropertyInfo<ArticleMinimumAmountList> ArticleMinimumAmountsProperty = RegisterProperty<ArticleMinimumAmountList>(p => p.ArticleMinimumAmounts);

        /// <summary>
        /// Contains the StockPriceItem Property for a specific CurrencyId from a ArticleColorSize
        /// </summary>
        public StockPriceItem CurrentStockPriceItem
        {
            get
            {
                if (!FieldManager.FieldExists(CurrentStockPriceItemProperty))
                {
                    LoadProperty(CurrentStockPriceItemProperty, StockPriceItem.Create());
                }
                return GetProperty(CurrentStockPriceItemProperty);
            }
        }
        internal static readonly PropertyInfo<StockPriceItem> CurrentStockPriceItemProperty = RegisterProperty<StockPriceItem>(p => p.CurrentStockPriceItem);

        /// <summary>
        /// Enabled for this ArticleColorSize
        /// </summary>
        public bool Enabled
        {
            get { return GetProperty(EnabledProperty); }
            set { SetProperty(EnabledProperty, value); }
        }
        /// <summary>
        /// New and fetched objects default to enabled until the database or a caller says
        /// otherwise.
        /// </summary>
        private static readonly PropertyInfo<bool> EnabledProperty = RegisterProperty<bool>(p => p.Enabled, "Enabled", true); 
        
        /// <summary>
        ///LinkList Property 
        /// </summary>
        public LinkList Links
        {
            get
            {
                return GetProperty(LinksProperty);
            }
        }
        /// <summary>
        /// Backing Field for LinkList Property
        /// </summary>
        private static readonly PropertyInfo<LinkList> LinksProperty = RegisterProperty<LinkList>(p => p.Links, RelationshipTypes.Child);

        /// <summary>
        /// CurrentStockPrice from BackingField CurrentStockPriceItem
        /// </summary>
        public decimal CurrentStockPrice
        {
            get { return CurrentStockPriceItem.StockPrice; }
            // The value is passed straight to the stock price item, which is created on demand if
            // it does not exist yet.
            set { CurrentStockPriceItem.StockPrice = value; }
        }
        public Article Article
        {
            get 
            {
                // Only valid while this object sits inside an ArticleColorSizeList. With any other
                // parent, or none, the cast gives null and the next line throws.
                var alist = Parent as ArticleColorSizeList;
                return alist.Article;
            }
        }
        public bool DeleteAllowed
        {
            get
            {
                // Default Size Color Gray
                if (ColorId==1 && SizeId == 1)
                    return false;
                
                // Any other variant may be deleted only while no one is using it.
                return !IsInUse;
            }
        }
        #endregion

        /// <summary>
        /// <see cref="M:Csla.Core.BusinessBase.GetIdValue"/>
        /// </summary>
        protected override object GetIdValue()
        {
            // Identity combines the id with SizeId, for example "-3:7" for an unsaved item or
            // "1205:7" for a stored one. Two unsaved items always differ because each gets its own
            // negative id.
            return String.Format("{0}:{1}", LinkArticleColorSizeId, SizeId);
        }

        #region Factory

        internal static ArticleColorSize Create()
        {
            return DataPortal.CreateChild<ArticleColorSize>();
        }
        internal static ArticleColorSize FetchItem(SafeDataReader dr)
        {
            return DataPortal.FetchChild<ArticleColorSize>(dr);
        }
        #endregion

        #region Business Rule Override

        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
            BusinessRules.AddRule(new UniqueColorSizeCombination(ColorIdProperty));
            BusinessRules.AddRule(new UniqueColorSizeCombination(SizeIdProperty));
            // Changing ColorId also reruns the rules on SizeId. Together with the two uniqueness
            // rules, this re-checks the pair whichever half changes.
            BusinessRules.AddRule(new Dependency(ColorIdProperty, SizeIdProperty));
        }

        public class UniqueColorSizeCombination : BusinessRule
        {

            public UniqueColorSizeCombination(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }


            /// <summary>
            /// Compares against every sibling in the parent list except this instance and flags
            /// PrimaryProperty when another entry has the same ColorId and SizeId. With no parent
            /// list, nothing is checked and the rule passes. Each duplicate found adds its own
            /// error result.
            /// </summary>
            protected override void Execute(RuleContext context)
            {
                var target = context.Target as ArticleColorSize;

                if (target == null)
                {
                    return;
                }
                var list = target.Parent as ArticleColorSizeList;
                
                if (list != null)
                {
                    
                    foreach (var colorsizeObj in list)
                    {
                        // Without the reference check, every item would match itself and always
                        // fail.
                        if (!ReferenceEquals(colorsizeObj,target))
                        {
                            if (colorsizeObj.ColorId.Equals(target.ColorId))
                            {
                                if (colorsizeObj.SizeId.Equals(target.SizeId))
                                {
                                    // The message text comes from the translator service, so a
                                    // translator module must be registered in the application
                                    // context before rules run.
                                    var msg = DefaultApplicationContext.Current.GetService<ITranslatorModule>().GetLanguageString("DuplicateColorSizeCombination");
                                    context.AddErrorResult(PrimaryProperty, msg);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Data Access

        /// <summary>
        /// creates a new LinkArticleColorSize Item with a temporary id
        /// </summary>
        protected override void Child_Create()
        {
            // Properties are loaded inside BypassPropertyChecks, so setting them does not trigger
            // authorization or rule checks. The base Child_Create call afterwards then runs the
            // rules on the finished object.
            using (BypassPropertyChecks)
            {
                CreateUniqueId();
                // The false/true flag is what tells the buying relay list apart from the selling
                // relay list. Swapping it would mix up the two lists.
                LoadProperty(BuyingRelaysProperty, RelayList.Create(false));
                LoadProperty(SellingRelaysProperty, RelayList.Create(true));
                LoadProperty(LinksProperty, LinkList.Create());
            }
            base.Child_Create();
        }

        /// <summary>
        /// loads a LinkArticleColorSize Item
        /// </summary>
        protected void Child_Fetch(SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {   
                // Child_Fetch is used when loading ArticleColorSizeList from a Articlepricesetup query
                // so we only need to load all the colorsizeitems (which are already loaded) into the the ArticleColorSizeList
                // All the useful data is available, so all we need to do is to pump in ArticleColorSize specific logic
                LoadProperty(BuyingRelaysProperty, RelayList.Create(false));
                LoadProperty(SellingRelaysProperty, RelayList.Create(true));
                LoadProperty(LinksProperty, LinkList.Create());
            
                // It is paramount to set the Id for this ColorSize
                LinkArticleColorSizeId = dr.GetInt64(LinkArticleColorSizeColumns.LinkArticleColorSizeId.ToString());

                ColorId = dr.GetInt64(LinkArticleColorSizeColumns.ColorId.ToString());
                SizeId = dr.GetInt64(LinkArticleColorSizeColumns.SizeId.ToString());
                
                Notice = dr.GetString(LinkArticleColorSizeColumns.Notice.ToString());
                EanCode = dr.GetString(LinkArticleColorSizeColumns.EanCode.ToString());
                // The Value of LinkArticleColorSizeColumns.TIMESTAMP is 'rowversion' - cast it to byte[]
                Timestamp = (byte[])dr[LinkArticleColorSizeColumns.TIMESTAMP.ToString()];
                HasBetterment = dr.GetBoolean(LinkArticleColorSizeColumns.HasBetterment.ToString());
                IsInUse = dr.GetBoolean(LinkArticleColorSizeColumns.IsInUse.ToString());
                AdditionalEk = dr.GetString(LinkArticleColorSizeColumns.additionalEk.ToString());
                AdditionalVk = dr.GetString(LinkArticleColorSizeColumns.additionalVk.ToString());
                ArticleText1 = dr.GetString("ArticleText1");
                ArticleText2 = dr.GetString("ArticleText2");
                ArticleNumber = dr.GetString("ArticleNumber");
                // A direct cast from GetValue. A database NULL arrives as DBNull, and this cast
                // would throw for it.
                DefaultPurchasingCosts = (decimal?)dr.GetValue("DefaultPurchasingCosts");
                ColorSizeFreeText1 = dr.GetString("ColorSizeFreeText1");
                ColorSizeFreeText2 = dr.GetString("ColorSizeFreeText2");
                ColorSizeFreeText3 = dr.GetString("ColorSizeFreeText3");
                Enabled = dr.GetBoolean("Enabled");
                
                // Load the CurrentStockPriceItem with the property determined by the CurrencyId from ArticleColorSizeColumns
                LoadProperty(CurrentStockPriceItemProperty, StockPriceItem.FetchItem(dr.GetDecimal(StockPriceColumns.StockPrice.ToString())));
            }
        }
        /// <summary>
        /// Insert a single LinkArticleColorSize
        /// </summary>
        protected void Child_Insert(SqlConnection cn, Article parent)
        {
            using (BypassPropertyChecks)
            {
                // Clean items skip both the insert and the update of their child lists.
                if (!IsDirty)
                    return;

                using (var command = cn.CreateCommand())
                {
                    SQLLinkArticleColorSize.CreateNew.PrepareSqlCommand(command);

                    command.Parameters.Add("ColorId", Devart.Data.SqlServer.SqlType.BigInt).Value = ColorId;
                    command.Parameters.Add("SizeId", Devart.Data.SqlServer.SqlType.BigInt).Value = SizeId;
                    // The foreign key comes from the parent Article's OwnerId, not from a property
                    // of this object.
                    command.Parameters.Add("ArticleId", Devart.Data.SqlServer.SqlType.BigInt).Value = parent.OwnerId;
                    command.Parameters.Add("Notice", Devart.Data.SqlServer.SqlType.VarChar).Value = Notice;
                    command.Parameters.Add("EanCode", Devart.Data.SqlServer.SqlType.VarChar, 40).Value = EanCode;
                    command.Parameters.Add("AdditionalEk", Devart.Data.SqlServer.SqlType.VarChar).Value = AdditionalEk;
                    command.Parameters.Add("AdditionalVk", Devart.Data.SqlServer.SqlType.VarChar).Value = AdditionalVk;
                    var param = command.Parameters.Add("DefaultPurchasingCosts", Devart.Data.SqlServer.SqlType.Decimal);
                    param.Value = DefaultPurchasingCosts.HasValue ? DefaultPurchasingCosts.Value : (object)DBNull.Value;
                    // Declared as decimal(16,4), so costs keep four decimal places, for example
                    // 12.3456. A null cost is sent as DBNull.
                    param.Precision = 16;
                    param.Scale = 4;
                    command.Parameters.Add("ColorSizeFreeText1", Devart.Data.SqlServer.SqlType.VarChar).Value = ColorSizeFreeText1;
                    command.Parameters.Add("ColorSizeFreeText2", Devart.Data.SqlServer.SqlType.VarChar).Value = ColorSizeFreeText2;
                    command.Parameters.Add("ColorSizeFreeText3", Devart.Data.SqlServer.SqlType.VarChar).Value = ColorSizeFreeText3;
                    command.Parameters.Add("Enabled", Devart.Data.SqlServer.SqlType.Bit).Value = Enabled;

                    // New Primity Key
                    command.Parameters.Add("LinkArticleColorSizeId", Devart.Data.SqlServer.SqlType.BigInt).Direction = System.Data.ParameterDirection.Output;

                    // New Timestamp
                    command.Parameters.Add("Timestamp", Devart.Data.SqlServer.SqlType.Timestamp).Direction = ParameterDirection.Output;
                    // After this call the temporary negative id is replaced by the real key and
                    // the new rowversion is stored. Children are saved only after that, so they
                    // see the real id.
                    command.ExecuteNonQuery();

                    Timestamp = (byte[])command.Parameters["Timestamp"].Value;
                    LinkArticleColorSizeId = (long)command.Parameters["LinkArticleColorSizeId"].Value;
                }
                // Saves the relay lists, links and other child fields on the same connection once
                // the row exists.
                UpdateChildren(cn);
            }
        }
        /// <summary>
        /// Update a single LinkArticleColorSize
        /// </summary>
        protected void Child_Update(SqlConnection cn, Article parent)
        {
            using (BypassPropertyChecks)
            {
                if (!IsDirty)
                    return;

                using (var command = cn.CreateCommand())
                {
                    SQLLinkArticleColorSize.Update.PrepareSqlCommand(command);

                   
                    command.Parameters.Add("LinkArticleColorSizeId", Devart.Data.SqlServer.SqlType.BigInt).Value = LinkArticleColorSizeId;
                    // The old rowversion is sent so the statement can match it. The new value
                    // comes back in NewTimestamp and replaces the old one, which the next save
                    // needs.
                    command.Parameters.Add("Timestamp", Devart.Data.SqlServer.SqlType.Timestamp).Value = Timestamp;
                    command.Parameters.Add("Notice", Devart.Data.SqlServer.SqlType.VarChar).Value = Notice;
                    command.Parameters.Add("EanCode", Devart.Data.SqlServer.SqlType.VarChar, 40).Value = EanCode;
                    command.Parameters.Add("AdditionalEk", Devart.Data.SqlServer.SqlType.VarChar).Value = AdditionalEk;
                    command.Parameters.Add("AdditionalVk", Devart.Data.SqlServer.SqlType.VarChar).Value = AdditionalVk;
                    var param = command.Parameters.Add("DefaultPurchasingCosts", Devart.Data.SqlServer.SqlType.Decimal);
                    param.Value = DefaultPurchasingCosts.HasValue ? DefaultPurchasingCosts.Value : (object)DBNull.Value;
                    param.Precision = 16;
                    param.Scale = 4;
                    command.Parameters.Add("ColorSizeFreeText1", Devart.Data.SqlServer.SqlType.VarChar).Value = ColorSizeFreeText1;
                    command.Parameters.Add("ColorSizeFreeText2", Devart.Data.SqlServer.SqlType.VarChar).Value = ColorSizeFreeText2;
                    command.Parameters.Add("ColorSizeFreeText3", Devart.Data.SqlServer.SqlType.VarChar).Value = ColorSizeFreeText3;
                    command.Parameters.Add("Enabled", Devart.Data.SqlServer.SqlType.Bit).Value = Enabled;
                    

                    command.Parameters.Add("NewTimestamp", Devart.Data.SqlServer.SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;
                    command.ExecuteNonQuery();
                    Timestamp = (byte[])command.Parameters["NewTimestamp"].Value;
                }
                UpdateChildren(cn);
            }
        }
        /// <summary>
        /// Deletes this single LinkArticleColorSize
        /// </summary>
        protected void Child_DeleteSelf(SqlConnection cn)
        {
            using (var command = cn.CreateCommand())
            {
                SQLLinkArticleColorSize.Delete.PrepareSqlCommand(command);
                // Deletion needs both the id and the last known rowversion.
                command.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkArticleColorSize_DeleteForArticleParameter.LinkArticleColorSizeId), LinkArticleColorSizeId);
                command.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkArticleColorSize_DeleteForArticleParameter.Timestamp), Timestamp);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Update all StockPriceItem along with all the included StockPricePreis Items
        /// </summary>
        /// <param name="cn"></param>
        private void UpdateChildren(Devart.Data.SqlServer.SqlConnection cn)
        {
            FieldManager.UpdateChildren(cn, this);
        }

        #endregion

        #region Search Methods

        public static List<SearchArticle> SearchByArticleNumberOrEAN(string searchText)
        {
            var returnList = new List<SearchArticle>();

            var command = new SearchArticleNumberOrEANCommand(searchText);
            command = DataPortal.Execute<SearchArticleNumberOrEANCommand>(command);

            // The list made above is replaced by the command's result. What is returned is
            // whatever the server-side command produced for searchText.
            returnList = command.LinkArticleColorSizeIdList;

            return returnList;
        }
        #endregion
        public void SetCurrencyId(long id)
        {
            // LoadProperty sets the currency without rule checks and without marking the object
            // dirty, so a currency switch alone never causes a save.
            LoadProperty(CurrencyIdProperty,id);
        }
    }
}
