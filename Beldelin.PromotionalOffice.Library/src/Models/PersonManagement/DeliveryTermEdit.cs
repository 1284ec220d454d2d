/*
 * Loads, validates and saves one delivery term row and its per-language texts through the CSLA
 * data portal. CreateNew builds an unsaved term with a temporary negative id and one
 * default-language text; GetById reads the row and its translations, and saving runs
 * DataPortal_Insert or DataPortal_Update, which write the row first and then hand the same
 * connection manager to the text collection. Update uses the row's Timestamp for optimistic
 * concurrency, so the timestamp read at fetch or insert must travel with the object until the next
 * save. Delete removes the row and blanks settings that point at it, turning database errors into
 * "DeliveryTermInUse".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Csla;
using Csla.Core;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.BusinessRules;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Translation;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class DeliveryTermEdit : BusinessBase<DeliveryTermEdit>, IDeliveryTermDetails, IDeliveryTerm, ILocalizedItem
    {
        public static readonly PropertyInfo<long> DeliveryTermIdProperty = RegisterProperty<long>(p => p.DeliveryTermId);
        public static readonly PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description, DefaultTranslationTags.Description);
        public static readonly PropertyInfo<string> ShowProperty = RegisterProperty<string>(p => p.Show, DefaultTranslationTags.Show);
        private static readonly PropertyInfo<byte[]> TimestampProperty = RegisterProperty<byte[]>(p => p.Timestamp);
        public static readonly PropertyInfo<DeliveryTermTextCollection> TextsProperty = RegisterProperty<DeliveryTermTextCollection>(p => p.Texts, RelationshipTypes.LazyLoad);
        /// <summary>
        /// Shared by all instances in the process and only ever decremented, so new unsaved terms
        /// get -1, -2, -3 and so on, keeping their ids distinct from each other until insert
        /// replaces them.
        /// </summary>
        private static long _nextId;

        private DeliveryTermEdit()
        {
            /* Require use of factory methods */
        }

        public long DeliveryTermId
        {
            get { return GetProperty(DeliveryTermIdProperty); }
            set { SetProperty(DeliveryTermIdProperty, value); }
        }

        public string Description
        {
            get { return GetProperty(DescriptionProperty); }
            set { SetProperty(DescriptionProperty, value); }
        }

        public string Show
        {
            get { return GetProperty(ShowProperty); }
            set { SetProperty(ShowProperty, value); }
        }

        private byte[] Timestamp
        {
            get { return GetProperty(TimestampProperty); }
            set { SetProperty(TimestampProperty, value); }
        }

        #region Business Methods

        protected override void AddBusinessRules()
        {
            BusinessRules.AddRule(new Required(ShowProperty));
            // Priority 1 orders this after the priority-0 Required and length rules on Show, so
            // CSLA can skip it while Show is still empty or invalid.
            BusinessRules.AddRule(new DuplicateShowValueRule(ShowProperty, ShowTable.DeliveryTerm)
            {
                Priority = 1,
            });

            BusinessRules.AddRule(new Required(DescriptionProperty));

            BusinessRules.AddRule(new POMaxLength(ShowProperty, 10));
            BusinessRules.AddRule(new POMaxLength(DescriptionProperty, 200)
            {
                Priority = 1
            });

            BusinessRules.AddRule(new LocalizationRules.CopyDataToDefaultLanguageRule(ShowProperty));
            // Changing Description reruns the rules attached to Show.
            BusinessRules.AddRule(new Dependency(DescriptionProperty, ShowProperty));
        }

        /// <summary>
        /// Runs on the client side and touches no database; it only builds the in-memory object.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            // Inside this block the setters do not run rules, so the empty default text and the
            // generated id do not raise broken rules one by one.
            using (BypassPropertyChecks)
            {
                DeliveryTermId = Interlocked.Decrement(ref _nextId);
                LoadProperty(TextsProperty, DeliveryTermTextCollection.CreateNew());
                // The first text uses the company's default language from settings, with empty
                // Show and Description, and is marked as the default text.
                var text = AddText(Models.SettingsManagement.POSettings.GetSettingObject(false).GetLanugage("DefaultValues", "DefaultCompanyLanguage"), "", "");
                text.IsDefault = true;
            }
            // Called after the bypass block closes, so the base create runs the rules on the
            // finished object.
            base.DataPortal_Create();
        }

        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Insert()
        {
            using (BypassPropertyChecks)
            {
                using (var connectionManager = Database.GetConnectionManager())
                {
                    using (var cmd = connectionManager.CreateCommand())
                    {
                        // SCOPE_IDENTITY returns the identity generated by this INSERT, and the
                        // following SELECT reads the row's new timestamp, so both come back in one
                        // round trip.
                        cmd.CommandText =
@"
INSERT INTO DeliveryTerm (Show, Description, UpdateTime, Isbase, BaseId) VALUES(@Show, @Description, GETDATE(), 'true', NULL );
SET @DeliveryTermId = SCOPE_IDENTITY();
SELECT @Timestamp = [TIMESTAMP] FROM DeliveryTerm WHERE DeliveryTermId = @DeliveryTermId
";
                        cmd.Parameters.Add("@Show", Devart.Data.SqlServer.SqlType.VarChar, 10).Value = Show;
                        cmd.Parameters.Add("@Description", Devart.Data.SqlServer.SqlType.VarChar, 200).Value = Description;
                        var deliveryTermIdParam = cmd.Parameters.Add("@DeliveryTermId", Devart.Data.SqlServer.SqlType.BigInt);
                        var timestampParam = cmd.Parameters.Add("@Timestamp", Devart.Data.SqlServer.SqlType.Timestamp);
                        deliveryTermIdParam.Direction = System.Data.ParameterDirection.Output;
                        timestampParam.Direction = System.Data.ParameterDirection.Output;
                        cmd.ExecuteNonQuery();
                        // Replaces the temporary negative id from DataPortal_Create with the
                        // database identity before children are saved.
                        DeliveryTermId = (long) deliveryTermIdParam.Value;
                        Timestamp = new byte[8];
                        Timestamp = (byte[]) timestampParam.Value;
                    }
                    // Children are saved after the parent row exists and on the same connection
                    // manager, which keeps them inside the same transaction scope.
                    FieldManager.UpdateChildren(this, connectionManager);
                }
            }
        }

        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            using (BypassPropertyChecks)
            {
                using (var connectionManager = Database.GetConnectionManager())
                {
                    using (var cmd = connectionManager.CreateCommand())
                    {
                        // The WHERE clause includes the timestamp read earlier, so the UPDATE
                        // matches no row if someone else changed or deleted it in the meantime;
                        // the SELECT then reads the new timestamp.
                        cmd.CommandText =
@"
UPDATE DeliveryTerm SET Show=@Show, Description=@Description, UpdateTime=GETDATE() WHERE DeliveryTermId=@DeliveryTermId AND Timestamp=@Timestamp
SELECT @UpdateTime=UpdateTime, @Timestamp=Timestamp FROM DeliveryTerm WHERE DeliveryTermId = @DeliveryTermId
";
                        cmd.Parameters.Add("@DeliveryTermId", Devart.Data.SqlServer.SqlType.BigInt).Value = DeliveryTermId;
                        cmd.Parameters.Add("@Show", Devart.Data.SqlServer.SqlType.VarChar, 10).Value = Show;
                        cmd.Parameters.Add("@Description", Devart.Data.SqlServer.SqlType.VarChar, 200).Value = Description;
                        var updateTimeParam = cmd.Parameters.Add("@UpdateTime", Devart.Data.SqlServer.SqlType.DateTime);
                        updateTimeParam.Direction = System.Data.ParameterDirection.Output;
                        var timestampParam = cmd.Parameters.Add("@Timestamp", Devart.Data.SqlServer.SqlType.Timestamp);
                        // InputOutput because the same parameter sends the old timestamp in and
                        // brings the new one back.
                        timestampParam.Direction = System.Data.ParameterDirection.InputOutput;
                        timestampParam.Value = Timestamp;
                        // Zero affected rows means the stored timestamp no longer matches this
                        // object's, and the caller gets "DeliveryTermChanged" instead of silently
                        // overwriting.
                        if (cmd.ExecuteNonQuery() == 0)
                            throw new InvalidOperationException("DeliveryTermChanged");
                        // Keeping the new timestamp lets a further save of this same object pass
                        // the concurrency check.
                        Timestamp = (byte[]) timestampParam.Value;
                    }
                    FieldManager.UpdateChildren(this, connectionManager);
                }
            }
        }

        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(DeliveryTermId);
        }

        [Transactional(TransactionalTypes.TransactionScope)]
        private void DataPortal_Delete(long deliveryTermIdCriteria)
        {
            using (BypassPropertyChecks)
            {
                using (var connectionManager = Database.GetConnectionManager())
                {
                    using (var cmd = connectionManager.CreateCommand())
                    {
                        // Besides deleting the row, any setting of value type DeliveryTermSelector
                        // whose value is this id as text is reset to an empty string.
                        cmd.CommandText =
@"
DELETE FROM DeliveryTerm WHERE DeliveryTermId = @DeliveryTermId;
UPDATE [SettingsView] SET [SettingsValue] = '' WHERE [SettingsView].[ValueType] = 'DeliveryTermSelector' AND [SettingsView].[SettingsValue] = CONVERT(VARCHAR(MAX), @DeliveryTermId);";
                        cmd.Parameters.Add("@DeliveryTermId", Devart.Data.SqlServer.SqlType.BigInt).Value = deliveryTermIdCriteria;
                        try
                        {
                            cmd.ExecuteNonQuery();
                        }
                        catch (Devart.Data.SqlServer.SqlException)
                        {
                            throw new InvalidOperationException("DeliveryTermInUse");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Serializable so the criteria can cross the data portal to wherever the fetch runs.
        /// </summary>
        [Serializable()]
        private class GetByIdCriteria
        {
            private readonly long _deliveryTermId;

            private GetByIdCriteria()
            {
            }

            public GetByIdCriteria(long deliveryTermId)
            {
                _deliveryTermId = deliveryTermId;
            }

            public long DeliveryTermId
            {
                get { return _deliveryTermId; }
            }
        }

        [Transactional(TransactionalTypes.TransactionScope)]
        private void DataPortal_Fetch(GetByIdCriteria criteria)
        {
            using (BypassPropertyChecks)
            {
                using (var connectionManager = Database.GetConnectionManager())
                {
                    using (var cmd = connectionManager.CreateCommand())
                    {
                        // Two result sets: the term row, then its translation rows.
                        cmd.CommandText =
@"
SELECT DeliveryTermId, Show, Description, UpdateTime, Timestamp FROM DeliveryTerm WHERE DeliveryTermId = @DeliveryTermId
SELECT DeliveryTermTranslationId, Language, Show, Description FROM DeliveryTermTranslation WHERE DeliveryTermId = @DeliveryTermId
";
                        cmd.Parameters.Add("@DeliveryTermId", Devart.Data.SqlServer.SqlType.BigInt).Value = criteria.DeliveryTermId;
                        using (var dr = cmd.ExecuteSafeReader())
                        {
                            dr.Read();
                            DeliveryTermId = dr.GetInt64(0);
                            Show = dr.GetString(1);
                            Description = dr.GetString(2);

                            // The timestamp column is read as exactly eight bytes into a fresh
                            // buffer.
                            Timestamp = new byte[8];
                            dr.GetBytes(4, 0, Timestamp, 0, 8);
                            // Moves the reader to the translation result set, which the text
                            // collection reads itself.
                            dr.NextResult();

                            LoadProperty(TextsProperty, DeliveryTermTextCollection.Load(dr));
                        }
                    }
                }
            }
        }

        protected override void OnChildChanged(ChildChangedEventArgs e)
        {
            // Only changes coming from the Texts collection rerun the rules attached to
            // TextsProperty; other child changes just go to the base handler.
            if (e.ChildObject == Texts)
                BusinessRules.CheckRules(TextsProperty);

            base.OnChildChanged(e);
        }

        #endregion

        public static DeliveryTermEdit GetById(long value)
        {
            return DataPortal.Fetch<DeliveryTermEdit>(new GetByIdCriteria(value));
        }

        public static void Delete(IDeliveryTerm deliveryTerm)
        {
            try
            {
                // Passes the bare id as criteria, which the data portal routes to
                // DataPortal_Delete(long).
                DataPortal.Delete<DeliveryTermEdit>(deliveryTerm.DeliveryTermId);
            }
            catch (DataPortalException ex)
            {
                // Unwraps the portal exception so callers see the business exception, such as
                // "DeliveryTermInUse", directly.
                throw ex.BusinessException;
            }
        }

        public static DeliveryTermEdit CreateNew()
        {
            return DataPortal.Create<DeliveryTermEdit>();
        }

        /// <summary>
        /// The new text is built before the duplicate check; if the language already exists it is
        /// thrown away and the collection stays unchanged.
        /// </summary>
        public DeliveryTermText AddText(PromotionalOffice.Common.Language language, string show, string description)
        {
            var text = DeliveryTermText.CreateNew(language, show, description);
            if (Texts.Contains(language))
                throw new InvalidOperationException(string.Format("Duplicate language: {0}", language));

            Texts.Add(text);
            return text;
        }

        #region ILocalizedItem Members

        IEnumerable<ILocalizationItem> ILocalizedItem.Texts
        {
            get
            {
                // Returns an array copy, so callers enumerating it are not affected by later
                // changes to Texts.
                return Texts.ToArray();
            }
        }

        public DeliveryTermTextCollection Texts
        {
            get { return GetProperty(TextsProperty); }
        }

        /// <summary>
        /// Asynchronous form of GetById; the result or error arrives through eventHandler.
        /// </summary>
        public static void GetById(long deliveryTermId, EventHandler<DataPortalResult<DeliveryTermEdit>> eventHandler)
        {
            DataPortal.BeginFetch(new GetByIdCriteria(deliveryTermId), eventHandler);
        }

        /// <summary>
        /// Checks the delivery term list rather than fetching the row, so it answers only for ids
        /// that list contains.
        /// </summary>
        public static bool Exists(long value)
        {
            return DeliveryTermList.GetList().GetItem(value) != null;
        }

        /// <summary>
        /// Returns true only when a text exists for the requested language; otherwise it falls back
        /// to the default company language text and returns false, and text can still be null if
        /// that text is missing too.
        /// </summary>
        public bool TryGetText(out DeliveryTermText text, PromotionalOffice.Common.Language language)
        {
            text = Texts.GetText(language);
            if (text == null)
            {
                var defaultLanguage = Models.SettingsManagement.POSettings.GetSettingObject(false).GetLanugage("DefaultValues", "DefaultCompanyLanguage");
                text = Texts.GetText(defaultLanguage);
                return false;
            }
            return true;
        }

        #endregion
    }
}
