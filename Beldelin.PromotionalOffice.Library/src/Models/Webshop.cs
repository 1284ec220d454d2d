/*
 * A CSLA editable business object for one webshop export target: a name, a service URL, login
 * credentials, the kind of export target and an 8-byte SQL Server rowversion. Objects come from
 * DataPortal.Create (empty or filled from criteria), from a fetch by id, or from a reader already
 * positioned by the collection. Saving goes through the Insert, Update and DeleteSelf overrides,
 * which CSLA chooses from IsNew and IsDeleted. Timestamp carries the rowversion: update and delete
 * match on it, and insert and update refresh it from the row. Until insert assigns the identity
 * value, a new object holds a negative temporary id taken from a shared static counter.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Module.Export;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.Models
{
    /// <summary>
    /// Marked serializable because CSLA moves business objects through the data portal by
    /// serialization.
    /// </summary>
    [Serializable]
    public class Webshop : BusinessBase<Webshop>, IExportTarget
    {
        #region Creation criteria

        /// <summary>
        /// Carries the four values of the four-argument CreateNew into DataPortal_Create; the data
        /// portal matches that overload by this criteria type.
        /// </summary>
        private class CreateWebshopCriteria : CriteriaBase<CreateWebshopCriteria>
        {
            private readonly string _webshopName;
            private readonly string _serviceUrl;
            private readonly string _username;
            private readonly string _password;

            public CreateWebshopCriteria(string webshopName, string serviceUrl, string username, string password)
            {
                // Only these three values are checked by Guard.IsNotNull, so webshopName may
                // arrive as null and is then reported by the Required rule on WebshopName rather
                // than thrown here.
                Guard.IsNotNull(serviceUrl, "serviceUrl");
                Guard.IsNotNull(username, "username");
                Guard.IsNotNull(password, "password");

                _webshopName = webshopName;
                _serviceUrl = serviceUrl;
                _username = username;
                _password = password;

            }

            public string ServiceUrl
            {
                get { return _serviceUrl; }
            }

            public string Username
            {
                get { return _username; }
            }

            public string Password
            {
                get { return _password; }
            }

            public string WebshopName
            {
                get { return _webshopName; }
            }


        }

        #endregion

        #region ValidExportTargetRule

        /// <summary>
        /// Marks the property broken while it equals ExportTargets.None, so a webshop cannot be
        /// valid until an export target is chosen.
        /// </summary>
        private class ValidExportTargetRule : BusinessRule
        {

            public ValidExportTargetRule(IPropertyInfo primaryProperty) : base(primaryProperty)
            {
                // Declaring the primary property as an input is what places its value in
                // InputPropertyValues for Execute.
                InputProperties = new List<IPropertyInfo>{PrimaryProperty};
            }

            protected override void Execute(RuleContext context)
            {
                var exportTarget = (ExportTargets) context.InputPropertyValues[PrimaryProperty];

                if (exportTarget == ExportTargets.None)
                {
                    // The message is looked up by key from the translator service, which is
                    // resolved each time the rule runs rather than when it is added.
                    var languageString = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("ExportTargetNotSet");
                    context.AddErrorResult(PrimaryProperty, languageString);
                }
            }
        }

         #endregion

        #region Business Rules

        /// <summary>
        /// The four Required rules plus the export target rule must all pass for IsValid to be
        /// true.
        /// </summary>
        protected override void AddBusinessRules()
        {
            BusinessRules.AddRule(new Required(WebshopNameProperty));
            BusinessRules.AddRule(new Required(UsernameProperty));
            BusinessRules.AddRule(new Required(PasswordProperty));
            BusinessRules.AddRule(new Required(ServiceUrlProperty));
            BusinessRules.AddRule(new ValidExportTargetRule(ExportTargetIdProperty));
        }
        #endregion

        #region Properties registration

        public static PropertyInfo<int> WebshopIdProperty = RegisterProperty<int>(p => p.WebshopId);
        public static PropertyInfo<string> WebshopNameProperty = RegisterProperty<string>(p => p.WebshopName);
        public static PropertyInfo<string> UsernameProperty = RegisterProperty<string>(p => p.Username);
        public static PropertyInfo<string> PasswordProperty = RegisterProperty<string>(p => p.Password);
        public static PropertyInfo<string> ServiceUrlProperty = RegisterProperty<string>(p => p.ServiceUrl);
        public static PropertyInfo<int> ExportTargetIdProperty = RegisterProperty<int>(p => p.ExportTargetId);
        /// <summary>
        /// Registered with an explicit friendly name, unlike the other properties.
        /// </summary>
        public static PropertyInfo<byte[]> TimestampProperty = RegisterProperty<byte[]>(p => p.Timestamp, "Timestamp");

        #endregion

        #region Properties





        public int WebshopId
        {
            get { return GetProperty(WebshopIdProperty); }
            set { SetProperty(WebshopIdProperty, value); }
        }

        public string WebshopName
        {
            get { return GetProperty(WebshopNameProperty); }
            set { SetProperty(WebshopNameProperty, value); }
        }

        public string Username
        {
            get { return GetProperty(UsernameProperty); }
            set { SetProperty(UsernameProperty, value); }
        }

        public string Password
        {
            get { return GetProperty(PasswordProperty); }
            set { SetProperty(PasswordProperty, value); }
        }

        /// <summary>
        /// Read-only alias returning the same value as ExportTargetId.
        /// </summary>
        public ExportTargets ExportTarget
        {
            get { return ExportTargetId; }
        }

        public string ServiceUrl
        {
            get { return GetProperty(ServiceUrlProperty); }
            set { SetProperty(ServiceUrlProperty, value); }
        }

        /// <summary>
        /// Both upload addresses come from ServiceUrl. ArticleDataUploadUrl builds a new Uri on
        /// every read, so a null ServiceUrl throws ArgumentNullException and a relative or
        /// malformed one throws UriFormatException at that point.
        /// </summary>
        string IExportTarget.PictureUploadUrl { get { return ServiceUrl; } }
        Uri IExportTarget.ArticleDataUploadUrl { get { return new Uri(ServiceUrl); } }

        /// <summary>
        /// Stored as an int in ExportTargetIdProperty and converted to and from ExportTargets on
        /// each get and set; the database column is ArticleExportTargetId.
        /// </summary>
        public ExportTargets ExportTargetId
        {
            get { return GetPropertyConvert<int, ExportTargets>(ExportTargetIdProperty); }
            set { SetPropertyConvert(ExportTargetIdProperty, value); }
        }

        /// <summary>
        /// The private setter leaves Timestamp to the data access methods; Update and Insert write
        /// into the existing array in place.
        /// </summary>
        public byte[] Timestamp
        {
            get { return GetProperty(TimestampProperty); }
            private set { SetProperty(TimestampProperty, value); }
        }
        #endregion


        /// <summary>
        /// Shared by all instances in the process and counted downward, so temporary ids never
        /// clash with each other.
        /// </summary>
        private static int _lastId = 0;

        private Webshop()
        {
            // Interlocked keeps two threads from getting the same value. Example: the first object
            // built gets -1, the next -2, and so on until Insert replaces the id with the identity
            // value.
            WebshopId = Interlocked.Decrement(ref _lastId);
        }

        /// <summary>
        /// BypassPropertyChecks lets the values be set without running rules or raising change
        /// notifications for each one.
        /// </summary>
        private void DataPortal_Create(CreateWebshopCriteria criteria)
        {
            using (BypassPropertyChecks)
            {
                ServiceUrl = criteria.ServiceUrl;
                Username = criteria.Username;
                Password = criteria.Password;
                WebshopName = criteria.WebshopName;
                // A zero-filled placeholder; Insert later overwrites these 8 bytes with the
                // rowversion the database assigns.
                Timestamp = new byte[8];

            }

            // The base create runs the business rules once all values are set, so the new object
            // starts with the correct broken rules; for example, it is invalid while
            // ExportTargetId is still None.
            base.DataPortal_Create();
        }

        /// <summary>
        /// Used by the parameterless CreateNew and so by the collection's AddNewCore. It sets no
        /// values, so Timestamp stays null until Insert allocates it.
        /// </summary>
        protected override void DataPortal_Create()
        {
            base.DataPortal_Create();
        }

        /// <summary>
        /// Reads the row the caller's reader is already on and does not call Read itself. Columns
        /// are taken by position, 0 id through 6 timestamp, in the order of the collection's
        /// SELECT.
        /// </summary>
        private void DataPortal_Fetch(SafeDataReader reader)
        {
            using (BypassPropertyChecks)
            {
                WebshopId = reader.GetInt32(0);
                WebshopName = reader.GetString(1);
                Username = reader.GetString(2);
                Password = reader.GetString(3);
                ServiceUrl = reader.GetString(4);
                // LoadProperty stores the raw int without going through the enum conversion in the
                // setter.
                LoadProperty(ExportTargetIdProperty, reader.GetInt32(5));
                Timestamp = new byte[8];
                // Copies the 8-byte rowversion into a fresh buffer so each object owns its own
                // array.
                reader.GetBytes(6, 0, Timestamp, 0, 8);

            }

        }

        /// <summary>
        /// The DELETE matches on the rowversion as well as the id, so a row changed since it was
        /// loaded is not deleted.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            using (BypassPropertyChecks)
            {
                using (var ctx = Database.GetConnectionManager())
                {
                    using (var cmd = ctx.CreateCommand())
                    {
                        cmd.CommandText = "DELETE FROM Webshop where WebshopId = @webshopid and [Timestamp] = @timestamp";
                        cmd.Parameters.Add("@webshopid", Devart.Data.SqlServer.SqlType.Int).Value = WebshopId;
                        cmd.Parameters.Add("@timestamp", Devart.Data.SqlServer.SqlType.Timestamp).Value = Timestamp;
                        cmd.ExecuteNonQuery();
                    }
                }
            }

        }


        /// <summary>
        /// Manual means the data portal opens no transaction around this fetch.
        /// </summary>
        [Transactional(TransactionalTypes.Manual)]
        private void DataPortal_Fetch(SingleCriteria<Webshop, int> criteria)
        {
            using (BypassPropertyChecks)
            {
                using (var ctx = Database.GetConnectionManager())
                {
                    using (var cmd = ctx.CreateCommand())
                    {
                        cmd.CommandText = @"SELECT [WebshopId]
      ,[WebshopName]
      ,[Username]
      ,[Password]
      ,[ServiceUrl]
      ,[ArticleExportTargetId]
      ,[Timestamp]
  FROM [dbo].[Webshop] where WebshopId = @webshopid";
                        cmd.Parameters.Add("@webshopid", Devart.Data.SqlServer.SqlType.Int).Value = criteria.Value;

                        // Columns are read by position in the same order as the reader overload of
                        // DataPortal_Fetch.
                        using (var reader = cmd.ExecuteReader(System.Data.CommandBehavior.SingleRow))
                        {
                            reader.Read();
                            WebshopId = reader.GetInt32(0);
                            WebshopName = reader.GetString(1);
                            Username = reader.GetString(2);
                            Password = reader.GetString(3);
                            ServiceUrl = reader.GetString(4);
                            LoadProperty(ExportTargetIdProperty, reader.GetInt32(5));
                            Timestamp = new byte[8];
                            reader.GetBytes(6, 0, Timestamp, 0, 8);
                        }
                    }
                }
            }
        }



        protected override void DataPortal_Update()
        {
            using (BypassPropertyChecks)
            {
                using (var ctx = Database.GetConnectionManager())
                {
                    using (var cmd = ctx.CreateCommand())
                    {
                        // The UPDATE applies only while the stored rowversion equals
                        // @oldtimestamp. The second statement then returns the row's current
                        // rowversion for the next save; it is taken only if a row was updated.
                        cmd.CommandText = @"UPDATE [dbo].[Webshop]
   SET [WebshopName] = @webshopname
      ,[Username] = @username
      ,[Password] = @password
      ,[ServiceUrl] = @serviceurl
      ,[ArticleExportTargetId] = @articleexporttargetid
 WHERE WebshopId = @webshopid and [timestamp] = @oldtimestamp
SELECT [timestamp] from Webshop where WebshopId = @webshopid 
";
                        cmd.Parameters.Add("@webshopname", Devart.Data.SqlServer.SqlType.NVarChar, 255).Value = WebshopName;
                        cmd.Parameters.Add("@username", Devart.Data.SqlServer.SqlType.NVarChar, 255).Value = Username;
                        cmd.Parameters.Add("@password", Devart.Data.SqlServer.SqlType.NVarChar, 255).Value = Password;
                        cmd.Parameters.Add("@serviceurl", Devart.Data.SqlServer.SqlType.NVarChar, 1024).Value = ServiceUrl;
                        // ReadProperty passes the stored int straight to the Int parameter,
                        // skipping the enum conversion.
                        cmd.Parameters.Add("@articleexporttargetid", Devart.Data.SqlServer.SqlType.Int).Value = ReadProperty(ExportTargetIdProperty);
                        cmd.Parameters.Add("@webshopid", Devart.Data.SqlServer.SqlType.Int).Value = WebshopId;
                        // The rowversion captured at load or at the last save; it is compared
                        // against the stored value in the WHERE clause.
                        cmd.Parameters.Add("@oldtimestamp", Devart.Data.SqlServer.SqlType.Timestamp).Value = Timestamp;
                        using (var reader = cmd.ExecuteReader())

                        {
                            // RecordsAffected reflects the UPDATE; zero means the id no longer
                            // exists or its rowversion differs, and the object then keeps its old
                            // Timestamp.
                            if (reader.RecordsAffected == 0)
                                throw new System.Data.DBConcurrencyException("The shop was changed or deleted by another user since it was loaded.");
                            reader.Read();
                            // Writes into the existing array, which must already be 8 bytes long;
                            // both fetch paths and Insert allocate it at that size.
                            reader.GetBytes(0, 0, Timestamp, 0, 8);
                        }
                    }
                }
            }
        }

        protected override void DataPortal_Insert()
        {
            using (BypassPropertyChecks)
            {
                using (var ctx = Database.GetConnectionManager())
                {
                    using (var cmd = ctx.CreateCommand())
                    {
                        // WebshopId and Timestamp are left out because the database assigns the
                        // identity and the rowversion. SCOPE_IDENTITY takes the id from this
                        // insert, and the final SELECT returns both values to the object.
                        cmd.CommandText = @"declare @lastid int
INSERT INTO [dbo].[Webshop]
           ([WebshopName]
           ,[Username]
           ,[Password]
           ,[ServiceUrl]
           ,[ArticleExportTargetId])
     VALUES
           (@webshopname
           ,@username
           ,@password
           ,@serviceurl
           ,@articleexporttargetid)
set @lastid = SCOPE_IDENTITY();
SELECT WebshopId, Timestamp from Webshop where WebshopId = @lastid";
                        cmd.Parameters.Add("@webshopname", Devart.Data.SqlServer.SqlType.NVarChar, 255).Value = WebshopName;
                        cmd.Parameters.Add("@username", Devart.Data.SqlServer.SqlType.NVarChar, 255).Value = Username;
                        cmd.Parameters.Add("@password", Devart.Data.SqlServer.SqlType.NVarChar, 255).Value = Password;
                        cmd.Parameters.Add("@serviceurl", Devart.Data.SqlServer.SqlType.NVarChar, 1024).Value = ServiceUrl;
                        cmd.Parameters.Add("@articleexporttargetid", Devart.Data.SqlServer.SqlType.Int).Value = ReadProperty(ExportTargetIdProperty);
                        var reader = cmd.ExecuteReader();
                        reader.Read();
                        // Replaces the negative temporary id with the real identity value.
                        WebshopId = reader.GetInt32(0);
                        // Objects made by the parameterless create have no array yet, so one is
                        // allocated before the rowversion is copied in.
                        if (Timestamp == null)
                            Timestamp = new byte[8];
                        reader.GetBytes(1, 0, Timestamp, 0, 8);
                    }
                }
            }
        }

        public static Webshop CreateNew()
        {
            return DataPortal.Create<Webshop>();
        }

        /// <summary>
        /// Routes through CreateWebshopCriteria, which throws for a null service URL, username or
        /// password before the data portal is reached.
        /// </summary>
        public static Webshop CreateNew(string webshopName, string serviceUrl, string username, string password)
        {
            return DataPortal.Create<Webshop>(new CreateWebshopCriteria(webshopName, serviceUrl, username, password));
        }

        /// <summary>
        /// Loads a single webshop by id through the SELECT in the SingleCriteria fetch overload.
        /// </summary>
        public static Webshop GetWebshop(int createdId)
        {
            return Csla.DataPortal.Fetch<Webshop>(new SingleCriteria<Webshop, int>(createdId));
        }

        /// <summary>
        /// Hands over a reader already positioned on a row, so each item is built without a query
        /// of its own.
        /// </summary>
        internal static Webshop Load(SafeDataReader safeDataReader)
        {
            return Csla.DataPortal.Fetch<Webshop>(safeDataReader);
        }

        private class Query
        {
        }
    }
}
