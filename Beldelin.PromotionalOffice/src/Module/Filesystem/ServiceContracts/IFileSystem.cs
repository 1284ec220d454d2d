/*
 * Client entry points to the file store. They open the file manager either plainly or at a given
 * directory in a given view mode. They also save file items into a target directory given by GUID,
 * read a file's bytes or info by node GUID, and show an article picture container.
 */
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;

namespace Beldelin.PromotionalOffice.Module.Filesystem.ServiceContracts
{
    public interface IFileSystem
    {
        void StartFileManager();
        void StartFileManager(IDirectoryInfo info, FileManagerMode fileManagerMode);
        void SaveFile(IEnumerable<FileItem> fileItems, Guid targetDirectory);
        byte[] GetFile(Guid treeNodeId);
        IFileInfo GetFileInfo(Guid fileId);
        void ShowArticlePictures(IArticlePictureContainer art);
    }
}
