/*
 * Holds one flat row of a customer export: master data, contact person, post, dispatch and invoice
 * addresses, assigned signs and lists as text, and turnover for two date ranges. An item can only
 * be built through GetItem, which copies a main-data record in FetchObject. The address fields
 * stay unset until SetAddressData is called for each of the customer's addresses. The turnover
 * fields stay unset until CustomerExportList.CalculateTurnover sets them. The insert and update
 * dates are stored as SmartDate and exposed only as day-only DateTime values.
 */
using System;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Module.Report;
using Csla;

namespace Beldelin.PromotionalOffice.Library.DialogModels.CustomerExportModel
{
    [Serializable]
    [ReportTypeAttribute(ReportType.ExportList)]
    public class CustomerExportItem
    {
        /// <summary>
        /// FetchObject copies these straight from the main-data record's fields; they can only be
        /// read through CustomerInsertDate and CustomerUpdateTime.
        /// </summary>
        private SmartDate _customerInsertDate;
        private SmartDate _customerUpdateTime;

        /// <summary>
        /// Private, so GetItem is the only way to build an item. FetchObject overwrites most of
        /// these empty defaults with whatever the record holds. The defaults last only for fields
        /// it does not copy: post and dispatch post code and city, and CustomerSalesTax. The other
        /// address properties get no default. So for a customer without a post address,
        /// PostAddressCity exports as an empty string but PostAddressLine1 exports as null, and the
        /// invoice city and post code are never preset.
        /// </summary>
        private CustomerExportItem()
        {
            DispatchTypes = String.Empty;
            DeliveryTerms = String.Empty;
            PaymentModes = String.Empty;
            Branchs = String.Empty;
            AssignedCustomerSigns = String.Empty;
            CustomerName = String.Empty;
            CustomerNameAffex = String.Empty;
            DispatchAddressPostCode = String.Empty;
            DispatchAddressCity = String.Empty;
            PostAddressPostCode = String.Empty;
            PostAddressCity = String.Empty;
            CustomerPhone = String.Empty;
            CustomerEmail = String.Empty;
            ContactPersonSalutation = String.Empty;
            ContactPersonFirstName = String.Empty;
            ContactPersonLastName = String.Empty;
            ContactPersonPhone = String.Empty;
            ContactPersonEmail = String.Empty;
            CustomerHomePage = String.Empty;
            CustomerSalesTax = String.Empty;
            CustomerSelfDefined1 = String.Empty;
            CustomerSelfDefined2 = String.Empty;
            CustomerSelfDefined3 = String.Empty;
            CustomerFax = String.Empty;
            CustomerWarning = String.Empty;
            CustomerNotice = String.Empty;
            ContactPersonFax = String.Empty;
            ContactPersonMobil = String.Empty;
            ContactPersonNotice = String.Empty;
            MailingSigns = String.Empty;
            AssignedSecondaryCustomerSigns = String.Empty;
            AssignedSecondaryMailingSigns = String.Empty;
            AssignedAdditionalMailingSigns = String.Empty;
        }

        /// <summary>
        /// FetchObject copies every ContactPerson property from the main-data record;
        /// SetAddressData never touches them.
        /// </summary>
        public Language ContactPersonLanguageId { get; set; }

        public Int64 ContactPersonEmailContactDetailId { get; set; }

        public Int64 ContactPersonId { get; set; }

        public string ContactPersonNotice { get; set; }

        public string ContactPersonSalutation { get; set; }

        /// <summary>
        /// Kept as the record's PODate; unlike the insert and update dates, it is not cut to the
        /// day here.
        /// </summary>
        public PODate ContactPersonBirthday { get; set; }

        public string ContactPersonFirstName { get; set; }

        public string ContactPersonLastName { get; set; }

        public string ContactPersonPhone { get; set; }

        public string ContactPersonFax { get; set; }

        public string ContactPersonMobil { get; set; }

        public string ContactPersonEmail { get; set; }

