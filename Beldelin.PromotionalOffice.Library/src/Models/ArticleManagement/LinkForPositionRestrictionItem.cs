using System;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using Csla;
using Csla.Data;
using Csla.Security;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.TableEnums;

using Devart.Data.SqlServer;


namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    /// <summary>
    /// LinkForPositionRestrictionItem (editable child object).<br/>
    /// This is a generated base class of <see cref="LinkForPositionRestrictionItem"/> business object.
    /// </summary>
    /// <remarks>
    /// This class is an item of <see cref="LinkForPositionRestrictionList"/> collection.
    /// </remarks>
    [Serializable]
    public class LinkForPositionRestrictionItem : POChildBase<LinkForPositionRestrictionItem>
    {
        #region Static Fields
        /// <summary>
        /// Registered ahead of the other properties so the field is initialised before any property
        /// that reads it; the public accessor sits further down with an internal setter, so only
        /// this assembly can re-parent a row.
        /// </summary>
        private static readonly PropertyInfo<long> LinkForBettermentRestrictionIdProperty = RegisterProperty<long>(p => p.LinkForBettermentRestrictionId);
        private static readonly PropertyInfo<long> LacsIdProperty = RegisterProperty<long>(p => p.LacsId);
        public long LacsId
        {
            get { return GetProperty(LacsIdProperty); }
            set { SetProperty(LacsIdProperty, value); }
        }

        private static readonly PropertyInfo<long> PositionIdProperty = RegisterProperty<long>(p => p.PositionId);
        public long PositionId
        {
            get { return GetProperty(PositionIdProperty); }
            set { SetProperty(PositionIdProperty, value); }
        }
        #endregion

        #region Extended Properties
        /// <summary>
        /// Stores the timestamp value of the db row to support optimistic concurrency.
        /// </summary>
        private byte[] timestamp;
        /// <summary>
        /// Filled from the reader on fetch, but on insert and update the parent's PrimaryId is
        /// written instead, so a value set here is not what gets saved.
        /// </summary>
        public long LinkForBettermentRestrictionId
        {
            get { return GetProperty(LinkForBettermentRestrictionIdProperty); }
            internal set { SetProperty(LinkForBettermentRestrictionIdProperty, value); }
        }
        #endregion

        #region Factory Methods
        /// <summary>
        /// Factory method. Creates a new <see cref="LinkForPositionRestrictionItem"/> object.
        /// </summary>
        /// <returns>A reference to the created <see cref="LinkForPositionRestrictionItem"/> object.</returns>
        [RunLocal]
        public static LinkForPositionRestrictionItem NewObject()
        {
            var item = new LinkForPositionRestrictionItem();
            // Gives the unsaved object an identity before it has a database key; PrimaryId is only
            // replaced by the generated key in PostInsert.
            item.CreateUniqueId();
            return item;
        }

        /// <summary>
        /// Factory method. Loads a <see cref="LinkForPositionRestrictionItem"/> object, based on given parameters.
        /// </summary>
        /// <param name="dr">The SafeDataReader to use.</param>
        /// <returns>A reference to the fetched <see cref="LinkForPositionRestrictionItem"/> object.</returns>
        internal static LinkForPositionRestrictionItem GetObject(SafeDataReader dr)
        {
            return new LinkForPositionRestrictionItem(dr);
        }
        #endregion

        #region Constructor
        protected LinkForPositionRestrictionItem()
        {
            // Prevent direct creation
        }
        protected LinkForPositionRestrictionItem(SafeDataReader dr)
            : base(dr)
        {
        } 
        #endregion
        #region CSLA .NET Object Factory Overrides
        /// <summary>
        /// Loads the <see cref="LinkForPositionRestrictionItem" /> object from the data reader.
        /// </summary>
        protected override void FetchObject(SafeDataReader dr)
        {
            // Property checks are bypassed so that loading database values does not run rules or
            // mark the object dirty.
            using (BypassPropertyChecks)
            {
                PrimaryId = dr.GetInt64(LinkForPositionRestrictionColumns.LinkForPositionRestrictionId.ToString());
                LinkForBettermentRestrictionId = dr.GetInt64(LinkForPositionRestrictionColumns.LinkForBettermentRestrictionId.ToString());
                LacsId = dr.GetInt64(LinkForPositionRestrictionColumns.LacsId.ToString());
                PositionId = dr.GetInt64(LinkForPositionRestrictionColumns.PositionId.ToString());
                // timestamp
                timestamp = (byte[])dr[LinkForPositionRestrictionColumns.TIMESTAMP.ToString()];
            }
        }
        #endregion
        #region Insert Methods
        /// <summary>
        /// Sets up the command object for inserting data for new object.
        /// </summary>
        /// <param name="cm">The command object instance to insert data.</param>
        /// <param name="parent">The parent of the current object instance.</param>
        protected override void PrepareInsert<P>(SqlCommand cm, P parent)
        {
            Queries.SQLLinkForPositionRestriction.CreateNew.PrepareSqlCommand(cm);
            // The foreign key always comes from the parent being saved, so a new item belongs to
            // whichever restriction owns the list at save time.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkForPositionRestriction_InsertParameter.LinkForBettermentRestrictionId), parent.PrimaryId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkForPositionRestriction_InsertParameter.LacsId), LacsId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkForPositionRestriction_InsertParameter.PositionId), PositionId);
            // The key is generated by the database; the current PrimaryId only fills the parameter
            // and is overwritten by the output value in PostInsert.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkForPositionRestriction_InsertParameter.LinkForPositionRestrictionId), PrimaryId).Direction = ParameterDirection.Output;
            var timestampParameter = cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkForPositionRestriction_InsertParameter.Timestamp), this.timestamp);
            timestampParameter.Direction = ParameterDirection.Output;
            // The timestamp is an output only; a new row has no version yet, so this.timestamp is
            // still null at this point.
            timestampParameter.SqlType = SqlType.Timestamp;
        }
        /// <summary>
        /// Sets up the command object for fetching data after the inserting operation.
        /// </summary>
        /// <param name="cm">The command object instance to insert data.</param>
        /// <param name="parent">The parent of the current object instance.</param>
        protected override void PostInsert<P>(SqlConnection con, SqlCommand cm, P parent)
        {
            // Both outputs must be read back after insert; without the new timestamp the next
            // update of the same object would fail the concurrency check.
            PrimaryId = (long)cm.Parameters[SQLParams.CreateParamString(CSLA_LinkForPositionRestriction_InsertParameter.LinkForPositionRestrictionId)].Value;
            this.timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_LinkForPositionRestriction_InsertParameter.Timestamp)].Value;
        }
        #endregion
        #region Update Methods
        /// <summary>
        /// Sets up the command object for updating the object.
        /// </summary>
        /// <param name="cm">The command object instance to insert data.</param>
        /// <param name="parent">The parent of the current object instance.</param>
        protected override void PrepareUpdate<P>(SqlCommand cm, P parent)
        {
            Queries.SQLLinkForPositionRestriction.Update.PrepareSqlCommand(cm);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkForPositionRestriction_UpdateParameter.LinkForPositionRestrictionId), PrimaryId);

            // The version loaded from the database or set by the last save; if the row changed
            // since then, the update is expected to be rejected.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkForPositionRestriction_UpdateParameter.Timestamp), timestamp);

            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkForPositionRestriction_UpdateParameter.LinkForBettermentRestrictionId), parent.PrimaryId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkForPositionRestriction_UpdateParameter.LacsId), LacsId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkForPositionRestriction_UpdateParameter.PositionId), PositionId);
            // The new version comes back through a separate output parameter, so the version sent
            // in for the comparison above stays untouched.
            var newTimestampParameter = cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkForPositionRestriction_UpdateParameter.NewTimestamp), this.timestamp);
            newTimestampParameter.Direction = ParameterDirection.Output;
            newTimestampParameter.SqlType = SqlType.Timestamp;
        }
        /// <summary>
        /// Sets up the command object for fetching data after the update operation.
        /// </summary>
        /// <param name="cm">The command object instance to insert data.</param>
        protected override void PostUpdate<P>(SqlCommand cm, P parent)
        {
            // Keeping the fresh row version allows the object to be saved again without reloading
            // it.
            this.timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_LinkForPositionRestriction_UpdateParameter.NewTimestamp)].Value;
        }
        #endregion
        #region Delete Methods
        /// <summary>
        /// Sets up the command object for deleting the object.
        /// </summary>
        /// <param name="criteria">The criteria object instance.</param>
        /// <param name="cm">The command object instance to insert data.</param>
        protected override void PrepareDelete<TP>(SqlCommand cm, GetByIdCriteria criteria, TP parent)
        {
            // Deletion runs through the restriction query set and uses only the key from the
            // criteria; no timestamp is passed, so a delete is not checked for concurrent changes.
            Queries.SQLLinkForBettermentRestiriction.DeletePositionRestriction.PrepareSqlCommand(cm);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(LinkForPositionRestrictionColumns.LinkForPositionRestrictionId), criteria.PrimaryId);
        }
        #endregion

        [Serializable]
        private class LinkForPositionRestrictionItemDeleteCriteria : GetByIdCriteria
        {
            public LinkForPositionRestrictionItemDeleteCriteria(long primaryId) : base(primaryId) { }
        }
    }
}
