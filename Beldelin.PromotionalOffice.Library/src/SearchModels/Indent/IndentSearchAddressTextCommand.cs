/*
 * Finds the owner ids of address rows that contain a given text in any post, dispatch or invoice
 * address field, and returns them as a list of longs with no repeats. The static Execute builds
 * the command from the search argument. On the client it sends the command through the CSLA data
 * portal and turns a DataPortalException back into its business exception. Anywhere else it calls
 * DataPortal_Execute on the same object. DataPortal_Execute opens a connection, runs one
 * parameterized LIKE query over all the address columns and collects the first column of each row
 * into the result field, which Execute then returns.
 */
using System;
using System.Collections.Generic;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.DataLayer;
using System.Data;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Indent
{
    /// <summary>
    /// The CSLA data portal can only carry a command between client and server when the command is
    /// serializable, and that includes the search argument and the result list it holds.
    /// </summary>
    [Serializable()]
    internal class IndentSearchAddressTextCommand : POCommandBase<IndentSearchAddressTextCommand>
    {
        #region Properties

        /// <summary>
        /// Only AdvancedSearchOption.AddressText is read from this argument; the rest of it plays
        /// no part in this search.
        /// </summary>
        private readonly IndentSearchArgument _searchArgument;
        /// <summary>
        /// Stays null until DataPortal_Execute runs. After that it holds each matching owner id
        /// once, in the order the reader first returned it.
        /// </summary>
        private List<long> _result;

        #endregion

        #region Constructors

        /// <summary>
        /// The constructor is private, so the only way to create the command is through Execute,
        /// which always pairs construction with execution.
        /// </summary>
        private IndentSearchAddressTextCommand(IndentSearchArgument arg)
        {
            _searchArgument = arg;
        }

        #endregion

        #region Factory

        /// <summary>
        /// The returned list may be empty but not null, because every path that returns normally
        /// has first run DataPortal_Execute, which assigns a new list.
        /// </summary>
        internal static List<long> Execute(IndentSearchArgument arg)
        {
            var result = new IndentSearchAddressTextCommand(arg);
            // When the code is already running outside the client, for example inside another
            // portal call on the server, the query runs in place instead of going through the
            // portal a second time.
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    // The portal returns the executed command, and _result is read from that
                    // returned object. That is why the variable is reassigned rather than the
                    // original instance being kept.
                    result = DataPortal.Execute(result);
                }
                catch (DataPortalException ex)
                {
                    // Callers get the business exception that the server-side code raised instead
                    // of the portal's wrapper exception.
                    throw ex.BusinessException;
                }
            }
            else
            {
                result.DataPortal_Execute();
            }

            return result._result;
        }


        #endregion

        #region Data Access

        /// <summary>
        /// Runs on the data side of the portal. It fills _result from the database and has no other
        /// effect on state.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            // The list is created fresh on every run, so a second execution never carries ids over
            // from an earlier one.
            _result = new List<long>();

            // The connection manager and the command are disposed when their using blocks end,
            // including when the query throws.
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    // Only rows with OwnerType 15 are considered. Because the column tests are
                    // joined with OR, a row counts as a match as soon as any single post, dispatch
                    // or invoice field contains the text, and its OwnerId is returned.
                    cmd.CommandText = @"
SELECT 
        [TenderIndentAddress].[OwnerId]
FROM 
    [TenderIndentAddress]
