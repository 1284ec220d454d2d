/*
 * Represents one article text in one language and of one text type, as a CSLA child object whose
 * lifecycle the data portal drives. New objects come from NewArticleText through Child_Create,
 * which gives them a temporary negative id. Loaded objects come from GetArticleText through
 * Child_Fetch, which reads one reader row by column position. The owning Article saves each text
 * with Child_Insert, Child_Update or Child_DeleteSelf on its own open connection. Insert and
 * update copy the database id and timestamp back from output parameters, and a later update sends
 * that timestamp.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Properties;
using Beldelin.PromotionalOffice.Library.TableEnums;


namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ArticleText : DisposableBusinessBase<ArticleText>
    {
        #region fields
        /// <summary>
        /// Shared by all instances and starting at 0, so the first new text gets id -1, the next
        /// -2, and so on.
        /// </summary>
        static long _lastNewId;
        #endregion

        #region property descriptions

        private static PropertyInfo<long> ArticleLanguageIdProperty = RegisterProperty<long>(p => p.ArticleLanguageId);

        /// <summary>Containing the Language in which the Text was written</summary>
        private static PropertyInfo<Language> LanguageProperty = RegisterProperty<Language>(p => p.LanguageId);

        private static PropertyInfo<ArticleTextType> ArticleTextTypeProperty = RegisterProperty<ArticleTextType>(p => p.ArticleLanguageTypeId);

        private static PropertyInfo<string> ValueProperty = RegisterProperty<string>(p => p.Value);

        /// <summary>Timestamp as a precaution fo Concurrency issues</summary>
        private static PropertyInfo<byte[]> TimestampProperty = RegisterProperty<byte[]>(p => p.Timestamp);

        #endregion

        #region Constructors

        ArticleText() { /* require use of factory methods */ }

        void CreateUniqueId()
        {
            // Interlocked.Decrement changes the shared counter atomically, so texts created on
            // different threads still get distinct temporary ids. The value lasts only until
            // Child_Insert replaces it with the id the database returns.
            ArticleLanguageId = System.Threading.Interlocked.Decrement(ref _lastNewId);
        }

        #endregion

        #region properties getter+setter

        /// <summary>
        /// Marks this property as the primary key for designers and data binding: the first
        /// argument is the key flag, and the second, false, says it is not an identity.
        /// </summary>
        [System.ComponentModel.DataObjectField(true, false)]
        public long ArticleLanguageId
        {
            get
            {
                return GetProperty<long>(ArticleLanguageIdProperty);
            }
            private set
            {
                SetProperty(ArticleLanguageIdProperty, value);
            }
        }

        /// <summary>
        /// Holds a Language object. The private setter means only Child_Create and Child_Fetch set
        /// it, so the language stays fixed afterwards.
        /// </summary>
        public Language LanguageId
        {
            get
            {
                return GetProperty(LanguageProperty);
            }
            private set
            {
                SetProperty(LanguageProperty, value);
            }
        }

        public ArticleTextType ArticleLanguageTypeId
        {
            get
            {
                return GetProperty(ArticleTextTypeProperty);
            }
            set
            {
                SetProperty(ArticleTextTypeProperty, value);
            }
        }

        public string Value
        {
            get
            {
                return GetProperty(ValueProperty);
            }
            set
            {
                SetProperty(ValueProperty, value);
            }
        }

        /// <summary>
        /// Kept private: it carries the row version from fetch or insert to the next update and is
        /// not exposed to callers.
        /// </summary>
        byte[] Timestamp
        {
            get
            {
                return GetProperty(TimestampProperty);
            }
            set
            {
                SetProperty(TimestampProperty, value);
            }
        }



        #endregion

        #region Key

        protected override object GetIdValue()
        {
            // Joins id and language, so id -2 gives "-2:" followed by the language's string form.
            // Two texts share an identity only when both parts match.
            return String.Format("{0}:{1}", ArticleLanguageId, LanguageId);
        }

        #endregion

        #region Validation

        void AddCustomRules()
        {
        }

        void AddCommonRules()
        {
        }
        /// <summary>
        /// Common rules are added before custom ones, and both sets are run by
        /// BusinessRules.CheckRules after create and after fetch.
        /// </summary>
        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Creates a text whose Value is null, since this criteria constructor passes null for it.
        /// </summary>
        internal static ArticleText NewArticleText(ArticleTextType articleTextType, Language languageId)
        {
            return DataPortal.CreateChild<ArticleText>(new CreateArticleTextCriteria(articleTextType, languageId));
        }

        #endregion

        #region Data Access

        /// <summary>
        /// The reader must already be positioned on a row; ArticleTextList advances it and calls
        /// this once per row.
        /// </summary>
        internal static ArticleText GetArticleText(Csla.Data.SafeDataReader dr)
        {
            return DataPortal.FetchChild<ArticleText>(dr);
        }
        void Child_Create(CreateArticleTextCriteria criteria)
        {
            // The temporary id is set first, then the values from the criteria, and the rules are
            // checked once the object has all of them.
            CreateUniqueId();
            ArticleLanguageTypeId = criteria.ArticleTextType;
            LanguageId = criteria.Language;
            Value = criteria.Value;
            BusinessRules.CheckRules();
        }

        void Child_Fetch(Csla.Data.SafeDataReader dr)
        {
            // Inside BypassPropertyChecks the values load without per-property authorization and
            // rule checks, and the rules then run once after all fields are set.
            using (BypassPropertyChecks)
            {
                // Columns are read by position (0, 2, 5, 6 and 8), so the query that feeds this
                // reader must keep that column order. Column 2 holds a language code that
                // Language.GetLanguage turns into a Language.
                ArticleLanguageId = dr.GetInt64(0);
                LanguageId = Language.GetLanguage(dr.GetString(2));
                ArticleLanguageTypeId = (ArticleTextType)dr.GetInt32(5);
                Value = dr.GetString(6);
                Timestamp = (byte[])dr[8];
            }
            BusinessRules.CheckRules();
            
        }
        void Child_Insert(Devart.Data.SqlServer.SqlConnection cn, Article parent)
        {
            using (var cm = cn.CreateCommand())
            {
                // The stored command is prepared before parameters are added, and the output
                // parameters hold values only after execution.
                SQLArticleLanguage.CreateNew.PrepareSqlCommand(cm);
                AddInsertParameters(cm, parent);
                cm.ExecuteNonQuery();
                // Stores the row version and the real id returned by the database, replacing the
                // temporary negative id; later updates and deletes use these values.
                Timestamp = (byte[])cm.Parameters[CSLA_ArticleLanguage_InsertParameter.NewTimestamp.CreateParamString()].Value;
                ArticleLanguageId = (long)cm.Parameters[CSLA_ArticleLanguage_InsertParameter.NewArticleLanguageId.CreateParamString()].Value;
            }
        }

        void AddInsertParameters(Devart.Data.SqlServer.SqlCommand cm, Article parent)
        {
            // The foreign key is taken from the parent Article at the moment of insert.
            cm.Parameters.Add("@ArticleId", Devart.Data.SqlServer.SqlType.BigInt).Value = parent.ArticleId;
            // The language is stored as its two-letter ISO name, such as "de", the same kind of
            // code that Child_Fetch turns back into a Language.
            cm.Parameters.Add("@LanguageId", Devart.Data.SqlServer.SqlType.VarChar, 15).Value = LanguageId.Culture.TwoLetterISOLanguageName;
            cm.Parameters.Add("@ArticleLanguageTypeId", Devart.Data.SqlServer.SqlType.Int).Value =
                ArticleLanguageTypeId;
            // A size of Int32.MaxValue leaves the text length unbounded.
            cm.Parameters.Add("@Value", Devart.Data.SqlServer.SqlType.VarChar, Int32.MaxValue).Value = Value;
            // Added with the current timestamp, then switched to output and typed as a SQL
            // timestamp, so the command can return the new row version.
            cm.Parameters.AddWithValue(CSLA_ArticleLanguage_InsertParameter.NewTimestamp.CreateParamString(), Timestamp);
            cm.Parameters[CSLA_ArticleLanguage_InsertParameter.NewTimestamp.CreateParamString()].Direction = System.Data.ParameterDirection.Output;
            cm.Parameters[CSLA_ArticleLanguage_InsertParameter.NewTimestamp.CreateParamString()].SqlType = Devart.Data.SqlServer.SqlType.Timestamp;
            
            // The temporary id is only the starting value of an output parameter; the database id
            // is read back after execution.
            cm.Parameters.AddWithValue(CSLA_ArticleLanguage_InsertParameter.NewArticleLanguageId.CreateParamString(), ArticleLanguageId);
            cm.Parameters[CSLA_ArticleLanguage_InsertParameter.NewArticleLanguageId.CreateParamString()].Direction = System.Data.ParameterDirection.Output;
        }

        void Child_DeleteSelf(Devart.Data.SqlServer.SqlConnection con)
        {
            using (var cm = con.CreateCommand())
            {
                // Deletes by id alone; the timestamp is not part of this statement.
                cm.CommandText = "DELETE FROM ArticleLanguage where ArticleLanguageId = @ArticleLanguageId";
                cm.Parameters.Add("@ArticleLanguageId", Devart.Data.SqlServer.SqlType.BigInt).Value = ArticleLanguageId;
                cm.ExecuteNonQuery();
            }
        }
        void Child_Update(Devart.Data.SqlServer.SqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                // Uses the same order as insert: prepare, add parameters, execute, then read the
                // outputs.
                SQLArticleLanguage.Update.PrepareSqlCommand(cm);
                AddUpdateParameters(cm);
                cm.ExecuteNonQuery();
                // Refreshing the timestamp here means the next update sends the row version
                // produced by this update.
                Timestamp = (byte[])cm.Parameters[CSLA_ArticleLanguage_InsertParameter.NewTimestamp.CreateParamString()].Value;
                ArticleLanguageId = (long)cm.Parameters[CSLA_ArticleLanguage_InsertParameter.NewArticleLanguageId.CreateParamString()].Value;

            }
        }

        /// <summary>
        /// The only inputs are the id, the current timestamp and Value, so an update does not
        /// change language or text type.
        /// </summary>
        void AddUpdateParameters(Devart.Data.SqlServer.SqlCommand cm)
        {
            cm.Parameters.AddWithValue(CSLA_ArticleLanguage_UpdateParameter.ArticleLanguageId.CreateParamString(), ArticleLanguageId);
            cm.Parameters.AddWithValue(CSLA_ArticleLanguage_UpdateParameter.Timestamp.CreateParamString(), Timestamp);
            cm.Parameters.AddWithValue(CSLA_ArticleLanguage_UpdateParameter.Value.CreateParamString(), Value);
            cm.Parameters.AddWithValue(
                CSLA_ArticleLanguage_UpdateParameter.NewTimestamp.CreateParamString(), Timestamp);
            cm.Parameters[CSLA_ArticleLanguage_UpdateParameter.NewTimestamp.CreateParamString()].Direction = System.Data.ParameterDirection.Output;
            cm.Parameters[CSLA_ArticleLanguage_UpdateParameter.NewTimestamp.CreateParamString()].SqlType = Devart.Data.SqlServer.SqlType.Timestamp;
            cm.Parameters.AddWithValue(
                CSLA_ArticleLanguage_UpdateParameter.NewArticleLanguageId.CreateParamString(), ArticleLanguageId);
            cm.Parameters[CSLA_ArticleLanguage_UpdateParameter.NewArticleLanguageId.CreateParamString()].Direction = System.Data.ParameterDirection.Output;
        }

        #region Private Classes

        /// <summary>
        /// Carries the inputs for Child_Create through the data portal, so it is marked
        /// Serializable.
        /// </summary>
        [Serializable]
        internal class CreateArticleTextCriteria
        {
            readonly ArticleTextType _articleTextType;
            readonly Language _language;
            readonly string _textValue;

            CreateArticleTextCriteria()
            { /* require use of constructor */ }

            /// <summary>
            /// Leaves the text value null.
            /// </summary>
            public CreateArticleTextCriteria(ArticleTextType articleTextType, Language language)
                : this(articleTextType, language, null)
            {
            }

            public CreateArticleTextCriteria(ArticleTextType articleTextType,
                                       Language language, string textValue)
            {
                _articleTextType = articleTextType;
                _language = language;
                _textValue = textValue;
            }

            public string Value { get { return _textValue; } }

            public ArticleTextType ArticleTextType { get { return _articleTextType; } }

            public Language Language { get { return _language; } }

        }

        #endregion

        #endregion

        /// <summary>
        /// Public counterpart of the internal NewArticleText that also sets the initial text.
        /// </summary>
        public static ArticleText NewArticleText(ArticleTextType articletextType, Language language, string articleTextValue)
        {
            return DataPortal.CreateChild<ArticleText>(new CreateArticleTextCriteria(articletextType, language, articleTextValue));
        }
    }
}
