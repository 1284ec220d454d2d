/*
 * Loads, for each customer that passes the export options, its main post, dispatch and invoice
 * addresses, joined with the address's contact person and that person's mail, phone and fax
 * details, as flat CustomerExportAddressResult rows. Execute either sends the command through the
 * CSLA data portal or, when not on the client, runs DataPortal_Execute in place, and then returns
 * the list that method filled. DataPortal_Execute builds the SQL from the options, and FetchItem
 * maps each row by column position, so the select list and FetchItem must change together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.DialogModels.CustomerExportModel;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    /// <summary>
    /// Only Execute creates instances, because the constructor is private; the command carries the
    /// options to the data portal and the result list back.
    /// </summary>
    [Serializable]
    class CustomerExportFactoryGetAddressesForListCommand : CommandBase<CustomerExportFactoryGetAddressesForListCommand>
    {
        private readonly CustomerExportFactory.CustomerExportOptions _options;
        /// <summary>
        /// Assigned by DataPortal_Execute and returned by Execute; it is serialized with the
        /// command when the portal runs it remotely.
        /// </summary>
        private List<CustomerExportAddressResult> _result;

        private CustomerExportFactoryGetAddressesForListCommand(CustomerExportFactory.CustomerExportOptions options)
        {
            _options = options;
        }

        /// <summary>
        /// A customer can yield several rows: one per qualifying address type, and more when its
        /// contact person has several linked mail, phone or fax details, because each extra link
        /// multiplies the joined rows.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            _result = new List<CustomerExportAddressResult>();

            using (var manager = Database.GetConnectionManager())
            {
                using (var command = manager.CreateCommand())
                {
                    // With both options set, the text is the ContactPersonIsMain line, an AND line
                    // and the IsActive line; with neither set it stays empty, no WHERE is added,
                    // and every customer in the view qualifies.
                    var conds = new StringBuilder();

                    if (_options.OnlyMainContactPerson)
                    {
                        conds.AppendLine("[CustomerExportView].[ContactPersonIsMain] = 1");
                    }

                    if (_options.ShowOnlyActiveCustomer)
                    {
                        if (conds.Length != 0)
                            conds.AppendLine("AND");

                        conds.AppendLine("[CustomerExportView].[IsActive] = 1");
                    }

                    // The options only narrow which customer ids qualify; the contact person
                    // joined below is the one the address row references.
                    var sqlSubQ = new StringBuilder("SELECT [CustomerExportView].[CustomerId] FROM [CustomerExportView]");

                    if (conds.Length != 0)
                    {
                        sqlSubQ.AppendFormat(" WHERE {0}", conds);
                    }

                    
                    // The LEFT OUTER JOINs keep addresses that have no contact person or no
                    // contact details, and those columns then come back as NULL; only IsMain rows
                    // of the three listed address types are returned.
                    command.CommandText = String.Format(@"
SELECT 
    [RootAddress].[CustomerId],
    [RootAddress].[AddressType],
	[RootAddress].[Line1],
	[RootAddress].[Line2],
	[RootAddress].[Line3],
	[RootAddress].[PostCode],
	[RootAddress].[City],
	[RootAddress].[CountryId],
    [RootAddress].[SalesTax],
    [RootAddress].[CompanyName],
    [RootAddress].[CompanyNameAffex],
    
    [ContactPerson].[Salutation],
    [ContactPerson].[Gender],
    [ContactPerson].[Initial],
    [ContactPerson].[FirstName],
    [ContactPerson].[LastName],
    [Mail].[Value],
    [Phone].[Value],
    [Fax].[Value],
    [ContactPerson].[Language],
    [ContactPerson].[AlternativeSalutation]
FROM 
    [RootAddress]
    LEFT OUTER JOIN [ContactPerson] ON [RootAddress].[ContactPersonId] = [ContactPerson].[ContactPersonId]
	LEFT OUTER JOIN [LinkContactDetail] AS lcd1 CROSS JOIN [ContactDetail] AS Mail
		ON
				[lcd1].[PrimaryReferenceTypeId] = 4
			AND
				[lcd1].[TargetId] = [ContactPerson].[ContactPersonId]
			AND
				[lcd1].[SourceId] = [Mail].[ContactDetailId]
			AND
				[Mail].[ContactDetailTypeId] = 5
	LEFT OUTER JOIN [LinkContactDetail] AS lcd2 CROSS JOIN [ContactDetail] AS Phone
		ON
				[lcd2].[PrimaryReferenceTypeId] = 4
			AND
				[lcd2].[TargetId] = [ContactPerson].[ContactPersonId]
			AND
				[lcd2].[SourceId] = [Phone].[ContactDetailId]
			AND
				[Phone].[ContactDetailTypeId] = 1
	LEFT OUTER JOIN [LinkContactDetail] AS lcd3 CROSS JOIN [ContactDetail] AS Fax
		ON
				[lcd3].[PrimaryReferenceTypeId] = 4
			AND
				[lcd3].[TargetId] = [ContactPerson].[ContactPersonId]
			AND
				[lcd3].[SourceId] = [Fax].[ContactDetailId]
			AND
				[Fax].[ContactDetailTypeId] = 2
WHERE
        [RootAddress].[AddressType] IN ('PostAddress','DispatchAddress','InvoiceAddress')
    AND
        [RootAddress].[IsMain] = 1
    AND
        [RootAddress].[CustomerId] IN ({0})", sqlSubQ);
                    command.CommandType = CommandType.Text;

                    // SafeDataReader gives FetchItem default values such as empty strings, zero
                    // and false for NULL columns instead of throwing.
                    using (var data = new Csla.Data.SafeDataReader(command.ExecuteReader()))
                    {
                        while (data.Read())
                        {
                            _result.Add(CustomerExportAddressResult.FetchItem(data));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On the client the command is serialized through the data portal and a new instance comes
        /// back, which is why the result is read from the returned cmd.
        /// </summary>
        public static IEnumerable<CustomerExportAddressResult> Execute(CustomerExportFactory.CustomerExportOptions options)
        {
            var cmd = new CustomerExportFactoryGetAddressesForListCommand(options);

            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    cmd = DataPortal.Execute(cmd);
                }
                catch (DataPortalException ex)
                {
                    // Surfaces the exception raised inside DataPortal_Execute instead of the
                    // portal's wrapper.
                    throw ex.BusinessException;
                }
            }
            else
            {
                cmd.DataPortal_Execute();
            }

            return cmd._result;
        }
    }

    [Serializable]
    public class CustomerExportAddressResult
    {
        /// <summary>
        /// Reads columns 0 to 20 by position, in the order of the address query's select list.
        /// </summary>
        public static CustomerExportAddressResult FetchItem(SafeDataReader dr)
        {
            var addressResult = new CustomerExportAddressResult();

            addressResult.CustomerId = dr.GetInt64(0);

            // The query admits only PostAddress, DispatchAddress and InvoiceAddress; a stored name
            // missing from the enum would make Enum.Parse throw.
            addressResult.AddressType = (AddressType)Enum.Parse(typeof(AddressType), dr.GetString(1));
            addressResult.AddressLine1 = dr.GetString(2);
            addressResult.AddressLine2 = dr.GetString(3);
            addressResult.AddressLine3 = dr.GetString(4);
            addressResult.AddressPostCode = dr.GetString(5);
            addressResult.AddressCity = dr.GetString(6);
            addressResult.AddressCountryId = dr.GetInt32(7);

            // For post and dispatch rows CustomerSalesTax stays null even when column 8 holds a
            // value.
            if(addressResult.AddressType == AddressType.InvoiceAddress)
            {
                addressResult.CustomerSalesTax = dr.GetString(8);
            }

            addressResult.CompanyName = dr.GetString(9);
            addressResult.CompanyNameAffex = dr.GetString(10);
            addressResult.Salutation = dr.GetString(11);
            // True maps to Female and false to Male, so a row without a contact person, which is
            // read as false, comes out as Male.
            addressResult.Gender = dr.GetBoolean(12) ? GenderType.Female : GenderType.Male;
            addressResult.Initial = dr.GetString(13);
            addressResult.FirstName = dr.GetString(14);
            addressResult.LastName = dr.GetString(15);
            addressResult.Mail = dr.GetString(16);
            addressResult.Phone = dr.GetString(17);
            addressResult.Fax = dr.GetString(18);
            // Uses the explicit conversion from string that Language defines.
            addressResult.Language = (Language) dr.GetString(19);
            addressResult.AlternativeSalutation = dr.GetString(20);

            return addressResult;
        }

        public string AlternativeSalutation { get; set; }

        public Language Language { get; set; }

        public string Fax { get; set; }

        public string Phone { get; set; }

        public string Mail { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Initial { get; set; }

        public GenderType Gender { get; set; }

        public string Salutation { get; set; }

        public string CompanyNameAffex { get; set; }

        public string CompanyName { get; set; }

        public string CustomerSalesTax { get; set; }

        public int AddressCountryId { get; set; }

        public string AddressCity { get; set; }

        public string AddressPostCode { get; set; }

        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }

        public AddressType AddressType { get; set; }

        public long CustomerId { get; set; }


    }
}
