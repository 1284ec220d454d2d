/*
 * Forms the root of one import record. The import type with its optional prefix and suffix, the
 * dispatch type, delivery term, payment modes, texts, storage location and flags apply to the
 * whole record. Data fans out from here to PositionList, then from each position to its
 * betterments and relay price lists, and to the three address objects. Each list and address has
 * no initializer and may be null on its own.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Beldelin.PromotionalOffice.XmlSchemas
{
    [System.Serializable()]
    [System.Xml.Serialization.XmlType(Namespace = "uri://Beldelin.PromotionalOffice.Import.Xml.2011.12.14", AnonymousType = false, IncludeInSchema = true)]
    public class TenderIndentImporterData
    {
        /// <summary>
        /// Non-nullable, so a record without a debitor number holds 0 rather than null.
        /// </summary>
        [DataMember(IsRequired = true)]
        public long DebitorNumber { get; set; }
        public List<TenderIndentImporterPositionData> PositionList { get; set; }
        [DataMember(IsRequired = true)]
        public string ImportType { get; set; }
        public string ImportTypePrefix { get; set; }
        public string ImportTypeSuffix { get; set; }
        public string DispatchType { get; set; }
        public string DeliveryTerm { get; set; }
        public List<string> PaymentModeList { get; set; }
        public string CustomerText { get; set; }
        public string HeaderText { get; set; }
        public string FooterText { get; set; }
        public string StorageLocation { get; set; }
        public string Categorie { get; set; }
        /// <summary>
        /// Nullable, so null means the check was not stated, which is distinct from false.
        /// </summary>
        public bool? AvailabilityCheckEnabled { get; set; }
        public TenderIndentImporterAddressData DeliveryAddress { get; set; }
        public TenderIndentImporterAddressData InvoiceAddress { get; set; }
        public TenderIndentImporterAddressData PostAddress { get; set; }        
        /// <summary>
        /// Null when no automatic delivery condition is referenced.
        /// </summary>
        public Guid? AutomaticDeliveryConditionId { get; set; }
        public string Notice { get; set; }
        public string Warning { get; set; }
    }
}
