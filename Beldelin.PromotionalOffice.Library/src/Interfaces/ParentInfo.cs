/*
 * Holds a product name with two lists of unit amounts, one for selling and one for buying; the
 * constructor starts both lists empty rather than null.
 */
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public class ParentInfo
    {
        public ParentInfo()
        {
            SellingAmountOfUnits = new List<long>();
            BuyingAmountOfUnits = new List<long>();
        }
        public string ProductName { get; set; }
        public List<long> SellingAmountOfUnits { get; set; }
        public List<long> BuyingAmountOfUnits { get; set; }
    }
}
