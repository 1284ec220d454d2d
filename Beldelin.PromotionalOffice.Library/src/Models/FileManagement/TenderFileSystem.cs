/*
 * Represents a tender's file tree as a CSLA child object fixed to the Tender reference type. It is
 * loaded through the internal factory, which hands the tree node id and the owning tender to the
 * data portal.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;

namespace Beldelin.PromotionalOffice.Library.Models.FileManagement
{
    [Serializable]
    public class TenderFileSystem : ReferenceFileSystem<PrimaryReferenceType>
    {
        private TenderFileSystem() : base(PrimaryReferenceType.Tender)
        {
        }

        /// <summary>
        /// This is a direct cast of the base owner, so it throws InvalidCastException if that owner
        /// is not a Tender.
        /// </summary>
        public Tender Tender => (Tender)TreeNodeOwner;

        internal static TenderFileSystem FetchTenderFileSystem(Guid treeNodeId, Tender tender)
        {
            return DataPortal.FetchChild<TenderFileSystem>(new FetchFileSystemCriteria(treeNodeId, tender));
        }
    }
}
