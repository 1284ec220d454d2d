/*
 * Serializable address kinds. Invalid is value 0, so a default-initialised AddressType reads as
 * Invalid.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public enum AddressType
    {
        Invalid,
        PostAddress,
        VisitAddress,
        DispatchAddress,
        InvoiceAddress,
        OtherAddress
    }
}
