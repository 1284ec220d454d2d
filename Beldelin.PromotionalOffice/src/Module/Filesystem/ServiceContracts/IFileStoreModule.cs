using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;

namespace Beldelin.PromotionalOffice.Module.Filesystem.ServiceContracts
{
    public interface IFileStoreModule
    {
        /// <summary>
        /// creates a tree structure from a template directory. This is used to create the initial file structure for a newly created entity.
        /// </summary>
        /// <param name="primaryReferenceType">maintype of the business entity</param>
        /// <param name="customerId"></param>
        /// <returns>returns the tree structure as static data but does not implicitely save the nodes. it does not have an identity yet.</returns>
        IDirectoryInfo CreateTreeNodeFromTemplate(PrimaryReferenceType primaryReferenceType, long customerId);
        /// <summary>
        /// returns the file node information for a directory by its identity
        /// </summary>
        /// <param name="value">node identity</param>
        IBusinessEntityFolderInfo GetDirectory(Guid value);
        /// <summary>
        /// returns a list of picture file information in the given directory
        /// </summary>
        /// <param name="searchDirectory">directory to search</param>
        IEnumerable<IFileInfo> GetPictureList(IDirectoryInfo searchDirectory);
        byte[] GetFileContent(IFileInfo fileInfo);
        IEnumerable<IFileInfo> GetPictureList(PrimaryReferenceType primaryReferenceType, long id);
        /// <summary>
        /// gets the file information for the specified file identity
        /// </summary>
        /// <param name="fileId"></param>
        IFileInfo GetFileInfo(Guid fileId);
    }
}
