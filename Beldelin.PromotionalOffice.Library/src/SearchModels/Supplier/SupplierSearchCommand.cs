/*
 * Runs a supplier search in two stages. DataPortal_Execute first narrows the candidates with up to
 * three advanced searches (contact-person name, supplier signs, country/address). Each search
 * returns supplier ids that CreateCombinedList intersects, and the method stops with an empty
 * result as soon as an applied search leaves no id. ExecuteDefaultSearch then builds one WHERE
 * clause from the filter, agent, surviving ids, restriction and quick-search text, and runs it
 * once as a count and once as the row query. SupplierSearchResultList.CreateFromSearch turns the
 * rows into SupplierSearchResultItem objects, and Execute decides whether all this runs through
 * the CSLA data portal or in-process.
 */
using System;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library;
using System.Collections.Generic;
using System.Linq;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Module.Report;
using System.Text;
using System.Data;
using Csla.Data;
using System.Globalization;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Supplier
{
    #region Datenportal

    /// <summary>
    /// Serializable so the CSLA data portal can send the command, with its argument and later its
    /// result, between client and server.
    /// </summary>
    [Serializable]
    internal class SupplierSearchCommand : POCommandBase<SupplierSearchCommand> 
    {
        #region Eigenschaften

        /// <summary>
        /// Set once in the constructor; every search step reads its criteria from here.
        /// </summary>
        private readonly SupplierSearchArgument _searchArgument;
        /// <summary>
        /// Filled by DataPortal_Execute and read by Execute afterwards; on the client it is read
        /// from the instance the data portal sends back, not from the one that was created.
        /// </summary>
        private SupplierSearchResultList _searchResult;

        #endregion

        #region Ctor

        #endregion

        #region Execution Methods

        /// <summary>
        /// Entry point used by SupplierSearchResultList.Search. Any exception, including one
        /// unwrapped from the data portal, is wrapped by SearchException.CreateSearchException
        /// together with the argument, so callers get one exception type for unknown filters,
        /// unparsable dates or database errors.
        /// </summary>
        internal static SupplierSearchResultList Execute(SupplierSearchArgument arg)
        {
            try
            {
                var cmd = new SupplierSearchCommand(arg);

                // On the client the command is serialized through the data portal; anywhere else
                // the data access runs directly on this instance.
                if (Csla.ApplicationContext.LogicalExecutionLocation == Csla.ApplicationContext.LogicalExecutionLocations.Client)
                {
                    try
                    {
                        // The data portal returns a different instance, so cmd must be reassigned
                        // for its _searchResult to be read below.
                        cmd = Csla.DataPortal.Execute<SupplierSearchCommand>(cmd);
                    }
                    catch (Csla.DataPortalException exception)
                    {
                        // Rethrows the inner business exception instead of the portal wrapper; the
                        // outer catch then wraps it once more.
                        throw exception.BusinessException;
                    }

                }
                else
                {
                    cmd.DataPortal_Execute();
                }
                return cmd._searchResult;
            }
            catch (Exception ex)
            {
                throw SearchException.CreateSearchException(arg, ex);
            }
        }

        private SupplierSearchCommand(SupplierSearchArgument searchArgument)
            :base()
        {
            _searchArgument = searchArgument;
        }

        #endregion

        #region Data access

        protected override void DataPortal_Execute()
        {
            // Starts with an empty list so that each early return below yields zero items with
            // OrignalRowCount 0.
            _searchResult = SupplierSearchResultList.CreateNew();

            // null means no advanced search has been applied yet and so no id restriction; an
            // empty list means a search was applied and nothing matched. Each stage below keeps
            // this distinction through CreateCombinedList.
            List<long> combinedIdList = null;

            // Whitespace-only names are skipped, which also keeps ExecuteContactPersonSearch from
            // building an empty OR condition.
            if (!String.IsNullOrWhiteSpace(_searchArgument.AdvancedSearchOption.ContactPersonName))
            {
                List<long> contactPersonSearchIdList = ExecuteContactPersonSearch(_searchArgument);
                // combinedIdList is still null here, so the combined list is just the
                // contact-person result.
                combinedIdList = CreateCombinedList(combinedIdList, contactPersonSearchIdList);

                if (combinedIdList != null && combinedIdList.Count == 0)
                {
                    //there was an advanced search but no supplier has matched -> no need to do a less advanced search
                    return;
                }
            }

            if (!String.IsNullOrEmpty(_searchArgument.AdvancedSearchOption.SignIdList))
            {
                // SignIdList is a comma-separated id string; SignIdListType chooses whether a
                // supplier must carry every sign or any of them.
                var signSearchIdList = ExecuteSignSearch(_searchArgument.AdvancedSearchOption.SignIdList, _searchArgument.AdvancedSearchOption.SignIdListType);
                // Intersects with the earlier result: for example, contact ids [5,7,9] and sign
                // ids [7,9,11] leave [7,9].
                combinedIdList = CreateCombinedList(combinedIdList, signSearchIdList);

                if (combinedIdList != null && combinedIdList.Count == 0)
                {
                    //there was an advanced search but no supplier has matched -> no need to do a less advanced search
                    return;
                }
            }

            // Runs when either a country or an address text is given; either one alone is enough.
            if (_searchArgument.AdvancedSearchOption.CountryId.HasValue || !String.IsNullOrEmpty(_searchArgument.AdvancedSearchOption.AddressSearchString))
            {
                List<long> addressSearch = ExecuteAddressSearch(_searchArgument.AdvancedSearchOption.CountryId, _searchArgument.AdvancedSearchOption.AddressSearchString);
                combinedIdList = CreateCombinedList(combinedIdList, addressSearch);
                if (combinedIdList != null && combinedIdList.Count == 0)
                {
                    //there was an advanced search but no supplier has matched -> no need to do a less advanced search
                    return;
                }
            }

            // When it reaches this point, combinedIdList is either null (no advanced search) or
            // non-empty, so the default search never receives an empty id list.
            _searchResult = ExecuteDefaultSearch(_searchArgument, combinedIdList);
        }

        /// <summary>
        /// Builds one WHERE condition, with its parameters on a single command, and uses it first
        /// for a count query and then for the row query, so both queries see the same filter and
        /// parameter values.
        /// </summary>
        private static SupplierSearchResultList ExecuteDefaultSearch(SupplierSearchArgument supplierSearchArgument, List<long> supplierIds)
        {
            using (var cm = Database.GetConnectionManager())
            using (var cmd = cm.CreateCommand())
            {

                // Clauses are joined with AND by AppendToBuilderWithAndIfNotEmpty; if the builder
                // stays empty, no WHERE is emitted at all.
                var whereStatmentCondition = new StringBuilder();

                //Filter
                switch (supplierSearchArgument.SelectedFilter.FilterName)
                {
                    // The filter name must be one of these three strings; the all option adds no
                    // clause.
                    case "SupplierFilterOption_All":
                        {
                            break;
                        }
                    case "SupplierFilterOption_OnlyActive":
                        {
                            AppendToBuilderWithAndIfNotEmpty(whereStatmentCondition, "[SupplierListView].[IsActive] = 1");
                            break;
                        }
                    case "SupplierFilterOption_OnlyNotActive":
                        {
                            AppendToBuilderWithAndIfNotEmpty(whereStatmentCondition, "[SupplierListView].[IsActive] = 0");
                            break;
                        }
                    // Any other filter name throws, and Execute turns that into a SearchException.
                    default:
                        {
                            throw new NotImplementedException(String.Format("Filter {0} is not Implementet", supplierSearchArgument.SelectedFilter.FilterName));
                        }
                }
                //Sales Represenative
                if (supplierSearchArgument.AdvancedSearchOption.AgentId != null)
                {
                    // The agent id is compared against the view's SourceId column.
                    AppendToBuilderWithAndIfNotEmpty(whereStatmentCondition, "[SupplierListView].[SourceId] = @agentId");
                    cmd.Parameters.Add("@agentId", SqlType.BigInt).Value = supplierSearchArgument.AdvancedSearchOption.AgentId.Value;
                }
                //advanced search results list 
                if (supplierIds != null && supplierIds.Count > 0)
                {
                    // Ids are written into the SQL text rather than passed as parameters; they are
                    // longs joined by CreateIdString, so [7,9] gives IN (7,9).
                    string idString = CreateIdString(supplierIds);

                    AppendToBuilderWithAndIfNotEmpty(whereStatmentCondition, String.Format("[SupplierListView].[SupplierId] IN ({0})", idString));
                }
                //Restrictions
                switch (supplierSearchArgument.Restriction.RestrictionType)
                {
                    // An empty restriction type and the article-use restriction both add no
                    // clause.
                    case "":
                    case "SupplierSearchForUseInArticle":
                        {
                            break;
                        }
                    case "SupplierSearchWithChangeDateRestricted":
                        {
                            AppendToBuilderWithAndIfNotEmpty(whereStatmentCondition, "[SupplierListView].[UpdateTime] >= @StartDate");
                            // RestrictionValue is parsed with the invariant culture, so its
                            // expected text format does not depend on the server's culture; an
                            // unparsable value throws FormatException, which Execute wraps.
                            cmd.Parameters.Add("@StartDate", SqlType.DateTime).Value = DateTime.Parse(supplierSearchArgument.Restriction.RestrictionValue, CultureInfo.InvariantCulture);
                            break;
                        }
                    default:
                        {
                            throw new NotImplementedException(String.Format("Restriction {0} is not Implementet", supplierSearchArgument.Restriction.RestrictionType));
                        }
                }

                //quicksearch
                if (!string.IsNullOrEmpty(supplierSearchArgument.SearchString))
                {
                    // The quick-search text matches when it appears in any one of these view
                    // columns.
                    AppendToBuilderWithAndIfNotEmpty(whereStatmentCondition,
                        @" 
(
        [SupplierListView].[CreditorNumber] LIKE @SearchString
    OR
        [SupplierListView].[Name] LIKE @SearchString
    OR
        [SupplierListView].[NameAffex] LIKE @SearchString
    OR
        [SupplierListView].[Line1] LIKE @SearchString
    OR
        [SupplierListView].[Line2] LIKE @SearchString
    OR
        [SupplierListView].[Line3] LIKE @SearchString
    OR
        [SupplierListView].[PostCode] LIKE @SearchString
    OR
        [SupplierListView].[City] LIKE @SearchString
    OR
        [SupplierListView].[LastName] LIKE @SearchString
    OR
        [SupplierListView].[FirstName] LIKE @SearchString
    OR
        [SupplierListView].[ArticleInfo] LIKE @SearchString
)");

                    // Wrapped in % for a contains-match, so "Berg" becomes "%Berg%"; the parameter
                    // is declared as VarChar of length 132.
                    cmd.Parameters.Add("@SearchString", SqlType.VarChar, 132).Value = String.Format("%{0}%", supplierSearchArgument.SearchString);
                }


                // The count has no TOP, so it reports every matching row even when the row query
                // below is limited.
                var countSb = new StringBuilder();
                countSb.AppendLine(@"
SELECT 
    Count(*) 
FROM 
    [SupplierListView]");

                if (whereStatmentCondition.Length > 0)
                {
                    countSb.AppendFormat(" WHERE {0}", whereStatmentCondition);
                }


                cmd.CommandText = countSb.ToString();
                cmd.CommandType = CommandType.Text;
                int counter;

                // COUNT(*) returns exactly one row, so a single Read is enough.
                using (var rd = new SafeDataReader(cmd.ExecuteReader()))
                {
                    rd.Read();
                    counter = rd.GetInt32(0);
                }

                var querySb = new StringBuilder();

                // Unless ShowAllRows is set, at most 300 rows are loaded; for example, 450 matches
                // give 300 items while OrignalRowCount stays 450.
                if (supplierSearchArgument.ShowAllRows)
                {
                    querySb.AppendLine(" SELECT " );
                }
                else
                {
                    querySb.AppendLine(" SELECT TOP(300)");
                }


                // This column order is the ordinal order that FetchObject reads, so adding,
                // removing or moving a column must be mirrored there.
                querySb.AppendLine(@"
    [SupplierListView].[SupplierId],
    [SupplierListView].[CreditorNumber],
    [SupplierListView].[Name],
    [SupplierListView].[NameAffex],
    [SupplierListView].[PromotionalContentANumber],
    [SupplierListView].[SupplierWarningLength],
    [SupplierListView].[SupplierNoticeLength],
    [SupplierListView].[IsActive],
    [SupplierListView].[UpdateTime],
    [SupplierListView].[Line1],
    [SupplierListView].[Line2],
    [SupplierListView].[Line3],
    [SupplierListView].[PostCode],
    [SupplierListView].[City],
    [SupplierListView].[CountryId],
    [SupplierListView].[FirstName],
    [SupplierListView].[LastName],
    [SupplierListView].[Value],
    [SupplierListView].[CurrencyId],
    [SupplierListView].[ArticleInfo] , 
    [SupplierListView].[SupplierIdentifier]
FROM 
    [SupplierListView]");


                if (whereStatmentCondition.Length != 0)
                {
                    querySb.AppendFormat(" WHERE {0}", whereStatmentCondition);
                }

                // The same cmd is reused, so the parameters added above for the count query also
                // serve this query.
                cmd.CommandText = querySb.ToString();

                cmd.CommandType = CommandType.Text;

                // CreateFromSearch executes the command and stores counter as the list's
                // OrignalRowCount.
                return SupplierSearchResultList.CreateFromSearch(cmd, counter);
            }
        }

        /// <summary>
        /// Finds supplier ids whose linked contact persons match any word of the name in first or
        /// last name. Each word gets its own numbered parameter and all conditions are joined with
        /// OR, so "Anna Berg" yields four LIKE conditions and a person matching only "Berg" still
        /// counts.
        /// </summary>
        private static List<long> ExecuteContactPersonSearch(SupplierSearchArgument searchArgument)
        {
            List<long> resultList = new List<long>();
            using (var cm = Database.GetConnectionManager())
            using (var cmd = cm.CreateCommand())
            {
                var whereString = new StringBuilder();

                // Splitting on spaces skips empty entries. For example, "Anna  Berg" yields
                // "Anna" and "Berg".
                string[] stringArr = searchArgument.AdvancedSearchOption.ContactPersonName.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);

                for (int i = 0; i < stringArr.Length; i++)
                {
                    var paramName = String.Format("@myParam_{0}", i);
                    // Each word is wrapped in % for a contains-match and sent as VarChar of length
                    // 32.
                    cmd.Parameters.Add(paramName, SqlType.VarChar, 32).Value = String.Format("%{0}%", stringArr[i]);

                    AppendToBuilderWithOrIfNotEmpty(whereString, String.Format("[ContactPerson].[FirstName] like {0}", paramName));
                    AppendToBuilderWithOrIfNotEmpty(whereString, String.Format("[ContactPerson].[LastName] like {0}", paramName));
                }

                cmd.CommandType = CommandType.Text;

                // Only base contact persons whose link row has the given reference type are
                // returned, and the link's TargetId is taken as the supplier id.
                cmd.CommandText = String.Format(@"
SELECT
    [LinkContactPerson].[TargetId]
FROM 
    [ContactPerson]
        LEFT OUTER JOIN [LinkContactPerson]
            ON [ContactPerson].[ContactPersonId] = [LinkContactPerson].[SourceId]
WHERE
        [ContactPerson].[IsBase] = 1
    AND
        [LinkContactPerson].[PrimaryReferenceTypeId] = 3
    AND
        ({0})", whereString);


                using (var rd = new SafeDataReader(cmd.ExecuteReader()))
                {
                    while (rd.Read())
                    {
                        long supplierId = rd.GetInt64(0);
                        // A supplier linked to several matching contacts is listed once;
                        // List.Contains makes each check linear in the list size.
                        if (!resultList.Contains(supplierId))
                        {
                            resultList.Add(supplierId);
                        }
                    }
                }
            }
            return resultList;
        }

        /// <summary>
        /// Dispatches on the sign search type; any value other than And or Or throws.
        /// </summary>
        private List<long> ExecuteSignSearch(string signIdListString, SignSearchType signIdListType)
        {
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
                        throw new NotImplementedException(String.Format("SearchType {0} is not Implementet", signIdListType));
                    }
            }
        }

        /// <summary>
        /// Runs one query per sign id and intersects the supplier sets, so a supplier remains only
        /// if it carries every sign. Returns null when the string holds no ids, which
        /// CreateCombinedList then treats as no restriction.
        /// </summary>
        private List<long> ExecuteSignAndSearch(string signIdListString)
        {
            string[] stringArray = signIdListString.Split(new char[] { ','}, StringSplitOptions.RemoveEmptyEntries);
            // Convert.ToInt64 throws on a non-numeric entry, and Execute wraps that as a
            // SearchException.
            List<long> signIdList = stringArray.Select(idString => Convert.ToInt64(idString)).ToList();

            List<long> supplierIdList = null;

            using (var cm = Database.GetConnectionManager())
            using (var cmd = cm.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;

                cmd.CommandText = @"
SELECT
    [LinkSupplierSupplierSign].[SupplierId]
FROM
    [LinkSupplierSupplierSign]
WHERE
        [LinkSupplierSupplierSign].[SupplierSignId] = @SignId";

                // The parameter is added once and only its value changes per sign, so the same
                // command text runs for every id.
                cmd.Parameters.Add("SignId", SqlType.BigInt);

                foreach (var signId in signIdList)
                {
                    cmd.Parameters["SignId"].Value = signId;
                    
                    using (var rd = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        var signSupplierIds = new List<long>();

                        while (rd.Read())
                        {
                            long supplierId = rd.GetInt64(0);

                            if (!signSupplierIds.Contains(supplierId))
                            {
                                signSupplierIds.Add(supplierId);
                            }
                        }

                        // On the first pass supplierIdList is null, so it becomes this sign's
                        // list; later passes keep only the ids also found for the current sign.
                        supplierIdList = CreateCombinedList(supplierIdList, signSupplierIds);
                    }
                }

            }

            return supplierIdList;
        }

        /// <summary>
        /// Returns every supplier carrying at least one of the signs, using a single IN query with
        /// duplicates removed.
        /// </summary>
        private List<long> ExecuteSignOrSearch(string signIdListString)
        {
            List<long> searchResult = new List<long>();
            // Splits on commas, parses each entry as a long and joins them again; "3,,8" becomes
            // "3,8" because empty entries are dropped.
            string signIdString = CreateIdString(signIdListString.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(idString => Convert.ToInt64(idString)));
            using (var cm = Database.GetConnectionManager())
            using (var cmd = cm.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;

                cmd.CommandText = String.Format(
@"
SELECT
    [LinkSupplierSupplierSign].[SupplierId]
FROM
    [LinkSupplierSupplierSign]
WHERE
        [LinkSupplierSupplierSign].[SupplierSignId] IN ({0})", signIdString);

                using (var rd = new SafeDataReader(cmd.ExecuteReader()))
                {
                    while (rd.Read())
                    {
                        long suplplierId = rd.GetInt64(0);

                        if (!searchResult.Contains(suplplierId))
                        {
                            searchResult.Add(suplplierId);
                        }
                    }
                }

            }
            return searchResult;
        }

        /// <summary>
        /// Finds supplier ids of addresses matching an optional country and an optional text; when
        /// both are given, both must hold.
        /// </summary>
        private static List<long> ExecuteAddressSearch(int? countryId, string addressSearchString)
        {
            List<long> searchResult = new List<long>();
            using (var cm = Database.GetConnectionManager())
            using (var cmd = cm.CreateCommand())
            {
                var whereString = new StringBuilder();
                // The builder starts with the full SELECT and a first WHERE condition, so it is
                // never empty and every clause appended below gets an AND prefix.
                whereString.Append(@"
SELECT 
    [RootAddress].[SupplierId]
    ,* 
FROM 
    [RootAddress] 
WHERE 
    [RootAddress].[SupplierId] IS NOT NULL");

                if (countryId.HasValue)
                {
                    AppendToBuilderWithAndIfNotEmpty(whereString, "[RootAddress].[CountryId] = @CountryId");
                    cmd.Parameters.Add("CountryId", SqlType.Int).Value = countryId.Value;
                }
                if (!String.IsNullOrEmpty(addressSearchString))
                {
                    AppendToBuilderWithAndIfNotEmpty(whereString,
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
                    cmd.Parameters.Add("searchString", SqlType.VarChar, 32).Value = String.Format("%{0}%", addressSearchString);
                }

                cmd.CommandType = CommandType.Text;
                cmd.CommandText = whereString.ToString();

                using (var rd = new SafeDataReader(cmd.ExecuteReader()))
                {
                    while (rd.Read())
                    {
                        // Reads ordinal 0, the explicitly selected SupplierId that comes before
                        // the columns from *.
                        long supplierId = rd.GetInt64(0);

                        if (!searchResult.Contains(supplierId))
                        {
                            searchResult.Add(supplierId);
                        }
                    }
                }
            }
            return searchResult;
        }

        /// <summary>
        /// Prefixes AND only when text is already present, so the first clause stands alone;
        /// appending "A" then "B" gives "A", "AND", "B" on separate lines.
        /// </summary>
        private static void AppendToBuilderWithAndIfNotEmpty(StringBuilder stringBuilder, string text)
        {
            if (stringBuilder.Length != 0)
                stringBuilder.AppendLine(" AND ");
            stringBuilder.AppendLine(text);
        }

        /// <summary>
        /// Works like the AND helper but joins with OR; it is used for the contact-person word
        /// conditions.
        /// </summary>
        private static void AppendToBuilderWithOrIfNotEmpty(StringBuilder stringBuilder, string text)
        {
            if (stringBuilder.Length != 0)
                stringBuilder.AppendLine(" OR ");
            stringBuilder.AppendLine(text);
        }

        /// <summary>
        /// Joins ids with commas and no spaces; an empty sequence gives an empty string.
        /// </summary>
        private static string CreateIdString(IEnumerable<long> idList)
        {
            var stringBuilder = new StringBuilder();

            foreach (var id in idList)
            {

                if (stringBuilder.Length != 0)
                {
                    stringBuilder.Append(",");
                }

                stringBuilder.Append(id);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Intersects two id lists, with null standing for no restriction: if either list is null,
        /// the other is returned as the same instance. Otherwise the result keeps firstIdList's
        /// order and contains only its ids that also appear in secondIdList; List.Contains makes
        /// this quadratic.
        /// </summary>
        private static List<long> CreateCombinedList(List<long> firstIdList, List<long> secondIdList)
        {
            if (firstIdList == null)
                return secondIdList;

            if (secondIdList == null)
                return firstIdList;

            var resultList = new List<long>();

            foreach (var id in firstIdList)
            {
                if (secondIdList.Contains(id))
                {
                    resultList.Add(id);
                }
            }

            return resultList;
        }

        #endregion
    }

    #endregion

    #region Suche

    /// <summary>
    /// Filled only through GetObject, from a reader positioned on a row of the default search
    /// query; all setters are private.
    /// </summary>
    [Serializable]
    [ReportTypeAttribute(ReportType.Supplier)]
    public class SupplierSearchResultItem
    {
        #region Felder

        /// <summary>
        /// Kept as the SmartDate returned by the reader and converted on access.
        /// </summary>
        private Csla.SmartDate supplierUpdateTime;

        #endregion

        #region Properties
        public Int64 SupplierId { get; private set; }

        public Guid SupplierIdentifier { get; private set; }

        public string PhoneNumber { get; private set; }

        public Int64 CurrencyId { get; private set; }

        public string ContactPersonLastName { get; private set; }

        public string ContactPersonFirstName { get; private set; }

        public Int32 CountryId { get; private set; }

        public string PostCode { get; private set; }

        public string City { get; private set; }

        public string Line1 { get; private set; }

        public string Line2 { get; private set; }

        public string Line3 { get; private set; }

        /// <summary>
        /// Casts the stored SmartDate to DateTime on every read.
        /// </summary>
        public DateTime SupplierUpdateTime
        {
            get { return (DateTime)supplierUpdateTime; }
        }

        public bool SupplierIsActive { get; private set; }

        public Int64 SupplierNoticeLength { get; private set; }

        public Int64 SupplierWarningLength { get; private set; }

        public string PromotionalContentANumber { get; private set; }

        public string NameAffex { get; private set; }

        public string Name { get; private set; }

        public Int64 CreditorNumber { get; private set; }

        /// <summary>
        /// Computed from the first and last name on each access, not stored.
        /// </summary>
        public string ContactPersonFullName
        {
            get
            {
                return Library.Helpers.StringHelper.CreateFullName(ContactPersonFirstName, ContactPersonLastName); 
            }
        }

        #endregion


        public override string ToString()
        {
            // Uses the invariant culture so the text is the plain id whatever the current culture
            // is.
            return this.SupplierId.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        private SupplierSearchResultItem()
        {
            /* Require use of factory method */
        }

        internal static SupplierSearchResultItem GetObject(SafeDataReader rd)
        {
            var result = new SupplierSearchResultItem();
            result.FetchObject(rd);
            return result;
        }

        /// <summary>
        /// Reads columns by ordinal, so it depends on the SELECT order in ExecuteDefaultSearch;
        /// SafeDataReader turns database nulls into default values.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            SupplierId = dr.GetInt64(0);
            CreditorNumber = dr.GetInt64(1);
            Name = dr.GetString(2);
            NameAffex = dr.GetString(3);
            PromotionalContentANumber = dr.GetString(4);
            SupplierWarningLength = dr.GetInt64(5);
            SupplierNoticeLength = dr.GetInt64(6);
            SupplierIsActive = dr.GetBoolean(7);
            supplierUpdateTime = dr.GetSmartDate(8);
            Line1 = dr.GetString(9);
            Line2 = dr.GetString(10);
            Line3 = dr.GetString(11);
            PostCode = dr.GetString(12);
            City = dr.GetString(13);
            CountryId = dr.GetInt32(14);
            ContactPersonFirstName = dr.GetString(15);
            ContactPersonLastName = dr.GetString(16);
            PhoneNumber = dr.GetString(17);
            CurrencyId = dr.GetInt64(18);
            SupplierIdentifier = dr.GetGuid(20);
        }
    }

    /// <summary>
    /// A plain list of result items plus the total match count, which can exceed Count when the
    /// query was limited.
    /// </summary>
    [Serializable]
    public class SupplierSearchResultList : List<SupplierSearchResultItem>
    {
        #region Ctor

        private SupplierSearchResultList()
        { }

        #endregion

        /// <summary>
        /// Number of rows the count query matched before any TOP limit.
        /// </summary>
        public int OrignalRowCount { get; set; }

        /// <summary>
        /// Public search entry; it delegates to the internal command so callers need no data-portal
        /// handling.
        /// </summary>
        public static SupplierSearchResultList Search(SupplierSearchArgument argument)
        {
            return SupplierSearchCommand.Execute(argument);
        }

        /// <summary>
        /// Used for an empty result, for example when an advanced search matches nothing.
        /// </summary>
        public static SupplierSearchResultList CreateNew()
        {

            return new SupplierSearchResultList();
        }

        /// <summary>
        /// Executes the already prepared command and adds one item per returned row.
        /// </summary>
        internal static SupplierSearchResultList CreateFromSearch(SqlCommand cm, int counter)
        {
            var searchResult = new SupplierSearchResultList();

            searchResult.OrignalRowCount = counter;

            using (var rd = new SafeDataReader(cm.ExecuteReader()))
            {
                while (rd.Read())
                {
                    searchResult.Add(SupplierSearchResultItem.GetObject(rd));
                }
            }
            return searchResult;
        }
    }

    #endregion
}
