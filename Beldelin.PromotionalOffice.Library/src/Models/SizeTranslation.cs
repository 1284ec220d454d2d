/*
 * Holds one translated value of a size in one language, as a CSLA child object stored in the
 * SizeLanguage table. A new object comes from CreateNew with a negative temporary id, and a stored
 * one is loaded from a reader through Load. The parent saves it through Child_Insert, Child_Update
 * or Child_DeleteSelf on a connection the parent supplies, and the insert replaces the temporary
 * id with the database identity. A duplicate-check rule on the language lets the owning collection
 * flag two translations that share a language. Equality compares ids only.
 */
using System;
using System.Text;
using Csla;
using Csla.Data;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Common;
using Devart.Data.SqlServer;
using System.Threading;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;

namespace Beldelin.PromotionalOffice.Library.Models
{
    [Serializable()]
    public class SizeTranslation : BusinessBase<SizeTranslation>, IDuplicateCheckable
    {
        public static PropertyInfo<long> SizeTranslationIdProperty = RegisterProperty<long>(p => p.SizeTranslationId);
        /// <summary>
        /// Counter shared by every instance in the process. It is decremented before each use, so
        /// the first new objects get -1, then -2, and so on.
        /// </summary>
        private static long _newId;
        public long SizeTranslationId
        {
            get { return GetProperty(SizeTranslationIdProperty); }
            set { SetProperty(SizeTranslationIdProperty, value); }
        }

        /// <summary>
        /// Private, unlike the other property infos, yet it is the property that the duplicate rule
        /// and CheckForDuplicates work on.
        /// </summary>
        private static PropertyInfo<Language> LanguageProperty = RegisterProperty<Language>(p => p.LanguageId);
        public Language LanguageId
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

        /// <summary>
        /// MarkNew flags the object as new and dirty, so the next save of its parent sends it to
        /// Child_Insert instead of Child_Update.
        /// </summary>
        public void SetAsNew()
        {
            this.MarkNew();
        }

        public string ShortShowString
        {
            get
            {
                return "test";
            }
        }

        /// <summary>
        /// Carries the language and the size value through DataPortal.CreateChild to Child_Create;
        /// the private parameterless constructor is there for serialization.
        /// </summary>
        [Serializable]
        private class CreateDBSizeLanguageCriteria
        {
            private readonly Language _language;
            private readonly string _sizeValue;

            private CreateDBSizeLanguageCriteria() { }

            public CreateDBSizeLanguageCriteria(Language language, string sizeValue)
            {
                _language = language;
                _sizeValue = sizeValue;
            }

            public Language Language
            {
                get { return _language; }
            }

            public string SizeValue
            {
                get { return _sizeValue; }
            }
        }

        /// <summary>
        /// BypassPropertyChecks sets the values without authorization or rule checks, and
        /// Interlocked keeps the id decrement atomic across threads. The base Child_Create call
        /// that follows runs the business rules.
        /// </summary>
        private void Child_Create(CreateDBSizeLanguageCriteria criteria)
        {
            using (BypassPropertyChecks)
            {
                SizeTranslationId = Interlocked.Decrement(ref _newId);
                LanguageId = criteria.Language;
                this.Value = criteria.SizeValue;
            }

            base.Child_Create();
        }

