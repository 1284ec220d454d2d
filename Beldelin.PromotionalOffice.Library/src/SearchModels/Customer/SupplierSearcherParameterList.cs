/*
 * An ordered list of supplier search criteria, all of which a supplier must match.
 */
using System;
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Library.SearchModels.Customer
{
    [Serializable]
    public class SupplierSearcherParameterList : List<SupplierSearcherParameterItem>
    {

    }

}
