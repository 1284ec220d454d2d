/*
 * Binds a reference file system to an IndentBetterment. The factory loads it as a data-portal
 * child for a tree node and its owner, Position exposes that owner, and GetFirstPicture asks the
 * owner's file system for the first picture of the position's article.
 */
using System;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.FileManagement.Commands;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;
using Csla;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable()]
    public class IndentBettermentFileSystem : ReferenceFileSystem<PrimaryReferenceType>
    {
        private IndentBettermentFileSystem() : base(PrimaryReferenceType.IndentBetterment)
        { }

        public IndentBetterment Position
        {
            get
            {
                // Uses as, so an owner of another type gives null rather than an exception.
                return TreeNodeOwner as IndentBetterment;
            }
        }

        public IFileInfo GetFirstPicture()
        {
            return FileSystemGetFirstPictureCommand.Execute(this.TreeNodeOwner.FileSystem, this.Position.ArticleId);
        }

        internal static IndentBettermentFileSystem FetchIndentBettermentFileSystem(System.Guid treeNodeId, IndentBetterment betterment)
        {
            return DataPortal.FetchChild<IndentBettermentFileSystem>(new FetchFileSystemCriteria(treeNodeId, betterment));
        }
    }
}
