/*
 * Keeps a copy of a postal address attached to exactly one invoice, credit note or advance
 * invoice, persisted as a single row in the InvoiceAddress table. The object is a CSLA child:
 * Create and FetchOject go through the child data portal, and the parent's save then calls
 * Child_Insert or Child_Update depending on whether the object is new. The address fields live on
 * the PostAddress child object, which is created lazily on first access. Fetch copies reader
 * columns into it, and insert and update copy them back out as SQL parameters. The parent must
 * implement IOwner, because its owner type and id decide which foreign-key column the row is tied
 * to.
 */
using System;
using System.Text;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    /// <summary>
    /// Stores a Post address information together with an invoice, credit note or advanced invoice
    /// </summary>
    [Serializable]
    public class InvoiceAddress : DisposableBusinessBase<InvoiceAddress>
    {
        /// <summary>
        /// Holds the database identity of the row; it is set only from the reader in Child_Fetch or
        /// from SCOPE_IDENTITY in Child_Insert, and Child_Update uses it as the WHERE key.
        /// </summary>
        private static readonly PropertyInfo<long> InvoiceAddressIdProperty = RegisterProperty<long>(p => p.InvoiceAddressId);
        private long InvoiceAddressId
        {
            get { return GetProperty(InvoiceAddressIdProperty); }
            set { SetProperty(InvoiceAddressIdProperty, value); }
        }

        private static readonly PropertyInfo<Address> PostAddressProperty = RegisterProperty<Address>(p => p.PostAddress);
        public Address PostAddress
        {
            // On first read, loads a new Address into the field so callers, and the fetch and save
            // methods, never see null; later reads return that same instance.
            get
            {
                if (!FieldManager.FieldExists(PostAddressProperty))
                    LoadProperty(PostAddressProperty, Address.CreateNewObjectForOtherThings(AddressType.InvoiceAddress, true));
                return GetProperty(PostAddressProperty);
            }
        }

        /// <summary>
        /// Non-public so instances come only from the Create and FetchOject factories through the
        /// data portal.
        /// </summary>
        private InvoiceAddress()
        {
        }

        /// <summary>
        /// RunLocal makes CreateChild run this on the calling side without a data portal round
        /// trip.
        /// </summary>
        [Csla.RunLocal]
        protected override void Child_Create()
        {
            base.Child_Create();
        }

        #region Data Access

        /// <summary>
        /// Expects an unread reader positioned before the row: Read is called here, and an empty
        /// result raises DataNotFoundException instead of leaving a blank address. Columns 1 to 3
        /// are not read, so the reader's column order must keep the address fields at ordinals 4 to
        /// 23.
        /// </summary>
        private void Child_Fetch(SafeDataReader dr)
        {
            if (!dr.Read())
                throw new DataNotFoundException();
            // Suppresses property rules and authorization while loading, so partially filled
            // values don't trigger validation.
            using (BypassPropertyChecks)
            {
                InvoiceAddressId = dr.GetInt64(0);
                PostAddress.AddressId = dr.GetInt64(4);
                PostAddress.CompanyName = dr.GetString(5);
                PostAddress.CompanyNameAffex = dr.GetString(6);
                PostAddress.Line1 = dr.GetString(7);
                PostAddress.Line2 = dr.GetString(8);
                PostAddress.Line3 = dr.GetString(9);
                PostAddress.PostCode = dr.GetString(10);
                PostAddress.City = dr.GetString(11);
                PostAddress.CountryId = dr.GetInt32(12);
                // The gender column is read as text and parsed by enum name, so a stored value
                // that is not a GenderType name throws here.
                PostAddress.Gender = (GenderType)Enum.Parse(typeof(GenderType), dr.GetString(13));
                PostAddress.Salutation = dr.GetString(14);
                PostAddress.AlternativeSalutation = dr.GetString(15);
                PostAddress.FirstName = dr.GetString(16);
                PostAddress.LastName = dr.GetString(17);
                PostAddress.Initial = dr.GetString(18);
                PostAddress.Language = Language.GetLanguage(dr.GetString(19));
                PostAddress.Phone = dr.GetString(20);
                PostAddress.Fax = dr.GetString(21);
                PostAddress.Mail = dr.GetString(22);
                PostAddress.SalesTax = dr.GetString(23);

                // Both objects are marked as persisted; MarkOld clears IsNew and IsDirty, so the
                // next save of the parent calls Child_Update rather than Child_Insert.
                PostAddress.MakeOld();
                MarkOld();
            }
        }

        /// <summary>
        /// Requires a parent implementing IOwner, otherwise it throws before any database work. The
        /// INSERT and the SCOPE_IDENTITY select run in one batch, so the new identity is returned
        /// by the same command.
        /// </summary>
        private void Child_Insert()
        {
            var parent = Parent as IOwner;
            if (parent == null)
                throw new InvalidOperationException("ParentNotFound");
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.Connection.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = @"
INSERT INTO [InvoiceAddress]
        (
         [InvoiceId],
         [AdvancedInvoiceId],
         [CreditNoteId],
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
         [PostAddressUstId]
        )
VALUES
        (
         @InvoiceId, -- InvoiceId - bigint
         @AdvancedInvoiceId, -- AdvancedInvoiceId - bigint
         @CreditNoteId, -- CreditNoteId - bigint
         @PostAddressAddressId, -- PostAddressAddressId - bigint
         @PostAddressCompanyName, -- PostAddressCompanyName - varchar(75)
         @PostAddressCompanyNameAffex, -- PostAddressCompanyNameAffex - varchar(75)
         @PostAddressLine1, -- PostAddressLine1 - varchar(255)
         @PostAddressLine2, -- PostAddressLine2 - varchar(255)
         @PostAddressLine3, -- PostAddressLine3 - varchar(255)
         @PostAddressPostCode, -- PostAddressPostCode - varchar(15)
         @PostAddressCity, -- PostAddressCity - varchar(75)
         @PostAddressCountryId, -- PostAddressCountryId - int
         @PostAddressGender, -- PostAddressGender - bit
         @PostAddressSalutation, -- PostAddressSalutation - varchar(20)
         @PostAddressAlternativSalutation, -- PostAddressAlternativSalutation - varchar(max)
         @PostAddressFirstName, -- PostAddressFirstName - varchar(75)
         @PostAddressLastName, -- PostAddressLastName - varchar(75)
         @PostAddressInitials, -- PostAddressInitials - varchar(20)
         @PostAddressLanguage, -- PostAddressLanguage - varchar(15)
         @PostAddressPhoneNumberValue, -- PostAddressPhoneNumberValue - varchar(75)
         @PostAddressFaxNumberValue, -- PostAddressFaxNumberValue - varchar(75)
         @PostAddressEMailValue,  -- PostAddressEMailValue - varchar(75)
         @PostAddressUstId
        );
SELECT SCOPE_IDENTITY();";
                    // Exactly one of the three owner columns receives OwnerId and the other two
                    // get NULL; for example, a credit note owner (Gutschrift) with OwnerId 42
                    // writes CreditNoteId = 42 and NULL for InvoiceId and AdvancedInvoiceId.
                    switch (parent.OwnerType)
                    {
                        case PrimaryReferenceType.Invoice:
                            cmd.Parameters.Add("InvoiceId", SqlType.BigInt).Value = parent.OwnerId;
                            cmd.Parameters.Add("CreditNoteId", SqlType.BigInt).Value = DBNull.Value;
                            cmd.Parameters.Add("AdvancedInvoiceId", SqlType.BigInt).Value = DBNull.Value;
                            break;
                        case PrimaryReferenceType.Gutschrift:
                            cmd.Parameters.Add("InvoiceId", SqlType.BigInt).Value = DBNull.Value;
                            cmd.Parameters.Add("CreditNoteId", SqlType.BigInt).Value = parent.OwnerId;
                            cmd.Parameters.Add("AdvancedInvoiceId", SqlType.BigInt).Value = DBNull.Value;
                            break;
                        case PrimaryReferenceType.AdvancedInvoice:
                            cmd.Parameters.Add("InvoiceId", SqlType.BigInt).Value = DBNull.Value;
                            cmd.Parameters.Add("CreditNoteId", SqlType.BigInt).Value = DBNull.Value;
                            cmd.Parameters.Add("AdvancedInvoiceId", SqlType.BigInt).Value = parent.OwnerId;
                            break;
                    }
                    // An AddressId of 0 or less, as for an address never saved on its own, is
                    // stored as NULL rather than 0.
                    cmd.Parameters.Add("PostAddressAddressId", SqlType.BigInt).Value = PostAddress.AddressId > 0 ? PostAddress.AddressId : (object)DBNull.Value;
                    cmd.Parameters.Add("PostAddressCompanyName", SqlType.VarChar).Value = PostAddress.CompanyName;
                    cmd.Parameters.Add("PostAddressCompanyNameAffex", SqlType.VarChar).Value = PostAddress.CompanyNameAffex;
                    cmd.Parameters.Add("PostAddressLine1", SqlType.VarChar).Value = PostAddress.Line1;
                    cmd.Parameters.Add("PostAddressLine2", SqlType.VarChar).Value = PostAddress.Line2;
                    cmd.Parameters.Add("PostAddressLine3", SqlType.VarChar).Value = PostAddress.Line3;
                    cmd.Parameters.Add("PostAddressPostCode", SqlType.VarChar).Value = PostAddress.PostCode;
                    cmd.Parameters.Add("PostAddressCity", SqlType.VarChar).Value = PostAddress.City;
                    cmd.Parameters.Add("PostAddressCountryId", SqlType.Int).Value = PostAddress.CountryId;
                    cmd.Parameters.Add("PostAddressGender", SqlType.Bit).Value = PostAddress.Gender;
                    cmd.Parameters.Add("PostAddressSalutation", SqlType.VarChar).Value = PostAddress.Salutation;
                    cmd.Parameters.Add("PostAddressAlternativSalutation", SqlType.VarChar).Value = PostAddress.AlternativeSalutation;
                    cmd.Parameters.Add("PostAddressFirstName", SqlType.VarChar).Value = PostAddress.FirstName;
                    cmd.Parameters.Add("PostAddressLastName", SqlType.VarChar).Value = PostAddress.LastName;
                    cmd.Parameters.Add("PostAddressInitials", SqlType.VarChar).Value = PostAddress.Initial;
                    // The explicit size of 15 matches the varchar(15) column noted in the SQL.
                    cmd.Parameters.Add("PostAddressLanguage", SqlType.VarChar, 15).Value = PostAddress.Language;
                    cmd.Parameters.Add("PostAddressPhoneNumberValue", SqlType.VarChar).Value = PostAddress.Phone;
                    cmd.Parameters.Add("PostAddressFaxNumberValue", SqlType.VarChar).Value = PostAddress.Fax;
                    cmd.Parameters.Add("PostAddressEMailValue", SqlType.VarChar).Value = PostAddress.Mail;
                    cmd.Parameters.Add("PostAddressUstId", SqlType.VarChar).Value = PostAddress.SalesTax;
                    // SCOPE_IDENTITY returns a decimal, so it is converted to long; LoadProperty
                    // stores it without rule checks so Child_Update can later key on it.
                    LoadProperty(InvoiceAddressIdProperty, Convert.ToInt64(cmd.ExecuteScalar()));
                }

            }
        }

        /// <summary>
        /// Only the address columns are rewritten; the owner columns set at insert stay unchanged,
        /// and the parent check mirrors Child_Insert. The row is chosen by InvoiceAddressId, so an
        /// object that was never inserted or fetched will not match a row.
        /// </summary>
        private void Child_Update()
        {
            var parent = Parent as IOwner;
            if (parent == null)
                throw new InvalidOperationException("ParentNotFound");
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.Connection.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = @"
UPDATE 
    [InvoiceAddress]
SET    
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
    [PostAddressUstId] = @PostAddressUstId
WHERE
    [InvoiceAddressId] = @InvoiceAddressId";
                    // ReadProperty reads the private id directly, bypassing authorization checks
                    // on the property.
                    cmd.Parameters.Add("InvoiceAddressId", SqlType.BigInt).Value = ReadProperty(InvoiceAddressIdProperty);
                    cmd.Parameters.Add("PostAddressAddressId", SqlType.BigInt).Value = PostAddress.AddressId > 0 ? PostAddress.AddressId : (object)DBNull.Value;
                    cmd.Parameters.Add("PostAddressCompanyName", SqlType.VarChar).Value = PostAddress.CompanyName;
                    cmd.Parameters.Add("PostAddressCompanyNameAffex", SqlType.VarChar).Value = PostAddress.CompanyNameAffex;
                    cmd.Parameters.Add("PostAddressLine1", SqlType.VarChar).Value = PostAddress.Line1;
                    cmd.Parameters.Add("PostAddressLine2", SqlType.VarChar).Value = PostAddress.Line2;
                    cmd.Parameters.Add("PostAddressLine3", SqlType.VarChar).Value = PostAddress.Line3;
                    cmd.Parameters.Add("PostAddressPostCode", SqlType.VarChar).Value = PostAddress.PostCode;
                    cmd.Parameters.Add("PostAddressCity", SqlType.VarChar).Value = PostAddress.City;
                    cmd.Parameters.Add("PostAddressCountryId", SqlType.Int).Value = PostAddress.CountryId;
                    cmd.Parameters.Add("PostAddressGender", SqlType.Bit).Value = PostAddress.Gender;
                    cmd.Parameters.Add("PostAddressSalutation", SqlType.VarChar).Value = PostAddress.Salutation;
                    cmd.Parameters.Add("PostAddressAlternativSalutation", SqlType.VarChar).Value = PostAddress.AlternativeSalutation;
                    cmd.Parameters.Add("PostAddressFirstName", SqlType.VarChar).Value = PostAddress.FirstName;
                    cmd.Parameters.Add("PostAddressLastName", SqlType.VarChar).Value = PostAddress.LastName;
                    cmd.Parameters.Add("PostAddressInitials", SqlType.VarChar).Value = PostAddress.Initial;
                    // This parameter name differs from the insert's, but it matches the
                    // @PostAddressLanguageId placeholder in this UPDATE, so renaming one requires
                    // renaming the other.
                    cmd.Parameters.Add("PostAddressLanguageId", SqlType.VarChar, 15).Value = PostAddress.Language;
                    cmd.Parameters.Add("PostAddressPhoneNumberValue", SqlType.VarChar).Value = PostAddress.Phone;
                    cmd.Parameters.Add("PostAddressFaxNumberValue", SqlType.VarChar).Value = PostAddress.Fax;
                    cmd.Parameters.Add("PostAddressEMailValue", SqlType.VarChar).Value = PostAddress.Mail;
                    cmd.Parameters.Add("PostAddressUstId", SqlType.VarChar).Value = PostAddress.SalesTax;
                    cmd.ExecuteNonQuery();
                }

            }
        }

        #endregion

        /// <summary>
        /// Runs Child_Create through the child data portal, giving a new, unsaved object whose
        /// first save inserts a row.
        /// </summary>
        public static InvoiceAddress Create()
        {
            return Csla.DataPortal.CreateChild<InvoiceAddress>();
        }

        /// <summary>
        /// Passes the reader on to Child_Fetch, which reads the next row itself.
        /// </summary>
        public static InvoiceAddress FetchOject(Csla.Data.SafeDataReader dr)
        {
            return Csla.DataPortal.FetchChild<InvoiceAddress>(dr);
        }

        /// <summary>
        /// Sets IsNew again so the next save goes through Child_Insert and writes another row with
        /// a new id, instead of updating the existing one.
        /// </summary>
        public void MarkAsNew()
        {
            MarkNew();
        }
    }
}
