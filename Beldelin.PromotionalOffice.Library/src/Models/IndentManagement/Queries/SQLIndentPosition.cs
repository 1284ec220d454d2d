/*
 * Supplies the command definitions for indent positions, each pairing a stored-procedure name with
 * CommandType.StoredProcedure through SQLParams.Create so callers can prepare a command from it.
 */
using System.Data;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement.Queries;

internal static class SQLIndentPosition
{
    /// <summary>
    /// These are expression-bodied properties, so every read builds a fresh SQLParams instead of
    /// sharing one instance.
    /// </summary>
    internal static SQLParams GetDetailById => SQLParams.Create(StoredProcedures.CSLA_IndentPositionView_GetByArticleIdColorIdSizeIdQuantityLanguageId.ToString(), CommandType.StoredProcedure);
    internal static SQLParams GetByLinkArticleColorSizeIdId => SQLParams.Create(StoredProcedures.CSLA_Indent_SelectArticleForPosition.ToString(), CommandType.StoredProcedure);
    internal static SQLParams CreateNew => SQLParams.Create(StoredProcedures.CSLA_IndentPosition_Insert.ToString(), CommandType.StoredProcedure);
    internal static SQLParams UpdateIndentPositionIds => SQLParams.Create(StoredProcedures.CSLA_UpdateIndentPositionIds_update.ToString(), CommandType.StoredProcedure);

}
