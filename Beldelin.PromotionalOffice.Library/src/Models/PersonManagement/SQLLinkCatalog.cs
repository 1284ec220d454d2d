/*
 * Holds the catalog-link commands for delete, insert and update, each a stored-procedure call
 * whose name is the matching StoredProcedures enum member. The empty public constructor adds
 * nothing, since every member is static.
 */
using System.Data;
using System.Data.SqlClient;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    class SQLLinkCatalog
    {
        public SQLLinkCatalog()
        {
            
        }

        internal static SQLParams Delete = SQLParams.Create(StoredProcedures.CSLA_LinkCatalog_Delete.ToString(), CommandType.StoredProcedure);

        internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_LinkCatalog_Insert.ToString(), CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create(StoredProcedures.CSLA_LinkCatalog_Update.ToString(), CommandType.StoredProcedure);
    }
}
