/*
 * Builds and runs the stock receipt search. The argument's selected filter, restriction and search
 * string may each add a condition to one WHERE clause over [StockReceiptOverview], joined with
 * AND, and the matching rows are read into a StockReceiptSearchResultList. The constructor only
 * stores the argument; DataPortal_Execute does all the work and leaves the list in SearchResult
 * for the caller to read afterwards. Values reach SQL only as named parameters, while the clause
 * text comes from fixed strings.
 */
using System;
using System.Data;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.TableEnums;
using System.Text;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.SearchModels.StockReceipt
{
    using Models.Base;

	/// <summary>
	/// StockReceiptSearchCommand (command object).<br/>
	/// </summary>
	/// <remarks>
	/// This class executes the search of the <see cref="StockReceiptOverview" /> list object.
	/// </remarks>
    [Serializable]
    class StockReceiptSearchCommand : POCommandBase<StockReceiptSearchCommand>
    {
        /// <summary>
        /// As a field of a [Serializable] command, the argument is serialized along with it.
        /// </summary>
        private readonly StockReceiptSearchArgument searchArgument;
        
        public StockReceiptSearchCommand(StockReceiptSearchArgument searchArgument)
        {
            this.searchArgument = searchArgument;
        }

        /// <summary>
        /// Stays null until DataPortal_Execute has run; StockReceiptSearchResultList.Search reads
        /// it from the command the data portal returns.
        /// </summary>
        private StockReceiptSearchResultList searchResult;
        public StockReceiptSearchResultList SearchResult
        {
            get { return searchResult; }
        }
       
        protected override void DataPortal_Execute()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    #region FilterOption


                    // Collects the WHERE conditions. Each part prepends AND only when something is
                    // already there, so the first condition has no leading AND.
                    var filterOption = new StringBuilder();

                    // Filter names must match exactly. All adds nothing, the other two test the
                    // IsCanceled flag, and an unknown name stops the search with
                    // NotImplementedException before any SQL runs.
                    switch (searchArgument.SelectedFilter.FilterName)
                    {
                        case "StockReceiptFilterOption_All":
                            break;
                        case "StockReceiptFilterOption_OnlyNonCanceled":
                            if (filterOption.Length != 0)
                            {
                                filterOption.AppendLine(" AND ");
                            }
                            filterOption.AppendLine("  [IsCanceled] = 0");
                            break;
                        case "StockReceiptFilterOption_OnlyCanceled":
                            if (filterOption.Length != 0)
                            {
                                filterOption.AppendLine(" AND ");
                            }
                            filterOption.AppendLine("  [IsCanceled] = 1");
                            break;
                        default:
                            throw new NotImplementedException(string.Format("Filter {0} is not Implementet", searchArgument.SelectedFilter.FilterName));
                    }

                    #endregion


                    #region Restrictions
                    switch (searchArgument.Restriction.RestrictionType)
                    {
                        // An empty restriction type means no limit; any type other than empty or
                        // Order throws.
                        case "":
                            // Do nothing, all items should be loaded
                            break;
                        case "Order":
                        {
                            if (filterOption.Length != 0)
                            {
                                filterOption.AppendLine(" AND ");
                            }
                            // Keeps receipts linked through StockReceiptToOffset to any position
                            // of the given order; the order id comes from RestrictionValue and is
                            // passed as @OrderId.
                            filterOption.AppendLine(
                                @"[StockReceiptId] IN 
	                                                        (
		                                                        SELECT 
			                                                        [StockReceiptId] 
		                                                        FROM 
			                                                        [StockReceiptToOffset] 
		                                                        WHERE 
			                                                        [OrderPositionId] IN 
			                                                        (
				                                                        SELECT 
					                                                        [OrderPositionId] 
				                                                        FROM 
					                                                        [OrderPosition] 
				                                                        WHERE 
					                                                        [OrderId] = @OrderId
			                                                        )
	                                                        )");
                            cmd.Parameters.AddWithValue("@OrderId", searchArgument.Restriction.RestrictionValue);
                            break;
                        }
                        default:
                            throw new NotImplementedException(string.Format("Restriction {0} is not Implementet", searchArgument.Restriction.RestrictionType));
                    }
                   
                    #endregion
                 
                    #region SearchString

                    string myStringParameter;
                    // Null or empty search text adds neither a condition nor a parameter.
                    if (!string.IsNullOrEmpty(searchArgument.SearchString))
                    {
                        if (filterOption.Length != 0)
                        {
                            filterOption.AppendLine(" AND ");
                        }
                        // The OR group sits in parentheses so it binds as one term next to the
                        // AND-joined conditions before it.
                        filterOption.AppendLine("(");
                        filterOption.AppendLine("  [CopyArticleText1] LIKE @SearchString");
                        filterOption.AppendLine("OR");
                        filterOption.AppendLine("  [SizeNameBackup] LIKE @SearchString");
                        filterOption.AppendLine("OR");
                        filterOption.AppendLine("  [ColorNameBackup] LIKE @SearchString");
                        filterOption.AppendLine("OR");
                        filterOption.AppendLine("  [SupplierNameBackup] LIKE @SearchString");
                        filterOption.AppendLine("OR");
                        filterOption.AppendLine("  [Quantity] LIKE @SearchString");
                        filterOption.AppendLine(")");
                        // Wrapping the text in % makes LIKE a substring match: searching ab
                        // matches any of the five columns that contain ab anywhere.
                        myStringParameter = string.Format("%{0}%", searchArgument.SearchString);
                        cmd.Parameters.AddWithValue("@SearchString", myStringParameter);
                    }
                    #endregion

                    var mySB = new StringBuilder();
                    mySB.AppendLine("SELECT * FROM [StockReceiptOverview]");
                    // WHERE is added only when a condition exists. With the non-canceled filter
                    // and search ab, the text becomes SELECT * FROM [StockReceiptOverview] WHERE
                    // [IsCanceled] = 0 AND ( ... ), with @SearchString set to %ab%.
                    if (filterOption.Length != 0)
                    {
                        mySB.AppendFormat(" WHERE {0}", filterOption);
                    }
                    cmd.CommandText = mySB.ToString();
                    cmd.CommandType = CommandType.Text;
                    // Runs inside both using blocks so the connection is still open while the list
                    // reads every row.
                    this.searchResult = StockReceiptSearchResultList.CreateFromSearch(cmd);

                }
            }
        }
	}
}
