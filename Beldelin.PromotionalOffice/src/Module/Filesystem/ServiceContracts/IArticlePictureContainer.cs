/*
 * Holds a mutable list of article pictures together with the directory info they are taken from.
 * IFileSystem.ShowArticlePictures takes this container.
 */
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;

namespace Beldelin.PromotionalOffice.Module.Filesystem.ServiceContracts
{
    public interface IArticlePictureContainer
    {
        IList<IArticlePicture> ArticlePictures { get; }
        IDirectoryInfo SourceFileSystem { get; }
    }
}
