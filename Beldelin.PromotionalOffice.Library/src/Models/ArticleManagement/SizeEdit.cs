/*
 * Editable CSLA business object for one size record: its key, primary reference type, usage count,
 * row version and per-language texts. The static factories CreateNew, GetById and Delete go
 * through the CSLA data portal, which calls the matching DataPortal_ method, and saving an
 * instance later goes to Insert, Update or DeleteSelf depending on its new or deleted state. Each
 * data method opens a connection manager, runs SQL against the Size, SizeLanguage and
 * LinkArticleColorSize tables and loads the results into properties. Insert and update then pass
 * the same connection on to the translation children. The row timestamp read on fetch or save must
 * be sent back on update for the concurrency check to pass.
 */
using System;
using Csla;
using Csla.Rules.CommonRules;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class SizeEdit : BusinessBase<SizeEdit>, Interfaces.ISize
    {
        public static PropertyInfo<SmartDate> UpdateTimeProperty = RegisterProperty<SmartDate>(p => p.UpdateTime);
        public static PropertyInfo<long> SizeIdProperty = RegisterProperty<long>(p => p.SizeId);
        /// <summary>
        /// Registered as lazy-loaded, so the collection is set only by LoadProperty in create,
        /// fetch or delete; the getter does not build it on demand.
        /// </summary>
        public static PropertyInfo<SizeTranslationCollection> TranslationsProperty = RegisterProperty<SizeTranslationCollection>(p => p.Translations, RelationshipTypes.LazyLoad);
        public static PropertyInfo<PrimaryReferenceType> ReferenceTypeProperty = RegisterProperty<PrimaryReferenceType>(p => p.ReferenceType);
        /// <summary>
        /// Number of LinkArticleColorSize rows that reference this size, filled only by fetch; for
        /// example, a size used by three article/color links reads 3.
        /// </summary>
        public static PropertyInfo<int> CountProperty = RegisterProperty<int>(p => p.Count);
        /// <summary>
        /// Holds the SQL Server rowversion of the row, which is 8 bytes, and is used only for the
        /// optimistic check in DataPortal_Update.
        /// </summary>
        public static PropertyInfo<byte[]> TimestampProperty = RegisterProperty<byte[]>(p => p.Timestamp);
        public static PropertyInfo<string> SizeKeyProperty = RegisterProperty<string>(p => p.SizeKey);

        /// <summary>
        /// Private so that instances come only from the data portal through CreateNew, GetById or
        /// deserialization.
        /// </summary>
        private SizeEdit()
        {
            // Use factory methods and do not use direct creation.
        }
        #region Properties

        public long SizeId
        {
            get { return GetProperty(SizeIdProperty); }
            private set { SetProperty(SizeIdProperty, value); }
        } 
        public SmartDate UpdateTime
        {
            get { return GetProperty(UpdateTimeProperty); }
            private set { SetProperty(UpdateTimeProperty, value); }
        }

        public PrimaryReferenceType ReferenceType
        {
            get { return GetProperty(ReferenceTypeProperty); }
            set { SetProperty(ReferenceTypeProperty, value); }
        }

        public int Count
        {
            get { return GetProperty(CountProperty); }
            set { SetProperty(CountProperty, value); }
        }

        /// <summary>
        /// Private because only the data methods set it; callers never see or send the row version
        /// directly.
        /// </summary>
        private byte[] Timestamp 
        {
            get { return GetProperty(TimestampProperty); }
            set { SetProperty(TimestampProperty, value); }
        }
        public SizeTranslationCollection Translations { get { return GetProperty(TranslationsProperty); } }
        public string SizeKey {
            get { return GetProperty(SizeKeyProperty); }
            set { SetProperty(SizeKeyProperty, value); }
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// RunLocal makes the data portal run this on the calling side without reaching the
        /// database. BypassPropertyChecks lets the collection be loaded and filled without
        /// authorization or rule checks. The new size starts with one default-language translation
        /// whose text is empty, and base.DataPortal_Create then runs the business rules, so a new
        /// object starts invalid until SizeKey is set.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            using (BypassPropertyChecks)
            {
                LoadProperty(TranslationsProperty, SizeTranslationCollection.CreateNew());
                Translations.Add(SizeTranslation.CreateNew(Language.DefaultLanguage, ""));
            }
            base.DataPortal_Create();
        }

        private void DataPortal_Fetch(GetSizeEditCriteria criteria)
        {
            using (BypassPropertyChecks)
            {
                using (var cm = Database.GetConnectionManager())
                {
                    using (var cmd = cm.CreateCommand())
                    {
                        // Two statements in one batch give two result sets: first the size row
                        // with Count computed by a subquery, then its translations. Column order
                        // here must match the ordinal reads below.
                        cmd.CommandText =
                            "SELECT SizeId, UpdateTime, PrimaryReferenceTypeId,[Count] = (SELECT COUNT(*) FROM [LinkArticleColorSize] WHERE [LinkArticleColorSize].[SizeId] = @SizeId), [TIMESTAMP],SizeKey FROM Size WHERE SizeId = @SizeId" +
                            "\r\nSELECT SizeLanguageId, [Language], [Value] FROM SizeLanguage WHERE SizeId=@SizeId";
                            cmd.Parameters.Add("@SizeId", SqlType.BigInt).Value = criteria.SizeId1;
                        using (var dataReader = cmd.ExecuteSafeReader())
                        {
                            // Reads the single size row; the ordinals 0 to 5 follow the first
                            // SELECT's column list.
                            dataReader.Read();
                            SizeId = dataReader.GetInt64(0);
                            UpdateTime = dataReader.GetSmartDate(1);
                            ReferenceType =
                                (PrimaryReferenceType)dataReader.GetInt32(2);
                            Count = dataReader.GetInt32(3);
                            // The buffer is sized for the 8-byte rowversion before GetBytes copies
                            // the column into it.
                            Timestamp = new byte[8];
                        dataReader.GetBytes(4, 0, Timestamp, 0, 8);
                        SizeKey = dataReader.GetString(5);
                    // Moves the reader to the second result set so that
                    // SizeTranslationCollection.Load reads the SizeLanguage rows.
                    dataReader.NextResult();
                    LoadProperty(TranslationsProperty, SizeTranslationCollection.Load(dataReader));
                }
                    }
                }
            }
        }
    #endregion
    #region Database Access (Create, Update, Delete)

            /// <summary>
            /// Creates a new <see cref="Size"/> in the database.
            /// </summary>
        protected override void DataPortal_Insert()
        {
            // GetDate sets UpdateTime on the server, SCOPE_IDENTITY returns the identity created
            // by this insert, and the follow-up SELECT reads the new row version and time. All
            // three come back through output parameters and are copied into the properties after
            // execution.
            using (var cm = Database.GetConnectionManager())
            {
                
                using (var cmd = cm.CreateCommand())
                {
                    cmd.CommandText = "INSERT INTO dbo.Size (UpdateTime, PrimaryReferenceTypeId, SizeKey) VALUES(GetDate(), @PrimaryReferenceType, @SizeKey)" +
                                      "SET @NewId =SCOPE_IDENTITY()" +
                                      "SELECT @NewTimestamp=TIMESTAMP,@NewUpdateTime=UpdateTime FROM Size WHERE SizeId=@NewId";
                    cmd.Parameters.Add("@PrimaryReferenceType", SqlType.Int).Value = ReferenceType;

                    var primaryKeyParameter = cmd.Parameters.Add("@NewId", SqlType.BigInt);
                    primaryKeyParameter.Direction = System.Data.ParameterDirection.Output;

                    var newTimeStamp = cmd.Parameters.Add("@NewTimestamp", SqlType.Timestamp);
                    newTimeStamp.Direction = System.Data.ParameterDirection.Output;

                    var newUpdateTime = cmd.Parameters.Add("@NewUpdateTime", SqlType.DateTime);
                    newUpdateTime.Direction = System.Data.ParameterDirection.Output;
                    cmd.Parameters.Add("@SizeKey", SqlType.NVarChar, 255).Value = SizeKey;
           

                    cmd.ExecuteNonQuery();
                    SizeId = (long)primaryKeyParameter.Value;
                    UpdateTime = new SmartDate((DateTime) newUpdateTime.Value);
                    Timestamp = new byte[8];
                    Timestamp = (byte[])newTimeStamp.Value;
                }
                // Passes this object and the open connection as parameters to the child update of
                // loaded child fields, so the translations are saved after SizeId has been set.
                FieldManager.UpdateChildren(new object[] { this, cm.Connection });
            }
        }
    
        /// <summary>
        /// A saved object that is marked for deletion reaches here; it reuses the criteria-based
        /// delete with its own SizeId.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(new DeleteSizeCriteria(SizeId));
        }


        /// <summary>
        /// Runs inside a TransactionScope, so the check and the delete commit or roll back
        /// together.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        private void DataPortal_Delete(DeleteSizeCriteria criteria)
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    // The script deletes the size only when no LinkArticleColorSize row references
                    // it, and otherwise raises an error with severity 16, which the client
                    // receives as an exception.
                    cmd.CommandText =
                        @"
