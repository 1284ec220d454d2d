/*
 * Runs the address search as a framework command. Execute builds the command from the search
 * argument. On the client it sends the command through the data portal; elsewhere it runs it in
 * place. It then returns the result list that DataPortal_Execute filled. The query matches the
 * search text anywhere in ten address text fields. It keeps only addresses of base customers or
 * suppliers that have at least one non-empty text field. A country condition is added only when a
 * country id is given. Any failure is rethrown as a SearchException whose message records the
 * search string and the country id.
 */
using System;
using System.Data;
using System.Text;
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.SearchModels.AddressSearch
{
    /// <summary>
    /// Command zum Adresssuchen
    /// </summary>
    [Serializable]
    public class AddressSearchCommand : CommandBase<AddressSearchCommand>
    {
        #region private constants

        /// <summary>
        /// Selects eleven columns in the order whose ordinals AddressSearchResultItem reads, so
        /// reordering them needs matching changes there. Both joins are outer joins, so an address
        /// passes the owner condition through either its customer or its supplier.
        /// </summary>
        private const string SELECT_COMMAND =
            "\r\n" +
            "SELECT \r\n" +
            "    [RootAddress].[RootAddressId],\r\n" +
            "    [RootAddress].[CompanyName],\r\n" +
            "    [RootAddress].[CompanyNameAffex],\r\n" +
            "    [RootAddress].[Line1],\r\n" +
            "    [RootAddress].[Line2],\r\n" +
            "    [RootAddress].[Line3],\r\n" +
            "    [RootAddress].[PostCode],\r\n" +
            "    [RootAddress].[City],\r\n" +
            "    [RootAddress].[CountryId],\r\n" +
            "    [RootAddress].[AddressType],\r\n" +
            "    [RootAddress].[IsMain]\r\n" +
            "FROM \r\n" +
            "    [RootAddress]\r\n" +
            "    LEFT OUTER JOIN [Customer] ON [RootAddress].[CustomerId] = [Customer].[CustomerId]\r\n" +
            "    LEFT OUTER JOIN [Supplier] ON [RootAddress].[SupplierId] = [Supplier].[SupplierId]\r\n" +
            "WHERE\r\n" +
            "    -- nur datensätze benutzen, die einem nicht gelöschten owner gehören\r\n" +
            "    ([Customer].[IsBase] = 1 OR [Supplier].[IsBase] = 1)\r\n" +
            "    -- nur datensätze anzeigen, wo in einem textfeld auch was drin steht\r\n" +
            "    AND\r\n" +
            "    (\r\n" +
            "        [RootAddress].[Description] != '' OR \r\n" +
            "        [RootAddress].[CompanyName] != '' OR \r\n" +
            "        [RootAddress].[CompanyNameAffex] != '' OR \r\n" +
            "        [RootAddress].[Line1] != '' OR \r\n" +
            "        [RootAddress].[Line2] != '' OR \r\n" +
            "        [RootAddress].[Line3] != '' OR \r\n" +
            "        [RootAddress].[PostCode] != '' OR \r\n" +
            "        [RootAddress].[City] != '' OR \r\n" +
            "        [RootAddress].[DispatchTip] != '' OR \r\n" +
            "        [RootAddress].[SalesTax] != ''\r\n" +
            "    )\r\n" +
            "    -- suchstring benutzen\r\n" +
            "    AND\r\n" +
            "    (\r\n" +
            "        [RootAddress].[Description] like @SearchString OR \r\n" +
            "        [RootAddress].[CompanyName] like @SearchString OR \r\n" +
            "        [RootAddress].[CompanyNameAffex] like @SearchString OR \r\n" +
            "        [RootAddress].[Line1] like @SearchString OR \r\n" +
            "        [RootAddress].[Line2] like @SearchString OR \r\n" +
            "        [RootAddress].[Line3] like @SearchString OR \r\n" +
            "        [RootAddress].[PostCode] like @SearchString OR \r\n" +
            "        [RootAddress].[City] like @SearchString OR \r\n" +
            "        [RootAddress].[DispatchTip] like @SearchString OR \r\n" +
            "        [RootAddress].[SalesTax] like @SearchString\r\n" +
            "    )";

        /// <summary>
        /// Starts with AND and follows the closing parenthesis of the main WHERE, so it narrows the
        /// whole result. It is only valid when appended to SELECT_COMMAND.
        /// </summary>
        private const string SELECT_COMMAND_COUNTRY =
            "\r\n" +
            "    -- nach land filtern\r\n" +
            "    AND\r\n" +
            "    [RootAddress].[CountryId] = @CountryId";

        #endregion

        #region private fields
        private readonly AddressSearchArgument _addressSearchArgument;
        /// <summary>
        /// Set by DataPortal_Execute and read back by Execute after the command has run.
        /// </summary>
        private AddressSearchResultList _searchResult;
        #endregion

        #region private constructors

        private AddressSearchCommand(AddressSearchArgument addressSearchArgument)
        {
            _addressSearchArgument = addressSearchArgument;
        }

        #endregion

        #region internal methods

        internal static AddressSearchResultList Execute(AddressSearchArgument arg)
        {
            AddressSearchCommand command;

            try
            {
                command = new AddressSearchCommand(arg);
                // On the client the data portal may run the command elsewhere and return the
                // executed instance, so the variable is reassigned before the result is read.
                if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
                {
                    try
                    {
                        command = DataPortal.Execute(command);
                    }
                    catch (DataPortalException ex)
                    {
                        // Unwraps the portal exception to the business exception. The outer
                        // handler still catches it and wraps it in a SearchException.
                        throw ex.BusinessException;
                    }
                }
                else
                    command.DataPortal_Execute();

                return command._searchResult;
            }
            catch (Exception exc)
            {
                // Builds a multi-line message; a null CountryId prints as empty quotes.
                var builder = new StringBuilder();
                builder.AppendLine("SearchError");
                builder.AppendLine(string.Format("Message = '{0}'", exc.Message));
                builder.AppendLine(string.Format("SearchString = '{0}'", arg.SearchString));
                builder.AppendLine(string.Format("CountryId = '{0}'", arg.CountryId));

                throw new SearchException(builder.ToString(),exc);
            }
        }
        #endregion

        #region Datenbankzugriff

        /// <summary>
        ///     Die Datenzugriffsmethode, die auf dem Applicationserver ausgeführt wird.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            _searchResult = new AddressSearchResultList();
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {

                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = SELECT_COMMAND;
                    // Wraps the text in % for a contains match, so 'Main' becomes '%Main%'. An
                    // empty or null SearchString gives '%%', which matches every non-null field.
                    // Any % or _ typed by the user acts as a LIKE wildcard.
                    cmd.Parameters.Add("@SearchString", SqlType.VarChar, 40).Value = string.Format("%{0}%",_addressSearchArgument.SearchString);
                    if (_addressSearchArgument.CountryId.HasValue)
                    {
                        // The country condition and its parameter are added together, so the
                        // parameter exists only when the SQL references it.
                        cmd.CommandText += SELECT_COMMAND_COUNTRY;
                        cmd.Parameters.Add("@CountryId", SqlType.Int).Value = _addressSearchArgument.CountryId;
                    }
                    _searchResult.FillFromSearch(cmd);
                }
            }
        }

        #endregion
    }
}
