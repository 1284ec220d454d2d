/*
 * Maps one payment mode of a credit note to and from a database row. It is a child object inside a
 * CreditNotePaymentModeList. Child_Fetch loads the columns of an open reader by position.
 * Child_Insert takes the credit note id from the owner of the parent list, then stores the new id
 * and row version. Child_Update matches on the id and the stored Timestamp, and throws if no row
 * is reported as changed. Every write replaces Timestamp with the value the database returns, so
 * the next update can match again.
 */
using System;
using System.Data;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Models.GutschriftManagement
{
    /// <summary>
    /// Zahlungsart die bei der Gutschrift verwendet wird
    /// </summary>
    [Serializable]
    public class CreditNotePaymentMode : AssignedPaymentMode<CreditNotePaymentMode>
    {

        #region Properties

        /// <summary>
        /// Objektvariable für das Feld CreditNoteId
        /// </summary>
        internal static readonly PropertyInfo<long> CreditNoteIdProperty = RegisterProperty<long>(p => p.CreditNoteId);
        /// <summary>
        /// bestimmt die Id der Gutschrift
        /// </summary>
        public long CreditNoteId
        {
            get { return GetProperty(CreditNoteIdProperty); }
            // SetProperty goes through the framework's rule checking and change tracking, unlike
            // the LoadProperty calls used when loading.
            set { SetProperty(CreditNoteIdProperty, value); }
        }

        #endregion

        #region Data Access

        /// <summary>
        /// wird verwendet um ein Objekt aus der Datenbank zu laden
        /// </summary>
        protected void Child_Fetch(SafeDataReader reader) {
            // Columns are read by position, so the SELECT that feeds this reader must return them
            // in this exact order: id, credit note id, payment mode id, target, skonto, show,
            // description, timestamp, use-own-show flag.
            LoadProperty(PrimaryIdProperty, reader.GetInt64(0));
            LoadProperty(CreditNoteIdProperty, reader.GetInt64(1));
            LoadProperty(PaymentModeIdProperty, reader.GetValue(2));//kann auch null sein
            LoadProperty(PaymentTargetProperty, reader.GetByte(3));
            LoadProperty(SkontoProperty, reader.GetByte(4));
            LoadProperty(ShowProperty, reader.GetString(5));
            LoadProperty(DescriptionProperty, reader.GetString(6));
            LoadProperty(UseOwnShowValueProperty, reader.GetBoolean(8));
            // Deposit is the only column looked up by name, so its position in the result does not
            // matter.
            LoadProperty(DepositProperty, reader.GetDecimal("Deposit"));
            //feld am schluss holen, siehe immer
            Timestamp = (byte[])reader.GetValue(7);
            
            // LoadProperty skips rule checks, so the rules are run once here so that broken rules
            // reflect the loaded values.
            BusinessRules.CheckRules();
        }

        /// <summary>
        /// wird verwendet um das Objekt in der Datenbank einzufügen
        /// </summary>
        protected void Child_Insert() {
            // The parent list is needed to reach its Owner, whose id is written as the
            // CreditNoteId column.
            var parentList = Parent as CreditNotePaymentModeList;
            if (parentList == null) {
                throw new System.IO.InvalidDataException("ParentIsNotACreditNotePaymentModeList");
            }
            using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> ocm = Database.GetConnectionManager()) {
                using (var cmd = ocm.Connection.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    // The new id comes from SCOPE_IDENTITY, the identity of this insert; the
                    // timestamp is then read back for that id.
                    cmd.CommandText = "\r\nINSERT INTO [CreditNotePaymentMode]\r\n        (\r\n         [CreditNoteId],\r\n         [PaymentModeId],\r\n         [PaymentTarget],\r\n         [Skonto],\r\n         [Show],\r\n         [Description],\r\n         [UseOwnShowValue],\r\n         [Deposit]\r\n        )\r\nVALUES\r\n        (\r\n         @CreditNoteId, -- CreditNoteId - bigint\r\n         @PaymentModeId, -- PaymentModeId - bigint\r\n         @PaymentTarget, -- PaymentTarget - tinyint\r\n         @Skonto, -- Skonto - tinyint\r\n         @Show, -- Show - varchar(20)\r\n         @Description, -- Description - varchar(80)\r\n         @UseOwnShowValue, -- UseOwnShowValue - bit\r\n         @Deposit  -- Deposit - decimal\r\n        )\r\n        \r\nSET @NewCreditNotePaymentModeId = SCOPE_IDENTITY();\r\n\r\nSELECT\r\n\t\t@NewTIMESTAMP = [TIMESTAMP]\r\nFROM\r\n\t\t[CreditNotePaymentMode]\r\nWHERE\r\n\t\t[CreditNotePaymentMode].[CreditNotePaymentModeId] = @NewCreditNotePaymentModeId";
                    // The CreditNoteId property of this object is not used here; the value comes
                    // from Owner.OwnerId. Owner throws InvalidDataException when the list's parent
                    // is not an IOwner.
                    cmd.Parameters.Add("CreditNoteId", Devart.Data.SqlServer.SqlType.BigInt).Value = parentList.Owner.OwnerId;
                    
                    // An empty PaymentModeId is sent as DBNull.Value. The cast to object lets the
                    // conditional mix a boxed long with DBNull.
                    cmd.Parameters.Add("PaymentModeId", Devart.Data.SqlServer.SqlType.BigInt).Value = (ReadProperty(PaymentModeIdProperty).HasValue ? (object) ReadProperty(PaymentModeIdProperty) : DBNull.Value) ;                    
                    cmd.Parameters.Add("PaymentTarget", Devart.Data.SqlServer.SqlType.TinyInt).Value = ReadProperty(PaymentTargetProperty);
                    cmd.Parameters.Add("Skonto", Devart.Data.SqlServer.SqlType.TinyInt).Value = ReadProperty(SkontoProperty);
                    cmd.Parameters.Add("Show", Devart.Data.SqlServer.SqlType.VarChar, 20).Value = ReadProperty(ShowProperty);
                    cmd.Parameters.Add("Description", Devart.Data.SqlServer.SqlType.VarChar, 80).Value = ReadProperty(DescriptionProperty);
                    cmd.Parameters.Add("UseOwnShowValue", Devart.Data.SqlServer.SqlType.Bit).Value = ReadProperty(UseOwnShowValueProperty);
                    // The decimal parameter gets precision 18 and takes its scale from the value
                    // itself. For example, a Deposit of 12.50 gives scale 2, and a Deposit of 3
                    // gives scale 0, so the stored digits are not cut.
                    var pDeposit = cmd.Parameters.Add("Deposit", Devart.Data.SqlServer.SqlType.Decimal);
                    pDeposit.Value = Deposit;
                    pDeposit.Precision = 18;
                    pDeposit.Scale = new System.Data.SqlTypes.SqlDecimal(Deposit).Scale;
                    //outputvalues
                    cmd.Parameters.Add("NewCreditNotePaymentModeId", Devart.Data.SqlServer.SqlType.BigInt).Direction  = ParameterDirection.Output;
                    // Together with the new id, this output returns the row version that later
                    // updates must match.
                    cmd.Parameters.Add("NewTIMESTAMP", Devart.Data.SqlServer.SqlType.Timestamp).Direction = ParameterDirection.Output;
                    // The INSERT, the SCOPE_IDENTITY assignment and the timestamp SELECT run as
                    // one batch on the same connection.
                    cmd.ExecuteNonQuery();

                    // The output values can only be read after execution. The id goes through
                    // LoadProperty so that setting it causes no rule or change side effects.
                    Timestamp = (byte[])cmd.Parameters["NewTIMESTAMP"].Value;
                    LoadProperty(PrimaryIdProperty, cmd.Parameters["NewCreditNotePaymentModeId"].Value);
                }
            }
        }

        /// <summary>
        /// wird verwendet um das Objekt in der Datenbank zu updaten
        /// </summary>
        protected void Child_Update() {
            using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> ocm = Database.GetConnectionManager()) {
                using (var cmd = ocm.Connection.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "\r\nUPDATE \r\n    [CreditNotePaymentMode]\r\nSET\r\n         [PaymentModeId] = @PaymentModeId,\r\n         [PaymentTarget] = @PaymentTarget,\r\n         [Skonto] = @Skonto,\r\n         [Show] = @Show,\r\n         [Description] = @Description,\r\n         [UseOwnShowValue] = @UseOwnShowValue,\r\n         [Deposit] = @Deposit\r\nWHERE\r\n    [CreditNotePaymentMode].[CreditNotePaymentModeId] = @CreditNotePaymentModeId AND [CreditNotePaymentMode].[TIMESTAMP] = @TIMESTAMP\r\n    \r\nSELECT\r\n\t\t@NewTIMESTAMP = [TIMESTAMP]\r\nFROM\r\n\t\t[CreditNotePaymentMode]\r\nWHERE\r\n\t\t[CreditNotePaymentMode].[CreditNotePaymentModeId] = @CreditNotePaymentModeId";
                    // The row is found by primary id and the row version read on fetch, so a row
                    // saved elsewhere since then is not overwritten.
                    cmd.Parameters.Add("CreditNotePaymentModeId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(PrimaryIdProperty);
                    // This is the row version from the last fetch, insert or update of this
                    // object; a stale value makes the WHERE clause match nothing.
                    cmd.Parameters.Add("TIMESTAMP", Devart.Data.SqlServer.SqlType.Timestamp).Value = Timestamp;
                    cmd.Parameters.Add("PaymentModeId", Devart.Data.SqlServer.SqlType.BigInt).Value = (ReadProperty(PaymentModeIdProperty).HasValue ? (object)ReadProperty(PaymentModeIdProperty) : DBNull.Value);
                    cmd.Parameters.Add("PaymentTarget", Devart.Data.SqlServer.SqlType.TinyInt).Value = ReadProperty(PaymentTargetProperty);
                    cmd.Parameters.Add("Skonto", Devart.Data.SqlServer.SqlType.TinyInt).Value = ReadProperty(SkontoProperty);
                    cmd.Parameters.Add("Show", Devart.Data.SqlServer.SqlType.VarChar, 20).Value = ReadProperty(ShowProperty);
                    cmd.Parameters.Add("Description", Devart.Data.SqlServer.SqlType.VarChar, 80).Value = ReadProperty(DescriptionProperty);
                    cmd.Parameters.Add("UseOwnShowValue", Devart.Data.SqlServer.SqlType.Bit).Value = ReadProperty(UseOwnShowValueProperty);
                    //outputvalues
                    cmd.Parameters.Add("NewTIMESTAMP", Devart.Data.SqlServer.SqlType.Timestamp).Direction = ParameterDirection.Output;
                    var pDeposit = cmd.Parameters.Add("Deposit", Devart.Data.SqlServer.SqlType.Decimal);
                    pDeposit.Value = Deposit;
                    pDeposit.Precision = 18;
                    pDeposit.Scale = new System.Data.SqlTypes.SqlDecimal(Deposit).Scale;
                    // A zero count is treated as the row having been changed or deleted since it
                    // was read, and the update is aborted with DBConcurrencyException.
                    if (cmd.ExecuteNonQuery() == 0)
                        throw new DBConcurrencyException("The payment mode was changed or removed by another user.");
                    // The new row version is kept so that a further save of the same object still
                    // passes the timestamp check.
                    Timestamp = (byte[])cmd.Parameters["NewTIMESTAMP"].Value;
                }
            }
        }

        #endregion

    }
}
