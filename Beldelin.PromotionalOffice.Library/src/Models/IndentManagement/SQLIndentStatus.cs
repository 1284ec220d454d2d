/*
 * Defines the one command that lists general indent statuses, a stored procedure created once when
 * the class is first used.
 */
using System.Data;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement;

internal class SQLIndentStatus
{
    internal static SQLParams GetList = SQLParams.Create(StoredProcedures.CSLA_IndentGeneralStatus_Select.ToString(), CommandType.StoredProcedure);
}
