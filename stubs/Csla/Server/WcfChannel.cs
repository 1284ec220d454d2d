// Replacement for CSLA written for this project: the WCF data portal contract, its request and
// response messages and the NetDataContractSerializer switch the service host uses.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading.Tasks;
using System.Xml;
using Csla.Server.Hosts.WcfChannel;

namespace Csla.Server
{
    /// <summary>Result of a server-side data portal call.</summary>
    [Serializable]
    public class DataPortalResult
    {
        public DataPortalResult(object returnObject) : this(returnObject, null) { }

        public DataPortalResult(object returnObject, Exception error)
        {
            ReturnObject = returnObject;
            Error = error;
        }

        public object ReturnObject { get; }

        public Exception Error { get; }
    }

    /// <summary>Failure of a server-side data portal call.</summary>
    [Serializable]
    public class DataPortalException : Exception
    {
        public DataPortalException(string message, Exception ex) : base(message, ex) { }

        protected DataPortalException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}

namespace Csla.Server.Hosts
{
    [ServiceContract]
    public interface IWcfPortal
    {
        [OperationContract]
        [UseNetDataContract]
        Task<WcfResponse> Create(CreateRequest request);

        [OperationContract]
        [UseNetDataContract]
        Task<WcfResponse> Fetch(FetchRequest request);

        [OperationContract]
        [UseNetDataContract]
        Task<WcfResponse> Update(UpdateRequest request);

        [OperationContract]
        [UseNetDataContract]
        Task<WcfResponse> Delete(DeleteRequest request);
    }
}

namespace Csla.Server.Hosts.WcfChannel
{
    /// <summary>
    /// Unlike the CSLA request classes, which also carry the caller's data portal context and take
    /// their values through a constructor, these requests hold only their values as settable
    /// properties, so no context travels with a call.
    /// </summary>
    [DataContract]
    public class CreateRequest
    {
        [DataMember] public Type ObjectType { get; set; }
        [DataMember] public object Criteria { get; set; }
    }

    [DataContract]
    public class FetchRequest
    {
        [DataMember] public Type ObjectType { get; set; }
        [DataMember] public object Criteria { get; set; }
    }

    [DataContract]
    public class UpdateRequest
    {
        [DataMember] public object Object { get; set; }
    }

    [DataContract]
    public class DeleteRequest
    {
        [DataMember] public Type ObjectType { get; set; }
        [DataMember] public object Criteria { get; set; }
    }

    [DataContract]
    public class WcfResponse
    {
        public WcfResponse(object result)
        {
            Result = result;
        }

        [DataMember] public object Result { get; set; }
    }

    /// <summary>Makes the operation serialize its messages with NetDataContractSerializer, which keeps the .NET types.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class UseNetDataContractAttribute : Attribute, IOperationBehavior
    {
        public void AddBindingParameters(OperationDescription description, BindingParameterCollection parameters) { }

        public void ApplyClientBehavior(OperationDescription description, ClientOperation proxy) => Replace(description);

        public void ApplyDispatchBehavior(OperationDescription description, DispatchOperation dispatch) => Replace(description);

        public void Validate(OperationDescription description) { }

        private static void Replace(OperationDescription description)
        {
            var current = description.Behaviors.Find<DataContractSerializerOperationBehavior>();
            if (current == null || current is NetDataContractBehavior)
                return;
            description.Behaviors.Remove(current);
            description.Behaviors.Add(new NetDataContractBehavior(description));
        }

        private sealed class NetDataContractBehavior : DataContractSerializerOperationBehavior
        {
            public NetDataContractBehavior(OperationDescription operation) : base(operation) { }

            public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes) =>
                new NetDataContractSerializer(name, ns);

            public override XmlObjectSerializer CreateSerializer(Type type, XmlDictionaryString name, XmlDictionaryString ns, IList<Type> knownTypes) =>
                new NetDataContractSerializer(name, ns);
        }
    }
}