        /// <summary>
        /// CustomerNotice through CustomerFax come from the main-data record. The exception is
        /// CustomerSalesTax, which only an invoice address sets.
        /// </summary>
        public string CustomerNotice { get; set; }

        public string CustomerWarning { get; set; }

        public string CustomerHomePage { get; set; }

        public string CustomerSalesTax { get; set; }

        public string CustomerFax { get; set; }

        public string CustomerSelfDefined3 { get; set; }

        public string CustomerSelfDefined2 { get; set; }

        public string CustomerSelfDefined1 { get; set; }

        /// <summary>
        /// Copied as an Int32 with no conversion or range check.
        /// </summary>
        public Int32 CustomerCreditTotal { get; set; }

        public string CustomerEmail { get; set; }

        public string CustomerPhone { get; set; }

        /// <summary>
        /// Only SetAddressData writes the PostAddress properties, and only for an address of type
        /// PostAddress. A customer without one keeps the constructor's empty post code and city,
        /// null for the other text, 0 for the country id and default enum values.
        /// </summary>
        public Int32 PostAddressCountryId { get; set; }

        public string PostAddressPostCode { get; set; }

        public string PostAddressCity { get; set; }

        public string PostAddressLine1 { get; set; }

        public string PostAddressLine2 { get; set; }

        public string PostAddressLine3 { get; set; }

        public string PostAddressCompanyName { get; set; }

        public string PostAddressCompanyNameAffex { get; set; }

        public string PostAddressSalutation { get; set; }

        public GenderType PostAddressGender { get; set; }

        public string PostAddressInitial { get; set; }

        public string PostAddressFirstName { get; set; }

        public string PostAddressLastName { get; set; }

        public string PostAddressMail { get; set; }

        public string PostAddressPhone { get; set; }

        public string PostAddressFax { get; set; }

        public Language PostAddressLanguage { get; set; }

        public string PostAddressAlternativeSalutation { get; set; }

        /// <summary>
        /// The dispatch block follows the same rule, with DispatchAddress as the type that fills
        /// it.
        /// </summary>
        public Int32 DispatchAddressCountryId { get; set; }

        public string DispatchAddressPostCode { get; set; }

        public string DispatchAddressCity { get; set; }

        public string DispatchAddressLine1 { get; set; }

        public string DispatchAddressLine2 { get; set; }

        public string DispatchAddressLine3 { get; set; }

        public string DispatchAddressCompanyName { get; set; }

        public string DispatchAddressCompanyNameAffex { get; set; }

        public string DispatchAddressSalutation { get; set; }

        public GenderType DispatchAddressGender { get; set; }

        public string DispatchAddressInitial { get; set; }

        public string DispatchAddressFirstName { get; set; }

        public string DispatchAddressLastName { get; set; }

        public string DispatchAddressMail { get; set; }

        public string DispatchAddressPhone { get; set; }

        public string DispatchAddressFax { get; set; }

        public Language DispatchAddressLanguage { get; set; }

        public string DispatchAddressAlternativeSalutation { get; set; }

        /// <summary>
        /// The invoice block gets no empty defaults, so without an invoice address even its city
        /// and post code stay null.
        /// </summary>
        public Int32 InvoiceAddressCountryId { get; set; }

        public string InvoiceAddressCity { get; set; }

        public string InvoiceAddressPostCode { get; set; }

        public string InvoiceAddressLine1 { get; set; }

        public string InvoiceAddressLine2 { get; set; }

        public string InvoiceAddressLine3 { get; set; }

        public string InvoiceAddressCompanyName { get; set; }

        public string InvoiceAddressCompanyNameAffex { get; set; }

        public string InvoiceAddressSalutation { get; set; }

        public GenderType InvoiceAddressGender { get; set; }

        public string InvoiceAddressInitial { get; set; }

        public string InvoiceAddressFirstName { get; set; }

        public string InvoiceAddressLastName { get; set; }

