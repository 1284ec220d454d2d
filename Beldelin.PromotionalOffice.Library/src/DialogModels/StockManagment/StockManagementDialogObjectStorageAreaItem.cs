/*
 * Represents one storage area of a storage location as an editable CSLA child object, loaded from
 * a data reader row and saved through insert or update SQL run on the owner's connection manager.
 * Fetched values are loaded with LoadProperty, which skips the setters, while user edits go
 * through the setters, where IsActiv cannot be cleared while stock remains. Insert creates the
 * StorageArea row and its link to the location in one batch and reads back the new identity.
 * Update rewrites the name, the active flag and the link notice. QuantityTotal has no setter and
 * is filled only by the fetch.
 */
using System;
using System.Text;
using Csla;
using System.Data;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;

namespace Beldelin.PromotionalOffice.Library.DialogModels.StockManagment
{
    [global::System.Serializable()]
    public class StockManagementDialogObjectStorageAreaItem : BusinessBase<StockManagementDialogObjectStorageAreaItem>
    {
        #region Static

        internal static readonly PropertyInfo<Int32> StorageAreaIdProperty = RegisterProperty<Int32>(p => p.StorageAreaId);
        internal static readonly PropertyInfo<String> NameProperty = RegisterProperty<String>(p => p.Name);
        /// <summary>
        /// Registered with a default of true, so a newly created area starts active.
        /// </summary>
        internal static readonly PropertyInfo<Boolean> IsActivProperty = RegisterProperty<Boolean>(p => p.IsActiv, "IsActiv", true);
        internal static readonly PropertyInfo<String> NoticeProperty = RegisterProperty<String>(p => p.Notice);
        internal static readonly PropertyInfo<Int64> QuantityTotalProperty = RegisterProperty<Int64>(p => p.QuantityTotal);
       #endregion 

        #region Property

        public Int32 StorageAreaId
        {
            get
            {
                return GetProperty(StorageAreaIdProperty);
            }
            set
            {
                SetProperty(StorageAreaIdProperty, value);
            }
        }
       
        public String Name
        {
            get
            {
                return GetProperty(NameProperty);
            }
            set
            {
                SetProperty(NameProperty, value);
            }
        }
        
        public Boolean IsActiv
        {
            get
            {
                return GetProperty(IsActivProperty);
            }
            set
            {
                // An area still holding stock cannot be deactivated: with QuantityTotal 12,
                // assigning false stores true instead, and only at 0 does false go through.
                if(!value && QuantityTotal != 0)
                {
                    value = true;
                }
                SetProperty(IsActivProperty, value);
            }
        }
        
        public String Notice
        {
            get
            {
                return GetProperty(NoticeProperty);
            }
            set
            {
                SetProperty(NoticeProperty, value);
            }
        }

        /// <summary>
        /// Read-only and set only in Child_Fetch, so an object from CreateNew keeps 0 here and can
        /// be deactivated freely.
        /// </summary>
        public Int64 QuantityTotal
        {
            get
            {
                return GetProperty(QuantityTotalProperty);
            }
        }
        #endregion 

        #region ValidateRule

        /// <summary>
        /// Name must pass POMinLength with 5 and POMaxLength with 80; the upper bound matches the
        /// VarChar 80 parameter used when saving.
        /// </summary>
        protected override void AddBusinessRules()
        {
            BusinessRules.AddRule(new POMinLength(NameProperty, 5));
            BusinessRules.AddRule(new POMaxLength(NameProperty, 80));
        }
        #endregion 

        #region Create Object

        /// <summary>
        /// Reads ordinals 1 to 5 of the current row and leaves ordinal 0 unread, so the query
        /// feeding this reader must keep that column order.
        /// </summary>
        protected void Child_Fetch(SafeDataReader dr)
        {
            LoadProperty(StorageAreaIdProperty, dr.GetInt32(1));
            LoadProperty(NameProperty, dr.GetString(2));
            LoadProperty(IsActivProperty, dr.GetBoolean(3));
            LoadProperty(NoticeProperty, dr.GetString(4));
            LoadProperty(QuantityTotalProperty, dr.GetInt64(5));
        }

