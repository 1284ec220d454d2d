/*
 * Supplies an export destination's kind, username and password, service URL, and two upload
 * addresses. The picture address is a string, while the article data address is a Uri.
 */
using System;

namespace Beldelin.PromotionalOffice.Module.Export
{
    public interface IExportTarget
    {
        ExportTargets ExportTarget { get; }
        String Username { get; }
        String ServiceUrl { get; }
        string PictureUploadUrl { get;  }
        Uri ArticleDataUploadUrl { get; }
        String Password { get; }
    }
}
