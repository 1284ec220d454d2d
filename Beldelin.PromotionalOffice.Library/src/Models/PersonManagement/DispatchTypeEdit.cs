using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Csla;
using Csla.Core;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Library.Translation;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    /// <summary>
    /// With this class dispatch types can be edited.
    /// </summary>
    [Serializable]
    public class DispatchTypeEdit : BusinessBase<DispatchTypeEdit>, IDispatchTypeDetail
    {
        #region Business Methods

        /// <summary>
        /// The id of the dispatch type.
        /// </summary>
        public static readonly PropertyInfo<long> DispatchTypeIdProperty =
            RegisterProperty<long>(p => p.DispatchTypeId);

        /// <summary>
        /// Gets or sets the dispatch type id.
        /// </summary>
        /// <value>The dispatch type id.</value>
        public long DispatchTypeId
        {
            get { return GetProperty(DispatchTypeIdProperty); }
            set { SetProperty(DispatchTypeIdProperty, value); }
        }

        /// <summary>
        /// The dispatch type code to be shown.
        /// </summary>
        public static readonly PropertyInfo<string> ShowProperty =
            RegisterProperty<string>(p => p.Show, DefaultTranslationTags.Show);

        /// <summary>
        /// Gets or sets the dispatch type short description.
        /// </summary>
        /// <value>The dispatch type short description.</value>
        public string Show
        {
            get { return GetProperty(ShowProperty); }
            set { SetProperty(ShowProperty, value); }
        }

        /// <summary>
        /// The dispatch type long description.
        /// </summary>
        public static readonly PropertyInfo<string> DescriptionProperty =
            RegisterProperty(p => p.Description, DefaultTranslationTags.Description);

        /// <summary>
        /// Gets or sets the dispatch type long description.
        /// </summary>
        /// <value>The dispatch type long description.</value>
        public string Description
        {
            get { return GetProperty(DescriptionProperty); }
            set { SetProperty(DescriptionProperty, value); }
        }

        /// <summary>
        /// The timestamp from the database to ensure that no concurrent changes have occurred.
        /// </summary>
        public static readonly PropertyInfo<byte[]> TimestampProperty = RegisterProperty(p => p.Timestamp);

        /// <summary>
        /// Gets the timestamp.
        /// </summary>
        /// <value>The timestamp.</value>
        private byte[] Timestamp
        {
            get { return GetProperty(TimestampProperty); }
            set { SetProperty(TimestampProperty, value); }
        }

        /// <summary>
        /// The time point, when this item was last updated.
        /// </summary>
        public static readonly PropertyInfo<SmartDate> UpdateTimeProperty = RegisterProperty(p => p.UpdateTime);

        /// <summary>
        /// Gets or sets the update time.
        /// </summary>
        /// <value>The update time.</value>
        public SmartDate UpdateTime
        {
            get { return GetProperty(UpdateTimeProperty); }
            private set { SetProperty(UpdateTimeProperty, value); }
        }

        /// <summary>
        /// Gets the localized dispatch type texts.
        /// </summary>
        /// <value>The localized dispatch type texts.</value>
        IEnumerable<ILocalizationItem> ILocalizedItem.Texts => Texts.ToArray();

        /// <summary>
        /// The localized texts of the dispatch type.
        /// </summary>
        public static readonly PropertyInfo<DispatchTypeTextCollection> TextsProperty = RegisterProperty(p => p.Texts,
            RelationshipTypes.Child);

        /// <summary>
        /// Gets the localized dispatch type texts.
        /// </summary>
        /// <value>The localized dispatch type texts.</value>
        public DispatchTypeTextCollection Texts => GetProperty(TextsProperty);

        /// <summary>
        /// The DispatchType counter
        /// </summary>
        private static long _nextId;

        /// <summary>
        /// Prevents direct creation; use the factory methods.
        /// </summary>
        private DispatchTypeEdit()
        {
        }

        /// <summary>
        /// Called when [create].
        /// </summary>
        protected override void DataPortal_Create()
        {
            // Unsaved items get temporary negative ids counting down from -1 (-1, -2, ...). The
            // counter is shared by all instances in the process, and Interlocked keeps parallel
            // creates from getting the same value. Database identity ids are positive, so a
            // temporary id never matches a stored row.
            using (BypassPropertyChecks)
            {
                // Peeling operation which simulates an id generator
                DispatchTypeId = Interlocked.Decrement(ref _nextId);

                LoadProperty(TextsProperty, DispatchTypeTextCollection.CreateNew());

                // Every new item starts with exactly one text entry, for the company default
                // language, with empty Show and Description.
                AddText(POSettings.GetSettingObject(false).GetLanugage("DefaultValues", "DefaultCompanyLanguage"), "", "");
            }

            // The base call runs after the values are loaded, so the CSLA rule check on create
            // sees the initial state, including the default text.
            base.DataPortal_Create();
        }

        /// <summary>
        /// Deletes this instance.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(new GetByIdCriteria(DispatchTypeId));
        }

        /// <summary>
        /// Deletes the dispatch type with the specified criteria.
        /// </summary>
        /// <param name="deliveryTermIdCriteria">The criteria.</param>
        [Transactional(TransactionalTypes.TransactionScope)]
        private void DataPortal_Delete(GetByIdCriteria deliveryTermIdCriteria)
        {
            using (BypassPropertyChecks)
            {
                using (var connectionManager = Database.GetConnectionManager())
                {
                    using (var command = connectionManager.CreateCommand())
                    {
                        // The second statement clears every selector setting that still holds this
                        // id, in the same transaction as the delete. SettingsValue is compared as
                        // text, so id 42 matches the stored value '42'.
                        command.CommandText = @"
DELETE FROM DispatchType WHERE DispatchTypeId = @DispatchTypeId;
UPDATE [SettingsView] SET [SettingsValue] = '' WHERE [SettingsView].[ValueType] = 'DispatchTypeSelector' AND [SettingsView].[SettingsValue] = CONVERT(VARCHAR(MAX), @DispatchTypeId);";
                        // The id comes from the criteria, not the instance, so the static Delete
                        // works without loading the item first.
                        command.Parameters.Add("@DispatchTypeId", SqlType.BigInt).Value = deliveryTermIdCriteria.PrimaryId;

                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Loads the dispatch type with the specified criteria.
        /// </summary>
        /// <param name="criteria">The criteria.</param>
        private void DataPortal_Fetch(GetByIdCriteria criteria)
        {
            using (BypassPropertyChecks)
            {
                using (var connectionManager = Database.GetConnectionManager())
                {
                    using (var command = connectionManager.CreateCommand())
                    {
                        // Two result sets come back: the main row first, then all its
                        // translations.
                        command.CommandText = @"
SELECT [DispatchTypeId], [Show], [Description] ,[UpdateTime],[TIMESTAMP]  FROM [DispatchType] where DispatchTypeId = @DispatchTypeId
SELECT [DispatchTypeTranslationId], [Language], [Show], [Description] FROM [DispatchTypeTranslation] where DispatchTypeId = @DispatchTypeId
";
                        command.Parameters.Add("@DispatchTypeId", SqlType.BigInt).Value =
                            criteria.PrimaryId;

                        using (var reader = command.ExecuteSafeReader())
                        {
                            // No main row means the id does not exist. Translations are never read
                            // in that case.
                            if (!reader.Read())
                            {
                                throw new DataNotFoundException("DispatchType", criteria.PrimaryId);
                            }

                            DispatchTypeId = reader.GetInt64(0);
                            Show = reader.GetString(1);
                            Description = reader.GetString(2);
                            UpdateTime = reader.GetSmartDate(3);
                            // The timestamp column holds 8 bytes. This exact value is sent back on
                            // update to detect concurrent edits.
                            Timestamp = new byte[8];
                            reader.GetBytes(4, 0, Timestamp, 0, 8);

                            // Moves the reader to the translation result set that
                            // DispatchTypeTextCollection.Load reads.
                            reader.NextResult();
                            LoadProperty(TextsProperty, DispatchTypeTextCollection.Load(reader));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts the dispatch type.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Insert()
        {
            using (BypassPropertyChecks)
            {
                using (var connectionManager = Database.GetConnectionManager())
                {
                    using (var command = connectionManager.CreateCommand())
                    {
                        // SCOPE_IDENTITY returns the id created by this INSERT, not ids created in
                        // other scopes. The new timestamp is read back so that the first update
                        // after the insert can pass the concurrency check.
                        command.CommandText = @"INSERT INTO DispatchType (Show, Description, UpdateTime) values(@Show, @Description, @UpdateTime); 
SET @DispatchTypeId = SCOPE_IDENTITY()
SELECT @Timestamp = [Timestamp] FROM DispatchType WHERE DispatchTypeId = @DispatchTypeId";
                        command.Parameters.Add("@UpdateTime", SqlType.DateTime).Value = DateTime.Now;

                        var idParameter = command.Parameters.Add("@DispatchTypeId", SqlType.BigInt);
                        // The parameter sizes 20 and 255 match the POMaxLength rules below. They
                        // must change together with the rules.
                        command.Parameters.Add("@Show", SqlType.VarChar, 20).Value = Show;
                        command.Parameters.Add("@Description", SqlType.VarChar, 255).Value = Description;
                        var timestampParameter = command.Parameters.Add("@Timestamp", SqlType.Timestamp);

                        idParameter.Direction = System.Data.ParameterDirection.Output;
                        timestampParameter.Direction = System.Data.ParameterDirection.Output;

                        command.ExecuteNonQuery();
                        // The database id replaces the temporary negative id before the children
                        // are saved.
                        DispatchTypeId = (long)idParameter.Value;
                        Timestamp = (byte[])timestampParameter.Value;

                    }
                    // Children are saved after the main row exists, so they can refer to its real
                    // id.
                    FieldManager.UpdateChildren(this, connectionManager);
                }
            }
        }

        /// <summary>
        /// Updates the dispatch type.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            using (BypassPropertyChecks)
            {
                using (var connectionManager = Database.GetConnectionManager())
                {
                    using (var command = connectionManager.CreateCommand())
                    {
                        // The row is changed only when the stored timestamp still equals the one
                        // loaded by this instance. The SELECT then reads back the stored
                        // UpdateTime and Timestamp, so the instance holds what is actually in the
                        // database.
                        command.CommandText = @"
UPDATE DispatchType SET Show=@Show, Description=@Description, [UpdateTime]=@UpdateTime WHERE DispatchTypeId=@DispatchTypeId AND [TIMESTAMP]=@timestamp
SELECT @UpdateTime=[UpdateTime], @Timestamp=[Timestamp] FROM DispatchType WHERE DispatchTypeId=@DispatchTypeId
";
                        command.Parameters.Add("@Show", SqlType.VarChar, 20).Value = Show;
                        command.Parameters.Add("@Description", SqlType.VarChar, 255).Value = Description;
                        var updateTimeParameter = command.Parameters.Add("@UpdateTime", SqlType.DateTime);
                        var idParameter = command.Parameters.Add("@DispatchTypeId", SqlType.BigInt);
                        var timestampParameter = command.Parameters.Add("@timestamp", SqlType.Timestamp);

                        // InputOutput lets the same parameter send the new time and receive the
                        // stored value from the SELECT.
                        updateTimeParameter.Direction = System.Data.ParameterDirection.InputOutput;
                        idParameter.Value = DispatchTypeId;
                        // The timestamp goes in as the concurrency value and comes back as the
                        // row's current timestamp.
                        timestampParameter.Direction = System.Data.ParameterDirection.InputOutput;

                        updateTimeParameter.Value = DateTime.Now;
                        timestampParameter.Value = Timestamp;

                        if (command.ExecuteNonQuery() == 0)
                            throw new InvalidOperationException("The dispatch type was changed or deleted by another user.");

                        UpdateTime = new SmartDate((DateTime)updateTimeParameter.Value);
                        Timestamp = (byte[])timestampParameter.Value;
                    }
                    // The children are saved inside the same transaction and connection as the
                    // main row.
                    FieldManager.UpdateChildren(this, connectionManager);
                }
            }
        }

        /// <summary>
        /// Adds the business rules.
        /// </summary>
        protected override void AddBusinessRules()
        {
            // Show and Description are also limited by the column sizes used in insert and update.
            BusinessRules.AddRule(new Csla.Rules.CommonRules.Required(ShowProperty));
            // Priority 1 places the duplicate check after the priority 0 Required rule for Show.
            BusinessRules.AddRule(new DuplicateShowValueRule(ShowProperty, ShowTable.DispatchType) { Priority = 1 });

            BusinessRules.AddRule(new Csla.Rules.CommonRules.Required(DescriptionProperty));

            BusinessRules.AddRule(new POMaxLength(ShowProperty, 20) { Priority = 1 });
            BusinessRules.AddRule(new POMaxLength(DescriptionProperty, 255) { Priority = 1 });

            // Keeps the default-language text tied to Show. Adding or removing it changes what the
            // default text holds.
            BusinessRules.AddRule(new LocalizationRules.CopyDataToDefaultLanguageRule(ShowProperty));

            // A change to Description also re-runs the rules of Show.
            BusinessRules.AddRule(new Csla.Rules.CommonRules.Dependency(DescriptionProperty, ShowProperty));
        }

        /// <summary>
        /// Is called, when a child was changed.
        /// </summary>
        /// <param name="e"></param>
        /// <exception cref="T:System.ArgumentNullException">e is null</exception>
        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            // Only reacts when a new item is added to Texts. Edits to existing texts pass straight
            // to the base handler.
            if (e.ListChangedArgs != null && e.ListChangedArgs.ListChangedType == ListChangedType.ItemAdded && e.ChildObject == Texts)
            {
                var newText = Texts[e.ListChangedArgs.NewIndex];
                // A text added for the company default language takes the current Show and
                // Description of the item, so both start out equal.
                if (newText.Language == POSettings.GetSettingObject(false).GetLanugage("DefaultValues", "DefaultCompanyLanguage"))
                {
                    // List change events are turned off while the new text is filled, so these
                    // assignments do not raise list changes. They are turned back on before the
                    // base handler runs.
                    Texts.RaiseListChangedEvents = false;
                    newText.Show = Show;
                    newText.Description = Description;
                    Texts.RaiseListChangedEvents = true;
                }
            }
            base.OnChildChanged(e);
        }
        #endregion

        #region Factory Methods
        /// <summary>
        /// Adds a new DispatchTypeText to the collection.
        /// </summary>
        /// <param name="language">The language.</param>
        /// <param name="show">The show.</param>
        /// <param name="description">The description.</param>
        public void AddText(Language language, string show, string description)
        {
            Texts.Add(DispatchTypeText.CreateNew(language, show, description));
        }
        /// <summary>
        /// Creates a new DispatchTypeEdit.
        /// </summary>
        /// <returns></returns>
        public static DispatchTypeEdit CreateNew()
        {
            return DataPortal.Create<DispatchTypeEdit>();
        }

        /// <summary>
        /// Deletes the dispatch type with the specified DispatchType instance.
        /// </summary>
        /// <param name="dispatchType">Type of the dispatch.</param>
        /// <exception cref="DataNotFoundException">Is thrown, if no dataset was found with the specified id</exception>
        public static void Delete(IDispatchType dispatchType)
        {
            Guard.IsNotNull(dispatchType, "dispatchType");
            DataPortal.Delete<DispatchTypeEdit>(new GetByIdCriteria(dispatchType.DispatchTypeId));
        }

        /// <summary>
        /// Gets the DispatchTypeEdit with the specified id.
        /// </summary>
        /// <param name="dispatchTypeId">The dispatch type id.</param>
        /// <exception cref="DataNotFoundException">Is thrown, if no dataset was found with the specified id</exception>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        /// <returns></returns>
        public static DispatchTypeEdit GetDispatchType(long dispatchTypeId)
        {
            // Ids of zero or below are rejected here, which includes the temporary ids of unsaved
            // items. The asynchronous overload below does not check this.
            if (dispatchTypeId <= 0)
                throw new ArgumentOutOfRangeException(string.Format("{0} is a invalid value.", dispatchTypeId));
            return DataPortal.Fetch<DispatchTypeEdit>(new GetByIdCriteria(dispatchTypeId));
        }

        /// <summary>
        /// Gets the dispatch type with the specified dispatch type id.
        /// </summary>
        /// <param name="dispatchTypeId">The DispatchType id.</param>
        /// <param name="eventHandler">The event that is called when data portal finished.</param>
        public static void GetDispatchType(long dispatchTypeId, EventHandler<DataPortalResult<DispatchTypeEdit>> eventHandler)
        {
            // The result, including a DataNotFoundException, is delivered through eventHandler and
            // not thrown here.
            Guard.IsNotNull(eventHandler, "eventHandler");
            DataPortal.BeginFetch<DispatchTypeEdit>(new GetByIdCriteria(dispatchTypeId), eventHandler);
        }

        /// <summary>
        /// Determines whether a DispatchType with the given id exists.
        /// </summary>
        /// <param name="value">The DispatchType id.</param>
        /// <returns></returns>
        public static bool Exists(long value)
        {
            // Checks against DispatchTypeList, not against the DispatchType table directly.
            return DispatchTypeList.GetList().GetItem(value) != null;
        }

        /// <summary>
        /// Tries the get text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="language">The language.</param>
        /// <returns></returns>
        public bool TryGetText(out DispatchTypeText text, Language language)
        {
            // Returns true only when a text for the requested language exists.
            text = Texts.GetText(language);
            if (text == null)
            {
                // On a miss, text falls back to the company default language. The method still
                // returns false, and text can be null if that language has no entry either.
                var defaultCompanyLanguage = POSettings.GetSettingObject(false).GetLanugage("DefaultValues", "DefaultCompanyLanguage");
                text = Texts.GetText(defaultCompanyLanguage);
                return false;
            }
            return true;
        }
        #endregion
    }
}
