/*
 * Represents a tender position's file tree as a sealed CSLA child object fixed to the
 * TenderPosition reference type. It is loaded through the internal factory, and it can look up a
 * first picture for the position.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.FileManagement.Commands;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;

namespace Beldelin.PromotionalOffice.Library.Models.FileManagement
{
    [Serializable]
    public sealed class TenderPositionFileSystem : ReferenceFileSystem<PrimaryReferenceType>
    {
        private TenderPositionFileSystem() : base(PrimaryReferenceType.TenderPosition)
        {
        }

        /// <summary>
        /// This is a direct cast, so it throws InvalidCastException if the owner is not a
        /// TenderPosition; GetFirstPicture depends on it.
        /// </summary>
        public TenderPosition Position => (TenderPosition)TreeNodeOwner;

        public IFileInfo GetFirstPicture()
        {
            // The picture is looked up inside the owner's file system by the position's ArticleId.
            return FileSystemGetFirstPictureCommand.Execute(TreeNodeOwner.FileSystem, Position.ArticleId);
        }

        internal static TenderPositionFileSystem FetchTenderPositionFileSystem(Guid treeNodeId, TenderPosition tenderPosition)
        {
            return DataPortal.FetchChild<TenderPositionFileSystem>(new FetchFileSystemCriteria(treeNodeId, tenderPosition));
        }
    }
}
