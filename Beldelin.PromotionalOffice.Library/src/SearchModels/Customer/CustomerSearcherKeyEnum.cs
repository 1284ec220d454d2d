/*
 * Serializable customer search keys: company name, any postcode, or any e-mail address.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Customer
{
    [Serializable]
    public enum CustomerSearcherKeyEnum
    {
        CompanyName,
        AnyPostCode,
        AnyEmail
    }
}
