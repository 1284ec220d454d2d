/*
 * Builds a read-only statistics list of base customers with their phone, mail and latest activity
 * dates. Each DataPortal_Fetch overload sends one batch of five SELECTs and hands the reader to
 * Fetch. Fetch turns the first result set into list items, then walks the other four sets and
 * matches their rows to items by CustomerId to fill LastTender, LastIndent and LastAction. The
 * overload taking criteria switches on a name filter in every query, while the parameterless one
 * loads all base customers. IsReadOnly is lifted only while the items are being added.
 */
using System;
using Beldelin.PromotionalOffice.Common.Extensions;
using Beldelin.PromotionalOffice.DataLayer;
using Csla;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable()]
    public class CustomerStatisticCustomerDetailList : ReadOnlyListBase<CustomerStatisticCustomerDetailList, CustomerStatisticCustomerDetails>
    {
        private CustomerStatisticCustomerDetailList()
        {}

        /// <summary>
        /// Loads every base customer with no name filter, through the parameterless
        /// DataPortal_Fetch.
        /// </summary>
        public static CustomerStatisticCustomerDetailList GetList()
        {
            return DataPortal.Fetch<CustomerStatisticCustomerDetailList>();
        }

        /// <summary>
        /// Routes to the criteria overload. A null or empty search still switches on the LIKE
        /// filter, with the pattern %%.
        /// </summary>
        public static CustomerStatisticCustomerDetailList GetListBySearchString(string search)
        {
            return DataPortal.Fetch<CustomerStatisticCustomerDetailList>(new CustomerStatisticCustomerDetailListCriteria(search));
        }

        protected void DataPortal_Fetch(CustomerStatisticCustomerDetailListCriteria criteria)
        {
            try
            {
                IsReadOnly = false;
                using (var connectionManager = Database.GetConnectionManager())
                {
                    using (var cmd = connectionManager.CreateCommand())
                    {
                        // The batch returns five result sets, which Fetch reads in this order:
                        // customer rows, last tender per customer, last indent per customer, last
                        // LinkCustomerCustomerUserEvent insert, last CustomerUserEventHistory
                        // insert. The INNER JOINs keep only customers with at least one phone link
                        // (ContactDetailTypeId 1) and one mail link (type 5). A customer with two
                        // phone numbers yields two rows, which GROUP BY keeps apart because the
                        // values differ. The first set's column order must match the indexes read
                        // in CustomerStatisticCustomerDetails.Child_Fetch.
                        String sql = @"
SELECT
    [Customer].[CustomerId] AS CustomerId,
    [Customer].[Name] AS CustomerName,
    [Customer].[DateInsert] AS InsertDate,
    [Customer].[UpdateTime] AS UpdateDate,
    [Customer].[AgentUserId] AS AgentId,
    [PhoneContactDetail].[Value] AS CustomerPhoneNumber,
    [MailContactDetail].[Value] AS CustomerMail,
    [Customer].[DebitorNumber]
FROM
    [Customer] WITH (NOLOCK)
	-- Telefonnummer des Kunden laden
	INNER JOIN [dbo].[LinkContactDetail] AS LinkPhoneContactDetail WITH (NOLOCK) CROSS JOIN [dbo].[ContactDetail] AS PhoneContactDetail WITH (NOLOCK)
		ON 
				[Customer].[CustomerId] = [LinkPhoneContactDetail].[TargetId] 
			AND	
				[LinkPhoneContactDetail].[PrimaryReferenceTypeId] = 2
			AND
				[LinkPhoneContactDetail].[SourceId] = [PhoneContactDetail].[ContactDetailId] 
			AND 
				[PhoneContactDetail].[ContactDetailTypeId] = 1
	-- email des Kunden laden
	INNER JOIN [dbo].[LinkContactDetail] AS LinkMailContactDetail WITH (NOLOCK) CROSS JOIN [dbo].[ContactDetail] AS MailContactDetail WITH (NOLOCK)
		ON 
				[Customer].[CustomerId] = [LinkMailContactDetail].[TargetId] 
			AND	
				[LinkMailContactDetail].[PrimaryReferenceTypeId] = 2
			AND
				[LinkMailContactDetail].[SourceId] = [MailContactDetail].[ContactDetailId] 
			AND 
				[MailContactDetail].[ContactDetailTypeId] = 5
WHERE
	[Customer].[IsBase] = 1 
	-- search AND [Customer].[Name] LIKE @searchString
GROUP BY
	[Customer].[CustomerId],
	[Customer].[Name],
	[Customer].[DateInsert],
	[Customer].[UpdateTime],
	[Customer].[AgentUserId],
	[PhoneContactDetail].[Value],
	[MailContactDetail].[Value],
	[Customer].[DebitorNumber]

SELECT
	[Tender].[CustomerId],
    MAX([Tender].[DateInsert]) AS LastTender
FROM
    [Tender]
    LEFT OUTER JOIN [Customer] ON [Tender].[CustomerId] = [Customer].[CustomerId]
WHERE
	[Customer].[IsBase] = 1
	-- search AND [Customer].[Name] LIKE @searchString
GROUP BY
	[Tender].[CustomerId]
	
	
SELECT
	[Indent].[CustomerId],
    MAX([Indent].[DateInsert]) AS LastIndent
FROM
    [Indent]
    LEFT OUTER JOIN [Customer] ON [Indent].[CustomerId] = [Customer].[CustomerId]
WHERE
	[Customer].[IsBase] = 1
	-- search AND [Customer].[Name] LIKE @searchString
GROUP BY
	[Indent].[CustomerId]

SELECT 
	[Customer].[CustomerId],
	MAX([LinkCustomerCustomerUserEvent].[InsertDate])
FROM 
	[LinkCustomerCustomerUserEvent]
	LEFT OUTER JOIN [Customer] ON [LinkCustomerCustomerUserEvent].[CustomerId] = [Customer].[CustomerId]
WHERE
	[Customer].[IsBase] = 1
	-- search AND [Customer].[Name] LIKE @searchString
GROUP BY
	[Customer].[CustomerId]

SELECT 
	[Customer].[CustomerId],
	MAX([CustomerUserEventHistory].[InsertDate])
FROM 
	[CustomerUserEventHistory]
	LEFT OUTER JOIN [Customer] ON [CustomerUserEventHistory].[CustomerId] = [Customer].[CustomerId]
WHERE
	[Customer].[IsBase] = 1
	-- search AND [Customer].[Name] LIKE @searchString
GROUP BY
	[Customer].[CustomerId]";

                        // Removing the marker turns each commented line into an active AND
                        // [Customer].[Name] LIKE @searchString. The marker appears once in each
                        // SELECT, so all five sets are filtered by the same name and stay
                        // consistent with one another.
                        sql = sql.Replace("-- search", string.Empty);
                        cmd.CommandText = sql;
                        cmd.CommandType = System.Data.CommandType.Text;

                        // Wraps the search in wildcards for a substring match, so "Mül" becomes
                        // %Mül%. A null Search gives %%, which matches every non-null name. The
                        // parameter is declared VarChar with size 50.
                        cmd.Parameters.Add("searchString", Devart.Data.SqlServer.SqlType.VarChar, 50).Value = string.Format("%{0}%", criteria.Search);

                        using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                        {
                            Fetch(dr);
                        }
                    }
                }
                // Reached only after the reader has been fully consumed. On a SqlException this
                // line is skipped and the error is rethrown as a DataLayerException carrying just
                // the message.
                IsReadOnly = true;
            }
            catch (Devart.Data.SqlServer.SqlException e)
            {
                throw new DataLayerException(e.Message);
            }
        }

        /// <summary>
        /// Sends the same batch as the criteria overload, but the search markers stay SQL comments
        /// and no parameter is added, so no name filter applies.
        /// </summary>
        protected void DataPortal_Fetch()
        {
            try
            {
                IsReadOnly = false;
                using (var connectionManager = Database.GetConnectionManager())
                {
                    using (var cmd = connectionManager.CreateCommand())
                    {
                        // The text matches the criteria overload's query exactly; a change to one
                        // has to be made to both to keep the result-set order that Fetch expects.
                        String sql = @"
SELECT
    [Customer].[CustomerId] AS CustomerId,
    [Customer].[Name] AS CustomerName,
    [Customer].[DateInsert] AS InsertDate,
    [Customer].[UpdateTime] AS UpdateDate,
    [Customer].[AgentUserId] AS AgentId,
    [PhoneContactDetail].[Value] AS CustomerPhoneNumber,
    [MailContactDetail].[Value] AS CustomerMail,
    [Customer].[DebitorNumber]
FROM
    [Customer] WITH (NOLOCK)
	-- Telefonnummer des Kunden laden
	INNER JOIN [dbo].[LinkContactDetail] AS LinkPhoneContactDetail WITH (NOLOCK) CROSS JOIN [dbo].[ContactDetail] AS PhoneContactDetail WITH (NOLOCK)
		ON 
				[Customer].[CustomerId] = [LinkPhoneContactDetail].[TargetId] 
			AND	
				[LinkPhoneContactDetail].[PrimaryReferenceTypeId] = 2
			AND
				[LinkPhoneContactDetail].[SourceId] = [PhoneContactDetail].[ContactDetailId] 
			AND 
				[PhoneContactDetail].[ContactDetailTypeId] = 1
	-- email des Kunden laden
	INNER JOIN [dbo].[LinkContactDetail] AS LinkMailContactDetail WITH (NOLOCK) CROSS JOIN [dbo].[ContactDetail] AS MailContactDetail WITH (NOLOCK)
		ON 
				[Customer].[CustomerId] = [LinkMailContactDetail].[TargetId] 
			AND	
				[LinkMailContactDetail].[PrimaryReferenceTypeId] = 2
			AND
				[LinkMailContactDetail].[SourceId] = [MailContactDetail].[ContactDetailId] 
			AND 
				[MailContactDetail].[ContactDetailTypeId] = 5
WHERE
	[Customer].[IsBase] = 1 
	-- search AND [Customer].[Name] LIKE @searchString
GROUP BY
	[Customer].[CustomerId],
	[Customer].[Name],
	[Customer].[DateInsert],
	[Customer].[UpdateTime],
	[Customer].[AgentUserId],
	[PhoneContactDetail].[Value],
	[MailContactDetail].[Value],
	[Customer].[DebitorNumber]

SELECT
	[Tender].[CustomerId],
    MAX([Tender].[DateInsert]) AS LastTender
FROM
    [Tender]
    LEFT OUTER JOIN [Customer] ON [Tender].[CustomerId] = [Customer].[CustomerId]
WHERE
	[Customer].[IsBase] = 1
	-- search AND [Customer].[Name] LIKE @searchString
GROUP BY
	[Tender].[CustomerId]
	
	
SELECT
	[Indent].[CustomerId],
    MAX([Indent].[DateInsert]) AS LastIndent
FROM
    [Indent]
    LEFT OUTER JOIN [Customer] ON [Indent].[CustomerId] = [Customer].[CustomerId]
WHERE
	[Customer].[IsBase] = 1
	-- search AND [Customer].[Name] LIKE @searchString
GROUP BY
	[Indent].[CustomerId]

SELECT 
	[Customer].[CustomerId],
	MAX([LinkCustomerCustomerUserEvent].[InsertDate])
FROM 
	[LinkCustomerCustomerUserEvent]
	LEFT OUTER JOIN [Customer] ON [LinkCustomerCustomerUserEvent].[CustomerId] = [Customer].[CustomerId]
WHERE
	[Customer].[IsBase] = 1
	-- search AND [Customer].[Name] LIKE @searchString
GROUP BY
	[Customer].[CustomerId]

SELECT 
	[Customer].[CustomerId],
	MAX([CustomerUserEventHistory].[InsertDate])
FROM 
	[CustomerUserEventHistory]
	LEFT OUTER JOIN [Customer] ON [CustomerUserEventHistory].[CustomerId] = [Customer].[CustomerId]
WHERE
	[Customer].[IsBase] = 1
	-- search AND [Customer].[Name] LIKE @searchString
GROUP BY
	[Customer].[CustomerId]";

                        cmd.CommandText = sql;
                        cmd.CommandType = System.Data.CommandType.Text;

                        using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                        {
                            Fetch(dr);
                        }
                    }
                }
                IsReadOnly = true;
            }
            catch (Devart.Data.SqlServer.SqlException e)
            {
                throw new DataLayerException(e.Message);
            }
        }

        /// <summary>
        /// Expects the five result sets in the order of the batch and advances between them with
        /// NextResult. Rows of the later sets are matched to items by CustomerId, and rows for
        /// customers that are absent from the first set are ignored.
        /// </summary>
        private void Fetch(SafeDataReader dr)
        {
            // Suppresses ListChanged notifications during the bulk load; they are switched back on
            // after the last set.
            RaiseListChangedEvents = false;

            while (dr.Read())
            {
                var details = CustomerStatisticCustomerDetails.GetObject(dr);
                // Keeps only the first row read for each CustomerId. A customer with two phone
                // numbers becomes one item, carrying the phone and mail of whichever row came
                // first.
                if (FindByCustomerId(details.CustomerId) == null)
                {
                    this.Add(details);
                }
            }

            // fetch last tender date
            dr.NextResult();
            while (dr.Read())
            {
                // In every later set, column 0 holds the CustomerId and column 1 holds the MAX
                // date.
                var customerId = dr.GetInt64(0);
                var lastTender = dr.GetSmartDate(1);

                // Customer ids in the later sets that are not in the list are skipped.
                var customerDetails = FindByCustomerId(customerId);
                if (customerDetails != null)
                {
                    customerDetails.LastTender = lastTender;
                }
            }

            // fetch last indent date
            dr.NextResult();
            while (dr.Read())
            {
                var customerId = dr.GetInt64(0);
                var lastIndent = dr.GetSmartDate(1);

                var customerDetails = FindByCustomerId(customerId);
                if (customerDetails != null)
                {
                    customerDetails.LastIndent = lastIndent;
                }
            }

            // fetch last CustomerContactNote date
            dr.NextResult();
            // The fourth set gives LastAction its first value, taken from
            // LinkCustomerCustomerUserEvent.
            while (dr.Read())
            {
                var customerId = dr.GetInt64(0);
                var lastContact = dr.GetSmartDate(1);

                var customerDetails = FindByCustomerId(customerId);
                if (customerDetails != null)
                {
                    customerDetails.LastAction = lastContact;
                }
            }

            // fetch last CustomerUserEvent date
            dr.NextResult();
            while (dr.Read())
            {
                var customerId = dr.GetInt64(0);
                var lastEvent = dr.GetSmartDate(1);

                var customerDetails = FindByCustomerId(customerId);
                // The history set fills LastAction only where the fourth set left it empty, with
                // no comparison of dates. A customer with a link event on day 10 and history on
                // day 12 keeps day 10, while one left empty by the fourth set gets day 12.
                if (customerDetails != null && customerDetails.LastAction.IsEmpty)
                {
                    customerDetails.LastAction = lastEvent;
                }
            }

            RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Same scan as FindByCustomerId, but a missing id throws IndexOutOfRangeException instead
        /// of returning null.
        /// </summary>
        private CustomerStatisticCustomerDetails GetByCustomerId(long customerId)
        {
            foreach (var customer in this)
            {
                if (customer.CustomerId == customerId)
                {
                    return customer;
                }
            }
            throw new IndexOutOfRangeException("CustomerId not in list");
        }

        /// <summary>
        /// Linear scan that returns the first item with the id, or null. Fetch calls it once per
        /// row, so the load cost grows with the number of items times the number of rows.
        /// </summary>
        private CustomerStatisticCustomerDetails FindByCustomerId(long customerId)
        {
            foreach (var customer in this)
            {
                if (customer.CustomerId == customerId)
                {
                    return customer;
                }
            }
            return null;
        }


        /// <summary>
        /// Carries the optional name filter to the criteria overload of DataPortal_Fetch.
        /// </summary>
        [Serializable]
        protected class CustomerStatisticCustomerDetailListCriteria : POCriteriaBase
        {
            public readonly String Search;

            public CustomerStatisticCustomerDetailListCriteria(String searchString)
            {
                // Null or empty input leaves Search null, and the fetch then formats it into the
                // pattern %%.
                if (!String.IsNullOrEmpty(searchString))
                {
                    this.Search = searchString;
                }
            }
        }
    }
}
