/*
 * Finds the first picture for an article. It looks first in the given directory and otherwise in
 * the article's own file store. Execute builds the command, runs DataPortal_Execute through the
 * CSLA data portal on the client or in-process otherwise, and returns Result. Result is null when
 * neither source yields a picture.
 */
using System;
using System.Linq;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Pluginbase;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;
using Beldelin.PromotionalOffice.Module.Filesystem.ServiceContracts;

namespace Beldelin.PromotionalOffice.Library.Models.FileManagement.Commands
{
    [Serializable]
    class FileSystemGetFirstPictureCommand : POCommandBase<FileSystemGetFirstPictureCommand>
    {
        public IDirectoryInfo FileSystemDirectory { get; set; }

        public long ArticleId { get; set; }

        #region results

        protected IFileInfo Result { get; private set; }

        #endregion results

        FileSystemGetFirstPictureCommand(IDirectoryInfo fileSystemDirectory, long articleId)
        {
            FileSystemDirectory = fileSystemDirectory;
            ArticleId = articleId;
        }

        #region Data Access

        protected override void DataPortal_Execute()
        {
            // The file store is resolved from POServiceProvider each time the command runs.
            var fileStoreModule = POServiceProvider.GetService<IFileStoreModule>();

            var images = fileStoreModule.GetPictureList(FileSystemDirectory);

            // The directory list wins whenever it is non-empty; the article-level list is
            // consulted only when the directory yields no pictures.
            if (images.Count() != 0)
            {
                Result = images.FirstOrDefault();
            }

            else
            {
                images = fileStoreModule.GetPictureList(PrimaryReferenceType.Article, ArticleId);

                if (images.Count() != 0)
                {
                    Result = images.FirstOrDefault();
                }
            }
        }

        #endregion Data Access

        #region execution methods

        public static IFileInfo Execute(IDirectoryInfo fileSystemDirectory, long articleId)
        {
            var command = new FileSystemGetFirstPictureCommand(fileSystemDirectory, articleId);

            if (Csla.ApplicationContext.LogicalExecutionLocation == Csla.ApplicationContext.LogicalExecutionLocations.Client)
            {
                // The data portal returns the executed command, so it is reassigned; otherwise
                // Result would be read from the unexecuted instance.
                command = Csla.DataPortal.Execute(command);
            }
            else
            {
                command.DataPortal_Execute();
            }
            return command.Result;
        }

        #endregion execution methods
    }
}
