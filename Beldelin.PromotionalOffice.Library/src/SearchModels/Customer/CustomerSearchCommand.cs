/*
 * Searches customers in stages. Optional pre-searches (contact person, branch, primary signs,
 * secondary signs, address) each yield a set of customer ids, and these sets are intersected one
 * after another. A null id list means "not limited yet". An empty list after an intersection ends
 * the search at once with an empty result. The final stage queries CustomerListView with the
 * filter, agent, id set, restriction and free text. Execute either sends the command through the
 * CSLA data portal or runs DataPortal_Execute in-process, and all failures come out wrapped as a
 * search exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Csla;
using JetBrains.Annotations;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.SearchModels.Supplier;
using Devart.Data.SqlServer;
using Csla.Data;
using System.Text;
using System.Linq;


namespace Beldelin.PromotionalOffice.Library.SearchModels.Customer
{
    /// <summary>
    /// Marked serializable because on the client the whole command object travels through the data
    /// portal and comes back with its result field filled.
    /// </summary>
    [Serializable]
    internal class CustomerSearchCommand
        : POCommandBase<CustomerSearchCommand>
    {
        /// <summary>
        /// The search input set at construction. The data portal serializes it together with the
        /// command.
        /// </summary>
        private readonly CustomerSearchArgument _searchArgument;

        /// <summary>
        /// The output of DataPortal_Execute. Execute reads it from the instance that comes back
        /// from the data portal.
        /// </summary>
        private CustomerSearchResultList _searchResult;

        /// <summary>
        /// Private so that instances are only created through Execute, which picks the execution
        /// path.
        /// </summary>
        private CustomerSearchCommand(CustomerSearchArgument searchArgument)
        {
            _searchArgument = searchArgument;
        }

        internal static CustomerSearchResultList Execute(CustomerSearchArgument arg)
        {
            try
            {
                var cmd = new CustomerSearchCommand(arg);
                // On the client the command goes through the data portal. Anywhere else it runs
                // directly in the current process, with no second portal hop.
                if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
                {
                    try
                    {
                        // The data portal returns a possibly different instance, so cmd is
                        // reassigned and the result is read from the returned object, not from the
                        // one that was sent.
                        cmd = DataPortal.Execute(cmd);
                    }
                    catch (DataPortalException ex)
                    {
                        // Unwraps the portal exception so the inner business exception is what
                        // reaches the outer catch. That catch still wraps it in a search
                        // exception.
                        throw ex.BusinessException;
                    }
                }
                else
                    cmd.DataPortal_Execute();

                // Holds the empty list when a pre-search found no match and DataPortal_Execute
                // returned early.
                return cmd._searchResult;
            }
            catch (Exception ex)
            {
                // Every failure of this search, including unknown filters or restrictions and
                // unparsable numbers, reaches the caller as a search exception built from the
                // argument and the original error.
                throw SearchException.CreateSearchException(arg, ex);
            }
        }

        protected override void DataPortal_Execute()
        {
            // Starts with an empty list so that each early return below leaves a valid, empty
            // result.
            _searchResult = CustomerSearchResultList.CreateNew();

            // null means "no id limitation". The pre-searches below narrow this step by step
            // through CreateCombinedList.
            List<long> customerIds = null;

            // An empty limitation list counts the same as none. Taking it as-is would instead
            // match no customers.
            if (_searchArgument.CustomerIdLimitation != null && _searchArgument.CustomerIdLimitation.Count != 0)
            {
                customerIds = _searchArgument.CustomerIdLimitation;
            }

            if (!string.IsNullOrWhiteSpace(_searchArgument.AdvancedSearchOption.ContactPersonName))
            {
                var contactPersonCustomers = ExecuteContactPersonSearch(_searchArgument);

                // Intersects with the running set. For example, a limitation of [1,2,3] and
                // contact matches [2,3,8] give [2,3]. With no prior limitation the contact matches
                // become the set.
                customerIds = CreateCombinedList(customerIds, contactPersonCustomers);

                // An empty intersection means no customer can match, so the remaining queries are
                // skipped and _searchResult stays empty.
                if (customerIds != null && customerIds.Count == 0)
                {
                    return;
                }
            }

            if (_searchArgument.AdvancedSearchOption.BranchId != null)
            {
                var branchCustomers = ExecuteBranchSearch(_searchArgument.AdvancedSearchOption.BranchId.Value);

                customerIds = CreateCombinedList(customerIds, branchCustomers);

                if (customerIds != null && customerIds.Count == 0)
                {
                    return;
                }
            }

            if (!string.IsNullOrEmpty(_searchArgument.AdvancedSearchOption.SignIdList))
            {
                // The list type decides whether customers must carry every listed sign
                // (intersection) or at least one of them (union).
                var signCustomers = ExecuteSignSearch(_searchArgument.AdvancedSearchOption.SignIdList, _searchArgument.AdvancedSearchOption.SignIdListType);

                customerIds = CreateCombinedList(customerIds, signCustomers);

                if (customerIds != null && customerIds.Count == 0)
                {
                    return;
                }
            }

            if (!string.IsNullOrEmpty(_searchArgument.AdvancedSearchOption.SecondarySignIdList))
            {
                var secondarySignCustomers = ExecuteSecondarySignSearch(_searchArgument.AdvancedSearchOption.SecondarySignIdList, _searchArgument.AdvancedSearchOption.SecondarySignIdListType);

                customerIds = CreateCombinedList(customerIds, secondarySignCustomers);

                if (customerIds != null && customerIds.Count == 0)
                {
                    return;
                }
            }

            // One address query covers both criteria, so either the country or the address text
            // alone is enough to start it.
            if (_searchArgument.AdvancedSearchOption.CountryId != null
                    ||
                !string.IsNullOrEmpty(_searchArgument.AdvancedSearchOption.AddressSearchString))
            {
                var addressCustomers = ExecuteAddressSearch(_searchArgument.AdvancedSearchOption.CountryId, _searchArgument.AdvancedSearchOption.AddressSearchString);

                customerIds = CreateCombinedList(customerIds, addressCustomers);

                if (customerIds != null && customerIds.Count == 0)
                {
                    return;
                }
            }

            // Only reached when no pre-search emptied the set. customerIds is null here when no
            // limiting criterion was given at all.
            _searchResult = ExecuteDefaultSearch(_searchArgument, customerIds);
        }

        [NotNull]
        private static CustomerSearchResultList ExecuteDefaultSearch(
            CustomerSearchArgument customerSearchArgument,
            [CanBeNull] List<long> customerIds)
        {
            // One connection and one command serve both the count and the row query, so the
            // parameters added below apply to both statements.
            using (var connectionManager = Database.GetConnectionManager())
            using (var command = connectionManager.CreateCommand())
            {
                // Collects the WHERE conditions without the WHERE keyword. The AND helper joins
                // them, so the first condition gets no leading AND.
                var stringBuilder = new StringBuilder();

                // The filter name picks the active-state condition. "All" adds nothing. Any
                // unknown name throws, and Execute then wraps the error.
                switch (customerSearchArgument.SelectedFilter.FilterName)
                {
                    case "CustomerFilterOption_All":
                        break;
                    case "CustomerFilterOption_OnlyActive":
                        AppendToBuilderWithAndIfNotEmpty(stringBuilder, "[CustomerListView].[IsActive] = 1");
                        break;
                    case "CustomerFilterOption_OnlyNotActive":
                        AppendToBuilderWithAndIfNotEmpty(stringBuilder, "[CustomerListView].[IsActive] = 0");
                        break;
                    default:
                        throw new NotImplementedException(
                            string.Format(
                                "Filter {0} is not Implementet",
                                customerSearchArgument.SelectedFilter.FilterName));
                }

                if (customerSearchArgument.AdvancedSearchOption.AgentId != null)
                {
                    AppendToBuilderWithAndIfNotEmpty(stringBuilder, "[CustomerListView].[AgentUserId] = @agentId");
                    // The agent id is sent as a BigInt parameter and not written into the SQL
                    // text.
                    command.Parameters.Add("@agentId", SqlType.BigInt).Value = customerSearchArgument.AdvancedSearchOption.AgentId.Value;
                }

                if (customerIds != null && customerIds.Count != 0)
                {
                    // The ids are long values, so the comma-joined text holds only digits and
                    // commas and is written straight into the IN list. For example, [4,9] gives
                    // "IN (4,9)".
                    var idString = CreateIdString(customerIds);

                    AppendToBuilderWithAndIfNotEmpty(stringBuilder, string.Format("[CustomerListView].[CustomerId] IN ({0})", idString));
                }

                // The restriction type adds at most one extra condition. Unknown types throw,
                // which ends the search with a wrapped error.
                switch (customerSearchArgument.Restriction.RestrictionType)
                {
                    case "":
                    case "CustomerSearchForTenderOrIndent":
                        // nothing needs to be added
                        break;
                    case "CustomerSearchWithChangeDateRestricted":
                        AppendToBuilderWithAndIfNotEmpty(stringBuilder, "[CustomerListView].[UpdateTime] >= @StartDate");
                        // The date is parsed with the invariant culture, so the text is read the
                        // same way whatever the server culture is. Unparsable text throws a
                        // FormatException.
                        command.Parameters.Add("@StartDate", SqlType.DateTime).Value =
                            DateTime.Parse(customerSearchArgument.Restriction.RestrictionValue,
                                           CultureInfo.InvariantCulture);
                        break;
                    case "CustomerSearchWithDebitorNumber":
                        // The value is a comma-separated list, and empty pieces are dropped. For
                        // example, "'A1', 'B2'" yields two pieces.
                        var debitorNumbers = customerSearchArgument.Restriction.RestrictionValue.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);
                        var debitorParamNames = new List<string>();
                        for (var i = 0; i < debitorNumbers.Length; i++)
                        {
                            var debitorParamName = string.Format("@DebitorNumber_{0}", i);
                            // Each piece is trimmed of spaces and then of single quotes, so "
                            // 'A1'" is stored as A1. Each gets its own numbered parameter,
                            // @DebitorNumber_0, @DebitorNumber_1 and so on.
                            command.Parameters.Add(debitorParamName, SqlType.NVarChar).Value = debitorNumbers[i].Trim().Trim('\'');
                            debitorParamNames.Add(debitorParamName);
                        }
                        // Joins the parameter names into the IN list. For the two pieces above the
                        // condition is "[DebitorNumber] IN (@DebitorNumber_0,@DebitorNumber_1)".
                        AppendToBuilderWithAndIfNotEmpty(stringBuilder,
                                                         string.Format(
                                                             "[CustomerListView].[DebitorNumber] IN ({0})",
                                                             string.Join(",", debitorParamNames)));
                        break;
                    case "CustomerIdRestricted":
                        AppendToBuilderWithAndIfNotEmpty(stringBuilder,
                                                         "[CustomerListView].[CustomerId] = @RestrictedCustomerId");
                        // Parsed with the invariant culture. Non-numeric text throws before any
                        // query runs.
                        command.Parameters.Add("@RestrictedCustomerId", SqlType.BigInt).Value =
                            Convert.ToInt64(customerSearchArgument.Restriction.RestrictionValue, CultureInfo.InvariantCulture);
                        break;
                    default:
                        throw new NotImplementedException(
                            string.Format(
                                "Restriction {0} is not Implementet",
                                customerSearchArgument.Restriction.RestrictionType));
                }

                // Fullsearch the string at last
                if (!string.IsNullOrEmpty(customerSearchArgument.SearchString))
                {
                    // The free text is added last and matches if any of the listed columns
                    // contains it. Its OR group is wrapped in parentheses so that the ANDs with
                    // the earlier conditions still apply to the whole group.
                    AppendToBuilderWithAndIfNotEmpty(stringBuilder, @" 
(
        [CustomerListView].[DebitorNumber] LIKE @SearchString
    OR
        [CustomerListView].[Name] LIKE @SearchString
    OR
        [CustomerListView].[NameAffex] LIKE @SearchString
    OR
        [CustomerListView].[Line1] LIKE @SearchString
    OR
        [CustomerListView].[Line2] LIKE @SearchString
    OR
        [CustomerListView].[Line3] LIKE @SearchString
    OR
        [CustomerListView].[PostCode] LIKE @SearchString
    OR
        [CustomerListView].[City] LIKE @SearchString
    OR
        [CustomerListView].[LastName] LIKE @SearchString
    OR
        [CustomerListView].[FirstName] LIKE @SearchString
)");

                    // The text is wrapped in % on both sides for a substring match. For example,
                    // "berg" becomes "%berg%".
                    command.Parameters.Add("@SearchString", SqlType.VarChar, 132).Value =
                        string.Format("%{0}%", customerSearchArgument.SearchString);
                }

                // The count uses the same WHERE text as the row query. It therefore gives the
                // total number of matches even when the row query below is capped at 300.
                var countBuilder = new StringBuilder();

                countBuilder.AppendLine(@"
SELECT 
    Count(*) 
FROM 
    [CustomerListView]");

                // Without any condition the WHERE keyword is left out and every row of the view is
                // counted.
                if (stringBuilder.Length != 0)
                {
                    countBuilder.AppendFormat(" WHERE {0}", stringBuilder);
                }

                command.CommandText = countBuilder.ToString();
                command.CommandType = CommandType.Text;

                int rowCount;

                // The reader is closed before the same command is reused for the row query.
                using (var rdr = new SafeDataReader(command.ExecuteReader()))
                {
                    // A COUNT(*) query always returns exactly one row, so a single Read is enough.
                    rdr.Read();
                    rowCount = rdr.GetInt32(0);
                }

                var strB = new StringBuilder();

                // Unless all rows are requested, at most 300 rows are loaded. The list still
                // receives the full rowCount, so the caller can tell the result was cut.
                if (customerSearchArgument.ShowAllRows)
                {
                    strB.AppendLine(" SELECT ");
                }
                else
                {
                    strB.AppendLine(" SELECT TOP(300)");
                }
                strB.AppendLine(
                    @"
    [CustomerListView].[CustomerId] ,
    [CustomerListView].[DebitorNumber] ,
    [CustomerListView].[Name] ,
    [CustomerListView].[NameAffex] ,
    [CustomerListView].[AdministrativUserId] ,
    [CustomerListView].[CustomerWarningLength] ,
    [CustomerListView].[CustomerNoticeLength] ,
    [CustomerListView].[IsActive] ,
    [CustomerListView].[UpdateTime] ,
    [CustomerListView].[Line1] ,
    [CustomerListView].[PostCode] ,
    [CustomerListView].[City] ,
    [CustomerListView].[CountryId] ,
    [CustomerListView].[FirstName] ,
    [CustomerListView].[LastName] ,
    [CustomerListView].[AgentUserId] ,
    [CustomerListView].[CustomerUserEventNameBackup] ,
    [CustomerListView].[SollEndDate] ,
    [CustomerListView].[ColorCode] ,
    [CustomerListView].[AgentId] ,
    [CustomerListView].[Value] ,
    [CustomerListView].[CreditLeft],
    [CustomerListView].[Line2],
    [CustomerListView].[Line3],
    [CustomerListView].[CustomerIdentifier]
FROM 
    [CustomerListView]");
                // Reuses the same condition text as the count query, with the parameters that are
                // already on the command.
                if (stringBuilder.Length != 0)
                {
                    strB.AppendFormat(" WHERE {0}", stringBuilder);
                }

                command.CommandText = strB.ToString();
                command.CommandType = CommandType.Text;

                // The result list runs the command itself and receives the separately counted
                // total.
                return CustomerSearchResultList.CreateFromSearch(command, rowCount);
            }
        }

        /// <summary>
        /// Splits the name on spaces, skipping empty words. Every word is matched against the first
        /// and the last name, and all conditions are ORed. For example "Anna Berg" gives two
        /// parameters and four LIKE conditions, so a contact matching either word counts. Returned
        /// ids are distinct.
        /// </summary>
        [NotNull]
        private static List<long> ExecuteContactPersonSearch(CustomerSearchArgument searchArgument)
        {
            // Returned empty when the name holds no words.
            var retVal = new List<long>();

            using (var connectionManager = Database.GetConnectionManager())
            using (var command = connectionManager.CreateCommand())
            {
                var stringBuilder = new StringBuilder();

                var splitSearchString = searchArgument.AdvancedSearchOption.ContactPersonName.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);

                if (splitSearchString.Length == 0)
                {
                    return retVal;
                }

                for (var i = 0; i < splitSearchString.Length; i++)
                {
                    var myParamName = string.Format("@myParam_{0}", i);

                    // Each word becomes its own parameter with % on both sides. That same
                    // parameter is then compared with both the first and the last name.
                    command.Parameters.Add(myParamName, SqlType.VarChar, 32).Value =
                        string.Format("%{0}%", splitSearchString[i]);

                    AppendToBuilderWithOrIfNotEmpty(stringBuilder,
                                                    string.Format("[ContactPerson].[FirstName] like {0}", myParamName));
                    AppendToBuilderWithOrIfNotEmpty(stringBuilder,
                                                    string.Format("[ContactPerson].[LastName] like {0}", myParamName));
                }

                command.CommandType = CommandType.Text;
                // The condition group is placed in parentheses so that its ORs do not mix with the
                // fixed AND conditions. Because the WHERE tests a column of LinkContactPerson,
                // contacts with no link row drop out despite the outer join.
                command.CommandText = string.Format(
                    @"
SELECT
    [LinkContactPerson].[TargetId]
FROM 
    [ContactPerson]
        LEFT OUTER JOIN [LinkContactPerson]
            ON [ContactPerson].[ContactPersonId] = [LinkContactPerson].[SourceId]
WHERE
        [ContactPerson].[IsBase] = 1
    AND
        [LinkContactPerson].[PrimaryReferenceTypeId] = 2
    AND
        ({0})",
                    stringBuilder);

                using (var rdr = new SafeDataReader(command.ExecuteReader()))
                {
                    while (rdr.Read())
                    {
                        var id = rdr.GetInt64(0);

                        // A contact can match more than once, for example on several words, so
                        // each customer id is added only once. List.Contains makes this a linear
                        // scan per row.
                        if (!retVal.Contains(id))
                        {
                            retVal.Add(id);
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns the distinct ids of customers linked to the given branch. The list is empty when
        /// none are linked.
        /// </summary>
        [NotNull]
        private static List<long> ExecuteBranchSearch(long branchId)
        {
            var retVal = new List<long>();

            using (var connectionManager = Database.GetConnectionManager())
            using (var command = connectionManager.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                command.CommandText = @"
SELECT
    [LinkCustomerBranch].[CustomerId]
FROM
    [LinkCustomerBranch]
WHERE
    [LinkCustomerBranch].[BranchId] = @branchId";

                command.Parameters.Add("@branchId", SqlType.BigInt).Value = branchId;

                using (var rdr = new SafeDataReader(command.ExecuteReader()))
                {
                    while (rdr.Read())
                    {
                        var id = rdr.GetInt64(0);

                        if (!retVal.Contains(id))
                        {
                            retVal.Add(id);
                        }
                    }
                }
            }

            return retVal;
        }

        [NotNull]
        private static List<long> ExecuteSignSearch(string signIdListString, SignSearchType signIdListType)
        {
            // And means the customer must carry every listed sign. Or means at least one is
            // enough. Any other value throws.
            switch (signIdListType)
            {
                case SignSearchType.SignSearchTypeAnd:
                {
                    return ExecuteSignAndSearch(signIdListString);
                }
                case SignSearchType.SignSearchTypeOr:
                {
                    return ExecuteSignOrSearch(signIdListString);
                }
                default:
                {
                    throw new NotImplementedException(
                        string.Format("SearchType {0} is not Implementet in SignSearch", signIdListType));
                }
            }
        }

        /// <summary>
        /// Runs one query per sign id and intersects the customer lists. For example, for "4,7", if
        /// sign 4 gives [1,2,5] and sign 7 gives [2,5,9], the result is [2,5].
        /// </summary>
        [NotNull]
        private static List<long> ExecuteSignAndSearch(string signIdListString)
        {
            var signList = new List<long>();

            var splitValues = signIdListString.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);

            foreach (var splitValue in splitValues)
            {
                // Non-numeric pieces throw a FormatException. Surrounding spaces are accepted by
                // the numeric parse.
                signList.Add(Convert.ToInt64(splitValue));
            }

            List<long> retVal = null;

            using (var connectionManager = Database.GetConnectionManager())
            using (var command = connectionManager.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                command.CommandText = @"
SELECT
    [LinkCustomerCustomerSign].[CustomerId]
FROM
    [LinkCustomerCustomerSign]
WHERE
        [LinkCustomerCustomerSign].[CustomerSignId] = @SignId";

                // The parameter is created once and only its value changes on each pass of the
                // loop below.
                command.Parameters.Add("SignId", SqlType.BigInt);

                foreach (var signId in signList)
                {
                    command.Parameters["SignId"].Value = signId;

                    using (var rdr = new SafeDataReader(command.ExecuteReader()))
                    {
                        var customerIds = new List<long>();

                        while (rdr.Read())
                        {
                            var signCustomerId = rdr.GetInt64(0);

                            if (!customerIds.Contains(signCustomerId))
                            {
                                customerIds.Add(signCustomerId);
                            }
                        }

                        // On the first sign retVal is still null, so it takes that sign's list
                        // as-is. Each later sign narrows the list by intersection.
                        retVal = CreateCombinedList(retVal, customerIds);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns the distinct ids of customers carrying at least one listed sign, using a single
        /// IN query.
        /// </summary>
        [NotNull]
        private static List<long> ExecuteSignOrSearch(string signIdListString)
        {
            var retVal = new List<long>();

            var signList = new List<long>();

            foreach (var splitValue in signIdListString.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries))
            {
                signList.Add(Convert.ToInt64(splitValue));
            }

            using (var connectionManager = Database.GetConnectionManager())
            using (var command = connectionManager.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                // The sign ids are parsed longs, so the IN list is built straight from their
                // digits. For example, "3,8" becomes "IN (3,8)".
                command.CommandText = string.Format(
                    @"
SELECT
    [LinkCustomerCustomerSign].[CustomerId]
FROM
    [LinkCustomerCustomerSign]
WHERE
        [LinkCustomerCustomerSign].[CustomerSignId] IN ({0})", CreateIdString(signList));

                using (var rdr = new SafeDataReader(command.ExecuteReader()))
                {
                    while (rdr.Read())
                    {
                        var id = rdr.GetInt64(0);

                        // A customer with several of the listed signs appears once per sign, so
                        // each id is added only once.
                        if (!retVal.Contains(id))
                        {
                            retVal.Add(id);
                        }
                    }
                }
            }

            return retVal;
        }
        
        [NotNull]
        private static List<long> ExecuteSecondarySignSearch(string secondarySignIdListString, SignSearchType secondarySignIdListType)
        {
            // Works the same way as ExecuteSignSearch, but against the secondary sign links.
            switch (secondarySignIdListType)
            {
                case SignSearchType.SignSearchTypeAnd:
                    {
                        return ExecuteSecondarySignAndSearch(secondarySignIdListString);
                    }
                case SignSearchType.SignSearchTypeOr:
                    {
                        return ExecuteSecondarySignOrSearch(secondarySignIdListString);
                    }
                default:
                    {
                        throw new NotImplementedException(
                            string.Format("SearchType {0} is not Implementet in SecondarySignSearch", secondarySignIdListType));
                    }
            }
        }

        /// <summary>
        /// Same per-sign query and intersection as ExecuteSignAndSearch, but for secondary signs.
        /// </summary>
        [NotNull]
        private static List<long> ExecuteSecondarySignAndSearch(string secondarySignIdListString)
        {
            var secondarySignList = new List<long>();

            var splitValues = secondarySignIdListString.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var splitValue in splitValues)
            {
                secondarySignList.Add(Convert.ToInt64(splitValue));
            }

            List<long> retVal = null;

            using (var connectionManager = Database.GetConnectionManager())
            using (var command = connectionManager.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                command.CommandText = @"
SELECT
    [LinkSecondaryCustomerSign].[CustomerId]
FROM
    [LinkSecondaryCustomerSign]
WHERE
    [LinkSecondaryCustomerSign].[SecondaryCustomerSignId] = @SecondarySignId";

                // Created once and only its value changes per secondary sign id in the loop.
                command.Parameters.Add("SecondarySignId", SqlType.BigInt);

                foreach (var signId in secondarySignList)
                {
                    command.Parameters["SecondarySignId"].Value = signId;

                    using (var rdr = new SafeDataReader(command.ExecuteReader()))
                    {
                        var customerIds = new List<long>();

                        while (rdr.Read())
                        {
                            var signCustomerId = rdr.GetInt64(0);

                            if (!customerIds.Contains(signCustomerId))
                            {
                                customerIds.Add(signCustomerId);
                            }
                        }

                        // The first list is taken as-is because retVal starts as null. Each later
                        // one is intersected with it.
                        retVal = CreateCombinedList(retVal, customerIds);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Union variant: one IN query over all secondary sign ids, and each customer id is kept
        /// once.
        /// </summary>
        [NotNull]
        private static List<long> ExecuteSecondarySignOrSearch(string secondarySignIdListString)
        {
            var retVal = new List<long>();

            var secondarySignList = new List<long>();

            foreach (var splitValue in secondarySignIdListString.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                secondarySignList.Add(Convert.ToInt64(splitValue));
            }

            using (var connectionManager = Database.GetConnectionManager())
            using (var command = connectionManager.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                command.CommandText = string.Format(
                    @"
SELECT
    [LinkSecondaryCustomerSign].[CustomerId]
FROM
    [LinkSecondaryCustomerSign]
WHERE
    [LinkSecondaryCustomerSign].[SecondaryCustomerSignId] IN ({0})", CreateIdString(secondarySignList));

                using (var rdr = new SafeDataReader(command.ExecuteReader()))
                {
                    while (rdr.Read())
                    {
                        var id = rdr.GetInt64(0);

                        if (!retVal.Contains(id))
                        {
                            retVal.Add(id);
                        }
                    }
                }
            }

            return retVal;
        }

        [NotNull]
        private static List<long> ExecuteAddressSearch(int? countryId, string addressSearchString)
        {
            var retVal = new List<long>();

            using (var connectionManager = Database.GetConnectionManager())
            using (var command = connectionManager.CreateCommand())
            {
                var stringBuiler = new StringBuilder();

                // The fixed base condition means the text is never empty, so every condition added
                // below gets an AND in front of it.
                stringBuiler.Append(@"
SELECT 
    [RootAddress].[CustomerId]
    ,* 
FROM 
    [RootAddress] 
WHERE 
    [RootAddress].[CustomerId] IS NOT NULL");

                if (countryId != null)
                {
                    // The country is matched exactly and passed as an Int parameter.
                    AppendToBuilderWithAndIfNotEmpty(stringBuiler,
                                                     "[RootAddress].[CountryId] = @CountryId");

                    command.Parameters.Add("CountryId", SqlType.Int).Value = countryId.Value;
                }

                if (!string.IsNullOrEmpty(addressSearchString))
                {
                    AppendToBuilderWithAndIfNotEmpty(stringBuiler,
                                                     @"  
(
        [RootAddress].[Description] like @SearchString
    OR
        [RootAddress].[CompanyName] like @SearchString
    OR
        [RootAddress].[CompanyNameAffex] like @SearchString
    OR
        [RootAddress].[Line1] like @SearchString
    OR
        [RootAddress].[Line2] like @SearchString
    OR
        [RootAddress].[Line3] like @SearchString
    OR
        [RootAddress].[PostCode] like @SearchString
    OR
        [RootAddress].[City] like @SearchString
    OR
        [RootAddress].[DispatchTip] like @SearchString
    OR
        [RootAddress].[SalesTax] like @SearchString
)");

                    // The text is wrapped in % for a substring match across all the address
                    // columns listed above.
                    command.Parameters.Add("searchString", SqlType.VarChar, 32).Value =
                        string.Format("%{0}%", addressSearchString);
                }

                command.CommandType = CommandType.Text;
                command.CommandText = stringBuiler.ToString();

                using (var rdr = new SafeDataReader(command.ExecuteReader()))
                {
                    while (rdr.Read())
                    {
                        var id = rdr.GetInt64(0);

                        // A customer with several matching addresses is returned once.
                        if (!retVal.Contains(id))
                        {
                            retVal.Add(id);
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Puts AND between conditions but not before the first one. For example, appending "a" and
        /// then "b" to an empty builder gives "a", a line break, " AND " and "b".
        /// </summary>
        private static void AppendToBuilderWithAndIfNotEmpty(
            [NotNull] StringBuilder stringBuilder,
            [NotNull] string text)
        {
            if (stringBuilder.Length != 0)
            {
                stringBuilder.AppendLine(" AND ");
            }

            stringBuilder.AppendLine(text);
        }

        /// <summary>
        /// Same as the AND helper but with OR. The contact person search uses it to join its LIKE
        /// conditions.
        /// </summary>
        private static void AppendToBuilderWithOrIfNotEmpty(
            [NotNull] StringBuilder stringBuilder,
            [NotNull] string text)
        {
            if (stringBuilder.Length != 0)
            {
                stringBuilder.AppendLine(" OR ");
            }

            stringBuilder.AppendLine(text);
        }

        /// <summary>
        /// Joins the ids with commas and no spaces, for example [5,12] gives "5,12". An empty
        /// sequence gives an empty string.
        /// </summary>
        [NotNull]
        private static string CreateIdString([NotNull] IEnumerable<long> idList)
        {
            var retVal = new StringBuilder();

            foreach (var id in idList)
            {
                if (retVal.Length != 0)
                {
                    retVal.Append(",");
                }

                retVal.Append(id);
            }

            return retVal.ToString();
        }

        /// <summary>
        /// Intersects two id lists, where null stands for "no limitation". If either side is null
        /// the other is returned unchanged, and the same instance is returned, not a copy. If both
        /// are null the result is null.
        /// </summary>
        [CanBeNull]
        private static List<long> CreateCombinedList(
            [CanBeNull] List<long> firstIdList,
            [CanBeNull] List<long> secondIdList)
        {
            if (firstIdList == null)
            {
                return secondIdList;
            }

            if (secondIdList == null)
            {
                return firstIdList;
            }

            var retVal = new List<long>();

            // The result keeps the order of the first list. For example, [1,2,3] with [3,1] gives
            // [1,3]. Each Contains call scans the second list.
            foreach (var id in firstIdList)
            {
                if (secondIdList.Contains(id))
                {
                    retVal.Add(id);
                }
            }

            return retVal;
        }
    }
}
