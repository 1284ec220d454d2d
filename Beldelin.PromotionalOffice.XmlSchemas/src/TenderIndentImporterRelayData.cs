/*
 * Holds one relay entry: a whole-number quantity, a selling price per unit and a complete-price
 * flag. Positions and betterments keep lists of these.
 */
using System;

namespace Beldelin.PromotionalOffice.XmlSchemas {

    [System.Serializable()]
    [System.Xml.Serialization.XmlType(Namespace = "uri://Beldelin.PromotionalOffice.Import.Xml.2011.12.14", AnonymousType = false, IncludeInSchema = true)]
    public class TenderIndentImporterRelayData
    {
        public int Quantity {get;set;}
        public decimal SellingPricePerUnit {get;set;}
        public bool IsCompletePrice {get;set;}
    }
}