WHERE
    [TenderIndentAddress].[OwnerType] = 15
    AND
    (
            [TenderIndentAddress].[PostAddressCompanyName] LIKE @AddressText
        OR
            [TenderIndentAddress].[PostAddressCompanyNameAffex] LIKE @AddressText
        OR
            [TenderIndentAddress].[PostAddressLine1] LIKE @AddressText
        OR
            [TenderIndentAddress].[PostAddressLine2] LIKE @AddressText
        OR
            [TenderIndentAddress].[PostAddressLine3] LIKE @AddressText
        OR
            [TenderIndentAddress].[PostAddressPostCode] LIKE @AddressText
        OR
            [TenderIndentAddress].[PostAddressCity] LIKE @AddressText
        OR
            [TenderIndentAddress].[PostAddressSalutation] LIKE @AddressText
        OR
            [TenderIndentAddress].[PostAddressAlternativSalutation] LIKE @AddressText
        OR
            [TenderIndentAddress].[PostAddressFirstName] LIKE @AddressText
        OR
            [TenderIndentAddress].[PostAddressLastName] LIKE @AddressText
        OR
            [TenderIndentAddress].[PostAddressInitials] LIKE @AddressText
        OR
            [TenderIndentAddress].[PostAddressPhoneNumberValue] LIKE @AddressText
        OR
            [TenderIndentAddress].[PostAddressFaxNumberValue] LIKE @AddressText
        OR
            [TenderIndentAddress].[PostAddressEMailValue] LIKE @AddressText
        OR
            [TenderIndentAddress].[DispatchAddressCompanyName] LIKE @AddressText
        OR
            [TenderIndentAddress].[DispatchAddressCompanyNameAffex] LIKE @AddressText
        OR
            [TenderIndentAddress].[DispatchAddressLine1] LIKE @AddressText
        OR
            [TenderIndentAddress].[DispatchAddressLine2] LIKE @AddressText
        OR
            [TenderIndentAddress].[DispatchAddressLine3] LIKE @AddressText
        OR
            [TenderIndentAddress].[DispatchAddressPostCode] LIKE @AddressText
        OR
            [TenderIndentAddress].[DispatchAddressCity] LIKE @AddressText
        OR
            [TenderIndentAddress].[DispatchAddressDispatchTip] LIKE @AddressText
        OR
            [TenderIndentAddress].[DispatchAddressSalutation] LIKE @AddressText
        OR
            [TenderIndentAddress].[DispatchAddressAlternativSalutation] LIKE @AddressText
        OR
            [TenderIndentAddress].[DispatchAddressFirstName] LIKE @AddressText
        OR
            [TenderIndentAddress].[DispatchAddressLastName] LIKE @AddressText
        OR
            [TenderIndentAddress].[DispatchAddressInitials] LIKE @AddressText
        OR
            [TenderIndentAddress].[DispatchAddressPhoneNumberValue] LIKE @AddressText
        OR
            [TenderIndentAddress].[DispatchAddressFaxNumberValue] LIKE @AddressText
        OR
            [TenderIndentAddress].[DispatchAddressEMailValue] LIKE @AddressText
        OR
            [TenderIndentAddress].[InvoiceAddressCompanyName] LIKE @AddressText
        OR
            [TenderIndentAddress].[InvoiceAddressCompanyNameAffex] LIKE @AddressText
        OR
            [TenderIndentAddress].[InvoiceAddressLine1] LIKE @AddressText
        OR
            [TenderIndentAddress].[InvoiceAddressLine2] LIKE @AddressText
        OR
            [TenderIndentAddress].[InvoiceAddressLine3] LIKE @AddressText
        OR
            [TenderIndentAddress].[InvoiceAddressPostCode] LIKE @AddressText
        OR
            [TenderIndentAddress].[InvoiceAddressCity] LIKE @AddressText
        OR
            [TenderIndentAddress].[InvoiceAddressSalutation] LIKE @AddressText
        OR
            [TenderIndentAddress].[InvoiceAddressAlternativSalutation] LIKE @AddressText
        OR
            [TenderIndentAddress].[InvoiceAddressFirstName] LIKE @AddressText
        OR
            [TenderIndentAddress].[InvoiceAddressLastName] LIKE @AddressText
        OR
            [TenderIndentAddress].[InvoiceAddressInitials] LIKE @AddressText
        OR
            [TenderIndentAddress].[InvoiceAddressPhoneNumberValue] LIKE @AddressText
        OR
            [TenderIndentAddress].[InvoiceAddressFaxNumberValue] LIKE @AddressText
        OR
            [TenderIndentAddress].[InvoiceAddressEMailValue] LIKE @AddressText
    )
";

                    cmd.CommandType = CommandType.Text;
                    // Wrapping the text in % makes it a contains-anywhere match. For example,
                    // "Main" becomes "%Main%", which matches "12 Main Street". A null text formats
                    // to "%%", which matches every non-null column. A % or _ typed inside the text
                    // is passed through unchanged and acts as a LIKE wildcard.
                    cmd.Parameters.AddWithValue("@AddressText", string.Format("%{0}%", _searchArgument.AdvancedSearchOption.AddressText));

                    // SafeDataReader returns default values instead of throwing on database nulls.
                    // GetInt64(0) reads the single selected column, OwnerId.
                    using (SafeDataReader reader = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (reader.Read())
                        {
                            var ownerId = reader.GetInt64(0);
                            // One owner can appear in several matching rows. Only its first
                            // occurrence is kept, so the list order follows the first appearance
                            // of each owner.
                            if (!_result.Contains(ownerId))
                            {
                                _result.Add(ownerId);
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
