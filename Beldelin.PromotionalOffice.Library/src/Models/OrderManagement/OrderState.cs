/*
 * Represents one order state as a CSLA child object with a display text, a colour and an insert
 * date, and maps it to the OrderState table. Rows arrive through GetObject and FetchObject.
 * Inserts and updates go through the stored procedures named in SQLOrderState: PrepareInsert or
 * PrepareUpdate fill the parameters, and PostInsert or PostUpdate read the outputs back into the
 * object. The private timestamp travels with the object, so each update sends the last row version
 * read and keeps the new one. The colour is persisted as the decimal string of its ARGB integer.
 */
using System;
using System.Data;
using System.Text;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using System.Data.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Criterias;


using System.Drawing;
using Beldelin.PromotionalOffice.Library.Models.OrderManagement.Queries;
using System.Timers;

namespace Beldelin.PromotionalOffice.Library.Models.OrderManagement
{
    [Serializable]
    public class OrderState : POChildBase<OrderState>
    {
        #region Property Definition
        private static readonly PropertyInfo<string> OrderStateTextProperty = RegisterProperty<string>(p => p.OrderStateText);
        /// <summary>
        /// The default "-1" parses to the ARGB integer with all bits set, which Color.FromArgb
        /// turns into opaque white.
        /// </summary>
        private static readonly PropertyInfo<string> OrderStateColorStringProperty = RegisterProperty<string>(p => p.OrderStateColorString, "OrderStateColorString", "-1");
        #endregion


        public string OrderStateText
        {
            get { return GetProperty(OrderStateTextProperty); }
            set { SetProperty(OrderStateTextProperty, value); }
        }
        public string OrderStateColorString
        {
            get { return GetProperty(OrderStateColorStringProperty); }
            set { SetProperty(OrderStateColorStringProperty, value); }
        }

        
        #region Properties PersonManagement

        private static readonly PropertyInfo<SmartDate> DateInsertInternalProperty = RegisterProperty<SmartDate>(p => p.DateInsertInternal);

        /// <summary>
        /// The getter parses the stored text, so "-65536" becomes 0xFFFF0000, which is opaque red.
        /// An empty or non-numeric string, or a number outside the int range, falls back to
        /// Color.White. The setter stores ToArgb as text, so assigning red writes "-65536".
        /// </summary>
        public Color OrderStateColor
        {
            get { 
                try
                {
                    int colorInt = Convert.ToInt32(this.OrderStateColorString);
                    return Color.FromArgb(colorInt);
                }
                catch (Exception)
                {
                    return Color.White;
                }
            }
            set { OrderStateColorString = value.ToArgb().ToString(); }
        }

        public SmartDate DateInsertInternal { get { return GetProperty(DateInsertInternalProperty); } set { SetProperty(DateInsertInternalProperty, value); } }
        /// <summary>
        /// DateTime view of DateInsertInternal. Only code in this assembly can set it, and the
        /// setter wraps the value in a new SmartDate.
        /// </summary>
        public DateTime DateInsert
        {
            get
            {
                return DateInsertInternal.Date;
            }
            internal set { DateInsertInternal = new SmartDate(value); }
        }

        /// <summary>
        /// Row version of the record. Fetch replaces it with the TIMESTAMP column, and PostInsert
        /// or PostUpdate replace it with the output parameters.
        /// </summary>
        private byte[] timestamp = new byte[8];

        #endregion


        #region Constructors

        public OrderState() : base(true) {}

        protected OrderState(bool asChild) : base(asChild) { }

        protected OrderState(SafeDataReader dr) : base(dr, true) { }

        protected OrderState(SafeDataReader dr, bool asChild): base(dr, asChild) { }

        #endregion

        #region Fetch

        protected override void FetchObject(SafeDataReader dr)
        {
            // BypassPropertyChecks lets the reader values be assigned without the checks that the
            // normal setters run.
            using (BypassPropertyChecks)
            {
                PrimaryId = dr.GetInt64("OrderStateId");
                OrderStateText = dr.GetString("OrderStateText");
                OrderStateColorString = dr.GetString("OrderStateColor");
                // The SmartDate is cast to DateTime and passed through the internal DateInsert
                // setter, which wraps it in a SmartDate again.
                DateInsert = (DateTime)(dr.GetSmartDate("DateInsert"));
                timestamp = (byte[])dr["TIMESTAMP"];
                
            }
        }

