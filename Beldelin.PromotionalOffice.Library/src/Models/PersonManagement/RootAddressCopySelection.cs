/*
 * Builds the default choices for copying one address into the other kinds of address: which fields
 * to copy, and up to three target address types. The constructor sets every field flag and every
 * copy flag to true. It then picks the three targets from the source type, and sets which targets
 * are visible from the reference type. All properties can still be set afterwards, so a caller can
 * change any choice.
 */
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    public class RootAddressCopySelection
    {
        /// <summary>
        /// For a source type that the switch does not handle, all three targets stay Invalid. For a
        /// reference type other than Customer or Supplier, all three Show flags keep their default
        /// of false.
        /// </summary>
        public RootAddressCopySelection(AddressType typeOfAddress, PrimaryReferenceType customer)
        {
            this.TypeOfAddress = typeOfAddress;

            this.City = true;
            this.CompanyName = true;
            this.CompanyNameAffex = true;
            this.Country = true;
            this.PostCode = true;
            this.AddressLine1 = true;
            this.AddressLine2 = true;
            this.AddressLine3 = true;
            this.ContactPerson = true;

            // Invalid is the target that remains when the switch has no case for the source type.
            this.CopyToAddress1Type = AddressType.Invalid;
            this.CopyToAddress1Copy = true;
            this.CopyToAddress2Type = AddressType.Invalid;
            this.CopyToAddress2Copy = true;
            this.CopyToAddress3Type = AddressType.Invalid;
            this.CopyToAddress3Copy = true;

            // Each case lists the three address types other than the source, so a source is never
            // its own target. For example, VisitAddress yields Dispatch, Post and Invoice, in that
            // order.
            switch (typeOfAddress)
            {
                case AddressType.InvoiceAddress:
                    this.CopyToAddress1Type = AddressType.DispatchAddress;
                    this.CopyToAddress2Type = AddressType.PostAddress;
                    this.CopyToAddress3Type = AddressType.VisitAddress;
                    break;
                case AddressType.VisitAddress:
                    this.CopyToAddress1Type = AddressType.DispatchAddress;
                    this.CopyToAddress2Type = AddressType.PostAddress;
                    this.CopyToAddress3Type = AddressType.InvoiceAddress;
                    break;
                case AddressType.DispatchAddress:
                    this.CopyToAddress1Type = AddressType.PostAddress;
                    this.CopyToAddress2Type = AddressType.VisitAddress;
                    this.CopyToAddress3Type = AddressType.InvoiceAddress;
                    break;
                case AddressType.PostAddress:
                    this.CopyToAddress1Type = AddressType.DispatchAddress;
                    this.CopyToAddress2Type = AddressType.VisitAddress;
                    this.CopyToAddress3Type = AddressType.InvoiceAddress;
                    break;
            }

            // For a customer the third target is hidden. With InvoiceAddress as the source,
            // Dispatch and Post are offered and Visit is not.
            if (customer == PrimaryReferenceType.Customer)
            {
                this.CopyToAddress1Show = true;
                this.CopyToAddress2Show = true;
                this.CopyToAddress3Show = false;
            }

            // A supplier sees all three targets.
            if (customer == PrimaryReferenceType.Supplier)
            {
                this.CopyToAddress1Show = true;
                this.CopyToAddress2Show = true;
                this.CopyToAddress3Show = true;
            }
            
        }

        public AddressType TypeOfAddress { get; set; }
        public bool ContactPerson { get; set; }
        public bool City { get; set; } 
        public bool CompanyName { get; set; }
        public bool CompanyNameAffex { get; set; }
        public bool Country { get; set; }
        public bool PostCode { get; set; }
        public bool AddressLine1 { get; set; }
        public bool AddressLine2 { get; set; }
        public bool AddressLine3 { get; set; }
        
        /// <summary>
        /// Each target slot has three values: a Type, a Copy flag that says whether to copy into
        /// it, and a Show flag that says whether it is offered.
        /// </summary>
        public AddressType CopyToAddress1Type { get; set; }
        public bool CopyToAddress1Copy { get; set; }
        public bool CopyToAddress1Show { get; set; }
        public AddressType CopyToAddress2Type { get; set; }
        public bool CopyToAddress2Copy { get; set; }
        public bool CopyToAddress2Show { get; set; }
        public AddressType CopyToAddress3Type { get; set; }
        public bool CopyToAddress3Copy { get; set; }
        public bool CopyToAddress3Show { get; set; }


    }
}
