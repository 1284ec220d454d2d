/*
 * Holds customer user events as CSLA child objects inside a root list. The list runs a plain
 * SELECT over CustomerUserEventView and makes one child per row through GetObject. Each child
 * passes the reader to its base constructor and reads its fields by column position in
 * FetchObject. On save, PrepareInsert and PrepareUpdate load the SQL prepared by
 * SQLCustomerUserEvent with the current values. The key created by an insert comes back through an
 * output parameter that PostInsert reads.
 */
using System;


using System.Data;

using System.Linq.Expressions;


using System.Text;

using Csla;

using Csla.Core;

using Csla.Data;

using Devart.Data.SqlServer;

using Beldelin.PromotionalOffice.Common;


using Beldelin.PromotionalOffice.Library.Models.Base;

using Beldelin.PromotionalOffice.Library.TableEnums;

using Beldelin.PromotionalOffice.Library.Helpers;


#pragma warning disable CS1591

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement.CustomerUserEvents
{
	[Serializable]
	public class CustomerUserEvent
		: POChildBase<CustomerUserEvent>
	{
		private static readonly PropertyInfo<String> NameProperty = RegisterProperty<String>(p => p.Name);
		public String Name
		{
			get { return GetProperty(NameProperty); }
			set { SetProperty(NameProperty, value); }
		}

		private static readonly PropertyInfo<String> DescriptionProperty = RegisterProperty<String>(p => p.Description);
		public String Description
		{
			get { return GetProperty(DescriptionProperty); }
			set { SetProperty(DescriptionProperty, value); }
		}

		
		/// <summary>
		/// Kept as a plain field rather than a registered property. It is filled from column 3 in
		/// FetchObject and sent back unchanged in PrepareUpdate, and it stays null for objects made
		/// by NewObject.
		/// </summary>
		private byte[] timestamp = null;


		private static readonly PropertyInfo<Boolean> IsNotUsableProperty = RegisterProperty<Boolean>(p => p.IsNotUsable);
		public Boolean IsNotUsable
		{
			get { return GetProperty(IsNotUsableProperty); }
			set { SetProperty(IsNotUsableProperty, value); }
		}

		protected CustomerUserEvent()
		{
			// Prevent direct creation
		}
		
		protected CustomerUserEvent(SafeDataReader dr)
			: base(dr)
		{
			// Prevent direct creation
		}
		
		/// <summary>
		/// Reads by position, so the SELECT in PrepareFetch must keep its order: 0 id, 1 Name, 2
		/// Description, 3 TIMESTAMP, 4 IsDeleted. BypassPropertyChecks lets CSLA set the properties
		/// without authorization or rule checks.
		/// </summary>
		protected override void FetchObject(SafeDataReader dr)
		{
			using (BypassPropertyChecks)
			{
				PrimaryId = dr.GetInt64(0);
				Name = dr.GetString(1);
				Description = dr.GetString(2);
				// This is a direct cast, so a DBNull in this column throws InvalidCastException
				// instead of producing null.
				timestamp = (byte[])dr[3];
				IsNotUsable = dr.GetBoolean(4);
			}
		}

		protected override void PrepareInsert<P>(SqlCommand cm, P parent) {
			SQLCustomerUserEvent.Insert.PrepareSqlCommand(cm);
			cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_CustomerUserEvent_InsertParameter.Name), Name);
			cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_CustomerUserEvent_InsertParameter.Description), Description);
			// PrimaryId only supplies the starting value; marking the parameter as output lets the
			// command return the new key.
			var paramCustomerUserEventId = cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_CustomerUserEvent_InsertParameter.CustomerUserEventId), PrimaryId);
			paramCustomerUserEventId.Direction = ParameterDirection.Output;
		}

		protected override void PostInsert<P>(SqlConnection con, SqlCommand cm, P parent) {
			// The cast needs the command to have set a non-null 64-bit value on the output
			// parameter.
			PrimaryId = (Int64)cm.Parameters[SQLParams.CreateParamString(TableEnums.CSLA_CustomerUserEvent_InsertParameter.CustomerUserEventId)].Value;		
		}

		protected override void PrepareUpdate<P>(SqlCommand cm, P parent) {
			SQLCustomerUserEvent.Update.PrepareSqlCommand(cm);
			cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_CustomerUserEvent_UpdateParameter.CustomerUserEventId), PrimaryId);
			cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_CustomerUserEvent_UpdateParameter.Name), Name);
			cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_CustomerUserEvent_UpdateParameter.Description), Description);
			// IsNotUsable goes to the IsDeleted parameter, the same column FetchObject reads at
			// position 4.
			cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_CustomerUserEvent_UpdateParameter.IsDeleted), IsNotUsable);
			cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_CustomerUserEvent_UpdateParameter.TIMESTAMP), timestamp);
		}
		
		#region Factory Methods
		internal static CustomerUserEvent NewObject()
		{
			return new CustomerUserEvent();
		}
		
		internal static CustomerUserEvent GetObject(SafeDataReader dr)
		{
			return new CustomerUserEvent(dr);
		}
		
		#endregion
	}

	[Serializable]
	public class CustomerUserEventList
		: PORootListBase<CustomerUserEventList, CustomerUserEvent>
	{        
		#region AddNew		
		/// <summary>
		/// The item is added to the list before it is returned, so a bound caller gets an entry
		/// that is already part of the collection.
		/// </summary>
		protected override object AddNewCore()
		{
			CustomerUserEvent item = CustomerUserEvent.NewObject();

			Add(item);
			return item;
		}
        #endregion

        #region CommandText
        
		protected override void PrepareFetch (SqlCommand cm)
		{
			cm.CommandType = CommandType.Text;
			cm.CommandText = @"
SELECT 
	[CustomerUserEventView].[CustomerUserEventId] ,
    [CustomerUserEventView].[Name] ,
    [CustomerUserEventView].[Description] ,
    [CustomerUserEventView].[TIMESTAMP] ,
    [CustomerUserEventView].[IsDeleted] 
FROM
	[CustomerUserEventView]";
		}
		#endregion

		#region Data Access

		protected override void Fetch(SafeDataReader dr)
		{
			// Adds one child per row until the reader is used up; an empty view gives an empty
			// list.
			while (dr.Read())
			{
				Add(CustomerUserEvent.GetObject(dr));
			}
		}
		#endregion

		#region Factory Methods
        public static CustomerUserEventList GetList()
		{
			// The Read access check runs before the data portal fetch starts.
			IsAllowedDo(AccessType.Read);
			return Csla.DataPortal.Fetch<CustomerUserEventList>();
		}
		#endregion

	}
}
#pragma warning restore CS1591
