/*
 * Maps one payment mode assigned to an invoice between its CSLA properties and the database.
 * Child_Fetch loads every field from a reader row and then runs the business rules. Child_Insert
 * and Child_Update send the fields to prepared commands, pass the deposit as an explicitly typed
 * decimal, and read back the new row timestamp; insert also reads back the new primary id. Insert
 * requires the object's parent to be an InvoicePaymentModeList, whose owner supplies the invoice
 * id.
 */
using Beldelin.PromotionalOffice.Library.Models.Base;
using System;
using System.Reflection;
using Csla;
using Csla.Data;
using Csla.Serialization;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;

namespace Beldelin.PromotionalOffice.Library.Models.InvoiceManagement
{
    /// <summary>
    /// Represents a mode of payment assigned to a specific invoice.
    /// </summary>
    [Serializable]
    public class InvoicePaymentMode : AssignedPaymentMode<InvoicePaymentMode>
    {
        #region Business Methods

        /// <summary>
        /// Registered with the CSLA property system so that GetProperty and SetProperty track
        /// changes and rules; Child_Fetch fills it from column 1 with LoadProperty.
        /// </summary>
        internal static readonly PropertyInfo<long> InvoiceIdProperty = RegisterProperty<long>(c => c.InvoiceId);
        public long InvoiceId
        {
            get { return GetProperty(InvoiceIdProperty); }
            set { SetProperty<long>(InvoiceIdProperty, value); }
        }

        #endregion

        #region Factory Methods

        public InvoicePaymentMode()
        { }

        #endregion

        #region Data Access

        protected void Child_Fetch(SafeDataReader reader)
        {
            // Columns are read by position: 0 id, 1 invoice id, 2 payment mode id, 3 target, 4
            // skonto, 5 show, 6 description and 8 own-show flag, then Deposit by name and the row
            // timestamp from column 7. A change in the select's column order breaks this mapping.
            LoadProperty(PrimaryIdProperty, reader.GetInt64(0));
            LoadProperty(InvoiceIdProperty, reader.GetInt64(1));
            LoadProperty(PaymentModeIdProperty, reader.GetValue(2));
            LoadProperty(PaymentTargetProperty, reader.GetByte(3));
            LoadProperty(SkontoProperty, reader.GetByte(4));
            LoadProperty(ShowProperty, reader.GetString(5));
            LoadProperty(DescriptionProperty, reader.GetString(6));
            LoadProperty(UseOwnShowValueProperty, reader.GetBoolean(8));
            LoadProperty(DepositProperty, reader.GetDecimal("Deposit"));
            Timestamp = (byte[])reader.GetValue(7);
            // LoadProperty does not run validation rules, so they are checked once here after all
            // fields are set.
            this.BusinessRules.CheckRules();
        }

