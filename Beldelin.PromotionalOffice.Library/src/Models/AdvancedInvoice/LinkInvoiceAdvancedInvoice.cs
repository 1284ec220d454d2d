/*
 * Represents one link between an invoice and an advanced invoice, holding how much of the advanced
 * invoice's selling price the invoice uses. FetchObject loads a link from a view row, while
 * PrepareInsert and PrepareUpdate build SQL on the save path, and each of these can also write a
 * turnover row. InvoiceIsStorno is shared state: it flips the sign of the used amount and its
 * maximum in their getters, which the amount rule and the tax share read, while the insert writes
 * the raw stored value. Outside code gets instances through NewObject or GetObject because both
 * constructors are protected.
 */
using Csla;
using Csla.Serialization;
using System;
using Beldelin.PromotionalOffice.Library.Helpers;
using System.Data;
using Devart.Data.SqlServer;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;
namespace Beldelin.PromotionalOffice.Library.Models.AdvancedInvoice
{
    [Serializable]
    public partial class LinkInvoiceAdvancedInvoice : POChildBase<LinkInvoiceAdvancedInvoice>
    {

        #region Properties

        /// <summary>
        /// Properties with internal setters are filled by FetchObject or by code in this assembly;
        /// only UsedSellingPrice and SaleTaxIsActiv can be set from outside it.
        /// </summary>
        private static readonly PropertyInfo<long> InvoiceIdProperty = RegisterProperty<long>(p => p.InvoiceId);
        public Int64 InvoiceId
        {
            get { return GetProperty(InvoiceIdProperty); }
            internal set { SetProperty(InvoiceIdProperty, value); }
        }

        private static readonly PropertyInfo<long> IndentIdProperty = RegisterProperty<long>(p => p.IndentId);
        public Int64 IndentId
        {
            get { return GetProperty(IndentIdProperty); }
            internal set { SetProperty(IndentIdProperty, value); }
        }
        private static readonly PropertyInfo<long> AdvancedInvoiceIdProperty = RegisterProperty<long>(p => p.AdvancedInvoiceId);
        public Int64 AdvancedInvoiceId
        {
            get { return GetProperty(AdvancedInvoiceIdProperty); }
            internal set { SetProperty(AdvancedInvoiceIdProperty, value); }
        }

        private static readonly PropertyInfo<decimal> AdvancedInvoiceSellingPriceProperty = RegisterProperty<decimal>(p => p.AdvancedInvoiceSellingPrice);
        public decimal AdvancedInvoiceSellingPrice
        {
            get { return GetProperty(AdvancedInvoiceSellingPriceProperty); }
            internal set { SetProperty(AdvancedInvoiceSellingPriceProperty, value); }
        }

        private static readonly PropertyInfo<decimal> AdvancedInvoiceSaleTaxPercentProperty = RegisterProperty<decimal>(p => p.AdvancedInvoiceSaleTaxPercent);
        public decimal AdvancedInvoiceSaleTaxPercent
        {
            get { return GetProperty(AdvancedInvoiceSaleTaxPercentProperty); }
            internal set { SetProperty(AdvancedInvoiceSaleTaxPercentProperty, value); }
        }


        /// <summary>
        /// The value is stored as entered, and the getter negates it when InvoiceIsStorno is true,
        /// so a stored 50 reads as -50. Code that needs the stored sign, such as PrepareInsert,
        /// uses ReadProperty instead.
        /// </summary>
        private static readonly PropertyInfo<decimal> UsedSellingPriceProperty = RegisterProperty<decimal>(p => p.UsedSellingPrice);
        public decimal UsedSellingPrice
        {
            get 
            {
                if(InvoiceIsStorno)
                    return -GetProperty(UsedSellingPriceProperty);
                return GetProperty(UsedSellingPriceProperty);
            }
            // Setting this runs CheckAmountRule, which AddCustomRules attaches to this property.
            set { SetProperty(UsedSellingPriceProperty, value); }
        }
        /// <summary>
        /// This is the upper bound for UsedSellingPrice, negated in its getter the same way for
        /// storno invoices. FetchObject loads it from the UsedSellingPrice column, so after a fetch
        /// both hold the same stored number.
        /// </summary>
        private static readonly PropertyInfo<decimal> UsedSellingPriceMaximumProperty = RegisterProperty<decimal>(p => p.UsedSellingPriceMaximum);

        public decimal UsedSellingPriceMaximum
        {
            get 
            {
                if (InvoiceIsStorno)
                    return -GetProperty(UsedSellingPriceMaximumProperty);
                return GetProperty(UsedSellingPriceMaximumProperty); 
            }
            internal set { SetProperty(UsedSellingPriceMaximumProperty, value); }
        }

