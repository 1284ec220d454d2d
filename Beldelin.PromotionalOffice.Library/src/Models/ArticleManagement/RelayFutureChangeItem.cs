/*
 * Models one scheduled change to a relay as a CSLA child object: the relay it belongs to, the
 * target it applies to, an activation date, a price, a currency, a quantity and flags. An instance
 * is created either by NewObject, which sets today's dates and an Article target, or from a
 * SafeDataReader row read in FetchObject. The Devart SQL Server overrides fill command parameters
 * for insert, update and delete, and read output values back afterwards. The private timestamp is
 * loaded on fetch, sent with each update, and replaced by the value the database returns after
 * every insert or update, so each save depends on the previous one's result.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement.Queries;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class RelayFutureChangeItem : POChildBase<RelayFutureChangeItem>
    {
        #region Properties for WPF

        /// <summary>
        /// Zero means the item has no relay, and the DeletedRelay setter checks for this.
        /// </summary>
        private static readonly PropertyInfo<long> RelayIdProperty = RegisterProperty<long>(p => p.RelayId);
        public long RelayId
        {
            get { return GetProperty(RelayIdProperty); }
            internal set { SetProperty(RelayIdProperty, value); }
        }

        private static readonly PropertyInfo<long> TargetIdProperty = RegisterProperty<long>(p => p.TargetId);
        public long TargetId
        {
            get { return GetProperty(TargetIdProperty); }
            internal set { SetProperty(TargetIdProperty, value); }
        }

        /// <summary>
        /// Stored in the database as an int through the PrimaryReferenceTypeId column and
        /// parameter, so the enum's numeric values must match the stored ids.
        /// </summary>
        private static readonly PropertyInfo<PromotionalOffice.Common.PrimaryReferenceType> TargetTypeProperty = RegisterProperty<PrimaryReferenceType>(p => p.TargetType);
        public PrimaryReferenceType TargetType
        {
            get { return GetProperty(TargetTypeProperty); }
            internal set { SetProperty(TargetTypeProperty, value); }
        }

        /// <summary>
        /// CSLA-managed backing value for DateInsert. NewObject sets it to today, and FetchObject
        /// reads it from the DateInsert column, but neither the insert nor the update command sends
        /// it.
        /// </summary>
        private static readonly PropertyInfo<SmartDate> DateInsertInternalProperty = RegisterProperty<SmartDate>(p => p.DateInsertInternal);
        public SmartDate DateInsertInternal
        {
            get { return GetProperty(DateInsertInternalProperty); }
            set { SetProperty(DateInsertInternalProperty, value); }
        }

        /// <summary>
        /// Backing value for DateActivate. Its DBValue, not the wrapped date, is what the insert
        /// and update commands send.
        /// </summary>
        private static readonly PropertyInfo<PODate> DateActivateInternalProperty = RegisterProperty<PODate>(p => p.DateActivateInternal);
        public PODate DateActivateInternal
        {
            get
            {
                return GetProperty(DateActivateInternalProperty);
            }
            set
            {
                SetProperty(DateActivateInternalProperty, value);
            }
        }

        private static readonly PropertyInfo<bool> DeletedRelayProperty = RegisterProperty<bool>(p => p.DeletedRelay);
        public bool DeletedRelay
        {
            get
            {
                return GetProperty(DeletedRelayProperty);
            }
            internal set
            {
                // While RelayId is 0, any assignment is ignored and the flag keeps its current
                // value. This is why FetchObject assigns RelayId before DeletedRelay: a row with
                // RelayId 0 and IsDeleted true loads with DeletedRelay still false.
                if (RelayId == 0) return;
                SetProperty(DeletedRelayProperty, value);
            }
        }

        private static readonly PropertyInfo<decimal> PriceProperty = RegisterProperty<decimal>(p => p.Price);
        public decimal Price
        {
            get { return GetProperty(PriceProperty); }
            internal set { SetProperty(PriceProperty, value); }
        }

        private static readonly PropertyInfo<long> DBCurrencyIdProperty = RegisterProperty<long>(p => p.DBCurrencyId);
        public long DBCurrencyId
        {
            get { return GetProperty(DBCurrencyIdProperty); }
            internal set { SetProperty(DBCurrencyIdProperty, value); }
        }

        private static readonly PropertyInfo<long> QuantityProperty = RegisterProperty<long>(p => p.Quantity);
        public long Quantity
        {
            get { return GetProperty(QuantityProperty); }
            internal set { SetProperty(QuantityProperty, value); }
        }

        /// <summary>
        /// Persisted through the AllRoundPrice column and parameter, not a column of its own name.
        /// </summary>
        private static readonly PropertyInfo<bool> IsCompletePriceProperty = RegisterProperty<bool>(p => p.IsCompletePrice);
        public bool IsCompletePrice
        {
            get
            {
                return GetProperty(IsCompletePriceProperty);
            }
            internal set
            {
                SetProperty(IsCompletePriceProperty, value);
            }
        }

        private static readonly PropertyInfo<bool> IsSellingRelayProperty = RegisterProperty<bool>(p => p.IsSellingRelay);
        public bool IsSellingRelay
        {
            get
            {
                return GetProperty(IsSellingRelayProperty);
            }
            internal set
            {
                SetProperty(IsSellingRelayProperty, value);
            }
        }


        #endregion
        #region Properties

        /// <summary>
        /// Row-version bytes from the TIMESTAMP column. A new object holds null until PostInsert
        /// stores the value returned by the insert.
        /// </summary>
        private byte[] timestamp;

        public DateTime DateInsert
        {
            get { return DateInsertInternal.Date; }
            internal set { DateInsertInternal = new SmartDate(value); }
        }

        public DateTime DateActivate
        {
            // Applies .Date to the wrapped value, so callers get the activation day without a time
            // of day. DateInsert, by contrast, returns the SmartDate value as stored.
            get { return DateActivateInternal.Date.Date; }
            internal set { DateActivateInternal = new PODate(value); }
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Builds a new unsaved item locally with default values. Callers such as
        /// RelayFutureChangeList replace the target afterwards.
        /// </summary>
        [RunLocal]
        public static RelayFutureChangeItem NewObject()
        {
            var newObj = new RelayFutureChangeItem();
            newObj.CreateUniqueId();

            newObj.DateActivateInternal = new PODate(DateTime.Today);
            newObj.DateInsertInternal = new SmartDate(DateTime.Today);
            // Article is only the default. RelayFutureChangeList.AddNewCore changes it to
            // LinkArticleColorSize right after this call.
            newObj.TargetType = PrimaryReferenceType.Article;
            return newObj;
        }

        /// <summary>
        /// Wraps the protected reader constructor, so code outside the assembly cannot load items
        /// straight from a reader.
        /// </summary>
        internal static RelayFutureChangeItem GetObject(SafeDataReader dr)
        {
            return new RelayFutureChangeItem(dr);
        }

        #endregion

        #region Constructors

        protected RelayFutureChangeItem() { }

        protected RelayFutureChangeItem(SafeDataReader dr) : base(dr) { }

        #endregion

        protected override void FetchObject(SafeDataReader dr)
        {
            // BypassPropertyChecks lets these assignments go through without CSLA's per-property
            // checks while a row is loaded. Assignment order still matters because of the RelayId
            // guard in DeletedRelay.
            using (BypassPropertyChecks)
            {
                // The row's own key becomes PrimaryId, which the update and delete commands use to
                // identify the record.
                PrimaryId = dr.GetInt64(RelayFutureChangeColumns.RelayFutureChangeId.ToString());
                RelayId = dr.GetInt64(RelayFutureChangeColumns.RelayId.ToString());
                TargetId = dr.GetInt64(RelayFutureChangeColumns.TargetId.ToString());
                TargetType = (PrimaryReferenceType)dr.GetInt32(RelayFutureChangeColumns.PrimaryReferenceTypeId.ToString());
                DateInsertInternal = dr.GetSmartDate(RelayFutureChangeColumns.DateInsert.ToString());
                DateActivateInternal = dr.GetPODate(RelayFutureChangeColumns.DateActivate.ToString());
                DeletedRelay = dr.GetBoolean(RelayFutureChangeColumns.IsDeleted.ToString());
                Price = dr.GetDecimal(RelayFutureChangeColumns.Price.ToString());
                // Read by a literal column name rather than a RelayFutureChangeColumns member.
                DBCurrencyId = dr.GetInt64("CurrencyId");
                // The column is read as a 32-bit integer and widened into the long property.
                Quantity = dr.GetInt32(RelayFutureChangeColumns.Quantity.ToString());
                IsSellingRelay = dr.GetBoolean(RelayFutureChangeColumns.IsSellingRelay.ToString());
                IsCompletePrice = dr.GetBoolean(RelayFutureChangeColumns.AllRoundPrice.ToString());
                timestamp = (byte[])dr[RelayFutureChangeColumns.TIMESTAMP.ToString()];
            }
        }

        #region SQLServer (devart)

        /// <summary>
        /// Fills the insert command with every persisted field, including the target, and declares
        /// two outputs that PostInsert reads back.
        /// </summary>
        protected override void PrepareInsert<P>(Devart.Data.SqlServer.SqlCommand cm, P parent)
        {
            SQLRelayFutureChange.CreateNew.PrepareSqlCommand(cm);

            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_RelayFutureChange_InsertParameter.RelayId), RelayId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_RelayFutureChange_InsertParameter.DateActivate), DateActivateInternal.DBValue);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_RelayFutureChange_InsertParameter.IsDeleted), DeletedRelay);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_RelayFutureChange_InsertParameter.TargetId), TargetId);
            // The enum is cast to int to match the PrimaryReferenceTypeId column.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_RelayFutureChange_InsertParameter.PrimaryReferenceTypeId), (int)TargetType);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_RelayFutureChange_InsertParameter.DBCurrencyId), DBCurrencyId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_RelayFutureChange_InsertParameter.IsSellingRelay), IsSellingRelay);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_RelayFutureChange_InsertParameter.Price), Price);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_RelayFutureChange_InsertParameter.Quantity), Quantity);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_RelayFutureChange_InsertParameter.AllRoundPrice), IsCompletePrice);
            // Declared as output so the database-assigned id comes back. PostInsert reads it by
            // the same parameter name.
            var param = cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_RelayFutureChange_InsertParameter.NewRelayFutureChangeId), PrimaryId);
            param.Direction = ParameterDirection.Output;

            // Typed as Timestamp so the returned row version can be cast to a byte array in
            // PostInsert.
            param = cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_RelayFutureChange_InsertParameter.NewTimestamp), timestamp);
            param.Direction = ParameterDirection.Output;
            param.SqlType = Devart.Data.SqlServer.SqlType.Timestamp;
        }

        protected override void PostInsert<P>(Devart.Data.SqlServer.SqlConnection con, Devart.Data.SqlServer.SqlCommand cm, P parent)
        {
            // The cast to long requires the procedure to return a bigint id. Without this step,
            // PrimaryId would not match the saved row, and later updates or deletes would target
            // the wrong id.
            PrimaryId = (long)cm.Parameters[SQLParams.CreateParamString(CSLA_RelayFutureChange_InsertParameter.NewRelayFutureChangeId)].Value;
            timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_RelayFutureChange_InsertParameter.NewTimestamp)].Value;
        }

        /// <summary>
        /// Unlike the insert, this sends neither TargetId nor PrimaryReferenceTypeId, so changing
        /// the target after the first save is not written by this command.
        /// </summary>
        protected override void PrepareUpdate<P>(Devart.Data.SqlServer.SqlCommand cm, P parent)
        {
            SQLRelayFutureChange.Update.PrepareSqlCommand(cm);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_RelayFutureChange_UpdateParameter.RelayFutureChangeId), PrimaryId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_RelayFutureChange_UpdateParameter.DateActivate), DateActivateInternal.DBValue);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_RelayFutureChange_UpdateParameter.IsDeleted), DeletedRelay);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_RelayFutureChange_UpdateParameter.RelayId), RelayId);
            // The row version from the last fetch or save is passed as input, and the new version
            // comes back through the separate NewTimestamp output below.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_RelayFutureChange_UpdateParameter.Timestamp), timestamp);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_RelayFutureChange_UpdateParameter.DBCurrencyId), DBCurrencyId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_RelayFutureChange_UpdateParameter.IsSellingRelay), IsSellingRelay);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_RelayFutureChange_UpdateParameter.Price), Price);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_RelayFutureChange_UpdateParameter.Quantity), Quantity);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_RelayFutureChange_UpdateParameter.AllRoundPrice), IsCompletePrice);
            var param = cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_RelayFutureChange_UpdateParameter.NewTimestamp), timestamp);
            param.Direction = ParameterDirection.Output;
            param.SqlType = Devart.Data.SqlServer.SqlType.Timestamp;
        }

        protected override void PostUpdate<P>(Devart.Data.SqlServer.SqlCommand cm, P parent)
        {
            // Refreshing the timestamp here means the next update sends the row version the
            // database just produced, not the stale one from before this save.
            timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_RelayFutureChange_UpdateParameter.NewTimestamp)].Value;
        }

        protected override void PrepareDelete(Devart.Data.SqlServer.SqlCommand cm, GetByIdCriteria criteria)
        {
            SQLRelayFutureChange.Delete.PrepareSqlCommand(cm);

            // The parameter name is built from the column enum, and the id comes from the
            // criteria, not from this instance's PrimaryId.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(RelayFutureChangeColumns.RelayFutureChangeId), criteria.PrimaryId);
        }

        #endregion

    }
}
