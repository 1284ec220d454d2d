/*
 * Holds two reusable SQLParams descriptions that name the stored procedures for inserting and
 * updating an order payment mode. Both run as CommandType.StoredProcedure.
 */
using System;
using System.Data;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement.Queries
{
    [Serializable]
    internal class SQLOrderPaymentMode
    {
        internal static SQLParams Insert = SQLParams.Create(
            StoredProcedures.CSLA_OrderPaymentMode_Insert.ToString(), CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create(
            StoredProcedures.CSLA_OrderPaymentMode_Update.ToString(), CommandType.StoredProcedure);
    }
}
