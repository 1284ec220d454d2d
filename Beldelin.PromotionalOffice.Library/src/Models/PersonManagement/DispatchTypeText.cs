/*
 * Represents one language's show value and description of a dispatch type as a CSLA child object
 * that maps onto a DispatchTypeTranslation row. Instances come through the data portal: CreateNew
 * builds a fresh entry with a negative temporary id, and Load reads one from the current row of a
 * reader the caller has already advanced. When the parent DispatchTypeEdit saves, the data portal
 * routes each child to Child_Insert, Child_Update or Child_DeleteSelf by its state. It passes
 * along the parent and the connection manager, so every row is written through the parent's
 * connection.
 */
using System;
using System.Data;
using System.Threading;
using Csla;
using Csla.Data;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Translation;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    /// <summary>
    /// One translated show value and description of a dispatch type for a single language, saved
    /// as a child row of its dispatch type.
    /// </summary>
    [Serializable]
    public class DispatchTypeText : BusinessBase<DispatchTypeText>, ILocalizationItem
    {
        /// <summary>
        /// Gives unsaved entries negative temporary ids (-1, -2, ...) until the insert replaces them.
        /// </summary>
        private static long _nextId;

        /// <summary>
        /// The constructor is private so that instances are made by the data portal through
        /// CreateNew and Load.
        /// </summary>
        private DispatchTypeText()
        {
        }

        #region Properties

        public static readonly PropertyInfo<long> DispatchTypeTextIdProperty = RegisterProperty<long>(p => p.DispatchTypeTextId);
        public long DispatchTypeTextId
        {
            get { return GetProperty(DispatchTypeTextIdProperty); }
            private set { SetProperty(DispatchTypeTextIdProperty, value); }
        }

        public static readonly PropertyInfo<Language> LanguageProperty = RegisterProperty<Language>(p => p.Language);
        public Language Language
        {
            get { return GetProperty(LanguageProperty); }
            set { SetProperty(LanguageProperty, value); }
        }

        public static readonly PropertyInfo<string> ShowProperty = RegisterProperty<string>(p => p.Show, DefaultTranslationTags.Show);
        public string Show
        {
            get { return GetProperty(ShowProperty); }
            set { SetProperty(ShowProperty, value); }
        }

        public static readonly PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description, DefaultTranslationTags.Description);
        public string Description
        {
            get { return GetProperty(DescriptionProperty); }
            set { SetProperty(DescriptionProperty, value); }
        }
        #endregion

        protected override void AddBusinessRules()
        {
            // The lengths match the columns of DispatchType and DispatchTypeTranslation.
            BusinessRules.AddRule(new LanguageRequiredRule(LanguageProperty) { Priority = 1 });
            // Show and Description are required, so the empty strings that
            // DispatchTypeTextCollection.AddNewCore supplies leave a new entry invalid until both
            // are filled.
            BusinessRules.AddRule(new Required(ShowProperty) { Priority = 1 });
            BusinessRules.AddRule(new Required(DescriptionProperty) { Priority = 1 });
            BusinessRules.AddRule(new POMaxLength(ShowProperty, 20) { Priority = 1 });
            BusinessRules.AddRule(new POMaxLength(DescriptionProperty, 255) { Priority = 1 });
            base.AddBusinessRules();
        }

        #region Methods

        /// <summary>
        /// Carries the three start values into Child_Create as the single criteria object that
        /// DataPortal.CreateChild passes along.
        /// </summary>
        [Serializable]
        private class CreateDispatchTypeTextCriteria
        {
            public CreateDispatchTypeTextCriteria(Language language, string show, string description)
            {
                Language = language;
                Show = show;
                Description = description;
            }

            public Language Language { get; private set; }
            public string Show { get; private set; }
            public string Description { get; private set; }
        }

        internal static DispatchTypeText CreateNew(Language language, string show, string description)
        {
            return DataPortal.CreateChild<DispatchTypeText>(new CreateDispatchTypeTextCriteria(language, show, description));
        }

        private void Child_Create(CreateDispatchTypeTextCriteria criteria)
        {
            // BypassPropertyChecks lets the private id setter and the other setters run without
            // authorization and rule checks while the start values are loaded.
            using (BypassPropertyChecks)
            {
                DispatchTypeTextId = Interlocked.Decrement(ref _nextId);
                Language = criteria.Language;
                Show = criteria.Show;
                Description = criteria.Description;
            }
            // base.Child_Create runs the business rules once the values are in, so a new entry
            // with empty texts shows its broken Required rules straight away.
            base.Child_Create();
        }

        internal static DispatchTypeText Load(SafeDataReader safeDataReader)
        {
            // The reader must already be positioned on the row to read; only that row is read, and
            // the reader is not advanced here.
            return DataPortal.FetchChild<DispatchTypeText>(safeDataReader);
        }

        private void Child_Fetch(SafeDataReader reader)
        {
            using (BypassPropertyChecks)
            {
                // Columns by position: id, language code, show, description.
                DispatchTypeTextId = reader.GetInt64(0);
                Language = Language.GetLanguage(reader.GetString(1));
                Show = reader.GetString(2);
                Description = reader.GetString(3);
            }
        }

        private void Child_Insert(DispatchTypeEdit dispatchType, ConnectionManager<Devart.Data.SqlServer.SqlConnection> connectionManager)
        {
            using (BypassPropertyChecks)
            {
                using (var cmd = connectionManager.CreateCommand())
                {
                    // The INSERT and the SCOPE_IDENTITY assignment run as one batch, so the output
                    // parameter returns the identity that this statement created.
                    cmd.CommandText = @"
INSERT INTO DispatchTypeTranslation ([DispatchTypeId], [Language], [Show], [Description]) VALUES (@DispatchTypeId, @Language, @Show, @Description)
SET @DispatchTypeTranslationId = SCOPE_IDENTITY();";
                    // The parent's DispatchTypeId must already hold its saved id, so the parent
                    // row has to be inserted before its texts.
                    cmd.Parameters.Add("@DispatchTypeId", Devart.Data.SqlServer.SqlType.BigInt).Value = dispatchType.DispatchTypeId;
                    cmd.Parameters.Add("@Language", Devart.Data.SqlServer.SqlType.VarChar, 15).Value = Language;
                    // The sizes 20 and 255 equal the POMaxLength limits in AddBusinessRules.
                    cmd.Parameters.Add("@Show", Devart.Data.SqlServer.SqlType.NVarChar, 20).Value = Show;
                    cmd.Parameters.Add("@Description", Devart.Data.SqlServer.SqlType.NVarChar, 255).Value = Description;

                    var idParam = cmd.Parameters.Add("@DispatchTypeTranslationId", Devart.Data.SqlServer.SqlType.BigInt);
                    idParam.Direction = ParameterDirection.Output;

                    cmd.ExecuteNonQuery();
                    // Here the negative temporary id is replaced by the database id, which later
                    // updates and deletes use to find the row.
                    DispatchTypeTextId = (long)idParam.Value;
                }
            }
        }

        private void Child_Update(DispatchTypeEdit dispatchType, ConnectionManager<Devart.Data.SqlServer.SqlConnection> connectionManager)
        {
            using (BypassPropertyChecks)
            {
                using (var cmd = connectionManager.CreateCommand())
                {
                    cmd.CommandText = @"
UPDATE DispatchTypeTranslation SET Language=@Language, Show=@Show, Description=@Description WHERE DispatchTypeTranslationId = @DispatchTypeTranslationId";
                    cmd.Parameters.Add("@Language", Devart.Data.SqlServer.SqlType.VarChar, 15).Value = Language;
                    cmd.Parameters.Add("@Show", Devart.Data.SqlServer.SqlType.NVarChar, 20).Value = Show;
                    cmd.Parameters.Add("@Description", Devart.Data.SqlServer.SqlType.NVarChar, 255).Value = Description;
                    cmd.Parameters.Add("@DispatchTypeTranslationId", Devart.Data.SqlServer.SqlType.BigInt).Value = DispatchTypeTextId;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        private void Child_DeleteSelf(DispatchTypeEdit dispatchType, ConnectionManager<Devart.Data.SqlServer.SqlConnection> connectionManager)
        {
            using (var cmd = connectionManager.CreateCommand())
            {
                // Deletes by the saved id. The data portal calls this for entries that were
                // removed from the collection after they had been saved.
                cmd.CommandText = "DELETE FROM DispatchTypeTranslation WHERE DispatchTypeTranslationId = @DispatchTypeTranslationId";
                cmd.Parameters.Add("@DispatchTypeTranslationId", Devart.Data.SqlServer.SqlType.BigInt).Value = DispatchTypeTextId;
                cmd.ExecuteNonQuery();
            }
        }
        #endregion
    }
}
