/*
 * Defines two CSLA business types that SQL Server backs through Devart commands: a list of Address
 * items, and a Catalog entry with display text, a type id, an update time and a row timestamp.
 * AddressList loads items from the _Address_GetByOwner stored procedure, either through the data
 * portal or from a reader the caller already holds. It writes back only when a parent calls Update
 * with an open connection, and it deletes removed items before saving the rest. Catalog loads from
 * a parent's reader or through the data portal. On insert and update it reads the new id and
 * timestamp back from output parameters, so later writes carry current values.
 */
using Csla;
using Csla.Core;
using Csla.Data;
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Interfaces;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
	/// <summary>
	/// Holds Address children; persistence runs through Update with a connection supplied by the
	/// caller.
	/// </summary>
	[Serializable]
	public class AddressList : DisposableBusinessListBase<AddressList, Address>, Module.IAddressList
	{
        /// <summary>
        /// Hook used by AddNew on a binding list: it creates a fresh Address, adds it and returns
        /// it so the caller can edit it in place.
        /// </summary>
        protected override object AddNewCore()
        {
            var item = Address.CreateNewObject();
            Add(item);
            return item;
        }

        internal static AddressList NewAddressList()
        {
            return NewAddressList(false);
        }

        /// <summary>
        /// asChild marks the list as a child, so it is saved through its parent rather than on its
        /// own; the parameterless overload passes false.
        /// </summary>
        internal static AddressList NewAddressList(bool asChild)
        {
            var returnValue = new AddressList();

            if (asChild)
                returnValue.MarkAsChild();

            return returnValue;
        }

        /// <summary>
        /// Every row left in the reader becomes one Address.
        /// </summary>
        internal static AddressList GetAddressList(SafeDataReader dr)
		{
			return new AddressList( dr );
		}

        #region Constructors and Destructors.

		private AddressList()
		{
		}

		private AddressList( SafeDataReader dr )
		{
			Fetch( dr );
		}

		#endregion

		#region Nca

		/// <summary>
		/// Runs _Address_GetByOwner with the owner id, the owner's reference type cast to int and a
		/// fixed Filter value of 2, then loads every returned row.
		/// </summary>
		protected void DataPortal_Fetch( GetByOwnerCriteria criteria )
		{
            using (var cm = Database.GetConnectionManager())
			{
                using (var command = cm.CreateCommand())
				{
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.CommandText = "_Address_GetByOwner";
                    command.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums._Address_GetByOwnerParameter.OwnerId), criteria.TargetId);
                    command.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums._Address_GetByOwnerParameter.PrimaryReferenceTypeId), (int)criteria.MyType);
                    command.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums._Address_GetByOwnerParameter.Filter), 2);


					using (SafeDataReader dr = new SafeDataReader( command.ExecuteReader() ))
					{
						Fetch( dr );
					}
				}
			}
		}

		private void Fetch( SafeDataReader dr )
		{
			// List-changed events are off while loading, so bound controls are not notified once
			// per row; they are switched back on after the last row.
			RaiseListChangedEvents = false;
			while ( dr.Read() )
			{
				Add( Address.FetchItem( dr ) );
			}
			RaiseListChangedEvents = true;
		}

		/// <summary>
		/// Removed items are deleted first, and the deleted list is then cleared so a second Update
		/// does not delete them again. Each remaining item is inserted if new or updated otherwise,
		/// and parent is passed to each.
		/// </summary>
		internal void Update(Devart.Data.SqlServer.SqlConnection cn, IOwnerReference parent)
		{
			RaiseListChangedEvents = false;

			foreach ( Address item in DeletedList )
				item.DeleteSelf( cn );

			DeletedList.Clear();

			foreach (Address item in this)
			{
				if (item.IsNew)
					item.Insert(cn, parent);
				else
					item.Update(cn, parent);
			}

			RaiseListChangedEvents = true;
		}
		#endregion

	    /// <summary>
	    /// Returns the same instance without touching the database; saving happens only through
	    /// Update.
	    /// </summary>
	    public AddressList Save()
	    {
	        return this;
	    }

	    /// <summary>
	    /// Returns the first address whose type and IsMain flag both match. With isMain true and no
	    /// match, the message begins with "Main" before "AdressType"; with false, the prefix is
	    /// empty. An empty list always throws.
	    /// </summary>
	    public Address GetAddress(AddressType addressType, bool isMain)
	    {
	        foreach (var adr in this)
	        {
	            if ((adr.AddressType == addressType) && ((adr.IsMain == isMain) ))
	                return adr;
	        }

	        var message = string.Format("{0}AdressType {1} not found", isMain ? "Main" : "", addressType);
	        throw new DataNotFoundException(message);

	    }

	    /// <summary>
	    /// Builds a new non-child list that holds the same Address instances matching the type, so
	    /// edits made through the result change this list's items; with no match the result is
	    /// empty.
	    /// </summary>
	    public AddressList GetAddressList(AddressType addressType)
	    {
	        var returnValue = NewAddressList();

	        foreach (var adr in this)
	        {
	            if (adr.AddressType == addressType)
	                returnValue.Add(adr);
	        }
	        return returnValue;
	    }

	    /// <summary>
	    /// Rethrows the inner business exception, so callers see the original error and not the
	    /// data portal wrapper.
	    /// </summary>
	    public static AddressList GetByOwner(PromotionalOffice.Common.PrimaryReferenceType type, long targetId)
		{
            try
            {
                return DataPortal.Fetch<AddressList>(new GetByOwnerCriteria(targetId, type));
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
		}

        /// <summary>
        /// Creates one new Address from each of the customer's addresses; the Supplier overload
        /// works the same way.
        /// </summary>
        public static AddressList CreateAddressList(Customer customer)
        {
            var returnValue = NewAddressList();
            foreach (var adr in customer.AllAddresses)
            {
                returnValue.Add(Address.CreateNewObject(adr, null));
            } 
            return returnValue;
        }

        public static AddressList CreateAddressList(Supplier supplier)
        {
            var returnValue = NewAddressList();
            foreach (var adr in supplier.AllAddresses)
            {
                returnValue.Add(Address.CreateNewObject(adr, null));
            }
            return returnValue;
        }

    }

	/// <summary>
	/// Id and timestamp are plain fields, not registered properties, so only fetch, insert and
	/// update change them.
	/// </summary>
	[Serializable]
    public class Catalog : DisposableBusinessBase<Catalog>
	{
		#region Business Methods

		private static readonly PropertyInfo<bool> HasDuplicatesProperty = RegisterProperty<bool>(p => p.HasDuplicates);
		/// <summary>
		/// LoadProperty stores the flag without marking the object dirty. The rule check that
		/// follows sets off the Dependency rule from AddCustomRules, so Show's rules,
		/// NoDuplicatesRule among them, run again. The getter is private, and the nested rule reads
		/// it.
		/// </summary>
		internal bool HasDuplicates
		{
			private get
			{
				return GetProperty(HasDuplicatesProperty);
			}
			set
			{
				LoadProperty(HasDuplicatesProperty, value);
				BusinessRules.CheckRules(HasDuplicatesProperty);
			}
		}

		private static readonly PropertyInfo<string> ShowProperty = RegisterProperty<string>(p => p.Show);
		public string Show
		{
			get
			{
				return GetProperty( ShowProperty );
			}
			set
			{
				SetProperty( ShowProperty, value );
			}
		}

		private static readonly PropertyInfo<SmartDate> UpdateTimeInternalProperty = RegisterProperty<SmartDate>(p => p.UpdateTimeInternal);
		public SmartDate UpdateTimeInternal
		{
			get
			{
				return GetProperty( UpdateTimeInternalProperty );
			}
			set
			{
				SetProperty( UpdateTimeInternalProperty, value );
			}
		}

        private static readonly PropertyInfo<int> PrimaryReferenceTypeIdProperty = RegisterProperty<int>(p => p.PrimaryReferenceTypeId);
        public int PrimaryReferenceTypeId
        {
            get
            {
                return GetProperty(PrimaryReferenceTypeIdProperty);
            }
            set
            {
                SetProperty(PrimaryReferenceTypeIdProperty, value);
            }
        }

		private long _id;
		private byte[] _timestamp;

        [System.ComponentModel.DataObjectField(true, true)]
		public long Id
		{
			get
			{
				return _id;
			}
		}

        /// <summary>
        /// Date part of the stored SmartDate; an empty SmartDate gives its min or max date,
        /// depending on EmptyIsMin.
        /// </summary>
        public DateTime UpdateTime
	    {
	        get
	        {
                return UpdateTimeInternal.Date;
	        }
	    }

        /// <summary>
        /// The setter parses the text into a new SmartDate, which replaces the stored value through
        /// SetProperty.
        /// </summary>
        public string UpdateTimeString
        {
            get
            {
                return UpdateTimeInternal.Text;
            }
            set
            {
                UpdateTimeInternal=  new SmartDate(value);
            }
        }

        /// <summary>
        /// The Dependency rule reruns Show's rules whenever the rules for HasDuplicates are
        /// checked.
        /// </summary>
        private void AddCustomRules()
        {
            BusinessRules.AddRule(new NoDuplicatesRule(ShowProperty));
            BusinessRules.AddRule(new Csla.Rules.CommonRules.Dependency(HasDuplicatesProperty, ShowProperty));
        }

        private void AddCommonRules()
        {
            // Show must be filled in and be no longer than 80 characters.
            BusinessRules.AddRule(new Csla.Rules.CommonRules.Required(ShowProperty));
            BusinessRules.AddRule(new Library.BusinessRules.CommonRule.POMaxLength(ShowProperty, 80));
        }

        protected override void AddBusinessRules()
        {
            AddCommonRules();
            AddCustomRules();
        }


		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// Creates a new Catalog
		/// </summary>
		private Catalog() { }

        /// <summary>
        /// Going through the data portal runs DataPortal_Create, which checks the rules. The object
        /// is then marked as a child, so its parent saves it.
        /// </summary>
        public static Catalog NewCatalog()
        {
            var returnValue = DataPortal.Create<Catalog>();
            returnValue.MarkAsChild();
            return returnValue;
        }

        /// <summary>
        /// Builds the object directly, without the data portal, and checks the rules at once, so a
        /// blank Show already counts as broken.
        /// </summary>
        internal static Catalog NewCatalogChild()
        {
            var returnValue = new Catalog();
            returnValue.BusinessRules.CheckRules();
            returnValue.MarkAsChild();
            return returnValue;
        }

        /// <summary>
        /// Reads the reader's current row, so the caller must already have called Read.
        /// </summary>
        internal static Catalog GetCatalog(SafeDataReader dr)
        {
            var returnValue = new Catalog();
            returnValue.MarkAsChild();
            returnValue.Fetch(dr);
            return returnValue;
        }

		#endregion

		#region Nca
        [RunLocal]
        protected override void DataPortal_Create()
        {
            BusinessRules.CheckRules();
        }


        [Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Insert()
		{
			using (var cm = Database.GetConnectionManager())
			{
				ExecuteInsert( cm.Connection );
			}
		}
        
        /// <summary>
        /// Skips the write when nothing has changed.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
			using (var cm = Database.GetConnectionManager())
			{
				if ( IsDirty )
				    ExecuteUpdate(cm.Connection);
			}
		}

        [Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_DeleteSelf()
		{
            DataPortal_Delete(new Criteria(_id));
		}

        [Transactional(TransactionalTypes.TransactionScope)]
        private void DataPortal_Delete(Criteria criteria)
		{
			using (var cm = Database.GetConnectionManager())
			{
				ExecuteDelete( cm.Connection, criteria);
			}
		}

		/// <summary>
		/// Sends the id together with the last timestamp read or written for this object.
		/// </summary>
		private void ExecuteDelete(Devart.Data.SqlServer.SqlConnection cn, Criteria criteria)
		{
            using (var command = cn.CreateCommand())
			{
                SQLCatalog.Delete.PrepareSqlCommand(command);
                command.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CatalogColumns.CatalogId), criteria.Id);
                command.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CatalogColumns.TIMESTAMP), _timestamp);
				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// MarkOld flags the object as existing and clean, so a later save goes to Update and not
		/// Insert; rules run last, so a loaded row that breaks them shows as invalid.
		/// </summary>
		private void Fetch( SafeDataReader dr )
		{
            FetchObject(dr);
			MarkAsChild();
			MarkOld();

			BusinessRules.CheckRules();
		}
        
		/// <summary>
		/// BypassPropertyChecks lets the setters store values without rule checks or dirty marking.
		/// The current EmptyIsMin setting is passed on to the loaded date. The timestamp column is
		/// cast straight to byte[].
		/// </summary>
		private void FetchObject(SafeDataReader dr)
        {
            using(BypassPropertyChecks)
            {
                _id = dr.GetInt64( TableEnums.CatalogColumns.CatalogId.ToString() );
                Show = dr.GetString( TableEnums.CatalogColumns.Show.ToString() );
                UpdateTimeInternal = dr.GetSmartDate( TableEnums.CatalogColumns.UpdateTime.ToString(),UpdateTimeInternal.EmptyIsMin );
                PrimaryReferenceTypeId = dr.GetInt32(TableEnums.CatalogColumns.PrimaryReferenceTypeId.ToString());
                _timestamp = (byte[]) dr[TableEnums.CatalogColumns.TIMESTAMP.ToString()];
            }
		}

		/// <summary>
		/// Used when a parent owns the connection; a clean object is skipped, and a successful
		/// insert marks it old.
		/// </summary>
		internal void Insert( Devart.Data.SqlServer.SqlConnection cn )
		{
			if ( !IsDirty )
				return;

			ExecuteInsert(cn);
			MarkOld();
		}

		/// <summary>
		/// After the procedure runs, the generated id and the new timestamp are read back from
		/// output parameters.
		/// </summary>
		private void ExecuteInsert(Devart.Data.SqlServer.SqlConnection cn)
		{
            using (var command = cn.CreateCommand())
			{
                SQLCatalog.CreateNew.PrepareSqlCommand(command);
                AddInsertParameters(command);
				command.ExecuteNonQuery();
                _id = (long)command.Parameters[Helpers.SQLParams.CreateParamString(TableEnums.CSLA_Catalog_CreateNewParameter.CatalogId)].Value;
                _timestamp = (byte[])command.Parameters[Helpers.SQLParams.CreateParamString(TableEnums.CSLA_Catalog_CreateNewParameter.Timestamp)].Value;
			}
		}

		/// <summary>
		/// The id and timestamp parameters are created with the current field values and then
		/// switched to output. The timestamp's SQL type is set explicitly to Timestamp for the
		/// returned value.
		/// </summary>
		private void AddInsertParameters(Devart.Data.SqlServer.SqlCommand cm)
		{
            cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_Catalog_CreateNewParameter.Show), Show);
            cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_Catalog_CreateNewParameter.PrimaryReferenceTypeId), PrimaryReferenceTypeId);
            cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_Catalog_CreateNewParameter.CatalogId), _id).Direction = System.Data.ParameterDirection.Output;
            cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_Catalog_CreateNewParameter.Timestamp), _timestamp).Direction = System.Data.ParameterDirection.Output;
            cm.Parameters[Helpers.SQLParams.CreateParamString(TableEnums.CSLA_Catalog_CreateNewParameter.Timestamp)].SqlType = Devart.Data.SqlServer.SqlType.Timestamp;
		}

		/// <summary>
		/// Used when a parent owns the connection; a clean object does nothing.
		/// </summary>
		internal void Update(Devart.Data.SqlServer.SqlConnection cn)
		{
			if ( !IsDirty )
				return;

			if (IsDirty)
			{
				ExecuteUpdate(cn);
				MarkOld();
			}
		}

		/// <summary>
		/// The procedure returns the row's id and timestamp again through NewCatalogId and
		/// NewTimestamp, and these replace the fields.
		/// </summary>
		private void ExecuteUpdate(Devart.Data.SqlServer.SqlConnection cn)
		{
            using (var command = cn.CreateCommand())
			{
                SQLCatalog.Update.PrepareSqlCommand(command);
                AddUpdateParameters(command);
				command.ExecuteNonQuery();
                _id = (long)command.Parameters[Helpers.SQLParams.CreateParamString(TableEnums.CSLA_Catalog_UpdateParameter.NewCatalogId)].Value;
                _timestamp = (byte[])command.Parameters[Helpers.SQLParams.CreateParamString(TableEnums.CSLA_Catalog_UpdateParameter.NewTimestamp)].Value;
			}
		}

		/// <summary>
		/// The current id and timestamp go in as inputs; NewCatalogId and NewTimestamp are outputs
		/// seeded with the same values.
		/// </summary>
		private void AddUpdateParameters(Devart.Data.SqlServer.SqlCommand cm)
		{
            cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_Catalog_UpdateParameter.CatalogId), _id);
            cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_Catalog_UpdateParameter.Timestamp), _timestamp);
            cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_Catalog_UpdateParameter.Show), Show);
            cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_Catalog_UpdateParameter.NewCatalogId), _id).Direction = System.Data.ParameterDirection.Output;
            cm.Parameters.AddWithValue(Helpers.SQLParams.CreateParamString(TableEnums.CSLA_Catalog_UpdateParameter.NewTimestamp), _timestamp).Direction = System.Data.ParameterDirection.Output;
            cm.Parameters[Helpers.SQLParams.CreateParamString(TableEnums.CSLA_Catalog_UpdateParameter.NewTimestamp)].SqlType = Devart.Data.SqlServer.SqlType.Timestamp;
		}

		/// <summary>
		/// Returns without deleting when the object is clean or was never inserted. After a delete,
		/// MarkNew lets the same object be inserted again.
		/// </summary>
		internal void DeleteSelf( Devart.Data.SqlServer.SqlConnection cn )
		{
			if ( !IsDirty )
				return;

			if ( IsNew )
				return;

			ExecuteDelete(cn, new Criteria(_id));
			MarkNew();
		}
		#endregion

		#region Common Rules
		/// <summary>
		/// Adds an error on Show while the target's HasDuplicates is set. The message comes from
		/// the translator service under the key DuplicateValuesNotAllowed.
		/// </summary>
		private class NoDuplicatesRule : Csla.Rules.BusinessRule
		{
			public NoDuplicatesRule(IPropertyInfo primaryProperty)
				: base(primaryProperty)
			{
				InputProperties = new List<IPropertyInfo> { PrimaryProperty };
			}

			protected override void Execute(Csla.Rules.RuleContext context)
			{
				// A target that is not a Catalog gets no result.
				var target = context.Target as Catalog;
				if (target == null)
					return;

			    if (target.HasDuplicates)
			    {
			        var anotherSpeakerText =PromotionalOffice.Common.DefaultBusinessRulesContext.Current.GetService<Module.Translator.ITranslatorModule>()
			                                     .GetLanguageString("DuplicateValuesNotAllowed");

                    context.AddErrorResult(PrimaryProperty, anotherSpeakerText);
			    }
			}
		}
		#endregion

        /// <summary>
        /// Serializable so it can pass through the data portal to DataPortal_Delete.
        /// </summary>
        [Serializable]
        private class Criteria
        {
            public long Id;

            public Criteria(long id)
            {
                Id = id;
            }
        }
    }
}
