/*
 * Binding contract for a relay dialog. It gives selling and buying relay lists, the supplier
 * currency sign and factor, and a settable print flag, plus calls to reload relays from the
 * article and to fetch parent info.
 */
using Beldelin.PromotionalOffice.Library.Models;

namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface IRelayListDialogBinding
    {
        SmallRelayList SellingRelays { get; }
        SmallRelayList BuyingRelays { get; }
        bool PrintRelaysOboveAmount { get; set; }
        string SupplierCurrencyDialogSign { get; }
        decimal SupplierCurrencyFactor { get; }
        void GetRelaysFromArticle();
        ParentInfo GetParentInfo();
    }
}
