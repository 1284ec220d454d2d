/*
 * Holds one address record and keeps it in step with the RootAddress table, using the CSLA
 * property, rule and data portal machinery. New objects get a negative placeholder id and a
 * default country from the settings. The owning customer or supplier then calls the child insert,
 * update or delete methods on its own open connection, while GetById and Fetch read rows back. A
 * row version kept in _timestamp links the steps: fetch, insert and update store it, and update
 * and delete must send it back. So an object must be fetched or inserted before it can be updated
 * or deleted.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using NotZeroRule = Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule.NotZeroRule;
using Beldelin.PromotionalOffice.Common;
using System.Linq.Expressions;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
	/// <summary>
	/// Adress of a Customer or Supplier. Form a ComercialAdress Set there could be more then 1 Addresse.
	/// </summary>
	[Serializable]
	public class RootAddress : DisposableBusinessBase<RootAddress>
	{

		#region SessionCode
		/// <summary>
		/// Decremented in each create method to give the object a negative placeholder id until the
		/// insert stores the real database identity.
		/// </summary>
		private int _lastNewId;
		/// <summary>
		/// Row version of the stored row. Update and delete put it in their WHERE clause, so a row
		/// changed or removed elsewhere matches nothing and leads to a DBConcurrencyException.
		/// </summary>
		private byte[] _timestamp;
		#region Business Methods

		#region RootAddressId

		/// <summary>
		/// Negative while the object is new, then replaced by the identity value that DoInsert
		/// reads back.
		/// </summary>
		private static readonly PropertyInfo<Int64> RootAddressIdProperty = RegisterProperty<Int64>(p => p.RootAddressId);
		public Int64 RootAddressId
		{
			get { return GetProperty(RootAddressIdProperty); }
			set { SetProperty(RootAddressIdProperty, value); }
		}

		#endregion

		#region Name

		/// <summary>
		/// Stored in the CompanyName column; the rule limits it to 75 characters, the same size as
		/// its parameter.
		/// </summary>
		private static readonly PropertyInfo<string> NameProperty = RegisterProperty<string>(p => p.Name);
		public string Name
		{
			get { return GetProperty(NameProperty); }
			set { SetProperty(NameProperty, value); }
		}

		#endregion

		#region NameAffex

		/// <summary>
		/// Stored in the CompanyNameAffex column, limited to 75 characters.
		/// </summary>
		private static readonly PropertyInfo<string> NameAffexProperty = RegisterProperty<string>(p => p.NameAffex);
		public string NameAffex
		{
			get { return GetProperty(NameAffexProperty); }
			set { SetProperty(NameAffexProperty, value); }
		}

		#endregion
		#region Line1

		private static readonly PropertyInfo<string> Line1Property = RegisterProperty<string>(p => p.Line1);
		public string Line1
		{
			get { return GetProperty(Line1Property); }
			set { SetProperty(Line1Property, value); }
		}

		#endregion

		#region Line2

		private static readonly PropertyInfo<string> Line2Property = RegisterProperty<string>(p => p.Line2);
		public string Line2
		{
			get { return GetProperty(Line2Property); }
			set { SetProperty(Line2Property, value); }
		}

		#endregion

		#region Line3

		private static readonly PropertyInfo<string> Line3Property = RegisterProperty<string>(p => p.Line3);
		public string Line3
		{
			get { return GetProperty(Line3Property); }
			set { SetProperty(Line3Property, value); }
		}

		#endregion

		#region PostCode

		private static readonly PropertyInfo<string> PostCodeProperty = RegisterProperty<string>(p => p.PostCode);
		public string PostCode
		{
			get { return GetProperty(PostCodeProperty); }
			set { SetProperty(PostCodeProperty, value); }
		}

		#endregion

		#region City

		private static readonly PropertyInfo<string> CityProperty = RegisterProperty<string>(p => p.City);
		public string City
		{
			get { return GetProperty(CityProperty); }
			set { SetProperty(CityProperty, value); }
		}

		#endregion

		#region Country

		private static readonly PropertyInfo<string> CountryProperty = RegisterProperty<string>(p => p.Country);
		public string Country
		{
			get { return GetProperty(CountryProperty); }
			set { SetProperty(CountryProperty, value); }
		}

		#endregion

		#region CountryId

		/// <summary>
		/// Filled from the DefaultValues/DefaultCountry setting on create; the NotZero rule rejects
		/// 0 with the "PleaseSelect" message.
		/// </summary>
		private static readonly PropertyInfo<int> CountryIdProperty = RegisterProperty<int>(p => p.CountryId);
		public int CountryId
		{
			get { return GetProperty(CountryIdProperty); }
			set { SetProperty(CountryIdProperty, value); }
		}

		#endregion

		#region ContactPersonId

		/// <summary>
		/// When null, GetContactPerson falls back to the main contact person of this address.
		/// </summary>
		private static readonly PropertyInfo<Int64?> ContactPersonIdProperty = RegisterProperty<Int64?>(p => p.ContactPersonId);
		public Int64? ContactPersonId
		{
			get { return GetProperty(ContactPersonIdProperty); }
			set { SetProperty(ContactPersonIdProperty, value); }
		}

		#endregion

		#region AddressType

		/// <summary>
		/// Written to the database as the enum member name and read back with Enum.Parse, so
		/// renaming a member breaks the reading of rows saved under the old name.
		/// </summary>
		private static readonly PropertyInfo<AddressType> AddressTypeProperty = RegisterProperty<AddressType>(p => p.AddressType);
		public AddressType AddressType
		{
			get { return GetProperty(AddressTypeProperty); }
			set { SetProperty(AddressTypeProperty, value); }
		}
		#endregion
		
		#region IsMain

		/// <summary>
		/// Written by the INSERT but not by the UPDATE statement, so a later change to it is not
		/// saved by DoUpdate; the same holds for AddressType.
		/// </summary>
		private static readonly PropertyInfo<bool> IsMainProperty = RegisterProperty<bool>(p => p.IsMain);
		public bool IsMain
		{
			get { return GetProperty(IsMainProperty); }
			set { SetProperty(IsMainProperty, value); }
		}

		#endregion
		#region SalesTax

		private static readonly PropertyInfo<string> SalesTaxProperty = RegisterProperty<string>(p => p.SalesTax);
		public string SalesTax
		{
			get { return GetProperty(SalesTaxProperty); }
			set { SetProperty(SalesTaxProperty, value); }
		}

		#endregion

		#region DispatchTip

		private static readonly PropertyInfo<string> DispatchTipProperty = RegisterProperty<string>(p => p.DispatchTip);
		public string DispatchTip
		{
			get { return GetProperty(DispatchTipProperty); }
			set { SetProperty(DispatchTipProperty, value); }
		}

		#endregion

		#region Description

		private static readonly PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description);
		public string Description
		{
			get { return GetProperty(DescriptionProperty); }
			set { SetProperty(DescriptionProperty, value); }
		}

		#endregion

		#region UpdateTime

		/// <summary>
		/// The database sets UpdateTime to CURRENT_TIMESTAMP on insert and update, but only a fetch
		/// copies that value into the object.
		/// </summary>
		private static readonly PropertyInfo<SmartDate> UpdateTimeProperty = RegisterProperty<SmartDate>(p => p.UpdateTime);
		public SmartDate UpdateTime
		{
			get { return GetProperty(UpdateTimeProperty); }
			set { SetProperty(UpdateTimeProperty, value); }
		}

		#endregion

		#region AlternatePaymentDebitorSalesTax

		private static readonly PropertyInfo<string> AlternatePaymentDebitorSalesTaxProperty = RegisterProperty<string>(p => p.AlternatePaymentDebitorSalesTax);
		public string AlternatePaymentDebitorSalesTax
		{
			get { return GetProperty(AlternatePaymentDebitorSalesTaxProperty); }
			set { SetProperty(AlternatePaymentDebitorSalesTaxProperty, value); }
		}

		#endregion
		#endregion

		#region Validation Rules

		/// <summary>
		/// Each length limit matches the VarChar size of the matching parameter in DoInsert and
		/// DoUpdate, so a value that passes the rules fits its column. The country rule has
		/// priority 0, so CSLA runs it before rules with a higher priority.
		/// </summary>
		protected override void AddBusinessRules()
		{
			BusinessRules.AddRule(new NotZeroRule(CountryIdProperty, "PleaseSelect") { Priority = 0 });
			BusinessRules.AddRule(new POMaxLength(DescriptionProperty, 50));
			BusinessRules.AddRule(new POMaxLength(NameProperty, 75));
			BusinessRules.AddRule(new POMaxLength(NameAffexProperty, 75));
			BusinessRules.AddRule(new POMaxLength(Line1Property, 255));
			BusinessRules.AddRule(new POMaxLength(Line2Property, 255));
			BusinessRules.AddRule(new POMaxLength(Line3Property, 255));
			BusinessRules.AddRule(new POMaxLength(PostCodeProperty, 15));
			BusinessRules.AddRule(new POMaxLength(CityProperty, 75));
			BusinessRules.AddRule(new POMaxLength(DispatchTipProperty, 200));
			BusinessRules.AddRule(new POMaxLength(SalesTaxProperty, 20));
			BusinessRules.AddRule(new POMaxLength(AlternatePaymentDebitorSalesTaxProperty, 20));

		}

		#endregion

		#region Factory Methods

		/// <summary>
		/// A null settings argument is passed through, and Child_Create then loads the settings
		/// object itself.
		/// </summary>
		public static RootAddress Create(AddressType addressType, bool isMain, POSettings settings = null)
		{
			return DataPortal.CreateChild<RootAddress>(addressType, isMain, settings);
		}
		/// <summary>
		/// Creates an address of type OtherAddress that is not the main one.
		/// </summary>
		public static RootAddress Create()
		{
			return DataPortal.CreateChild<RootAddress>();
		}

		[RunLocal]
		protected override void Child_Create()
		{
			// Sets the default values without running the rules on each assignment.
			using (BypassPropertyChecks)
			{
				RootAddressId = System.Threading.Interlocked.Decrement(ref _lastNewId);
				POSettings settings = POSettings.GetSettingObject();
				CountryId = settings.GetSettingInt("DefaultValues", "DefaultCountry");
				AddressType = AddressType.OtherAddress;
				IsMain = false;
			}
			// CSLA's base child create then checks the rules against the defaults set above.
			base.Child_Create();
		}

		[RunLocal]
		protected void Child_Create(AddressType addressType, bool isMain, POSettings settings)
		{
			using (BypassPropertyChecks)
			{
				RootAddressId = System.Threading.Interlocked.Decrement(ref _lastNewId);
				// Lets callers reuse a settings object they already hold instead of loading it
				// again.
				if (settings == null) settings = POSettings.GetSettingObject();
				CountryId = settings.GetSettingInt("DefaultValues", "DefaultCountry");
				AddressType = addressType;
				IsMain = isMain;
			}
			base.Child_Create();
		}
		#endregion

		#endregion

		#region SqlMethods
		#region insert
		
		/// <summary>
		/// Customer and Supplier overloads differ in argument order; the data portal picks one by
		/// the argument types. The owner's id decides which of the two owner columns is filled.
		/// </summary>
		protected void Child_Insert(Devart.Data.SqlServer.SqlConnection cn, Customer customer)
		{
			DoInsert(cn, customer.CustomerId, null);
		}
		protected void Child_Insert(Supplier supplier, Devart.Data.SqlServer.SqlConnection cn)
		{
			DoInsert(cn, null, supplier.SupplierId);
		}

		/// <summary>
		/// One batch inserts the row, takes its identity with SCOPE_IDENTITY (this scope only) and
		/// reads the new row version. Both come back through output parameters.
		/// </summary>
		private void DoInsert(Devart.Data.SqlServer.SqlConnection cn, Int64? customerId, Int64? supplierId)
		{
			using (BypassPropertyChecks)
			{
				using (var cmd = cn.CreateCommand())
				{
					cmd.CommandType = System.Data.CommandType.Text;
					cmd.CommandText =
@"
INSERT INTO [RootAddress]
           ([CustomerId]
           ,[SupplierId]
           ,[Description]
           ,[CompanyName]
           ,[CompanyNameAffex]
           ,[Line1]
           ,[Line2]
           ,[Line3]
           ,[PostCode]
           ,[City]
           ,[DispatchTip]
           ,[SalesTax]
           ,[IsMain]
           ,[AddressType]
           ,[CountryId]
           ,[AlternatePaymentDebitorSalesTax]
           ,[ContactPersonId]
           ,[UpdateTime])
     VALUES
           (@CustomerId
           ,@SupplierId
           ,@Description
           ,@CompanyName
           ,@CompanyNameAffex
           ,@Line1
           ,@Line2
           ,@Line3
           ,@PostCode
           ,@City
           ,@DispatchTip
           ,@SalesTax
           ,@IsMain
           ,@AddressType
           ,@CountryId
           ,@AlternatePaymentDebitorSalesTax
           ,@ContactPersonId
           ,CURRENT_TIMESTAMP)

SET @RootAddressId = SCOPE_IDENTITY();
SELECT @NewTimestamp = [RootAddress].[TIMESTAMP] FROM [RootAddress] WHERE [RootAddress].[RootAddressId] = @RootAddressId";
					// ADO.NET sends SQL NULL only for DBNull.Value, so a null owner id is mapped
					// to it; the other owner column is always the null one.
					cmd.Parameters.Add("CustomerId", Devart.Data.SqlServer.SqlType.BigInt).Value = (customerId == null) ? (object)DBNull.Value : customerId;
					cmd.Parameters.Add("SupplierId", Devart.Data.SqlServer.SqlType.BigInt).Value = (supplierId == null) ? (object)DBNull.Value : supplierId;
					cmd.Parameters.Add("Description", Devart.Data.SqlServer.SqlType.VarChar, 50).Value = Description;
					cmd.Parameters.Add("CompanyName", Devart.Data.SqlServer.SqlType.VarChar, 75).Value = Name;
					cmd.Parameters.Add("CompanyNameAffex", Devart.Data.SqlServer.SqlType.VarChar, 75).Value = NameAffex;
					cmd.Parameters.Add("Line1", Devart.Data.SqlServer.SqlType.VarChar, 255).Value = Line1;
					cmd.Parameters.Add("Line2", Devart.Data.SqlServer.SqlType.VarChar, 255).Value = Line2;
					cmd.Parameters.Add("Line3", Devart.Data.SqlServer.SqlType.VarChar, 255).Value = Line3;
					cmd.Parameters.Add("PostCode", Devart.Data.SqlServer.SqlType.VarChar, 15).Value = PostCode;
					cmd.Parameters.Add("City", Devart.Data.SqlServer.SqlType.VarChar, 75).Value = City;
					cmd.Parameters.Add("DispatchTip", Devart.Data.SqlServer.SqlType.VarChar, 200).Value = DispatchTip;
					cmd.Parameters.Add("SalesTax", Devart.Data.SqlServer.SqlType.VarChar, 20).Value = SalesTax;
					cmd.Parameters.Add("IsMain", Devart.Data.SqlServer.SqlType.Bit).Value = IsMain;
					// Example: AddressType.OtherAddress is stored as the text "OtherAddress".
					cmd.Parameters.Add("AddressType", Devart.Data.SqlServer.SqlType.VarChar, 50).Value = AddressType.ToString();
					cmd.Parameters.Add("CountryId", Devart.Data.SqlServer.SqlType.Int).Value = CountryId;
					cmd.Parameters.Add("AlternatePaymentDebitorSalesTax", Devart.Data.SqlServer.SqlType.VarChar, 20).Value = AlternatePaymentDebitorSalesTax;
					cmd.Parameters.Add("ContactPersonId", Devart.Data.SqlServer.SqlType.BigInt).Value = ContactPersonId;
					cmd.Parameters.Add("RootAddressId", Devart.Data.SqlServer.SqlType.BigInt).Direction =
						System.Data.ParameterDirection.Output;
					cmd.Parameters.Add("NewTimestamp", Devart.Data.SqlServer.SqlType.Timestamp).Direction =
						System.Data.ParameterDirection.Output;
					cmd.ExecuteNonQuery();
					// Replaces the negative placeholder so that later updates and deletes find the
					// row.
					RootAddressId = (Int64)cmd.Parameters["RootAddressId"].Value;
					// Must be stored here, or the first update after an insert would send no
					// matching row version and fail.
					_timestamp = (byte[])cmd.Parameters["NewTimestamp"].Value;
				}
			}
		}
		#endregion
		#region update
		/// <summary>
		/// Both owners share DoUpdate. The owner columns are not updated, so an address stays with
		/// the owner it was inserted for.
		/// </summary>
		[RunLocal]
		protected void Child_Update(Devart.Data.SqlServer.SqlConnection cn, Customer customer)
		{
			DoUpdate(cn);
		}
		[RunLocal]
		protected void Child_Update(Supplier supplier, Devart.Data.SqlServer.SqlConnection cn)
		{
			DoUpdate(cn);
		}
		/// <summary>
		/// ExecuteNonQuery counts only the rows the UPDATE changed, not the trailing SELECT, so 0
		/// means the id or row version matched nothing.
		/// </summary>
		private void DoUpdate(Devart.Data.SqlServer.SqlConnection cn)
		{
			using (BypassPropertyChecks)
			{
				using (var cmd = cn.CreateCommand())
				{
					cmd.CommandType = System.Data.CommandType.Text;
					cmd.CommandText =
@"
UPDATE [RootAddress]
   SET [Description] = @Description
      ,[CompanyName] = @CompanyName
      ,[CompanyNameAffex] = @CompanyNameAffex
      ,[Line1] = @Line1
      ,[Line2] = @Line2
      ,[Line3] = @Line3
      ,[PostCode] = @PostCode
      ,[City] = @City
      ,[DispatchTip] = @DispatchTip
      ,[SalesTax] = @SalesTax
      ,[CountryId] = @CountryId
      ,[AlternatePaymentDebitorSalesTax] = @AlternatePaymentDebitorSalesTax
      ,[ContactPersonId] = @ContactPersonId
      ,[UpdateTime] = CURRENT_TIMESTAMP
 WHERE 
	[RootAddress].[TIMESTAMP] = @TimeStamp AND
	[RootAddress].[RootAddressId] = @RootAddressId

SELECT @NewTimestamp = [RootAddress].[TIMESTAMP] FROM [RootAddress] WHERE [RootAddress].[RootAddressId] = @RootAddressId";
					
					cmd.Parameters.Add("RootAddressId", Devart.Data.SqlServer.SqlType.BigInt).Value = RootAddressId;
					// The version loaded or saved last; the row is updated only if it still
					// carries this exact value.
					cmd.Parameters.Add("TimeStamp", Devart.Data.SqlServer.SqlType.Timestamp).Value = _timestamp;
					cmd.Parameters.Add("Description", Devart.Data.SqlServer.SqlType.VarChar, 50).Value = Description;
					cmd.Parameters.Add("CompanyName", Devart.Data.SqlServer.SqlType.VarChar, 75).Value = Name;
					cmd.Parameters.Add("CompanyNameAffex", Devart.Data.SqlServer.SqlType.VarChar, 75).Value = NameAffex;
					cmd.Parameters.Add("Line1", Devart.Data.SqlServer.SqlType.VarChar, 255).Value = Line1;
					cmd.Parameters.Add("Line2", Devart.Data.SqlServer.SqlType.VarChar, 255).Value = Line2;
					cmd.Parameters.Add("Line3", Devart.Data.SqlServer.SqlType.VarChar, 255).Value = Line3;
					cmd.Parameters.Add("PostCode", Devart.Data.SqlServer.SqlType.VarChar, 15).Value = PostCode;
					cmd.Parameters.Add("City", Devart.Data.SqlServer.SqlType.VarChar, 75).Value = City;
					cmd.Parameters.Add("DispatchTip", Devart.Data.SqlServer.SqlType.VarChar, 200).Value = DispatchTip;
					cmd.Parameters.Add("SalesTax", Devart.Data.SqlServer.SqlType.VarChar, 20).Value = SalesTax;
					cmd.Parameters.Add("CountryId", Devart.Data.SqlServer.SqlType.Int).Value = CountryId;
					cmd.Parameters.Add("AlternatePaymentDebitorSalesTax", Devart.Data.SqlServer.SqlType.VarChar, 20).Value = AlternatePaymentDebitorSalesTax;
					cmd.Parameters.Add("ContactPersonId", Devart.Data.SqlServer.SqlType.BigInt).Value = ContactPersonId;
					cmd.Parameters.Add("NewTimestamp", Devart.Data.SqlServer.SqlType.Timestamp).Direction =
						System.Data.ParameterDirection.Output;
					// Nothing was changed, so the object keeps its old row version and a retry
					// needs a fresh fetch.
					if (cmd.ExecuteNonQuery() == 0)
						throw new System.Data.DBConcurrencyException("The address was changed by another user since it was loaded.");
					// Takes the version produced by this update so that the next save in the same
					// session compares against it.
					_timestamp = (byte[])cmd.Parameters["NewTimestamp"].Value;
				}
			}
		}
		#endregion
		#region select

		/// <summary>
		/// The parent's reader must already be on a row and give the columns in the same order as
		/// the SELECT in DataPortal_Fetch, because FetchObject reads by position.
		/// </summary>
		[RunLocal]
		protected void Child_Fetch(SafeDataReader dr)
		{
			FetchObject(dr);
		}

		/// <summary>
		/// Root fetch by primary key on a connection from Database.GetConnectionManager. If no row
		/// matches, the object keeps its default values.
		/// </summary>
		protected void DataPortal_Fetch(GetByIdCriteria criteria)
		{
			using (var cm = Database.GetConnectionManager())
			{
				using (var cmd = cm.CreateCommand())
				{
					cmd.CommandType = System.Data.CommandType.Text;
					cmd.CommandText = @"
	SELECT
		[RootAddress].[RootAddressId] ,
		[RootAddress].[CustomerId] ,
		[RootAddress].[SupplierId] ,
		[RootAddress].[Description] ,
		[RootAddress].[CompanyName] ,
		[RootAddress].[CompanyNameAffex] ,
		[RootAddress].[Line1] ,
		[RootAddress].[Line2] ,
		[RootAddress].[Line3] ,
		[RootAddress].[PostCode] ,
		[RootAddress].[City] ,
		[RootAddress].[DispatchTip] ,
		[RootAddress].[SalesTax] ,
		[RootAddress].[IsMain] ,
		[RootAddress].[AddressType] ,
		[RootAddress].[CountryId] ,
		[RootAddress].[AlternatePaymentDebitorSalesTax] ,
		[RootAddress].[ContactPersonId] ,
		[RootAddress].[UpdateTime] ,
		[RootAddress].[TIMESTAMP] 
	FROM
		[RootAddress]
	WHERE 
		[RootAddress].[RootAddressId] = @RootAddressId";
					cmd.Parameters.Add("@RootAddressId", Devart.Data.SqlServer.SqlType.BigInt).Value = criteria.PrimaryId;
					using (var dr = new SafeDataReader(cmd.ExecuteReader()))
					{
						while (dr.Read())
						{
							FetchObject(dr);
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads by column position: 0 is the id, 1 and 2 (CustomerId, SupplierId) are skipped, and
		/// 19 is the row version. Adding or moving a column in the SELECT shifts every later index.
		/// </summary>
		private void FetchObject(SafeDataReader dr)
		{
			using (BypassPropertyChecks)
			{
				RootAddressId = dr.GetInt64(0);
				// CustomerId
				// SupplierId
				Description = dr.GetString(3);
				Name= dr.GetString(4);
				NameAffex = dr.GetString(5);
				Line1 = dr.GetString(6);
				Line2 = dr.GetString(7);
				Line3 = dr.GetString(8);
				PostCode = dr.GetString(9);
				City = dr.GetString(10);
				DispatchTip = dr.GetString(11);
				SalesTax = dr.GetString(12);
				IsMain = dr.GetBoolean(13);
				// Enum.Parse throws when the stored text is not the name of an AddressType member.
				AddressType = (AddressType)Enum.Parse(typeof(AddressType), dr.GetString(14));
				CountryId = dr.GetInt32(15);
				AlternatePaymentDebitorSalesTax = dr.GetString(16);
				ContactPersonId = (Int64?)dr.GetValue(17);
				UpdateTime = dr.GetSmartDate(18);
				// Read through the raw indexer as bytes; update and delete need this value.
				_timestamp = (byte[])dr[19];
			}
		}
		#endregion

		#region delete
		/// <summary>
		/// The owner argument only chooses the overload; both delete the same way.
		/// </summary>
		protected void Child_DeleteSelf(Devart.Data.SqlServer.SqlConnection cn, Customer customer)
		{
			DeleteSelf(cn);
		}
		protected void Child_DeleteSelf(Supplier supplier, Devart.Data.SqlServer.SqlConnection cn)
		{
			DeleteSelf(cn);
		}

		/// <summary>
		/// Deletes only when the row version still matches. Zero affected rows, from a changed or
		/// an already deleted row, raise DBConcurrencyException.
		/// </summary>
		private void DeleteSelf(Devart.Data.SqlServer.SqlConnection cn)
		{
			using (BypassPropertyChecks)
			{
				using (var cmd = cn.CreateCommand())
				{
					cmd.CommandType = System.Data.CommandType.Text;
					cmd.CommandText ="DELETE [RootAddress]\r\n WHERE \r\n\t[RootAddress].[TIMESTAMP] = @TimeStamp AND\r\n\t[RootAddress].[RootAddressId] = @RootAddressId";
					cmd.Parameters.Add("RootAddressId", Devart.Data.SqlServer.SqlType.BigInt).Value = RootAddressId;
					cmd.Parameters.Add("TimeStamp", Devart.Data.SqlServer.SqlType.Timestamp).Value = _timestamp;
					if (cmd.ExecuteNonQuery() == 0)
						throw new System.Data.DBConcurrencyException("The address was changed by another user since it was loaded.");
				}
			}
		}
		#endregion
		#endregion

		#region Other
		/// <summary>
		/// Copies the address content, IsMain and UpdateTime, but not RootAddressId, AddressType or
		/// the row version. The target keeps its own identity and state and becomes a copy only in
		/// content. Values are set without running the rules.
		/// </summary>
		public void SetContent(RootAddress address)
		{
			using (BypassPropertyChecks)
			{
				Name = address.Name;
				NameAffex = address.NameAffex;
				Line1 = address.Line1;
				Line2 = address.Line2;
				Line3 = address.Line3;
				PostCode = address.PostCode;
				City = address.City;
				CountryId = address.CountryId;
				DispatchTip = address.DispatchTip;
				SalesTax = address.SalesTax;
				Description = address.Description;
				AlternatePaymentDebitorSalesTax = address.AlternatePaymentDebitorSalesTax;
				ContactPersonId = address.ContactPersonId;
				IsMain = address.IsMain;
				UpdateTime = address.UpdateTime;
			}
		}

		/// <summary>
		/// The copy gets its own negative id and no row version, so it is saved as a new row.
		/// SetContent then overwrites the default country with the source's CountryId.
		/// </summary>
		public RootAddress CreateCopy()
		{
			RootAddress result = RootAddress.Create(AddressType, IsMain);
			result.SetContent(this);
			return result;
		}

		/// <summary>
		/// Unlike the create methods, it assigns CountryId through the normal setter, so the
		/// NotZero rule runs. An ArgumentException whose message is exactly "SettingNotFound" is
		/// ignored and leaves CountryId as it was; any other exception is rethrown.
		/// </summary>
		public void LoadDefaults()
		{
			try
			{
				POSettings settings = POSettings.GetSettingObject();
				CountryId = settings.GetSettingInt("DefaultValues", "DefaultCountry"); 
			}
			catch (ArgumentException argumentException)
			{
				if (!argumentException.Message.Equals("SettingNotFound")) { throw; }
			}

		}
		
		#endregion
		#region Static Methods
		/// <summary>
		/// Used by a parent that reads address rows itself; the data portal sends the reader to
		/// Child_Fetch.
		/// </summary>
		public static RootAddress Fetch(SafeDataReader dr)
		{
			return DataPortal.FetchChild<RootAddress>(dr);
		}

		#endregion
		#region Methods

		/// <summary>
		/// Each true flag copies one field from the source. Description, DispatchTip, SalesTax,
		/// IsMain and AddressType are never copied. The normal setters are used, so rules run for
		/// each copied value.
		/// </summary>
		public void CopyAddressFrom(RootAddressCopySelection copySelection, RootAddress addressBuilderItem)
		{
			if (copySelection.City)
			{
				City = addressBuilderItem.City;
			}
			if (copySelection.CompanyName)
			{
				Name = addressBuilderItem.Name;
			}
			if (copySelection.CompanyNameAffex)
			{
				NameAffex = addressBuilderItem.NameAffex;
			}
			if (copySelection.Country)
			{
				CountryId = addressBuilderItem.CountryId;

			}
			if (copySelection.PostCode)
			{
				PostCode = addressBuilderItem.PostCode;
			}
			if (copySelection.AddressLine1)
			{
				Line1 = addressBuilderItem.Line1;
			}
			if (copySelection.AddressLine2)
			{
				Line2 = addressBuilderItem.Line2;
			}
			if (copySelection.AddressLine3)
			{
				Line3 = addressBuilderItem.Line3;
			}
			if (copySelection.ContactPerson)
			{
				ContactPersonId = addressBuilderItem.ContactPersonId;
			}
		}

		/// <summary>
		/// Root fetch through DataPortal_Fetch. An id that matches no row still returns an object,
		/// with default values.
		/// </summary>
		public static RootAddress GetById(Int64 rootAddressId)
		{
			return DataPortal.Fetch<RootAddress>(new GetByIdCriteria(rootAddressId));
		}

		/// <summary>
		/// Only the three address lines, PostCode and City count. Example: an address with only
		/// Name and CountryId set is still empty.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return (string.IsNullOrEmpty(Line1) &&
						string.IsNullOrEmpty(Line2) &&
						string.IsNullOrEmpty(Line3) &&
						string.IsNullOrEmpty(PostCode) &&
						string.IsNullOrEmpty(City));
			}
		}

		/// <summary>
		/// An explicit ContactPersonId wins; otherwise the main contact person linked to this
		/// address's RootAddressId is looked up.
		/// </summary>
		public ContactPerson GetContactPerson()
		{
			if (ContactPersonId != null)
				return ContactPerson.GetContactPerson(ContactPersonId.Value);
			else
				return ContactPerson.GetMainContactPersonByAddressId(RootAddressId);
		}
	}
	#endregion
}
