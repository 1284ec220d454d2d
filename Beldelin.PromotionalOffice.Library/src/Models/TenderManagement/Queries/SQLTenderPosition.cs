namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement.Queries
{
    using System.Data;
    using Beldelin.PromotionalOffice.Library.Helpers;
    using Beldelin.PromotionalOffice.Library.TableEnums;

    /// <summary>
    /// This class contains SQL statements for TenderPosition
    /// </summary>
    internal static class SQLTenderPosition
    {
        /// <summary>
        /// Gets a SQL to Select a TenderPosition view by article, color, size, quantity and language.
        /// </summary>
        /// <value>SQLParams</value>
        internal static SQLParams GetDetailById
        {
            get
            {
                // Create runs on every read of this property, unlike the static fields in the
                // other query classes, which are created once when the class initializes and then
                // shared by every caller.
                return SQLParams.Create(StoredProcedures.CSLA_TenderPositionView_GetByArticleIdColorIdSizeIdQuantityLanguageId.ToString(), CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Gets a SQL to Select <see cref="TenderArticleSearchView"/>.
        /// </summary>
        /// <value>SQLParams</value>
        internal static SQLParams GetByLinkArticleColorSizeIdId
        {
            get
            {
                // The enum member's name, taken with ToString, is the stored procedure name. This
                // is the same procedure SQLTenderBetterment.GetByLinkArticleColorSizeIdId uses, so
                // renaming the enum member affects both.
                return SQLParams.Create(StoredProcedures.CSLA_Tender_SelectArticleForPosition.ToString(), CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// SQL Query Parameters object to get a new <see cref="TenderPosition"/>Id
        /// </summary>
        /// <value>SQLParams</value>
        internal static SQLParams CreateNew
        {
            get
            {
                return SQLParams.Create(StoredProcedures.CSLA_TenderPosition_Insert.ToString(), CommandType.StoredProcedure);
            }
        }
    }
}
