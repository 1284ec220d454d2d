/*
 * Contract for building a tender or indent. A caller sets a customer, fills header data, texts,
 * category, storage and delivery ids, adds positions and payment modes, applies automatic delivery
 * conditions, and calls Save, which returns an IXmlTenderIndentCreator. Package, weight and volume
 * totals, payment terms and validity are read-only.
 */
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;

namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface IXmlTenderIndentCreator 
    {    
        TenderIndentAddress TenderIndentAddress { get;}
        string CustomerName { get; set; }
        string Notice { get; set; }
        string Warning { get; set; }
        long Number { get; }
        string Prefix { get; set; }
        string Suffix { get; set; }
        string CustomerText { get; set; }
        string HeaderText { get; set; }
        string FooterText { get; set; }
        int CategorieId { get; set; }
        int StorageLocationId { get; set; }
        System.Collections.Generic.IEnumerable<IXmlPosition> XmlPositions { get; }
        long CalculatedNumberOfPackages { get; }
        long CalculatedTotalWeight { get; }
        long CalculatedTotalVolume { get; }
        long? DispatchTypeId { get; set; }
        long? DeliveryTermId { get; set; }
        long PrimaryId { get; }
        int PaymentModeDays { get; }
        int PaymentModePercent { get; }
        bool IsValid { get; }
        bool UseMwst { get; }
        void SetCustomer(long customerId);
        IXmlTenderIndentCreator Save();
        /// <summary>
        /// This overload returns nothing. The other overload, which takes only the link id and
        /// quantity, returns the new IXmlPosition for further editing.
        /// </summary>
        void AddNewPosition(long lacsId, Quantity quantity, System.DateTime latestDeliveryDate, string articleTextIntern, decimal pricePerPice);
        IXmlPosition AddNewPosition(long linkArticleColorSizeId, Quantity quantity);
        /// <summary>
        /// Paired with AddPaymentMode, which adds one IPaymentMode per call.
        /// </summary>
        void ClearPaymentModes();
        void AddPaymentMode(IPaymentMode item);

        AutomaticDeliveryConditionList GetMatchingAutomaticDeliveryConditions();
        /// <summary>
        /// Takes an AutomaticDeliveryConditionItem, such as one returned by
        /// GetMatchingAutomaticDeliveryConditions, plus an expense count, and returns a bool.
        /// </summary>
        bool ApplyCondition(AutomaticDeliveryConditionItem contition, long amountOfExpesesToInsert);
    }
}
