/*
 * Represents one storage location, with its name, its default and active flags and a child
 * dispatch address, as a CSLA editable object that is loaded and saved through the data portal.
 * GetById fetches the location row and its address in one command that returns two result sets.
 * CreateNew builds a new object locally with a fresh address. DataPortal_Insert and
 * DataPortal_Update write the location row and let SQL enforce two rules: an inactive location is
 * not the default, and making a location the default clears that flag on every other location.
 * They then save the address on the same connection, passing this object as its owner.
 */
using System;
using System.Text;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.DialogModels.StockManagment
{
    /// <summary>
    /// Serializable so the data portal can move the object. IOwnerReference supplies an owner id
    /// and type, and this instance is what StockAddress.Update receives as its owner.
    /// </summary>
    [Serializable]
    public class StockManagementDialogObjectStorageLocation : BusinessBase<StockManagementDialogObjectStorageLocation>, Interfaces.IOwnerReference
    {
        #region properties
        /// <summary>
        /// These are CSLA managed properties. GetProperty and SetProperty go through rule checking
        /// and change tracking, while the LoadProperty and ReadProperty calls in the data access
        /// methods bypass it.
        /// </summary>
        internal static readonly PropertyInfo<int> StorageLocationIdProperty = RegisterProperty(p => p.StorageLocationId);
        public int StorageLocationId
        {
            get { return GetProperty(StorageLocationIdProperty); }
            set { SetProperty(StorageLocationIdProperty, value); }
        }

        internal static readonly PropertyInfo<string> NameProperty = RegisterProperty(p => p.Name);
        public string Name
        {
            get { return GetProperty(NameProperty); }
            set { SetProperty(NameProperty, value); }
        }

        internal static readonly PropertyInfo<bool> IsDefaultProperty = RegisterProperty(p => p.IsDefault);
        public bool IsDefault
        {
            get { return GetProperty(IsDefaultProperty); }
            set { SetProperty(IsDefaultProperty, value); }
        }

        internal static readonly PropertyInfo<bool> IsActivProperty = RegisterProperty(p => p.IsActiv);
        public bool IsActiv
        {
            get { return GetProperty(IsActivProperty); }
            set { SetProperty(IsActivProperty, value); }
        }

        /// <summary>
        /// Registered as a child relationship, so CSLA counts the address toward this object's
        /// dirty and valid state.
        /// </summary>
        private static readonly PropertyInfo<Address> StockAddressProperty = RegisterProperty(p => p.StockAddress, RelationshipTypes.Child);
        public Address StockAddress
        {
            get
            {
                // The address is created on first access if neither a fetch nor a create has
                // loaded it.
                if (!FieldManager.FieldExists(StockAddressProperty))
                    LoadProperty(StockAddressProperty, Address.CreateNewObjectForOtherThings(AddressType.DispatchAddress, true));
                return GetProperty(StockAddressProperty);
            }
        }
        #endregion

        /// <summary>
        /// Name must be 5 to 80 characters long, which matches the NVarChar 80 parameters used on
        /// insert and update.
        /// </summary>
        protected override void AddBusinessRules()
        {
            BusinessRules.AddRule(new POMinLength(NameProperty, 5));
            BusinessRules.AddRule(new POMaxLength(NameProperty, 80));
        }

        protected void DataPortal_Fetch(GetByIdCriteria criteria)
        {
            using (var ctm = Database.GetConnectionManager())
            {
                using (var cmd = ctm.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    // Returns two result sets: the location row, then the address that
                    // _Address_GetByOwner finds for this owner id with reference type 20. That is
                    // the same value OwnerReferenceType reports.
                    cmd.CommandText = @"
SELECT 
	[StorageLocation].[StorageLocationId] ,
	[StorageLocation].[Name] ,
	[StorageLocation].[IsDefault] ,
	[StorageLocation].[IsActiv]
FROM 
	[StorageLocation] 
WHERE 
	[StorageLocation].[StorageLocationId] = @storageLocationId

EXEC [_Address_GetByOwner] 
    @OwnerId = @storageLocationId, -- bigint
    @PrimaryReferenceTypeId = 20, -- int
    @Filter = 0 -- int";

                    cmd.Parameters.Add("storageLocationId", SqlType.BigInt).Value = criteria.PrimaryId;

                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        // The reader moves to the first row of each result set before it is read;
                        // the first set fills the simple properties and the second fills the
                        // address.
                        dr.Read();
                        FetchObject(dr);

                        dr.NextResult();
                        dr.Read();
                        LoadProperty(StockAddressProperty, Address.FetchItem(dr));
                    }
                }
            }
        }
        /// <summary>
        /// Column ordinals follow the SELECT list: id, name, IsDefault, IsActiv.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            LoadProperty(StorageLocationIdProperty, dr.GetInt32(0));
            LoadProperty(NameProperty, dr.GetString(1));
            LoadProperty(IsDefaultProperty, dr.GetBoolean(2));
            LoadProperty(IsActivProperty, dr.GetBoolean(3));
        }

        /// <summary>
        /// RunLocal makes the data portal run creation on the calling side. The new object gets a
        /// fresh dispatch address before the base create runs.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            LoadProperty(StockAddressProperty, Address.CreateNewObject(AddressType.DispatchAddress, true));
            base.DataPortal_Create();
        }

        protected override void DataPortal_Insert()
        {
            using (var ctm = Database.GetConnectionManager())
            {
                using (var cmd = ctm.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    // The SQL sets IsDefault to 0 when IsActiv is 0. It inserts the row with
                    // IsBase 1 and the current timestamp and returns the new identity through the
                    // output parameter. If the row is the default, it clears IsDefault on every
                    // other location. The value forced in SQL is not read back, so the object's
                    // IsDefault keeps the value that was sent.
                    cmd.CommandText = @"
IF @IsActiv = 0
BEGIN
	-- nicht Aktiv heißt auch nicht default
	SET @IsDefault = 0;
END

INSERT INTO [StorageLocation]
           ([Name]
           ,[UpdateTime]
           ,[IsActiv]
           ,[IsBase]
           ,[IsDefault])
     VALUES
           (@Name
           ,CURRENT_TIMESTAMP
           ,@IsActiv
           ,1
           ,@IsDefault)

SET @StorageLocationId = SCOPE_IDENTITY();


IF @IsDefault = 1
BEGIN
	-- alle anderen lager als nicht default markieren
	UPDATE [StorageLocation] SET [IsDefault] = 0 WHERE [StorageLocation].[StorageLocationId] != @StorageLocationId
END";

                    cmd.Parameters.Add("Name", SqlType.NVarChar, 80).Value = ReadProperty(NameProperty);
                    cmd.Parameters.Add("IsActiv", SqlType.Bit).Value = ReadProperty(IsActivProperty);
                    cmd.Parameters.Add("IsDefault", SqlType.Bit).Value = ReadProperty(IsDefaultProperty);
                    cmd.Parameters.Add("StorageLocationId", SqlType.BigInt).Direction = System.Data.ParameterDirection.Output;

                    cmd.ExecuteNonQuery();

                    // The new id is stored before the address is saved, so OwnerId reports the
                    // inserted row when StockAddress.Update receives this object.
                    StorageLocationId = Convert.ToInt32(cmd.Parameters["StorageLocationId"].Value);
                }
                // The address is written on the same connection, after the location row exists.
                StockAddress.Update(ctm.Connection, this);
            }
        }
        protected override void DataPortal_Update()
        {
            using (var ctm = Database.GetConnectionManager())
            {
                using (var cmd = ctm.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    // A request to deactivate is reversed in SQL when any Stock row at this
                    // location has a nonzero QuantityTotalAmount; IsDefault then stays as sent.
                    // Without such stock, deactivating also clears IsDefault. Example: IsActiv 0
                    // and IsDefault 1 with a stock of 3 saves the location as active and default
                    // and clears the default on all others; with no stock it saves the location as
                    // inactive and not default. Flags changed in SQL are not copied back to the
                    // object.
                    cmd.CommandText = @"
IF @IsActiv = 0
BEGIN
	-- IsActiv darf nur entfernt werden, wenn kein anderer in der Zwischenzeit einen Lagerplatz mit Menge belegt hat, deshalb hier nochmal die abfrage
	IF EXISTS(SELECT * FROM [Stock] WHERE [Stock].[StorageLocationId] = @StorageLocationId AND [Stock].[QuantityTotalAmount] != 0)
	BEGIN
		SET @IsActiv = 1;
	END
	ELSE
	BEGIN
	    -- nicht Aktiv heißt auch nicht default
	    SET @IsDefault = 0;
	END
END

UPDATE [StorageLocation]
SET
	[Name] = @Name,
	[IsActiv] = @IsActiv,
	[IsDefault] = @IsDefault
WHERE
	[StorageLocation].[StorageLocationId] = @StorageLocationId
	
IF @IsDefault = 1
BEGIN
	-- alle anderen lager als nicht default markieren
	UPDATE [StorageLocation] SET [IsDefault] = 0 WHERE [StorageLocation].[StorageLocationId] != @StorageLocationId
END";

                    cmd.Parameters.Add("storageLocationId", SqlType.BigInt).Value = ReadProperty(StorageLocationIdProperty);
                    cmd.Parameters.Add("Name", SqlType.NVarChar, 80).Value = ReadProperty(NameProperty);
                    cmd.Parameters.Add("IsActiv", SqlType.Bit).Value = ReadProperty(IsActivProperty);
                    cmd.Parameters.Add("IsDefault", SqlType.Bit).Value = ReadProperty(IsDefaultProperty);

                    cmd.ExecuteNonQuery();
                }
                StockAddress.Update(ctm.Connection, this);
            }
        }

        #region methods
        /// <summary>
        /// Loads one location through the data portal, which runs DataPortal_Fetch with the id
        /// wrapped in GetByIdCriteria.
        /// </summary>
        public static StockManagementDialogObjectStorageLocation GetById(int storageLocationId)
        {
            return DataPortal.Fetch<StockManagementDialogObjectStorageLocation>(new GetByIdCriteria(storageLocationId));
        }

        /// <summary>
        /// Creates an unsaved location through DataPortal_Create, so it starts with a new dispatch
        /// address.
        /// </summary>
        public static StockManagementDialogObjectStorageLocation CreateNew()
        {
            return DataPortal.Create<StockManagementDialogObjectStorageLocation>();
        }
        #endregion

        #region IOwnerReference
        /// <summary>
        /// The reference type reported to the address; it equals the 20 passed to
        /// _Address_GetByOwner when the location is fetched.
        /// </summary>
        public int OwnerReferenceType
        {
            get { return 20; }
        }

        /// <summary>
        /// Widens the int id to long; the value is 0 until an insert or a fetch sets it.
        /// </summary>
        public long OwnerId
        {
            get { return StorageLocationId; }
        }
        #endregion
    }
}