        public string InvoiceAddressMail { get; set; }

        public string InvoiceAddressPhone { get; set; }

        public string InvoiceAddressFax { get; set; }

        public Language InvoiceAddressLanguage { get; set; }

        public string InvoiceAddressAlternativeSalutation { get; set; }

        /// <summary>
        /// Kept numeric here, whereas CustomerFormaterItem turns the same debitor number into text.
        /// </summary>
        public Int64 CustomerDebitorNumber { get; set; }

        public string CustomerNameAffex { get; set; }

        public string CustomerName { get; set; }

        public Int64 CustomerId { get; set; }

        /// <summary>
        /// The sign, branch, payment mode, delivery term and dispatch type lists arrive as
        /// ready-made text from the record; this class neither builds nor splits them.
        /// </summary>
        public string AssignedCustomerSigns { get; set; }

        /// <summary>
        /// Filled from the record's AssignedBranchs.
        /// </summary>
        public string Branchs { get; set; }

        public string PaymentModes { get; set; }

        public string DeliveryTerms { get; set; }

        public string DispatchTypes { get; set; }

        /// <summary>
        /// Both turnover fields stay 0 until CustomerExportList.CalculateTurnover runs. That method
        /// also writes 0 explicitly for customers with no turnover in a range.
        /// </summary>
        public Decimal TurnoverSecondRange { get; set; }

        public Decimal TurnoverFirstRange { get; set; }

        public string MailingSigns { get; set; }

        public string AssignedSecondaryCustomerSigns { get; set; }

        /// <summary>
        /// SmartDate.Date yields a DateTime, and the second Date drops its time of day. So an
        /// update at 14:30 reads as midnight of that day.
        /// </summary>
        public DateTime CustomerUpdateTime
        {
            get
            {
                return _customerUpdateTime.Date.Date;
            }
        }

        /// <summary>
        /// Cut to the day in the same way; with no setter, only FetchObject can change the
        /// underlying field.
        /// </summary>
        public DateTime CustomerInsertDate
        {
            get
            {
                return _customerInsertDate.Date.Date;
            }
        }

        public string AssignedSecondaryMailingSigns { get; set; }

        public string AssignedAdditionalMailingSigns { get; set; }

        public Language CustomerLanguageId { get; set; }

        /// <summary>
        /// These nullable ids are copied as they are, so a null in the record stays null here
        /// rather than becoming 0.
        /// </summary>
        public Int64? DeliveryTermId { get; set; }

        public Int64? DispatchTypeId { get; set; }

        public Int64? AdministrativUserId { get; set; }

        public Int64 AgentId { get; set; }

        public Guid CustomerIdentifier { get; set; }

        /// <summary>
        /// Copied from the record like the other assigned-sign texts.
        /// </summary>
        public string AssignedPriceGroupSigns { get; set; }

        public string AssignedCustomerSelectableInfos { get; set; }

        public bool ContactPersonIsMailRecipient { get; set; }

        public Guid? CustomerNumberRangeId { get; set; }

        /// <summary>
        /// CustomerExportList calls this once per main-data record. The item it returns still has
        /// no addresses or turnover.
        /// </summary>
        internal static CustomerExportItem GetItem(CustomerExportMainDataItem customerExportMainDataItem)
        {
            var customerExportItem = new CustomerExportItem();
            customerExportItem.FetchObject(customerExportMainDataItem);
            return customerExportItem;
        }

