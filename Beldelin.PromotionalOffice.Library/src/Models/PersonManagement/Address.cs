/*
 * Holds one postal and contact address as a CSLA child business object and moves it between memory
 * and the Address and LinkAddress tables. New instances come from the factory methods: they run a
 * Child_Create overload, which gives them a negative temporary id and either default settings or
 * values copied from a root address and contact person. Existing rows are read into the same
 * fields by Fetch, whether by id or from a parent's reader. A parent then calls Insert, Update or
 * DeleteSelf with an open connection. Those methods share the private row-version bytes: every
 * update or delete must send them back and fails with a concurrency exception when the row has
 * changed. The copy, compare and display members work only on the in-memory property values.
 */
using System;
using Csla;
using Csla.Rules.CommonRules;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;
using Beldelin.PromotionalOffice.Library.Models.Lists;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Module.Translator;
using Beldelin.PromotionalOffice.ApplicationServices;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.XmlSchemas;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    /// <summary>
    /// Child business object for one address row, which a parent owning it through IOwnerReference
    /// saves. Column sizes in the SQL below match the max-length rules in AddBusinessRules, so a
    /// length limit has to change in both places together.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Bindable(true)]
    public class Address : DisposableBusinessBase<Address>
    {
        /// <summary>
        /// Source of temporary ids, shared by every Address in the process. Each create decrements
        /// it atomically, so unsaved objects get -1, -2, -3 and so on and never collide with the
        /// positive database ids that ExecuteInsert writes back.
        /// </summary>
        private static long lastNewId;

        private static readonly PropertyInfo<long> AddressIdProperty = RegisterProperty<long>(p => p.AddressId);
        private static readonly PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description);
        private static readonly PropertyInfo<string> CompanyNameProperty = RegisterProperty<string>(p => p.CompanyName);
        private static readonly PropertyInfo<string> CompanyNameAffexProperty = RegisterProperty<string>(p => p.CompanyNameAffex);

        private static readonly PropertyInfo<string> SalutationProperty = RegisterProperty<string>(p => p.Salutation);
        private static readonly PropertyInfo<string> InitialProperty = RegisterProperty<string>(p => p.Initial);
        /// <summary>
        /// A Gender that was never set reads as Female; both Child_Create overloads also set it
        /// explicitly.
        /// </summary>
        private static readonly PropertyInfo<GenderType> GenderProperty = RegisterProperty(p => p.Gender, "Gender", GenderType.Female);
        private static readonly PropertyInfo<string> FirstNameProperty = RegisterProperty<string>(p => p.FirstName);
        private static readonly PropertyInfo<string> LastNameProperty = RegisterProperty<string>(p => p.LastName);

        private static readonly PropertyInfo<string> Line1Property = RegisterProperty(p => p.Line1);
        private static readonly PropertyInfo<string> Line2Property = RegisterProperty(p => p.Line2);
        private static readonly PropertyInfo<string> Line3Property = RegisterProperty(p => p.Line3);
        private static readonly PropertyInfo<string> PostCodeProperty = RegisterProperty(p => p.PostCode);
        private static readonly PropertyInfo<string> CityProperty = RegisterProperty(p => p.City);

        private static readonly PropertyInfo<string> DispatchTipProperty = RegisterProperty(p => p.DispatchTip);
        private static readonly PropertyInfo<string> SalesTaxProperty = RegisterProperty(p => p.SalesTax);
        private static readonly PropertyInfo<string> MailProperty = RegisterProperty(p => p.Mail);
        private static readonly PropertyInfo<string> PhoneProperty = RegisterProperty(p => p.Phone);
        private static readonly PropertyInfo<string> FaxProperty = RegisterProperty(p => p.Fax);
        private static readonly PropertyInfo<Language> LanguageProperty = RegisterProperty(p => p.Language);
        private static readonly PropertyInfo<string> AlternativeSalutationProperty = RegisterProperty(p => p.AlternativeSalutation);

        private static readonly PropertyInfo<bool> IsMainProperty = RegisterProperty<bool>(p => p.IsMain);
        private static readonly PropertyInfo<SmartDate> UpdateTimeProperty = RegisterProperty(p => p.UpdateTime);
        private static readonly PropertyInfo<AddressType> AddressTypeProperty = RegisterProperty<AddressType>(p => p.AddressType);
        private static readonly PropertyInfo<int> CountryIdProperty = RegisterProperty(p => p.CountryId);

        private static readonly PropertyInfo<PrimaryReferenceType> OwnerTypeProperty = RegisterProperty<PrimaryReferenceType>(p => p.OwnerType);

        private static readonly PropertyInfo<string> AlternatePaymentDebitorSalesTaxProperty = RegisterProperty<string>(p => p.AlternatePaymentDebitorSalesTax);

        #region Property

        /// <summary>
        /// Negative while the object is unsaved, 0 for objects from CreateNewObjectForOtherThings,
        /// and the database identity after a fetch or insert.
        /// </summary>
        public long AddressId
        {
            get { return GetProperty(AddressIdProperty); }
            internal set { SetProperty(AddressIdProperty, value); }
        }

        public string Description
        {
            get { return GetProperty(DescriptionProperty); }
            set { SetProperty(DescriptionProperty, value); }
        }

        public string CompanyName
        {
            get { return GetProperty(CompanyNameProperty); }
            set { SetProperty(CompanyNameProperty, value); }
        }

        public string CompanyNameAffex
        {
            get { return GetProperty(CompanyNameAffexProperty); }
            set { SetProperty(CompanyNameAffexProperty, value); }
        }

        public string Salutation
        {
            get { return GetProperty(SalutationProperty); }
            set { SetProperty(SalutationProperty, value); }
        }

        public string Initial
        {
            get { return GetProperty(InitialProperty); }
            set { SetProperty(InitialProperty, value); }
        }

        public GenderType Gender
        {
            get { return GetProperty(GenderProperty); }
            set { SetProperty(GenderProperty, value); }
        }

        public string FirstName
        {
            get { return GetProperty(FirstNameProperty); }
            set { SetProperty(FirstNameProperty, value); }
        }

        public string LastName
        {
            get { return GetProperty(LastNameProperty); }
            set { SetProperty(LastNameProperty, value); }
        }

        public string Line1
        {
            get { return GetProperty(Line1Property); }
            set { SetProperty(Line1Property, value); }
        }

        public string Line2
        {
            get { return GetProperty(Line2Property); }
            set { SetProperty(Line2Property, value); }
        }

        public string Line3
        {
            get { return GetProperty(Line3Property); }
            set { SetProperty(Line3Property, value); }
        }

        public string PostCode
        {
            get { return GetProperty(PostCodeProperty); }
            set { SetProperty(PostCodeProperty, value); }
        }

        public string City
        {
            get { return GetProperty(CityProperty); }
            set { SetProperty(CityProperty, value); }
        }

        public string DispatchTip
        {
            get { return GetProperty(DispatchTipProperty); }
            set { SetProperty(DispatchTipProperty, value); }
        }

        public string SalesTax
        {
            get { return GetProperty(SalesTaxProperty); }
            set { SetProperty(SalesTaxProperty, value); }
        }

        public string Mail
        {
            get { return GetProperty(MailProperty); }
            set { SetProperty(MailProperty, value); }
        }

        public string Phone
        {
            get { return GetProperty(PhoneProperty); }
            set { SetProperty(PhoneProperty, value); }
        }

        public string Fax
        {
            get { return GetProperty(FaxProperty); }
            set { SetProperty(FaxProperty, value); }
        }

        public Language Language
        {
            get { return GetProperty(LanguageProperty); }
            set { SetProperty(LanguageProperty, value); }
        }

        public string AlternativeSalutation
        {
            get { return GetProperty(AlternativeSalutationProperty); }
            set { SetProperty(AlternativeSalutationProperty, value); }
        }

        /// <summary>
        /// The setter is private, so outside code sets this only through the factory, copy and
        /// fetch paths.
        /// </summary>
        public bool IsMain
        {
            get { return GetProperty(IsMainProperty); }
            private set { SetProperty(IsMainProperty, value); }
        }

        /// <summary>
        /// Filled from the database or from copied sources; the SQL statements set the column to
        /// server time and never read it back into this property.
        /// </summary>
        public SmartDate UpdateTime
        {
            get { return GetProperty(UpdateTimeProperty); }
            private set { SetProperty(UpdateTimeProperty, value); }
        }

        public AddressType AddressType
        {
            get { return GetProperty(AddressTypeProperty); }
            set { SetProperty(AddressTypeProperty, value); }
        }

        public int CountryId
        {
            get { return GetProperty(CountryIdProperty); }
            set { SetProperty(CountryIdProperty, value); }
        }

        /// <summary>
        /// Only FetchObject sets this. On insert the column value comes from the parent's
        /// OwnerReferenceType instead.
        /// </summary>
        private PrimaryReferenceType OwnerType
        {
            get { return GetProperty(OwnerTypeProperty); }
            set { SetProperty(OwnerTypeProperty, value); }
        }

        /// <summary>
        /// z.T. Sales Tax wenn der Kontakt eine abweichende Rechung erhält
        /// </summary>
        public string AlternatePaymentDebitorSalesTax
        {
            get { return GetProperty(AlternatePaymentDebitorSalesTaxProperty); }
            set { SetProperty(AlternatePaymentDebitorSalesTaxProperty, value); }
        }

        #endregion

        #region Synchronized Client methods

        /// <summary>
        /// Row version of the database row, filled by FetchObject or by the output parameters of
        /// insert and update. ExecuteUpdate and ExecuteDelete send it back as a filter, so it must
        /// always hold the last version this object saw.
        /// </summary>
        private byte[] _timestamp = new byte[8];

        #endregion //Synchronized Client methods

        #region Factory Methods

        [RunLocal]
        protected void Child_Create(POSettings settings)
        {
            // Property checks are bypassed so that rules and authorization do not run against a
            // half-initialized object.
            using (BypassPropertyChecks)
            {
                AddressId = System.Threading.Interlocked.Decrement(ref lastNewId);
                // A null argument makes the method load the settings object itself, so callers may
                // pass null.
                if (settings == null)
                {
                    settings = POSettings.GetSettingObject(false);
                }

                // Both defaults come from the DefaultValues section; LoadDefaults reads the same
                // two keys.
                Language = settings.GetLanugage("DefaultValues", "DefaultCompanyLanguage");
                CountryId = settings.GetSettingInt("DefaultValues", "DefaultCountry");
                Gender = GenderType.Female;
            }

            // Called only after every value is assigned, so the base create logic sees the
            // finished defaults.
            base.Child_Create();
        }

        /// <summary>
        /// Builds an address from a RootAddress, optionally merged with a contact person's details.
        /// address must not be null. contactPerson may be null, in which case the person and
        /// contact fields keep their defaults.
        /// </summary>
        [RunLocal]
        protected void Child_Create(RootAddress address, ContactPerson contactPerson)
        {
            using (BypassPropertyChecks)
            {
                // Takes a fresh temporary id instead of copying the root's id, because this object
                // is a separate, unsaved row.
                AddressId = System.Threading.Interlocked.Decrement(ref lastNewId); ;
                Description = address.Description;
                CompanyName = address.Name;
                CompanyNameAffex = address.NameAffex;
                Line1 = address.Line1;
                Line2 = address.Line2;
                Line3 = address.Line3;
                PostCode = address.PostCode;
                City = address.City;
                DispatchTip = address.DispatchTip;
                SalesTax = address.SalesTax;
                IsMain = address.IsMain;
                UpdateTime = address.UpdateTime;
                CountryId = address.CountryId;
                AlternatePaymentDebitorSalesTax = address.AlternatePaymentDebitorSalesTax;
                AddressType = address.AddressType;
                if (contactPerson != null)
                {
                    Mail = contactPerson.EMailAddress;
                    Phone = contactPerson.PhoneNumber;
                    Fax = contactPerson.FaxNumber;
                    Language = contactPerson.Language;
                    Salutation = contactPerson.Salutation;
                    Initial = contactPerson.Initials;
                    Gender = contactPerson.Gender;
                    FirstName = contactPerson.FirstName;
                    LastName = contactPerson.LastName;
                    AlternativeSalutation = contactPerson.AlternativeSalutation;
                    // Keeps the later of the two change times. For example, an address last
                    // changed on day 3 and a contact person changed on day 7 give UpdateTime day
                    // 7; if the person was changed on day 2, the address's own time stays.
                    if (contactPerson.UpdateTime > UpdateTime.Date)
                    {
                        UpdateTime = contactPerson.UpdateTime;
                    }
                }
            }

            base.Child_Create();
        }

        /// <summary>
        /// Entry point for parent lists that read many addresses in one query; the reader has to be
        /// positioned on a row with the column order used by DataPortal_Fetch.
        /// </summary>
        protected void Child_Fetch(Csla.Data.SafeDataReader reader)
        {
            Fetch(reader);
        }

        #endregion //Factory Methods

        #region Data Access

        /// <summary>
        /// Loads one address by its primary key through the data portal (used by GetById). If no
        /// row matches, Fetch never runs and the object keeps its constructed state without being
        /// marked old.
        /// </summary>
        private void DataPortal_Fetch(Criterias.GetByIdCriteria idCriteria)
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText =
                        @"
