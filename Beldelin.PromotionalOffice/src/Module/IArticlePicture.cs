/*
 * Identifies an article picture by GUID and carries its name.
 */
using System;
using Beldelin.PromotionalOffice.Module.Filesystem;

namespace Beldelin.PromotionalOffice.Module
{
    public interface IArticlePicture
    {
        Guid PictureId { get; }
        string Name { get; }
    }
}
