/*
 * Holds one postal and contact address as plain settable strings for XML import. The root import
 * data carries three of these, for delivery, invoice and post. The XmlType attribute places the
 * type in the dated import namespace URI, so import documents must use that URI. Nothing here
 * validates or defaults any property.
 */
using System;

namespace Beldelin.PromotionalOffice.XmlSchemas {

    [System.Serializable()]    
    [System.Xml.Serialization.XmlType(Namespace = "uri://Beldelin.PromotionalOffice.Import.Xml.2011.12.14", AnonymousType = false, IncludeInSchema = true)]
    public class TenderIndentImporterAddressData
    {
        public string City { get; set; }
        public string CompanyName { get; set; }
        public string CompanyNameAffex { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PostCode { get; set; }
        public string Salutation { get; set; }
        public string Initial { get; set; }
        public string Street { get; set; }
        public string StreetNumber { get; set; }
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string Line3 { get; set; }
        public string AlternativeSalutation { get; set; }
        public string EMail { get; set; }
        public string Language { get; set; }
        public string PhoneNumber { get; set; }
        public string UstId { get; set; }
        public string DispatchTip { get; set; }
        public string FaxNumber { get; set; }
        /// <summary>
        /// Not nullable, so an address without a gender value reads as Male (0).
        /// </summary>
        public GenderType Gender { get; set; }
        public string CountryIsoCode { get; set; }
    }
}