        /// <summary>
        /// Only stored and written back, but it also opens the storno branch of PrepareUpdate.
        /// </summary>
        private static readonly PropertyInfo<bool> AdvancedInvoiceIsStornoProperty = RegisterProperty<bool>(p => p.AdvancedInvoiceIsStorno);
        public bool AdvancedInvoiceIsStorno
        {
            get { return GetProperty(AdvancedInvoiceIsStornoProperty); }
            internal set { SetProperty(AdvancedInvoiceIsStornoProperty, value); }
        }
        /// <summary>
        /// Drives the sign flip in the UsedSellingPrice and UsedSellingPriceMaximum getters and,
        /// together with AdvancedInvoiceIsStorno, decides whether PrepareUpdate writes anything.
        /// </summary>
        private static readonly PropertyInfo<bool> InvoiceIsStornoProperty = RegisterProperty<bool>(p => p.InvoiceIsStorno);
        public bool InvoiceIsStorno
        {
            get { return GetProperty(InvoiceIsStornoProperty); }
            internal set { SetProperty(InvoiceIsStornoProperty, value); }
        }

        private static readonly PropertyInfo<string> InvoiceNumberPrefixProperty = RegisterProperty<string>(p => p.InvoiceNumberPrefix);
        public string InvoiceNumberPrefix
        {
            get { return GetProperty(InvoiceNumberPrefixProperty); }
            internal set { SetProperty(InvoiceNumberPrefixProperty, value); }
        }
        private static readonly PropertyInfo<long> InvoiceNumberProperty = RegisterProperty<long>(p => p.InvoiceNumber);
        public Int64 InvoiceNumber
        {
            get { return GetProperty(InvoiceNumberProperty); }
            internal set { SetProperty(InvoiceNumberProperty, value); }
        }
        private static readonly PropertyInfo<string> InvoiceNumberSuffixProperty = RegisterProperty<string>(p => p.InvoiceNumberSuffix);
        public string InvoiceNumberSuffix
        {
            get { return GetProperty(InvoiceNumberSuffixProperty); }
            internal set { SetProperty(InvoiceNumberSuffixProperty, value); }
        }
        private static readonly PropertyInfo<string> AdvancedInvoiceNumberPrefixProperty = RegisterProperty<string>(p => p.AdvancedInvoiceNumberPrefix);
        public string AdvancedInvoiceNumberPrefix
        {
            get { return GetProperty(AdvancedInvoiceNumberPrefixProperty); }
            internal set { SetProperty(AdvancedInvoiceNumberPrefixProperty, value); }
        }
        private static readonly PropertyInfo<long> AdvancedInvoiceNumberProperty = RegisterProperty<long>(p => p.AdvancedInvoiceNumber);
        public Int64 AdvancedInvoiceNumber
        {
            get { return GetProperty(AdvancedInvoiceNumberProperty); }
            internal set { SetProperty(AdvancedInvoiceNumberProperty, value); }
        }
        private static readonly PropertyInfo<string> AdvancedInvoiceNumberSuffixProperty = RegisterProperty<string>(p => p.AdvancedInvoiceNumberSuffix);
        public string AdvancedInvoiceNumberSuffix
        {
            get { return GetProperty(AdvancedInvoiceNumberSuffixProperty); }
            internal set { SetProperty(AdvancedInvoiceNumberSuffixProperty, value); }
        }

        /// <summary>
        /// Derived in FetchObject by comparing invoice prices; it decides whether
        /// UsedSellingPriceMwStOnly yields any tax.
        /// </summary>
        private static readonly PropertyInfo<bool> SaleTaxIsActivProperty = RegisterProperty<bool>(p => p.SaleTaxIsActiv);
        public bool SaleTaxIsActiv
        {
            get { return GetProperty(SaleTaxIsActivProperty); }
            set { SetProperty(SaleTaxIsActivProperty, value); }
        }

        public string InvoiceNumberFull
        {
            // Concatenates prefix, number and suffix, and a null prefix or suffix adds nothing, so
            // prefix "R", number 1234 and a null suffix give "R1234".
            get { return InvoiceNumberPrefix + InvoiceNumber + InvoiceNumberSuffix; }
        }
        //-----------------------------------------------------------------------------------//

        public string AdvancedInvoiceNumberFull
        {
           // Built the same way as InvoiceNumberFull, but from the advanced invoice's own number
           // parts.
           get { return AdvancedInvoiceNumberPrefix + AdvancedInvoiceNumber + AdvancedInvoiceNumberSuffix; }
        }
        //-----------------------------------------------------------------------------------//

