using System;
using System.Linq;
using Csla;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement.Queries;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Helpers;
using System.ComponentModel;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
    #region Cons/Des/Events
    /// <summary>
    /// Instance of a Bettermentposition.
    /// </summary>
    [Serializable()]
    public class BettermentPosition :  DisposableBusinessBase<BettermentPosition>
    {
        #region InternalFields



        // **** The Model Memebers ****
        private Language showLanguage = Language.DefaultLanguage;
        /// <summary>
        /// The language list exists from construction on, so ShortShowString and the IsValid and
        /// IsDirty overrides can use it even before a create or fetch has run.
        /// </summary>
        private BettermentPositionLanguageList  myLanguageList = BettermentPositionLanguageList.NewBettermentPositionLanguageList();
        #endregion InternalFields

        #region Properties
        /// <summary>
        /// Holds the last temporary ID that was handed out.
        /// </summary>
        /// <value>The next id is assigned when creating new instance of the entity before save action.</value>
        private static long _lastNewId;

        #region PrimaryId

        long positionId;
        /// <summary>
        /// Gets the PositionId.
        /// </summary>
        /// <value>The PositionId.</value>
        [global::System.ComponentModel.DataObjectField(true, true, false)]
        public global::System.Int64 BettermentPositionId
        {
            get { return this.positionId; }
        }

        public void SetAsNew()
        {
            MarkNew();
        }

        public BettermentPositionLanguageList MyLanguageList
        {
            get { return this.myLanguageList; }
            set { this.myLanguageList = value; }
        }


        /// <summary>
        /// Gets the text in the current display language.
        /// </summary>
        /// <value>The short show string.</value>
        public string ShortShowString
        {
            get
            {
                // GetItem is called for the current display language, and its Value is read
                // directly. CreateRequiredItems adds the six listed languages, so this lookup
                // depends on showLanguage being one of them.
                return myLanguageList.GetItem(showLanguage).Value;
            }
        }

        protected override object GetIdValue()
        {
            return positionId;
        }

        internal Language ShowLanguage
        {
            get
            {
                return showLanguage;
            }
            set
            {
                showLanguage = value;
            }
        }

        #endregion

        #region IsActive

        bool isActive = false;
        /// <summary>
        /// Gets the IsActive.
        /// </summary>
        /// <value>The IsActive.</value>
        public global::System.Boolean IsActive
        {
            get { return this.isActive; }
            set
            {
                if (!this.isActive.Equals(value))
                {
                    this.isActive = value;
                    MarkDirty();
                }
            }
        }
        #endregion

        #region Timestamp

        byte[] timestamp = null;

        #endregion
        #endregion

        #region Authorizations
        /// <summary>
        /// The language list is a plain field rather than a registered child property, so its
        /// validity and dirtiness have to be folded in here.
        /// </summary>
        public override bool IsValid { get { return base.IsValid && myLanguageList.IsValid; } }
        public override bool IsDirty { get { return base.IsDirty || myLanguageList.IsDirty; } }
        #endregion

        #region Factory Methods

        /// <summary>
        /// Prevent that it is possible to Create a instance of this class. The <see cref="GetBettermentPosition"/> 
        /// method shuold be used to create an instance of this class.
        /// </summary>
        private BettermentPosition()
        {
            /* require use of factory methods */
        }
        #endregion



        #region Populate Business Object

        #region Factory Methods

        /// <summary>
        /// Creates a new instance of this class and populates it with its data.
        /// </summary>
        /// <param name="dr">Object to retreive data from.</param>
        /// <returns>New instance of this class.</returns>
        internal static BettermentPosition GetBettermentPosition(Csla.Data.SafeDataReader dr)
        {
            return DataPortal.FetchChild<BettermentPosition>(dr);
        }

        #endregion

        /// <summary>
        /// Initializes a new child object with a temporary ID and the required language entries.
        /// </summary>
        protected override void Child_Create()
        {
            using (BypassPropertyChecks)
            {
                // Temporary ids count down from -1 across all instances in the process.
                // ExecuteInsert replaces this id with the database value.
                positionId = System.Threading.Interlocked.Decrement(ref _lastNewId);
                CreateRequiredItems();
            }
        }

        /// <summary>
        /// Maps object's data from data base to object.
        /// </summary>
        /// <param name="dr">Object used as data source for populating member data.</param>
        private void Child_Fetch(Csla.Data.SafeDataReader dr)
        {
            FetchObject(dr);
            FetchChildren(dr);
            // Fetched positions also get entries for any of the six languages missing from the
            // database. This makes such a position dirty straight after loading, so the next save
            // writes those entries.
            CreateRequiredItems();
        }

        #region FetchObject

        /// <summary>
        /// Populates data from with data found in database.
        /// </summary>
        /// <param name="dr">Object used as data source for populating member data.</param>
        private void FetchObject(Csla.Data.SafeDataReader dr)
        {
            positionId = dr.GetInt64(PositionColumns.PositionId.ToString());
            timestamp = (byte[])dr[PositionColumns.TIMESTAMP.ToString()];
            isActive = dr.GetBoolean(PositionColumns.IsActive.ToString());
        }
        #endregion

        #region FetchChildren

        /// <summary>
        /// Fetches and populates child objects with their data -> deeper in a hierarchy.
        /// </summary>
        /// <param name="dr">Object used as data source for populating member data.</param>
        private void FetchChildren(Csla.Data.SafeDataReader dr)
        {
            // The first move skips past the position row set to reach the language rows. The
            // second move leaves the reader on the set after this position, so a caller reading
            // several positions in one batch stays in step.
            dr.NextResult();
            MyLanguageList = BettermentPositionLanguageList.GetBettermentPositionLanguageList(dr);
            dr.NextResult();
        }

        #endregion

        #endregion

        #region PersistMethods

        #region Insert

        /// <summary>
        /// Creates the betterment position in the underlying data base.
        /// </summary>
        /// <param name="cn">Active connection object that is used to communicate with data base.</param>
        /// <remarks>
        /// This method check if there are any changes to the object value and if so, new data is created
        /// and the child objects are saved through <see cref="UpdateChildren"/>.
        /// </remarks>
        internal void Insert(SqlConnection cn)
        {
            // Inserting does nothing when neither the position nor its language list has changed.
            if (!IsDirty) return; /*unchanged value object */
            ExecuteInsert(cn);
            // Children are saved after ExecuteInsert, because the language rows need the identity
            // that the insert has just assigned to positionId.
            UpdateChildren(cn);
            MarkOld();
        }

        /// <summary>
        /// Invokes insert command to persist new object state in database.
        /// </summary>
        /// <param name="cn">Active connection object that is used to communicate with data base.</param>
        private void ExecuteInsert(SqlConnection cn)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                SQLBettermentPosition.CreateNew.PrepareSqlCommand(cm);
                AddInsertParameters(cm);
                cm.ExecuteNonQuery();
                timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(TableEnums.CSLA_Position_InsertParameter.NewTimestamp)].Value;
                positionId = (long)(cm.Parameters[SQLParams.CreateParamString(TableEnums.CSLA_Position_InsertParameter.NewPositionId)].Value);
            }
        }

        /// <summary>
        /// Creates sql parameters that will be used in SQL command represented by appropriate SQL (stored procedure).
        /// </summary>
        /// <param name="cm">Sql Command object to proces.</param>
        private void AddInsertParameters(Devart.Data.SqlServer.SqlCommand cm)
        {
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Position_InsertParameter.NewPositionId), positionId);
            // The id and the timestamp are sent as output parameters so the procedure can return
            // the new identity and row version. The values passed in are only the temporary ones.
            cm.Parameters[SQLParams.CreateParamString(TableEnums.CSLA_Position_InsertParameter.NewPositionId)].Direction = System.Data.ParameterDirection.Output;
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Position_InsertParameter.NewTimestamp), timestamp);
            cm.Parameters[SQLParams.CreateParamString(TableEnums.CSLA_Position_InsertParameter.NewTimestamp)].Direction = System.Data.ParameterDirection.Output;
            cm.Parameters[SQLParams.CreateParamString(TableEnums.CSLA_Position_InsertParameter.NewTimestamp)].SqlType = Devart.Data.SqlServer.SqlType.Timestamp;
        }

        #endregion

        #region Update

        /// <summary>
        /// Persist object changes to database.
        /// </summary>
        /// <param name="cn">Active connection object that is used to communicate with data base.</param>
        internal void Update(SqlConnection cn)
        {
            if (!IsDirty) return; /*unchanged value object */
            // The row is updated only when the position's own fields changed. Changes limited to
            // the language list skip it and are saved by UpdateChildren.
            if (base.IsDirty)
                ExecuteUpdate(cn);
            // The position is marked old before the children are saved, so the language list sees
            // a parent that is no longer new.
            MarkOld();
            UpdateChildren(cn);
        }

        /// <summary>
        /// Invokes update command to persist changed object state in database.
        /// </summary>
        /// <param name="cn">Active connection object that is used to communicate with data base.</param>
        private void ExecuteUpdate(SqlConnection cn)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                SQLBettermentPosition.Update.PrepareSqlCommand(cm);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(PositionColumns.PositionId), positionId);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(PositionColumns.IsActive), isActive);
                cm.ExecuteNonQuery();
            }
        }

        #endregion

        #region DeleteSelf
        /// <summary>
        /// Deletes the object from database.
        /// </summary>
        /// <param name="cn">Active connection object that is used to communicate with data base.</param>
        internal void DeleteSelf(SqlConnection cn)
        {
            // A delete is skipped when the position is unchanged. A position that was never
            // inserted has no row to remove, so it returns as well.
            if (!IsDirty) return; /*unchanged value object */
            if (this.IsNew) return;
            ExecuteDelete(cn);
            // Marking the position new after the delete means a later save would insert it again
            // instead of updating a row that no longer exists.
            this.MarkNew();
        }

        /// <summary>
        /// Deletes instance of an object from database.
        /// </summary>
        /// <param name="cn">Active connection object that is used to communicate with data base.</param>
        private void ExecuteDelete(SqlConnection cn)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                SQLBettermentPosition.Delete.PrepareSqlCommand(cm);
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Position_DeleteParameter.PositionId), positionId);
                // The timestamp loaded or returned at insert is passed as the row version, so the
                // procedure can match the delete against the stored row.
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Position_DeleteParameter.Timestamp), timestamp);
                cm.Parameters[SQLParams.CreateParamString(TableEnums.CSLA_Position_DeleteParameter.Timestamp)].SqlType = Devart.Data.SqlServer.SqlType.Timestamp;
                cm.ExecuteNonQuery();
            }
        }

        #endregion

        #region Update Children

        /// <summary>
        /// Updates child objects in data base.
        /// </summary>
        /// <param name="cn">Active connection object that is used to communicate with data base.</param>
        private void UpdateChildren(SqlConnection cn)
        {
            myLanguageList.Update(cn, this);
        }

        #endregion

        #endregion

        #region Data AccessCreate

        /// <summary>
        /// Create a new instance of a betterment position.
        /// </summary>
        /// <returns>An instance of the betterment position.</returns>
        [RunLocal]
        public static BettermentPosition NewBettermentPosition()
        {
            return DataPortal.CreateChild<BettermentPosition>();
        }
        #endregion

        /// <summary>
        /// All six languages are always present, so every position can show and store text in each
        /// of them. Missing entries are added and existing ones are kept.
        /// </summary>
        private void CreateRequiredItems()
        {
            CreateLanguageElement(Language.German);
            CreateLanguageElement(Language.Dutch);
            CreateLanguageElement(Language.English);
            CreateLanguageElement(Language.French);
            CreateLanguageElement(Language.Italian);
            CreateLanguageElement(Language.Spanish);
        }

        private void CreateLanguageElement(Language language)
        {
            if (!myLanguageList.Contains(language))
            {
                var item = myLanguageList.AddNew();
                item.LanguageId = language;
            }
        }
        public void MakeOld()
        {
            MarkOld();
        }

        public void MakeNew()
        {
            MarkNew();
        }

        internal void MakeChild()
        {
            MarkAsChild();
        }
    }

    #endregion

}
