/*
 * Builds customer export lists in two stages. GetExportListWithoutAddresses runs a command that
 * fetches the customers' main data for the given options and wraps the rows in a
 * CustomerExportList. LoadAddresses then fetches addresses with the same options and fills them
 * into that existing list.
 */
using Beldelin.PromotionalOffice.Library.DialogModels.CustomerExportModel;
using System;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    public static class CustomerExportFactory
    {
        [Serializable]
        public class CustomerExportOptions
        {
            public CustomerExportOptions()
            {
                // Active-only filtering is on by default. Every other option starts at its type
                // default, so the date ranges read DateTime.MinValue until they are set.
                ShowOnlyActiveCustomer = true;
            }

            public bool OnlyMainContactPerson { get; set; }
            public DateTime FirstRangeStartDate { get; set; }
            public DateTime FirstRangeEndDate { get; set; }
            public DateTime SecondRangeStartDate { get; set; }
            public DateTime SecondRangeEndDate { get; set; }
            public bool ShowOnlyActiveCustomer { get; set; }
        }


        public static CustomerExportList GetExportListWithoutAddresses(CustomerExportOptions options)
        {

            var resultItems = CustomerExportFactoryGetCustomerMainDataCommand.Execute(options);

            return new CustomerExportList(resultItems);
        }
        

        public static CustomerExportList LoadAddresses(CustomerExportList result, CustomerExportOptions myOptions)
        {

            // Get all addresses
            var allAddresses = CustomerExportFactoryGetAddressesForListCommand.Execute(myOptions);
            // Fills the list that was passed in and returns that same instance, so the caller's
            // list is changed in place.
            result.FillAddressIn(allAddresses);
            return result;
        }

    }
}
