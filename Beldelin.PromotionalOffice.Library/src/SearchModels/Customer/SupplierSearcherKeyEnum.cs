/*
 * Serializable supplier search keys. Adds CreditorNumber to the three keys used for customer
 * search.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Customer
{
    [Serializable]
    public enum SupplierSearcherKeyEnum
    {
        CompanyName,
        AnyPostCode,
        AnyEmail,
        CreditorNumber
    }
}
