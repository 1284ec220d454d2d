/*
 * Stores one payment-mode assignment for an order and persists it as a child object. Child_Fetch
 * loads its fields from a reader row, Child_Insert and Child_Update send them to stored procedures
 * and read back the new timestamp (and on insert the new id), and Child_DeleteSelf removes the row
 * by its primary id. Insert requires the object to sit in an OrderPaymentModeList, whose owner
 * supplies the order id.
 */
using Csla;
using Csla.Serialization;
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Principal;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement.Queries;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable()]
    public class OrderPaymentMode : AssignedPaymentMode<OrderPaymentMode>
    {
        #region Properties
        /// <summary>
        /// Filled from the fetched row; insert does not send this value but the owning list's
        /// OwnerId.
        /// </summary>
        internal static readonly PropertyInfo<long> OrderIdProperty = RegisterProperty<long>(p => p.OrderId);
        public long OrderId
        {
            get
            {
                return GetProperty(OrderIdProperty);
            }
            set
            {
                SetProperty(OrderIdProperty, value);
            }
        }
        #endregion

        #region Data Access
        /// <summary>
        /// Expects columns in a fixed order: primary id, order id, payment mode id, payment target,
        /// skonto, show, description, timestamp, use-own-show flag, with Deposit found by name; a
        /// query with reordered columns would shift every positional value.
        /// </summary>
        protected void Child_Fetch(Csla.Data.SafeDataReader reader)
        {
            LoadProperty(PrimaryIdProperty, reader.GetInt64(0));
            LoadProperty(OrderIdProperty, reader.GetInt64(1));
            LoadProperty(PaymentModeIdProperty, reader.GetValue(2));
            LoadProperty(PaymentTargetProperty, reader.GetByte(3));
            LoadProperty(SkontoProperty, reader.GetByte(4));
            LoadProperty(ShowProperty, reader.GetString(5));
            LoadProperty(DescriptionProperty, reader.GetString(6));
            LoadProperty(UseOwnShowValueProperty, reader.GetBoolean(8));
            //to preserve backwards compatibility
            LoadProperty(DepositProperty, reader.GetDecimal("Deposit"));
            // The row's timestamp is kept so that later updates can pass it back to the update
            // procedure.
            Timestamp = (byte[])reader.GetValue(7);
            // Rules are checked after loading so the broken-rule state matches the stored values
            // at once.
            BusinessRules.CheckRules();
        }

        protected void Child_Insert()
        {
            // The order id comes from the owning list, so an item whose parent is not an
            // OrderPaymentModeList cannot be inserted and throws InvalidDataException.
            OrderPaymentModeList paymentModeList = Parent as OrderPaymentModeList;
            if (paymentModeList == null)
                throw new InvalidDataException("ParentIsNotAIndentPaymentModeList");
         
            using (var mgr = Database.GetConnectionManager())
            {
                using (var cmd = mgr.Connection.CreateCommand())
                {
                    //edit lines for stored procedure
                    SQLOrderPaymentMode.Insert.PrepareSqlCommand(cmd);
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderPaymentMode_InsertParameter.OrderId), paymentModeList.Owner.OwnerId);
                    // A null payment mode id is sent as DBNull.Value so the column receives NULL
                    // when no payment mode is set.
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderPaymentMode_InsertParameter.PaymentModeId), (ReadProperty(PaymentModeIdProperty) != null ? (object)ReadProperty(PaymentModeIdProperty) : DBNull.Value));
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderPaymentMode_InsertParameter.PaymentTarget), ReadProperty(PaymentTargetProperty));
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderPaymentMode_InsertParameter.Skonto), ReadProperty(SkontoProperty));
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderPaymentMode_InsertParameter.Show), ReadProperty(ShowProperty));
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderPaymentMode_InsertParameter.Description), ReadProperty(DescriptionProperty));
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderPaymentMode_InsertParameter.UseOwnShowValue), ReadProperty(UseOwnShowValueProperty));
                    // Deposit gets an explicit decimal type with precision 18 and a scale taken
                    // from the value itself, e.g. 12.50m gives scale 2 and 7m gives scale 0, so
                    // the digits sent match what the property holds.
                    var depositParam = cmd.Parameters.Add("Deposit", SqlType.Decimal);
                    depositParam.Value = Deposit;
                    depositParam.Precision = 18;
                    depositParam.Scale = new System.Data.SqlTypes.SqlDecimal(Deposit).Scale;                    
                    // Output parameter for the id produced by the procedure; the current primary
                    // id only seeds it.
                    var idParam = cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderPaymentMode_InsertParameter.NewOrderPaymentModeId), ReadProperty(PrimaryIdProperty));
                    idParam.Direction = ParameterDirection.Output;
                    // Output parameter for the new row version, typed as timestamp; the current
                    // Timestamp only seeds it.
                    var tsParam = cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderPaymentMode_InsertParameter.NewTIMESTAMP), Timestamp);
                    tsParam.Direction = ParameterDirection.Output;
                    tsParam.SqlType = SqlType.Timestamp;

                    //let cn do it's magic
                    cmd.ExecuteNonQuery();
                    // After execution the new timestamp and generated id replace the local values,
                    // so a later Child_Update addresses the stored row with its current version.
                    Timestamp = (byte[])cmd.Parameters[SQLParams.CreateParamString(CSLA_OrderPaymentMode_InsertParameter.NewTIMESTAMP)].Value;
                    LoadProperty(PrimaryIdProperty, cmd.Parameters[SQLParams.CreateParamString(CSLA_OrderPaymentMode_InsertParameter.NewOrderPaymentModeId)].Value);
                }
                
            }
        }

        protected void Child_Update()
        {
            using (var mgr = Database.GetConnectionManager())
            {
                using (var cmd = mgr.Connection.CreateCommand())
                {
                    //edit lines for stored procedure
                    SQLOrderPaymentMode.Update.PrepareSqlCommand(cmd);
                    // The row is addressed by its primary id, and the timestamp from the last
                    // fetch, insert or update goes along with it.
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderPaymentMode_UpdateParameter.OrderPaymentModeId), ReadProperty(PrimaryIdProperty));
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderPaymentMode_UpdateParameter.TIMESTAMP), Timestamp);
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderPaymentMode_UpdateParameter.PaymentModeId), (ReadProperty(PaymentModeIdProperty) != null ? (object)ReadProperty(PaymentModeIdProperty) : DBNull.Value));
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderPaymentMode_UpdateParameter.PaymentTarget), ReadProperty(PaymentTargetProperty));
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderPaymentMode_UpdateParameter.Skonto), ReadProperty(SkontoProperty));
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderPaymentMode_UpdateParameter.Description), ReadProperty(DescriptionProperty));
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderPaymentMode_UpdateParameter.Show), ReadProperty(ShowProperty));
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderPaymentMode_UpdateParameter.UseOwnShowValue), ReadProperty(UseOwnShowValueProperty));
                                        
                    // Same precision and scale handling as on insert, e.g. 100.125m is sent with
                    // scale 3.
                    var depositParam = cmd.Parameters.Add("Deposit", SqlType.Decimal);
                    depositParam.Value = Deposit;
                    depositParam.Precision = 18;
                    depositParam.Scale = new System.Data.SqlTypes.SqlDecimal(Deposit).Scale;                    
                    //ID does not need to be returned on update, because no new row is created
                    var tsParam = cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_OrderPaymentMode_UpdateParameter.NewTIMESTAMP), Timestamp);
                    tsParam.Direction = ParameterDirection.Output;
                    tsParam.SqlType = SqlType.Timestamp;

                    //let cn do it's magic
                    cmd.ExecuteNonQuery();
                    // The returned timestamp replaces the old one so the next update sends the
                    // version just written.
                    Timestamp = (byte[])cmd.Parameters[SQLParams.CreateParamString(CSLA_OrderPaymentMode_UpdateParameter.NewTIMESTAMP)].Value;
                }

            }
        }

        /// <summary>
        /// Deletes by primary id with a plain text command instead of a stored procedure and sends
        /// no timestamp, so the row is removed whatever its current version.
        /// </summary>
        protected void Child_DeleteSelf()
        {
            using (var mgr = Database.GetConnectionManager())
            {
                using (var cmd = mgr.Connection.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = @"Delete from OrderPaymentMode where OrderPaymentModeId = @OrderPaymentModeId";
                    cmd.Parameters.Add("OrderPaymentModeId", SqlType.BigInt).Value = ReadProperty(PrimaryIdProperty);
                    
                    cmd.ExecuteNonQuery();
                }

            }
        }
        #endregion
    }

}