        public decimal UsedSellingPriceMwStOnly
        {
            get
            {
                // Without active sales tax the tax share is zero, whatever the rate.
                if (!SaleTaxIsActiv)
                    return 0;
                // Divides before multiplying: 200 used at 19 percent gives 200 / 100 * 19 = 38,
                // and on a storno invoice the getter supplies -200, so the result is -38.
                return UsedSellingPrice/(decimal)100 * AdvancedInvoiceSaleTaxPercent;
            }
        }
        //-----------------------------------------------------------------------------------//

        #endregion

        #region Catalog/Custom/DateTime
        protected override void AddCustomRules()
        {
 	        base.AddCustomRules();

            // Binds the amount check to UsedSellingPrice, so its error shows on that property and
            // the rule runs whenever that property changes.
            var rule = new CheckAmountRule(UsedSellingPriceProperty);
            BusinessRules.AddRule(rule);
        }
        #endregion

        #region Factory Methods


        /// <summary>
        /// Standard Factory Constructor
        /// </summary>
        protected LinkInvoiceAdvancedInvoice()
        { 
          
        }

        /// <summary>
        /// Constructor with data reader
        /// </summary>
        protected LinkInvoiceAdvancedInvoice(SafeDataReader dr)
            :base(dr)
        {
        }

        //-----------------------------------------------------------------------------------//
        protected override void FetchObject(SafeDataReader dr)
        {
            
            // BypassPropertyChecks lets the setters run without business rules or authorization
            // while the row is copied in, so CheckAmountRule does not fire column by column.
            using (BypassPropertyChecks)
            {
                //---------------------------------------------------------------------------//
                InvoiceId = dr.GetInt64(LinkInvoiceAdvancedInvoiceViewColumns.InvoiceId.ToString());
                AdvancedInvoiceId = dr.GetInt64(LinkInvoiceAdvancedInvoiceViewColumns.AdvancedInvoiceId.ToString());
                AdvancedInvoiceSellingPrice = dr.GetDecimal(LinkInvoiceAdvancedInvoiceViewColumns.AdvancedInvoiceSellingPrice.ToString());
                AdvancedInvoiceSaleTaxPercent = dr.GetDecimal(LinkInvoiceAdvancedInvoiceViewColumns.AdvancedInvoiceSaleTaxPercent.ToString());
                UsedSellingPrice = dr.GetDecimal(LinkInvoiceAdvancedInvoiceViewColumns.UsedSellingPrice.ToString());
                // Reads the same UsedSellingPrice column as the line above, so the maximum starts
                // equal to the loaded used amount and the rule passes on a fresh load.
                UsedSellingPriceMaximum = dr.GetDecimal(LinkInvoiceAdvancedInvoiceViewColumns.UsedSellingPrice.ToString());
                AdvancedInvoiceIsStorno = dr.GetBoolean(LinkInvoiceAdvancedInvoiceViewColumns.AdvancedInvoiceIsStorno.ToString());
                InvoiceIsStorno = dr.GetBoolean(LinkInvoiceAdvancedInvoiceViewColumns.InvoiceIsStorno.ToString());
                InvoiceNumberPrefix = dr.GetString(LinkInvoiceAdvancedInvoiceViewColumns.InvoiceNumberPrefix.ToString());
                InvoiceNumber = dr.GetInt64(LinkInvoiceAdvancedInvoiceViewColumns.InvoiceNumber.ToString());
                InvoiceNumberSuffix = dr.GetString(LinkInvoiceAdvancedInvoiceViewColumns.InvoiceNumberSuffix.ToString());
                AdvancedInvoiceNumberPrefix = dr.GetString(LinkInvoiceAdvancedInvoiceViewColumns.AdvancedInvoiceNumberPrefix.ToString());
                AdvancedInvoiceNumber = dr.GetInt64(LinkInvoiceAdvancedInvoiceViewColumns.AdvancedInvoiceNumber.ToString());
                AdvancedInvoiceNumberSuffix = dr.GetString(LinkInvoiceAdvancedInvoiceViewColumns.AdvancedInvoiceNumberSuffix.ToString());
                // Reader columns are looked up by the enum member's name, so each name has to
                // match a column of the view.
                IndentId = dr.GetInt64(LinkInvoiceAdvancedInvoiceViewColumns.IndentId.ToString());

                var invoiceSellingPrice = dr.GetDecimal(LinkInvoiceAdvancedInvoiceViewColumns.InvoiceSellingPrice.ToString());
                var invoiceSellingPriceWithTax = dr.GetDecimal(LinkInvoiceAdvancedInvoiceViewColumns.InvoiceSellingPriceWithTax.ToString());
                // Tax counts as active when the invoice's net and gross prices differ: 100 against
                // 119 sets true, and 100 against 100 sets false.
                SaleTaxIsActiv = (invoiceSellingPrice != invoiceSellingPriceWithTax);
                //---------------------------------------------------------------------------//
            }
        }
        //-----------------------------------------------------------------------------------//

