/*
 * Loads, creates, saves and deletes one product group through the CSLA data portal: a row in the
 * ArticleGroup table plus a child collection of per-language texts from ProductGroupTranslation.
 * The static factory methods call DataPortal, which routes to the matching DataPortal_ method.
 * DataPortal_Create gives a new object a temporary negative id and one text for the default
 * company language. Insert and Update write the parent row first, copy back the values the
 * database generated, then save the texts through FieldManager.UpdateChildren on the same
 * connection manager. The rowversion read on fetch or save is kept so that the next update can be
 * matched against it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Csla;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Csla.Serialization;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using static Beldelin.PromotionalOffice.Library.Models.PersonManagement.LocalizationRules;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ProductGroupEdit : BusinessBase<ProductGroupEdit>, IProductGroupDetail, IProductGroup, ILocalizedItem
    {
        /// <summary>
        /// Shared by every instance in the process and only changed through Interlocked.Decrement,
        /// so new objects get -1, -2, -3 and so on, distinct even across threads, until an insert
        /// replaces the value with the database identity.
        /// </summary>
        private static long _nextId;

        private static readonly PropertyInfo<long> ArticleGroupIdProperty = RegisterProperty<long>(p => p.ArticleGroupId);

        private static readonly PropertyInfo<Guid> ProductGroupIdentifierProperty =
            RegisterProperty<Guid>(p => p.ProductGroupIdentifier);

        /// <summary>
        /// Registered as a child relationship, so the CSLA field manager counts the collection when
        /// it works out the parent's dirty and valid state, and saves it when UpdateChildren runs.
        /// </summary>
        public static PropertyInfo<ProductGroupTextCollection> TextsProperty = RegisterProperty<ProductGroupTextCollection>(p => p.Texts,
            RelationshipTypes.Child);

        public static PropertyInfo<string> ShowProperty = RegisterProperty<string>(p => p.Show);
        public static PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description);
        public static PropertyInfo<byte[]> TimestampProperty = RegisterProperty<byte[]>(p => p.Timestamp);
        public static PropertyInfo<SmartDate> UpdateTimeProperty = RegisterProperty<SmartDate>(p => p.UpdateTime);
        public static PropertyInfo<decimal> PremiumRateProperty = RegisterProperty<decimal>(p => p.PremiumRate);
        
        private ProductGroupEdit()
        {
        }

        public long ArticleGroupId
        {
            get { return GetProperty(ArticleGroupIdProperty); }
            private set { SetProperty(ArticleGroupIdProperty, value); }
        }

        /// <summary>
        /// Gives the interface a new array built from the current contents, not the live
        /// collection.
        /// </summary>
        IEnumerable<ILocalizationItem> ILocalizedItem.Texts
        {
            get { return Texts.ToArray(); }
        }

        public ProductGroupTextCollection Texts
        {
            get { return GetProperty(TextsProperty); }
        }

        public string Show
        {
            get { return GetProperty(ShowProperty); }
            set { SetProperty(ShowProperty, value); }
        }

        public string Description
        {
            get { return GetProperty(DescriptionProperty); }
            set { SetProperty(DescriptionProperty, value); }
        }

        public Guid ProductGroupIdentifier
        {
            get { return GetProperty(ProductGroupIdentifierProperty); }
            set { SetProperty(ProductGroupIdentifierProperty, value); }
        }

        /// <summary>
        /// Holds the 8-byte rowversion of the row, which DataPortal_Update sends back to match the
        /// row it may change.
        /// </summary>
        private byte[] Timestamp
        {
            get { return GetProperty(TimestampProperty); }
            set { SetProperty(TimestampProperty, value); }
        }

        public SmartDate UpdateTime
        {
            get { return GetProperty(UpdateTimeProperty); }
            private set { SetProperty(UpdateTimeProperty, value); }
        }

        public decimal PremiumRate
        {
            get { return GetProperty(PremiumRateProperty); }
            set { SetProperty(PremiumRateProperty, value); }
        }

        /// <summary>
        /// BypassPropertyChecks lets the private setters run without authorization or rule checks
        /// while the defaults are set.
        /// </summary>
        protected override void DataPortal_Create()
        {
            using (BypassPropertyChecks)
            {
                ArticleGroupId = Interlocked.Decrement(ref _nextId);
                ProductGroupIdentifier = Guid.NewGuid();
                LoadProperty(TextsProperty, ProductGroupTextCollection.CreateNew());
                // Every new group starts with one text entry, with empty values, in the language
                // the settings name as the default company language.
                AddText(POSettings.GetSettingObject(false).GetLanugage("DefaultValues", "DefaultCompanyLanguage"), "", "");
            }
            // The CSLA base implementation runs the business rules, so the empty Show and
            // Description already show as broken for the new object.
            base.DataPortal_Create();
        }

        /// <summary>
        /// Runs when a deleted object is saved; it reuses the criteria-based delete with this
        /// object's current id.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(new GetByIdCriteria(ArticleGroupId));
        }

        /// <summary>
        /// The DELETE runs inside a TransactionScope created by the data portal.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        private void DataPortal_Delete(GetByIdCriteria deliveryTermIdCriteria)
        {
            using (BypassPropertyChecks)
            {
                using (var connectionManager = Database.GetConnectionManager())
                {
                    using (var command = connectionManager.CreateCommand())
                    {
                        command.CommandText = "DELETE FROM ArticleGroup WHERE ArticleGroupId = @ArticleGroupId";
                        command.Parameters.Add("@ArticleGroupId", SqlType.BigInt).Value =
                            deliveryTermIdCriteria.PrimaryId;
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Reached through GetById; a single batch returns two result sets, first the group row and
        /// then its translations.
        /// </summary>
        private void DataPortal_Fetch(GetByIdCriteria criteria)
        {
            using (BypassPropertyChecks)
            {
                using (var connectionManager = Database.GetConnectionManager())
                {
                    using (var command = connectionManager.CreateCommand())
                    {
                        command.CommandText =
                            @"
SELECT [ArticleGroupId], [Show], [Description] ,[UpdateTime],[TIMESTAMP],[PremiumRate], [ProductGroupIdentifier]  FROM [ArticleGroup] where ArticleGroupId = @ArticleGroupId
SELECT [ProductGroupTranslationId], [Language], [Show], [Description] FROM [ProductGroupTranslation] where ProductGroupId = @ArticleGroupId
";
                        command.Parameters.Add("@ArticleGroupId", SqlType.BigInt).Value = criteria.PrimaryId;
                        using (var reader = command.ExecuteSafeReader())
                        {
                            // An id with no matching row raises DataNotFoundException, which
                            // carries the table name and the requested id.
                            if (!reader.Read()) throw new DataNotFoundException("ArticleGroup", criteria.PrimaryId);
                            ArticleGroupId = reader.GetInt64(0);
                            Show = reader.GetString(1);
                            Description = reader.GetString(2);
                            UpdateTime = reader.GetSmartDate(3);
                            // A SQL Server rowversion is 8 bytes, so a buffer of that size is
                            // allocated and filled from column 4.
                            Timestamp = new byte[8];
                            reader.GetBytes(4, 0, Timestamp, 0, 8);
                            PremiumRate = reader.GetDecimal(5);
                            ProductGroupIdentifier = reader.GetGuid(6);
                            // Moves the reader to the second result set so that the text
                            // collection reads only translation rows.
                            reader.NextResult();
                            LoadProperty(TextsProperty, ProductGroupTextCollection.Load(reader));
                        }
                    }
                }
            }
        }

        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Insert()
        {
            using (BypassPropertyChecks)
            {
                using (var connectionManager = Database.GetConnectionManager())
                {
                    using (var command = connectionManager.CreateCommand())
                    {
                        // SCOPE_IDENTITY returns the identity created by this INSERT in this
                        // scope; the follow-up SELECT then reads the rowversion that the new row
                        // was given.
                        command.CommandText =
                            "INSERT INTO ArticleGroup (Show, Description, UpdateTime, PremiumRate, ProductGroupIdentifier) " +
                            "values(@Show, @Description, @UpdateTime, @PremiumRate, @ProductGroupIdentifier); \r\n" +
                            "SET @ArticleGroupId = SCOPE_IDENTITY()\r\n" +
                            "SELECT @Timestamp = [Timestamp] FROM ArticleGroup WHERE ArticleGroupId = @ArticleGroupId";
                        command.Parameters.Add("@UpdateTime", SqlType.DateTime).Value = DateTime.Now;
                        // Cuts Show to at most 10 characters: "ABCDEFGHIJKL" (12) is sent as
                        // "ABCDEFGHIJ", and "ABC" is sent unchanged.
                        command.Parameters.Add("@Show", SqlType.VarChar, 10).Value = Show.Substring(0, Show.Length >= 10 ? 10 : Show.Length);
                        command.Parameters.Add("@Description", SqlType.VarChar, 80).Value = Description;
                        command.Parameters.Add("@PremiumRate", SqlType.Decimal).Value = PremiumRate;
                        command.Parameters.Add("@ProductGroupIdentifier", SqlType.UniqueIdentifier).Value =
                            ProductGroupIdentifier;
                        var articleGroupIdParameter = command.Parameters.Add("@ArticleGroupId", SqlType.BigInt);
                        var timeStampParameter = command.Parameters.Add("@Timestamp", SqlType.Timestamp);
                        articleGroupIdParameter.Direction = ParameterDirection.Output;
                        timeStampParameter.Direction = ParameterDirection.Output;

                        command.ExecuteNonQuery();
                        // Replaces the temporary negative id with the generated one. This must
                        // happen before UpdateChildren, which passes this object to the children.
                        ArticleGroupId = (long)articleGroupIdParameter.Value;
                        Timestamp = (byte[])timeStampParameter.Value;

                    }
                    // Children are saved only after the parent row exists, on the same connection
                    // manager and within the same transaction scope.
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
                    using (var command = connectionManager.CreateCommand())
                    {
                        // The UPDATE changes the row only while its stored rowversion still equals
                        // the one this object loaded; the SELECT then reads back UpdateTime and
                        // the current rowversion into the output parameters.
                        command.CommandText =
                            @"
UPDATE ArticleGroup SET Show=@Show, Description=@Description, [UpdateTime]=@UpdateTime, [PremiumRate]=@PremiumRate, [ProductGroupIdentifier] = @ProductGroupIdentifier WHERE ArticleGroupId=@ArticleGroupId AND [TIMESTAMP]=@timestamp
SELECT @UpdateTime=[UpdateTime], @Timestamp=[Timestamp] FROM ArticleGroup WHERE ArticleGroupId=@ArticleGroupId
";
                        command.Parameters.Add("@Show", SqlType.VarChar, 20).Value = Show;
                        command.Parameters.Add("@Description", SqlType.VarChar, 255).Value = Description;
                        command.Parameters.Add("@ProductGroupIdentifier", SqlType.UniqueIdentifier).Value =
                            ProductGroupIdentifier;
                        var updateTimeParameter = command.Parameters.Add("@UpdateTime", SqlType.DateTime);
                        var articleGroupIdParameter = command.Parameters.Add("@ArticleGroupId", SqlType.BigInt);
                        var timeStampParameter = command.Parameters.Add("@timestamp", SqlType.Timestamp);
                        command.Parameters.Add("@PremiumRate", SqlType.Decimal).Value = PremiumRate;


                        // InputOutput lets the same parameter send the new time and the loaded
                        // rowversion, then receive the values set by the SELECT.
                        updateTimeParameter.Direction = ParameterDirection.InputOutput;
                        articleGroupIdParameter.Value = ArticleGroupId;
                        timeStampParameter.Direction = ParameterDirection.InputOutput;

                        updateTimeParameter.Value = DateTime.Now;
                        timeStampParameter.Value = Timestamp;

                        command.ExecuteNonQuery();
                        // Refreshing both values keeps the next update matched against the row as
                        // it now stands.
                        UpdateTime = new SmartDate((DateTime) updateTimeParameter.Value);
                        Timestamp = (byte[])timeStampParameter.Value;
                    }
                    FieldManager.UpdateChildren(this, connectionManager);
                }
            }
        }

        /// <summary>
        /// Creates a new child text and appends it to Texts; it is stored with the parent on the
        /// next insert or update.
        /// </summary>
        public void AddText(Language language, string show, string description)
        {
            Texts.Add(ProductGroupText.CreateNew(language, show, description));
        }

        /// <summary>
        /// Deletes by id without loading the object first; the data portal routes the criteria to
        /// DataPortal_Delete.
        /// </summary>
        public static void Delete(IProductGroup productGroup)
        {
            Guard.IsNotNull(productGroup, "productGroup");
            DataPortal.Delete<ProductGroupEdit>(new GetByIdCriteria(productGroup.ArticleGroupId));
        }

        public static ProductGroupEdit GetById(long productGroupId)
        {
            return DataPortal.Fetch<ProductGroupEdit>(new GetByIdCriteria(productGroupId));
        }

        public static ProductGroupEdit CreateNew()
        {
            return DataPortal.Create<ProductGroupEdit>();
        }

        /// <summary>
        /// Asynchronous form of the fetch; the handler receives either the loaded object or the
        /// error once BeginFetch completes.
        /// </summary>
        public static void GetById(long articleGroupId, EventHandler<DataPortalResult<ProductGroupEdit>> eventHandler)
        {
            DataPortal.BeginFetch(new GetByIdCriteria(articleGroupId), eventHandler);
        }

        /// <summary>
        /// CSLA runs rules in ascending priority, so CopyDataToDefaultLanguageRule, which has the
        /// default priority 0, runs before the priority-1 checks on Show and Description.
        /// </summary>
        protected override void AddBusinessRules()
        {
            BusinessRules.AddRule(new DuplicateShowValueRule(ShowProperty, ShowTable.ArticleGroup) { Priority = 1 });

            BusinessRules.AddRule(new Required(ShowProperty) { Priority = 1 });
            BusinessRules.AddRule(new Required(DescriptionProperty) { Priority = 1 });
            // The limits of 10 and 80 match the parameter sizes used by DataPortal_Insert.
            BusinessRules.AddRule(new POMaxLength(ShowProperty, 10) { Priority = 1 });
            BusinessRules.AddRule(new POMaxLength(DescriptionProperty, 80) { Priority = 1 });
            BusinessRules.AddRule(new CopyDataToDefaultLanguageRule(ShowProperty));

            // When Description changes, the rules for Show run again.
            BusinessRules.AddRule(new Dependency(DescriptionProperty, ShowProperty));
        }
    }
}
