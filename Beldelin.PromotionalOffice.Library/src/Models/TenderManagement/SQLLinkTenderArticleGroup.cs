/*
 * Holds the single stored-procedure command that inserts a link between a tender and an article
 * group.
 */
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;
using System.Data;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
    class SQLLinkTenderArticleGroup
    {
        public SQLLinkTenderArticleGroup()
        {
        }

        internal static SQLParams CreateNew = SQLParams.Create((StoredProcedures.CSLA_LinkTenderArticleGroup_Insert).ToString(), CommandType.StoredProcedure);
    }
}
