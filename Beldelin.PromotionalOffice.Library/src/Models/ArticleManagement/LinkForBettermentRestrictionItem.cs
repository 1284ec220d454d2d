/*
 * Represents one stored link between an article and a betterment as a CSLA child object, together
 * with the position restrictions that belong to that link. Rows are loaded from a SafeDataReader
 * through GetObject and FetchObject. Saving goes through the Prepare/Post pairs. The insert
 * returns the new key and the row timestamp through output parameters, and each update returns a
 * fresh timestamp. The held timestamp is what the next update sends, and the nested
 * PositionRestrictionList is saved on the same connection and counts toward IsDirty and IsValid.
 */
using System;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Devart.Data.SqlServer;
using data = Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    /// <summary>
    /// Stellt einen Eintrag für einen Artikel und Beschriftung dar
    /// </summary>
    [Serializable]
    public class LinkForBettermentRestrictionItem : POChildBase<LinkForBettermentRestrictionItem>
    {
        #region Define Properties

        /// <summary>
        /// Definiert die Eigenschaft ArticleId
        /// </summary>
        private static readonly PropertyInfo<long> ArticleIdProperty = RegisterProperty<long>(p => p.ArticleId);

        /// <summary>
        /// Holt oder setzt den Wert für die Eigenschaft ArticleId
        /// </summary>
        /// <value>Der Wert der Eigenschaft ArticleId</value>
        public long ArticleId
        {
            get { return GetProperty(ArticleIdProperty); }
            // Only code in this assembly can set the article; the owning list assigns it in
            // AddNewCore, so each new item carries that list's article.
            internal set { SetProperty(ArticleIdProperty, value); }
        }

        /// <summary>
        /// Definiert die Eigenschaft BettermentId
        /// </summary>
        private static readonly PropertyInfo<long> BettermentIdProperty = RegisterProperty<long>(p => p.BettermentId);

        /// <summary>
        /// Holt oder setzt den Wert für die Eigenschaft BettermentId
        /// </summary>
        /// <value>Der Wert der Eigenschaft BettermentId</value>
        public long BettermentId
        {
            get { return GetProperty(BettermentIdProperty); }
            set
            {
                // Assigning the value the item already holds changes nothing, so it is skipped.
                if (this.BettermentId == value)
                    return;

                SetProperty(BettermentIdProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Zeitstempel des Datensatzes
        /// </summary>
        private byte[] timestamp;

        /// <summary>
        /// Liste mit positionsbezogenen Beschränkungen (in der Regel technische Beschränkungen)
        /// </summary>
        private LinkForPositionRestrictionList positionRestrictionList = LinkForPositionRestrictionList.GetNewList();

        /// <summary>
        /// Liste mit positionsbezogenen Beschränkungen (in der Regel technische Beschränkungen)
        /// </summary>
        public LinkForPositionRestrictionList PositionRestrictionList
        {
            get { return positionRestrictionList; }
            // The value must not be null, because IsDirty, IsValid and UpdateChildren use the
            // field without a check.
            set { positionRestrictionList = value; }
        }

        /// <summary>
        /// Ermittelt, ob Daten geändert wurden
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                // The item counts as changed when its own fields changed or the nested list
                // reports changes, so editing only a position restriction is still enough to
                // trigger a save.
                return
                    base.IsDirty
                    || positionRestrictionList.IsDirty;
            }
        }

        /// <summary>
        /// Ermittelt, ob die Eingabe vollständig ist
        /// </summary>
        public override bool IsValid
        {
            // The item is valid only when its own rules pass and the nested position restrictions
            // are valid too.
            get { return base.IsValid && positionRestrictionList.IsValid; }
        }

        /// <summary>
        /// Ruft den Servercode zum Erstellen des Objekts auf
        /// </summary>
        [RunLocal]
        public static LinkForBettermentRestrictionItem NewObject()
        {
            var linkForBettermentRestrictionItem = new LinkForBettermentRestrictionItem();
            // A new item has no database key yet; the real PrimaryId is filled in from the
            // insert's output parameter in PostInsert.
            linkForBettermentRestrictionItem.CreateUniqueId();
            return linkForBettermentRestrictionItem;
        }


        /// <summary>
        /// Diese Methode wird von der Liste aufgerufen, um ein Objekt zu holen
        /// </summary>
        /// <param name="dr">Datareader</param>
        internal static LinkForBettermentRestrictionItem GetObject(SafeDataReader dr)
        {
            // The reader must already sit on a row of the link result set, because the list's
            // Fetch calls this inside its Read loop.
            LinkForBettermentRestrictionItem linkForBettermentRestrictionItem = new LinkForBettermentRestrictionItem(dr);

            return linkForBettermentRestrictionItem;
        }

        #region Constructors

        protected LinkForBettermentRestrictionItem()
        {

        }

        protected LinkForBettermentRestrictionItem(SafeDataReader dr)
            : base(dr)
        {

        }
        #endregion

        #region Methods

        protected override void FetchObject(SafeDataReader dr)
        {
            // Bypassing the property checks lets the row values be assigned while the object is
            // loading, without rule checks.
            using (var bypass = BypassPropertyChecks)
            {
                // Columns are looked up by the enum member's name, so each enum name must match a
                // column name in the result set.
                PrimaryId = dr.GetInt64(LinkForBettermentRestrictionColumns.LinkForBettermentRestrictionId.ToString());

                ArticleId = dr.GetInt64(LinkForBettermentRestrictionColumns.ArticleId.ToString());
                BettermentId = dr.GetInt64(LinkForBettermentRestrictionColumns.BettermentId.ToString());

                // The raw column value is cast straight to a byte array and kept, so that later
                // updates can send the row version the item was loaded with.
                timestamp = (byte[])dr[LinkForBettermentRestrictionColumns.TIMESTAMP.ToString()];
            }
        }

        protected override void PrepareInsert<P>(SqlCommand cm, P parent)
        {
            Queries.SQLLinkForBettermentRestiriction.CreateNew.PrepareSqlCommand(cm);

            cm.Parameters.AddWithValue(CSLA_LinkForBettermentRestriction_InsertParameter.ArticleId.CreateParamString(), ArticleId);
            cm.Parameters.AddWithValue(CSLA_LinkForBettermentRestriction_InsertParameter.BettermentId.CreateParamString(), BettermentId);

            // The current PrimaryId only seeds the parameter; switching its direction to output
            // makes it carry back the key of the inserted row.
            var paramPrimaryId = cm.Parameters.AddWithValue(CSLA_LinkForBettermentRestriction_InsertParameter.LinkForBettermentRestrictionId.CreateParamString(), PrimaryId);
            paramPrimaryId.Direction = System.Data.ParameterDirection.Output;

            var paramTimestamp = cm.Parameters.AddWithValue(CSLA_LinkForBettermentRestriction_InsertParameter.Timestamp.CreateParamString(), timestamp);
            paramTimestamp.Direction = System.Data.ParameterDirection.Output;
            // For a new item the timestamp field is still null, so the parameter's value cannot
            // supply the type; SqlType is set explicitly for the returned timestamp.
            paramTimestamp.SqlType = SqlType.Timestamp;
        }

        protected override void PostInsert<P>(SqlConnection con, SqlCommand cm, P parent)
        {
            // Reads the two output parameters registered in PrepareInsert, so the command must
            // have been executed between the two calls; the casts assume the database filled both
            // values.
            PrimaryId = (long)cm.Parameters[CSLA_LinkForBettermentRestriction_InsertParameter.LinkForBettermentRestrictionId.CreateParamString()].Value;
            timestamp = (byte[])cm.Parameters[CSLA_LinkForBettermentRestriction_InsertParameter.Timestamp.CreateParamString()].Value;
        }

        protected override void PrepareUpdate<P>(SqlCommand cm, P parent)
        {
            Queries.SQLLinkForBettermentRestiriction.Update.PrepareSqlCommand(cm);

            cm.Parameters.AddWithValue(CSLA_LinkForBettermentRestriction_UpdateParameter.LinkForBettermentRestrictionId.CreateParamString(), PrimaryId);
            // The timestamp from the fetch or the last save goes in together with the key, so the
            // update query receives the version this item last saw.
            cm.Parameters.AddWithValue(CSLA_LinkForBettermentRestriction_UpdateParameter.Timestamp.CreateParamString(), timestamp);

            cm.Parameters.AddWithValue(CSLA_LinkForBettermentRestriction_UpdateParameter.ArticleId.CreateParamString(), ArticleId);
            cm.Parameters.AddWithValue(CSLA_LinkForBettermentRestriction_UpdateParameter.BettermentId.CreateParamString(), BettermentId);

            // NewTimestamp is seeded with the old value and then turned into an output parameter
            // that returns the row's timestamp after the update.
            var paramNewTimestamp = cm.Parameters.AddWithValue(CSLA_LinkForBettermentRestriction_UpdateParameter.NewTimestamp.CreateParamString(), timestamp);
            paramNewTimestamp.Direction = System.Data.ParameterDirection.Output;
            paramNewTimestamp.SqlType = SqlType.Timestamp;
        }

        protected override void PostUpdate<P>(SqlCommand cm, P parent)
        {
            // Keeping the new timestamp means the next update sends the current version; without
            // this step a second save would send the version from before the first one.
            timestamp = (byte[])cm.Parameters[CSLA_LinkForBettermentRestriction_UpdateParameter.NewTimestamp.CreateParamString()].Value;
        }

        protected override void UpdateChildren<P>(SqlConnection cn, P parent)
        {
            // The item passes itself as the parent and shares the open connection, so the position
            // restrictions are written on the same connection right after this item.
            positionRestrictionList.Update(cn, this);
        }

        protected override void PrepareDelete(SqlCommand cm, GetByIdCriteria criteria)
        {
            Queries.SQLLinkForBettermentRestiriction.Delete.PrepareSqlCommand(cm);
            // The key comes from the criteria passed in, not from this item's own PrimaryId.
            cm.Parameters.AddWithValue(LinkForBettermentRestrictionColumns.LinkForBettermentRestrictionId.CreateParamString(), criteria.PrimaryId);
        }


        #endregion

        #region Critieras

        [Serializable]
        private class LinkForBettermentRestirictionItemDeleteCriteria : GetByIdCriteria
        {
            public LinkForBettermentRestirictionItemDeleteCriteria(long primaryId)
                : base(primaryId)
            {

            }
        }
        #endregion

    }
}
