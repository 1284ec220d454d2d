/*
 * Holds the stored-procedure definitions used to insert and save contact detail rows.
 */
using System.Data;
using Pro = Beldelin.PromotionalOffice.Library.TableEnums;
using POH = Beldelin.PromotionalOffice.Library.Helpers;

namespace Beldelin.PromotionalOffice.Library
{
    internal static class SQLContactDetail
    {
        #region Static SQL

        internal static POH.SQLParams CreateNew = POH.SQLParams.Create(Pro.StoredProcedures.CSLA_ContactDetail_Insert.ToString(), CommandType.StoredProcedure);
        /// <summary>
        /// Updates go through the SimpleSave procedure, not a procedure named Update.
        /// </summary>
        internal static POH.SQLParams Update = POH.SQLParams.Create(Pro.StoredProcedures.CSLA_ContactDetail_SimpleSave.ToString(), CommandType.StoredProcedure);


        #endregion
    }
}
