using System.ServiceModel;
using System.Threading.Tasks;
using Csla.Server.Hosts.WcfChannel;

namespace Beldelin.PromotionalOffice.ConnectionLibrary.Server
{
    /// <summary>
    /// Defines the WCF service interface.
    /// </summary>
    [ServiceContract]
    public interface IPromotionalOfficeServiceHost
    {
        /// <summary>
        /// Called by the client channel to create a new object.
        /// </summary>
        /// <param name="request">The request.</param>
        [OperationContract]
        [UseNetDataContract]
        Task<Csla.Server.DataPortalResult> Create(CreateRequest request);
        /// <summary>
        /// Called by the client channel to retrieve an existing object.
        /// </summary>
        /// <param name="request">The request.</param>
        [OperationContract]
        [UseNetDataContract]
        Task<Csla.Server.DataPortalResult> Fetch(FetchRequest request);
        /// <summary>
        /// Called by the client channel to update an object.
        /// </summary>
        /// <param name="request">The request.</param>
        [OperationContract]
        [UseNetDataContract]
        Task<Csla.Server.DataPortalResult> Update(UpdateRequest request);
        /// <summary>
        /// Called by the client channel to delete an object.
        /// </summary>
        /// <param name="request">The request.</param>
        [OperationContract]
        [UseNetDataContract]
        Task<Csla.Server.DataPortalResult> Delete(DeleteRequest request);
    }
}
