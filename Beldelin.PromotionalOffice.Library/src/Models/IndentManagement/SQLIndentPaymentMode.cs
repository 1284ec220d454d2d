/*
 * Holds the commands for saving indent payment modes: insert and update call stored procedures,
 * while delete is inline SQL.
 */
using System.Data;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement;

internal class SQLIndentPaymentMode
{
    internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_IndentPaymentMode_Insert.ToString(), CommandType.StoredProcedure);
    internal static SQLParams Update = SQLParams.Create(StoredProcedures.CSLA_IndentPaymentMode_Update.ToString(), CommandType.StoredProcedure);
    internal static SQLParams Delete = SQLParams.Create($"DELETE FROM [{nameof(IndentPaymentMode)}] WHERE [{nameof(IndentPaymentModeColumns.IndentPaymentModeId)}] = @{nameof(IndentPaymentModeColumns.IndentPaymentModeId)}", CommandType.Text);
}