        protected void Child_Insert()
        {
            // The invoice id comes from the owner of the parent list, not from this object's own
            // InvoiceId, so an item outside such a list cannot be inserted.
            var parentInvoice = Parent as InvoicePaymentModeList;
            if (parentInvoice == null)
                throw new System.IO.InvalidDataException("ParentIsNotATenderPaymentModeList");

            using (var cnn = Database.GetConnectionManager())
            {
                using (var cmd = cnn.Connection.CreateCommand())
                {
                    SQLInvoicePaymentMode.Insert.PrepareSqlCommand(cmd);
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoicePaymentMode_InsertParameter.InvoiceId), parentInvoice.Owner.OwnerId);
                    // A null payment mode id is sent as DBNull so that the column receives NULL.
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoicePaymentMode_InsertParameter.PaymentModeId), (ReadProperty(PaymentModeIdProperty) == null) ? DBNull.Value : (object)ReadProperty(PaymentModeIdProperty));
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoicePaymentMode_InsertParameter.PaymentTarget), ReadProperty(PaymentTargetProperty));
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoicePaymentMode_InsertParameter.Skonto), ReadProperty(SkontoProperty));
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoicePaymentMode_InsertParameter.Show), ReadProperty(ShowProperty));
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoicePaymentMode_InsertParameter.Description), ReadProperty(DescriptionProperty));
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoicePaymentMode_InsertParameter.UseOwnShowValue), ReadProperty(UseOwnShowValueProperty));

                    // Deposit is added with an explicit decimal type; the scale follows the value so
                    // a fractional deposit such as 12.50 is kept with its fraction.
                    var param = cmd.Parameters.Add("Deposit", SqlType.Decimal);
                    param.Value = Deposit;
                    param.Precision = 18;
                    // SqlDecimal keeps the scale of the decimal value: for example, 12.50m gives
                    // scale 2 and 100m gives scale 0.
                    param.Scale = new System.Data.SqlTypes.SqlDecimal(Deposit).Scale;

                    // Both output parameters get their values back after ExecuteNonQuery; the
                    // current id and timestamp serve only as initial values, and the timestamp
                    // parameter's type is then set explicitly.
                    var outputParam = cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoicePaymentMode_InsertParameter.NewInvoicePaymentModeId), ReadProperty(PrimaryIdProperty));
                    outputParam.Direction = System.Data.ParameterDirection.Output;
                    outputParam = cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoicePaymentMode_InsertParameter.NewTIMESTAMP), Timestamp);
                    outputParam.Direction = System.Data.ParameterDirection.Output;
                    outputParam.SqlType = SqlType.Timestamp;
                    cmd.ExecuteNonQuery();

                    // Storing the returned timestamp and id lets later updates of this object
                    // address the new row with its current version.
                    Timestamp = (byte[])cmd.Parameters[SQLParams.CreateParamString(CSLA_InvoicePaymentMode_InsertParameter.NewTIMESTAMP)].Value;
                    LoadProperty(PrimaryIdProperty, cmd.Parameters[SQLParams.CreateParamString(CSLA_InvoicePaymentMode_InsertParameter.NewInvoicePaymentModeId)].Value);
                }
            }
        }

        protected void Child_Update()
        {
            using (var cnn = Database.GetConnectionManager())
            {
                using (var cmd = cnn.Connection.CreateCommand())
                {
                    SQLInvoicePaymentMode.Update.PrepareSqlCommand(cmd);
                    // The row is identified by its primary id and sent with the timestamp held
                    // since the last fetch, insert or update.
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoicePaymentMode_UpdateParameter.InvoicePaymentModeId), ReadProperty(PrimaryIdProperty));
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoicePaymentMode_UpdateParameter.TIMESTAMP), Timestamp);
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoicePaymentMode_UpdateParameter.PaymentModeId), (ReadProperty(PaymentModeIdProperty) == null) ? DBNull.Value : (object)ReadProperty(PaymentModeIdProperty));
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoicePaymentMode_UpdateParameter.PaymentTarget), ReadProperty(PaymentTargetProperty));
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoicePaymentMode_UpdateParameter.Skonto), ReadProperty(SkontoProperty));
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoicePaymentMode_UpdateParameter.Description), ReadProperty(DescriptionProperty));
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoicePaymentMode_UpdateParameter.Show), ReadProperty(ShowProperty));
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoicePaymentMode_UpdateParameter.UseOwnShowValue), ReadProperty(UseOwnShowValueProperty));

                    // Deposit uses the same typed decimal parameter as in Child_Insert, so its
                    // scale again follows the value's own digits.
                    var param = cmd.Parameters.Add("Deposit", SqlType.Decimal);
                    param.Value = Deposit;
                    param.Precision = 18;
                    param.Scale = new System.Data.SqlTypes.SqlDecimal(Deposit).Scale;

                    var outputParam = cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_InvoicePaymentMode_UpdateParameter.NewTIMESTAMP), Timestamp);
                    outputParam.Direction = System.Data.ParameterDirection.Output;
                    outputParam.SqlType = SqlType.Timestamp;
                    cmd.ExecuteNonQuery();

                    // Replacing the timestamp with the one returned by the update makes the next
                    // update send the latest row version.
                    Timestamp = (byte[])cmd.Parameters[SQLParams.CreateParamString(CSLA_InvoicePaymentMode_UpdateParameter.NewTIMESTAMP)].Value;
                }
            }
        }


        #endregion
    }
}
