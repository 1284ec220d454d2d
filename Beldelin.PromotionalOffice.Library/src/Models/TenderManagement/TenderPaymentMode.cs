/*
 * Loads and saves the payment modes of a tender as CSLA child objects. Rows are read from a data
 * reader in Child_Fetch. Child_Insert, Child_Update and Child_DeleteSelf each open a connection
 * through the connection manager and run a prepared SQL command. The Timestamp byte array travels
 * with every write: fetch loads it, insert and update send it and store the new value the database
 * returns, and delete sends it back. An insert takes its tender id from the owner of the parent
 * list, not from TenderId.
 */
using System;
using System.IO;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement.Queries;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
  [Serializable]
  public class TenderPaymentMode: AssignedPaymentMode<TenderPaymentMode>
  {
    /// <summary>
    /// Setting TenderId goes through SetProperty, which runs rules and change tracking. Child_Fetch
    /// fills it with LoadProperty, which skips them.
    /// </summary>
    internal static readonly PropertyInfo<long> TenderIdProperty = RegisterProperty<long>(p => p.TenderId);

    public long TenderId
    {
      get { return GetProperty(TenderIdProperty); }
      set { SetProperty(TenderIdProperty, value); }
    }

    /// <summary>
    /// Columns are read by position, so the query must return them in this order: id, tender id,
    /// payment mode id, target, skonto, show, description, timestamp at 7 and the own-show flag at
    /// 8. Deposit alone is read by column name.
    /// </summary>
    protected void Child_Fetch(SafeDataReader reader)
    {
      LoadProperty(PrimaryIdProperty, reader.GetInt64(0));
      LoadProperty(TenderIdProperty, reader.GetInt64(1));
      // Read as an untyped value because the payment mode id is nullable; the save methods test
      // HasValue on it.
      LoadProperty(PaymentModeIdProperty, reader.GetValue(2));
      LoadProperty(PaymentTargetProperty, reader.GetByte(3));
      LoadProperty(SkontoProperty, reader.GetByte(4));
      LoadProperty(ShowProperty, reader.GetString(5));
      LoadProperty(DescriptionProperty, reader.GetString(6));
      LoadProperty(UseOwnShowValueProperty, reader.GetBoolean(8));
      LoadProperty(DepositProperty, reader.GetDecimal("Deposit"));
      Timestamp = (byte[])reader.GetValue(7);
      // LoadProperty runs no rules, so the rules are checked once here after all fields are set.
      BusinessRules.CheckRules();
    }

    /// <summary>
    /// Throws before touching the database unless the parent is a TenderPaymentModeList, because
    /// the tender id comes from that list's owner.
    /// </summary>
    protected void Child_Insert()
    {
      var list = Parent as TenderPaymentModeList;
      if (list == null)
      {
        throw new InvalidDataException("ParentIsNotATenderPaymentModeList");
      }

      using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
      {
        using (SqlCommand cmd = cm.Connection.CreateCommand())
        {
          SQLTenderPaymentMode.CreateNew.PrepareSqlCommand(cmd);
          
          // Uses the owning list's OwnerId, so a new row is tied to the list's owner whatever
          // TenderId holds.
          cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderPaymentMode_InsertParameter.TenderId), list.Owner.OwnerId);
          // A missing payment mode is sent as DBNull rather than as a boxed empty nullable.
          cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderPaymentMode_InsertParameter.PaymentModeId), ReadProperty(PaymentModeIdProperty).HasValue? (object)ReadProperty(PaymentModeIdProperty): DBNull.Value);
          cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderPaymentMode_InsertParameter.PaymentTarget), ReadProperty(PaymentTargetProperty));
          cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderPaymentMode_InsertParameter.Skonto), ReadProperty(SkontoProperty));
          cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderPaymentMode_InsertParameter.Show), ReadProperty(ShowProperty));
          cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderPaymentMode_InsertParameter.Description), ReadProperty(DescriptionProperty));
          cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderPaymentMode_InsertParameter.UseOwnShowValue), ReadProperty(UseOwnShowValueProperty));

          SqlParameter param;
          // Precision is fixed at 18 and the scale is taken from the value itself. For example,
          // 12.50m has a scale of 2, so the parameter carries two decimal places.
          SqlParameter depositParam = cmd.Parameters.Add("Deposit", SqlType.Decimal);
          depositParam.Value = Deposit;
          depositParam.Precision = 18;
          depositParam.Scale = new System.Data.SqlTypes.SqlDecimal(Deposit).Scale;
          // The current id is only an input placeholder. The procedure writes the new id into this
          // output parameter.
          param = cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderPaymentMode_InsertParameter.NewTenderPaymentModeId), ReadProperty(PrimaryIdProperty));
          param.Direction = System.Data.ParameterDirection.Output;
          param = cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderPaymentMode_InsertParameter.NewTIMESTAMP), Timestamp);
          param.Direction = System.Data.ParameterDirection.Output;
          // Typing the parameter as Timestamp gives the returned row version the right SQL type.
          param.SqlType = SqlType.Timestamp;
          cmd.ExecuteNonQuery();
          // Output values can only be read after execution. The id is stored with LoadProperty, so
          // no rules or change tracking run.
          Timestamp = (byte[])cmd.Parameters[SQLParams.CreateParamString(CSLA_TenderPaymentMode_InsertParameter.NewTIMESTAMP)].Value;
          LoadProperty(PrimaryIdProperty, cmd.Parameters[SQLParams.CreateParamString(CSLA_TenderPaymentMode_InsertParameter.NewTenderPaymentModeId)].Value);
        }
      }
    }

    /// <summary>
    /// Sends the id together with the timestamp loaded earlier, then keeps the new timestamp from
    /// NewTIMESTAMP so the next save sends the current value. TenderId is not sent, so an update
    /// leaves the row on its tender.
    /// </summary>
    protected void Child_Update()
    {
      using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
      {
        using (SqlCommand cmd = cm.Connection.CreateCommand())
        {
          SQLTenderPaymentMode.Update.PrepareSqlCommand(cmd);
          cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderPaymentMode_UpdateParameter.TenderPaymentModeId), ReadProperty(PrimaryIdProperty));
          cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderPaymentMode_UpdateParameter.TIMESTAMP), Timestamp);
          cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderPaymentMode_UpdateParameter.PaymentModeId), ReadProperty(PaymentModeIdProperty).HasValue ? (object)ReadProperty(PaymentModeIdProperty) : DBNull.Value);
          cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderPaymentMode_UpdateParameter.PaymentTarget), ReadProperty(PaymentTargetProperty));
          cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderPaymentMode_UpdateParameter.Skonto), ReadProperty(SkontoProperty));
          cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderPaymentMode_UpdateParameter.Description), ReadProperty(DescriptionProperty));
          cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderPaymentMode_UpdateParameter.Show), ReadProperty(ShowProperty));
          cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderPaymentMode_UpdateParameter.UseOwnShowValue), ReadProperty(UseOwnShowValueProperty));
          SqlParameter param;
          // The Deposit parameter is set up the same way as in Child_Insert.
          SqlParameter depositParam = cmd.Parameters.Add("Deposit", SqlType.Decimal);
          depositParam.Value = Deposit;
          depositParam.Precision = 18;
          depositParam.Scale = new System.Data.SqlTypes.SqlDecimal(Deposit).Scale;
          param = cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_TenderPaymentMode_UpdateParameter.NewTIMESTAMP), Timestamp);
          param.Direction = System.Data.ParameterDirection.Output;
          param.SqlType = SqlType.Timestamp;
          cmd.ExecuteNonQuery();
          Timestamp = (byte[])cmd.Parameters[SQLParams.CreateParamString(CSLA_TenderPaymentMode_UpdateParameter.NewTIMESTAMP)].Value;
        }
      }
    }

    /// <summary>
    /// Selects the row by id and the timestamp this object holds.
    /// </summary>
    protected void Child_DeleteSelf()
    {
      using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
      {
        using (SqlCommand cmd = cm.Connection.CreateCommand())
        {
          SQLTenderPaymentMode.Delete.PrepareSqlCommand(cmd);
          cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TenderPaymentModeColumns.TIMESTAMP), Timestamp);
          cmd.Parameters.AddWithValue(SQLParams.CreateParamString(TenderPaymentModeColumns.TenderPaymentModeId), ReadProperty(PrimaryIdProperty));
          cmd.ExecuteNonQuery();
        }
      }
    }
  }

  /// <summary>
  /// Adds no members of its own; its behaviour comes from AssignedPaymentModeList. Child_Insert
  /// requires this type as the parent.
  /// </summary>
  [Serializable]
  public class TenderPaymentModeList : AssignedPaymentModeList<TenderPaymentModeList, TenderPaymentMode>
  {

  }
}
