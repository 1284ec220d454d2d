/*
 * Represents a supplier's file tree as a CSLA child object fixed to the Supplier reference type.
 * It is loaded only through the internal factory, which passes the tree node id and the owning
 * supplier to the data portal.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;

namespace Beldelin.PromotionalOffice.Library.Models.FileManagement
{
    [Serializable]
    public class SupplierFileSystem : ReferenceFileSystem<PrimaryReferenceType>
    {
        /// <summary>
        /// Private, so instances come only from the factory below.
        /// </summary>
        private SupplierFileSystem() : base(PrimaryReferenceType.Supplier)
        {
        }

        public Supplier Supplier
        {
            get { return (Supplier)TreeNodeOwner; }
        }

        internal static SupplierFileSystem FetchSupplierFileSystem(Guid treeNodeId, Supplier supplier)
        {
            return DataPortal.FetchChild<SupplierFileSystem>(new FetchFileSystemCriteria(treeNodeId, supplier));
        }
    }
}