        #endregion

        #region Create

        protected override void PrepareInsert<P>(SqlCommand cm, P parent)
        {
            SQLOrderState.CreateNew.PrepareSqlCommand(cm);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderState_InsertParameter.OrderStateText), this.OrderStateText);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderState_InsertParameter.OrderStateColor), this.OrderStateColorString);
            // Output parameter that receives the new id. PostInsert unboxes it as long, so any
            // other returned type throws InvalidCastException.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderState_InsertParameter.OrderStateId), PrimaryId).Direction = ParameterDirection.Output;
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderState_InsertParameter.Timestamp), timestamp).Direction = ParameterDirection.Output;
            // Typed explicitly so that the output is handled as a SQL timestamp rather than as a
            // type inferred from the byte array.
            cm.Parameters[SQLParams.CreateParamString(CSLA_OrderState_InsertParameter.Timestamp)].SqlType = SqlType.Timestamp;
        }

        protected override void PostInsert<P>(SqlConnection con, SqlCommand cm, P parent)
        {
            PrimaryId = (long)cm.Parameters[SQLParams.CreateParamString(CSLA_OrderState_InsertParameter.OrderStateId)].Value;
            timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_OrderState_InsertParameter.Timestamp)].Value;
        }

        #endregion

        #region Update

        protected override void PrepareUpdate<P>(SqlCommand cm, P parent)
        {
            SQLOrderState.Update.PrepareSqlCommand(cm);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderState_UpdateParameter.OrderStateId), PrimaryId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderState_UpdateParameter.OrderStateText), this.OrderStateText);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderState_UpdateParameter.OrderStateColor), this.OrderStateColorString);
            // The last row version read goes in as Timestamp. The NewTimestamp output below
            // replaces the field in PostUpdate, so the next update sends the fresh value.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderState_UpdateParameter.Timestamp), this.timestamp);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderState_UpdateParameter.NewTimestamp), timestamp).Direction = ParameterDirection.Output;
            cm.Parameters[SQLParams.CreateParamString(CSLA_OrderState_UpdateParameter.NewTimestamp)].SqlType = SqlType.Timestamp;
        }

        protected override void PostUpdate<P>(SqlCommand cm, P parent)
        {
            timestamp = (byte[])cm.Parameters[SQLParams.CreateParamString(CSLA_OrderState_UpdateParameter.NewTimestamp)].Value;
        }

        #endregion

        #region DeleteSelf

        protected override void PrepareDelete(SqlCommand cm, GetByIdCriteria criteria)
        {
            SQLOrderState.Delete.PrepareSqlCommand(cm);
            // The id to delete comes from the criteria object, not from this instance's PrimaryId.
            cm.Parameters.AddWithValue("OrderStateId", criteria.PrimaryId);
        }

        /// <summary>
        /// Criteria that carries only an order state id and passes it to the GetByIdCriteria base.
        /// </summary>
        [Serializable]
        private class OrderStateCriteria : GetByIdCriteria
        {
            public OrderStateCriteria(Int64 orderStateId) : base(orderStateId) { }
        }

        #endregion

        #region Factory Methods (internal)

        /// <summary>
        /// Builds a new child through the asChild constructor and calls CreateUniqueId on it before
        /// returning it. OrderStateList.AddNewCore uses it for rows added in a bound list.
        /// </summary>
        [RunLocal]
        public static OrderState NewObject()
        {
            OrderState result = new OrderState(true);
            result.CreateUniqueId();
            return result;
        }

        /// <summary>
        /// Called by OrderStateList.Fetch once per row, so the reader must already be positioned on
        /// that row.
        /// </summary>
        internal static OrderState GetObject(SafeDataReader dr)
        {
            return new OrderState(dr, true);
        }

        #endregion
    }
}
