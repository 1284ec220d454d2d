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
    /// LinkLacsForAutomaticalInsertItem (editable child object).<br/>
    /// This is a generated base class of <see cref="LinkLacsForAutomaticalInsertItem"/> business object.
    /// </summary>
    [Serializable]
    public class LinkLacsForAutomaticalInsertItem : POChildBase<LinkLacsForAutomaticalInsertItem>
    {
        #region Static Fields
        /// <summary>
        /// Source variant; when it is chosen, the target below is added automatically with
        /// Quantity.
        /// </summary>
        private static readonly PropertyInfo<long> FromLacsIdProperty = RegisterProperty<long>(p => p.FromLacsId);
        public long FromLacsId
        {
            get { return GetProperty(FromLacsIdProperty); }
            set { SetProperty(FromLacsIdProperty, value); }
        }

        private static readonly PropertyInfo<long> ToLacsIdProperty = RegisterProperty<long>(p => p.ToLacsId);
        public long ToLacsId
        {
            get { return GetProperty(ToLacsIdProperty); }
            set { SetProperty(ToLacsIdProperty, value); }
        }

        /// <summary>
        /// Stored in the database as an int, so Amount is cast on save and wrapped again on fetch;
        /// a fractional amount is cut off when saved.
        /// </summary>
        private static readonly PropertyInfo<Quantity> QuantityProperty = RegisterProperty<Quantity>(p => p.Quantity);
        public Quantity Quantity
        {
            get { return GetProperty(QuantityProperty); }
            set { SetProperty(QuantityProperty, value); }
        }

        private static readonly PropertyInfo<long> ToArticleIdProperty = RegisterProperty<long>(p => p.ToArticleId);
        public long ToArticleId
        {
            get { return GetProperty(ToArticleIdProperty); }
            set { SetProperty(ToArticleIdProperty, value); }
        }

        /// <summary>
        /// Article until a fetch sets it; ToType is read-only and is never written on insert or
        /// update.
        /// </summary>
        private PrimaryReferenceType toType = PrimaryReferenceType.Article;
        public PrimaryReferenceType ToType
        {
            get { return toType; }
        }
        #endregion

        #region Extended Properties
        /// <summary>
        /// Stores the timestamp value of the db row to support optimistic concurrency.
        /// </summary>
        private byte[] timestamp;
        #endregion

        #region Factory Methods
        /// <summary>
        /// Factory method. Creates a new <see cref="LinkLacsForAutomaticalInsertItem"/> object.
        /// </summary>
        /// <returns>A reference to the created <see cref="LinkLacsForAutomaticalInsertItem"/> object.</returns>
        [RunLocal]
        public static LinkLacsForAutomaticalInsertItem NewObject()
        {
            var item = new LinkLacsForAutomaticalInsertItem();
            item.CreateUniqueId();
            return item;
        }

        /// <summary>
        /// Factory method. Loads a <see cref="LinkLacsForAutomaticalInsertItem"/> object, based on given parameters.
        /// </summary>
        /// <param name="dr">The SafeDataReader to use.</param>
        /// <returns>A reference to the fetched <see cref="LinkLacsForAutomaticalInsertItem"/> object.</returns>
        internal static LinkLacsForAutomaticalInsertItem GetObject(SafeDataReader dr)
        {
            return new LinkLacsForAutomaticalInsertItem(dr);
        }
        #endregion

        #region Constructor
        protected LinkLacsForAutomaticalInsertItem()
        {
            // Prevent direct creation
        }
        protected LinkLacsForAutomaticalInsertItem(SafeDataReader dr)
            : base(dr)
        {
        }

        #endregion
        #region CSLA .NET Object Factory Overrides
        /// <summary>
        /// Loads the <see cref="LinkLacsForAutomaticalInsertItem" /> object from the data reader.
        /// </summary>
        protected override void FetchObject(SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                PrimaryId = dr.GetInt64(LinkLacsForAutomaticalInsertColumns.LinkLacsForAutomaticalInsertId.ToString());
                FromLacsId = dr.GetInt64(LinkLacsForAutomaticalInsertColumns.FromLacsId.ToString());
                ToLacsId = dr.GetInt64(LinkLacsForAutomaticalInsertColumns.ToLacsId.ToString());
                Quantity = new Quantity(dr.GetInt32("Quantity"));
                ToArticleId = dr.GetInt64(LinkLacsForAutomaticalInsertColumns.ToArticleId.ToString());
                // The raw column value is mapped to a reference type; any code not listed in
                // ChangeToType becomes Article.
                toType = ChangeToType(dr.GetInt32("ToType"));

                // timestamp
                timestamp = (byte[])dr[RelayFutureChangeColumns.TIMESTAMP.ToString()];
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
            Queries.SQLLinkLacsForAutomaticalInsert.CreateNew.PrepareSqlCommand(cm);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkLacsForAutomaticalInsert_InsertParameter.FromLacsId), FromLacsId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkLacsForAutomaticalInsert_InsertParameter.ToLacsId), ToLacsId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkLacsForAutomaticalInsert_InsertParameter.Quantity), (int)Quantity.Amount);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkLacsForAutomaticalInsert_InsertParameter.ToArticleId), ToArticleId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkLacsForAutomaticalInsert_InsertParameter.LinkLacsForAutomaticalInsertId), PrimaryId).Direction = ParameterDirection.Output;
            // The row version is only received here; this.timestamp is null for a new object.
            var timestampParameter = cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkLacsForAutomaticalInsert_InsertParameter.Timestamp), this.timestamp);
            timestampParameter.Direction = ParameterDirection.Output;
            timestampParameter.SqlType = SqlType.Timestamp;
        }
        /// <summary>
        /// Sets up the command object for fetching data after the inserting operation.
        /// </summary>
        /// <param name="cm">The command object instance to insert data.</param>
        /// <param name="parent">The parent of the current object instance.</param>
        protected override void PostInsert<P>(SqlConnection con, SqlCommand cm, P parent)
        {
            PrimaryId = (long)cm.Parameters[SQLParams.CreateParamString(CSLA_LinkLacsForAutomaticalInsert_InsertParameter.LinkLacsForAutomaticalInsertId)].Value;
            this.timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_LinkLacsForAutomaticalInsert_InsertParameter.Timestamp)].Value;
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
            Queries.SQLLinkLacsForAutomaticalInsert.Update.PrepareSqlCommand(cm);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkLacsForAutomaticalInsert_UpdateParameter.LinkLacsForAutomaticalInsertId), PrimaryId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkLacsForAutomaticalInsert_UpdateParameter.FromLacsId), FromLacsId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkLacsForAutomaticalInsert_UpdateParameter.ToLacsId), ToLacsId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkLacsForAutomaticalInsert_UpdateParameter.Quantity), (int)Quantity.Amount);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkLacsForAutomaticalInsert_UpdateParameter.ToArticleId), ToArticleId);
            // One parameter carries the old version in and the new one back;
            // ParameterDirection.Output is set for both insert and update.
            var timestampParameter = cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkLacsForAutomaticalInsert_UpdateParameter.Timestamp), timestamp);
            timestampParameter.Direction = ParameterDirection.Output;
            timestampParameter.SqlType = SqlType.Timestamp;
        }
        /// <summary>
        /// Sets up the command object for fetching data after the update operation.
        /// </summary>
        /// <param name="cm">The command object instance to insert data.</param>
        protected override void PostUpdate<P>(SqlCommand cm, P parent)
        {
            // Replaces the sent version with the one the database returned, so the next save
            // compares against the current row.
            this.timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_LinkLacsForAutomaticalInsert_UpdateParameter.Timestamp)].Value;
        }
        #endregion
        #region Delete Methods
        /// <summary>
        /// Sets up the command object for deleting the object.
        /// </summary>
        /// <param name="criteria">The criteria object instance.</param>
        /// <param name="cm">The command object instance to insert data.</param>
        protected override void PrepareDelete(SqlCommand cm, GetByIdCriteria criteria)
        {
            Queries.SQLLinkLacsForAutomaticalInsert.Delete.PrepareSqlCommand(cm);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(LinkLacsForAutomaticalInsertColumns.LinkLacsForAutomaticalInsertId), criteria.PrimaryId);
        }
        #endregion

        /// <summary>
        /// Maps the ToType column code to an enum value; 26, 9, 42 and 8 are the codes handled,
        /// every other value gives Article.
        /// </summary>
        private PrimaryReferenceType ChangeToType(int toTypeId)
        {
            switch (toTypeId)
            {
                case (int)PrimaryReferenceType.Betterment:
                    return PrimaryReferenceType.Betterment;
                case (int)PrimaryReferenceType.ComposedArticle:
                    return PrimaryReferenceType.ComposedArticle;
                case (int)PrimaryReferenceType.Expense:
                    return PrimaryReferenceType.Expense;
                case (int)PrimaryReferenceType.Article:
                    return PrimaryReferenceType.Article;
                default:
                    return PrimaryReferenceType.Article;
            }
        }
    }
}
