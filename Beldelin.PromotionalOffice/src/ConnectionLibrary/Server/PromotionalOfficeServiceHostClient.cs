using System;
using System.Diagnostics.CodeAnalysis;
using Csla.Server.Hosts;
using System.ServiceModel;
using Csla.Server.Hosts.WcfChannel;
using System.Threading.Tasks;
using System.Web.Services;
using ACorns.WCF.DynamicClientProxy;
using Beldelin.PromotionalOffice.ConnectionLibrary.Common;
using Beldelin.PromotionalOffice.Logging;

namespace Beldelin.PromotionalOffice.ConnectionLibrary.Server
{
    /// <summary>
    /// Portal host that allows you to conduct a CSLA .NET
    /// client-server conversation using WCF.
    /// </summary>
    /// <example>
    /// <code lang="VB" title="Client Configuration">
    /// &lt;configuration&gt;
    ///   &lt;system.serviceModel&gt;
    ///     &lt;bindings&gt;
    ///       &lt;basicHttpBinding&gt;
    ///         &lt;binding name="WcfPortal_IWcfPortal"
    ///           closeTimeout="00:01:00"
    ///           openTimeout="00:01:00"
    ///           receiveTimeout="00:10:00"
    ///           sendTimeout="00:01:00"
    ///           allowCookies="false"
    ///           bypassProxyOnLocal="false"
    ///           hostNameComparisonMode="StrongWildcard"
    ///           maxBufferSize="65536"
    ///           maxBufferPoolSize="524288"
    ///           maxReceivedMessageSize="65536"
    ///           messageEncoding="Text"
    ///           textEncoding="utf-8"
    ///           transferMode="Buffered"
    ///           useDefaultWebProxy="true">
    ///           &lt;readerQuotas maxDepth="32"
    ///             maxStringContentLength="8192"
    ///             maxArrayLength="16384"
    ///             maxBytesPerRead="4096"
    ///             maxNameTableCharCount="16384" /&gt;
    ///           &lt;security mode="None"&gt;
    ///             &lt;transport clientCredentialType="None"
    ///               proxyCredentialType="None"
    ///               realm="" /&gt;
    ///             &lt;message clientCredentialType="UserName"
    ///               algorithmSuite="Default" /&gt;
    ///           &lt;/security&gt;
    ///         &lt;/binding&gt;
    ///       &lt;/basicHttpBinding&gt;
    ///     &lt;/bindings&gt;
    ///     &lt;client&gt;
    ///       &lt;endpoint address="http://localhost:4000/WcfPortal"
    ///         binding="basicHttpBinding"
    ///         bindingConfiguration="WcfPortal_IWcfPortal"
    ///         contract="Csla.Server.Hosts.IWcfPortal"
    ///         name="WcfPortal_IWcfPortal" /&gt;
    ///     &lt;/client&gt;
    ///   &lt;/system.serviceModel&gt;
    /// &lt;/configuration&gt;
    /// </code>
    /// </example>
    [WebService(Namespace = "http://ws.lhotka.net/Csla")]
    public class PromotionalOfficeServiceHostClient : IWcfPortal
    {
        /// <summary>
        /// A single static logger is shared by all instances and requests of this class.
        /// </summary>
        private static readonly IPOLog log = POLogManager.GetLogger(typeof(PromotionalOfficeServiceHostClient));

        /// <summary>
        /// Create a new instance.
        /// </summary>
        public PromotionalOfficeServiceHostClient()
        { }
        /// <summary>
        /// Called by the client-side DataPortal to create a new business object.
        /// </summary>
        /// <param name="request">
        /// The request object must contain the specific type of criteria object required,
        /// and any values needed to construct the object.
        /// </param>
        /// <returns>A DataPortalResult object</returns>
        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public async Task<WcfResponse> Create(CreateRequest request)
        {
            // The same wrapping is applied in Fetch, Update and Delete; any change to the logged
            // message or the exception type should be made in all four methods.
            try
            {
                return await ExecuteCreateRequest(request);
            }
            catch (Exception ex)
            {
                // This message and the wrapping exception below are applied to every exception
                // escaping ExecuteCreateRequest, so some of them may not be connection failures.
                log.Error("Promotional Office Web Gate cannot connect to the Service Host", ex);
                // The original exception is kept as the inner exception so the cause survives the
                // translation into the "not available" error.
                throw new PromotionalOfficeServiceHostNotAvailableException(
                    "The Promotional Office Service Host is temporary not available.", ex);
            }
        }

