namespace Beldelin.PromotionalOffice.Library.SearchModels.Customer
{
    /// <summary>
    /// Column ordinals of the [CustomerListView] select in the customer searches; the order
    /// follows the select list, so a new column needs a member at the same place.
    /// </summary>
    internal enum SQLCustomerSearchFields
    {
        CustomerId,
        CustomerDebitorNumber,
        CustomerName,
        CustomerNameAffex,
        CustomerAdministrativeUserId,
        CustomerWarningLength,
        CustomerNoticeLength,
        CustomerIsActive,
        CustomerUpdateTime,
        CustomerAddressLine1,
        CustomerAddressPostCode,
        CustomerAddressCity,
        CustomerAddressCountryId,
        CustomerAddressContactPersonFirstName,
        CustomerAddressContactPersonLastName,
        CustomerCustomerUserDetailAgentId,
        CustomerUserEventNameBackup,
        CustomerUserEventSollEndDate,
        CustomerColorCode,
        CustomerUserEventAgentId,
        CustomerCommunicationDataPhoneNumber,
        CustomerCreditLimitFree,
        CustomerAddressLine2,
        CustomerAddressLine3,
        CustomerIdentifier
    }
}
