/*
 * WCF contract with a Ping operation that returns a boolean, and a SaveDocument operation that
 * takes an argument object and returns a result.
 */
using System.ServiceModel;

namespace Beldelin.PromotionalOffice.Module.Filesystem.ServiceContracts
{
    [ServiceContract]
    public interface IFileUploadService
    {
        /// <summary>
        /// OperationContract exposes a method as a service operation, and a method without it is
        /// not callable through the service.
        /// </summary>
        [OperationContract]
        bool Ping();
        [OperationContract]
        SaveDocumentResult SaveDocument(SaveDocumentArgument saveDocumentArgument);
    }
}
