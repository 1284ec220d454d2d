/*
 * Holds two SQLParams stored-procedure descriptors for indent betterments, each created once from
 * its enum member name.
 */
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    internal static class SQLIndentBetterment
    {
        /// <summary>
        /// Despite the field name, this runs CSLA_Indent_SelectArticleForPosition.
        /// </summary>
        internal static Beldelin.PromotionalOffice.Library.Helpers.SQLParams GetByLinkArticleColorSizeIdId =
            Beldelin.PromotionalOffice.Library.Helpers.SQLParams.Create(StoredProcedures.CSLA_Indent_SelectArticleForPosition.ToString(), System.Data.CommandType.StoredProcedure);
        internal static Beldelin.PromotionalOffice.Library.Helpers.SQLParams CreateNew =
            Beldelin.PromotionalOffice.Library.Helpers.SQLParams.Create(StoredProcedures.CSLA_IndentBetterment_Insert.ToString(), System.Data.CommandType.StoredProcedure);
    }
}
