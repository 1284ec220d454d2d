/*
 * Models a storage location as a CSLA business object: a name, default and active flags, a
 * dispatch address and a list of storage areas. A new object gets a temporary negative id from a
 * shared static counter. On insert, the database id is read back from an output parameter before
 * the children are saved. Loading uses one stored procedure whose result sets are read in a fixed
 * order: the location row, the address, then the storage areas. Saving writes the location first
 * and then the address and area list on the same connection. Nested and static helpers run
 * commands that look up the location's country, reserve areas and unblock areas.
 */
using System;
using System.Data;
using Csla;
using System.Collections.Concurrent;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Helpers;
using DvEnum = Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using System.Data.Common;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable]
    public class StorageLocation : Person<StorageLocation>, Interfaces.IOwnerReference
    {
        /// <summary>
        /// This counter is shared by all instances and only ever decreases. The first object
        /// created gets id -1, the next gets -2, and so on, so each unsaved object has a distinct
        /// id until it is inserted.
        /// </summary>
        private static int _lastNewId;
        private int storageLocationId;
        private Boolean isDefault;
        /// <summary>
        /// Read on fetch and sent back unchanged with every update call.
        /// </summary>
        private byte[] timestamp;
        private bool isActiv;
        private void CreateUniqueId()
        {
            _lastNewId--;
            this.storageLocationId = _lastNewId;
        }

     
        #region Properties
        [System.ComponentModel.DataObjectField(true, false)]
        public int StorageLocationId
        {
            get { return storageLocationId; }
        }
        public string Name
        {
            get { return name; }
            // Null is stored as an empty string, so name never holds null. MarkDirty is only
            // called when the value actually changes.
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }

                if (!this.name.Equals(value))
                {
                    this.name = value;
                    MarkDirty();
                }
            }
        }
        public Boolean IsDefault
        {
            get { return this.isDefault; }
            set
            {
                if (!this.isDefault.Equals(value))
                {
                    this.isDefault = value;
                    MarkDirty();
                }
            }
        }

        public bool IsActiv
        {
            get
            {
                return this.isActiv;
            }

            set {
                if (this.isActiv != value)
                {
                    this.isActiv = value;
                    MarkDirty();
                }
            }
        }

        public PersonManagement.Address Address
        {
            get { return this.address; }
        }

        public StorageAreaList StorageAreaList
        {
            get { return this.storageAreaList; }
        }

        /// <summary>
        /// The location is valid only if its own rules, its address and its storage area list are
        /// all valid.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                return base.IsValid && this.address.IsValid && this.storageAreaList.IsValid;
            }
        }
        /// <summary>
        /// Includes the children's state, so a change that affects only the address or the area
        /// list still marks the whole object as dirty. Update uses base.IsDirty when it needs the
        /// location's own fields alone.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                return base.IsDirty || this.address.IsDirty || this.storageAreaList.IsDirty;
            }
        }

        protected override object GetIdValue()
        {
            return this.storageLocationId;
        }
        #endregion

   
        public override DvEnum.PrimaryReferenceType PrimaryReferenceType
        {
            get { return PrimaryReferenceType.StorageLocation; }
        }

        private void AddCustomRules()
        {
        }
        private void AddCommonRules()
        {
        }

        protected override void AddBusinessRules()
        {
           AddCommonRules();
            AddCustomRules();
        }

        #region authorizations
        #endregion


        #region members
        string name = string.Empty;
        /// <summary>
        /// These defaults apply to new objects. FetchChildren replaces both the address and the
        /// area list when an object is loaded.
        /// </summary>
        PersonManagement.Address address = Address.CreateNewObject(null);
        StorageAreaList storageAreaList = StorageAreaList.NewStorageAreaList();
        #endregion

        /// <summary>
        /// Every object built with this constructor takes a temporary id, including fetched ones,
        /// where FetchObject then overwrites the id.
        /// </summary>
        private StorageLocation()
        {
            CreateUniqueId();
        }

        /// <summary>
        /// Sets the given id directly, without using up a value from the temporary id counter.
        /// </summary>
        protected StorageLocation(int StorageLocationId)
        {
            this.storageLocationId = StorageLocationId;
        }

        #region static creator methods
        /// <summary>
        /// Rules are checked before the address type is set to DispatchAddress. The object is then
        /// marked as a new child, so its parent controls when it is saved.
        /// </summary>
        internal static StorageLocation NewStorageLocationChild()
        {
            StorageLocation newObject = new StorageLocation();
            newObject.BusinessRules.CheckRules();
            newObject.address.AddressType = AddressType.DispatchAddress;
            newObject.MarkAsChild();
            newObject.MarkNew();
            return newObject;
        }

        /// <summary>
        /// The reader must already be positioned on the location row. Fetch then moves it through
        /// the following result sets.
        /// </summary>
        internal static StorageLocation GetStorageLocation(Csla.Data.SafeDataReader dr)
        {
            var retVal = new StorageLocation();
            retVal.MarkAsChild();
            retVal.Fetch(dr);
            return retVal;
        }

        /// <summary>
        /// Calls DataPortal_Fetch directly in the current process rather than going through
        /// DataPortal. The object is not marked as a child.
        /// </summary>
        internal static StorageLocation GetStorageLocationOnServer(int storageLocationId)
        {
            var newStorageLocation = new StorageLocation();
            var newCriteria = new Criteria(storageLocationId);
            newStorageLocation.DataPortal_Fetch(newCriteria);
            return newStorageLocation;
        }
        #endregion

        #region Criteria
        [Serializable()]
        private class Criteria
        {
            public readonly int StorageLocationId;
            public Criteria(int StorageLocationId)
            {
                this.StorageLocationId = StorageLocationId;
            }
        }
        #endregion

        #region datapotrals
        #region Delete

        /// <summary>
        /// The row is not removed: its IsBase flag is set to 0 instead. Id 1 is left untouched.
        /// </summary>
        private void ExecuteDelete(SqlConnection cn, Criteria criteria)
        {
            if (criteria.StorageLocationId == 1) return;

            using (var selectCmd = cn.CreateCommand())
            {
                selectCmd.CommandText = "UPDATE StorageLocation SET IsBase = 0 WHERE StorageLocationId = @StorageLocationId";
                selectCmd.CommandType = CommandType.Text;
                selectCmd.Parameters.AddWithValue(TableEnums.StorageLocationColumns.StorageLocationId.CreateParamString(), criteria.StorageLocationId);
                selectCmd.ExecuteNonQuery();
            }
        }



        internal void DeleteSelf(SqlConnection cn)
        {
            if (!IsDirty) return;

            // if we're new then don't delete.
            if (IsNew) return;

            // MarkNew follows the database call, so the object counts as not yet stored.
            ExecuteDelete(cn,new Criteria(storageLocationId));
            MarkNew();
        }

        /// <summary>
        /// Own fields are read and marked old, and rules are checked, before the reader moves on to
        /// the child result sets.
        /// </summary>
        private void Fetch(Csla.Data.SafeDataReader dr)
        {
            FetchObject(dr);
            MarkOld();
            BusinessRules.CheckRules();
            FetchChildren(dr);

        }

        private void FetchObject(Csla.Data.SafeDataReader dr)
        {
            storageLocationId = dr.GetInt32(TableEnums.StorageLocationColumns.StorageLocationId.ToString());
            name = dr.GetString(TableEnums.StorageLocationColumns.Name.ToString());
            isDefault = dr.GetBoolean(TableEnums.StorageLocationColumns.IsDefault.ToString());
            timestamp = (byte[])dr[TableEnums.StorageLocationColumns.TIMESTAMP.ToString()];
            isActiv = dr.GetBoolean(TableEnums.StorageLocationColumns.IsActiv.ToString());
        }

        /// <summary>
        /// Each NextResult call must match the order of result sets returned by
        /// CSLA_StorageLocation_GetDetailById: the address row comes first, then the storage areas,
        /// and finally one more result set is skipped.
        /// </summary>
        private void FetchChildren(Csla.Data.SafeDataReader dr)
        {
            dr.NextResult();
            dr.Read();
            address = Address.FetchItem(dr);

            dr.NextResult();
            storageAreaList = StorageAreaList.GetStorageAreaList(dr);

            dr.NextResult();

        }


        #endregion

        #region Fetch

        [Transactional(TransactionalTypes.TransactionScope)]
        private void DataPortal_Fetch(Criteria criteria)
        {
            using (var cm = Beldelin.PromotionalOffice.DataLayer.Database.GetConnectionManager())
            {
                ExecuteFetch(cm.Connection, criteria);
            }
        }

        private void ExecuteFetch(SqlConnection cn, Criteria criteria)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandText = "CSLA_StorageLocation_GetDetailById";
                cm.CommandType = CommandType.StoredProcedure;
                cm.Parameters.AddWithValue(TableEnums.CSLA_StorageLocation_GetDetailByIdParameter.StorageLocationId.CreateParamString(), criteria.StorageLocationId);

                using (var dr = new Csla.Data.SafeDataReader(cm.ExecuteReader()))
                {
                    // Moves the reader onto the first row, because FetchObject reads the columns
                    // straight away.
                    dr.Read();
                    Fetch(dr);
                }
            }
        }
        #endregion

        #region Update
        /// <summary>
        /// Insert does nothing for an unchanged object. The children are saved only after
        /// ExecuteInsert has stored the database id, so the parent passed to them carries that id
        /// rather than the temporary negative one.
        /// </summary>
        internal void Insert(SqlConnection cn)
        {

            if (!IsDirty) return;

            ExecuteInsert(cn);
            MarkOld();
            UpdateChildren(cn);
        }

        private void ExecuteInsert(SqlConnection cn)
        {
                    
            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandText = "CSLA_StorageLocation_Insert";
                cmd.CommandType = CommandType.StoredProcedure;
                AddInsertParameters(cmd);
               cmd.ExecuteNonQuery();
                // The stored procedure returns the new id through this output parameter, and that
                // value replaces the temporary id.
                storageLocationId = (int)cmd.Parameters[TableEnums.CSLA_StorageLocation_InsertParameter.NewStorageLocationId.CreateParamString()].Value;

            }
        }

        private void AddInsertParameters(SqlCommand cm)
        {
            cm.Parameters.AddWithValue(TableEnums.CSLA_StorageLocation_InsertParameter.storageLocationName.CreateParamString(), name);
            // The temporary negative id is only the initial value of the output parameter.
            cm.Parameters.AddWithValue(TableEnums.CSLA_StorageLocation_InsertParameter.NewStorageLocationId.CreateParamString(), storageLocationId);
            cm.Parameters[TableEnums.CSLA_StorageLocation_InsertParameter.NewStorageLocationId.CreateParamString()].Direction = ParameterDirection.Output;
        }

        /// <summary>
        /// Unlike Update, this path writes the location and its children without checking IsDirty
        /// first.
        /// </summary>
        protected override void DataPortal_Update()
        {
            using (var cm = Database.GetConnectionManager())
            {
                ExecuteUpdate(cm.Connection);
                UpdateChildren(cm.Connection);
            }
        }

        internal void Update(SqlConnection cn)
        {
            if (!IsDirty)
                return;

            // The location row is written only when its own fields changed. Changes that affect
            // only the children skip straight to UpdateChildren.
            if (base.IsDirty)
            {
                ExecuteUpdate(cn);
                MarkOld();
            }

            UpdateChildren(cn);
        }

        private void ExecuteUpdate(SqlConnection cn)
        {
            using (var cm = cn.CreateCommand())
            {
                cm.CommandText = "CSLA_StorageLocation_Update";
                cm.CommandType = CommandType.StoredProcedure;
                AddUpdateParameters(cm);
                cm.ExecuteNonQuery();
            }
        }

        private void AddUpdateParameters(SqlCommand cm)
        {
            cm.Parameters.AddWithValue(TableEnums.CSLA_StorageLocation_UpdateParameter.StorageLocationId.CreateParamString(), storageLocationId);
            cm.Parameters.AddWithValue(TableEnums.CSLA_StorageLocation_UpdateParameter.Timestamp.CreateParamString(), timestamp);
            cm.Parameters.AddWithValue(TableEnums.CSLA_StorageLocation_UpdateParameter.Name.CreateParamString(), name);
            cm.Parameters.AddWithValue(TableEnums.CSLA_StorageLocation_UpdateParameter.IsDefault.CreateParamString(), this.address.AddressId);
            cm.Parameters.AddWithValue(TableEnums.CSLA_StorageLocation_UpdateParameter.IsActiv.CreateParamString(), isActiv);
        }

        /// <summary>
        /// A new address is inserted and an existing one is updated, then the storage area list
        /// saves its own changes. Both receive this object as their parent.
        /// </summary>
        private void UpdateChildren(SqlConnection cn)
        {
            if (address.IsNew)
            {
                this.address.Insert(cn, this);
            }
            else
            {
                this.address.Update(cn, this);
            }

            storageAreaList.Update(cn, this);
        }
        #endregion
        #endregion

        #region static methods

        /// <summary>
        /// Goes through DataPortal, which calls DataPortal_Fetch with the matching Criteria.
        /// </summary>
        public static StorageLocation GetStorageLocation(int storageLocationId)
        {
            return DataPortal.Fetch<StorageLocation>(new Criteria(storageLocationId));
        }

        public int OwnerReferenceType
        {
            get { return ((int)DvEnum.PrimaryReferenceType.StorageLocation); }
        }

        /// <summary>
        /// Widens the int id to long.
        /// </summary>
        public override long OwnerId
        {
            get { return storageLocationId; }
        }
        #endregion

        #region static methods for StockReservation

        #region static methods for GetAreaOrCreateAutoArea

        /// <summary>
        /// Checks if the article is alresdy in the storage location.
        /// If it's not there, then an auto area will created with no storage capacity.
        /// </summary>
        /// <param name="storageLocationId">The storage location id.</param>
        /// <param name="linkArticleColorSizeId">The linker article color size id.</param>
        /// <param name="handleLacs">The stockmanagments log id. This is the id on witch the changes are recognise later on</param>
        /// <returns>If the artialce isn't in the storage location, then 
        /// a new automatic storage area will created and the id of this area returns.
        /// Otherwise the method returns the id of the area of the storage location, where the artilce id stored.</returns>
        public static int CreateAndReserveAreaForArticle(int storageLocationId, long linkArticleColorSizeId, long handleLacs)
        {
            // The arguments are passed in a different order from this method's parameters: the
            // article id, then handleLacs, then the storage location id.
            return GetAreaOrCreateAutoAreaCommand.Execute(linkArticleColorSizeId, handleLacs, storageLocationId);
        }
        #endregion

        public static void ToUnblockStorageAreas()
        {
            DataPortal.Execute(new ToUnblockStorageAreasCommand());
        }

        public static int GetStorageLocationCountry(int storageLocationId)
        {
            return GetStorageLocationCountryCommand.GetCountry(storageLocationId);
        }

        #endregion

        #region GetStorageLocationCountryCommand
        [Serializable]
        internal class GetStorageLocationCountryCommand : CommandBase<GetStorageLocationCountryCommand>
        {
            private readonly int storageLocationId;
            private int countryId;

            private GetStorageLocationCountryCommand(int storageLocationId)
            {
                this.storageLocationId = storageLocationId;
            }

            public int StorageLocationId1
            {
                get { return storageLocationId; }
            }

            /// <summary>
            /// Runs the command through DataPortal and returns the country id that the command
            /// filled in.
            /// </summary>
            public static int GetCountry(int storageLocationId)
            {
                var command = new GetStorageLocationCountryCommand(storageLocationId);
                return DataPortal.Execute(command).CountryId;
            }

            protected override void DataPortal_Execute()
            {
                using (var cm = Database.GetConnectionManager())
                {
                    using (var cmd = cm.CreateCommand())
                    {
                        cmd.CommandText = "CSLA_StorageLocation_GetCountryId";
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@StorageLocationId", storageLocationId);
                        var countryParameter = cmd.Parameters.Add("@CountryId", SqlType.Int);
                        countryParameter.Direction = ParameterDirection.Output;
                        cmd.ExecuteNonQuery();
                        // The country id arrives through an output parameter. If the procedure
                        // leaves it as DBNull, this cast throws.
                        countryId = (int)countryParameter.Value;
                    }
                }
            }

            protected int CountryId
            {
                get { return countryId; }
            }
        }
        #endregion

    }
}
