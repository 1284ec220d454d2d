/*
 * Holds the link between an order and its order state in the LinkOrderOrderState table, as a CSLA
 * root object. GetByOrderId checks read permission and fetches through the data portal into
 * DataPortal_Fetch and ExecuteFetch. When no row exists, it returns a new object bound to the
 * order instead. FetchObject fills the properties from the first matching row. PrepareInsert,
 * PrepareUpdate and PrepareDelete fill the stored procedure parameters named in SQLOrderStateLink,
 * and PostInsert and PostUpdate copy the generated id and row version back. The timestamp field
 * carries the row version between these steps.
 */
using System;
using System.Data;
using System.Linq;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using System.Data.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.Models.OrderManagement.Queries;
namespace Beldelin.PromotionalOffice.Library.Models.OrderManagement
{
    [Serializable]
    public class OrderStateLinkItem : PORootBase<OrderStateLinkItem>
    {
        #region PropertyDefinition

        private static readonly PropertyInfo<long> OrderIdProperty = RegisterProperty<long>(p => p.OrderId);
        private static readonly PropertyInfo<long> OrderStateIdProperty = RegisterProperty<long>(p => p.OrderStateId);
        /// <summary>
        /// The default SmartDate is built once, when this static field initializes. Every object
        /// created later in the same process therefore gets the date of that moment as its default.
        /// </summary>
        private static readonly PropertyInfo<SmartDate> DateInsertProperty = RegisterProperty<SmartDate>(p => p.DateInsert, "DateInsert", new SmartDate(DateTime.Today));
        
        #endregion

        #region Properties

        public Int64 OrderId
        {
            get { return GetProperty(OrderIdProperty); }
            set { SetProperty(OrderIdProperty, value); }
        }

        public Int64 OrderStateId
        {
            get { return GetProperty(OrderStateIdProperty); }
            set { SetProperty(OrderStateIdProperty, value); }
        }

        public SmartDate DateInsert
        {
            get
            {
                return GetProperty(DateInsertProperty);
            }
            set { SetProperty(DateInsertProperty, value); }
        }
        
        /// <summary>
        /// Row version read with the row and sent with each update. It stays null until a fetch or
        /// an insert sets it.
        /// </summary>
        private byte[] timestamp;
        #endregion

        #region Validation Rules
        protected override void AddBusinessRules()
        {
            // OrderStateId must be at least 0, so 0 passes and any negative id breaks the rule.
            BusinessRules.AddRule(new Csla.Rules.CommonRules.MinValue<long>(OrderStateIdProperty, 0) { Priority = 0 });
            base.AddBusinessRules();
        }
        #endregion

        #region Factory Methods



        public static OrderStateLinkItem GetByOrderId(long orderId)
        {
            // Authorization is checked before any database access. A user without read access gets
            // a SecurityException.
            if (!POBusinessBase<OrderStateLinkItem>.IsAllowedToDo(AccessType.Read))
            {
                throw new System.Security.SecurityException("User not authorized to view");
            }

            #region Business.Rules
            #endregion

            // call the data portal to fetch the object
            OrderStateLinkItem result = (Csla.DataPortal.Fetch<OrderStateLinkItem>(new GetByOrderIdCriteria(orderId)));

            // A PrimaryId of zero or less means no link row was read. In that case a new object
            // carrying this OrderId is returned in place of the fetched one.
            if (result.PrimaryId <= 0)
            {
                result = OrderStateLinkItem.NewObject();
                result.OrderId = orderId;
            }

            return result;
        }

        /// <summary>
        /// Method for use by DataPortal only
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        internal static OrderStateLinkItem GetObject(SafeDataReader dr)
        {
            // Builds the object from a reader that is already positioned on a row.
            return new OrderStateLinkItem(dr);
        }

        #endregion

        #region Constructors
        protected OrderStateLinkItem() {}

        /// <summary>
        /// Constructor for use by DataPortal (only)
        /// </summary>
        /// <param name="dr">the one to get the data from</param>
        protected OrderStateLinkItem(SafeDataReader dr) : base(dr) { }
        #endregion

        #region DataAccess

        /// <summary>
        /// Method for use by DataPortal only
        /// </summary>
        /// <param name="criteria"></param>
        protected void DataPortal_Fetch(GetByOrderIdCriteria criteria)
        {
            // use factory to get (maybe open) a connection
            using (var cn = Database.GetConnectionManager())
            {
                // fetch current
                ExecuteFetch(cn.Connection, criteria);

                // mark as old
                MarkOld();
            }

            // PostFetch runs after the connection manager has been disposed. It also runs when no
            // row was found.
            PostFetch();
        }

