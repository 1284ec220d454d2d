/*
 * Holds the command descriptions for links between articles and their colour and size
 * combinations: insert, update and delete for an article, plus a search by article number or EAN.
 * All four are stored procedures whose names are the text of TableEnums members, paired with
 * CommandType.StoredProcedure.
 */
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement.Queries
{
    using System.Transactions;
    using Csla;
    using Beldelin.PromotionalOffice.Library;
    using Helpers;

    internal class SQLLinkArticleColorSize
    {
        internal static SQLParams CreateNew = SQLParams.Create(TableEnums.StoredProcedures.CSLA_LinkArticleColorSize_InsertForArticle.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Update = SQLParams.Create(TableEnums.StoredProcedures.CSLA_LinkArticleColorSize_UpdateForArticle.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams Delete = SQLParams.Create(TableEnums.StoredProcedures.CSLA_LinkArticleColorSize_DeleteForArticle.ToString(), System.Data.CommandType.StoredProcedure);

        internal static SQLParams SearchArticleNumberOrEAN = SQLParams.Create(TableEnums.StoredProcedures.CSLA_LinkArticleColorSize_SearchArticleNumberOrEAN.ToString(), System.Data.CommandType.StoredProcedure);



    }

}