DECLARE @rowcount int;
SELECT @rowcount=COUNT(SizeId) FROM LinkArticleColorSize WHERE SizeId=@SizeId;
IF @rowcount > 0
    RAISERROR(N'SizeInUse',16,1);
ELSE
    DELETE FROM Size where SizeId=@SizeId";
                    cmd.Parameters.Add("@SizeId", SqlType.BigInt).Value = criteria.SizeId1;
                    // Any exception from executing the script is rethrown as SizeInUseException,
                    // so callers see that single type.
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch
                    {
                        throw new SizeInUseException();
                    }
                }
                // Replaces the translations with an empty new collection once the row is gone.
                LoadProperty(TranslationsProperty, SizeTranslationCollection.CreateNew());
            }
        }

        /// <summary>
        /// Updates this <see cref="Size"/> in the database.
        /// </summary>
        protected override void DataPortal_Update()
        {
            
            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    // The timestamp in the WHERE clause makes the update optimistic: if another
                    // save changed the row first, nothing is updated and the save is refused.
                    cmd.CommandText = "UPDATE Size SET PrimaryReferenceTypeId=@PrimaryReferenceType, UpdateTime=GETDATE(), SizeKey=@SizeKey WHERE SizeId=@SizeId AND [Timestamp] = @Timestamp" +
                        "\r\nSELECT @Timestamp=[TIMESTAMP], @UpdateTime=UpdateTime FROM Size WHERE SizeId=@SizeId";
                    cmd.Parameters.Add("@SizeId", SqlType.BigInt).Value = SizeId;
                    cmd.Parameters.Add("@PrimaryReferenceType", SqlType.Int).Value = ReferenceType;
                    cmd.Parameters.Add("@UpdateTime", SqlType.DateTime).Value = UpdateTime;
                    cmd.Parameters.Add("@SizeKey", SqlType.NVarChar, 255).Value = SizeKey;
                    // InputOutput sends the timestamp held by the object and receives the value
                    // re-read after the update.
                    var paramTimestamp = cmd.Parameters.Add("@Timestamp", SqlType.Timestamp);
                    paramTimestamp.Direction = System.Data.ParameterDirection.InputOutput;
                    paramTimestamp.Value = Timestamp;
                    if (cmd.ExecuteNonQuery() == 0)
                        throw new System.Data.DBConcurrencyException("SizeChangedByAnotherUser");
                    // Storing the refreshed timestamp lets the next update on this same object
                    // match the row again.
                    Timestamp = (byte[])paramTimestamp.Value;
                }
                FieldManager.UpdateChildren(new object[] { this, cm.Connection });
            }
        }

        #endregion
        #region Adders/Removers
        /// <summary>
        /// Rules with priority 0 run first, and CSLA skips the priority 1 uniqueness check once an
        /// earlier rule fails. For example, an empty key fails Required, and no database query is
        /// made.
        /// </summary>
        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
            
            BusinessRules.AddRule(new Required(SizeKeyProperty)
            {
                Priority = 0
            });
            BusinessRules.AddRule(new POMaxLength(SizeKeyProperty, 255)
            {
                Priority = 0
            });
            // Checks the database for another size with the same key; see SizeExistsCommand.
            BusinessRules.AddRule(new SizeExistsCommand.UniqueSizeKeyRule(SizeKeyProperty)
            {
                Priority = 1
            });


        }
        /// <summary>
        /// Adds a new translation for the given language; it is stored on the next save through the
        /// child update.
        /// </summary>
        public void AddText(Language language, string sizeValue)
        {
            Translations.Add(SizeTranslation.CreateNew(language, sizeValue));
        }
        #endregion

        /// <summary>
        /// Serializable so the data portal can carry it to DataPortal_Fetch; SizeId1 is the id
        /// being fetched.
        /// </summary>
        [Serializable]
        private class GetSizeEditCriteria
        {
            private readonly long _sizeId;
            private GetSizeEditCriteria()
            { /* require use of factory method */ }

            public GetSizeEditCriteria(long sizeId)
            {
                this._sizeId = sizeId;
            }

            public long SizeId1
            {
                get { return _sizeId; }
            }
        }
        /// <summary>
        /// Serializable criteria carrying the id to be deleted to DataPortal_Delete.
        /// </summary>
        [Serializable]
        private class DeleteSizeCriteria
        {
            private readonly long _sizeId;
            private DeleteSizeCriteria()
            { /* require use of factory method */ }

            public DeleteSizeCriteria(long sizeId)
            {
                this._sizeId = sizeId;
            }

            public long SizeId1
            {
                get { return _sizeId; }
            }
        }

        public static SizeEdit CreateNew() {
            return DataPortal.Create<SizeEdit>();
        }
        
        /// <summary>
        /// Deletes without fetching first.
        /// </summary>
        public static void Delete(long sizeId)
        {
            try
            {
                DataPortal.Delete<SizeEdit>(new DeleteSizeCriteria(sizeId));

            }
            catch (DataPortalException ex)
            {
                // Unwraps the data portal exception so callers receive the business exception
                // itself, such as SizeInUseException, instead of the portal wrapper.
                throw ex.BusinessException;
            }
        }
    
        public static SizeEdit GetById(long sizeId){
            return DataPortal.Fetch<SizeEdit>(new GetSizeEditCriteria(sizeId));
        }
    }
}
