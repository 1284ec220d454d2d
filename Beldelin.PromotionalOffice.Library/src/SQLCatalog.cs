/*
 * Holds the prepared command definitions for the Catalog table. It covers a text query listing
 * catalogs by reference type, stored procedures for create and update, and a text delete.
 */
using System.Data;

using Pro = Beldelin.PromotionalOffice.Library.TableEnums;
using POH = Beldelin.PromotionalOffice.Library.Helpers;

namespace Beldelin.PromotionalOffice.Library
{
    internal class SQLCatalog
    {
        public SQLCatalog()
        {

        }

        #region Static SQL

        internal static POH.SQLParams GetList = POH.SQLParams.Create("SELECT * FROM Catalog WHERE PrimaryReferenceTypeId = @PrimaryReferenceType",
            CommandType.Text);

        internal static POH.SQLParams CreateNew = POH.SQLParams.Create(Pro.StoredProcedures.CSLA_Catalog_CreateNew.ToString(), CommandType.StoredProcedure);
        internal static POH.SQLParams Update = POH.SQLParams.Create(Pro.StoredProcedures.CSLA_Catalog_Update.ToString(), CommandType.StoredProcedure);
        /// <summary>
        /// The row is deleted only when its TIMESTAMP still matches the value read earlier. If the
        /// row has changed since then, no row is affected.
        /// </summary>
        internal static POH.SQLParams Delete = POH.SQLParams.Create("DELETE FROM Catalog WHERE CatalogId = @CatalogId and TIMESTAMP = @TIMESTAMP",
            CommandType.Text);

        #endregion
    }
}