        /// <summary>
        /// Copies the record field by field, taking the insert and update dates from its underscore
        /// fields. It leaves all address, sales tax and turnover properties for later steps.
        /// </summary>
        private void FetchObject(CustomerExportMainDataItem customerExportMainDataItem)
        {
            CustomerId = customerExportMainDataItem.CustomerId;
            CustomerName = customerExportMainDataItem.CustomerName;
            CustomerNameAffex = customerExportMainDataItem.CustomerNameAffex;
            CustomerDebitorNumber = customerExportMainDataItem.CustomerDebitorNumber;
            _customerInsertDate = customerExportMainDataItem._customerInsertDate;
            _customerUpdateTime = customerExportMainDataItem._customerUpdateTime;
            CustomerCreditTotal = customerExportMainDataItem.CustomerCreditTotal;
 
            CustomerSelfDefined1 = customerExportMainDataItem.CustomerSelfDefined1;
            CustomerSelfDefined2 = customerExportMainDataItem.CustomerSelfDefined2;
            CustomerSelfDefined3 = customerExportMainDataItem.CustomerSelfDefined3;
 
            CustomerWarning = customerExportMainDataItem.CustomerWarning;
            CustomerNotice = customerExportMainDataItem.CustomerNotice;
            CustomerLanguageId = customerExportMainDataItem.CustomerLanguageId;
            CustomerNumberRangeId = customerExportMainDataItem.CustomerNumberRangeId;

            AgentId = customerExportMainDataItem.AgentId;
            AdministrativUserId = customerExportMainDataItem.AdministrativUserId;

            CustomerPhone = customerExportMainDataItem.CustomerPhone;
            CustomerEmail = customerExportMainDataItem.CustomerEmail;
            CustomerHomePage = customerExportMainDataItem.CustomerHomePage;
            CustomerFax = customerExportMainDataItem.CustomerFax;

            ContactPersonId = customerExportMainDataItem.ContactPersonId;
            ContactPersonSalutation = customerExportMainDataItem.ContactPersonSalutation;
            ContactPersonFirstName = customerExportMainDataItem.ContactPersonFirstName;
            ContactPersonLastName = customerExportMainDataItem.ContactPersonLastName;
            ContactPersonBirthday = customerExportMainDataItem.ContactPersonBirthday;
            ContactPersonNotice = customerExportMainDataItem.ContactPersonNotice;
            ContactPersonPhone = customerExportMainDataItem.ContactPersonPhone;
            ContactPersonEmailContactDetailId = customerExportMainDataItem.ContactPersonEmailContactDetailId;
            ContactPersonEmail = customerExportMainDataItem.ContactPersonEmail;
            ContactPersonFax = customerExportMainDataItem.ContactPersonFax;
            ContactPersonMobil = customerExportMainDataItem.ContactPersonMobil;
            ContactPersonLanguageId = customerExportMainDataItem.ContactPersonLanguageId;
            ContactPersonIsMailRecipient = customerExportMainDataItem.ContactPersonIsMailRecipient;

            DeliveryTermId = customerExportMainDataItem.DeliveryTermId;
            DispatchTypeId = customerExportMainDataItem.DispatchTypeId;
            Branchs = customerExportMainDataItem.AssignedBranchs;
            PaymentModes = customerExportMainDataItem.PaymentModes;
            DeliveryTerms = customerExportMainDataItem.DeliveryTerms;
            DispatchTypes = customerExportMainDataItem.DispatchTypes;
            MailingSigns = customerExportMainDataItem.MailingSigns;
            AssignedCustomerSigns = customerExportMainDataItem.AssignedCustomerSigns;
            AssignedSecondaryCustomerSigns = customerExportMainDataItem.AssignedSecondaryCustomerSigns;
            AssignedSecondaryMailingSigns = customerExportMainDataItem.AssignedSecondaryMailingSigns;
            AssignedAdditionalMailingSigns = customerExportMainDataItem.AssignedAdditionalMailingSigns;
            CustomerIdentifier = customerExportMainDataItem.CustomerIdentifier;
            AssignedPriceGroupSigns = customerExportMainDataItem.AssignedPriceGroupSigns;
            AssignedCustomerSelectableInfos = customerExportMainDataItem.AssignedCustomerSelectableInfos;
        }

