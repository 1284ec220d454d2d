/*
 * Represents one link between an indent position and an order position, carrying the ordered,
 * delivered and originally ordered quantities. FetchObject loads a row from a data reader. Inserts
 * use the command from SQLLinkIndentPositionOrderPosition.CreateNew, whose output parameters
 * return the new key and row timestamp to PostInsert. After the save, UpdateChildren refreshes the
 * owning indent's states whenever IndentId is nonzero.
 */
using System;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;
using Csla;
using Beldelin.PromotionalOffice.Library.Models.OrderManagement.Queries;
using Devart.Data.SqlServer;
using System.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
namespace Beldelin.PromotionalOffice.Library.Models.OrderManagement
{
    [Serializable]
    public class LinkIndentPositionOrderPositionItem : POChildBase<LinkIndentPositionOrderPositionItem>
    {
        public long IndentPositionId
        {
            get { return GetProperty(IndentPositionIdProperty); }
            set { SetProperty(IndentPositionIdProperty, value); }
        }
        public long OrderPositionId
        {
            get { return GetProperty(OrderPositionIdProperty); }
            set { SetProperty(OrderPositionIdProperty, value); }
        }
        public Quantity OrderedAmount
        {
            get { return GetProperty(OrderedAmountProperty); }
            set { SetProperty(OrderedAmountProperty, value); }
        }
        public Quantity DeliveredAmount
        {
            get { return GetProperty(DeliveredAmountProperty); }
            set { SetProperty(DeliveredAmountProperty, value); }
        }
        public Quantity OriginalOrderedQuantity
        {
            get { return GetProperty(OriginalOrderedQuantityProperty); }
            set { SetProperty(OriginalOrderedQuantityProperty, value); }
        }
        /// <summary>
        /// Internal, so only library code can set it; UpdateChildren reads it to decide which
        /// indent to refresh.
        /// </summary>
        internal long IndentId
        {
            get { return GetProperty(IndentIdProperty); }
            set { SetProperty(IndentIdProperty, value); }
        }
        /// <summary>
        /// Read-only and set only by FetchObject from the OrderCanceled column, so new items report
        /// false.
        /// </summary>
        public bool OrdereCanceled
        {
            get { return orderCanceled; }
        }

        /// <summary>
        /// Null for a cancelled order; otherwise ordered minus delivered, using Quantity's
        /// subtraction operator. For example, ordered 10 and delivered 4 gives 6.
        /// </summary>
        public Quantity QuantityLeft
        {
            get
            {
                if (this.orderCanceled)
                    return null;
                else
                    return this.OrderedAmount - this.DeliveredAmount;
            }
        }

        #region PropertyDefinitions
        /// <summary>
        /// These registered property infos back GetProperty and SetProperty, so CSLA tracks the
        /// values of the public quantity and id properties.
        /// </summary>
        private static readonly PropertyInfo<long> IndentPositionIdProperty = RegisterProperty<long>(p => p.IndentPositionId);
        private static readonly PropertyInfo<long> OrderPositionIdProperty = RegisterProperty<long>(p => p.OrderPositionId);
        private static readonly PropertyInfo<Quantity> OrderedAmountProperty = RegisterProperty<Quantity>(p => p.OrderedAmount);
        private static readonly PropertyInfo<Quantity> DeliveredAmountProperty = RegisterProperty<Quantity>(p => p.DeliveredAmount);
        private static readonly PropertyInfo<Quantity> OriginalOrderedQuantityProperty = RegisterProperty<Quantity>(p => p.OriginalOrderedQuantity);
        private static readonly PropertyInfo<long> IndentIdProperty = RegisterProperty<long>(p => p.IndentId);
        #endregion

        /// <summary>
        /// Kept outside the registered properties and written only while loading or inserting, not
        /// through SetProperty.
        /// </summary>
        private bool orderCanceled;
        /// <summary>
        /// Eight bytes, the size of a SQL Server rowversion. It is sent as an output parameter on
        /// insert and replaced by the value the server returns.
        /// </summary>
        private byte[] timestamp = new byte[8];

        #region Constructors
        /// <summary>
        /// The parameterless constructor creates the item as a child. The reader overloads pass the
        /// row on to the base class.
        /// </summary>
        protected LinkIndentPositionOrderPositionItem()
            : base(true)
        { }
        protected LinkIndentPositionOrderPositionItem(bool asChild)
            : base(asChild)
        { }
        protected LinkIndentPositionOrderPositionItem(Csla.Data.SafeDataReader dr)
            : base(dr, true)
        { }
        protected LinkIndentPositionOrderPositionItem(Csla.Data.SafeDataReader dr, bool asChild)
            : base(dr, asChild)
        { }
        #endregion

