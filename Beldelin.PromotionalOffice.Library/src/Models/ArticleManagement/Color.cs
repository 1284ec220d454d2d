/*
 * Editable business objects for a color and its per-language texts, loaded from and saved to the
 * Color and ColorLanguage tables through the CSLA data portal. ColorEdit is the root: it fetches
 * the color row and its translations in one two-result-set command, and on insert or update writes
 * its own row first and then calls FieldManager.UpdateChildren with itself and the open
 * connection. That call reaches ColorTranslationCollection, whose items insert, update or delete
 * their ColorLanguage rows using the parent's ColorId. Concurrency on the color row is guarded by
 * its rowversion, and translations rerun a Language rule across the whole list whenever any item's
 * language changes.
 */
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Interfaces;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    #region ColorTranslation

    /// <summary>
    /// A single text for a color in one language, held as a child of ColorTranslationCollection;
    /// its id is temporary until the row is inserted.
    /// </summary>
    [Serializable()]
    public class ColorTranslation : BusinessBase<ColorTranslation>, IDuplicateCheckable
    {
        #region Businessproperties

        public static PropertyInfo<long> ColorTranslationIdProperty = RegisterProperty<long>(p => p.ColorTranslationId);
        public long ColorTranslationId
        {
            get { return GetProperty(ColorTranslationIdProperty); }
            private set { SetProperty(ColorTranslationIdProperty, value); }
        }

        public static PropertyInfo<Language> LanguageProperty = RegisterProperty<Language>(p => p.Language);
        public Language Language
        {
            get { return GetProperty(LanguageProperty); }
            set { SetProperty(LanguageProperty, value); }
        }

        public static PropertyInfo<string> ValueProperty = RegisterProperty<string>(p => p.Value);
        public string Value
        {
            get { return GetProperty(ValueProperty); }
            set { SetProperty(ValueProperty, value); }
        }

        #endregion

        #region Bussinesslogic

        #region Initialize

        private ColorTranslation()
        {
        }
        #endregion
        #region Create
        /// <summary>
        /// Shared by every translation in the process and decremented atomically, so unsaved items
        /// get distinct negative ids (-1, -2, …) that keep Equals from treating two new items as
        /// the same until Child_Insert assigns the database identity.
        /// </summary>
        private static long _newId;

        /// <summary>
        /// Carries the language and text into Child_Create; the private parameterless constructor
        /// serves serialization only.
        /// </summary>
        [Serializable()]
        private class CreateColorTranslationCriteria
        {
            private readonly Language _language;
            public Language Language
            {
                get { return _language; }
            }

            private readonly string _value;
            public string Value
            {
                get { return _value; }
            }

            private CreateColorTranslationCriteria()
            {
            }

            public CreateColorTranslationCriteria(Language language, string value)
            {
                _language = language;
                _value = value;
            }
        }

        /// <summary>
        /// Property checks are bypassed so assigning the initial values does not run rules or mark
        /// fields dirty one by one; base.Child_Create then runs the rules once and marks the object
        /// new.
        /// </summary>
        private void Child_Create(CreateColorTranslationCriteria criteria)
        {
            using (BypassPropertyChecks)
            {
                ColorTranslationId = Interlocked.Decrement(ref _newId);
                Language = criteria.Language;
                Value = criteria.Value;
            }

            base.Child_Create();
        }
        #endregion

        #region DataKilling

        /// <summary>
        /// Reached through the parent's FieldManager.UpdateChildren for items removed from the
        /// collection, using the connection the parent already opened; the parent argument is part
        /// of the signature UpdateChildren passes but is not read here.
        /// </summary>
        private void Child_DeleteSelf(ColorEdit parentColor, Devart.Data.SqlServer.SqlConnection con)
        {
            using (Devart.Data.SqlServer.SqlCommand cmd = con.CreateCommand())
            {
                cmd.CommandText = "DELETE FROM ColorLanguage where ColorLanguageId = @ColorLanguageId";
                cmd.Parameters.Add("@ColorLanguageId", SqlType.BigInt).Value = ColorTranslationId;

                cmd.ExecuteNonQuery();
            }
        }
        #endregion
        #region Fetching

        /// <summary>
        /// Reads the current row only, with columns in the order of the second SELECT in
        /// ColorEdit's fetch: id, language, value; the language string goes through an explicit
        /// conversion to Language.
        /// </summary>
        private void Child_Fetch(SafeDataReader reader)
        {
            using (BypassPropertyChecks)
            {

                ColorTranslationId = reader.GetInt64(0);
                Language = (Language)reader.GetString(1);
                Value = reader.GetString(2);
            }
        }
        #endregion
        #region Inserting

        /// <summary>
        /// Must run after the parent row exists, because ColorId is read from the parent; ColorEdit
        /// calls UpdateChildren only after it has set its own ColorId.
        /// </summary>
        private void Child_Insert(ColorEdit parentColor, Devart.Data.SqlServer.SqlConnection connection)
        {
            using (BypassPropertyChecks)
            using (Devart.Data.SqlServer.SqlCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText =
                    "INSERT INTO dbo.ColorLanguage ([ColorId], [Language], [Value]) VALUES (@ColorId, @Language, @Value)\r\nSET @NewColorLanguageId=SCOPE_IDENTITY()";

                cmd.Parameters.Add("@ColorId", SqlType.BigInt).Value = parentColor.ColorId;
                cmd.Parameters.Add("@Language", SqlType.VarChar, 15).Value = Language;
                cmd.Parameters.Add("@Value", SqlType.VarChar, Int32.MaxValue).Value = Value;


                Devart.Data.SqlServer.SqlParameter idParameter =
                    cmd.Parameters.Add("@NewColorLanguageId", SqlType.BigInt);
                idParameter.Direction = ParameterDirection.Output;

                cmd.ExecuteNonQuery();

                // Replaces the temporary negative id, so later saves take the Child_Update path
                // and match the row by this id.
                ColorTranslationId = (long)idParameter.Value;


            }
        }
        #endregion
        #region Updating

        /// <summary>
        /// Updates the row matched by its id with the current language and text; no rowversion is
        /// checked for translations.
        /// </summary>
        private void Child_Update(ColorEdit parent, Devart.Data.SqlServer.SqlConnection connection)
        {
            using (BypassPropertyChecks)
            using (Devart.Data.SqlServer.SqlCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText =
                    "UPDATE ColorLanguage SET Language=@Language, Value=@Value WHERE ColorLanguageId=@ColorLanguageId";

                cmd.Parameters.Add("Language", SqlType.VarChar, 15).Value = Language;
                cmd.Parameters.Add("@Value", SqlType.VarChar, Int32.MaxValue).Value = Value;
                cmd.Parameters.Add("@ColorLanguageId", SqlType.BigInt).Value = ColorTranslationId;

                cmd.ExecuteNonQuery();
            }
        }
        #endregion

        #endregion

        #region Factorymethods

        /// <summary>
        /// Public entry for a new, unsaved translation; it is created locally by the child data
        /// portal without touching the database.
        /// </summary>
        public static ColorTranslation CreateNew(Language language, string value)
        {
            return DataPortal.CreateChild<ColorTranslation>(new CreateColorTranslationCriteria(language, value));
        }

        /// <summary>
        /// Expects the reader already positioned on a row; the collection's loop advances it.
        /// </summary>
        internal static ColorTranslation Load(SafeDataReader reader)
        {
            return DataPortal.FetchChild<ColorTranslation>(reader);
        }


        #endregion
        /// <summary>
        /// Equality is by id alone, so two objects loaded from the same row compare equal, and
        /// unsaved items differ only through their distinct negative ids.
        /// </summary>
        public override bool Equals(object obj)
        {
            ColorTranslation color = obj as ColorTranslation;
            return color != null && color.ColorTranslationId.Equals(ColorTranslationId);
        }

        #region BusinessRules

        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
            // The rule is attached to Language only; its result depends on the other items under
            // the same parent, which is why the collection reruns it on every item.
            BusinessRules.AddRule(new DuplicateCheckRule(LanguageProperty));
        }

        protected override object GetIdValue()
        {
            return base.GetIdValue();
        }
        #endregion

        #region IDuplicateCheckable

        /// <summary>
        /// Lets the collection force the Language rule to rerun on this item when a sibling's
        /// language changes.
        /// </summary>
        internal void CheckForDuplicates()
        {
            BusinessRules.CheckRules(LanguageProperty);
        }

        /// <summary>
        /// Exposes the CSLA parent, the owning collection, through the interface so the rule can
        /// reach the sibling translations.
        /// </summary>
        IParent IDuplicateCheckable.Parent
        {
            get { return Parent; }
        }

        #endregion
    }

    #endregion

    #region ColorTranslationCollection

    /// <summary>
    /// The editable list of a color's translations, owned by ColorEdit's Translations property.
    /// </summary>
    [Serializable()]
    public class ColorTranslationCollection : BusinessBindingListBase<ColorTranslationCollection, ColorTranslation>
    {

        private ColorTranslationCollection()
        {
            // Allows binding controls to edit, add and remove rows directly.
            AllowEdit = true;
            AllowNew = true;
            AllowRemove = true;
        }

        /// <summary>
        /// Used when a bound control adds a row: the new item starts in the default language with
        /// an empty text.
        /// </summary>
        protected override object AddNewCore()
        {
            ColorTranslation newColorTranslation = ColorTranslation.CreateNew(Language.DefaultLanguage, "");
            Add(newColorTranslation);
            return newColorTranslation;
        }
        /// <summary>
        /// Change notifications are off while filling so bound controls see one refresh rather than
        /// one per row; the loop reads to the end of the current result set.
        /// </summary>
        private void Child_Fetch(SafeDataReader reader)
        {
            RaiseListChangedEvents = false;
            while (reader.Read())
            {
                Add(ColorTranslation.Load(reader));
            }
            RaiseListChangedEvents = true;
        }

        internal static ColorTranslationCollection CreateNew()
        {
            return DataPortal.CreateChild<ColorTranslationCollection>();
        }
        internal static ColorTranslationCollection Load(SafeDataReader reader)
        {
            return DataPortal.FetchChild<ColorTranslationCollection>(reader);
        }
        /// <summary>
        /// A language change on one item can create or remove a clash with any other item, so the
        /// Language rule is rerun on every item, not only the one that changed; other property
        /// changes skip this.
        /// </summary>
        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            if (e.PropertyChangedArgs != null && e.PropertyChangedArgs.PropertyName == "Language")
            {
                foreach (ColorTranslation translation in this)
                    translation.CheckForDuplicates();
            }
            base.OnChildChanged(e);
        }
    }
    #endregion

    #region ColorEdit

    /// <summary>
    /// The root object for one color, holding its key, reference type, usage count, rowversion and
    /// translations.
    /// </summary>
    [Serializable()]
    public class ColorEdit : BusinessBase<ColorEdit>, IColor
    {
        #region BusinessProperties

        public static PropertyInfo<long> ColorIdProperty = RegisterProperty<long>(p => p.ColorId);
        public long ColorId
        {
            get { return GetProperty(ColorIdProperty); }
            set { SetProperty(ColorIdProperty, value); }
        }

        public static PropertyInfo<SmartDate> UpdateTimeProperty = RegisterProperty<SmartDate>(p => p.UpdateTime);
        public SmartDate UpdateTime
        {
            get { return GetProperty(UpdateTimeProperty); }
            set { SetProperty(UpdateTimeProperty, value); }
        }

        public static PropertyInfo<PrimaryReferenceType> ReferenceTypeProperty = RegisterProperty<PrimaryReferenceType>(p => p.ReferenceType);
        public PrimaryReferenceType ReferenceType
        {
            get { return GetProperty(ReferenceTypeProperty); }
            set { SetProperty(ReferenceTypeProperty, value); }
        }


        public static PropertyInfo<string> ColorKeyProperty = RegisterProperty<string>(p => p.ColorKey);
        public string ColorKey
        {
            get { return GetProperty(ColorKeyProperty); }
            set { SetProperty(ColorKeyProperty, value); }
        }

        /// <summary>
        /// Filled on fetch from the number of LinkArticleColorSize rows that reference this color;
        /// inserts store 0 regardless of this value.
        /// </summary>
        public static PropertyInfo<int> CountProperty = RegisterProperty<int>(p => p.Count);
        public int Count
        {
            get { return GetProperty(CountProperty); }
            set { SetProperty(CountProperty, value); }
        }

        /// <summary>
        /// The row's 8-byte rowversion, compared on update to detect changes made by others since
        /// this object was loaded.
        /// </summary>
        public static PropertyInfo<byte[]> TimestampProperty = RegisterProperty<byte[]>(p => p.Timestamp);
        public byte[] Timestamp
        {
            get { return GetProperty(TimestampProperty); }
            set { SetProperty(TimestampProperty, value); }
        }

        /// <summary>
        /// Registered as a child so CSLA tracks its dirty and valid state; it has no setter and is
        /// assigned only through LoadProperty in create, fetch and delete.
        /// </summary>
        public static PropertyInfo<ColorTranslationCollection> TranslationsProperty = RegisterProperty<ColorTranslationCollection>(p => p.Translations, RelationshipTypes.Child);
        public ColorTranslationCollection Translations
        {
            get { return GetProperty(TranslationsProperty); }
        }
        #endregion


        #region BusinessLogic
        #region Initialize

        private ColorEdit()
        {
            /* require use of factory methods */

        }

        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();
            // In CSLA, once a priority-0 rule fails the higher-priority ones are skipped, so the
            // uniqueness check runs only for a present key of at most 255 characters, matching the
            // NVarChar(255) column parameter.
            BusinessRules.AddRule(new Required(ColorKeyProperty) { Priority = 0 });
            BusinessRules.AddRule(new POMaxLength(ColorKeyProperty, 255) { Priority = 0 });
            BusinessRules.AddRule(new ColorExistsCommand.UniqueColorKeyRule(ColorKeyProperty) { Priority = 1 });
        }

        #endregion

        #region Inserting

        /// <summary>
        /// Appends an unsaved translation; it is written to the database on the next save of this
        /// color.
        /// </summary>
        public void AddText(Language language, string value)
        {
            Translations.Add(ColorTranslation.CreateNew(language, value));
        }
        #endregion

        #region Create
        /// <summary>
        /// RunLocal keeps creation on the client, since it only builds objects and reads nothing
        /// from the database.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            using (BypassPropertyChecks)
            {
                // A new color always starts with one translation in the default language with an
                // empty text.
                LoadProperty(TranslationsProperty, ColorTranslationCollection.CreateNew());
                Translations.Add(ColorTranslation.CreateNew(Language.DefaultLanguage, ""));
            }
            base.DataPortal_Create();
        }
        #endregion

        #region DataAccess
        #region Get/Fetch
        [Serializable()]
        private class GetColorEditCriteria
        {
            private readonly long _colorId;
            public long ColorId
            {
                get { return _colorId; }
            }
            private GetColorEditCriteria() { }

            public GetColorEditCriteria(long colorId)
            {
                _colorId = colorId;
            }
        }

        /// <summary>
        /// One command returns two result sets: the color row first, then its translations, so both
        /// are read from a single reader.
        /// </summary>
        private void DataPortal_Fetch(GetColorEditCriteria criteria)
        {
            using (BypassPropertyChecks)
            using (var connMgr = Database.GetConnectionManager())
            {

                using (var cmdGetColor = connMgr.CreateCommand())
                {
                    cmdGetColor.CommandText =
                    "SELECT ColorId, UpdateTime, PrimaryReferenceTypeId,[Count] = (SELECT COUNT(*) FROM [LinkArticleColorSize] WHERE [LinkArticleColorSize].[ColorId] = @ColorId), [TIMESTAMP], [ColorKey] FROM Color WHERE ColorId = @ColorId\r\nSELECT ColorLanguageId, [Language], [Value] FROM ColorLanguage WHERE ColorId=@ColorId"
                    ;
                    cmdGetColor.Parameters.Add("@ColorId", SqlType.BigInt).Value = criteria.ColorId;

                    using (var dr = cmdGetColor.ExecuteSafeReader())
                    {
                        // The first result set holds at most one row, since it is filtered by
                        // ColorId.
                        dr.Read();
                        ColorId = dr.GetInt64(0);
                        UpdateTime = dr.GetSmartDate(1);
                        ReferenceType = (PrimaryReferenceType)dr.GetInt32(2);
                        Count = dr.GetInt32(3);
                        Timestamp = new byte[8];
                        // Copies exactly 8 bytes, the width of a SQL Server rowversion.
                        dr.GetBytes(4, 0, Timestamp, 0, 8);
                        ColorKey = dr.GetString(5);

                        // Moves the reader to the ColorLanguage rows, which the collection reads
                        // to the end.
                        dr.NextResult();

                        LoadProperty(TranslationsProperty, ColorTranslationCollection.Load(dr));
                    }
                }
            }
        }

        #endregion

        #region Insert

        /// <summary>
        /// Writes the color row first, then the translations, because each translation insert needs
        /// the new ColorId.
        /// </summary>
        protected override void DataPortal_Insert()
        {
            using (var connMgr = Database.GetConnectionManager())
            {
                using (Devart.Data.SqlServer.SqlCommand cmd = connMgr.CreateCommand())
                {
                        cmd.CommandText =
                        "INSERT INTO dbo.Color (UpdateTime, PrimaryReferenceTypeId, Count, ColorKey) VALUES(GetDate(), @PrimaryReferenceType, 0, @ColorKey)" +
                        "SET @NewId =SCOPE_IDENTITY()" +
                        "SELECT @NewTimestamp=TIMESTAMP,@NewUpdateTime=UpdateTime FROM Color WHERE ColorId=@NewId"
                        ;
                    cmd.Parameters.Add("@PrimaryReferenceType", SqlType.Int).Value = ReferenceType;

                    Devart.Data.SqlServer.SqlParameter id = cmd.Parameters.Add("@NewId", SqlType.BigInt);
                    id.Direction = ParameterDirection.Output;

                    Devart.Data.SqlServer.SqlParameter timestamp = cmd.Parameters.Add("@NewTimestamp", SqlType.Timestamp);
                    timestamp.Direction = ParameterDirection.Output;

                    Devart.Data.SqlServer.SqlParameter updateTime = cmd.Parameters.Add("@NewUpdateTime", SqlType.DateTime);
                    updateTime.Direction = ParameterDirection.Output;

                    cmd.Parameters.Add("@ColorKey", SqlType.NVarChar, 255).Value = ColorKey;

                    cmd.ExecuteNonQuery();
                    // After this the object holds the database id, time and rowversion, so a later
                    // DataPortal_Update compares against the values just written.
                    ColorId = (long)id.Value;
                    UpdateTime = new SmartDate((DateTime)updateTime.Value);
                    Timestamp = new byte[8];
                    Timestamp = (byte[])timestamp.Value;

                }

                // Runs inside the same connection manager, so translations are saved on the
                // connection used for the color row.
                FieldManager.UpdateChildren(this, connMgr.Connection);
            }
        }
        #endregion

        #region Delete
        /// <summary>
        /// Unwraps the data portal's wrapper so callers receive the business exception itself, such
        /// as ColorInUseException.
        /// </summary>
        public static void Delete(long colorId)
        {
            try
            {
                DataPortal.Delete<ColorEdit>(new DeleteDBColorEditCriteria(colorId));
            }
            catch (DataPortalException colEx)
            {
                throw colEx.BusinessException;
            }
        }

        /// <summary>
        /// Deleting a loaded object reuses the criteria-based delete with this object's id.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(new DeleteDBColorEditCriteria(ColorId));
        }
        [Serializable()]
        private class DeleteDBColorEditCriteria
        {
            private readonly long _colorId;
            public long ColorId
            {
                get { return _colorId; }
            }
            private DeleteDBColorEditCriteria() { }

            public DeleteDBColorEditCriteria(long colorId)
            {
                _colorId = colorId;
            }
        }

        /// <summary>
        /// Runs inside a transaction scope, so the check for links and the delete commit or roll
        /// back together.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        private void DataPortal_Delete(DeleteDBColorEditCriteria criteria)
        {
            using (var connMgr = Database.GetConnectionManager())
            {
                using (Devart.Data.SqlServer.SqlCommand cmdDeleteColor = connMgr.CreateCommand())
                {
                    // If any LinkArticleColorSize row still references the color, RAISERROR with
                    // severity 16 makes the command fail and the DELETE is not run.
                    cmdDeleteColor.CommandText = "\r\nDECLARE @rowcount int;\r\nSELECT @rowcount=COUNT(ColorId) FROM LinkArticleColorSize WHERE ColorId=@ColorId;\r\nif @rowcount > 0\r\n    RAISERROR(N'ColorInUse',16,1);\r\nelse\r\n    DELETE FROM Color where ColorId=@ColorId"
                    ;
                    cmdDeleteColor.Parameters.Add("@ColorId", SqlType.BigInt).Value = criteria.ColorId;

                    try
                    {
                        cmdDeleteColor.ExecuteNonQuery();
                    }
                    catch
                    {
                        // Any failure from the command, the usage error included, is rethrown as
                        // ColorInUseException.
                        throw new ColorInUseException();
                    }
                }
                // Leaves the object with an empty translation list once the color row is gone.
                LoadProperty(TranslationsProperty, ColorTranslationCollection.CreateNew());
            }
        }
        #endregion

        #region Update
        protected override void DataPortal_Update()
        {
            using (var connMgr = Database.GetConnectionManager())
            {
                using (Devart.Data.SqlServer.SqlCommand cmd = connMgr.CreateCommand())
                {
                    // The WHERE clause matches only when the stored rowversion still equals the
                    // one loaded, so a concurrent change makes the update touch no rows; the
                    // following SELECT reads the current rowversion back either way, so a
                    // zero row count is refused before that rowversion is taken.
                    cmd.CommandText =
                    "UPDATE Color SET PrimaryReferenceTypeId=@PrimaryReferenceType, Count=@Count, UpdateTime=GETDATE(), [ColorKey]=@ColorKey WHERE ColorId=@ColorId AND [Timestamp] = @Timestamp\r\nSELECT @Timestamp=[TIMESTAMP] FROM Color WHERE ColorId=@ColorId"
                    ;
                    cmd.Parameters.Add("@ColorId", SqlType.BigInt).Value = ColorId;
                    cmd.Parameters.Add("@PrimaryReferenceType", SqlType.Int).Value = ReferenceType;
                    cmd.Parameters.Add("@Count", SqlType.Int).Value = Count;

                    // InputOutput sends the loaded rowversion for the WHERE comparison and
                    // receives the new one from the trailing SELECT.
                    Devart.Data.SqlServer.SqlParameter timestamp = cmd.Parameters.Add("@Timestamp", SqlType.Timestamp);
                    timestamp.Direction = ParameterDirection.InputOutput;
                    timestamp.Value = Timestamp;

                    cmd.Parameters.Add("@ColorKey", SqlType.NVarChar, 255).Value = ColorKey;

                    if (cmd.ExecuteNonQuery() == 0)
                        throw new System.Data.DBConcurrencyException("ColorChanged");
                    Timestamp = (byte[])timestamp.Value;

                }

                // Saves the translation changes only after the color row update has passed the
                // rowversion check.
                FieldManager.UpdateChildren(this, connMgr.Connection);

            }


        }
        #endregion
        #endregion

        #endregion

        #region FactoryMethods

        /// <summary>
        /// Builds a new color locally with one default-language translation, as set up in
        /// DataPortal_Create.
        /// </summary>
        public static ColorEdit CreateNew()
        {
            return DataPortal.Create<ColorEdit>();
        }

        /// <summary>
        /// Loads the color and all its translations by id through DataPortal_Fetch.
        /// </summary>
        public static ColorEdit GetById(long colorId)
        {
            return DataPortal.Fetch<ColorEdit>(new GetColorEditCriteria(colorId));
        }

        #endregion

    }

    #endregion
}
