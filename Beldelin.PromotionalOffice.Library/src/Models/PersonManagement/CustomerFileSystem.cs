/*
 * Binds a reference file system to a Customer. The private constructor fixes the reference type to
 * Customer, and the factory loads the file system as a data-portal child for a tree node and its
 * owning customer.
 */
using System;
using Beldelin.PromotionalOffice.Common;
using Csla;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable()]
    public class CustomerFileSystem : ReferenceFileSystem<PrimaryReferenceType>
    {
        private CustomerFileSystem()
            : base(PrimaryReferenceType.Customer)
        { }

        public Customer Customer
        {
            get
            {
                // Direct cast, so an owner that is not a Customer throws InvalidCastException.
                return (Customer)TreeNodeOwner;
            }
        }

        internal static CustomerFileSystem FetchCustomerFileSystem(System.Guid treeNodeId, Customer customer)
        {
            return DataPortal.FetchChild<CustomerFileSystem>(new FetchFileSystemCriteria(treeNodeId, customer));
        }
    }
}