        #region DatabaseIntegration
        /// <summary>
        /// BypassPropertyChecks lets the loaded values be assigned without running authorization or
        /// business rules. Every named column, including TIMESTAMP, must be present in the reader.
        /// </summary>
        protected override void FetchObject(SafeDataReader dr)
        {
            using (this.BypassPropertyChecks)
            {
                this.PrimaryId = dr.GetInt64("LinkIndentPositionOrderPositionId");
                this.IndentPositionId = dr.GetInt64("IndentPositionId");
                this.OrderPositionId = dr.GetInt64("OrderPositionId");
                // Each quantity is built by the converter from the reader using the column name.
                this.OrderedAmount = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "OrderedAmount");
                this.DeliveredAmount = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "DeliveredAmount");
                this.OriginalOrderedQuantity = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "OriginalOrderedQuantity");
                this.orderCanceled = dr.GetBoolean("OrderCanceled");
                this.timestamp = (byte[])dr["TIMESTAMP"];
            }
        }
        /// <summary>
        /// Adds the input values first, then two output parameters for the new id and the
        /// timestamp. PostInsert reads those two back by the same names, so the names must match in
        /// both methods.
        /// </summary>
        protected override void PrepareInsert<P>(SqlCommand cm, P parent)
        {
            SQLLinkIndentPositionOrderPosition.CreateNew.PrepareSqlCommand(cm);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_LinkIndentPositionOrderPosition_InsertParameter.IndentPositionId), this.IndentPositionId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_LinkIndentPositionOrderPosition_InsertParameter.OrderPositionId), this.OrderPositionId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_LinkIndentPositionOrderPosition_InsertParameter.OrderedAmount), this.OrderedAmount);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_LinkIndentPositionOrderPosition_InsertParameter.DeliveredAmount), this.DeliveredAmount);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_LinkIndentPositionOrderPosition_InsertParameter.OriginalOrderedQuantity), this.OriginalOrderedQuantity);
            SqlParameter result;
            result = cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_LinkIndentPositionOrderPosition_InsertParameter.LinkIndentPositionOrderPositionId), this.PrimaryId);
            result.Direction = ParameterDirection.Output;
            result = cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_LinkIndentPositionOrderPosition_InsertParameter.Timestamp), this.timestamp);
            result.Direction = ParameterDirection.Output;
            // Typed as Timestamp so the server's row version comes back as bytes that PostInsert
            // can cast to byte[].
            result.SqlType = SqlType.Timestamp;
        }
        /// <summary>
        /// Runs after the insert command; copies the generated key and row version from the output
        /// parameters into the item.
        /// </summary>
        protected override void PostInsert<P>(SqlConnection con, SqlCommand cm, P parent)
        {
            this.PrimaryId = (long)cm.Parameters[SQLParams.CreateParamString(TableEnums.CSLA_LinkIndentPositionOrderPosition_InsertParameter.LinkIndentPositionOrderPositionId)].Value;
            this.timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(TableEnums.CSLA_LinkIndentPositionOrderPosition_InsertParameter.Timestamp)].Value;
        }
        /// <summary>
        /// Runs after the item itself is saved, so the indent refresh sees the new or changed link.
        /// </summary>
        protected override void UpdateChildren<P>(SqlConnection cn, P parent)
        {
            if (this.IndentId != 0) //when saved on new order, the indent field is 0
                Indent.RefreshAllStatesFromIndent(this.IndentId);
        }
        #endregion

        #region Factory
        /// <summary>
        /// Creates a new IndentPositionOrderPositionItem
        /// </summary>
        [RunLocal]
        public static LinkIndentPositionOrderPositionItem NewObject()
        {
            // Created as a child, and CreateUniqueId gives it its id before it is returned.
            LinkIndentPositionOrderPositionItem item = new LinkIndentPositionOrderPositionItem(true);
            item.CreateUniqueId();
            return item;
        }
        /// <summary>
        /// Wraps the current reader row; the caller must already have advanced the reader with
        /// Read.
        /// </summary>
        internal static LinkIndentPositionOrderPositionItem GetObject(SafeDataReader dr)
        {
            return new LinkIndentPositionOrderPositionItem(dr);
        }
        /// <summary>
        /// Sets the ordered and original quantities to the same value; DeliveredAmount is left as
        /// it is.
        /// </summary>
        internal void SetAllQuantities(Quantity quantity)
        {
            this.OrderedAmount = quantity;
            this.OriginalOrderedQuantity = quantity;
        }
        #endregion
    }
}
