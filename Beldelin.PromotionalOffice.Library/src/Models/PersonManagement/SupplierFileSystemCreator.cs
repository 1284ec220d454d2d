/*
 * Wraps the fetch of a supplier's file system in a read-only object so that it can run through the
 * data portal. The factory builds criteria from a tree node id and a supplier. The fetch passes
 * those criteria to SupplierFileSystem and stores what it returns in Result.
 */
using System;
using Csla;
using Csla.Server;
using Beldelin.PromotionalOffice.Library.Models.FileManagement;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class SupplierFileSystemCreator : ReadOnlyBase<SupplierFileSystemCreator>
    {
        public static readonly PropertyInfo<SupplierFileSystem> ResultProperty = RegisterProperty<SupplierFileSystem>(c => c.Result);
        public SupplierFileSystem Result
        {
            get { return ReadProperty(ResultProperty); }
            private set { LoadProperty(ResultProperty, value); }
        }

        public void DataPortal_Fetch(FetchFileSystemCriteria criteria)
        {
            // TreeNodeOwner is cast to Supplier. Criteria built by the factory below always carry
            // a Supplier.
            Result = SupplierFileSystem.FetchSupplierFileSystem(criteria.TreeNodeId, (Supplier)criteria.TreeNodeOwner);
        }

        public static SupplierFileSystemCreator GetAddressListCreator (Guid treeNodeId, Supplier supplier)
        {
            return DataPortal.Fetch<SupplierFileSystemCreator>(new FetchFileSystemCriteria(treeNodeId, supplier));
        }
    }
}
