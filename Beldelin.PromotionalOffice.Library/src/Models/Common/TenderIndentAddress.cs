/*
 * Holds one tender's copy of three customer addresses (post, dispatch and invoice) plus a
 * last-check timestamp, and moves them between business code and a single TenderIndentAddress
 * table row. Each address is a child Address object created lazily on first access, then filled by
 * Child_Fetch from a reader, or written by Child_Insert and Child_Update as flattened columns. The
 * parent owner passed to insert and update supplies the OwnerId and OwnerType columns.
 * SetFromCustomer copies a customer's main addresses into the three children and raises
 * LastCheckTime to the newest address update time. CompareDataWithCustomer builds a throwaway copy
 * that way and hands it to CompareData, which adds per-address differences to a caller's list and
 * then restamps LastCheckTime.
 */
using System;
using System.ComponentModel;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;

namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    /// <summary>
    /// A child object in the CSLA sense: instances come only from the Create and FetchObject
    /// factories, which go through the child data portal. The class is marked serializable so the
    /// whole graph, including the three Address children, can be serialized with it.
    /// </summary>
    [Serializable]
    public class TenderIndentAddress : DisposableBusinessBase<TenderIndentAddress>
    {
        #region Properties

        /// <summary>
        /// Database identity of the row. It is zero until Child_Insert stores the value from
        /// SCOPE_IDENTITY(), and Child_Update uses it as the WHERE key.
        /// </summary>
        private static readonly PropertyInfo<long> TenderIndentAddressIdProperty = RegisterProperty<long>(p => p.TenderIndentAddressId);
        private long TenderIndentAddressId
        {
            get { return GetProperty(TenderIndentAddressIdProperty); }
            set { SetProperty(TenderIndentAddressIdProperty, value); }
        }

        /// <summary>
        /// Time up to which the stored addresses are known to match the customer. CompareData
        /// compares against it to decide whether a check is needed, and SetFromCustomer raises it
        /// to the newest address update time.
        /// </summary>
        private static readonly PropertyInfo<SmartDate> LastCheckTimeProperty = RegisterProperty<SmartDate>(p => p.LastCheckTime);
        private SmartDate LastCheckTime
        {
            get { return GetProperty(LastCheckTimeProperty); }
            set { SetProperty(LastCheckTimeProperty, value); }
        }

        /// <summary>
        /// Lazily created: the first read finds no field in the FieldManager and loads a new
        /// Address of the dispatch type. LoadProperty stores it without marking this object dirty
        /// or raising change events. Child_Fetch and every write path depend on this getter, so all
        /// three addresses are never null once touched.
        /// </summary>
        private static readonly PropertyInfo<Address> DispatchAddressProperty = RegisterProperty(p => p.DispatchAddress);
        public Address DispatchAddress
        {
            get
            {
                if (!FieldManager.FieldExists(DispatchAddressProperty)){
                    LoadProperty(DispatchAddressProperty, Address.CreateNewObjectForOtherThings(AddressType.DispatchAddress, true));
                }
                return GetProperty(DispatchAddressProperty);
            }
        }

        /// <summary>
        /// Lazy like DispatchAddress, but the new Address is created with the post address type.
        /// </summary>
        private static readonly PropertyInfo<Address> PostAddressProperty = RegisterProperty(p => p.PostAddress);
        public Address PostAddress
        {
            get
            {
                if (!FieldManager.FieldExists(PostAddressProperty))
                {
                    LoadProperty(PostAddressProperty, Address.CreateNewObjectForOtherThings(AddressType.PostAddress, true));
                }
                return GetProperty(PostAddressProperty);
            }
        }

        /// <summary>
        /// Lazy like DispatchAddress, but the new Address is created with the invoice address type.
        /// </summary>
        private static readonly PropertyInfo<Address> InvoiceAddressProperty = RegisterProperty(p => p.InvoiceAddress);
        public Address InvoiceAddress
        {
            get
            {
                if (!FieldManager.FieldExists(InvoiceAddressProperty))
                {
                    LoadProperty(InvoiceAddressProperty, Address.CreateNewObjectForOtherThings(AddressType.InvoiceAddress, true));
                }
                return GetProperty(InvoiceAddressProperty);
            }
        }

        #endregion
        
        /// <summary>
        /// True only while SetFromCustomer runs. OnPropertyChanged reads it to hold back the change
        /// notifications raised by the many individual property copies.
        /// </summary>
        private bool _settingInProgress;

        #region Construction

        /// <summary>
        /// Private, so callers must use Create or FetchObject, which route through the CSLA child
        /// data portal.
        /// </summary>
        private TenderIndentAddress()
        {
        }

        /// <summary>
        /// RunLocal keeps creation on the client with no server round trip. Nothing is loaded here;
        /// the addresses appear only when their getters are first read.
        /// </summary>
        [RunLocal]
        protected override void Child_Create()
        {
            base.Child_Create();
        }

        #endregion

        #region Data Access

        /// <summary>
        /// Reached through FetchObject. The reader must be positioned before the row: the method
        /// advances it exactly once, so only one row is consumed and any further rows stay unread
        /// for the caller.
        /// </summary>
        private void Child_Fetch(SafeDataReader dr)
        {
            // An empty result set fails fast instead of leaving an object filled with defaults.
            if (!dr.Read())
            {
                throw new DataNotFoundException();
            }
            // Suppresses authorization and rule checks while the columns are copied in, so loading
            // from storage does not trigger validation of half-filled addresses.
            using (BypassPropertyChecks)
            {
                // SafeDataReader returns zero or an empty string for null columns instead of
                // throwing, so nullable columns such as the address ids come back as 0 rather than
                // null.
                TenderIndentAddressId = dr.GetInt64("TenderIndentAddressId");
                // Reading PostAddress here creates the child on first access, so the fetch fills a
                // fresh Address of the post type.
                PostAddress.AddressId = dr.GetInt64("PostAddressAddressId");
                PostAddress.CompanyName = dr.GetString("PostAddressCompanyName");
                PostAddress.CompanyNameAffex = dr.GetString("PostAddressCompanyNameAffex");
                PostAddress.Line1 = dr.GetString("PostAddressLine1");
                PostAddress.Line2 = dr.GetString("PostAddressLine2");
                PostAddress.Line3 = dr.GetString("PostAddressLine3");
                PostAddress.PostCode = dr.GetString("PostAddressPostCode");
                PostAddress.City = dr.GetString("PostAddressCity");
                PostAddress.CountryId = dr.GetInt32("PostAddressCountryId");
                // Gender is stored as text. Enum.Parse throws ArgumentException if the stored text
                // names no GenderType member, and that includes the empty string a null column
                // yields.
                PostAddress.Gender = (GenderType)Enum.Parse(typeof(GenderType), dr.GetString("PostAddressGender"));
                PostAddress.Salutation = dr.GetString("PostAddressSalutation");
                PostAddress.AlternativeSalutation = dr.GetString("PostAddressAlternativSalutation");
                PostAddress.FirstName = dr.GetString("PostAddressFirstName");
                PostAddress.LastName = dr.GetString("PostAddressLastName");
                PostAddress.Initial = dr.GetString("PostAddressInitials");
                // The stored language text is turned back into a Language object. On write, the
                // object goes to a parameter named with an Id suffix that fills this same column.
                PostAddress.Language = Language.GetLanguage(dr.GetString("PostAddressLanguage"));
                PostAddress.Phone = dr.GetString("PostAddressPhoneNumberValue");
                PostAddress.Fax = dr.GetString("PostAddressFaxNumberValue");
                PostAddress.Mail = dr.GetString("PostAddressEMailValue");

                DispatchAddress.AddressId = dr.GetInt64("DispatchAddressAddressId");
                DispatchAddress.CompanyName = dr.GetString("DispatchAddressCompanyName");
                DispatchAddress.CompanyNameAffex = dr.GetString("DispatchAddressCompanyNameAffex");
                DispatchAddress.Line1 = dr.GetString("DispatchAddressLine1");
                DispatchAddress.Line2 = dr.GetString("DispatchAddressLine2");
                DispatchAddress.Line3 = dr.GetString("DispatchAddressLine3");
                DispatchAddress.PostCode = dr.GetString("DispatchAddressPostCode");
                DispatchAddress.City = dr.GetString("DispatchAddressCity");
                DispatchAddress.CountryId = dr.GetInt32("DispatchAddressCountryId");
                // Only the dispatch and invoice addresses carry a value from the UstId column in
                // SalesTax. The dispatch address also has DispatchTip, which the other two
                // addresses do not get.
                DispatchAddress.DispatchTip = dr.GetString("DispatchAddressDispatchTip");
                DispatchAddress.SalesTax = dr.GetString("DispatchAddressUstId");
                DispatchAddress.Gender = (GenderType)Enum.Parse(typeof(GenderType), dr.GetString("DispatchAddressGender"));
                DispatchAddress.Salutation = dr.GetString("DispatchAddressSalutation");
                DispatchAddress.AlternativeSalutation = dr.GetString("DispatchAddressAlternativSalutation");
                DispatchAddress.FirstName = dr.GetString("DispatchAddressFirstName");
                DispatchAddress.LastName = dr.GetString("DispatchAddressLastName");
                DispatchAddress.Initial = dr.GetString("DispatchAddressInitials");
                DispatchAddress.Language = Language.GetLanguage(dr.GetString("DispatchAddressLanguage"));
                DispatchAddress.Phone = dr.GetString("DispatchAddressPhoneNumberValue");
                DispatchAddress.Fax = dr.GetString("DispatchAddressFaxNumberValue");
                DispatchAddress.Mail = dr.GetString("DispatchAddressEMailValue");

                InvoiceAddress.AddressId = dr.GetInt64("InvoiceAddressAddressId");
                InvoiceAddress.CompanyName = dr.GetString("InvoiceAddressCompanyName");
                InvoiceAddress.CompanyNameAffex = dr.GetString("InvoiceAddressCompanyNameAffex");
                InvoiceAddress.Line1 = dr.GetString("InvoiceAddressLine1");
                InvoiceAddress.Line2 = dr.GetString("InvoiceAddressLine2");
                InvoiceAddress.Line3 = dr.GetString("InvoiceAddressLine3");
                InvoiceAddress.PostCode = dr.GetString("InvoiceAddressPostCode");
                InvoiceAddress.City = dr.GetString("InvoiceAddressCity");
                InvoiceAddress.CountryId = dr.GetInt32("InvoiceAddressCountryId");
                InvoiceAddress.Gender = (GenderType)Enum.Parse(typeof(GenderType), dr.GetString("InvoiceAddressGender"));
                InvoiceAddress.Salutation = dr.GetString("InvoiceAddressSalutation");
                InvoiceAddress.AlternativeSalutation = dr.GetString("InvoiceAddressAlternativSalutation");
                InvoiceAddress.FirstName = dr.GetString("InvoiceAddressFirstName");
                InvoiceAddress.LastName = dr.GetString("InvoiceAddressLastName");
                InvoiceAddress.Initial = dr.GetString("InvoiceAddressInitials");
                InvoiceAddress.Language = Language.GetLanguage(dr.GetString("InvoiceAddressLanguage"));
                InvoiceAddress.Phone = dr.GetString("InvoiceAddressPhoneNumberValue");
                InvoiceAddress.Fax = dr.GetString("InvoiceAddressFaxNumberValue");
                InvoiceAddress.Mail = dr.GetString("InvoiceAddressEMailValue");

                // GetSmartDate takes an ordinal, so the column name is resolved with GetOrdinal
                // first. A null column yields an empty SmartDate rather than an exception.
                LastCheckTime = dr.GetSmartDate(dr.GetOrdinal("LastCheckTime"));

                // The invoice SalesTax is read after LastCheckTime. Reader columns are looked up
                // by name, so the order of these reads does not matter.
                InvoiceAddress.SalesTax = dr.GetString("InvoiceAddressUstId");

                // The three children were filled through setters and would otherwise count as new
                // and changed. MakeOld marks them as persisted so a later save does not treat them
                // as new.
                PostAddress.MakeOld();
                DispatchAddress.MakeOld();
                InvoiceAddress.MakeOld();
            }

            // Placed outside the bypass block: marks this object as existing and clean, so the
            // next save goes to Child_Update rather than Child_Insert.
            MarkOld();
        }



        /// <summary>
        /// Writes every field of all three addresses as one new row tied to the given owner, then
        /// keeps the identity the database generated.
        /// </summary>
        private void Child_Insert(IOwner owner)
        {
            // The owner supplies OwnerId and OwnerType, which are part of the row, so a missing
            // parent stops the insert before any connection is opened.
            if (owner == null)
            {
                throw new InvalidOperationException("ParentNotFound");
            }
            // The connection comes from the connection manager and is released by the using block.
            // This object does not open or close it itself.
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.Connection.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    // Two statements in one batch. INSERT ... SELECT writes the row and returns no
                    // result set, so the trailing SELECT SCOPE_IDENTITY() produces the first
                    // result set and ExecuteScalar reads it. SCOPE_IDENTITY returns the identity
                    // created in this scope, so triggers inserting elsewhere do not change the
                    // value read.
                    cmd.CommandText =
                    @"
	INSERT INTO [TenderIndentAddress] 
	(
	    [OwnerId], 
	    [OwnerType], 
	    [PostAddressAddressId], 
	    [PostAddressCompanyName], 
	    [PostAddressCompanyNameAffex], 
	    
	    [PostAddressLine1], 
	    [PostAddressLine2], 
	    [PostAddressLine3], 
	    [PostAddressPostCode], 
	    [PostAddressCity], 
	    [PostAddressCountryId], 
	    
	    [PostAddressGender], 
	    [PostAddressSalutation], 
	    [PostAddressAlternativSalutation], 
	    [PostAddressFirstName], 
	    [PostAddressLastName], 
	    
	    [PostAddressInitials], 
	    [PostAddressLanguage], 
	    [PostAddressPhoneNumberValue], 
	    [PostAddressFaxNumberValue], 
	    [PostAddressEMailValue], 
	    
	    [DispatchAddressAddressId], 
	    [DispatchAddressCompanyName], 
	    [DispatchAddressCompanyNameAffex], 
	    [DispatchAddressLine1], 
	    [DispatchAddressLine2], 
	    [DispatchAddressLine3], 
	    
	    [DispatchAddressPostCode], 
	    [DispatchAddressCity], 
	    [DispatchAddressCountryId], 
	    [DispatchAddressDispatchTip], 
	    [DispatchAddressUstId], 
	    
	    [DispatchAddressGender], 
	    [DispatchAddressSalutation], 
	    [DispatchAddressAlternativSalutation], 
	    [DispatchAddressFirstName], 
	    [DispatchAddressLastName], 
	    
	    [DispatchAddressInitials], 
	    [DispatchAddressLanguage], 
	    [DispatchAddressPhoneNumberValue], 
	    [DispatchAddressFaxNumberValue], 
	    [DispatchAddressEMailValue], 
	    
	    [InvoiceAddressAddressId], 
	    [InvoiceAddressCompanyName], 
	    [InvoiceAddressCompanyNameAffex],
	    [InvoiceAddressLine1], 
	    [InvoiceAddressLine2], 
	    [InvoiceAddressLine3], 
	    
	    [InvoiceAddressPostCode], 
	    [InvoiceAddressCity], 
	    [InvoiceAddressCountryId], 
	    [InvoiceAddressGender], 
	    [InvoiceAddressSalutation], 
	    
	    [InvoiceAddressAlternativSalutation], 
	    [InvoiceAddressFirstName], 
	    [InvoiceAddressLastName], 
	    [InvoiceAddressInitials], 
	    [InvoiceAddressLanguage], 
	    
	    [InvoiceAddressPhoneNumberValue], 
	    [InvoiceAddressFaxNumberValue], 
	    [InvoiceAddressEMailValue],
	    [LastCheckTime],
	    [InvoiceAddressUstId]
	)
	SELECT 
	    @OwnerId, 
	    @OwnerType,
	    @PostAddressAddressId, 
	    @PostAddressCompanyName, 
	    @PostAddressCompanyNameAffex, 
	    
	    @PostAddressLine1, 
	    @PostAddressLine2, 
	    @PostAddressLine3, 
	    @PostAddressPostCode, 
	    @PostAddressCity, 
	    @PostAddressCountryId, 
	    
	    @PostAddressGender, 
	    @PostAddressSalutation, 
	    @PostAddressAlternativSalutation, 
	    @PostAddressFirstName, 
	    @PostAddressLastName, 
	    
	    @PostAddressInitials, 
	    @PostAddressLanguageId, 
	    @PostAddressPhoneNumberValue,
	    @PostAddressFaxNumberValue, 
	    @PostAddressEMailValue, 
	    
	    @DispatchAddressAddressId, 
	    @DispatchAddressCompanyName, 
	    @DispatchAddressCompanyNameAffex, 
	    @DispatchAddressLine1, 
	    @DispatchAddressLine2, 
	    @DispatchAddressLine3,
	    
	    @DispatchAddressPostCode, 
	    @DispatchAddressCity, 
	    @DispatchAddressCountryId, 
	    @DispatchAddressDispatchTip, 
	    @DispatchAddressUstId, 
	    
	    @DispatchAddressGender, 
	    @DispatchAddressSalutation, 
	    @DispatchAddressAlternativSalutation, 
	    @DispatchAddressFirstName, 
	    @DispatchAddressLastName, 
	    
	    @DispatchAddressInitials, 
	    @DispatchAddressLanguageId,
	    @DispatchAddressPhoneNumberValue, 
	    @DispatchAddressFaxNumberValue, 
	    @DispatchAddressEMailValue, 
	    
	    @InvoiceAddressAddressId, 
	    @InvoiceAddressCompanyName, 
	    @InvoiceAddressCompanyNameAffex,
	    @InvoiceAddressLine1, 
	    @InvoiceAddressLine2, 
	    @InvoiceAddressLine3,
	    
	    @InvoiceAddressPostCode, 
	    @InvoiceAddressCity, 
	    @InvoiceAddressCountryId, 
	    @InvoiceAddressGender, 
	    @InvoiceAddressSalutation, 
	    
	    @InvoiceAddressAlternativSalutation, 
	    @InvoiceAddressFirstName, 
	    @InvoiceAddressLastName, 
	    @InvoiceAddressInitials, 
	    @InvoiceAddressLanguageId, 
	    
	    @InvoiceAddressPhoneNumberValue, 
	    @InvoiceAddressFaxNumberValue, 
	    @InvoiceAddressEMailValue, 
	    @LastCheckTime, 
	    @InvoiceAddressUstId;
	SELECT SCOPE_IDENTITY()";


                    // Lets the private TenderIndentAddressId setter at the end run without rule
                    // checks. The address getters are also read inside this block.
                    using (BypassPropertyChecks)
                    {
                        // OwnerType is sent as TinyInt, so the owner's type code has to fit SQL
                        // Server's 0 to 255 range.
                        cmd.Parameters.Add("OwnerId", Devart.Data.SqlServer.SqlType.BigInt).Value = owner.OwnerId;
                        cmd.Parameters.Add("OwnerType", Devart.Data.SqlServer.SqlType.TinyInt).Value = owner.OwnerType;
                        // Ids of zero or below become NULL. For example, an address never linked
                        // to a stored customer address has AddressId 0 and is stored with a NULL
                        // reference, while an id of 42 is stored as 42.
                        cmd.Parameters.Add("PostAddressAddressId", Devart.Data.SqlServer.SqlType.BigInt).Value = PostAddress.AddressId>0 ? PostAddress.AddressId : (object)DBNull.Value;
                        cmd.Parameters.Add("PostAddressCompanyName", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.CompanyName;
                        cmd.Parameters.Add("PostAddressCompanyNameAffex", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.CompanyNameAffex;

                        cmd.Parameters.Add("PostAddressLine1", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.Line1;
                        cmd.Parameters.Add("PostAddressLine2", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.Line2;
                        cmd.Parameters.Add("PostAddressLine3", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.Line3;
                        cmd.Parameters.Add("PostAddressPostCode", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.PostCode;
                        cmd.Parameters.Add("PostAddressCity", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.City;
                        // CountryId is sent as TinyInt, so a value outside 0 to 255 is rejected
                        // when the command runs. It is read back with GetInt32.
                        cmd.Parameters.Add("PostAddressCountryId", Devart.Data.SqlServer.SqlType.TinyInt).Value = PostAddress.CountryId;

                        cmd.Parameters.Add("PostAddressGender", Devart.Data.SqlServer.SqlType.Char).Value = PostAddress.Gender;
                        cmd.Parameters.Add("PostAddressSalutation", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.Salutation;
                        cmd.Parameters.Add("PostAddressAlternativSalutation", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.AlternativeSalutation;
                        cmd.Parameters.Add("PostAddressFirstName", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.FirstName;
                        cmd.Parameters.Add("PostAddressLastName", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.LastName;

                        cmd.Parameters.Add("PostAddressInitials", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.Initial;
                        // The parameter carries an Id suffix, but the INSERT column it fills is
                        // PostAddressLanguage. The size of 15 limits the text sent for the
                        // language.
                        cmd.Parameters.Add("PostAddressLanguageId", Devart.Data.SqlServer.SqlType.NVarChar, 15).Value = PostAddress.Language;
                        cmd.Parameters.Add("PostAddressPhoneNumberValue", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.Phone;
                        cmd.Parameters.Add("PostAddressFaxNumberValue", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.Fax;
                        cmd.Parameters.Add("PostAddressEMailValue", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.Mail;

                        cmd.Parameters.Add("DispatchAddressAddressId", Devart.Data.SqlServer.SqlType.BigInt).Value = DispatchAddress.AddressId > 0 ? DispatchAddress.AddressId : (object)DBNull.Value;
                        cmd.Parameters.Add("DispatchAddressCompanyName", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.CompanyName;
                        cmd.Parameters.Add("DispatchAddressCompanyNameAffex", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.CompanyNameAffex;
                        cmd.Parameters.Add("DispatchAddressLine1", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.Line1;
                        cmd.Parameters.Add("DispatchAddressLine2", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.Line2;
                        cmd.Parameters.Add("DispatchAddressLine3", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.Line3;

                        cmd.Parameters.Add("DispatchAddressPostCode", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.PostCode;
                        cmd.Parameters.Add("DispatchAddressCity", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.City;
                        cmd.Parameters.Add("DispatchAddressCountryId", Devart.Data.SqlServer.SqlType.TinyInt).Value = DispatchAddress.CountryId;
                        cmd.Parameters.Add("DispatchAddressDispatchTip", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.DispatchTip;
                        // The dispatch UstId parameter has no explicit size, unlike the invoice
                        // one below, which is declared as NVarChar 20.
                        cmd.Parameters.Add("DispatchAddressUstId", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.SalesTax;

                        cmd.Parameters.Add("DispatchAddressGender", Devart.Data.SqlServer.SqlType.Char).Value = DispatchAddress.Gender;
                        cmd.Parameters.Add("DispatchAddressSalutation", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.Salutation;
                        cmd.Parameters.Add("DispatchAddressAlternativSalutation", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.AlternativeSalutation;
                        cmd.Parameters.Add("DispatchAddressFirstName", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.FirstName;
                        cmd.Parameters.Add("DispatchAddressLastName", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.LastName;

                        cmd.Parameters.Add("DispatchAddressInitials", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.Initial;
                        cmd.Parameters.Add("DispatchAddressLanguageId", Devart.Data.SqlServer.SqlType.NVarChar, 15).Value = DispatchAddress.Language;
                        cmd.Parameters.Add("DispatchAddressPhoneNumberValue", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.Phone;
                        cmd.Parameters.Add("DispatchAddressFaxNumberValue", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.Fax;
                        cmd.Parameters.Add("DispatchAddressEMailValue", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.Mail;

                        cmd.Parameters.Add("InvoiceAddressAddressId", Devart.Data.SqlServer.SqlType.BigInt).Value = InvoiceAddress.AddressId > 0 ? InvoiceAddress.AddressId : (object)DBNull.Value;
                        cmd.Parameters.Add("InvoiceAddressCompanyName", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.CompanyName;
                        cmd.Parameters.Add("InvoiceAddressCompanyNameAffex", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.CompanyNameAffex;
                        cmd.Parameters.Add("InvoiceAddressLine1", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.Line1;
                        cmd.Parameters.Add("InvoiceAddressLine2", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.Line2;
                        cmd.Parameters.Add("InvoiceAddressLine3", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.Line3;

                        cmd.Parameters.Add("InvoiceAddressPostCode", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.PostCode;
                        cmd.Parameters.Add("InvoiceAddressCity", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.City;
                        cmd.Parameters.Add("InvoiceAddressCountryId", Devart.Data.SqlServer.SqlType.TinyInt).Value = InvoiceAddress.CountryId;
                        // Added out of column order, but the parameter is bound to its place in
                        // the VALUES list by its name.
                        cmd.Parameters.Add("InvoiceAddressUstId", Devart.Data.SqlServer.SqlType.NVarChar, 20).Value = InvoiceAddress.SalesTax;
                        cmd.Parameters.Add("InvoiceAddressGender", Devart.Data.SqlServer.SqlType.Char).Value = InvoiceAddress.Gender;
                        cmd.Parameters.Add("InvoiceAddressSalutation", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.Salutation;

                        cmd.Parameters.Add("InvoiceAddressAlternativSalutation", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.AlternativeSalutation;
                        cmd.Parameters.Add("InvoiceAddressFirstName", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.FirstName;
                        cmd.Parameters.Add("InvoiceAddressLastName", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.LastName;
                        cmd.Parameters.Add("InvoiceAddressInitials", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.Initial;
                        cmd.Parameters.Add("InvoiceAddressLanguageId", Devart.Data.SqlServer.SqlType.NVarChar, 15).Value = InvoiceAddress.Language;

                        cmd.Parameters.Add("InvoiceAddressPhoneNumberValue", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.Phone;
                        cmd.Parameters.Add("InvoiceAddressFaxNumberValue", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.Fax;
                        cmd.Parameters.Add("InvoiceAddressEMailValue", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.Mail;

                        // SmartDate.DBValue yields DBNull for an empty date, so an object that was
                        // never checked stores NULL in LastCheckTime.
                        cmd.Parameters.Add("LastCheckTime", Devart.Data.SqlServer.SqlType.DateTime).Value = ReadProperty(LastCheckTimeProperty).DBValue;

                        // SCOPE_IDENTITY comes back as a decimal, so Convert.ToInt64 turns it into
                        // the long key that Child_Update will use.
                        TenderIndentAddressId = Convert.ToInt64(cmd.ExecuteScalar());
                    }
                }
            }
        }



        /// <summary>
        /// Overwrites every column of the row identified by TenderIndentAddressId with the current
        /// values of all three addresses and the owner.
        /// </summary>
        private void Child_Update(IOwner owner)
        {
            // Same guard as Child_Insert: the owner columns are rewritten on every update, so a
            // parent is required.
            if (owner == null)
            {
                throw new InvalidOperationException("ParentNotFound");
            }
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.Connection.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    // The SET list rewrites OwnerId and OwnerType too, so updating through a
                    // different owner moves the row to that owner. The row is matched only by its
                    // identity column.
                    cmd.CommandText = @"
UPDATE 
    [TenderIndentAddress]
SET    
    [OwnerId] = @OwnerId, 
    [OwnerType] = @OwnerType, 
    [PostAddressAddressId] = @PostAddressAddressId, 
    [PostAddressCompanyName] = @PostAddressCompanyName, 
    [PostAddressCompanyNameAffex] = @PostAddressCompanyNameAffex, 
    [PostAddressLine1] = @PostAddressLine1, 
    [PostAddressLine2] = @PostAddressLine2, 
    [PostAddressLine3] = @PostAddressLine3, 
    [PostAddressPostCode] = @PostAddressPostCode, 
    [PostAddressCity] = @PostAddressCity, 
    [PostAddressCountryId] = @PostAddressCountryId, 
    [PostAddressGender] = @PostAddressGender, 
    [PostAddressSalutation] = @PostAddressSalutation, 
    [PostAddressAlternativSalutation] = @PostAddressAlternativSalutation, 
    [PostAddressFirstName] = @PostAddressFirstName, 
    [PostAddressLastName] = @PostAddressLastName, 
    [PostAddressInitials] = @PostAddressInitials, 
    [PostAddressLanguage] = @PostAddressLanguageId, 
    [PostAddressPhoneNumberValue] = @PostAddressPhoneNumberValue, 
    [PostAddressFaxNumberValue] = @PostAddressFaxNumberValue, 
    [PostAddressEMailValue] = @PostAddressEMailValue, 
    [DispatchAddressAddressId] = @DispatchAddressAddressId, 
    [DispatchAddressCompanyName] = @DispatchAddressCompanyName,
    [DispatchAddressCompanyNameAffex] = @DispatchAddressCompanyNameAffex, 
    [DispatchAddressLine1] = @DispatchAddressLine1, 
    [DispatchAddressLine2] = @DispatchAddressLine2, 
    [DispatchAddressLine3] = @DispatchAddressLine3, 
    [DispatchAddressPostCode] = @DispatchAddressPostCode, 
    [DispatchAddressCity] = @DispatchAddressCity, 
    [DispatchAddressCountryId] = @DispatchAddressCountryId, 
    [DispatchAddressDispatchTip] = @DispatchAddressDispatchTip, 
    [DispatchAddressUstId] = @DispatchAddressUstId, 
    [DispatchAddressGender] = @DispatchAddressGender, 
    [DispatchAddressSalutation] = @DispatchAddressSalutation, 
    [DispatchAddressAlternativSalutation] = @DispatchAddressAlternativSalutation, 
    [DispatchAddressFirstName] = @DispatchAddressFirstName, 
    [DispatchAddressLastName] = @DispatchAddressLastName, 
    [DispatchAddressInitials] = @DispatchAddressInitials, 
    [DispatchAddressLanguage] = @DispatchAddressLanguageId, 
    [DispatchAddressPhoneNumberValue] = @DispatchAddressPhoneNumberValue, 
    [DispatchAddressFaxNumberValue] = @DispatchAddressFaxNumberValue, 
    [DispatchAddressEMailValue] = @DispatchAddressEMailValue, 
    [InvoiceAddressAddressId] = @InvoiceAddressAddressId, 
    [InvoiceAddressCompanyName] = @InvoiceAddressCompanyName, 
    [InvoiceAddressCompanyNameAffex] = @InvoiceAddressCompanyNameAffex, 
    [InvoiceAddressLine1] = @InvoiceAddressLine1, 
    [InvoiceAddressLine2] = @InvoiceAddressLine2, 
    [InvoiceAddressLine3] = @InvoiceAddressLine3, 
    [InvoiceAddressPostCode] = @InvoiceAddressPostCode, 
    [InvoiceAddressCity] = @InvoiceAddressCity, 
    [InvoiceAddressCountryId] = @InvoiceAddressCountryId, 
    [InvoiceAddressUstId] = @InvoiceAddressUstId, 
    [InvoiceAddressGender] = @InvoiceAddressGender, 
    [InvoiceAddressSalutation] = @InvoiceAddressSalutation, 
    [InvoiceAddressAlternativSalutation] = @InvoiceAddressAlternativSalutation, 
    [InvoiceAddressFirstName] = @InvoiceAddressFirstName, 
    [InvoiceAddressLastName] = @InvoiceAddressLastName, 
    [InvoiceAddressInitials] = @InvoiceAddressInitials, 
    [InvoiceAddressLanguage] = @InvoiceAddressLanguageId, 
    [InvoiceAddressPhoneNumberValue] = @InvoiceAddressPhoneNumberValue, 
    [InvoiceAddressFaxNumberValue] = @InvoiceAddressFaxNumberValue, 
    [InvoiceAddressEMailValue] = @InvoiceAddressEMailValue, 
    [LastCheckTime] = @LastCheckTime
WHERE
    [TenderIndentAddressId] = @TenderIndentAddressId";

                    using (BypassPropertyChecks)
                    {
                        // ReadProperty reads the id directly, without authorization checks. If the
                        // value is still zero, the WHERE clause matches no row.
                        cmd.Parameters.Add("TenderIndentAddressId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty<long>(TenderIndentAddressIdProperty);
                        cmd.Parameters.Add("OwnerId", Devart.Data.SqlServer.SqlType.BigInt).Value = owner.OwnerId;
                        cmd.Parameters.Add("OwnerType", Devart.Data.SqlServer.SqlType.TinyInt).Value = owner.OwnerType;
                        // The same NULL-for-nonpositive id rule as Child_Insert, so insert and
                        // update store an unlinked address the same way.
                        cmd.Parameters.Add("PostAddressAddressId", Devart.Data.SqlServer.SqlType.BigInt).Value = PostAddress.AddressId > 0 ? PostAddress.AddressId : (object)DBNull.Value;
                        cmd.Parameters.Add("PostAddressCompanyName", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.CompanyName;
                        cmd.Parameters.Add("PostAddressCompanyNameAffex", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.CompanyNameAffex;
                        cmd.Parameters.Add("PostAddressLine1", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.Line1;
                        cmd.Parameters.Add("PostAddressLine2", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.Line2;
                        cmd.Parameters.Add("PostAddressLine3", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.Line3;
                        cmd.Parameters.Add("PostAddressPostCode", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.PostCode;
                        cmd.Parameters.Add("PostAddressCity", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.City;
                        cmd.Parameters.Add("PostAddressCountryId", Devart.Data.SqlServer.SqlType.TinyInt).Value = PostAddress.CountryId;
                        cmd.Parameters.Add("PostAddressGender", Devart.Data.SqlServer.SqlType.Char).Value = PostAddress.Gender;
                        cmd.Parameters.Add("PostAddressSalutation", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.Salutation;
                        cmd.Parameters.Add("PostAddressAlternativSalutation", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.AlternativeSalutation;
                        cmd.Parameters.Add("PostAddressFirstName", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.FirstName;
                        cmd.Parameters.Add("PostAddressLastName", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.LastName;
                        cmd.Parameters.Add("PostAddressInitials", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.Initial;
                        cmd.Parameters.Add("PostAddressLanguageId", Devart.Data.SqlServer.SqlType.NVarChar, 15).Value = PostAddress.Language;
                        cmd.Parameters.Add("PostAddressPhoneNumberValue", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.Phone;
                        cmd.Parameters.Add("PostAddressFaxNumberValue", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.Fax;
                        cmd.Parameters.Add("PostAddressEMailValue", Devart.Data.SqlServer.SqlType.NVarChar).Value = PostAddress.Mail;
                        cmd.Parameters.Add("DispatchAddressAddressId", Devart.Data.SqlServer.SqlType.BigInt).Value = DispatchAddress.AddressId > 0 ? DispatchAddress.AddressId : (object)DBNull.Value;
                        cmd.Parameters.Add("DispatchAddressCompanyName", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.CompanyName;
                        cmd.Parameters.Add("DispatchAddressCompanyNameAffex", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.CompanyNameAffex;
                        cmd.Parameters.Add("DispatchAddressLine1", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.Line1;
                        cmd.Parameters.Add("DispatchAddressLine2", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.Line2;
                        cmd.Parameters.Add("DispatchAddressLine3", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.Line3;
                        cmd.Parameters.Add("DispatchAddressPostCode", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.PostCode;
                        cmd.Parameters.Add("DispatchAddressCity", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.City;
                        cmd.Parameters.Add("DispatchAddressCountryId", Devart.Data.SqlServer.SqlType.TinyInt).Value = DispatchAddress.CountryId;
                        cmd.Parameters.Add("DispatchAddressDispatchTip", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.DispatchTip;
                        cmd.Parameters.Add("DispatchAddressUstId", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.SalesTax;
                        cmd.Parameters.Add("DispatchAddressGender", Devart.Data.SqlServer.SqlType.Char).Value = DispatchAddress.Gender;
                        cmd.Parameters.Add("DispatchAddressSalutation", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.Salutation;
                        cmd.Parameters.Add("DispatchAddressAlternativSalutation", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.AlternativeSalutation;
                        cmd.Parameters.Add("DispatchAddressFirstName", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.FirstName;
                        cmd.Parameters.Add("DispatchAddressLastName", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.LastName;
                        cmd.Parameters.Add("DispatchAddressInitials", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.Initial;
                        cmd.Parameters.Add("DispatchAddressLanguageId", Devart.Data.SqlServer.SqlType.NVarChar, 15).Value = DispatchAddress.Language;
                        cmd.Parameters.Add("DispatchAddressPhoneNumberValue", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.Phone;
                        cmd.Parameters.Add("DispatchAddressFaxNumberValue", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.Fax;
                        cmd.Parameters.Add("DispatchAddressEMailValue", Devart.Data.SqlServer.SqlType.NVarChar).Value = DispatchAddress.Mail;
                        cmd.Parameters.Add("InvoiceAddressAddressId", Devart.Data.SqlServer.SqlType.BigInt).Value = InvoiceAddress.AddressId > 0 ? InvoiceAddress.AddressId : (object)DBNull.Value;
                        cmd.Parameters.Add("InvoiceAddressCompanyName", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.CompanyName;
                        cmd.Parameters.Add("InvoiceAddressCompanyNameAffex", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.CompanyNameAffex;
                        cmd.Parameters.Add("InvoiceAddressLine1", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.Line1;
                        cmd.Parameters.Add("InvoiceAddressLine2", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.Line2;
                        cmd.Parameters.Add("InvoiceAddressLine3", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.Line3;
                        cmd.Parameters.Add("InvoiceAddressPostCode", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.PostCode;
                        cmd.Parameters.Add("InvoiceAddressCity", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.City;
                        cmd.Parameters.Add("InvoiceAddressCountryId", Devart.Data.SqlServer.SqlType.TinyInt).Value = InvoiceAddress.CountryId;
                        cmd.Parameters.Add("InvoiceAddressUstId", Devart.Data.SqlServer.SqlType.NVarChar, 20).Value = InvoiceAddress.SalesTax;
                        cmd.Parameters.Add("InvoiceAddressGender", Devart.Data.SqlServer.SqlType.Char).Value = InvoiceAddress.Gender;
                        cmd.Parameters.Add("InvoiceAddressSalutation", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.Salutation;
                        cmd.Parameters.Add("InvoiceAddressAlternativSalutation", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.AlternativeSalutation;
                        cmd.Parameters.Add("InvoiceAddressFirstName", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.FirstName;
                        cmd.Parameters.Add("InvoiceAddressLastName", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.LastName;
                        cmd.Parameters.Add("InvoiceAddressInitials", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.Initial;
                        cmd.Parameters.Add("InvoiceAddressLanguageId", Devart.Data.SqlServer.SqlType.NVarChar, 15).Value = InvoiceAddress.Language;
                        cmd.Parameters.Add("InvoiceAddressPhoneNumberValue", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.Phone;
                        cmd.Parameters.Add("InvoiceAddressFaxNumberValue", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.Fax;
                        cmd.Parameters.Add("InvoiceAddressEMailValue", Devart.Data.SqlServer.SqlType.NVarChar).Value = InvoiceAddress.Mail;
                        // As in Child_Insert, an empty SmartDate is written as NULL.
                        cmd.Parameters.Add("LastCheckTime", Devart.Data.SqlServer.SqlType.DateTime).Value = ReadProperty(LastCheckTimeProperty).DBValue;

                        // The affected-row count is not read. The statement runs on the connection
                        // manager's connection, and nothing is returned.
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }


        #endregion

        /// <summary>
        /// Copies the address contents and the check time from another instance. The identity and
        /// owner are not copied, so the target keeps its own row. The source must not be null,
        /// because its members are dereferenced directly.
        /// </summary>
        public void CopyContent(TenderIndentAddress source)
        {
            this.PostAddress.SetContent(source.PostAddress);
            this.DispatchAddress.SetContent(source.DispatchAddress);
            this.InvoiceAddress.SetContent(source.InvoiceAddress);
            // LoadProperty sets the check time without marking this object dirty or raising a
            // change notification, unlike the SetContent calls above, whose effect depends on
            // Address.
            LoadProperty(LastCheckTimeProperty, source.LastCheckTime);
        }

        /// <summary>
        /// The CSLA child data portal picks Child_Fetch by matching the reader argument, so the
        /// reader must be positioned as that method expects.
        /// </summary>
        public static TenderIndentAddress FetchObject(SafeDataReader dr)
        {
            return DataPortal.FetchChild<TenderIndentAddress>(dr);
        }

        /// <summary>
        /// Routes through the child data portal to Child_Create, giving a new, unsaved child whose
        /// addresses are created on first access.
        /// </summary>
        public static TenderIndentAddress Create()
        {
            return DataPortal.CreateChild<TenderIndentAddress>();
        }

        /// <summary>
        /// Exposes the protected MarkNew so callers can force the next save through Child_Insert.
        /// For example, a copied object can then be saved as a separate row.
        /// </summary>
        public void MarkAsNew()
        {
            MarkNew();
        }

        /// <summary>
        /// Overwrites all three addresses with the customer's main address of each type, and raises
        /// LastCheckTime to the latest UpdateTime among them. Notifications are held back during
        /// the copy and replaced by a single one at the end.
        /// </summary>
        public void SetFromCustomer(Customer customer)
        {
            // From here until the flag is cleared, OnPropertyChanged swallows every notification,
            // including those raised by the LastCheckTime setter below.
            _settingInProgress = true;
            // GetMainAddress picks the customer's main address of the requested type. The result
            // is dereferenced below through SetContent and AddressId.
            var newAddress = customer.GetMainAddress(AddressType.PostAddress);
            this.PostAddress.SetContent(newAddress);
            // Keeps the maximum. For example, if LastCheckTime is day 10 and the copied post
            // address was updated on day 12, LastCheckTime becomes day 12. An update on day 8
            // would leave it at day 10.
            if (this.LastCheckTime < this.PostAddress.UpdateTime){
                this.LastCheckTime = this.PostAddress.UpdateTime;
            }
            newAddress = customer.GetMainAddress(AddressType.DispatchAddress);
            this.DispatchAddress.SetContent(newAddress);
            if (this.LastCheckTime < this.DispatchAddress.UpdateTime){
                this.LastCheckTime = this.DispatchAddress.UpdateTime;
            }
            newAddress = customer.GetMainAddress(AddressType.InvoiceAddress);
            this.InvoiceAddress.SetContent(newAddress);
            // The invoice address raises LastCheckTime only when the customer's invoice address
            // has a positive AddressId. For example, an unsaved invoice address with AddressId 0
            // never moves the check time, however recent its UpdateTime.
            if (this.LastCheckTime < this.InvoiceAddress.UpdateTime && newAddress.AddressId>0){
                this.LastCheckTime = this.InvoiceAddress.UpdateTime;
            }
            // Clearing the flag first matters: PropertyHasChanged ends in OnPropertyChanged, which
            // would otherwise swallow this one remaining notification.
            _settingInProgress = false;
            this.PropertyHasChanged(DispatchAddressProperty);
        }

        /// <summary>
        /// Holds back change notifications while SetFromCustomer copies data. Outside that window,
        /// it behaves like the base class. Only the notification is skipped; state changes made by
        /// SetProperty still happen.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            if (!_settingInProgress)
            {
                base.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Builds a comparison object from the customer's current main addresses and compares this
        /// object against it, appending differences to the given list.
        /// </summary>
        public void CompareDataWithCustomer(Customer customer, BindingList<ChangedDataItem> myChangedDataListCustomer)
        {
            var compWith = Create();
            // Seeding with the customer's UpdateTime means the comparison object's check time ends
            // up as the latest of that time and the address update times that SetFromCustomer
            // applies.
            compWith.LastCheckTime = customer.UpdateTime;
            compWith.SetFromCustomer(customer);
            CompareData(compWith, myChangedDataListCustomer);
        }

        /// <summary>
        /// Compares each address with its counterpart and appends the differences under the labels
        /// PostAddress, DispatchAddress and InvoiceAddress. After comparing, it marks this object
        /// as checked now.
        /// </summary>
        public void CompareData(TenderIndentAddress compareWith, BindingList<ChangedDataItem> myChangedDataListCustomer)
        {
            // The comparison is strict. For example, a check time of day 20 against a
            // customer-derived time of day 15 skips everything. Day 10 against day 15 compares,
            // and equal times also compare.
            if (this.LastCheckTime > compareWith.LastCheckTime)
            {
                return; // the tender was checked again
            }
            // What is compared and added to the list is up to Address.CompareData. This method
            // only supplies the counterpart and the section label.
            PostAddress.CompareData(compareWith.PostAddress, myChangedDataListCustomer, "PostAddress");
            DispatchAddress.CompareData(compareWith.DispatchAddress, myChangedDataListCustomer, "DispatchAddress");
            InvoiceAddress.CompareData(compareWith.InvoiceAddress, myChangedDataListCustomer, "InvoiceAddress");
            // Stamping the local current time makes a later CompareData skip the comparison until
            // the customer-derived time passes it. The setter marks this object dirty, so the new
            // time is saved on the next Child_Update.
            this.LastCheckTime = new SmartDate(DateTime.Now);
        }

    }
}
