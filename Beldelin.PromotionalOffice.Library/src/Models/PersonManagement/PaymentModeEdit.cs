/*
 * A CSLA editable business object for one payment mode: payment target days, skonto, deposit, a
 * short show text, a description, a document-type restriction, a concurrency timestamp, and a
 * child collection of per-language texts. Create gives the object a negative temporary id and
 * seeds it from settings, including one empty text in the default company language. Fetch reads
 * the main row and its translations in one batch. Insert and Update write the row and then save
 * the child texts on the same connection manager. Delete removes the row and strips the id from
 * payment-mode selector settings. Unless UseOwnShowValue is set, Show is derived from
 * PaymentTarget and Skonto by a formatter service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Csla.Serialization;
using PostSharp.Patterns.Diagnostics;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Library.Translation;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    /// <summary>
    /// Represents the Payment Mode Object
    /// </summary>
    [Serializable]
    public sealed class PaymentModeEdit : BusinessBase<PaymentModeEdit>, IPaymentModeDetail, IPaymentMode, ILocalizedItem
    {
        /// <summary>
        /// Shared by all instances and decremented with Interlocked in DataPortal_Create, so new
        /// unsaved objects get -1, -2, -3 and so on without clashing across threads; Insert
        /// replaces the value with the database identity.
        /// </summary>
        private static long _nextId;

        #region <Properties>

        /// <summary>
        /// Registers <see cref="PaymentModeId" /> property.
        /// </summary>
        public static readonly PropertyInfo<long> PaymentModeIdProperty = RegisterProperty<long>(p => p.PaymentModeId);
        /// <summary>
        /// Gets the payment mode.
        /// </summary>
        public long PaymentModeId
        {
            get { return GetProperty(PaymentModeIdProperty); }
            set { SetProperty(PaymentModeIdProperty, value); }
        }

        /// <summary>
        /// Registers <see cref="PaymentTarget" /> property.
        /// </summary>
        public static readonly PropertyInfo<byte> PaymentTargetProperty = RegisterProperty<byte>(p => p.PaymentTarget);
        /// <summary>
        /// Gets the number of payment days
        /// </summary>
        public byte PaymentTarget
        {
            get { return GetProperty(PaymentTargetProperty); }
            set { SetProperty(PaymentTargetProperty, value); }
        }
        
        /// <summary>
        /// Registers <see cref="Skonto" /> property.
        /// </summary>
        public static readonly PropertyInfo<byte> SkontoProperty = RegisterProperty<byte>(p => p.Skonto);
        /// <summary>
        /// Gets the skonto.
        /// </summary>
        public byte Skonto
        {
            get { return GetProperty(SkontoProperty); }
            set { SetProperty(SkontoProperty, value); }
        }

        /// <summary>
        /// Registers <see cref="Show" /> property.
        /// </summary>
        public static readonly PropertyInfo<string> ShowProperty = RegisterProperty<string>(p => p.Show, DefaultTranslationTags.Show);
        public string Show
        {
            get {
                // When UseOwnShowValue is false, every read formats PaymentTarget and Skonto
                // through the registered PaymentModeFormatter and writes the result back into the
                // field, so the stored and persisted Show always follow those two values.
                if (!UseOwnShowValue)
                {
                    PaymentModeFormatter paymentModeFormatter = DefaultApplicationContext.Current.GetService<PaymentModeFormatter>();
                    string sharedShow = paymentModeFormatter.FormatShow(PaymentTarget, Skonto);
                    SetProperty(ShowProperty, sharedShow);
                    return sharedShow;
                }
                return GetProperty(ShowProperty);
            }
            set
            {
                // Unless UseOwnShowValue is set, the assigned value is discarded and replaced by
                // the formatted text, so assigning Show only sticks after UseOwnShowValue is true.
                if (!UseOwnShowValue)
                {
                    PaymentModeFormatter paymentModeFormatter = DefaultApplicationContext.Current.GetService<PaymentModeFormatter>();
                    value = paymentModeFormatter.FormatShow(PaymentTarget, Skonto);
                    
                }
                SetProperty(ShowProperty, value);
            }
        }

        /// <summary>
        /// Registers <see cref="Description" /> property.
        /// </summary>
        public static readonly PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description, DefaultTranslationTags.Description);
        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description
        {
            get { return GetProperty(DescriptionProperty); }
            set { SetProperty(DescriptionProperty, value); }
        }

        /// <summary>
        /// Registers <see cref="AssignableToTypeProperty" /> property.
        /// </summary>
        public static readonly PropertyInfo<PrimaryReferenceType> AssignableToTypePropertyProperty = RegisterProperty<PrimaryReferenceType>(p => p.AssignableToTypeProperty);
        /// <summary>
        /// Eine ID die angibt ob der Bezahlmodus nur für gewisse Dokumententypen verwendet werden kann.
        /// </summary>
        public PrimaryReferenceType AssignableToTypeProperty
        {
            get { return GetProperty(AssignableToTypePropertyProperty); }
            set { SetProperty(AssignableToTypePropertyProperty, value); }
        }

        /// <summary>
        /// Registers <see cref="Timestamp" /> property.
        /// </summary>
        public static readonly PropertyInfo<byte[]> TimestampProperty = RegisterProperty<byte[]>(p => p.Timestamp);
        /// <summary>
        /// Gets the timestamp.
        /// </summary>
        private byte[] Timestamp
        {
            get { return GetProperty(TimestampProperty); }
            set { SetProperty(TimestampProperty, value); }
        }

        /// <summary>
        /// Registers <see cref="Deposit" /> property.
        /// </summary>
        public static readonly PropertyInfo<decimal> DepositProperty = RegisterProperty<decimal>(p => p.Deposit);
        /// <summary>
        /// Gets the deposit.
        /// </summary>
        public decimal Deposit
        {
            get { return GetProperty(DepositProperty); }
            set { SetProperty(DepositProperty, value); }
        }

        /// <summary>
        /// Registers <see cref="UseOwnShowValue" /> property.
        /// </summary>
        public static readonly PropertyInfo<bool> UseOwnShowValueProperty = RegisterProperty<bool>(p => p.UseOwnShowValue);
        /// <summary>
        /// Gets UseOwnShowValue.
        /// </summary>
        public bool UseOwnShowValue
        {
            get { return GetProperty(UseOwnShowValueProperty); }
            set { SetProperty(UseOwnShowValueProperty, value); }
        }

        /// <summary>
        /// The explicit interface member hands out an array copy of the child texts typed as
        /// ILocalizationItem.
        /// </summary>
        IEnumerable<ILocalizationItem> ILocalizedItem.Texts => Texts.ToArray();

        /// <summary>
        /// Registers <see cref="Texts" /> property.
        /// </summary>
        public static readonly PropertyInfo<PaymentModeTextCollection> TextsProperty = RegisterProperty<PaymentModeTextCollection>(p => p.Texts, RelationshipTypes.Child);
        /// <summary>
        /// Read-only; the collection is loaded only through LoadProperty in create and fetch.
        /// Because it is registered as a child, FieldManager.UpdateChildren saves it together with
        /// the parent.
        /// </summary>
        public PaymentModeTextCollection Texts
        {
            get { return GetProperty(TextsProperty); }
        }

        #endregion

        #region <Methods>

        protected override void AddBusinessRules()
        {
            // Deposit and Skonto are held to 0..100. The length limits of 20 and 80 below match
            // the VarChar sizes of the Show and Description parameters in Insert and Update.
            BusinessRules.AddRule(new MinValue<decimal> (DepositProperty, 0));
            BusinessRules.AddRule(new MaxValue<decimal>(DepositProperty, 100));

            // Show is checked by DuplicateShowValueRule against the PaymentMode show table. Like
            // the other priority 1 rules, it runs after the default-priority rules.
            BusinessRules.AddRule(new DuplicateShowValueRule(ShowProperty, ShowTable.PaymentMode) { Priority = 1 });

            BusinessRules.AddRule(new MinValue<byte>(SkontoProperty, 0));
            BusinessRules.AddRule(new MaxValue<byte>(SkontoProperty, 100));
            BusinessRules.AddRule(new MinValue<byte>(PaymentTargetProperty, 0));

            BusinessRules.AddRule(new Required(ShowProperty) { Priority = 1 });
            BusinessRules.AddRule(new Required(DescriptionProperty) { Priority = 1 });

            BusinessRules.AddRule(new POMaxLength(ShowProperty, 20) { Priority = 1 });
            BusinessRules.AddRule(new POMaxLength(DescriptionProperty, 80) { Priority = 1 });

            BusinessRules.AddRule(new LocalizationRules.CopyDataToDefaultLanguageRule(ShowProperty));

            // Changes to Description, UseOwnShowValue, Skonto or PaymentTarget re-run the rules of
            // Show, so the required, length and duplicate checks see the newly formatted text.
            BusinessRules.AddRule(new Dependency(DescriptionProperty, ShowProperty));
            BusinessRules.AddRule(new Dependency(UseOwnShowValueProperty, ShowProperty));
            BusinessRules.AddRule(new Dependency(SkontoProperty, ShowProperty));
            BusinessRules.AddRule(new Dependency(PaymentTargetProperty, ShowProperty));
        }

        /// <summary>
        /// Runs for CreateNew. Defaults are loaded with property checks bypassed, and
        /// base.DataPortal_Create runs last so the rules are checked on the filled object.
        /// </summary>
        protected override void DataPortal_Create()
        {
            using (var systemBypassScope = BypassPropertyChecks)
            {
                // Interlocked.Decrement returns the new value, so the first object created in the
                // process gets -1.
                PaymentModeId = Interlocked.Decrement(ref _nextId);

                var settings = POSettings.GetSettingObject(false);
                var defaultLanguage = settings.GetLanugage("DefaultValues", "DefaultCompanyLanguage");

                // This must be set before anything reads Show, because the flag decides whether
                // Show is formatted or kept.
                UseOwnShowValue = settings.GetSettingBool("DefaultValues", "DefaultUseOwnShowValue");

                // The collection is new and empty, so the AddText call below cannot hit its
                // duplicate-language exception. It adds one text for the default company language
                // with empty show and description.
                LoadProperty(TextsProperty, PaymentModeTextCollection.CreateNew());

                AddText(defaultLanguage, "", "");
            }
            base.DataPortal_Create();
        }

        /// <summary>
        /// Runs inside a TransactionScope. One command returns two result sets: the payment mode
        /// row and then its translation rows. The column ordinals used below follow the order of
        /// the first SELECT.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        private void DataPortal_Fetch(GetByIdCriteria criteria)
        {
            using (var systemBypassScope = BypassPropertyChecks)
            {
                using (var connectionManager = Database.GetConnectionManager())
                {
                    using (var command = connectionManager.CreateCommand())
                    {
                        command.CommandText = @"
SELECT [PaymentModeId], [PaymentTarget], [Skonto], [Show], [Description], [UpdateTime], [PrimaryReferenceTypeId], [TIMESTAMP], [UseOwnShowValue], [Deposit] from PaymentMode WHERE PaymentModeId = @PaymentModeId
SELECT PaymentModeTranslationId, Language, Show, Description FROM PaymentModeTranslation WHERE PaymentModeId = @PaymentModeId
";
                        command.Parameters.Add("@PaymentModeId", Devart.Data.SqlServer.SqlType.BigInt).Value = criteria.PrimaryId;

                        using (var reader = command.ExecuteSafeReader())
                        {
                            reader.Read();
                            PaymentModeId = reader.GetInt64(0);
                            PaymentTarget = reader.GetByte(1);
                            Skonto = reader.GetByte(2);
                            // UseOwnShowValue is loaded before Show on purpose. If the flag is
                            // false, the Show setter replaces the stored column value with the
                            // formatted one.
                            UseOwnShowValue = reader.GetBoolean(8);
                            Show = reader.GetString(3);
                            Description = reader.GetString(4);
                            AssignableToTypeProperty = (PrimaryReferenceType)reader.GetValue(6);
                            // The 8-byte TIMESTAMP (rowversion) is copied into a fresh array.
                            // Update sends it back to detect concurrent changes.
                            Timestamp = new byte[8];
                            reader.GetBytes(7, 0, Timestamp, 0, 8);
                            Deposit = reader.GetDecimal(9);
                            // This moves to the second result set, which
                            // PaymentModeTextCollection.Load reads into the child collection.
                            reader.NextResult();
                            LoadProperty(TextsProperty, PaymentModeTextCollection.Load(reader));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts the row as a base entry (IsBase '1', BaseId NULL). The same batch reads
        /// SCOPE_IDENTITY and the new TIMESTAMP into output parameters, so no second round trip is
        /// needed.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Insert()
        {
            using (var systemBypassScope = BypassPropertyChecks)
            {
                using (var connectionManager = Database.GetConnectionManager())
                {
                    using (var command = connectionManager.CreateCommand())
                    {
                        command.CommandText = @"
INSERT INTO PaymentMode 
(PaymentTarget, Skonto, Show, Description, UpdateTime, IsBase, BaseId, PrimaryReferenceTypeId, UseOwnShowValue, Deposit) 
VALUES
(@PaymentTarget, @Skonto, @Show, @Description, GETDATE(), '1', NULL, @PrimaryReferenceTypeId, @UseOwnShowValue, @Deposit);
SET @PaymentModeId = SCOPE_IDENTITY();
SELECT @Timestamp = [TIMESTAMP] FROM PaymentMode WHERE PaymentModeId = @PaymentModeId
";

                        command.Parameters.Add("@PaymentTarget", Devart.Data.SqlServer.SqlType.TinyInt).Value = PaymentTarget;
                        command.Parameters.Add("@Skonto", Devart.Data.SqlServer.SqlType.TinyInt).Value = Skonto;
                        command.Parameters.Add("@Show", Devart.Data.SqlServer.SqlType.VarChar, 20).Value = Show;
                        command.Parameters.Add("@Description", Devart.Data.SqlServer.SqlType.VarChar, 80).Value = Description;
                        command.Parameters.Add("@PrimaryReferenceTypeId", Devart.Data.SqlServer.SqlType.Int).Value = AssignableToTypeProperty;
                        command.Parameters.Add("@UseOwnShowValue", Devart.Data.SqlServer.SqlType.Bit,1).Value = UseOwnShowValue;
                        var depositParameter = command.Parameters.Add("@Deposit", Devart.Data.SqlServer.SqlType.Decimal);
                        depositParameter.Value = Deposit;
                        depositParameter.Precision = 18;
                        // The scale is taken from the value itself, with precision 18: 12.50m has
                        // scale 2 and 12.5m has scale 1, so no digits are cut off.
                        depositParameter.Scale = new System.Data.SqlTypes.SqlDecimal(Deposit).Scale;

                        var paymentModeIdParameter = command.Parameters.Add("@PaymentModeId", Devart.Data.SqlServer.SqlType.BigInt);
                        var timestampParameter = command.Parameters.Add("@Timestamp", Devart.Data.SqlServer.SqlType.Timestamp);

                        paymentModeIdParameter.Direction = System.Data.ParameterDirection.Output;
                        timestampParameter.Direction = System.Data.ParameterDirection.Output;

                        command.ExecuteNonQuery();

                        // This replaces the negative temporary id with the identity the database
                        // assigned.
                        PaymentModeId = (long)paymentModeIdParameter.Value;
                        Timestamp = new byte[8];
                        Timestamp = (byte[])timestampParameter.Value;
                    }
                    // Child texts are saved on the same connection manager and transaction, after
                    // PaymentModeId holds the database id.
                    FieldManager.UpdateChildren(this, connectionManager);
                }
            }
        }

        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            using (var systemBypassScope = BypassPropertyChecks)
            {
                using (var connectionManager = Database.GetConnectionManager())
                {
                    using (var command = connectionManager.CreateCommand())
                    {
                        command.CommandText = @"
DECLARE @OldTimeStamp TIMESTAMP
SELECT @OldTimeStamp = Timestamp FROM PaymentMode WHERE PaymentModeId = @PaymentModeId AND Timestamp = @Timestamp

UPDATE PaymentMode SET PaymentTarget=@PaymentTarget, Skonto=@Skonto, Show=@Show, Description=@Description, PrimaryReferenceTypeId=@PrimaryReferenceType,UseOwnShowValue=@UseOwnShowValue, Deposit=@Deposit, UpdateTime=GETDATE() WHERE PaymentModeId=@PaymentModeId AND Timestamp=@Timestamp
SELECT @UpdateTime=UpdateTime, @Timestamp=Timestamp FROM PaymentMode WHERE PaymentModeId = @PaymentModeId

IF @OldTimeStamp != @Timestamp
BEGIN
	-- bei änderung alle Verweise in Aufträgen und Angeboten usw. entfernen
	UPDATE [TenderPaymentMode] SET [PaymentModeId] = NULL WHERE [TenderPaymentMode].[PaymentModeId] = @PaymentModeId
	UPDATE [IndentPaymentMode] SET [PaymentModeId] = NULL WHERE [IndentPaymentMode].[PaymentModeId] = @PaymentModeId
	UPDATE [InvoicePaymentMode] SET [PaymentModeId] = NULL WHERE [InvoicePaymentMode].[PaymentModeId] = @PaymentModeId
	UPDATE [OrderPaymentMode] SET [PaymentModeId] = NULL WHERE [OrderPaymentMode].[PaymentModeId] = @PaymentModeId
	UPDATE [CreditNotePaymentMode] SET [PaymentModeId] = NULL WHERE [CreditNotePaymentMode].[PaymentModeId] = @PaymentModeId
END
";
                        command.Parameters.Add("@PaymentModeId", Devart.Data.SqlServer.SqlType.BigInt).Value = PaymentModeId;
                        command.Parameters.Add("@PaymentTarget", Devart.Data.SqlServer.SqlType.TinyInt).Value = PaymentTarget;
                        command.Parameters.Add("@Skonto", Devart.Data.SqlServer.SqlType.TinyInt).Value = Skonto;
                        command.Parameters.Add("@Show", Devart.Data.SqlServer.SqlType.VarChar, 20).Value = Show;
                        command.Parameters.Add("@Description", Devart.Data.SqlServer.SqlType.VarChar, 80).Value = Description;
                        command.Parameters.Add("@PrimaryReferenceType", Devart.Data.SqlServer.SqlType.Int).Value = AssignableToTypeProperty;
                        command.Parameters.Add("@UseOwnShowValue", Devart.Data.SqlServer.SqlType.Bit, 1).Value = UseOwnShowValue;
                        var depositParameter = command.Parameters.Add("@Deposit", Devart.Data.SqlServer.SqlType.Decimal);
                        depositParameter.Value = Deposit;
                        depositParameter.Precision = 18;
                        depositParameter.Scale = new System.Data.SqlTypes.SqlDecimal(Deposit).Scale;
                        var updateTimeParameter = command.Parameters.Add("@UpdateTime", Devart.Data.SqlServer.SqlType.DateTime);
                        updateTimeParameter.Direction = System.Data.ParameterDirection.Output;

                        var timestampParameter = command.Parameters.Add("@Timestamp", Devart.Data.SqlServer.SqlType.Timestamp);
                        // InputOutput: the old timestamp goes in for the WHERE clauses, and the
                        // row's new timestamp comes back out.
                        timestampParameter.Direction = System.Data.ParameterDirection.InputOutput;
                        timestampParameter.Value = Timestamp;
                   
                        // A count of zero means no statement changed a row, which happens when the
                        // id no longer exists or its timestamp differs. That case is reported as a
                        // DBConcurrencyException instead of being treated as a silent success.
                        if (command.ExecuteNonQuery() == 0)
                            throw new System.Data.DBConcurrencyException("The payment mode was changed or removed by another user.");
                        // The new timestamp is kept so the next Update from this object matches
                        // the row again.
                        Timestamp = (byte[])timestampParameter.Value;
                    }
                    FieldManager.UpdateChildren(this, connectionManager);
                }
            }
        }

        /// <summary>
        /// Deletes through the criteria-based path, using this object's current id.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(new GetByIdCriteria(PaymentModeId));
        }

        /// <summary>
        /// Besides deleting the row, the batch removes the id from SettingsView values of type
        /// PaymentModeSelector, which hold ids separated by ", ". For id 7: "7" becomes ""; "3, 7"
        /// gets "," appended and ", 7," removed, giving "3"; "7, 9" is prefixed with a space, " 7,"
        /// is removed and the result is trimmed to "9"; "3, 7, 9" becomes "3, 9" through the third
        /// statement.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        private void DataPortal_Delete(GetByIdCriteria getByIdCriteria)
        {
            using (var systemBypassScope = BypassPropertyChecks)
            {
                using (var connectionManager = Database.GetConnectionManager())
                {
                    using (var command = connectionManager.CreateCommand())
                    {
                        command.CommandText = @"
DELETE FROM PaymentMode WHERE PaymentModeId = @PaymentModeId;
UPDATE [SettingsView] SET [SettingsValue] = '' WHERE [SettingsView].[ValueType] = 'PaymentModeSelector' AND [SettingsView].[SettingsValue] = CONVERT(VARCHAR(MAX), @PaymentModeId);
UPDATE [SettingsView] SET [SettingsValue] = REPLACE([SettingsView].[SettingsValue] + ',', ', ' + CONVERT(VARCHAR(MAX), @PaymentModeId) + ',','') WHERE [SettingsView].[ValueType] = 'PaymentModeSelector' AND [SettingsView].[SettingsValue] like '%, ' + CONVERT(VARCHAR(MAX), @PaymentModeId)
UPDATE [SettingsView] SET [SettingsValue] = LTRIM(REPLACE(' ' + [SettingsView].[SettingsValue], ' ' + CONVERT(VARCHAR(MAX), @PaymentModeId) + ',','')) WHERE [SettingsView].[ValueType] = 'PaymentModeSelector' AND ' ' + [SettingsView].[SettingsValue] like '% ' + CONVERT(VARCHAR(MAX), @PaymentModeId) + ',%'
";

                        command.Parameters.Add("@PaymentModeId", Devart.Data.SqlServer.SqlType.BigInt).Value = getByIdCriteria.PrimaryId;

                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Fetches synchronously by the id of the given payment mode, using the long overload.
        /// </summary>
        public static PaymentModeEdit GetById(IPaymentMode paymentMode)
        {
            return GetById(paymentMode.PaymentModeId);
        }

        /// <summary>
        /// Asynchronous execution of GetById
        /// </summary>
        /// <param name="paymentModeId">Id of the payment mode</param>
        /// <param name="callback">call back when database operation has finished</param>
        public static void GetById(long paymentModeId, EventHandler<DataPortalResult<PaymentModeEdit>> callback)
        {
            DataPortal.BeginFetch<PaymentModeEdit>(new GetByIdCriteria(paymentModeId), callback);
        }
        /// <summary>
        /// Deletes by id through the data portal without fetching the object first. A null argument
        /// is rejected by Guard before any database work.
        /// </summary>
        public static void Delete(IPaymentMode paymentMode)
        {
            Guard.IsNotNull(paymentMode, "paymentMode");
            DataPortal.Delete<PaymentModeEdit>(new GetByIdCriteria(paymentMode.PaymentModeId));
        }

        /// <summary>
        /// Goes through the data portal to DataPortal_Fetch. Any exception is rethrown to the
        /// caller unchanged.
        /// </summary>
        [Debug(~DebugMethodFeatures.Log)]
        public static PaymentModeEdit GetById(long paymentModeId)
        {
            try
            {
                return DataPortal.Fetch<PaymentModeEdit>(new GetByIdCriteria(paymentModeId));
            }
            catch (Exception)
            {             
                throw;
            }
        }

        /// <summary>
        /// The data portal calls DataPortal_Create, so the result has a negative temporary id and
        /// one empty default-language text.
        /// </summary>
        public static PaymentModeEdit CreateNew()
        {
            return DataPortal.Create<PaymentModeEdit>();
        }

        /// <summary>
        /// The text is built before the language check, but it is added only if the collection has
        /// no entry for that language. Otherwise InvalidOperationException is thrown, which keeps
        /// at most one text per language.
        /// </summary>
        public PaymentModeText AddText(Language language, string show, string description)
        {
            var text = PaymentModeText.CreateNew(language, show, description);
            if (Texts.Contains(language))
            {
                throw new InvalidOperationException(string.Format("Duplicate language: {0}", language));
            }

            Texts.Add(text);

            return text;
        }

        /// <summary>
        /// Returns true with the exact language's text when it exists. Otherwise it returns false
        /// and falls back to the default company language's text. For example, asking for a missing
        /// French text while German is the default gives the German text and false. If the default
        /// text is missing too, the out value can be null.
        /// </summary>
        public bool TryGetText(out PaymentModeText text, Language language)
        {
            text = Texts.GetText(language);
            if (text == null)
            {
                var defaultLanguage = POSettings.GetSettingObject(false).GetLanugage("DefaultValues", "DefaultCompanyLanguage");
                text = Texts.GetText(defaultLanguage);
                return false;
            }

            return true;
        }
                
        #endregion
    }
}
