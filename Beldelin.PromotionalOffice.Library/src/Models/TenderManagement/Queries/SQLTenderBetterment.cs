namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement.Queries
{
    using System.Data;
    using Beldelin.PromotionalOffice.Library.Helpers;
    using Beldelin.PromotionalOffice.Library.TableEnums;

    /// <summary>
    /// This class contains SQL statements for TenderBetterment
    /// </summary>
    internal static class SQLTenderBetterment
    {
        /// <summary>
        /// Gets a SQL to Select <see cref="TenderArticleSearchView"/>.
        /// </summary>
        /// <value>SQLParams</value>
        internal static SQLParams GetByLinkArticleColorSizeIdId = SQLParams.Create(StoredProcedures.CSLA_Tender_SelectArticleForPosition.ToString(), CommandType.StoredProcedure);

        /// <summary>
        /// SQL Query Parameters object to get a new <see cref="TenderBetterment"/>Id
        /// </summary>
        /// <value>SQLParams</value>
        internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_TenderBetterment_Insert.ToString(), CommandType.StoredProcedure);
    }
}