        protected override void PrepareInsert<P>(Devart.Data.SqlServer.SqlCommand cm, P parent)
        {
            //-------------------------------------------------------------------------------//

            cm.CommandText = @"
INSERT INTO [LinkInvoiceAdvancedInvoice] 
    ([InvoiceId],[AdvancedInvoiceId],[AdvancedInvoiceSellingPrice],[AdvancedInvoiceSaleTaxPercent],[UsedSellingPrice],[AdvancedInvoiceIsStorno],[InvoiceIsStorno]) 
VALUES 
    (@InvoiceId,@AdvancedInvoiceId,@AdvancedInvoiceSellingPrice,@AdvancedInvoiceSaleTaxPercent,@UsedSellingPrice,@AdvancedInvoiceIsStorno,@InvoiceIsStorno)


/*
 * Umsatzdaten schreiben
 */
INSERT INTO [dbo].[TurnoverData] (
	[DateInsert],
	[TurnoverSourceTypeId],
	[TurnoverSourceId],
	[TurnoverSourceNumber],
	[BuyingPrice],
	[SellingPrice],
	[CustomerId],
    [AgentId]
) 
SELECT
	/* DateInsert - datetime */ [Invoice].[DateInsert],
	/* TurnoverSourceTypeId - int */ 41,
	/* TurnoverSourceId - bigint */ @AdvancedInvoiceId,
	/* TurnoverSourceNumber - varchar(256) */ [AdvancedInvoice].[InvoiceNumberPrefix]+[AdvancedInvoice].[InvoiceNumber]+[AdvancedInvoice].[InvoiceNumberSuffix],
	/* BuyingPrice - decimal(16, 4) */ 0,
	/* SellingPrice - decimal(16, 4) */ @UsedSellingPrice * -1,
	/* CustomerId - bigint */ [Invoice].[CustomerId],
	/* AgentId - bigint */ [Indent].[AgentId]
FROM 
    [Invoice], 
    [AdvancedInvoice] 
    LEFT OUTER JOIN [Indent] 
        ON [AdvancedInvoice].[IndentId] = [Indent].[IndentId]
WHERE [Invoice].[InvoiceId] = @InvoiceId AND [AdvancedInvoice].[AdvancedInvoiceId] = @AdvancedInvoiceId";
            // The SQL set above runs as one batch. It inserts the link row, then copies a turnover
            // row for the invoice and advanced invoice selected by the two ids: date and customer
            // come from the invoice, the number text from the advanced invoice, and the agent
            // through the left join to Indent, which leaves AgentId null when no indent matches.
            // The turnover selling price is the used amount times -1, so a stored 50 is written as
            // -50, and the buying price is fixed at 0.
            cm.CommandType = CommandType.Text;

            cm.Parameters.AddWithValue(SQLParams.CreateParamString(LinkInvoiceAdvancedInvoiceColumns.AdvancedInvoiceId), AdvancedInvoiceId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(LinkInvoiceAdvancedInvoiceColumns.AdvancedInvoiceIsStorno), AdvancedInvoiceIsStorno);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(LinkInvoiceAdvancedInvoiceColumns.AdvancedInvoiceSaleTaxPercent), AdvancedInvoiceSaleTaxPercent);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(LinkInvoiceAdvancedInvoiceColumns.AdvancedInvoiceSellingPrice), AdvancedInvoiceSellingPrice);
            // The invoice id comes from the parent's PrimaryId rather than the InvoiceId property,
            // so the link is written against the parent being saved.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(LinkInvoiceAdvancedInvoiceColumns.InvoiceId), parent.PrimaryId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(LinkInvoiceAdvancedInvoiceColumns.InvoiceIsStorno), InvoiceIsStorno);
            // ReadProperty passes the stored amount without the getter's storno negation, so the
            // value written matches what was entered.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(LinkInvoiceAdvancedInvoiceColumns.UsedSellingPrice), ReadProperty(UsedSellingPriceProperty));

      

        }
        //-----------------------------------------------------------------------------------//

        protected override void PrepareUpdate<P>(Devart.Data.SqlServer.SqlCommand cm, P parent)
        {
            // An update is prepared only when either storno flag is set; otherwise no command text
            // or parameters are added here. The SET clause touches only the two storno flags of an
            // existing link.
            if(InvoiceIsStorno || AdvancedInvoiceIsStorno)
            {
                cm.CommandText = @"
UPDATE [LinkInvoiceAdvancedInvoice] 
SET 
    [InvoiceIsStorno] = @InvoiceIsStorno, 
    [AdvancedInvoiceIsStorno] = @AdvancedInvoiceIsStorno 
WHERE 
    [InvoiceId] = @InvoiceId AND [AdvancedInvoiceId] = @AdvancedInvoiceId";
                // The turnover insert is appended only for an Invoice parent whose IsStorno is
                // true; it selects the parent invoice through @NewInvoiceId while matching the
                // existing link row through @InvoiceId.
                if (parent is Invoice){
                    var inv = parent as Invoice;
                    // Unlike PrepareInsert, this turnover row takes the stored UsedSellingPrice
                    // from the link table without negating it, and it takes the agent from the
                    // invoice instead of the indent.
                    if (inv.IsStorno)
                        cm.CommandText += @"
/*
 * Umsatzdaten schreiben
 */
INSERT INTO [dbo].[TurnoverData] (
	[DateInsert],
	[TurnoverSourceTypeId],
	[TurnoverSourceId],
	[TurnoverSourceNumber],
	[BuyingPrice],
	[SellingPrice],
	[CustomerId],
    [AgentId]
) 
SELECT 
	/* DateInsert - datetime */ [Invoice].[DateInsert],
	/* TurnoverSourceTypeId - int */ 41,
	/* TurnoverSourceId - bigint */ @AdvancedInvoiceId,
	/* TurnoverSourceNumber - varchar(256) */ [AdvancedInvoice].[InvoiceNumberPrefix]+[AdvancedInvoice].[InvoiceNumber]+[AdvancedInvoice].[InvoiceNumberSuffix],
	/* BuyingPrice - decimal(16, 4) */ 0,
	/* SellingPrice - decimal(16, 4) */ [LinkInvoiceAdvancedInvoice].[UsedSellingPrice],
	/* CustomerId - bigint */ [Invoice].[CustomerId],
	/* AgentId - bigint */ [Invoice].[AgentId]
FROM 
    [Invoice],
    [LinkInvoiceAdvancedInvoice] LEFT OUTER JOIN [AdvancedInvoice] ON [LinkInvoiceAdvancedInvoice].[AdvancedInvoiceId] = [AdvancedInvoice].[AdvancedInvoiceId]
WHERE 
    [Invoice].[InvoiceId] = @NewInvoiceId AND
    [LinkInvoiceAdvancedInvoice].[InvoiceId] = @InvoiceId AND [LinkInvoiceAdvancedInvoice].[AdvancedInvoiceId] = @AdvancedInvoiceId";
                }

                cm.CommandType = CommandType.Text;

                cm.Parameters.Add("AdvancedInvoiceId", SqlType.BigInt).Value = AdvancedInvoiceId;
                // InvoiceId here is the property value, the invoice the link row currently points
                // to, not the parent's id.
                cm.Parameters.Add("InvoiceId", SqlType.BigInt).Value = InvoiceId;
                cm.Parameters.Add("AdvancedInvoiceIsStorno", SqlType.Bit).Value = AdvancedInvoiceIsStorno;
                cm.Parameters.Add("InvoiceIsStorno", SqlType.Bit).Value = InvoiceIsStorno;
                // Set from the parent even when no turnover insert was appended, in which case the
                // parameter goes unused.
                cm.Parameters.Add("NewInvoiceId", SqlType.BigInt).Value = parent.PrimaryId;

            }
        }
        //-----------------------------------------------------------------------------------//

        internal static LinkInvoiceAdvancedInvoice NewObject()
        {
            // A new link starts with default property values, and callers fill it through the
            // public and internal setters.
            return new LinkInvoiceAdvancedInvoice();
        }
        //-----------------------------------------------------------------------------------//

        internal static LinkInvoiceAdvancedInvoice GetObject(SafeDataReader dr)
        {
            // Passes the open reader to the protected constructor, which forwards it to the base
            // class.
            return new LinkInvoiceAdvancedInvoice(dr);
        }
        //-----------------------------------------------------------------------------------//

        protected override object GetIdValue()
        {
            // Identifies the object by both ids, e.g. invoice 12 and advanced invoice 7 give "12 -
            // 7".
            return String.Format("{0} - {1}", InvoiceId, AdvancedInvoiceId);
        }
        //-----------------------------------------------------------------------------------//

        #endregion
    }
}
