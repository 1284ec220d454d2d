/*
 * Contract supplying the data needed to create a processing item. It gives post and dispatch
 * targets, each as an id, a PrimaryReferenceType and a name, plus dispatch flags, storage
 * location, indent identity and numbering, currency data and notes.
 */
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing
{
    public interface IProcessingItemCreation
    {
        long PostTargetId { get; }
        PrimaryReferenceType PostTargetType { get; }
        long DispatchTargetId { get; }
        PrimaryReferenceType DispatchTargetType { get; }
        string DispatchTargetName { get; }
        string PostTargetName { get; }
        bool IsDirectDispatch { get; }
        bool DeliverToNextStation { get; }
        int StorageLocationId { get; }
        long IndentId { get; }
        bool SupplierIsProductionSupplier { get; }
        string IndentCustomerName { get; set; }
        /// <summary>
        /// The indent number is split into a numeric part with a prefix and a suffix, all settable,
        /// while IndentId is read-only.
        /// </summary>
        long IndentNumber { get; set; }
        string IndentNumberPrefix { get; set; }
        string IndentNumberSuffix { get; set; }
        decimal CurrencyFactor { get; }
        string CurrencyShow { get; }
        long CurrencyId { get; }
        string JobReference { get; set; }
        string DeliveryNotice { get; set; }
        string ContactNotice { get; set; }
        long? IndentAdministrativeUserId { get; set; }
    }
}
