/*
 * Holds the prepared insert and update stored-procedure commands for position language rows,
 * shared as static fields by the code that saves those rows.
 */
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;
using System.Data;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    class SQLBettermentPositionLanguage
    {
        public SQLBettermentPositionLanguage()
        {
        }

        internal static SQLParams CreateNew = SQLParams.Create((StoredProcedures.CSLA_PositionLanguage_Insert).ToString(), CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create((StoredProcedures.CSLA_PositionLanguage_Update).ToString(), CommandType.StoredProcedure);
    }
}
