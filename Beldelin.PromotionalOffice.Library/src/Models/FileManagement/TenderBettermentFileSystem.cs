/*
 * Represents a tender betterment's file tree as a CSLA child object fixed to the TenderBetterment
 * reference type. The internal factory passes the tree node id and the owning betterment to the
 * data portal.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;

namespace Beldelin.PromotionalOffice.Library.Models.FileManagement
{
    [Serializable]
    public class TenderBettermentFileSystem : ReferenceFileSystem<PrimaryReferenceType>
    {
        /// <summary>
        /// Private, so instances come only from the factory below.
        /// </summary>
        private TenderBettermentFileSystem() : base(PrimaryReferenceType.TenderBetterment)
        {
        }

        internal static TenderBettermentFileSystem FetchTenderBettermentFileSystem(Guid treeNodeId, TenderManagement.TenderBetterment tenderBetterment)
        {
            return DataPortal.FetchChild<TenderBettermentFileSystem>(new FetchFileSystemCriteria(treeNodeId, tenderBetterment));
        }
    }
}
