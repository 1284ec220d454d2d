/*
 * A CSLA child business object for one row linking an article to a sub-article, holding its
 * quantity, flags, display texts and prices. Rows come in through GetSubArticle and Child_Fetch
 * from a SafeDataReader, or are built by Child_Create. They are written by Child_Insert,
 * Child_Update and Child_DeleteSelf on a Devart SqlServer connection that the parent Article
 * passes in. The private timestamp is read at fetch, replaced by the output of every insert and
 * update, and sent back with each update. Assigning Quantity outside a fetch asks the data portal
 * for fresh prices, and the brutto prices are computed from SaleTax on every read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Csla;
using Csla.Core;
using Csla.Rules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    /// <summary>
    /// Serializable because CSLA moves business objects through the data portal by serialization.
    /// </summary>
    [Serializable]
    public class SubArticle : DisposableBusinessBase<SubArticle>
    {
        #region Business Methods

        /// <summary>
        /// LinkArticleSubArticleId, ArticleId and SubArticleId together make the identity string in
        /// GetIdValue; only the first two have private setters.
        /// </summary>
        private static readonly PropertyInfo<long> LinkArticleSubArticleIdProperty = RegisterProperty<long>(p => p.LinkArticleSubArticleId);
        private static readonly PropertyInfo<long> ArticleIdProperty = RegisterProperty<long>(p => p.ArticleId);
        private static readonly PropertyInfo<long> SubArticleIdProperty = RegisterProperty<long>(p => p.SubArticleId);
        private static readonly PropertyInfo<Quantity> QuantityProperty = RegisterProperty<Quantity>(p => p.Quantity);
        private static readonly PropertyInfo<bool> AbsoluteProperty = RegisterProperty<bool>(p => p.Absolute);
        private static readonly PropertyInfo<int> SortnumberProperty = RegisterProperty<int>(p => p.Sortnumber);
        private static readonly PropertyInfo<string> ColorNameProperty = RegisterProperty<string>(p => p.ColorName);
        private static readonly PropertyInfo<string> SizeNameProperty = RegisterProperty<string>(p => p.SizeName);
        private static readonly PropertyInfo<bool> HasSubArticleProperty = RegisterProperty<bool>(p => p.HasSubArticle);
        private static readonly PropertyInfo<string> ArticleNumberProperty = RegisterProperty<string>(p => p.ArticleNumber);
        private static readonly PropertyInfo<string> SupplierNameProperty = RegisterProperty<string>(p => p.SupplierName);
        private static readonly PropertyInfo<string> ArticleTextProperty = RegisterProperty<string>(p => p.ArticleText);
        private static readonly PropertyInfo<string> SaleTaxProperty = RegisterProperty<string>(p => p.SaleTax);
        private static readonly PropertyInfo<long> LacsIdProperty = RegisterProperty<long>(p => p.LacsId);
        private static readonly PropertyInfo<decimal> SellingPriceProperty = RegisterProperty<decimal>(p => p.SellingPrice);
        private static readonly PropertyInfo<decimal> BuyingPriceProperty = RegisterProperty<decimal>(p => p.BuyingPrice);
        /// <summary>
        /// The two base quantities are loaded only in FetchObject; Child_Create does not assign
        /// them.
        /// </summary>
        private static readonly PropertyInfo<Quantity> BuyingPriceBaseQuantityProperty = RegisterProperty<Quantity>(p => p.BuyingPriceBaseQuantity);
        private static readonly PropertyInfo<Quantity> SellingPriceBaseQuantityProperty = RegisterProperty<Quantity>(p => p.SellingPriceBaseQuantity);

        /// <summary>
        /// Row version of the link row, sent as the Timestamp update parameter; as a plain field,
        /// assigning it never marks the object dirty.
        /// </summary>
        private byte[] timestamp;

        public long LinkArticleSubArticleId
        {
            get { return GetProperty(LinkArticleSubArticleIdProperty); }
            // Set only from the reader in FetchObject and from the output parameter after each
            // insert or update.
            private set { SetProperty(LinkArticleSubArticleIdProperty, value); }
        }

        public long ArticleId
        {
            get { return GetProperty(ArticleIdProperty); }
            private set { SetProperty(ArticleIdProperty, value); }
        }

        public long SubArticleId
        {
            get { return GetProperty(SubArticleIdProperty); }
            // Sent as a parameter on insert but not on update, so a change to an already saved row
            // does not reach the database through Child_Update.
            set { SetProperty(SubArticleIdProperty, value); }
        }

        public Beldelin.PromotionalOffice.Common.Quantity Quantity
        {
            get { return GetProperty(QuantityProperty); }
            // Setting this outside BypassPropertyChecks runs CalcualtePriceRule, which may
            // overwrite SellingPrice and BuyingPrice through a data portal call.
            set { SetProperty(QuantityProperty, value); }
        }


        public bool Absolute
        {
            get { return GetProperty(AbsoluteProperty); }
            set { SetProperty(AbsoluteProperty, value); }
        }

        public int Sortnumber
        {
            get { return GetProperty(SortnumberProperty); }
            set { SetProperty(SortnumberProperty, value); }
        }
        public string ColorName
        {
            get { return GetProperty(ColorNameProperty); }
            set { SetProperty(ColorNameProperty, value); }
        }
        public string SizeName
        {
            get { return GetProperty(SizeNameProperty); }
            set { SetProperty(SizeNameProperty, value); }
        }
        public bool HasSubArticle
        {
            get { return GetProperty(HasSubArticleProperty); }
            set { SetProperty(HasSubArticleProperty, value); }
        }
        public string ArticleNumber
        {
            get { return GetProperty(ArticleNumberProperty); }
            set { SetProperty(ArticleNumberProperty, value); }
        }
        public string SupplierName
        {
            get { return GetProperty(SupplierNameProperty); }
            set { SetProperty(SupplierNameProperty, value); }
        }
        public string ArticleText
        {
            get { return GetProperty(ArticleTextProperty); }
            set { SetProperty(ArticleTextProperty, value); }
        }
        public string SaleTax
        {
            get { return GetProperty(SaleTaxProperty); }
            set { SetProperty(SaleTaxProperty, value); }
        }
        public long LacsId
        {
            get { return GetProperty(LacsIdProperty); }
            // Key for the price calculation; a value of 0 disables the recalculation in
            // CalcualtePriceRule.
            set { SetProperty(LacsIdProperty, value); }
        }
        public decimal SellingPrice
        {
            get { return GetProperty(SellingPriceProperty); }
            set { SetProperty(SellingPriceProperty, value); }
        }
        public decimal BuyingPrice
        {
            get { return GetProperty(BuyingPriceProperty); }
            set { SetProperty(BuyingPriceProperty, value); }
        }
        public Quantity BuyingPriceBaseQuantity
        {
            get { return GetProperty(BuyingPriceBaseQuantityProperty); }
            set { SetProperty(BuyingPriceBaseQuantityProperty, value); }
        }
        public Quantity SellingPriceBaseQuantity
        {
            get { return GetProperty(SellingPriceBaseQuantityProperty); }
            set { SetProperty(SellingPriceBaseQuantityProperty, value); }
        }
        #endregion

        #region Calculated Properties

        public string ColorSizeName
        {
            // For ColorName "Red" and SizeName "XL" this yields "Red / XL"; a null part
            // concatenates as empty, giving for example " / XL".
            get { return ColorName + " / " + SizeName; }
        }

        public decimal SellingPriceBrutto
        {
            get
            {
                // Split always returns at least one element, so taxParts[0] exists even for an
                // empty SaleTax; SaleTax itself must not be null here.
                var taxParts = SaleTax.Split(' ');
                var tax = taxParts[0].Length == 0 ? 0M : decimal.Parse(taxParts[0],CultureInfo.InvariantCulture);
                // SaleTax is expected to begin with a number in invariant format, optionally
                // followed by a space and more text; only the part before the first space is
                // parsed. Example: "19 %" gives a tax of 19, so a net price of 10.00 becomes (119
                // / 100) * 10.00 = 11.90. An empty SaleTax, which Child_Create sets, counts as a
                // tax of 0, so on a newly created child this property equals the net price
                // until SaleTax is assigned.
                return ((tax + 100.00M) / 100.00M) * SellingPrice;
            }
        }

        public decimal BuyingPriceBrutto
        {
            get
            {
                var taxParts = SaleTax.Split(' ');
                // Same tax handling as SellingPriceBrutto: "19 %" with a BuyingPrice of 5.00 gives
                // 1.19 * 5.00 = 5.95, and a first token that is not a number makes decimal.Parse
                // throw.
                var tax = taxParts[0].Length == 0 ? 0M : decimal.Parse(taxParts[0],CultureInfo.InvariantCulture);
                return ((tax + 100.00M) / 100.00M) * BuyingPrice;
            }
        }

        #endregion

        #region Factory Methods

        
        protected override object GetIdValue()
        {
            // Ids 12, 3 and 7 give the identity "12:3:7", so two objects match only when all three
            // ids match.
            return String.Format("{0}:{1}:{2}", LinkArticleSubArticleId, ArticleId, SubArticleId);
        }


        #region Business Rules
        void AddCommonRules()
        {
            // ArticleNumber may hold at most 40 and SupplierName at most 80 characters.
            BusinessRules.AddRule(new POMaxLength(ArticleNumberProperty, 40));
            BusinessRules.AddRule(new POMaxLength(SupplierNameProperty, 80));
        }

        /// <summary>
        /// Rules registered here are checked by CheckRules in the constructor and again when their
        /// primary property changes.
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
            BusinessRules.AddRule(new CalcualtePriceRule(QuantityProperty));
        }

        /// <summary>
        /// Rule attached to Quantity that reloads both prices whenever the quantity is set through
        /// its public setter.
        /// </summary>
        class CalcualtePriceRule : BusinessRule
        {
            public CalcualtePriceRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                // Quantity, the primary property, is the rule's only input property.
                InputProperties = new List<IPropertyInfo>
                {
                    PrimaryProperty
                };
            }

            protected override void Execute(RuleContext context)
            {
                var target = context.Target as SubArticle;
                // Leaves the current prices untouched when the target is not a SubArticle, LacsId
                // is 0 or Quantity is null; at construction LacsId is still 0, so the first rule
                // check makes no call.
                if (target == null || target.LacsId == 0 || target.Quantity == null) return;

                // Runs a SubArticleCalculatePriceCommand synchronously with LacsId and Quantity;
                // its prices go through the public setters and mark the object dirty without
                // rerunning this rule.
                var command = DataPortal.Execute(new SubArticleCalculatePriceCommand(target.LacsId, target.Quantity));
                target.SellingPrice = command.SellingPrice;
                target.BuyingPrice = command.BuyingPrice;
            }

        }
        #endregion

        #region Factory Methods
        /// <summary>
        /// Called with a reader already positioned on a row; FetchChild creates the object and
        /// routes the reader to Child_Fetch.
        /// </summary>
        internal static SubArticle GetSubArticle(Csla.Data.SafeDataReader dr)
        {
            return DataPortal.FetchChild<SubArticle>(dr);
        }

        /// <summary>
        /// Private so instances come only from the data portal; MarkAsChild makes the object save
        /// through its parent instead of on its own.
        /// </summary>
        private SubArticle()
        {
            BusinessRules.CheckRules();
            MarkAsChild();
        }

        #region Child Factory
        /// <summary>
        /// All string properties start empty instead of null, so ColorSizeName and the length rules
        /// work with empty values. The brutto prices treat an empty SaleTax as a tax of 0.
        /// </summary>
        private void Child_Create(long linkArticleSubArticleId, long articleId, long subArticleId)
        {
            LinkArticleSubArticleId = linkArticleSubArticleId;
            ArticleId = articleId;
            SubArticleId = subArticleId;
            this.ColorName = string.Empty;
            this.SizeName = string.Empty;
            this.ArticleNumber = string.Empty;
            this.SupplierName = string.Empty;
            this.ArticleText = string.Empty;
            this.SaleTax = string.Empty;
            // Called last so the base creation logic runs on the ids and empty strings already
            // assigned.
            base.Child_Create();
        }

        protected void Child_Fetch(Csla.Data.SafeDataReader dr)
        {
            FetchObject(dr);
        }

        private void FetchObject(Csla.Data.SafeDataReader dr)
        {
            // Inside BypassPropertyChecks the setters only load values, so assigning Quantity here
            // neither marks the object dirty nor fires the price rule, and the stored prices read
            // below are kept.
            using (BypassPropertyChecks)
            {
                LinkArticleSubArticleId = dr.GetInt64(LinkArticleSubArticleColumns.LinkArticleSubArticleId.ToString());
                ArticleId = dr.GetInt64(LinkArticleSubArticleColumns.ArticleId.ToString());
                SubArticleId = dr.GetInt64(LinkArticleSubArticleColumns.SubArticleId.ToString());
                // Read by the literal column name "Quantity" as an Int32 and wrapped in a new
                // Quantity.
                Quantity = new Quantity(dr.GetInt32("Quantity"));

                // Both base quantities are built from the fetched Quantity by
                // CreateNewWithAmount(1), so they exist only after Quantity is set on the line
                // above.
                LoadProperty(BuyingPriceBaseQuantityProperty, Quantity.CreateNewWithAmount(1));
                LoadProperty(SellingPriceBaseQuantityProperty, Quantity.CreateNewWithAmount(1));
                
                Absolute = dr.GetBoolean(LinkArticleSubArticleColumns.Absolute.ToString());
                Sortnumber = dr.GetInt32(LinkArticleSubArticleColumns.Sortnumber.ToString());
                ColorName = dr.GetString("ColorName");
                SizeName = dr.GetString("SizeName");
                // Cast straight from the reader's indexer, so the column must hold a byte array.
                timestamp = (byte[])dr[LinkArticleSubArticleColumns.TIMESTAMP.ToString()];
                HasSubArticle = dr.GetBoolean("HasSubArticle");
                ArticleNumber = dr.GetString("ArticleNumber");
                SupplierName = dr.GetString("SupplierName");
                ArticleText = dr.GetString("ArticleText");
                SaleTax = dr.GetString("SaleTax");
                LacsId = dr.GetInt64(LinkArticleSubArticleColumns.LacsId.ToString());
                BuyingPrice = dr.GetDecimal("BuyingPrice");
                SellingPrice = dr.GetDecimal("SellingPrice");
            }
        }

        #endregion
       
        /// <summary>
        /// Called by CSLA while the parent Article saves a new child; clean objects are skipped,
        /// and MarkOld makes the next save go to Child_Update.
        /// </summary>
        protected void Child_Insert(Devart.Data.SqlServer.SqlConnection cn, Article parent)
        {
            if (!IsDirty) return;
            ExecuteInsert(cn, parent);
            MarkOld();
        }

        private void ExecuteInsert(Devart.Data.SqlServer.SqlConnection cn, Article parent)
        {
            using (var cm = cn.CreateCommand())
            {
                SQLLinkArticleSubArticle.CreateNew.PrepareSqlCommand(cm);
                AddInsertParameters(cm, parent);
                cm.ExecuteNonQuery();

                // The output values are read only after ExecuteNonQuery, replacing the timestamp
                // and the link id with those the database assigned.
                timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_InsertParameter.NewTimestamp)].Value;
                LinkArticleSubArticleId = (long)cm.Parameters[SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_InsertParameter.NewLinkArticleSubArticleId)].Value;
            }
        }

        private void AddInsertParameters(Devart.Data.SqlServer.SqlCommand cm, Article parent)
        {
            // ArticleId comes from parent.OwnerId, not from this object's ArticleId property, and
            // Quantity.Amount is passed as an Int32 through Convert.ToInt32.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_InsertParameter.ArticleId), parent.OwnerId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_InsertParameter.SubArticleId), SubArticleId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_InsertParameter.Quantity), Convert.ToInt32(Quantity.Amount));
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_InsertParameter.Absolute), Absolute);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_InsertParameter.Sortnumber), Sortnumber);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_InsertParameter.LacsId), LacsId);


            // Output parameters start with the current link id and timestamp; the timestamp one is
            // typed as SqlType.Timestamp so its returned row version can be cast to a byte array.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_InsertParameter.NewLinkArticleSubArticleId), LinkArticleSubArticleId);
            cm.Parameters[SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_InsertParameter.NewLinkArticleSubArticleId)].Direction = System.Data.ParameterDirection.Output;
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_InsertParameter.NewTimestamp), timestamp);
            cm.Parameters[SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_InsertParameter.NewTimestamp)].Direction = System.Data.ParameterDirection.Output;
            cm.Parameters[SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_InsertParameter.NewTimestamp)].SqlType = Devart.Data.SqlServer.SqlType.Timestamp;
        }

        protected void Child_Update(Devart.Data.SqlServer.SqlConnection cn, Article parent)
        {
            // A clean object is skipped, so the second IsDirty test below is always true when
            // reached.
            if (!IsDirty) return;
            if (IsDirty)
            {
                ExecuteUpdate(cn);
                MarkOld();
            }
        }

        private void ExecuteUpdate(Devart.Data.SqlServer.SqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                SQLLinkArticleSubArticle.Update.PrepareSqlCommand(cm);
                AddUpdateParameters(cm);
                cm.ExecuteNonQuery();

                // Both the new timestamp and the link id are taken from the update's output, so
                // the next update sends the row version this one returned.
                timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_UpdateParameter.NewTimestamp)].Value;
                LinkArticleSubArticleId = (long)cm.Parameters[SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_UpdateParameter.NewLinkArticleSubArticleId)].Value;
            }
        }


        private void AddUpdateParameters(Devart.Data.SqlServer.SqlCommand cm)
        {
            // The update identifies the row by LinkArticleSubArticleId and passes the stored
            // timestamp; ArticleId and SubArticleId are not sent.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_UpdateParameter.LinkArticleSubArticleId), LinkArticleSubArticleId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_UpdateParameter.Timestamp), timestamp);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_UpdateParameter.Quantity), Convert.ToInt32(Quantity.Amount));
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_UpdateParameter.Absolute), Absolute);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_UpdateParameter.Sortnumber), Sortnumber);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_UpdateParameter.LacsId), LacsId);

            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_UpdateParameter.NewLinkArticleSubArticleId), LinkArticleSubArticleId);
            cm.Parameters[SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_UpdateParameter.NewLinkArticleSubArticleId)].Direction = System.Data.ParameterDirection.Output;
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_UpdateParameter.NewTimestamp), timestamp);
            cm.Parameters[SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_UpdateParameter.NewTimestamp)].Direction = System.Data.ParameterDirection.Output;
            cm.Parameters[SQLParams.CreateParamString(CSLA_LinkArticleSubArticle_UpdateParameter.NewTimestamp)].SqlType = Devart.Data.SqlServer.SqlType.Timestamp;
        }

        protected void Child_DeleteSelf(Devart.Data.SqlServer.SqlConnection cn)
        {
            // Returns without a database call for an object that is clean or still new, since a
            // new object has no row to delete.
            if (!IsDirty) return;
            if (IsNew) return;
            ExecuteDelete(cn);
            // After the row is removed the object is marked new again, so a later save through the
            // parent would insert it.
            this.MarkNew();
        }

        private void ExecuteDelete(Devart.Data.SqlServer.SqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                SQLLinkArticleSubArticle.Delete.PrepareSqlCommand(cm);
                // The delete is keyed only on LinkArticleSubArticleId.
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_SubArticle_DeleteParameter.LinkArticleSubArticleId), LinkArticleSubArticleId);
                cm.ExecuteNonQuery();
            }
        }

        #endregion

        /// <summary>
        /// Forces the object to new and dirty, so the next save through the parent goes to
        /// Child_Insert and creates a new link row with new output id and timestamp.
        /// </summary>
        public void MakeNew()
        {
            this.MarkNew();
        }

        #endregion
    }
}