        public static StockManagementDialogObjectStorageAreaItem GetObject(SafeDataReader dr)
        {
            return DataPortal.FetchChild<StockManagementDialogObjectStorageAreaItem>(dr);
        }

        [RunLocal]
        protected override void Child_Create()
        {
            base.Child_Create();
        }

        /// <summary>
        /// Runs as one batch. The StorageArea row is written with IsBase 1, a null BaseId and
        /// IsActiv 1 whatever the property holds. SCOPE_IDENTITY fills the output parameter, and
        /// that id keys the link row to storageLocationId.
        /// </summary>
        protected void Child_Insert(ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager, int storageLocationId)
        {
            using (Devart.Data.SqlServer.SqlCommand command = manager.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                command.CommandText = @"
INSERT INTO [StorageArea]
	([Name] ,[IsBase]   ,[BaseId]   ,[UpdateTime]		,[IsActiv])
VALUES
	(@Name  ,1          ,NULL       ,CURRENT_TIMESTAMP	,1)

SET @StorageAreaId = SCOPE_IDENTITY()

INSERT INTO [dbo].[LinkStorageAreaStorageLocation]
	([StorageLocationId]    ,[StorageAreaId]    ,[Notice])
VALUES
	(@StorageLocationId     ,@StorageAreaId     ,@Notice)";

                command.Parameters.Add("StorageLocationId", Devart.Data.SqlServer.SqlType.Int).Value = storageLocationId;
                command.Parameters.Add("Name", Devart.Data.SqlServer.SqlType.VarChar, 80).Value = ReadProperty(NameProperty);
                command.Parameters.Add("Notice", Devart.Data.SqlServer.SqlType.VarChar, 80).Value = ReadProperty(NoticeProperty);
                command.Parameters.Add("StorageAreaId", Devart.Data.SqlServer.SqlType.Int).Direction = ParameterDirection.Output;

                command.ExecuteNonQuery();

                // Copies the new identity back through the setter so a later Child_Update
                // addresses the inserted row.
                this.StorageAreaId = (int)command.Parameters["StorageAreaId"].Value;
            }
        }

        /// <summary>
        /// Both statements key on StorageAreaId. The notice changes only on the link row that pairs
        /// this area with storageLocationId, so a different location id leaves the notice untouched
        /// while the name and flag still change.
        /// </summary>
        protected void Child_Update(ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager, int storageLocationId)
        {
            using (Devart.Data.SqlServer.SqlCommand command = manager.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                command.CommandText = @"
UPDATE 
	[StorageArea]
SET
	 [Name] = @Name
	,[IsActiv] = @IsActiv
WHERE
		[StorageAreaId] = @StorageAreaId

UPDATE 
	[LinkStorageAreaStorageLocation]
SET
	[Notice] = @Notice
WHERE
		[StorageAreaId] = @StorageAreaId
	AND
		[StorageLocationId] = @StorageLocationId";

                command.Parameters.Add("StorageLocationId", Devart.Data.SqlServer.SqlType.Int).Value = storageLocationId;
                command.Parameters.Add("Name", Devart.Data.SqlServer.SqlType.VarChar, 80).Value = ReadProperty(NameProperty);
                command.Parameters.Add("Notice", Devart.Data.SqlServer.SqlType.VarChar, 80).Value = ReadProperty(NoticeProperty);
                command.Parameters.Add("IsActiv", Devart.Data.SqlServer.SqlType.Bit).Value = ReadProperty(IsActivProperty);
                command.Parameters.Add("StorageAreaId", Devart.Data.SqlServer.SqlType.Int).Value = ReadProperty(StorageAreaIdProperty);

                command.ExecuteNonQuery();
            }
        }
        #endregion 

        #region Create new Object

        /// <summary>
        /// Goes through the data portal, which runs the RunLocal Child_Create on the calling side
        /// and applies the registered defaults.
        /// </summary>
        public static StockManagementDialogObjectStorageAreaItem CreateNew()
        {
            return DataPortal.CreateChild<StockManagementDialogObjectStorageAreaItem>(); ;
        }

        #endregion 
    }
}