        /// <summary>
        /// Suppression of the dispose warning; the proxy is disposed by the using block below.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope",
            Justification = "Exception is handled.")]
        private async Task<WcfResponse> ExecuteCreateRequest(CreateRequest request)
        {
            // The endpoint name passed here must match a client endpoint configured for
            // IPromotionalOfficeServiceHost, or obtaining the proxy fails and the outer catch
            // reports the host as unavailable.
            IPromotionalOfficeServiceHost svc = WCFClientProxy<IPromotionalOfficeServiceHost>.GetReusableInstance("IPromotionalOfficeServiceHost");
            // The cast is needed because IPromotionalOfficeServiceHost itself does not expose
            // Dispose; disposing the proxy at the end of each call means every request gets its
            // own channel lifetime, even though the instance is obtained through
            // GetReusableInstance.
            using ((IDisposable)svc)
            {
                object response;
                // Failures inside this inner try, such as a faulted call or an exception thrown by
                // the host, are turned into the response instead of propagating. As a result, the
                // outer catch in the public method only sees failures outside this block, such as
                // obtaining or casting the proxy, the WcfResponse constructor, or disposing the
                // channel.
                try
                {
                    var result = await svc.Create(request);
                    // When the host reports an error, only the error object is sent back, not the
                    // whole result. The client then receives either the error or the full result,
                    // never both.
                    response = result.Error != null ? (object)result.Error : result;
                }
                catch (Exception ex)
                {
                    // Any exception from the remote call is returned to the client as data, not
                    // rethrown. Because of this, these errors are not logged here and do not
                    // become PromotionalOfficeServiceHostNotAvailableException.
                    response = ex;
                }
                return new WcfResponse(response);
            }
        }
        /// <summary>
        /// Called by the client-side DataPortal to retrieve an object.
        /// </summary>
        /// <param name="request">
        /// The request object must contain the specific type of criteria object required,
        /// and any values needed to construct the object.
        /// </param>
        /// <returns>A DataPortalResult object</returns>
        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public async Task<WcfResponse> Fetch(FetchRequest request)
        {
            try
            {
                return await ExecuteFetchRequest(request);
            }
            catch (Exception ex)
            {
                log.Error("Promotional Office Web Gate cannot connect to the Service Host", ex);
                throw new PromotionalOfficeServiceHostNotAvailableException(
                    "The Promotional Office Service Host is temporary not available.", ex);
            }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope",
            Justification = "Exception is handled.")]
        private async Task<WcfResponse> ExecuteFetchRequest(FetchRequest request)
        {
            IPromotionalOfficeServiceHost svc = WCFClientProxy<IPromotionalOfficeServiceHost>.GetReusableInstance("IPromotionalOfficeServiceHost");
            using ((IDisposable)svc)
            {
                object response;
                try
                {
                    var result = await svc.Fetch(request);
                    // The same rule as in ExecuteCreateRequest applies: a non-null Error replaces
                    // the result.
                    response = result.Error != null ? (object)result.Error : result;
                }
                catch (Exception ex)
                {
                    // Remote failures are returned inside the WcfResponse, as they are for create.
                    response = ex;
                }
                return new WcfResponse(response);
            }
        }

        /// <summary>
        /// Called by the client-side DataPortal to update an object.
        /// </summary>
        /// <param name="request">
        /// The request object must contain the object to be updated,
        /// or the criteria object to identify the data to be updated.
        /// </param>
        /// <returns>A DataPortalResult object</returns>
        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public async Task<WcfResponse> Update(UpdateRequest request)
        {
            try
            {
                return await ExecuteUpdateRequest(request);
            }
            catch (Exception ex)
            {
                log.Error("Promotional Office Web Gate cannot connect to the Service Host", ex);
                throw new PromotionalOfficeServiceHostNotAvailableException(
                    "The Promotional Office Service Host is temporary not available.", ex);
            }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope",
            Justification = "Exception is handled.")]
        private async Task<WcfResponse> ExecuteUpdateRequest(UpdateRequest request)
        {
            IPromotionalOfficeServiceHost svc = WCFClientProxy<IPromotionalOfficeServiceHost>.GetReusableInstance("IPromotionalOfficeServiceHost");
            using ((IDisposable)svc)
            {
                object response;
                try
                {
                    var result = await svc.Update(request);
                    // The same rule as in ExecuteCreateRequest applies: a non-null Error replaces
                    // the result.
                    response = result.Error != null ? (object)result.Error : result;
                }
                catch (Exception ex)
                {
                    // Remote failures are returned inside the WcfResponse, as they are for create.
                    response = ex;
                }
                return new WcfResponse(response);
            }
        }
        /// <summary>
        /// Called by the client-side DataPortal to delete an object.
        /// </summary>
        /// <param name="request">
        /// The request object must contain values identifying the object to be deleted.
        /// </param>
        /// <returns>A DataPortalResult object</returns>
        [OperationBehavior(Impersonation = ImpersonationOption.Allowed)]
        public async Task<WcfResponse> Delete(DeleteRequest request)
        {
            try
            {
                return await ExecuteDeleteRequest(request);
            }
            catch (Exception ex)
            {
                log.Error("Promotional Office Web Gate cannot connect to the Service Host", ex);
                throw new PromotionalOfficeServiceHostNotAvailableException(
                    "The Promotional Office Service Host is temporary not available.", ex);
            }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope",
            Justification = "Exception is handled.")]
        private async Task<WcfResponse> ExecuteDeleteRequest(DeleteRequest request)
        {
            IPromotionalOfficeServiceHost svc = WCFClientProxy<IPromotionalOfficeServiceHost>.GetReusableInstance("IPromotionalOfficeServiceHost");
            using ((IDisposable)svc)
            {
                object response;
                try
                {
                    var result = await svc.Delete(request);
                    // The same rule as in ExecuteCreateRequest applies: a non-null Error replaces
                    // the result.
                    response = result.Error != null ? (object)result.Error : result;
                }
                catch (Exception ex)
                {
                    // Remote failures are returned inside the WcfResponse, as they are for create.
                    response = ex;
                }
                return new WcfResponse(response);
            }
        }
    }
}
