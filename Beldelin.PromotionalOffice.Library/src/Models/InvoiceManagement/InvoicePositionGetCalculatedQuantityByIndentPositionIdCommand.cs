/*
 * Asks a stored procedure for the calculated quantity of one indent position and exposes it as a
 * Quantity in Result. The command is built with the position id and run through the CSLA data
 * portal, which calls DataPortal_Execute. That method binds the id as input, reads the amount and
 * unit from two output parameters, and converts the amount. Result stays null when the procedure
 * returns no amount.
 */
using System;
using System.Data;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement.Queries;

namespace Beldelin.PromotionalOffice.Library.Models.InvoiceManagement
{
    [Serializable()]
    internal class InvoicePositionGetCalculatedQuantityByIndentPositionIdCommand : POCommandBase<InvoicePositionGetCalculatedQuantityByIndentPositionIdCommand>
    {
        #region Business properties

        private Quantity _result;
        public Quantity Result { get { return _result; } }

        private readonly long _indentPositionId;

        #endregion

        #region Factory Methods

        public InvoicePositionGetCalculatedQuantityByIndentPositionIdCommand(long indentPositionId)
        {
            _indentPositionId = indentPositionId;
        }

        #endregion

        #region DataAccess

        protected override void DataPortal_Execute()
        {
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                using (SqlCommand cmd = cm.CreateCommand())
                {
                    SQLInvoicePosition.GetCalculatedQuantityByIndentPositionId.PrepareSqlCommand(cmd);

                    // Parameter names must match the stored procedure's declared parameters.
                    cmd.Parameters.Add("IndentPositionId", SqlType.BigInt).Value = _indentPositionId;

                    SqlParameter parQuantityAmount = cmd.Parameters.Add("QuantityAmount", SqlType.Decimal);
                    // Output is read as decimal(19,6).
                    parQuantityAmount.Precision = 19;
                    parQuantityAmount.Scale = 6;
                    parQuantityAmount.Direction = ParameterDirection.Output;

                    // The unit comes back as a name of up to 20 characters, looked up through
                    // UnitRepository.
                    SqlParameter parQuantityUnit = cmd.Parameters.Add("QuantityUnit", SqlType.VarChar, 20);
                    parQuantityUnit.Direction = ParameterDirection.Output;

                    cmd.ExecuteNonQuery();

                    // A DBNull amount leaves _result null, so callers must handle a missing
                    // result.
                    if (cmd.Parameters["QuantityAmount"].Value != DBNull.Value)
                    {
                        decimal quantityAmount = (decimal)cmd.Parameters["QuantityAmount"].Value;
                        // Assumes a unit is returned whenever an amount is; a DBNull unit would
                        // fail this cast.
                        string quantityUnitString = (string)cmd.Parameters["QuantityUnit"].Value;
                        Unit quantityUnit = UnitRepository.GetUnit(quantityUnitString);
                        Unit baseUnit = UnitRepository.GetBaseUnit(quantityUnit.UnitType);

                        // The amount is treated as expressed in the base unit of the returned
                        // unit's type, then converted into the returned unit.
                        _result = new Quantity(quantityAmount, baseUnit).ConvertUnit(quantityUnit);
                    }
                }
            }
        }

        #endregion
    }
}
