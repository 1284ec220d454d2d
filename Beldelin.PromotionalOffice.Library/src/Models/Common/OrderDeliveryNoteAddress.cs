/*
 * Holds a post address and a dispatch address as one CSLA child object, stored as the flattened
 * columns of a single row in the OrderDeliveryNoteAddress table. Each Address is created the first
 * time its property is read, and Child_Fetch fills the objects that those getters create. The
 * parent gets an instance from FetchObject (one row from a reader) or Create (empty), and its save
 * drives Child_Insert or Child_Update. Both save methods need the parent to implement IOwner for
 * the owner columns, and the identity read back by the insert is the only key the update uses.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Csla;
using Csla.Serialization;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    /// <summary>
    /// Marked serializable, as CSLA needs for objects that pass through the data portal; the two
    /// Address children are held as registered properties and travel with it.
    /// </summary>
    [Serializable]
	public class OrderDeliveryNoteAddress : DisposableBusinessBase<OrderDeliveryNoteAddress>
    {
		#region Business Methods
		
		/// <summary>
		/// Row key. It stays 0 on a new object until Child_Insert assigns the identity, and it is
		/// otherwise set only from ordinal 0 in Child_Fetch; being private, callers cannot change
		/// which row an update targets.
		/// </summary>
		private static readonly PropertyInfo<long> OrderDeliveryNoteAddressIdProperty =
			RegisterProperty<long>(p => p.OrderDeliveryNoteAddressId);
		private long OrderDeliveryNoteAddressId
		{
			get { return GetProperty(OrderDeliveryNoteAddressIdProperty); }
			set { SetProperty(OrderDeliveryNoteAddressIdProperty, value); }
		}
		
		
		/// <summary>
		/// There is no setter, so the Address instance is never swapped from outside; callers and
		/// the fetch change only its fields.
		/// </summary>
		private static readonly PropertyInfo<Address> DispatchAddressProperty =
			RegisterProperty<Address>(p => p.DispatchAddress);
		public Address DispatchAddress
		{
			get
			{
				// The field does not exist until the first read. LoadProperty stores the new
				// Address without the rule and dirty handling that SetProperty would do, and every
				// later read returns that same instance.
				if (!FieldManager.FieldExists(DispatchAddressProperty))
				{
					// The address is built with AddressType.DispatchAddress and the flag true; the
					// post address below uses the same call with AddressType.PostAddress.
					LoadProperty(DispatchAddressProperty, Address.CreateNewObjectForOtherThings(
						AddressType.DispatchAddress, true));
				}
				return GetProperty(DispatchAddressProperty);
			}
			
		}
		
		private static readonly PropertyInfo<Address> PostAddressProperty =
			RegisterProperty<Address>(p => p.PostAddress);
		public Address PostAddress
		{
			get
			{
				// Same lazy creation as DispatchAddress. The first read, including the one in
				// Child_Fetch, creates the instance.
				if (!FieldManager.FieldExists(PostAddressProperty))
				{
					LoadProperty(PostAddressProperty, 
					             Address.CreateNewObjectForOtherThings(AddressType.PostAddress, true));
				}
				return GetProperty(PostAddressProperty);
			}
		}
		
		/// <summary>
		/// No public constructor, so instances come only through Create or FetchObject and the CSLA
		/// data portal.
		/// </summary>
		private OrderDeliveryNoteAddress()
		{
		}
		
		/// <summary>
		/// RunLocal lets CSLA run the create on the calling side without a data portal round trip.
		/// Neither address is made here; each one appears on first read of its property.
		/// </summary>
		[RunLocal]
		protected override void Child_Create()
		{
			base.Child_Create();
		}
		
       	/// <summary>
       	/// Reads exactly one row. The reader must be positioned before that row, because the method
       	/// advances it itself. SafeDataReader returns 0 or an empty string for NULL columns, so a
       	/// missing address id arrives here as 0.
       	/// </summary>
       	private void Child_Fetch(SafeDataReader dr)
		{
			// With no row left to read, DataNotFoundException is thrown before any field is
			// touched, so a half-filled object is never produced.
			if (!dr.Read())
			{
				throw new DataNotFoundException();
			}
			// Inside this block the private id setter's SetProperty skips this object's rule and
			// authorization checks, which suits loading stored values.
			using (BypassPropertyChecks)
			{
				// Ordinal 0 is the row key. Ordinals 1 and 2 are not read, and the post address
				// fields start at 3.
				OrderDeliveryNoteAddressId = dr.GetInt64(0);
				// This first access to PostAddress runs the lazy getter, so the Address exists
				// before its fields are assigned. Post fields occupy ordinals 3 to 21, which is 19
				// columns.
				PostAddress.AddressId = dr.GetInt64(3);
				PostAddress.CompanyName = dr.GetString(4);
				PostAddress.CompanyNameAffex = dr.GetString(5);
				PostAddress.Line1 = dr.GetString(6);
				PostAddress.Line2 = dr.GetString(7);
				PostAddress.Line3 = dr.GetString(8);
				PostAddress.PostCode = dr.GetString(9);
				PostAddress.City = dr.GetString(10);
				PostAddress.CountryId = dr.GetInt32(11);
				// The stored text must be a GenderType member name or a numeric value; anything
				// else makes Enum.Parse throw an ArgumentException, which aborts the fetch.
				PostAddress.Gender = (GenderType)Enum.Parse(typeof(GenderType), dr.GetString(12));
				PostAddress.Salutation = dr.GetString(13);
				PostAddress.AlternativeSalutation = dr.GetString(14);
				PostAddress.FirstName = dr.GetString(15);
				PostAddress.LastName = dr.GetString(16);
				PostAddress.Initial = dr.GetString(17);
				// The stored language text is turned into a Language object through GetLanguage.
				PostAddress.Language = PromotionalOffice.Common.Language.GetLanguage(dr.GetString(18));
				PostAddress.Phone = dr.GetString(19);
				PostAddress.Fax = dr.GetString(20);
				PostAddress.Mail = dr.GetString(21);
				
				// Dispatch fields occupy ordinals 22 to 42, which is 21 columns: the 19 post
				// fields plus DispatchTip and SalesTax.
				DispatchAddress.AddressId = dr.GetInt64(22);
				DispatchAddress.CompanyName = dr.GetString(23);
				DispatchAddress.CompanyNameAffex = dr.GetString(24);
				DispatchAddress.Line1 = dr.GetString(25);
				DispatchAddress.Line2 = dr.GetString(26);
				DispatchAddress.Line3 = dr.GetString(27);
				DispatchAddress.PostCode = dr.GetString(28);
				DispatchAddress.City = dr.GetString(29);
				DispatchAddress.CountryId = dr.GetInt32(30);
				// The two extra dispatch columns sit between CountryId and Gender. Before them the
				// dispatch ordinal is the post ordinal plus 19 (CountryId 11 becomes 30); after
				// them it is plus 21 (Gender 12 becomes 33, Mail 21 becomes 42).
				DispatchAddress.DispatchTip = dr.GetString(31);
				DispatchAddress.SalesTax = dr.GetString(32);
				DispatchAddress.Gender = (GenderType)Enum.Parse(typeof(GenderType), dr.GetString(33));
				DispatchAddress.Salutation = dr.GetString(34);
				DispatchAddress.AlternativeSalutation = dr.GetString(35);
				DispatchAddress.FirstName = dr.GetString(36);
				DispatchAddress.LastName = dr.GetString(37);
				DispatchAddress.Initial = dr.GetString(38);
				DispatchAddress.Language = PromotionalOffice.Common.Language.GetLanguage(dr.GetString(39));
				DispatchAddress.Phone = dr.GetString(40);
				DispatchAddress.Fax = dr.GetString(41);
				DispatchAddress.Mail = dr.GetString(42);
				
				// Both child addresses are set to their not-new, unchanged state once all fields
				// are loaded, matching this object's MarkOld below.
				PostAddress.MakeOld();
				DispatchAddress.MakeOld();
			}
			// With IsNew now false, the parent's next save sends this object to Child_Update
			// instead of Child_Insert.
			MarkOld();
		}
		
		/// <summary>
		/// Inserts a new row and stores the generated key. The owner columns come from the parent,
		/// so this object cannot be saved on its own.
		/// </summary>
		private void Child_Insert()
		{
			// The parent must implement IOwner. If it does not,
			// InvalidOperationException("ParentNotFound") is thrown before any connection is
			// opened.
			var owner = Parent as IOwner;
			if (owner == null)
			{
				throw new InvalidOperationException("ParentNotFound");
			}
			using (var connectionManager = Database.GetConnectionManager())
			{
				using (var cmd = connectionManager.Connection.CreateCommand())
				{
					cmd.CommandType = CommandType.Text;
					// Two statements run in one batch. SCOPE_IDENTITY returns the identity created
					// by this INSERT in the same scope, and ExecuteScalar picks it up as the first
					// column of the result. The column order here must agree with the fetch
					// ordinals for the row to read back correctly.
					cmd.CommandText = @"
INSERT INTO [OrderDeliveryNoteAddress]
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
         [DispatchAddressEMailValue]
        )
VALUES
        (
         @OwnerId, -- OwnerId - bigint
         @OwnerType, -- OwnerType - int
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
         @PostAddressEMailValue, -- PostAddressEMailValue - varchar(75)
         @DispatchAddressAddressId, -- DispatchAddressAddressId - bigint
         @DispatchAddressCompanyName, -- DispatchAddressCompanyName - varchar(75)
         @DispatchAddressCompanyNameAffex, -- DispatchAddressCompanyNameAffex - varchar(75)
         @DispatchAddressLine1, -- DispatchAddressLine1 - varchar(255)
         @DispatchAddressLine2, -- DispatchAddressLine2 - varchar(255)
         @DispatchAddressLine3, -- DispatchAddressLine3 - varchar(255)
         @DispatchAddressPostCode, -- DispatchAddressPostCode - varchar(15)
         @DispatchAddressCity, -- DispatchAddressCity - varchar(75)
         @DispatchAddressCountryId, -- DispatchAddressCountryId - int
         @DispatchAddressDispatchTip, -- DispatchAddressDispatchTip - varchar(200)
         @DispatchAddressUstId, -- DispatchAddressUstId - varchar(20)
         @DispatchAddressGender, -- DispatchAddressGender - bit
         @DispatchAddressSalutation, -- DispatchAddressSalutation - varchar(20)
         @DispatchAddressAlternativSalutation, -- DispatchAddressAlternativSalutation - varchar(max)
         @DispatchAddressFirstName, -- DispatchAddressFirstName - varchar(75)
         @DispatchAddressLastName, -- DispatchAddressLastName - varchar(75)
         @DispatchAddressInitials, -- DispatchAddressInitials - varchar(20)
         @DispatchAddressLanguage, -- DispatchAddressLanguage - varchar(15)
         @DispatchAddressPhoneNumberValue, -- DispatchAddressPhoneNumberValue - varchar(75)
         @DispatchAddressFaxNumberValue, -- DispatchAddressFaxNumberValue - varchar(75)
         @DispatchAddressEMailValue  -- DispatchAddressEMailValue - varchar(75)
        );
SELECT SCOPE_IDENTITY();";
					// The bypass covers the assignment of OrderDeliveryNoteAddressId at the end,
					// which goes through SetProperty.
					using (BypassPropertyChecks)
					{

						// OwnerId and OwnerType are taken from the parent at save time, linking
						// this row to whatever owner is saving it.
						cmd.Parameters.Add("OwnerId", SqlType.BigInt).Value = owner.OwnerId;
						cmd.Parameters.Add("OwnerType", SqlType.Int).Value = owner.OwnerType;
						// An id of 0 or less is stored as NULL. For example, a new address with
						// AddressId 0 writes NULL, and AddressId 17 writes 17. On the next fetch a
						// NULL comes back as 0, so the value round-trips.
						cmd.Parameters.Add("PostAddressAddressId", SqlType.BigInt).Value = PostAddress.AddressId > 0 ? (object)PostAddress.AddressId : DBNull.Value;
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
						// Only the language parameters get an explicit size, 15, which matches the
						// varchar(15) columns noted in the SQL.
						cmd.Parameters.Add("PostAddressLanguage", SqlType.VarChar, 15).Value = PostAddress.Language;
						cmd.Parameters.Add("PostAddressPhoneNumberValue", SqlType.VarChar).Value = PostAddress.Phone;
						cmd.Parameters.Add("PostAddressFaxNumberValue", SqlType.VarChar).Value = PostAddress.Fax;
						cmd.Parameters.Add("PostAddressEMailValue", SqlType.VarChar).Value = PostAddress.Mail;
						
						// Same rule as the post address id: a non-positive id becomes NULL.
						cmd.Parameters.Add("DispatchAddressAddressId", SqlType.BigInt).Value = DispatchAddress.AddressId > 0 ? (object)DispatchAddress.AddressId : DBNull.Value;
						cmd.Parameters.Add("DispatchAddressCompanyName", SqlType.VarChar).Value = DispatchAddress.CompanyName;
						cmd.Parameters.Add("DispatchAddressCompanyNameAffex", SqlType.VarChar).Value = DispatchAddress.CompanyNameAffex;
						cmd.Parameters.Add("DispatchAddressLine1", SqlType.VarChar).Value = DispatchAddress.Line1;
						cmd.Parameters.Add("DispatchAddressLine2", SqlType.VarChar).Value = DispatchAddress.Line2;
						cmd.Parameters.Add("DispatchAddressLine3", SqlType.VarChar).Value = DispatchAddress.Line3;
						cmd.Parameters.Add("DispatchAddressPostCode", SqlType.VarChar).Value = DispatchAddress.PostCode;
						cmd.Parameters.Add("DispatchAddressCity", SqlType.VarChar).Value = DispatchAddress.City;
						cmd.Parameters.Add("DispatchAddressCountryId", SqlType.Int).Value = DispatchAddress.CountryId;
						cmd.Parameters.Add("DispatchAddressDispatchTip", SqlType.VarChar).Value = DispatchAddress.DispatchTip;
						// The DispatchAddressUstId column is filled from the SalesTax property,
						// the same pairing the fetch uses at ordinal 32.
						cmd.Parameters.Add("DispatchAddressUstId", SqlType.VarChar).Value = DispatchAddress.SalesTax;
						cmd.Parameters.Add("DispatchAddressGender", SqlType.Bit).Value = DispatchAddress.Gender;
						cmd.Parameters.Add("DispatchAddressSalutation", SqlType.VarChar).Value = DispatchAddress.Salutation;
						cmd.Parameters.Add("DispatchAddressAlternativSalutation", SqlType.VarChar).Value = DispatchAddress.AlternativeSalutation;
						cmd.Parameters.Add("DispatchAddressFirstName", SqlType.VarChar).Value = DispatchAddress.FirstName;
						cmd.Parameters.Add("DispatchAddressLastName", SqlType.VarChar).Value = DispatchAddress.LastName;
						cmd.Parameters.Add("DispatchAddressInitials", SqlType.VarChar).Value = DispatchAddress.Initial;
						cmd.Parameters.Add("DispatchAddressLanguage", SqlType.VarChar, 15).Value = DispatchAddress.Language;
						cmd.Parameters.Add("DispatchAddressPhoneNumberValue", SqlType.VarChar).Value = DispatchAddress.Phone;
						cmd.Parameters.Add("DispatchAddressFaxNumberValue", SqlType.VarChar).Value = DispatchAddress.Fax;
						cmd.Parameters.Add("DispatchAddressEMailValue", SqlType.VarChar).Value = DispatchAddress.Mail;

						// The new id is read back after the insert, and a later update is keyed
						// on that value.
						OrderDeliveryNoteAddressId = Convert.ToInt64(cmd.ExecuteScalar());
					}
				}
			}
		}
		
		/// <summary>
		/// Rewrites every column of the row identified by OrderDeliveryNoteAddressId, including the
		/// owner columns, and is reached once the object is no longer new after a fetch or insert.
		/// </summary>
		private void Child_Update()
		{
			// Same parent requirement as Child_Insert: a parent without IOwner fails before any
			// connection is opened.
			var owner = Parent as IOwner;
			if (owner == null)
			{
				throw new InvalidOperationException("ParentNotFound");
			}
			using (var connectionManager = Database.GetConnectionManager())
			{
				using (var cmd = connectionManager.Connection.CreateCommand())
				{
					cmd.CommandType = CommandType.Text;
					// A full overwrite, not a partial one. Every post and dispatch field is
					// written back whether or not it changed, so both addresses must be completely
					// loaded before saving.
					cmd.CommandText = @"
UPDATE 
    [OrderDeliveryNoteAddress]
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
    [DispatchAddressEMailValue] = @DispatchAddressEMailValue
WHERE
    [OrderDeliveryNoteAddressId] = @OrderDeliveryNoteAddressId";
					using (BypassPropertyChecks)
					{
						// This key comes from the fetch (ordinal 0) or is read back by insert. It
						// is never changed by update.
						cmd.Parameters.Add("OrderDeliveryNoteAddressId", SqlType.BigInt).Value = OrderDeliveryNoteAddressId;
						// Owner columns are rewritten from the current parent on each update, so
						// the row always records the parent that last saved it.
						cmd.Parameters.Add("OwnerId", SqlType.BigInt).Value = owner.OwnerId;
						cmd.Parameters.Add("OwnerType", SqlType.Int).Value = owner.OwnerType;
						cmd.Parameters.Add("PostAddressAddressId", SqlType.BigInt).Value = PostAddress.AddressId > 0 ? (object)PostAddress.AddressId : DBNull.Value;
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
						// The parameter is named PostAddressLanguageId here to match the
						// @PostAddressLanguageId placeholder in this UPDATE, while the INSERT uses
						// @PostAddressLanguage. Each name must match its own command text.
						cmd.Parameters.Add("PostAddressLanguageId", SqlType.VarChar, 15).Value = PostAddress.Language;
						cmd.Parameters.Add("PostAddressPhoneNumberValue", SqlType.VarChar).Value = PostAddress.Phone;
						cmd.Parameters.Add("PostAddressFaxNumberValue", SqlType.VarChar).Value = PostAddress.Fax;
						cmd.Parameters.Add("PostAddressEMailValue", SqlType.VarChar).Value = PostAddress.Mail;

						// A non-positive dispatch address id is written as NULL, the same as in
						// the insert.
						cmd.Parameters.Add("DispatchAddressAddressId", SqlType.BigInt).Value = DispatchAddress.AddressId > 0 ? (object)DispatchAddress.AddressId : DBNull.Value;
						cmd.Parameters.Add("DispatchAddressCompanyName", SqlType.VarChar).Value = DispatchAddress.CompanyName;
						cmd.Parameters.Add("DispatchAddressCompanyNameAffex", SqlType.VarChar).Value = DispatchAddress.CompanyNameAffex;
						cmd.Parameters.Add("DispatchAddressLine1", SqlType.VarChar).Value = DispatchAddress.Line1;
						cmd.Parameters.Add("DispatchAddressLine2", SqlType.VarChar).Value = DispatchAddress.Line2;
						cmd.Parameters.Add("DispatchAddressLine3", SqlType.VarChar).Value = DispatchAddress.Line3;
						cmd.Parameters.Add("DispatchAddressPostCode", SqlType.VarChar).Value = DispatchAddress.PostCode;
						cmd.Parameters.Add("DispatchAddressCity", SqlType.VarChar).Value = DispatchAddress.City;
						cmd.Parameters.Add("DispatchAddressCountryId", SqlType.Int).Value = DispatchAddress.CountryId;
						cmd.Parameters.Add("DispatchAddressDispatchTip", SqlType.VarChar).Value = DispatchAddress.DispatchTip;
						cmd.Parameters.Add("DispatchAddressUstId", SqlType.VarChar).Value = DispatchAddress.SalesTax;
						cmd.Parameters.Add("DispatchAddressGender", SqlType.Bit).Value = DispatchAddress.Gender;
						cmd.Parameters.Add("DispatchAddressSalutation", SqlType.VarChar).Value = DispatchAddress.Salutation;
						cmd.Parameters.Add("DispatchAddressAlternativSalutation", SqlType.VarChar).Value = DispatchAddress.AlternativeSalutation;
						cmd.Parameters.Add("DispatchAddressFirstName", SqlType.VarChar).Value = DispatchAddress.FirstName;
						cmd.Parameters.Add("DispatchAddressLastName", SqlType.VarChar).Value = DispatchAddress.LastName;
						cmd.Parameters.Add("DispatchAddressInitials", SqlType.VarChar).Value = DispatchAddress.Initial;
						// The name matches the @DispatchAddressLanguageId placeholder in this
						// UPDATE's SET list.
						cmd.Parameters.Add("DispatchAddressLanguageId", SqlType.VarChar, 15).Value = DispatchAddress.Language;
						cmd.Parameters.Add("DispatchAddressPhoneNumberValue", SqlType.VarChar).Value = DispatchAddress.Phone;
						cmd.Parameters.Add("DispatchAddressFaxNumberValue", SqlType.VarChar).Value = DispatchAddress.Fax;
						cmd.Parameters.Add("DispatchAddressEMailValue", SqlType.VarChar).Value = DispatchAddress.Mail;

						// The affected-row count is not used; the method returns once the
						// statement completes.
						cmd.ExecuteNonQuery();
					}
				}
			}
		}
		
		/// <summary>
		/// FetchChild hands the reader to Child_Fetch, which reads one row from it. Callers that
		/// load several children from one reader get one row consumed per call.
		/// </summary>
		public static OrderDeliveryNoteAddress FetchObject(SafeDataReader dr)
		{
			return DataPortal.FetchChild<OrderDeliveryNoteAddress>(dr);
		}
		
		/// <summary>
		/// CreateChild runs Child_Create, leaving a new child with id 0 whose addresses are made
		/// lazily on first access; saving it takes the Child_Insert path.
		/// </summary>
		public static OrderDeliveryNoteAddress Create()
		{
			return DataPortal.CreateChild<OrderDeliveryNoteAddress>();
		}

		#endregion
	}
}
