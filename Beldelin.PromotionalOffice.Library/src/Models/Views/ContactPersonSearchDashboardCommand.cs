/*
 * Runs the dashboard contact person search. It builds a WHERE clause from the argument's owner
 * filter and search string, queries ContactPersonListView with it, and stores the list built from
 * the command in Result. With no filter and no search string, the whole view is selected.
 */
using System;
using System.Data;
using System.Text;
using Beldelin.PromotionalOffice.DataLayer;

using Beldelin.PromotionalOffice.Library.Models.Views.SearchArguments;

namespace Beldelin.PromotionalOffice.Library.Models.Views
{
    [Serializable]
    internal class ContactPersonSearchDashboardCommand : ContactPersonSearchBaseCommand
    {
        /// <summary>
        /// Casts the stored base argument down to the dashboard type. The constructor accepts only
        /// this type, so the cast returns the argument that was passed in.
        /// </summary>
        private new ContactPersonSearchDashboardArgument SearchArgument
        {
            get
            {
                return (base.SearchArgument as ContactPersonSearchDashboardArgument);
            }
        }

        internal ContactPersonSearchDashboardCommand(ContactPersonSearchDashboardArgument myArgument) : base(myArgument)
        {
        }

        protected override void DataPortal_Execute()
        {
            using (var cn = Database.GetConnectionManager())
            {
                using (var cmd = cn.CreateCommand())
                {
                    var filter = new StringBuilder();
                    // Filter values without a case here add no owner-type condition.
                    switch (SearchArgument.Filter)
                    {
                        
                        case ContactPersonSearchDashboardFilter.OnlyCustomerContactPersons:
                            filter.AppendLine("[ContactPersonListView].[OwnerTypeId] = 2");
                            break;
                        case ContactPersonSearchDashboardFilter.OnlySupplierContactPersons:

                            filter.AppendLine("[ContactPersonListView].[OwnerTypeId] = 3");
                            break;
                        
                    }

                    // One shared parameter matches the search string as a substring in five
                    // columns. For example, "mai" is sent as @SearchString "%mai%".
                    if (!string.IsNullOrEmpty(SearchArgument.SearchString))
                    {
                        // AND is needed only when an owner-type condition comes before the search
                        // condition.
                        if (filter.Length > 0)
                        {
                            filter.AppendLine(" AND ");
                        }

                        filter.AppendLine("(");
                        filter.AppendLine("[FirstName] LIKE @SearchString");
                        filter.AppendLine("OR");
                        filter.AppendLine("[LastName] LIKE @SearchString");
                        filter.AppendLine("OR");
                        filter.AppendLine("[EMailValue] LIKE @SearchString");
                        filter.AppendLine("OR");
                        filter.AppendLine("[PhonenumberValue] LIKE @SearchString");
                        filter.AppendLine("OR");
                        filter.AppendLine("[OwnerName] LIKE @SearchString");
                        filter.AppendLine(")");
                    }

                    var sql = new StringBuilder("SELECT * FROM [ContactPersonListView]");

                    if (filter.Length > 0)
                    {
                        sql.AppendFormat(" WHERE {0}", filter);
                    }

                    cmd.CommandText = sql.ToString();
                    cmd.CommandType = CommandType.Text;

                    // The parameter is added even when the search string is empty. It is then
                    // "%%", and the SQL does not use it.
                    var searchString = string.Format("%{0}%", SearchArgument.SearchString);
                    cmd.Parameters.AddWithValue("@SearchString", searchString);

                    Result = ContactPersonOverviewList.CreateFromSearch(cmd);
                }
            }
        }
    }
}
