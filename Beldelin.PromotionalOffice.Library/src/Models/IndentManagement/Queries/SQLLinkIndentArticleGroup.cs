/*
 * Holds the prepared stored-procedure call used to insert a link between an indent and an article
 * group.
 */
using System.Data;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement.Queries
{
    internal class SQLLinkIndentArticleGroup
    {
        #region .ctor

        #endregion

        #region SQL Param

        internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_LinkIndentArticleGroup_Insert.ToString(), CommandType.StoredProcedure);


        #endregion
    }
}