        /// <summary>
        /// Fetches the requested item
        /// </summary>
        /// <param name="cn"></param>
        /// <param name="criteria"></param>
        private void ExecuteFetch(SqlConnection cn, GetByOrderIdCriteria criteria)
        {
            using (SqlCommand cm = cn.CreateCommand())
            {
                // The query text comes from SQLOrderStateLink.GetByOwner and filters on the order
                // id added next.
                SQLOrderStateLink.GetByOwner.PrepareSqlCommand(cm);

                cm.Parameters.AddWithValue(SQLParams.CreateParamString(LinkOrderOrderStateColumns.OrderId), criteria.OrderId);

                using (var dr = new Csla.Data.SafeDataReader(cm.ExecuteReader()))
                {
                    // If an order has several rows, only the first is used. With no row nothing is
                    // filled, and PrimaryId keeps its initial value, which GetByOrderId tests.
                    if (dr.Read())
                    {
                        Fetch(dr);
                    }
                }
            }
        }




        /// <summary>
        /// get the object from datareader and fill properties
        /// </summary>
        protected override void FetchObject(SafeDataReader dr)
        {
            // Assignments inside this block skip the normal setter checks.
            using (BypassPropertyChecks)
            {
                // Column names come from the LinkOrderOrderStateColumns enum via ToString, so each
                // enum member name must match a column returned by the query.
                PrimaryId = dr.GetInt64(LinkOrderOrderStateColumns.LinkOrderOrderStateId.ToString());
                OrderId = dr.GetInt64(LinkOrderOrderStateColumns.OrderId.ToString());
                OrderStateId = dr.GetInt64(LinkOrderOrderStateColumns.OrderStateId.ToString());
                DateInsert = dr.GetSmartDate(LinkOrderOrderStateColumns.DateInsert.ToString());
                timestamp = (byte[])dr[LinkOrderOrderStateColumns.TIMESTAMP.ToString()];
            }
        }

        #endregion

        #region Create

        protected override void PrepareInsert(SqlCommand cm)
        {
            SQLOrderStateLink.CreateNew.PrepareSqlCommand(cm);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkOrderOrderState_InsertParameter.OrderId), OrderId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkOrderOrderState_InsertParameter.OrderStateId), OrderStateId);
            // Output parameter that receives the new link id. PostInsert unboxes it as long.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkOrderOrderState_InsertParameter.LinkOrderOrderStateId), PrimaryId).Direction = ParameterDirection.Output;
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkOrderOrderState_InsertParameter.Timestamp), timestamp).Direction = ParameterDirection.Output;
            // Typed explicitly so that the output is handled as a SQL timestamp.
            cm.Parameters[SQLParams.CreateParamString(CSLA_LinkOrderOrderState_InsertParameter.Timestamp)].SqlType = SqlType.Timestamp;
        }

        protected override void PostInsert(SqlConnection con, SqlCommand cm)
        {
            PrimaryId = (long)cm.Parameters[SQLParams.CreateParamString(CSLA_LinkOrderOrderState_InsertParameter.LinkOrderOrderStateId)].Value;
            timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_LinkOrderOrderState_InsertParameter.Timestamp)].Value;
        }

        #endregion

        #region Update

        protected override void PrepareUpdate(SqlCommand cm)
        {
            SQLOrderStateLink.Update.PrepareSqlCommand(cm);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkOrderOrderState_UpdateParameter.LinkOrderOrderStateId), PrimaryId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkOrderOrderState_UpdateParameter.OrderId), OrderId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkOrderOrderState_UpdateParameter.OrderStateId), OrderStateId);
            // The last row version read goes in as TIMESTAMP. The NewTimestamp output replaces the
            // field in PostUpdate, so the next update sends the new value.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkOrderOrderState_UpdateParameter.TIMESTAMP), timestamp);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkOrderOrderState_UpdateParameter.NewTimestamp), timestamp).Direction = ParameterDirection.Output;
            cm.Parameters[SQLParams.CreateParamString(CSLA_LinkOrderOrderState_UpdateParameter.NewTimestamp)].SqlType = SqlType.Timestamp;
        }

        protected override void PostUpdate(SqlCommand cm)
        {
            timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_LinkOrderOrderState_UpdateParameter.NewTimestamp)].Value;
        }        

        #endregion

        #region DeleteSelf

        protected override void PrepareDelete(SqlCommand cm, GetByIdCriteria criteria)
        {
            SQLOrderStateLink.Delete.PrepareSqlCommand(cm);

            // The id to delete comes from the criteria, not from this instance.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_LinkOrderOrderState_DeleteParameter.LinkOrderOrderStateId), criteria.PrimaryId);
        }

        #endregion

        #region Criteria

        [Serializable]
        public class GetByOrderIdCriteria : POCriteriaBase
        {
            /// <summary>
            /// Order whose link row ExecuteFetch looks up.
            /// </summary>
            public Int64 OrderId;
            public GetByOrderIdCriteria(Int64 orderId) { OrderId = orderId; }
        }        

        #endregion
    }
}
