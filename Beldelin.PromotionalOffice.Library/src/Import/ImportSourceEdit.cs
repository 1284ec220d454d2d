/*
 * Represents one row of the ImportSource table as a CSLA editable object with an id, a name, a
 * Guid identifier and a system flag. New objects are built locally with a negative temporary id
 * and a fresh Guid; existing ones are fetched by name, Guid, id, or from a reader another loader
 * has already positioned, and saved through insert, update and delete SQL. System sources refuse
 * name changes, updates and deletes. Name is required and must not match another stored source,
 * which the duplicate rule checks by loading the whole source list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;

using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;

using Devart.Data.SqlServer;

using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.Import
{
    [Serializable]
    public class ImportSourceEdit : BusinessBase<ImportSourceEdit>, Common.ModuleContracts.Import.IImportSource
    {
        /// <summary>
        /// Shared by every instance; Interlocked.Decrement hands out -1, -2, -3 and so on, so
        /// unsaved objects get distinct negative ids even across threads until DataPortal_Insert
        /// replaces Id with the database identity.
        /// </summary>
        private static int _newId;

        public static PropertyInfo<int> IdProperty = RegisterProperty<int>(c => c.Id);

        public static PropertyInfo<string> NameProperty = RegisterProperty<string>(c => c.Name);

        public static PropertyInfo<bool> IsSystemSourceProperty = RegisterProperty<bool>(c => c.IsSystemSource);

        public static PropertyInfo<Guid> IdentifierProperty = RegisterProperty<Guid>(c => c.Identifier);
        /// <summary>
        /// Private so instances come only from the data portal factories below.
        /// </summary>
        private ImportSourceEdit() { }

        #region Business Properties

        public int Id
        {
            get { return GetProperty(IdProperty); }
            private set { SetProperty(IdProperty, value); }
        }


        public string Name
        {
            get { return GetProperty(NameProperty); }
            set
            {
                // This check ignores BypassPropertyChecks, so loaders must assign Name while
                // IsSystemSource is still false.
                if (IsSystemSource)
                {
                    throw new NotSupportedException("Cannot change name");
                }

                SetProperty(NameProperty, value);
            }
        }

        public bool IsSystemSource
        {
            get { return GetProperty(IsSystemSourceProperty); }
            private set { SetProperty(IsSystemSourceProperty, value); }
        }

        public Guid Identifier
        {
            get { return GetProperty(IdentifierProperty); }
            private set { SetProperty(IdentifierProperty, value); }
        }
        #endregion

        #region Business Rules
        protected override void AddBusinessRules()
        {
            base.AddBusinessRules();

            // Required rejects an empty name; the duplicate rule then compares the name against
            // every stored source.
            BusinessRules.AddRule(new Required(NameProperty));
            BusinessRules.AddRule(new NoDuplicateNameRule(NameProperty));
        }

        /// <summary>
        /// Runs whenever Name changes outside BypassPropertyChecks, and each run fetches the full
        /// list from the database. Names are compared with string.Equals, so case and trailing
        /// spaces count; SingleOrDefault throws if two stored sources already share the name.
        /// </summary>
        private class NoDuplicateNameRule : BusinessRule
        {
            public NoDuplicateNameRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                var target = context.Target as ImportSourceEdit;
                if (target == null)
                {
                    return;
                }

                var list = EditableImportSources.GetImportSources();

                var duplicate = list.SingleOrDefault(c => c.Name.Equals(target.Name));

                if (duplicate != null)
                {
                    string errorString;
                    // A new object has no stored row yet, so any stored match is a conflict.
                    if (target.IsNew)
                    {
                        errorString =
                            DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("DuplicateImportSource");
                        context.AddErrorResult(PrimaryProperty, errorString);
                        return;
                    }

                    // A stored object may match its own row: editing Id 5 named Mail against
                    // stored Mail with Id 5 passes, while renaming it to a name held by Id 7
                    // fails.
                    if (!target.Id.Equals(duplicate.Id))
                    {
                        errorString =
                            DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("DuplicateImportSource");
                        context.AddErrorResult(PrimaryProperty, errorString);
                    }
                }
            }
        }
        #endregion

        #region Factory Methods

        #region Insert
        protected override void DataPortal_Insert()
        {

            const string sql = "INSERT INTO [ImportSource] " +
                               "([Name], [ImportSourceIdentifier], [SystemSource]) " +
                               "VALUES (@name,@identifier,@systemsource);" +
                               "SET @newId = SCOPE_IDENTITY();";
            using (var bypassedPropertyChecks = BypassPropertyChecks)
            {
                using (var ctx = Database.GetConnectionManager())
                {
                    using (var cmd = ctx.CreateCommand())
                    {
                        cmd.CommandText = sql;

                        cmd.Parameters.Add("@newId", SqlType.Int).Direction = ParameterDirection.Output;

                        // Names are sent with the length of 50 the column and the fetch by name use.
                        cmd.Parameters.Add("@name", SqlType.NVarChar, 50).Value = Name;

                        cmd.Parameters.Add("@identifier", SqlType.UniqueIdentifier).Value = Identifier;

                        cmd.Parameters.Add("@systemsource", SqlType.Bit, 1).Value = IsSystemSource;

                        var ret = cmd.ExecuteNonQuery();

                        // A zero row count means nothing was inserted, so the save fails before Id
                        // is read.
                        if (ret == 0)
                        {
                            throw new DataLayerException("ImportSource not saved.");
                        }

                        Id = (int)cmd.Parameters["@newId"].Value;

                    }
                }
            }
        }
        #endregion

        #region Update
        protected override void DataPortal_Update()
        {
            // Only Name is written by this update; Identifier and the system flag stay as stored.
            // System sources are refused before any SQL runs.
            if (IsSystemSource)
            {
                throw new NotSupportedException("Cannot delete system source.");
            }

            const string sql = "UPDATE [ImportSource] " +
                               "SET [Name]=@name Where ImportSourceId=@importSourceId";
            using (var bypassedPropertyChecks = BypassPropertyChecks)
            {
                using (var ctx = Database.GetConnectionManager())
                {
                    using (var cmd = ctx.CreateCommand())
                    {
                        cmd.CommandText = sql;

                        cmd.Parameters.Add("@importSourceId", SqlType.Int).Value = Id;

                        cmd.Parameters.Add("@name", SqlType.NVarChar, 50).Value = Name;

                        var ret = cmd.ExecuteNonQuery();

                        // Zero rows means no row carries this Id, and the save fails.
                        if (ret == 0)
                        {
                            throw new DataLayerException("ImportSource not saved.");
                        }

                    }
                }
            }
        }
        #endregion

        #region Create
        /// <summary>
        /// RunLocal keeps creation on the client with no database access; the temporary negative
        /// id, a new Guid and a non-system flag are set before the base call.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            Id = Interlocked.Decrement(ref _newId);
            Identifier = Guid.NewGuid();
            IsSystemSource = false;
            base.DataPortal_Create();
        }

        public static ImportSourceEdit CreateNew()
        {
            return DataPortal.Create<ImportSourceEdit>();
        }
        #endregion

        #region Fetch
        /// <summary>
        /// The three SQL Fetch overloads differ only in the WHERE column and parameter; the data
        /// portal picks one by the criteria's generic type, and ExecuteCommand fills the properties
        /// from the first row.
        /// </summary>
        private void DataPortal_Fetch(SingleCriteria<ImportSourceEdit, string> criteria)
        {
            using (var bypassedPropertyChecks = BypassPropertyChecks)
            {
                using (var ctx = Database.GetConnectionManager())
                {
                    using (var cmd = ctx.CreateCommand())
                    {
                        cmd.CommandText = "SELECT [ImportSourceId], [Name], [ImportSourceIdentifier], [SystemSource] FROM [ImportSource] where [Name] = @name";
                        cmd.Parameters.Add("@name", SqlType.NVarChar, 50).Value = criteria.Value;
                        ExecuteCommand(cmd);
                    }
                }
            }
        }

        private void DataPortal_Fetch(SingleCriteria<ImportSourceEdit, Guid> criteria)
        {
            using (var bypassedPropertyChecks = BypassPropertyChecks)
            {
                using (var ctx = Database.GetConnectionManager())
                {
                    using (var cmd = ctx.CreateCommand())
                    {
                        cmd.CommandText = "SELECT [ImportSourceId], [Name], [ImportSourceIdentifier], [SystemSource] FROM [ImportSource] where [ImportSourceIdentifier] = @ImportSourceIdentifier";
                        cmd.Parameters.Add("@ImportSourceIdentifier", SqlType.UniqueIdentifier).Value = criteria.Value;
                        ExecuteCommand(cmd);
                    }
                }
            }
        }

        private void DataPortal_Fetch(SingleCriteria<ImportSourceEdit, int> criteria)
        {
            using (var bypassedPropertyChecks = BypassPropertyChecks)
            {
                using (var ctx = Database.GetConnectionManager())
                {
                    using (var cmd = ctx.CreateCommand())
                    {
                        cmd.CommandText = "SELECT [ImportSourceId], [Name], [ImportSourceIdentifier], [SystemSource] FROM [ImportSource] where [ImportSourceId] = @ImportSourceId";
                        cmd.Parameters.Add("@ImportSourceId", SqlType.Int).Value = criteria.Value;
                        ExecuteCommand(cmd);
                    }
                }
            }
        }

        #endregion

        #region Delete
        protected override void DataPortal_DeleteSelf()
        {
            // System sources are refused here as well as in EditableImportSources.RemoveItem, so
            // deletes that bypass the list are blocked too.
            if (IsSystemSource)
            {
                throw new NotSupportedException("CannotDeleteSystemSource");
            }

            using (var bypassedPropertyChecks = BypassPropertyChecks)
            {
                using (var ctx = Database.GetConnectionManager())
                {
                    using (var cmd = ctx.CreateCommand())
                    {
                        cmd.CommandText = "DELETE FROM ImportSource WHERE ImportSourceId=@ImportSourceId";

                        cmd.Parameters.Add("@ImportSourceId", SqlType.Int).Value = Id;

                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Reads only the first row, by column position in the order of the SELECT lists: id, name,
        /// identifier, system flag. Name is set before IsSystemSource so the Name setter's system
        /// check still sees false on a freshly built object.
        /// </summary>
        private void ExecuteCommand(Devart.Data.SqlServer.SqlCommand command)
        {
            using (var reader = command.ExecuteSafeReader())
            {
                reader.Read();
                Id = reader.GetInt32(0);
                Name = reader.GetString(1);
                Identifier = reader.GetGuid(2);
                IsSystemSource = reader.GetBoolean(3);
            }


        }

        /// <summary>
        /// Each overload wraps its argument in a typed SingleCriteria, which routes the call to the
        /// Fetch overload with the same value type.
        /// </summary>
        public static ImportSourceEdit GetImportSource(string name)
        {
            var criteria = new SingleCriteria<ImportSourceEdit, string>(name);

            return DataPortal.Fetch<ImportSourceEdit>(criteria);
        }

        public static ImportSourceEdit GetImportSource(Guid identifier)
        {
            var criteria = new SingleCriteria<ImportSourceEdit, Guid>(identifier);

            return DataPortal.Fetch<ImportSourceEdit>(criteria);
        }

        public static ImportSourceEdit GetImportSource(int importSourceId)
        {
            var criteria = new SingleCriteria<ImportSourceEdit, int>(importSourceId);

            return DataPortal.Fetch<ImportSourceEdit>(criteria);
        }
        /// <summary>
        /// Reads the row the reader currently points at without advancing it; the caller moves the
        /// reader, as the loop in EditableImportSources.DataPortal_Fetch does. Name precedes
        /// IsSystemSource for the same reason as in ExecuteCommand.
        /// </summary>
        private void DataPortal_Fetch(SingleCriteria<ImportSourceEdit, SafeDataReader> reader)
        {
            using (BypassPropertyChecks)
            {
                Id = reader.Value.GetInt32(0);
                Name = reader.Value.GetString(1);
                Identifier = reader.Value.GetGuid(2);
                IsSystemSource = reader.Value.GetBoolean(3);
            }
        }
        internal static ImportSourceEdit Load(SafeDataReader reader)
        {
            // Guard rejects a null reader before it reaches the data portal.
            Guard.IsNotNull(reader, "reader");
            var criteria = new SingleCriteria<ImportSourceEdit, SafeDataReader>(reader);
            return DataPortal.Fetch<ImportSourceEdit>(criteria);
        }
        #endregion
    }
}
