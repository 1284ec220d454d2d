/*
 * Holds the payment modes assigned to an indent as a child list of IndentPaymentMode items, and
 * adds a computed maximum deposit to the base list.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    [Serializable]
    public class IndentPaymentModeList
        : AssignedPaymentModeList<IndentPaymentModeList, IndentPaymentMode>
    {

        #region Properties

        public decimal MaxDepositValue
        {
            get
            {
                // Because the search starts at zero, an empty list, or one whose deposits are all
                // zero or negative, yields 0; deposits of 100 and 250.75 give 250.75.
                decimal result = new decimal(0);
                foreach (IndentPaymentMode item in this)
                {
                    if (result < item.Deposit)
                    {
                        result = item.Deposit;
                    }
                }
                return result;
            }
        }
        
        #endregion
    }

} 
