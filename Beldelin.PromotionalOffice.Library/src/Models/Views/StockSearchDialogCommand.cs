/*
 * Runs a stock search on the data portal side. It builds a WHERE clause from the
 * StockSearchDialogArgument, and adds an optional location filter and a free-text match to fixed
 * base conditions. It then joins StockListView to the article names in the user's language. The
 * command text and its two parameters are run through StockOverviewList.CreateFromSearch, and the
 * resulting list is stored in Result for the caller to read after DataPortal.Execute.
 */
using System;
using System.Data;
using System.Text;

using Csla;
using Csla.Data;

using Devart.Data.SqlServer;

using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Views.SearchArguments;

namespace Beldelin.PromotionalOffice.Library.Models.Views
{
    [Serializable]
    internal class StockSearchDialogCommand : StockSearchBaseCommand
    {
        /// <summary>
        /// This hides the base property with a typed view of it. It is null if the base holds a
        /// different argument type, which the constructor's parameter type prevents.
        /// </summary>
        private StockSearchDialogArgument SearchArgument => base.SearchArgument as StockSearchDialogArgument;

        internal StockSearchDialogCommand(StockSearchDialogArgument myArgument) : base(myArgument)
        {
        }

        protected override void DataPortal_Execute()
        {
            // The connection comes from Database.GetConnectionManager, and disposing the manager
            // at the end of the using block releases it.
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                using (SqlCommand cmd = cm.CreateCommand())
                {
                    // These base conditions apply to every search. They drop rows whose total is 0
                    // in an area whose name starts with "Auto", and they keep only locations
                    // flagged IsActiv = 1. Because criteria is never empty after this, the later
                    // Length checks always add " AND ".
                    StringBuilder criteria = new StringBuilder();
// ReSharper disable StringLiteralTypo
                    criteria.AppendLine("  NOT (\r\n" +
                                        "                                                            [StockListView].[StockAmountTotalAmount] = 0\r\n" +
                                        "                                                        AND\r\n" +
                                        "                                                            [StockListView].[StorageAreaName] LIKE 'Auto%'\r\n" +
                                        "                                                    )\r\n" +
                                        "                                                AND\r\n" +
                                        "\t\t\t\t\t\t\t\t\t\t\t\t\t[StorageLocationId] IN (SELECT [StorageLocationId] FROM [StorageLocation] WHERE [IsActiv] = 1)");


                    // Common Search
                    if (SearchArgument.StorageLocationId != 0)
                    {
                        // The location id is an int formatted straight into the SQL text, not a
                        // parameter. For example, 7 appends " AND [StorageLocationId] = 7", and 0
                        // skips the filter entirely.
                        if (criteria.Length != 0) criteria.AppendFormat(" AND ");
                        criteria.AppendFormat("[StorageLocationId] = {0}", SearchArgument.StorageLocationId);
                    }

                    // Freitexsuche
                    if (!string.IsNullOrEmpty(SearchArgument.SearchString))
                    {
                        // A row matches if any of these fields contains the search text: location
                        // name, area name, article number, article name, color name, size name or
                        // EAN code.
                        if (criteria.Length != 0) criteria.AppendFormat(" AND ");
                        criteria.AppendLine("(");
                        criteria.AppendLine("[StorageLocationName] LIKE @SearchString");
                        criteria.AppendLine(" OR ");
                        criteria.AppendLine("[StorageAreaName] LIKE @SearchString");
                        criteria.AppendLine(" OR ");
                        criteria.AppendLine("[ArticleNumber] LIKE @SearchString");
                        criteria.AppendLine(" OR ");
                        criteria.AppendLine("[ArticleLanguage].Value LIKE @SearchString");
                        criteria.AppendLine(" OR ");
                        // Color and size names are resolved per row through database functions in
                        // the user's language, using the same @LanguageId as the join.
                        criteria.AppendLine("[dbo].GetColorNameByColorId ([ColorId],@LanguageId) LIKE @SearchString");
                        criteria.AppendLine(" OR ");
                        criteria.AppendLine("[dbo].GetSizeNameBySizeId ([SizeId],@LanguageId) LIKE @SearchString");
                        criteria.AppendLine(" OR ");
                        criteria.AppendLine("[EanCode] LIKE @SearchString");
                        criteria.AppendLine(")");
                    }

                    // Build Command Text
                    StringBuilder select = new StringBuilder();
                    // The column order here defines the ordinals that
                    // StockOverviewItem.FetchObject reads. ArticleId sits at position 16, and
                    // ArticleName comes from the join.
                    select.AppendLine("\r\n" +
                                      "SELECT\r\n" +
                                      "    [StockListView].[StorageLocationId],\r\n" +
                                      "    [StockListView].[StorageLocationName],\r\n" +
                                      "    [StockListView].[StorageAreaId],\r\n" +
                                      "    [StockListView].[StorageAreaName],\r\n" +
                                      "    [StockListView].[ArticleNumber],\r\n" +
                                      "    [StockListView].[MyArticleNumber],\r\n" +
                                      "    [StockListView].[StockAmountTotalAmount],\r\n" +
                                      "    [StockListView].[StockAmountTotalUnit],\r\n" +
                                      "    [StockListView].[Notice],\r\n" +
                                      "    [StockListView].[AmountInUseAmount],\r\n" +
                                      "    [StockListView].[AmountInUseUnit],\r\n" +
                                      "    [StockListView].[StockIsInUse],\r\n" +
                                      "    [StockListView].[LinkArticleColorSizeId],\r\n" +
                                      "    [StockListView].[HasBetterment],\r\n" +
                                      "    [StockListView].[HandleLACS],\r\n" +
                                      "    [StockListView].[EanCode],\r\n" +
                                      "    [StockListView].[ArticleId],\r\n" +
                                      "    [StockListView].[ColorId],\r\n" +
                                      "    [StockListView].[SizeId],\r\n" +
                                      "    [ArticleLanguage].Value AS ArticleName,\r\n" +
                                      "    [StockListView].[StockPrice]\r\n" +
                                      "FROM\r\n" +
                                      "    StockListView\r\n" +
                                      "        LEFT OUTER JOIN [ArticleLanguage]\r\n" +
                                      "            ON\r\n" +
                                      "                    [ArticleLanguage].[ArticleId] = [StockListView].[ArticleId]\r\n" +
                                      "                AND\r\n" +
                                      "                    [ArticleLanguage].[ArticleLanguageTypeId] = 1\r\n" +
                                      "                AND\r\n" +
                                      "                    [ArticleLanguage].[Language] = @LanguageId\r\n" +
                                      "                AND\r\n" +
                                      "                    [ArticleLanguage].[IsBase] = 1");

                    // The LEFT OUTER JOIN keeps stock rows that have no base article text for the
                    // language. For those rows, ArticleName is null and cannot match the article
                    // name test.
                    if (criteria.Length != 0) select.AppendFormat(" WHERE {0}", criteria);
                    // ReSharper restore StringLiteralTypo

                    cmd.CommandText = select.ToString();
                    cmd.CommandType = CommandType.Text;
                    // The text is wrapped for a contains match, so "red" becomes "%red%". Any % or
                    // _ that the user types keeps its LIKE meaning. The parameter is added even
                    // when the search string is empty and unused.
                    string searchstring = string.Format("%{0}%", SearchArgument.SearchString);
                    cmd.Parameters.AddWithValue("@SearchString", searchstring);
                    // ReSharper disable Asp.NotResolved
                    cmd.Parameters.Add("@LanguageId", SqlType.NVarChar, 15).Value =
                        (Language)PromotionalOfficePrincipalBase.User.Language.Culture.TwoLetterISOLanguageName;
                    // ReSharper restore Asp.NotResolved
                    Result = StockOverviewList.CreateFromSearch(cmd);
                }
            }
        }
    }
}
