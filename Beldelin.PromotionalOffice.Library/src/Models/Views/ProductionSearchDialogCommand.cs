/*
 * Runs the production search for the dialog. It combines an optional storage location condition
 * with an optional substring search over four columns, queries ProductionOverview, and stores the
 * list built from the command in Result. With neither condition, every row of the view is
 * selected.
 */
using System;
using System.Data;
using System.Text;
using Beldelin.PromotionalOffice.DataLayer;

using Beldelin.PromotionalOffice.Library.Models.Views.SearchArguments;

namespace Beldelin.PromotionalOffice.Library.Models.Views
{
    [Serializable]
    internal class ProductionSearchDialogCommand : ProductionSearchBaseCommand
    {
        /// <summary>
        /// Casts the stored base argument down to the dialog type, which is the only type the
        /// constructor accepts.
        /// </summary>
        private new ProductionSearchDialogArgument SearchArgument
        {
            get
            {
                return (base.SearchArgument as ProductionSearchDialogArgument);
            }
        }

        internal ProductionSearchDialogCommand(ProductionSearchDialogArgument myArgument) : base(myArgument)
        {
        }

        protected override void DataPortal_Execute()
        {
            using (var cn = Database.GetConnectionManager())
            {
                using (var cmd = cn.CreateCommand())
                {
                    var filter = new StringBuilder();
                    // A storage location id of 0 means no location restriction. Any other id is
                    // written straight into the SQL text.
                    if (SearchArgument.StorageLocationId != 0)
                    {
                        filter.AppendFormat("[StorageLocationId] = {0}", SearchArgument.StorageLocationId);
                    }

                    // Example: location 5 and search "abc" give WHERE [StorageLocationId] = 5 AND
                    // ([ArticleColorSizeName] LIKE @SearchString OR ...), with @SearchString
                    // "%abc%".
                    if (!string.IsNullOrEmpty(SearchArgument.SearchString))
                    {
                        if (filter.Length > 0)
                        {
                            filter.AppendFormat(" AND ");
                        }

                        filter.AppendFormat("(");
                        filter.AppendFormat("[ArticleColorSizeName] LIKE @SearchString");
                        filter.AppendFormat(" OR ");
                        filter.AppendFormat("[ArticleName] LIKE @SearchString");
                        filter.AppendFormat(" OR ");
                        filter.AppendFormat("[ProductionReasonNumber] LIKE @SearchString");
                        filter.AppendFormat(" OR ");
                        filter.AppendFormat("[StorageLocationName] LIKE @SearchString");
                        filter.AppendFormat(")");
                    }

                    var sql = new StringBuilder("SELECT * FROM [ProductionOverview]");

                    if (filter.Length > 0)
                    {
                        sql.AppendFormat(" WHERE {0}", filter);
                    }

                    cmd.CommandText = sql.ToString();
                    cmd.CommandType = CommandType.Text;

                    // Added even when the search string is empty. It is then "%%", and the SQL
                    // does not use it.
                    var searchString = string.Format("%{0}%", SearchArgument.SearchString);
                    cmd.Parameters.AddWithValue("@SearchString", searchString);

                    Result = ProductionOverviewList.CreateFromSearch(cmd);
                }
            }
        }
    }
}