        /// <summary>
        /// Writes the one address block that AddressType selects; any other type changes nothing.
        /// It runs once per address, so a second address of the same type overwrites the first. The
        /// empty post code and city defaults are replaced even when the address carries null.
        /// </summary>
        public void SetAddressData(CustomerExportAddressResult addressItem)
        {
            if (addressItem.AddressType == AddressType.PostAddress)
            {
                PostAddressLine1 = addressItem.AddressLine1;
                PostAddressLine2 = addressItem.AddressLine2;
                PostAddressLine3 = addressItem.AddressLine3;
                PostAddressPostCode = addressItem.AddressPostCode;
                PostAddressCity = addressItem.AddressCity;
                PostAddressCountryId = addressItem.AddressCountryId;
                PostAddressCompanyName = addressItem.CompanyName;
                PostAddressCompanyNameAffex = addressItem.CompanyNameAffex;
                PostAddressSalutation = addressItem.Salutation;
                PostAddressGender = addressItem.Gender;
                PostAddressInitial = addressItem.Initial;
                PostAddressFirstName = addressItem.FirstName;
                PostAddressLastName = addressItem.LastName;
                PostAddressMail = addressItem.Mail;
                PostAddressPhone = addressItem.Phone;
                PostAddressFax = addressItem.Fax;
                PostAddressLanguage = addressItem.Language;
                PostAddressAlternativeSalutation = addressItem.AlternativeSalutation;
            }
            else if (addressItem.AddressType == AddressType.DispatchAddress)
            {
                DispatchAddressLine1 = addressItem.AddressLine1;
                DispatchAddressLine2 = addressItem.AddressLine2;
                DispatchAddressLine3 = addressItem.AddressLine3;
                DispatchAddressPostCode = addressItem.AddressPostCode;
                DispatchAddressCity = addressItem.AddressCity;
                DispatchAddressCountryId = addressItem.AddressCountryId;
                DispatchAddressCompanyName = addressItem.CompanyName;
                DispatchAddressCompanyNameAffex = addressItem.CompanyNameAffex;
                DispatchAddressSalutation = addressItem.Salutation;
                DispatchAddressGender = addressItem.Gender;
                DispatchAddressInitial = addressItem.Initial;
                DispatchAddressFirstName = addressItem.FirstName;
                DispatchAddressLastName = addressItem.LastName;
                DispatchAddressMail = addressItem.Mail;
                DispatchAddressPhone = addressItem.Phone;
                DispatchAddressFax = addressItem.Fax;
                DispatchAddressLanguage = addressItem.Language;
                DispatchAddressAlternativeSalutation = addressItem.AlternativeSalutation;
            }
            else if (addressItem.AddressType == AddressType.InvoiceAddress)
            {
                InvoiceAddressLine1 = addressItem.AddressLine1;
                InvoiceAddressLine2 = addressItem.AddressLine2;
                InvoiceAddressLine3 = addressItem.AddressLine3;
                InvoiceAddressPostCode = addressItem.AddressPostCode;
                InvoiceAddressCity = addressItem.AddressCity;
                InvoiceAddressCountryId = addressItem.AddressCountryId;
                // Sales tax comes only from an invoice address, so a customer without one keeps
                // the empty default.
                CustomerSalesTax = addressItem.CustomerSalesTax;
                InvoiceAddressCompanyName = addressItem.CompanyName;
                InvoiceAddressCompanyNameAffex = addressItem.CompanyNameAffex;
                InvoiceAddressSalutation = addressItem.Salutation;
                InvoiceAddressGender = addressItem.Gender;
                InvoiceAddressInitial = addressItem.Initial;
                InvoiceAddressFirstName = addressItem.FirstName;
                InvoiceAddressLastName = addressItem.LastName;
                InvoiceAddressMail = addressItem.Mail;
                InvoiceAddressPhone = addressItem.Phone;
                InvoiceAddressFax = addressItem.Fax;
                InvoiceAddressLanguage = addressItem.Language;
                InvoiceAddressAlternativeSalutation = addressItem.AlternativeSalutation;
            }
        }

    }
}
