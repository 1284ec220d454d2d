/*
 * Holds one shared SQLParams descriptor per indent stored procedure, each created once when the
 * class is first used from the procedure's enum member name and the StoredProcedure command type,
 * so the procedure names live in one place.
 */
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    internal static class SQLIndent
    {
        /// <summary>
        /// The string passed is the enum member name produced by ToString, so each enum member must
        /// match the procedure name in the database.
        /// </summary>
        internal static Beldelin.PromotionalOffice.Library.Helpers.SQLParams HistorySearch =
            Beldelin.PromotionalOffice.Library.Helpers.SQLParams.Create(StoredProcedures.CSLA_Indent_HistorySearch.ToString(), System.Data.CommandType.StoredProcedure);
        internal static Beldelin.PromotionalOffice.Library.Helpers.SQLParams CreateNew =
            Beldelin.PromotionalOffice.Library.Helpers.SQLParams.Create(StoredProcedures.CSLA_Indent_Insert.ToString(), System.Data.CommandType.StoredProcedure);
        internal static Beldelin.PromotionalOffice.Library.Helpers.SQLParams Update =
            Beldelin.PromotionalOffice.Library.Helpers.SQLParams.Create(StoredProcedures.CSLA_Indent_Update.ToString(), System.Data.CommandType.StoredProcedure);
        internal static Beldelin.PromotionalOffice.Library.Helpers.SQLParams GetDetailById =
            Beldelin.PromotionalOffice.Library.Helpers.SQLParams.Create(StoredProcedures.CSLA_Indent_GetDetailsById.ToString(), System.Data.CommandType.StoredProcedure);
        /// <summary>
        /// The field name differs from its procedure: AfterInsertChilds runs
        /// CSLA_IndentBettermentIndentDetails_CheckAndSet.
        /// </summary>
        internal static Beldelin.PromotionalOffice.Library.Helpers.SQLParams AfterInsertChilds =
            Beldelin.PromotionalOffice.Library.Helpers.SQLParams.Create(StoredProcedures.CSLA_IndentBettermentIndentDetails_CheckAndSet.ToString(), System.Data.CommandType.StoredProcedure);
        internal static Beldelin.PromotionalOffice.Library.Helpers.SQLParams Delete =
            Beldelin.PromotionalOffice.Library.Helpers.SQLParams.Create(StoredProcedures.CSLA_Indent_Delete.ToString(), System.Data.CommandType.StoredProcedure);
        internal static Beldelin.PromotionalOffice.Library.Helpers.SQLParams RefreshState =
            Beldelin.PromotionalOffice.Library.Helpers.SQLParams.Create(StoredProcedures.CSLA_Indent_RefreshState.ToString(), System.Data.CommandType.StoredProcedure);
        internal static Beldelin.PromotionalOffice.Library.Helpers.SQLParams UpdateIndentIds =
            Beldelin.PromotionalOffice.Library.Helpers.SQLParams.Create(StoredProcedures.CSLA_UpdateIndentIds_update.ToString(), System.Data.CommandType.StoredProcedure);
        internal static Beldelin.PromotionalOffice.Library.Helpers.SQLParams GetIndentIdsByOrderId =
            Beldelin.PromotionalOffice.Library.Helpers.SQLParams.Create(StoredProcedures.CSLA_IndentIds_GetByOrderId.ToString(), System.Data.CommandType.StoredProcedure);
        
        /// <summary>
        /// LinkFile uses CSLA_LinkFile, whose name carries no Indent prefix.
        /// </summary>
        internal static Beldelin.PromotionalOffice.Library.Helpers.SQLParams LinkFile =
            Beldelin.PromotionalOffice.Library.Helpers.SQLParams.Create(StoredProcedures.CSLA_LinkFile.ToString(), System.Data.CommandType.StoredProcedure);
    }
}
