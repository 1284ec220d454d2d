/*
 * Defines the commands for tender-to-indent links: a stored-procedure insert, and an inline SELECT
 * of every column for one indent, bound through @IndentId.
 */
using System.Data;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement;

internal class SQLTenderToChangeIndent
{
    internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_TenderToChangeIndent_Insert.ToString(), CommandType.StoredProcedure);
    internal static SQLParams GetListByIndentId = SQLParams.Create($"SELECT * FROM [{nameof(TenderToChangeIndent)}] WHERE [{nameof(TenderToChangeIndent.IndentId)}] = @IndentId", CommandType.Text);
}
