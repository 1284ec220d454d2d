/*
 * Gathers the purchase-order search API. A static DoSearch forwards to
 * PurchaseOrderSearcherCommand.Execute. A criterion type pairs a PurchaseOrderSearcherKeyEnum key
 * with an untyped value. A serializable list of criteria is intersected by the command, so an
 * order must satisfy all of them.
 */
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Library.SearchModels.Customer;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Order
{
    public static class PurchaseOrderSearcher
    {

        public static OrderSearchResultList DoSearch(PurchaseOrderSearcherParameterList purchaseOrderSearchParameters)
        {
            return PurchaseOrderSearcherCommand.Execute(purchaseOrderSearchParameters);
        }
    }

    [Serializable]
    public class PurchaseOrderSearcherParameterItem
    {
        public PurchaseOrderSearcherKeyEnum Searchkey { get; set; }
        public object SearchValue { get; set; }

        public PurchaseOrderSearcherParameterItem(PurchaseOrderSearcherKeyEnum searchkey, object searchValue)
        {
            Searchkey = searchkey;
            SearchValue = searchValue;
        }

        /// <summary>
        /// Enum.Parse matches names case-sensitively, throws ArgumentException for an unknown name,
        /// and also accepts numeric strings.
        /// </summary>
        public static PurchaseOrderSearcherParameterItem Parse(string searchKey, object searchValue)
        {
            var searcherKey = (PurchaseOrderSearcherKeyEnum)Enum.Parse(typeof(PurchaseOrderSearcherKeyEnum), searchKey);
            return new PurchaseOrderSearcherParameterItem(searcherKey, searchValue);
        }

    }

    [Serializable]
    public class PurchaseOrderSearcherParameterList : List<PurchaseOrderSearcherParameterItem>
    {

    }
}
