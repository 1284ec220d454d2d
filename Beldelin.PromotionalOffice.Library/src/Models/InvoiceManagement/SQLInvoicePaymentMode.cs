/*
 * Holds the stored procedure command settings used to insert and update invoice payment modes.
 */
using System;
using System.Data;
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.DataLayer;
using SqlConnection = Devart.Data.SqlServer.SqlConnection;

namespace Beldelin.PromotionalOffice.Library.Models.InvoiceManagement
{
    [Serializable]
    internal class SQLInvoicePaymentMode
    {
        /// <summary>
        /// Both entries are built once, when the type loads, from the stored procedure enum names
        /// with CommandType.StoredProcedure.
        /// </summary>
        internal static SQLParams Insert = SQLParams.Create(TableEnums.StoredProcedures.CSLA_InvoicePaymentMode_Insert.ToString(), CommandType.StoredProcedure);
        internal static SQLParams Update = SQLParams.Create(TableEnums.StoredProcedures.CSLA_InvoicePaymentMode_Update.ToString(), CommandType.StoredProcedure);
    }
}
