/*
 * Holds the shared command settings for invoice positions: inserting a position and getting a
 * calculated quantity by indent position id, both run as stored procedures named from
 * StoredProcedures enum values.
 */
using System.Data;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.InvoiceManagement.Queries
{
    internal class SQLInvoicePosition
    {
        public SQLInvoicePosition() { }

        internal static SQLParams Insert = SQLParams.Create(StoredProcedures.CSLA_InvoicePosition_Insert.ToString(),
                                                         CommandType.StoredProcedure);
        internal static SQLParams GetCalculatedQuantityByIndentPositionId = SQLParams.Create(
            StoredProcedures.CSLA_GetCalculatedQuantityByIndentPositionId.ToString(), CommandType.StoredProcedure);

    }

}
