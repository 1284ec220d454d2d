/*
 * Offers two ways to run the same file copy from a source type and id to a target type and id.
 * CopyFiles sends a BeldelinFileCopyCommand through the CSLA data portal. CopyFilesOnServer, which
 * is internal, builds the same command and calls its ExecuteOnServer directly without going
 * through DataPortal.Execute.
 */
namespace Beldelin.PromotionalOffice.Library.Models.FileManagement
{
    using System;
    using Beldelin.PromotionalOffice.Common;

    using Csla;

    using Beldelin.PromotionalOffice.DataLayer;
    using Beldelin.PromotionalOffice.Library.ErrorHandling;
    using Beldelin.PromotionalOffice.Library.Models.FileManagement.Commands;

    [Serializable]
    public class BeldelinFileList
    {
        public static void CopyFiles(PrimaryReferenceType sourceType, long sourceId, PrimaryReferenceType targetType, long targetId)
        { 
            try
            {
                Csla.DataPortal.Execute(new BeldelinFileCopyCommand(sourceType, sourceId, targetType, targetId));
            }
            catch(DataPortalException ex)
            {
                // A data portal failure is rethrown as its BusinessException, so callers see the
                // inner business error rather than the portal wrapper.
                throw ex.BusinessException;
            }
        }

        internal static void CopyFilesOnServer(PrimaryReferenceType sourceType, long sourceId, PrimaryReferenceType targetType, long targetId)
        {
            BeldelinFileCopyCommand command = new BeldelinFileCopyCommand(sourceType, sourceId, targetType, targetId);
            command.ExecuteOnServer();
        }
    }
}
