/*
 * Holds the command definitions for ContactPerson rows: stored procedures for insert, update,
 * lookup by id, lookup by owner and listing all rows, plus a text command for removal.
 */
using System.Data;
using Pro = Beldelin.PromotionalOffice.Library.TableEnums;
using POH = Beldelin.PromotionalOffice.Library.Helpers;

namespace Beldelin.PromotionalOffice.Library
{
    internal static class SQLContactPerson
    {
        #region Static SQL

        internal static POH.SQLParams CreateNew = POH.SQLParams.Create(Pro.StoredProcedures.CSLA_ContactPerson_Insert.ToString(), CommandType.StoredProcedure);
        internal static POH.SQLParams Update = POH.SQLParams.Create(Pro.StoredProcedures.CSLA_ContactPerson_Update.ToString(), CommandType.StoredProcedure);
        /// <summary>
        /// Removal does not delete the row. It sets IsBase to 0 on the matching ContactPerson, so
        /// the row stays in the table.
        /// </summary>
        internal static POH.SQLParams Delete = POH.SQLParams.Create("UPDATE ContactPerson SET IsBase = 0 WHERE ContactPersonId = @ContactPersonId", CommandType.Text);
        internal static POH.SQLParams GetDetailById = POH.SQLParams.Create(Pro.StoredProcedures.CSLA_ContactPerson_GetById.ToString(), CommandType.StoredProcedure);
        /// <summary>
        /// This procedure name carries no CSLA_ prefix, unlike the other entries.
        /// </summary>
        internal static POH.SQLParams GetByOwner = POH.SQLParams.Create(Pro.StoredProcedures._ContactPerson_GetByOwner.ToString(), CommandType.StoredProcedure);
        internal static POH.SQLParams GetAll = POH.SQLParams.Create(Pro.StoredProcedures.CSLA_ContactPerson_GetAll.ToString(), CommandType.StoredProcedure);

        #endregion
    }
}
