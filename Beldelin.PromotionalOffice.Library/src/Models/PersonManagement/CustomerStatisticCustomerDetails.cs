/*
 * Holds one row of the customer statistics list. GetObject creates it as a data-portal child from
 * the reader's current row. Child_Fetch fills the identity, contact, agent and date fields by
 * column positions 0 to 7, while LastTender, LastIndent and LastAction are left for the owning
 * list to set from its later result sets.
 */
using System;
using Csla;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable()]
    public class CustomerStatisticCustomerDetails : DisposableReadOnlyBase<CustomerStatisticCustomerDetails>
    {
        public string CustomerName { get; set; }
        public SmartDate InsertDate { get; set; }
        public SmartDate UpdateDate { get; set; }
        public SmartDate LastTender { get; set; }
        public SmartDate LastIndent { get; set; }
        public SmartDate LastAction { get; set; }
        public long DebitorNumber { get; set; }
        public string CustomerMail { get; set; }
        public string CustomerPhoneNumber { get; set; }
        public long AgentId { get; set; }

        public long CustomerId { get; set; }

        internal static CustomerStatisticCustomerDetails GetObject(SafeDataReader dr)
        {
            return DataPortal.FetchChild<CustomerStatisticCustomerDetails>(dr);
        }

        private CustomerStatisticCustomerDetails()
        { }

        private void Child_Fetch(SafeDataReader dr)
        {
            // These indexes follow the column order of the list's first SELECT, so reordering that
            // query breaks these reads.
            CustomerId = dr.GetInt64(0);
            CustomerName = dr.GetString(1);
            InsertDate = dr.GetSmartDate(2, InsertDate.EmptyIsMin);
            UpdateDate = dr.GetSmartDate(3, UpdateDate.EmptyIsMin);
            AgentId = dr.GetInt64(4);
            CustomerPhoneNumber = dr.GetString(5);
            CustomerMail = dr.GetString(6);
            DebitorNumber = dr.GetInt64(7);
        }
    }
}
