/*
 * Loads and saves one payment mode assigned to an indent, as a CSLA child object kept in an
 * IndentPaymentModeList. Child_Fetch fills the properties from a data reader row, while
 * Child_Insert, Child_Update and Child_DeleteSelf each open a connection and run a prepared SQL
 * command whose parameters come from the properties. The Timestamp read on fetch is sent back on
 * update and delete, and is replaced with the value the database returns after each insert and
 * update, so a later save sends the value from the last write. Insert also takes the new primary
 * key from an output parameter.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    [Serializable()]
    public class IndentPaymentMode : AssignedPaymentMode<IndentPaymentMode>
    {
        #region Properties

        /// <summary>
        /// IndentId is loaded on fetch, but Child_Insert sends the OwnerId of the parent list's
        /// owner instead of this property.
        /// </summary>
        internal static readonly PropertyInfo<long> IndentIdProperty = RegisterProperty<long>(p => p.IndentId);
        public long IndentId 
        {
            get { return GetProperty(IndentIdProperty); }
            set { SetProperty(IndentIdProperty, value); }
        }


        #endregion

        #region Child Data Access

        /// <summary>
        /// Loads the object from a db row.
        /// </summary>
        protected void Child_Fetch(SafeDataReader reader)
        {
            // Columns are read by position, so the query must return them in this order: id,
            // indent id, payment mode id, payment target and Skonto as bytes, show, description,
            // the timestamp at position 7 and the own-show flag at position 8; only Deposit is
            // read by column name.
            LoadProperty(PrimaryIdProperty, reader.GetInt64(0));
            LoadProperty(IndentIdProperty, reader.GetInt64(1));
            // PaymentModeId is read with GetValue rather than a typed getter; insert and update
            // treat it as nullable.
            LoadProperty(PaymentModeIdProperty, reader.GetValue(2));
            LoadProperty(PaymentTargetProperty, reader.GetByte(3));
            LoadProperty(SkontoProperty, reader.GetByte(4));
            LoadProperty(ShowProperty, reader.GetString(5));
            LoadProperty(DescriptionProperty, reader.GetString(6));
            LoadProperty(UseOwnShowValueProperty, reader.GetBoolean(8));
            LoadProperty(DepositProperty, reader.GetDecimal("Deposit"));

            Timestamp = (byte[])reader.GetValue(7);

            // LoadProperty does not run business rules, so they are checked once here after all
            // values are set, which keeps the broken-rule state in line with the loaded data.
            BusinessRules.CheckRules();
        }


        protected void Child_Insert()
        {

            // If Parent is null or of any other type, the cast yields null and the insert stops
            // with InvalidDataException before a connection is opened.
            var parent = Parent as IndentPaymentModeList;
            if (parent is IndentPaymentModeList == false)
            {
                throw new InvalidDataException("ParentIsNotAIndentPaymentModeList");
            }

            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.Connection.CreateCommand())
                {
                    SQLIndentPaymentMode.CreateNew.PrepareSqlCommand(cmd);

                    // The indent id comes from the parent list's owner, so the row is tied to
                    // whichever indent owns the list at save time.
                    cmd.Parameters.AddWithValue(TableEnums.CSLA_IndentPaymentMode_InsertParameter.IndentId.CreateParamString(), parent.Owner.OwnerId);
                    // A PaymentModeId with no value is sent as DBNull.
                    cmd.Parameters.AddWithValue(TableEnums.CSLA_IndentPaymentMode_InsertParameter.PaymentModeId.CreateParamString(), ReadProperty(PaymentModeIdProperty).HasValue ? (object)ReadProperty(PaymentModeIdProperty) : DBNull.Value);
                    cmd.Parameters.AddWithValue(TableEnums.CSLA_IndentPaymentMode_InsertParameter.PaymentTarget.CreateParamString(), ReadProperty(PaymentTargetProperty));
                    cmd.Parameters.AddWithValue(TableEnums.CSLA_IndentPaymentMode_InsertParameter.Skonto.CreateParamString(), ReadProperty(SkontoProperty));
                    cmd.Parameters.AddWithValue(TableEnums.CSLA_IndentPaymentMode_InsertParameter.Show.CreateParamString(), ReadProperty(ShowProperty));
                    cmd.Parameters.AddWithValue(TableEnums.CSLA_IndentPaymentMode_InsertParameter.Description.CreateParamString(), ReadProperty(DescriptionProperty));
                    cmd.Parameters.AddWithValue(TableEnums.CSLA_IndentPaymentMode_InsertParameter.UseOwnShowValue.CreateParamString(), ReadProperty(UseOwnShowValueProperty));
                    // Deposit is added with an explicit decimal type, precision 18 and the scale
                    // taken from the value itself, so its decimal places are kept; for example
                    // 250.75 reaches the column as 250.75.
                    Devart.Data.SqlServer.SqlParameter paramDeposit;
                    paramDeposit = cmd.Parameters.Add("Deposit", Devart.Data.SqlServer.SqlType.Decimal);
                    paramDeposit.Value = Deposit;
                    paramDeposit.Precision = 18;
                    paramDeposit.Scale = new System.Data.SqlTypes.SqlDecimal(Convert.ToDecimal(Deposit)).Scale;
                    // The current id is passed in, but the parameter is output-only, and the value
                    // the command returns is the one that gets stored.
                    Devart.Data.SqlServer.SqlParameter paramIndentPaymentModeId = cmd.Parameters.AddWithValue(TableEnums.CSLA_IndentPaymentMode_InsertParameter.NewIndentPaymentModeId.CreateParamString(), ReadProperty(PrimaryIdProperty));
                    paramIndentPaymentModeId.Direction = System.Data.ParameterDirection.Output;

                    Devart.Data.SqlServer.SqlParameter paramNewTimestamp = cmd.Parameters.AddWithValue(TableEnums.CSLA_IndentPaymentMode_InsertParameter.NewTIMESTAMP.CreateParamString(), Timestamp);
                    paramNewTimestamp.Direction = System.Data.ParameterDirection.Output;
                    paramNewTimestamp.SqlType = Devart.Data.SqlServer.SqlType.Timestamp;

                    cmd.ExecuteNonQuery();

                    // Both output values are read only after ExecuteNonQuery, since the command
                    // fills them in; they replace the timestamp and id that were sent.
                    Timestamp = (byte[])(cmd.Parameters[TableEnums.CSLA_IndentPaymentMode_InsertParameter.NewTIMESTAMP.CreateParamString()].Value);
                    LoadProperty(PrimaryIdProperty, cmd.Parameters[TableEnums.CSLA_IndentPaymentMode_InsertParameter.NewIndentPaymentModeId.CreateParamString()].Value);

                }
            }
        }

        protected void Child_Update()
        {            
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.Connection.CreateCommand())
                {
                    SQLIndentPaymentMode.Update.PrepareSqlCommand(cmd);

                    // The row is identified by its id and the timestamp from the last fetch or
                    // save; a new timestamp comes back through the output parameter below.
                    cmd.Parameters.AddWithValue(TableEnums.CSLA_IndentPaymentMode_UpdateParameter.IndentPaymentModeId.CreateParamString(), ReadProperty(PrimaryIdProperty));
                    cmd.Parameters.AddWithValue(TableEnums.CSLA_IndentPaymentMode_UpdateParameter.TIMESTAMP.CreateParamString(), Timestamp);

                    cmd.Parameters.AddWithValue(TableEnums.CSLA_IndentPaymentMode_UpdateParameter.PaymentModeId.CreateParamString(), ReadProperty(PaymentModeIdProperty).HasValue ? (object)ReadProperty(PaymentModeIdProperty) : DBNull.Value);
                    cmd.Parameters.AddWithValue(TableEnums.CSLA_IndentPaymentMode_UpdateParameter.PaymentTarget.CreateParamString(), ReadProperty(PaymentTargetProperty));
                    cmd.Parameters.AddWithValue(TableEnums.CSLA_IndentPaymentMode_UpdateParameter.Skonto.CreateParamString(), ReadProperty(SkontoProperty));
                    cmd.Parameters.AddWithValue(TableEnums.CSLA_IndentPaymentMode_UpdateParameter.Description.CreateParamString(), ReadProperty(DescriptionProperty));
                    cmd.Parameters.AddWithValue(TableEnums.CSLA_IndentPaymentMode_UpdateParameter.Show.CreateParamString(), ReadProperty(ShowProperty));
                    cmd.Parameters.AddWithValue(TableEnums.CSLA_IndentPaymentMode_UpdateParameter.UseOwnShowValue.CreateParamString(), ReadProperty(UseOwnShowValueProperty));
                    Devart.Data.SqlServer.SqlParameter paramDeposit;
                    // As in Child_Insert, the scale follows the value, so a Deposit of 12.5 is
                    // sent with scale 1 and a Deposit of 0 with scale 0.
                    paramDeposit = cmd.Parameters.Add("Deposit", Devart.Data.SqlServer.SqlType.Decimal);
                    paramDeposit.Value = Deposit;
                    paramDeposit.Precision = 18;
                    paramDeposit.Scale = new System.Data.SqlTypes.SqlDecimal(Convert.ToDecimal(Deposit)).Scale;

                    Devart.Data.SqlServer.SqlParameter paramNewTimestamp = cmd.Parameters.AddWithValue(TableEnums.CSLA_IndentPaymentMode_UpdateParameter.NewTIMESTAMP.CreateParamString(), Timestamp);
                    paramNewTimestamp.Direction = System.Data.ParameterDirection.Output;
                    paramNewTimestamp.SqlType = Devart.Data.SqlServer.SqlType.Timestamp;

                    cmd.ExecuteNonQuery();

                    // Storing the returned timestamp means the next update or delete sends the
                    // current value instead of the one from before this update.
                    Timestamp = (byte[])(cmd.Parameters[TableEnums.CSLA_IndentPaymentMode_UpdateParameter.NewTIMESTAMP.CreateParamString()].Value);
                }
            }
        }

        protected void Child_DeleteSelf()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.Connection.CreateCommand())
                {
                    SQLIndentPaymentMode.Delete.PrepareSqlCommand(cmd);

                    // Delete sends only the timestamp and the id, with parameter names taken from
                    // the column enum rather than from a delete-parameter enum.
                    cmd.Parameters.AddWithValue(TableEnums.IndentPaymentModeColumns.TIMESTAMP.CreateParamString(), Timestamp);
                    cmd.Parameters.AddWithValue(TableEnums.IndentPaymentModeColumns.IndentPaymentModeId.CreateParamString(), this.ReadProperty(PrimaryIdProperty));

                    cmd.ExecuteNonQuery();
                }
            }

        }
        #endregion
    }
}