SELECT 
    [Address].[AddressId],
    [Address].[Description],
    [Address].[CompanyName],
    [Address].[CompanyNameAffex],
    [Address].[Salutation],

    [Address].[Initial],
    [Address].[Gender],
    [Address].[FirstName],
    [Address].[LastName],
    [Address].[Line1],

    [Address].[Line2],
    [Address].[Line3],
    [Address].[PostCode],
    [Address].[City],
    [Address].[DispatchTip],

    [Address].[SalesTax],
    [Address].[Mail],
    [Address].[Phone],
    [Address].[Fax],
    [Address].[Language],

    [Address].[AlternativeSalutation],
    [Address].[IsMain],
    [Address].[UpdateTime],
    [Address].[AddressTypeId],
    [Address].[CountryId],

    [Address].[PrimaryReferenceTypeId],
    [Address].[TIMESTAMP],
    [Address].[AlternatePaymentDebitorSalesTax] 
FROM 
    [Address]
WHERE
    [Address].[AddressId] = @AddressId";

                    // The key is sent as a typed BigInt parameter, never placed into the SQL text.
                    cmd.Parameters.Add("@AddressId", SqlType.BigInt).Value = idCriteria.PrimaryId;

                    using (var reader = new Csla.Data.SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (reader.Read())
                        {
                            Fetch(reader);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shared by both fetch paths. MarkOld clears the new and dirty flags so a later Update
        /// issues an UPDATE, not an INSERT. The rules are checked last, so broken rules reflect the
        /// loaded values.
        /// </summary>
        private void Fetch(Csla.Data.SafeDataReader dr)
        {
            FetchObject(dr);
            MarkOld();

            BusinessRules.CheckRules();
        }

        /// <summary>
        /// Reads columns by position, so every index here must match the column order of the SELECT
        /// in DataPortal_Fetch and of any parent query that calls FetchItem. Adding or reordering a
        /// column means changing both sides.
        /// </summary>
        private void FetchObject(Csla.Data.SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                AddressId = dr.GetInt64(0);
                Description = dr.GetString(1);
                CompanyName = dr.GetString(2);
                CompanyNameAffex = dr.GetString(3);
                Salutation = dr.GetString(4);
                Initial = dr.GetString(5);
                // Gender is stored as the enum member's name, so Enum.Parse throws if the column
                // holds a name that GenderType does not define.
                Gender = (GenderType)Enum.Parse(typeof(GenderType), dr.GetString(6));
                FirstName = dr.GetString(7);
                LastName = dr.GetString(8);
                Line1 = dr.GetString(9);
                Line2 = dr.GetString(10);
                Line3 = dr.GetString(11);
                PostCode = dr.GetString(12);
                City = dr.GetString(13);
                DispatchTip = dr.GetString(14);
                SalesTax = dr.GetString(15);
                Mail = dr.GetString(16);
                Phone = dr.GetString(17);
                Fax = dr.GetString(18);
                Language = (Language)dr.GetString(19);
                AlternativeSalutation = dr.GetString(20);
                IsMain = dr.GetBoolean(21);
                UpdateTime = dr.GetSmartDate(22);
                AddressType = (AddressType)dr.GetInt32(23);
                CountryId = dr.GetInt32(24);
                OwnerType = (PrimaryReferenceType)dr.GetInt32(25);
                // The row version is read through the raw indexer and cast, because it is binary
                // data rather than a typed column.
                _timestamp = (byte[])dr[26];
                AlternatePaymentDebitorSalesTax = dr.GetString(27);
            }
        }

        /// <summary>
        /// Inserts a new <see cref="Address"/> object in the database.
        /// </summary>
        /// <param name="cn">The connection to use.</param>
        /// <param name="parent">The parent <see cref="IOwnerReference"/> to use.</param>
        internal void Insert(SqlConnection cn, IOwnerReference parent)
        {
            // Unchanged objects cost no database call.
            if (!IsDirty)
            {
                return;
            }

            ExecuteInsert(cn, parent);
            MarkOld();
        }

        /// <summary>
        /// Runs as one command batch: it inserts the Address row, reads its new identity with
        /// SCOPE_IDENTITY, inserts the LinkAddress row that ties the address to the parent owner
        /// and reference type, and returns both the new id and the row version through output
        /// parameters.
        /// </summary>
        private void ExecuteInsert(SqlConnection cn, IOwnerReference parent)
        {
            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText =
                    @"
INSERT INTO [Address]
        (
         [Description],
         [CompanyName],
         [CompanyNameAffex],
         [Salutation],
         [Initial],
         [Gender],
         [FirstName],
         [LastName],
         [Line1],
         [Line2],
         [Line3],
         [PostCode],
         [City],
         [DispatchTip],
         [SalesTax],
         [Mail],
         [Phone],
         [Fax],
         [Language],
         [AlternativeSalutation],
         [IsMain],
         [UpdateTime],
         [AddressTypeId],
         [CountryId],
         [PrimaryReferenceTypeId],
         [AlternatePaymentDebitorSalesTax]
        )
VALUES
        (
         @Description, -- Description - varchar(50)
         @CompanyName, -- CompanyName - varchar(75)
         @CompanyNameAffex, -- CompanyNameAffex - varchar(75)
         @Salutation, -- Salutation - varchar(20)
         @Initial, -- Initial - varchar(20)
         @Gender, -- Gender - varchar(10)
         @FirstName, -- FirstName - varchar(75)
         @LastName, -- LastName - varchar(75)
         @Line1, -- Line1 - varchar(255)
         @Line2, -- Line2 - varchar(255)
         @Line3, -- Line3 - varchar(255)
         @PostCode, -- PostCode - varchar(15)
         @City, -- City - varchar(75)
         @DispatchTip, -- DispatchTip - varchar(200)
         @SalesTax, -- SalesTax - varchar(20)
         @Mail, -- Mail - varchar(75)
         @Phone, -- Phone - varchar(75)
         @Fax, -- Fax - varchar(75)
         @Language, -- Language - varchar(15)
         @AlternativeSalutation, -- AlternativeSalutation - varchar(max)
         @IsMain, -- IsMain - bit
         CURRENT_TIMESTAMP, -- UpdateTime - datetime
         @AddressTypeId, -- AddressTypeId - int
         @CountryId, -- CountryId - int
         @PrimaryReferenceTypeId, -- PrimaryReferenceTypeId - int
         @AlternatePaymentDebitorSalesTax  -- AlternatePaymentDebitorSalesTax - varchar(20)
        )

SET @newAddressId = SCOPE_IDENTITY();

INSERT INTO [LinkAddress]
        (
         [SourceId],
         [TargetId],
         [PrimaryReferenceTypeId]
        )
VALUES
        (
         @newAddressId, -- SourceId - bigint
         @OwnerId, -- TargetId - bigint
         @PrimaryReferenceTypeId  -- PrimaryReferenceTypeId - int
        )

SELECT @newTimestamp = [Address].[TIMESTAMP] FROM [Address] WHERE [Address].[AddressId] = @newAddressId";


                // The values are read inside BypassPropertyChecks, so property read authorization
                // does not block the save.
                using (BypassPropertyChecks)
                {
                    cmd.Parameters.Add("Description", SqlType.VarChar, 50).Value = Description;
                    cmd.Parameters.Add("CompanyName", SqlType.VarChar, 75).Value = CompanyName;
                    cmd.Parameters.Add("CompanyNameAffex", SqlType.VarChar, 75).Value = CompanyNameAffex;
                    cmd.Parameters.Add("Salutation", SqlType.VarChar, 20).Value = Salutation;
                    cmd.Parameters.Add("Initial", SqlType.VarChar, 20).Value = Initial;
                    cmd.Parameters.Add("Gender", SqlType.VarChar, 10).Value = Gender;
                    cmd.Parameters.Add("FirstName", SqlType.VarChar, 75).Value = FirstName;
                    cmd.Parameters.Add("LastName", SqlType.VarChar, 75).Value = LastName;
                    cmd.Parameters.Add("Line1", SqlType.VarChar, 255).Value = Line1;
                    cmd.Parameters.Add("Line2", SqlType.VarChar, 255).Value = Line2;
                    cmd.Parameters.Add("Line3", SqlType.VarChar, 255).Value = Line3;
                    cmd.Parameters.Add("PostCode", SqlType.VarChar, 15).Value = PostCode;
                    cmd.Parameters.Add("City", SqlType.VarChar, 75).Value = City;
                    cmd.Parameters.Add("DispatchTip", SqlType.VarChar, 200).Value = DispatchTip;
                    cmd.Parameters.Add("SalesTax", SqlType.VarChar, 20).Value = SalesTax;
                    cmd.Parameters.Add("Mail", SqlType.VarChar, 75).Value = Mail;
                    cmd.Parameters.Add("Phone", SqlType.VarChar, 75).Value = Phone;
                    cmd.Parameters.Add("Fax", SqlType.VarChar, 75).Value = Fax;
                    cmd.Parameters.Add("Language", SqlType.VarChar, 15).Value = Language;
                    cmd.Parameters.Add("AlternativeSalutation", SqlType.VarChar).Value = AlternativeSalutation;
                    cmd.Parameters.Add("IsMain", SqlType.Bit).Value = IsMain;
                    cmd.Parameters.Add("AddressTypeId", SqlType.Int).Value = AddressType;
                    cmd.Parameters.Add("CountryId", SqlType.Int).Value = CountryId;
                    // The reference type goes into both the Address row and the link row, which
                    // keeps the two consistent for one owner.
                    cmd.Parameters.Add("PrimaryReferenceTypeId", SqlType.Int).Value = parent.OwnerReferenceType;
                    cmd.Parameters.Add("AlternatePaymentDebitorSalesTax", SqlType.VarChar, 20).Value = AlternatePaymentDebitorSalesTax;
                    cmd.Parameters.Add("OwnerId", SqlType.BigInt).Value = parent.OwnerId;
                    cmd.Parameters.Add("newAddressId", SqlType.BigInt).Direction = System.Data.ParameterDirection.Output;
                    cmd.Parameters.Add("newTimestamp", SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;

                    cmd.ExecuteNonQuery();
                    // Both output values are copied back only after the batch has run. This turns
                    // the temporary negative id into the real key and stores the version the next
                    // update must match.
                    _timestamp = (byte[])cmd.Parameters["newTimestamp"].Value;
                    AddressId = (long)cmd.Parameters["newAddressId"].Value;
                }
            }
        }

        /// <summary>
        /// Updates in the database all changes made to the <see cref="Address"/> object.
        /// </summary>
        /// <param name="cn">The connection to use.</param>
        /// <param name="parent">The parent <see cref="IOwnerReference"/> to use.</param>
        internal void Update(SqlConnection cn, IOwnerReference parent)
        {
            if (!IsDirty)
            {
                return;
            }

            if (IsDirty)
            {
                if (IsNew)
                {
                    ExecuteInsert(cn, parent);
                }
                else
                {
                    ExecuteUpdate(cn);
                }

                MarkOld();
            }
        }

        /// <summary>
        /// Updates the row only if its TIMESTAMP still equals _timestamp, then reads the new row
        /// version in the same batch. The owner and reference type columns are not part of the
        /// update, so an existing address keeps its link.
        /// </summary>
        private void ExecuteUpdate(SqlConnection cn)
        {
            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText =
                    @"
UPDATE [Address]
   SET [Description] = @Description -- <Description, varchar(50),>
      ,[CompanyName] = @CompanyName -- <CompanyName, varchar(75),>
      ,[CompanyNameAffex] = @CompanyNameAffex -- <CompanyNameAffex, varchar(75),>
      ,[Salutation] = @Salutation -- <Salutation, varchar(20),>
      ,[Initial] = @Initial -- <Initial, varchar(20),>
      ,[Gender] = @Gender -- <Gender, varchar(10),>
      ,[FirstName] = @FirstName -- <FirstName, varchar(75),>
      ,[LastName] = @LastName -- <LastName, varchar(75),>
      ,[Line1] = @Line1 -- <Line1, varchar(255),>
      ,[Line2] = @Line2 -- <Line2, varchar(255),>
      ,[Line3] = @Line3 -- <Line3, varchar(255),>
      ,[PostCode] = @PostCode -- <PostCode, varchar(15),>
      ,[City] = @City -- <City, varchar(75),>
      ,[DispatchTip] = @DispatchTip -- <DispatchTip, varchar(200),>
      ,[SalesTax] = @SalesTax -- <SalesTax, varchar(20),>
      ,[Mail] = @Mail -- <Mail, varchar(75),>
      ,[Phone] = @Phone -- <Phone, varchar(75),>
      ,[Fax] = @Fax -- <Fax, varchar(75),>
      ,[Language] = @Language -- <Language, varchar(15),>
      ,[AlternativeSalutation] = @AlternativeSalutation -- <AlternativeSalutation, varchar,>
      ,[IsMain] = @IsMain -- <IsMain, bit,>
      ,[UpdateTime] = CURRENT_TIMESTAMP -- <UpdateTime, datetime,>
      ,[AddressTypeId] = @AddressTypeId -- <AddressTypeId, int,>
      ,[CountryId] = @CountryId -- <CountryId, int,>
      ,[AlternatePaymentDebitorSalesTax] = @AlternatePaymentDebitorSalesTax -- <AlternatePaymentDebitorSalesTax, varchar(20),>
 WHERE
        [Address].[TIMESTAMP] = @Timestamp
    AND 
        [Address].[AddressId] = @AddressId

SELECT
    @NewTimestamp = [TIMESTAMP]
FROM
    [Address]
WHERE
    [AddressId] = @AddressId";

                using (BypassPropertyChecks)
                {
                    cmd.Parameters.Add("AddressId", SqlType.BigInt).Value = AddressId;
                    cmd.Parameters.Add("Timestamp", SqlType.Timestamp).Value = _timestamp;
                    cmd.Parameters.Add("Description", SqlType.VarChar, 50).Value = Description;
                    cmd.Parameters.Add("CompanyName", SqlType.VarChar, 75).Value = CompanyName;
                    cmd.Parameters.Add("CompanyNameAffex", SqlType.VarChar, 75).Value = CompanyNameAffex;
                    cmd.Parameters.Add("Salutation", SqlType.VarChar, 20).Value = Salutation;
                    cmd.Parameters.Add("Initial", SqlType.VarChar, 20).Value = Initial;
                    cmd.Parameters.Add("Gender", SqlType.VarChar, 10).Value = Gender;
                    cmd.Parameters.Add("FirstName", SqlType.VarChar, 75).Value = FirstName;
                    cmd.Parameters.Add("LastName", SqlType.VarChar, 75).Value = LastName;
                    cmd.Parameters.Add("Line1", SqlType.VarChar, 255).Value = Line1;
                    cmd.Parameters.Add("Line2", SqlType.VarChar, 255).Value = Line2;
                    cmd.Parameters.Add("Line3", SqlType.VarChar, 255).Value = Line3;
                    cmd.Parameters.Add("PostCode", SqlType.VarChar, 15).Value = PostCode;
                    cmd.Parameters.Add("City", SqlType.VarChar, 75).Value = City;
                    cmd.Parameters.Add("DispatchTip", SqlType.VarChar, 200).Value = DispatchTip;
                    cmd.Parameters.Add("SalesTax", SqlType.VarChar, 20).Value = SalesTax;
                    cmd.Parameters.Add("Mail", SqlType.VarChar, 75).Value = Mail;
                    cmd.Parameters.Add("Phone", SqlType.VarChar, 75).Value = Phone;
                    cmd.Parameters.Add("Fax", SqlType.VarChar, 75).Value = Fax;
                    cmd.Parameters.Add("Language", SqlType.VarChar, 15).Value = Language;
                    cmd.Parameters.Add("AlternativeSalutation", SqlType.VarChar).Value = AlternativeSalutation;
                    cmd.Parameters.Add("IsMain", SqlType.Bit).Value = IsMain;
                    cmd.Parameters.Add("AddressTypeId", SqlType.Int).Value = AddressType;
                    cmd.Parameters.Add("CountryId", SqlType.Int).Value = CountryId;
                    cmd.Parameters.Add("AlternatePaymentDebitorSalesTax", SqlType.VarChar, 20).Value = AlternatePaymentDebitorSalesTax;

                    cmd.Parameters.Add("NewTimestamp", SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;
                    // Zero affected rows means the UPDATE matched nothing: either another session
                    // changed the row, so the version no longer matches, or the row was deleted.
                    // In both cases the stored version is left as it was and the exception is
                    // raised.
                    if (cmd.ExecuteNonQuery() == 0)
                    {
                        throw new System.Data.DBConcurrencyException("The address was changed or removed by another user.");
                    }

                    // Stored only after a successful update, so a second save without reloading
                    // can pass the concurrency check.
                    _timestamp = (byte[])cmd.Parameters["NewTimestamp"].Value;
                }
            }
        }

        /// <summary>
        /// Self deletes the <see cref="Address"/> object from database.
        /// </summary>
        /// <param name="cn">The connection to use.</param>
        internal void DeleteSelf(SqlConnection cn)
        {
            if (!IsDirty)
            {
                return;
            }

            if (IsNew)
            {
                return;
            }

            ExecuteDelete(cn);
            MarkNew();
        }

        private void ExecuteDelete(SqlConnection cn)
        {
            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandType = System.Data.CommandType.Text;
                // Link rows go first, since they refer to the address by SourceId. Both are only
                // removed when the address row version still matches.
                cmd.CommandText =
                    @"
DELETE FROM [LinkAddress] WHERE [LinkAddress].[SourceId] = @AddressId AND EXISTS (SELECT 1 FROM [Address] WHERE [Address].[AddressId] = @AddressId AND [Address].[TIMESTAMP] = @TimeStamp)
DELETE FROM [Address] WHERE [Address].[AddressId] = @AddressId AND [Address].[TIMESTAMP] = @TimeStamp";


                using (BypassPropertyChecks)
                {
                    cmd.Parameters.Add("AddressId", SqlType.BigInt).Value = AddressId;
                    cmd.Parameters.Add("TimeStamp", SqlType.Timestamp).Value = _timestamp;

                    // The count adds up over both DELETE statements. If the version does not
                    // match, the EXISTS test stops the link delete and the WHERE clause stops the
                    // address delete, so the count is 0 and the exception follows.
                    if (cmd.ExecuteNonQuery() == 0)
                    {
                        throw new System.Data.DBConcurrencyException("The address was changed or removed by another user.");
                    }
                }
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// String (Line1 + PostCode + City)
        /// </summary>
        public string ShortShowString
        {
            // Example: Line1 "Main St 1", PostCode "12345", City "Town" give "Main St 1 12345
            // Town". Null parts format as empty text, so spaces remain.
            get
            {
                return string.Format("{0} {1} {2}", Line1, PostCode, City);
            }
        }
        /// <summary>
        /// Get the translated Description
        /// </summary>
        public string DescriptionTranslated
        {
            get
            {
                // Only an empty description on a main address is replaced. Other empty
                // descriptions are returned as they are.
                if ((string.IsNullOrEmpty(Description) && IsMain))
                {
                    // The key joins "Main" with the AddressType enum name, so each address type
                    // needs a matching key in the translator.
                    string langID = string.Format("Main{0}", AddressType);
                    ITranslatorModule t = DefaultApplicationContext.Current.GetService<ITranslatorModule>();
                    return t.GetLanguageString(langID);
                }
                else
                {
                    return Description;
                }
            }
        }
        /// <summary>
        /// Gets the name of the country.
        /// </summary>
        /// <value>The name of the country.</value>
        public string Country
        {
            // Resolved on every read from CountryList, so the name follows CountryId changes right
            // away.
            get { return CountryList.GetCountryName(CountryId); }
        }

        /// <summary>
        /// f.e. to use in grid view. Return Line1 for Compatibility reasons
        /// </summary>
        public string StreetWithNumber
        {
            get { return Line1; }
        }

        /// <summary>
        /// PostCode und City (f.e to use in grid view)
        /// </summary>
        public string CityWithPostCode
        {
            get { return string.Format("{0} {1}", PostCode, City); }
        }

        /// <summary>
        /// Gets the name of the full.
        /// </summary>
        /// <value>The name of the full.</value>
        public string FullName
        {
            get { return StringHelper.CreateFullName(FirstName, LastName); }
        }

        #endregion

        /// <summary>
        /// Adds the business rules.
        /// </summary>
        protected override void AddBusinessRules()
        {
            BusinessRules.AddRule(new MinValue<int>(CountryIdProperty, 1));
            BusinessRules.AddRule(new MinValue<int>(AddressTypeProperty, 1));
            BusinessRules.AddRule(new POMaxLength(DescriptionProperty, 50));
            BusinessRules.AddRule(new POMaxLength(CompanyNameProperty, 75));
            BusinessRules.AddRule(new POMaxLength(CompanyNameAffexProperty, 75));
            BusinessRules.AddRule(new POMaxLength(SalutationProperty, 20));
            BusinessRules.AddRule(new POMaxLength(InitialProperty, 20));
            BusinessRules.AddRule(new POMaxLength(FirstNameProperty, 75));
            BusinessRules.AddRule(new POMaxLength(LastNameProperty, 75));
            BusinessRules.AddRule(new POMaxLength(Line1Property, 255));
            BusinessRules.AddRule(new POMaxLength(Line2Property, 255));
            BusinessRules.AddRule(new POMaxLength(Line3Property, 255));
            BusinessRules.AddRule(new POMaxLength(PostCodeProperty, 15));
            BusinessRules.AddRule(new POMaxLength(CityProperty, 75));
            BusinessRules.AddRule(new POMaxLength(DispatchTipProperty, 200));
            BusinessRules.AddRule(new POMaxLength(SalesTaxProperty, 20));
            BusinessRules.AddRule(new POMaxLength(MailProperty, 75));
            BusinessRules.AddRule(new POMaxLength(PhoneProperty, 75));
            BusinessRules.AddRule(new POMaxLength(FaxProperty, 75));
            BusinessRules.AddRule(new POMaxLength(AlternatePaymentDebitorSalesTaxProperty, 20));
        }

        #region Copy from other objects

        /// <summary>
        /// Creates the new object.
        /// </summary>
        public static Address CreateNewObject(POSettings settings = null)
        {
            return DataPortal.CreateChild<Address>(settings);
        }

        /// <summary>
        /// Creates the new object.
        /// </summary>
        /// <param name="addressType">Type of the address.</param>
        /// <param name="isMain">if set to <c>true</c> [is main].</param>
        public static Address CreateNewObject(AddressType addressType, bool isMain, POSettings settings = null)
        {
            // AddressType and IsMain are set after creation through the normal setters, so their
            // rules run on the new values.
            Address address = DataPortal.CreateChild<Address>(settings);
            address.AddressType = addressType;
            address.IsMain = isMain;
            return address;
        }
        /// <summary>
        /// Used by parents that read address rows themselves; the data portal routes the reader to
        /// Child_Fetch and the object comes back marked old.
        /// </summary>
        internal static Address FetchItem(Csla.Data.SafeDataReader reader)
        {
            return DataPortal.FetchChild<Address>(reader);
        }

        /// <summary>
        /// Sets the content.
        /// </summary>
        /// <param name="address">The address.</param>
        public void SetContent(Address address)
        {
            using (BypassPropertyChecks)
            {
                Description = address.Description;
                CompanyName = address.CompanyName;
                CompanyNameAffex = address.CompanyNameAffex;

                Salutation = address.Salutation;
                Initial = address.Initial;
                Gender = address.Gender;
                FirstName = address.FirstName;
                LastName = address.LastName;

                Line1 = address.Line1;
                Line2 = address.Line2;
                Line3 = address.Line3;
                PostCode = address.PostCode;
                City = address.City;

                DispatchTip = address.DispatchTip;
                SalesTax = address.SalesTax;
                Mail = address.Mail;
                Phone = address.Phone;
                Fax = address.Fax;
                Language = address.Language;
                AlternativeSalutation = address.AlternativeSalutation;

                IsMain = address.IsMain;
                UpdateTime = address.UpdateTime;
                CountryId = address.CountryId;
                AlternatePaymentDebitorSalesTax = address.AlternatePaymentDebitorSalesTax;
            }
        }

        /// <summary>
        /// Sets the content from contact person.
        /// </summary>
        /// <param name="person">The person.</param>
        public void SetContent(ContactPerson person)
        {
            ContactDetail cd;
            using (BypassPropertyChecks)
            {
                Language = person.LanguageId;
                Gender = person.Gender;
                Salutation = person.Salutation;
                FirstName = person.FirstName;
                LastName = person.LastName;
                AlternativeSalutation = person.AlternativeSalutation;
                Initial = person.Initials;
                cd = person.ContactDetails.GetContactDetail(ContactDetailType.EMail);
                if (cd != null)
                {
                    Mail = cd.Value;
                }
                else
                {
                    Mail = string.Empty;
                }
                cd = person.ContactDetails.GetContactDetail(ContactDetailType.Fax);
                if (cd != null)
                {
                    Fax = cd.Value;
                }
                else
                {
                    Fax = string.Empty;
                }
                cd = person.ContactDetails.GetContactDetail(ContactDetailType.Phone);
                if (cd != null)
                {
                    Phone = cd.Value;
                }
                else
                {
                    Phone = string.Empty;
                }
            }

            // Called explicitly after the bypassed assignments, because Update and Insert skip
            // objects that are not dirty.
            MarkDirty();
        }

        /// <summary>
        /// Fills the address from imported tender data through the normal setters, so the business
        /// rules run on each imported value.
        /// </summary>
        public void SetContentTo(TenderIndentImporterAddressData sourceAddress)
        {
            City = sourceAddress.City;
            CompanyName = sourceAddress.CompanyName;
            CompanyNameAffex = sourceAddress.CompanyNameAffex;
            // The source country is an ISO 3166-1 code and is translated to the internal country
            // id through the code list.
            CountryId = CountryCodeList.GetList(CountryCodeList.CountryCodeListTypeEnum.IsoCode31662).GetCountryIdByCode(sourceAddress.CountryIsoCode);
            FirstName = sourceAddress.FirstName;
            LastName = sourceAddress.LastName;
            PostCode = sourceAddress.PostCode;
            Salutation = sourceAddress.Salutation;
            Initial = sourceAddress.Initial;
            // When the source has no Line1, it is built from the street and house number and
            // trimmed. For example, Street "Main St" and an empty StreetNumber give "Main St " and
            // then "Main St"; two empty parts give an empty Line1.
            if (string.IsNullOrEmpty(sourceAddress.Line1))
            {
                string line1 = string.Format("{0} {1}", sourceAddress.Street, sourceAddress.StreetNumber);
                Line1 = line1.Trim();
            }
            else
            {
                Line1 = sourceAddress.Line1;
            }
            Line2 = sourceAddress.Line2;
            Line3 = sourceAddress.Line3;
            AlternativeSalutation = sourceAddress.AlternativeSalutation;
            Mail = sourceAddress.EMail;
            Language = (Language)sourceAddress.Language;
            // The gender is matched by enum member name, so the source's value names must also
            // exist in GenderType, or Enum.Parse throws.
            Gender = (GenderType)Enum.Parse(typeof(GenderType), sourceAddress.Gender.ToString());
            Phone = sourceAddress.PhoneNumber;
            SalesTax = sourceAddress.UstId;
            DispatchTip = sourceAddress.DispatchTip;
            Fax = sourceAddress.FaxNumber;
        }

        /// <summary>
        /// Creates the new object for other things.
        /// </summary>
        /// <param name="addressType">Type of the address.</param>
        internal static Address CreateNewObjectForOtherThings(AddressType addressType, bool isMain)
        {
            // Uses the constructor directly instead of the data portal, so no Child_Create runs:
            // AddressId stays 0 and the country and language defaults are not loaded.
            Address address = new Address();

            address.AddressType = addressType;
            address.IsMain = isMain;

            return address;
        }

        /// <summary>
        /// Gets the by id.
        /// </summary>
        /// <param name="addressId">The address id.</param>
        public static Address GetById(long addressId)
        {
            // Errors thrown inside the data portal reach the caller as the wrapped business
            // exception, not as a DataPortalException.
            try
            {
                var criteria = new Criterias.GetByIdCriteria(addressId);
                return DataPortal.Fetch<Address>(criteria);
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }
        #endregion Copy from other objects

        /// <summary>
        /// Lets code in this assembly mark the object as saved and clean without a database call.
        /// </summary>
        internal void MakeOld()
        {
            MarkOld();
        }

        /// <summary>
        /// Loads the same two default settings as Child_Create. A missing setting, reported as an
        /// ArgumentException with the message "SettingNotFound", is ignored; any other
        /// ArgumentException is rethrown. Because the country is read first, a missing country
        /// setting also skips the language, and both properties keep their old values.
        /// </summary>
        public void LoadDefaults()
        {
            try
            {
                POSettings pos = POSettings.GetSettingObject(false);

                CountryId = pos.GetSettingInt("DefaultValues", "DefaultCountry");

                Language = pos.GetLanugage("DefaultValues", "DefaultCompanyLanguage");
            }
            catch (ArgumentException ex)
            {
                if (!ex.Message.Equals("SettingNotFound"))
                {
                    throw;
                }
            }
        }

        public Address CreateCopy()
        {
            // A fresh object gets its own negative temporary id and the settings defaults.
            // AddressType is copied separately because SetContent leaves it out.
            var result = CreateNewObject();
            result.AddressType = AddressType;
            result.SetContent(this);
            return result;
        }
        /// <summary>
        /// Compares the data.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="changedDataItems">The changed data items.</param>
        /// <param name="preFix">The pre fix.</param>
        public void CompareData(Address address, System.ComponentModel.BindingList<ChangedDataItem> changedDataItems, string preFix)
        {
            ChangedDataItem.simpleCompareValues(Line1, address.Line1, changedDataItems, preFix, "Line1");
            ChangedDataItem.simpleCompareValues(Line2, address.Line2, changedDataItems, preFix, "Line2");
            ChangedDataItem.simpleCompareValues(Line3, address.Line3, changedDataItems, preFix, "Line3");
            ChangedDataItem.simpleCompareValues(PostCode, address.PostCode, changedDataItems, preFix, "PostCode");
            ChangedDataItem.simpleCompareValues(City, address.City, changedDataItems, preFix, "City");
            ChangedDataItem.simpleCompareValues(Country, address.Country, changedDataItems, preFix, "Country");
            ChangedDataItem.simpleCompareValues(DispatchTip, address.DispatchTip, changedDataItems, preFix, "DispatchTip");
            ChangedDataItem.simpleCompareValues(SalesTax, address.SalesTax, changedDataItems, preFix, "SalesTax");
            ChangedDataItem.simpleCompareValues(Description, address.Description, changedDataItems, preFix, "Description");
            ChangedDataItem.simpleCompareValues(CompanyName, address.CompanyName, changedDataItems, preFix, "CompanyName");
            ChangedDataItem.simpleCompareValues(CompanyNameAffex, address.CompanyNameAffex, changedDataItems, preFix, "CompanyNameAffex");
            ChangedDataItem.simpleCompareValues(Salutation, address.Salutation, changedDataItems, preFix, "Salutation");
            ChangedDataItem.simpleCompareValues(Initial, address.Initial, changedDataItems, preFix, "Initial");
            ChangedDataItem.simpleCompareValues(FirstName, address.FirstName, changedDataItems, preFix, "FirstName");
            ChangedDataItem.simpleCompareValues(LastName, address.LastName, changedDataItems, preFix, "LastName");
            ChangedDataItem.simpleCompareValues(AlternativeSalutation, address.AlternativeSalutation, changedDataItems, preFix, "AlternativeSalutation");
            ChangedDataItem.simpleCompareValues(Mail, address.Mail, changedDataItems, preFix, "Mail");
            ChangedDataItem.simpleCompareValues(Fax, address.Fax, changedDataItems, preFix, "Fax");
            ChangedDataItem.simpleCompareValues(Gender, address.Gender, changedDataItems, preFix, "Gender");
            ChangedDataItem.simpleCompareValues(Language, address.Language, changedDataItems, preFix, "Language");
            ChangedDataItem.simpleCompareValues(Phone, address.Phone, changedDataItems, preFix, "Phone");

        }

        /// <summary>
        /// LoadProperty writes the values without running rules or raising change notifications.
        /// </summary>
        public void SetSourceData(long addressId, DateTime updateTime)
        {
            LoadProperty(AddressIdProperty, addressId);
            LoadProperty(UpdateTimeProperty, (SmartDate)updateTime);
        }

        public void GenerateSalutation()
        {
            // Without a language there is nothing to translate into, so the existing salutation
            // stays unchanged.
            if (Language == null)
            {
                return;
            }

            ITranslatorModule t = DefaultApplicationContext.Current.GetService<ITranslatorModule>();

            // The key joins "AutoInput" with the Gender enum name. It goes through the normal
            // setter, so the 20-character salutation rule checks the translated text.
            Salutation = t.GetLanguageString(string.Format("AutoInput{0}", Gender), Language);


        }


        public bool MainDataEquals(Address dispatchAddress)
        {
            // A fresh list with an empty prefix is used, so a result of true means CompareData
            // added no item for any compared field.
            System.ComponentModel.BindingList<ChangedDataItem> changedata = new System.ComponentModel.BindingList<ChangedDataItem>();
            CompareData(dispatchAddress, changedata, string.Empty);
            return changedata.Count == 0;
        }

        /// <summary>
        /// Sends both arguments to the child-create overload that takes a root address and a
        /// contact person. contactPerson may be null.
        /// </summary>
        public static Address CreateNewObject(RootAddress rootAddress, ContactPerson contactPerson)
        {
            return DataPortal.CreateChild<Address>(rootAddress, contactPerson);
        }
    }
}