        /// <summary>
        /// Deletes the row whose SizeLanguageId equals this object's id, using the connection the
        /// parent passes in.
        /// </summary>
        private void Child_DeleteSelf(SizeEdit parentSize, SqlConnection con)
        {
            using (var cmd = con.CreateCommand())
            {
                cmd.CommandText = "DELETE FROM SizeLanguage where SizeLanguageId = @SizeLanguageId";
                cmd.Parameters.Add("@SizeLanguageId", SqlType.BigInt).Value = this.SizeTranslationId;

                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Expects the reader to be on a row with id, language text and value in columns 0 to 2;
        /// the language text becomes a Language through an explicit cast.
        /// </summary>
        private void Child_Fetch(SafeDataReader reader)
        {
            using (BypassPropertyChecks)
            {
                SizeTranslationId = reader.GetInt64(0);
                LanguageId = (Beldelin.PromotionalOffice.Common.Language)reader.GetString(1);
                Value = reader.GetString(2);
            }
        }

        private void Child_Insert(SizeEdit parentSize, SqlConnection connection)
        {
            
            using (BypassPropertyChecks)
            {
                using (var cmd = connection.CreateCommand())
                {
                    // SCOPE_IDENTITY returns the identity created by this insert in the same
                    // scope, and the output parameter brings it back.
                    cmd.CommandText = "INSERT INTO dbo.SizeLanguage ([SizeId], [Language], [Value]) VALUES (@SizeId, @Language, @Value)\r\nSET @NewSizeLanguageId=SCOPE_IDENTITY()";
                    cmd.Parameters.Add("@SizeId", SqlType.BigInt).Value = parentSize.SizeId;
                    cmd.Parameters.Add("@Language", SqlType.VarChar, 15).Value = LanguageId;
                    cmd.Parameters.Add("@Value", SqlType.VarChar, int.MaxValue).Value = this.Value;
                    cmd.Parameters.Add("@NewSizeLanguageId", SqlType.BigInt).Direction = System.Data.ParameterDirection.Output;

                    cmd.ExecuteNonQuery();

                    // Replaces the negative temporary id with the database id, so later updates
                    // and deletes find the row.
                    this.SizeTranslationId = (long)cmd.Parameters["@NewSizeLanguageId"].Value;
                }
            }
        }

        /// <summary>
        /// Writes the language and the value back to the row with this object's id.
        /// </summary>
        private void Child_Update(SizeEdit parent, SqlConnection connection)
        {
            using (BypassPropertyChecks)
            {
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = @"UPDATE SizeLanguage SET Language=@Language, Value=@Value WHERE SizeLanguageId=@SizeLanguageId";
                    cmd.Parameters.Add("@Language", SqlType.VarChar, 15).Value = LanguageId;
                    cmd.Parameters.Add("@Value", SqlType.VarChar, int.MaxValue).Value = this.Value;
                    cmd.Parameters.Add("@SizeLanguageId", SqlType.BigInt).Value = SizeTranslationId;

                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Two translations are equal when their ids match, so two new objects with different
        /// negative ids are never equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var child = obj as SizeTranslation;
            if (child == null)
                return false;
            return child.SizeTranslationId.Equals(this.SizeTranslationId);
        }


        /// <summary>
        /// New translations go through the data portal's child create, so Child_Create gives them a
        /// temporary id.
        /// </summary>
        public static SizeTranslation CreateNew(Language language, string sizeValue)
            {
                return DataPortal.CreateChild<SizeTranslation>(new CreateDBSizeLanguageCriteria(language, sizeValue));
            } 
        
        private SizeTranslation() { }

        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();

            // The collection re-runs this rule on every item whenever any item's language changes.
            BusinessRules.AddRule(new DuplicateCheckRule(LanguageProperty));
        }

        /// <summary>
        /// Re-evaluates the rules for the language property only, so an item's duplicate state can
        /// change after a sibling has changed.
        /// </summary>
        internal void CheckForDuplicates()
        {
            this.BusinessRules.CheckRules(LanguageProperty);
        }

        /// <summary>
        /// Explicit interface implementation that passes the CSLA Parent to IDuplicateCheckable
        /// consumers.
        /// </summary>
        Csla.Core.IParent IDuplicateCheckable.Parent
        {
            get { return Parent; }
        }

        /// <summary>
        /// Builds one object from the reader's current row through Child_Fetch; it does not advance
        /// the reader.
        /// </summary>
        internal static SizeTranslation Load(SafeDataReader reader)
        {
            return DataPortal.FetchChild<SizeTranslation>(reader);
        }
    }
}
