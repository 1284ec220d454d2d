/*
 * Runs the packing-list search as one SELECT over PackingListListView. It is filtered by the
 * argument's open/closed filter, an optional indent restriction and an optional free-text term,
 * each added to a shared WHERE builder and joined with AND. Unlike the commands with a static
 * Execute, this one has a public constructor and exposes its result through SearchResult, so the
 * caller runs it and then reads that property. Unknown filter or restriction names throw
 * NotImplementedException before any SQL is sent.
 */
#region

using System;
using System.Text;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

#endregion

namespace Beldelin.PromotionalOffice.Library.SearchModels.PackingList
{
    [Serializable]
    internal class PackingListSearchCommand : POCommandBase<PackingListSearchCommand>
    {
        private readonly PackingListSearchArgument searchArgument;

        /// <summary>
        /// Holds the list built by DataPortal_Execute. It is null until the command has run and can
        /// also be set from outside through SearchResult.
        /// </summary>
        private PackingListSearchResultList searchResult;

        public PackingListSearchCommand(PackingListSearchArgument searchArgument)
        {
            this.searchArgument = searchArgument;
        }

        public PackingListSearchResultList SearchResult
        {
            get { return searchResult; }
            set { searchResult = value; }
        }

        protected override void DataPortal_Execute()
        {
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                using (SqlCommand cmd = cm.CreateCommand())
                {
                    var sb = new StringBuilder();

                    //Default Filter
                    switch (searchArgument.SelectedFilter.FilterName)
                    {
                        case "PackingListFilterOption_All":
                            //nothing to do
                            break;
                        // Open and closed map to the IsClosed flag; the All option adds no
                        // condition.
                        case "PackingListFilterOption_OnlyOpen":
                            if (sb.Length != 0)
                            {
                                sb.AppendLine(" AND ");
                            }
                            sb.AppendLine("  [IsClosed] = 0");
                            break;
                        case "PackingListFilterOption_OnlyClosed":
                            if (sb.Length != 0)
                            {
                                sb.AppendLine(" AND ");
                            }
                            sb.AppendLine("  [IsClosed] = 1");
                            break;
                        default:
                            throw new NotImplementedException(string.Format("Filter {0} is not Implementet", searchArgument.SelectedFilter.FilterName));
                    }

                    //Additional Restrictions
                    switch (searchArgument.Restriction.RestrictionType)
                    {
                        // An empty type means no restriction; any unlisted type, or null, goes to
                        // default and throws.
                        case "":
                            //nothing to do
                            break;

                        // The indent restriction is an equality on the view's IndentId column,
                        // with the value passed as a parameter.
                        case "Indent":
                            if (sb.Length != 0)
                            {
                                sb.AppendLine(" AND ");
                            }
                            sb.AppendLine("[IndentId] = @IndentId");
                            cmd.Parameters.AddWithValue("@IndentId", searchArgument.Restriction.RestrictionValue);
                            break;
                        default:
                            throw new NotImplementedException(string.Format("Restriction {0} is not Implementet", searchArgument.Restriction.RestrictionType));
                    }

                    //Search String
                    if (!String.IsNullOrEmpty(searchArgument.SearchString))
                    {
                        if (sb.Length != 0)
                        {
                            sb.AppendLine(" AND ");
                        }

                        // Parentheses keep the three LIKE alternatives together. AND binds tighter
                        // than OR, so without them a preceding condition would apply only to the
                        // first alternative.
                        sb.AppendLine("(");
                        sb.AppendLine("  [PackerName] LIKE @SearchString");
                        sb.AppendLine("OR");
                        sb.AppendLine("  [PackingListNumber] LIKE @SearchString");
                        sb.AppendLine("OR");
                        sb.AppendLine("  [StorageLocationNameBackup] LIKE @SearchString");
                        sb.AppendLine(")");

                        // Surrounds the term with % so it matches anywhere; for example 'PL1'
                        // becomes '%PL1%'.
                        String searchString = String.Format("%{0}%", searchArgument.SearchString);
                        cmd.Parameters.AddWithValue("@SearchString", searchString);
                    }

                    StringBuilder commandBuilder = new StringBuilder();
                    commandBuilder.AppendLine("SELECT * FROM [PackingListListView]");
                    // Without any condition no WHERE is added, and the whole view is returned.
                    if (sb.Length != 0)
                    {
                        commandBuilder.AppendFormat(" WHERE {0}", sb);
                    }

                    cmd.CommandText = commandBuilder.ToString();

                    cmd.CommandType = System.Data.CommandType.Text;

                    // Built while the connection is still open inside both using blocks.
                    searchResult = PackingListSearchResultList.CreateFromSearch(cmd);
                }
            }
        }
    }
}
