/*
 * Holds one minimum stock quantity for one storage location of an article colour/size combination,
 * as an editable CSLA child object. A row is read from a data reader into managed properties plus
 * a row timestamp. Insert, Update and the delete preparation each build a stored-procedure command
 * through the SQLArticleMinimumAmount helpers. The timestamp is sent with update and delete and
 * replaced from output parameters after insert and update. Insert and Update take the owning
 * ArticleColorSize and write its LinkArticleColorSizeId, so ArticleMinimumAmountList must call
 * them during its Child_Update.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using System.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.DialogModels.StorageLocationSelection;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    /// <summary>
    /// Reading goes through GetObject with a positioned reader; writing goes through Insert or
    /// Update called by ArticleMinimumAmountList, each of which does nothing unless the object is
    /// dirty.
    /// </summary>
    [Serializable]
    public class ArticleMinimumAmount : POChildBase<ArticleMinimumAmount>
    {
        #region Fields

        /// <summary>
        /// Row version bytes: filled by FetchObject, sent as input by PrepareUpdate and
        /// PrepareDelete, and overwritten by PostInsert and PostUpdate. It is a plain field, so
        /// changing it never marks the object dirty.
        /// </summary>
        private byte[] timestamp;
        /// <summary>
        /// Cache for StorageLocationName; null means the storage location list has not been asked
        /// yet.
        /// </summary>
        private string storageLocationName;

        #endregion

        #region Properties

        /// <summary>
        /// Kept as Int64, but FetchObject reads it with GetInt32 and the name lookup narrows it to
        /// int.
        /// </summary>
        private static readonly PropertyInfo<Int64> StorageLocationIdProperty = RegisterProperty<Int64>(p => p.StorageLocationId);
        //StorageLocation
        public Int64 StorageLocationId
        {
            get { return GetProperty(StorageLocationIdProperty); }
            set { SetProperty(StorageLocationIdProperty, value); }
        }

        private static readonly PropertyInfo<Int64> LinkArticleColorSizeIdProperty = RegisterProperty<Int64>(p => p.LinkArticleColorSizeId);
        public Int64 LinkArticleColorSizeId
        {
            get { return GetProperty(LinkArticleColorSizeIdProperty); }
            set { SetProperty(LinkArticleColorSizeIdProperty, value); }
        }

        #region Value

        /// <summary>
        /// Minimum stock quantity for this location; MinimumStockQuantity reads and writes the same
        /// property.
        /// </summary>
        private static readonly PropertyInfo<Beldelin.PromotionalOffice.Common.Quantity> ValueProperty = RegisterProperty<Beldelin.PromotionalOffice.Common.Quantity>(p => p.Value);
        public Beldelin.PromotionalOffice.Common.Quantity Value
        {
            get { return GetProperty(ValueProperty); }
            set { SetProperty(ValueProperty, value); }
        }
        #endregion
        public string StorageLocationName
        {
            get
            {
                // The lookup runs at most once per object: a location missing from the list caches
                // an empty string, so a later read returns "" without asking again.
                if (this.storageLocationName == null)
                {
                    // StorageLocationSelectionList.GetList() is called on each first read, and the
                    // Int64 id is cast to int for GetItem.
                    StorageLocationSelectionItem item = Beldelin.PromotionalOffice.Library.DialogModels.StorageLocationSelection.StorageLocationSelectionList.GetList().GetItem((int)this.StorageLocationId);
                    if (item != null)
                    {
                        this.storageLocationName = item.StorageLocationName;
                    }
                    else
                    {
                        this.storageLocationName = string.Empty;
                    }
                }
                return this.storageLocationName;
            }
            // Setting the name fills the cache directly; FillWithEmptyLocations uses this, so the
            // list lookup is then skipped.
            set { this.storageLocationName = value; }
        }

        /// <summary>
        /// Alias for Value; setting it goes through SetProperty on ValueProperty, so it marks the
        /// object dirty like setting Value.
        /// </summary>
        public Quantity MinimumStockQuantity
        {
            get { return this.Value; }
            set { this.Value = value; }
        }

        #endregion

        #region Factory Methods

        [RunLocal]
        public static ArticleMinimumAmount NewObject()
        {
            ArticleMinimumAmount item = new ArticleMinimumAmount();
            item.CreateUniqueId();
            return item;
        }

        internal static ArticleMinimumAmount GetObject(SafeDataReader dr)
        {
            return new ArticleMinimumAmount(dr);
        }

        protected ArticleMinimumAmount() { }

        protected ArticleMinimumAmount(SafeDataReader dr) : base(dr) { }

        #endregion


        protected override void FetchObject(SafeDataReader dr)
        {
            // BypassPropertyChecks lets the loaded values be stored without running the property
            // checks of SetProperty.
            using (this.BypassPropertyChecks)
            {
                this.PrimaryId = dr.GetInt64((ArticleMinimumAmountColumns.ArticleMinimumAmountId).ToString());
                // The column is read as a 32-bit integer and widened into the Int64 property.
                this.StorageLocationId = dr.GetInt32((ArticleMinimumAmountColumns.StorageLocationId).ToString());
                this.LinkArticleColorSizeId = dr.GetInt64((ArticleMinimumAmountColumns.LinkArticleColorSizeId).ToString());
                // QuantitySqlConverter builds the Quantity from the reader using the "Quantity"
                // name; FillCommand uses the same name when writing.
                this.Value = QuantitySqlConverter.CreateQuantityFromDataReader(dr, "Quantity");
                this.timestamp = (byte[])dr[(ArticleMinimumAmountColumns.TIMESTAMP).ToString()];
            }
        }

        /// <summary>
        /// Skips clean objects; MarkOld afterwards makes the object count as existing, so the next
        /// save takes the Update path.
        /// </summary>
        internal void Insert(SqlConnection cn, ArticleColorSize parent)
        {
            if (!this.IsDirty) return;
            ExecuteInsert(cn, parent);
            MarkOld();
        }

        /// <summary>
        /// Prepare, execute and post must run in this order inside the using block, because
        /// PostInsert reads output parameters from the command before it is disposed.
        /// </summary>
        internal void ExecuteInsert(SqlConnection cn, ArticleColorSize parent)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                PrepareInsert(cm, parent);
                cm.ExecuteNonQuery();
                PostInsert(cm, parent);
            }
        }

        protected void PrepareInsert(SqlCommand cm, ArticleColorSize parent)
        {
            SQLArticleMinimumAmount.CreateNew.PrepareSqlCommand(cm);

            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ArticleMinimumAmount_InsertParameter.StorageLocationId), this.StorageLocationId);
            // The parent's LinkArticleColorSizeId is written rather than this object's own
            // property, so a new row always points at the colour/size being saved.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ArticleMinimumAmount_InsertParameter.LinkArticleColorSizeId), parent.LinkArticleColorSizeId);
            QuantitySqlConverter.FillCommand(cm, "Quantity", this.Value);

            // Output parameter for the new key; PrimaryId is only its starting value, and
            // PostInsert replaces PrimaryId with what the database returns.
            SqlParameter parameter = cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ArticleMinimumAmount_InsertParameter.NewArticleMinimumAmountId), this.PrimaryId);
            parameter.Direction = ParameterDirection.Output;
            parameter = cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ArticleMinimumAmount_InsertParameter.NewTIMESTAMP), this.timestamp);
            parameter.Direction = ParameterDirection.Output;
            // Marked as Timestamp so the returned row version comes back as bytes that PostInsert
            // can cast to byte[].
            parameter.SqlType = SqlType.Timestamp;
        }

        protected void PostInsert(SqlCommand cm, ArticleColorSize parent)
        {
            // Both outputs are read back so later updates and deletes address the new row with its
            // current version.
            this.timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_ArticleMinimumAmount_InsertParameter.NewTIMESTAMP)].Value;
            this.PrimaryId = (Int64)cm.Parameters[SQLParams.CreateParamString(CSLA_ArticleMinimumAmount_InsertParameter.NewArticleMinimumAmountId)].Value;
        }

        /// <summary>
        /// Same pattern as Insert: nothing happens for a clean object, and MarkOld clears the dirty
        /// state after a successful write.
        /// </summary>
        internal void Update(SqlConnection cn, ArticleColorSize parent)
        {
            if (!this.IsDirty) return;
            ExecuteUpdate(cn, parent);
            MarkOld();
        }

        internal void ExecuteUpdate(SqlConnection cn, ArticleColorSize parent)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                PrepareUpdate(cm, parent);
                cm.ExecuteNonQuery();
                PostUpdate(cm, parent);
            }
        }

        protected void PrepareUpdate(SqlCommand cm, ArticleColorSize parent)
        {
            SQLArticleMinimumAmount.Update.PrepareSqlCommand(cm);

            // The row is identified by its key together with the timestamp read at fetch or last
            // save.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ArticleMinimumAmount_UpdateParameter.ArticleMinimumAmountId), this.PrimaryId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ArticleMinimumAmount_UpdateParameter.TIMESTAMP), this.timestamp);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ArticleMinimumAmount_UpdateParameter.StorageLocationId), this.StorageLocationId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ArticleMinimumAmount_UpdateParameter.LinkArticleColorSizeId), parent.LinkArticleColorSizeId);
            QuantitySqlConverter.FillCommand(cm, "Quantity", this.Value);

            // Separate output parameter for the row version produced by this update; PostUpdate
            // copies it into the field.
            SqlParameter parameter = cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ArticleMinimumAmount_UpdateParameter.NewTIMESTAMP), this.timestamp);
            parameter.Direction = ParameterDirection.Output;
            parameter.SqlType = SqlType.Timestamp;
        }

        protected void PostUpdate(SqlCommand cm, ArticleColorSize parent)
        {
            // Without this refresh a second save of the same object would send the old row
            // version.
            this.timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_ArticleMinimumAmount_UpdateParameter.NewTIMESTAMP)].Value;
        }

        /// <summary>
        /// The delete command gets only the key and the current timestamp; the colour/size parent
        /// plays no part here.
        /// </summary>
        protected override void PrepareDelete(SqlCommand cm, GetByIdCriteria criteria)
        {
            SQLArticleMinimumAmount.Delete.PrepareSqlCommand(cm);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ArticleMinimumAmount_deleteParameter.ArticleMinimumAmountId), this.PrimaryId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_ArticleMinimumAmount_deleteParameter.TIMESTAMP), this.timestamp);
        }
    }
}
