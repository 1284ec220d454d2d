// Replacement for CSLA written for this project: a local data portal that creates the business
// object and calls its DataPortal_XYZ / Child_XYZ methods, chosen by the arguments' types.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Transactions;
using Csla.Core;
using Csla.Reflection;

namespace Csla
{
    /// <summary>The methods marked so run on the client; the local portal runs everything there.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RunLocalAttribute : Attribute
    {
    }

    /// <summary>
    /// CSLA also offers an EnterpriseServices transaction type; this stub knows only manual
    /// transactions and TransactionScope.
    /// </summary>
    public enum TransactionalTypes
    {
        Manual,
        TransactionScope
    }

    /// <summary>A DataPortal_XYZ method marked TransactionScope runs inside a TransactionScope.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class TransactionalAttribute : Attribute
    {
        public TransactionalAttribute(TransactionalTypes transactionType)
        {
            TransactionType = transactionType;
        }

        public TransactionalTypes TransactionType { get; }
    }

    public class DataPortalEventArgs : EventArgs
    {
        internal DataPortalEventArgs(Type objectType)
        {
            ObjectType = objectType;
        }

        public Type ObjectType { get; }
    }

    /// <summary>Wraps an exception thrown by a data portal call.</summary>
    [Serializable]
    public class DataPortalException : Exception
    {
        public DataPortalException(string message, Exception ex, object businessObject) : base(message, ex)
        {
            BusinessObject = businessObject;
        }

        protected DataPortalException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }

        public object BusinessObject { get; }

        /// <summary>The exception the business code threw, unwrapped from nested portal calls.</summary>
        public Exception BusinessException
        {
            get
            {
                Exception ex = InnerException;
                while ((ex is DataPortalException || ex is TargetInvocationException) && ex.InnerException != null)
                    ex = ex.InnerException;
                return ex;
            }
        }
    }

    /// <summary>Result of an asynchronous data portal call.</summary>
    public class DataPortalResult<T> : EventArgs
    {
        public DataPortalResult(T returnObject, Exception error)
        {
            Object = returnObject;
            Error = error;
        }

        public T Object { get; }

        public Exception Error { get; }
    }

    /// <summary>Objects the child data portal marks as children.</summary>
    internal interface IPortalChild
    {
        void PortalMarkAsChild();
    }

    public static class DataPortal
    {
        public static T Create<T>() => (T)Create(typeof(T), new object[0]);

        public static T Create<T>(object criteria) => (T)Create(typeof(T), new[] { criteria });

        private static object Create(Type type, object[] criteria)
        {
            // No authorization rule is checked before the object is created or its method is
            // called, unlike CSLA's data portal, which throws a SecurityException when the user
            // may not create, fetch, update or delete the type.
            var obj = NewObject(type);
            (obj as Core.BusinessBase)?.PortalMarkNew();
            // A DataPortal_Create(object criteria) also serves a create without criteria: it gets null.
            if (criteria.Length == 0 && MethodCaller.FindMethod(type, "DataPortal_Create", ref criteria) == null)
                criteria = new object[] { null };
            Invoke(obj, "DataPortal_Create", criteria, "Create");
            return obj;
        }

        public static T Fetch<T>() => FetchRoot<T>(new object[0]);

        public static T Fetch<T>(object criteria) => FetchRoot<T>(new[] { criteria });

        private static T FetchRoot<T>(object[] criteria)
        {
            var obj = NewObject(typeof(T));
            (obj as Core.BusinessBase)?.PortalMarkOld();
            Invoke(obj, "DataPortal_Fetch", criteria, "Fetch");
            return (T)obj;
        }

        public static void Delete<T>(object criteria)
        {
            Invoke(NewObject(typeof(T)), "DataPortal_Delete", new[] { criteria }, "Delete");
        }

        /// <summary>
        /// Update and Execute hand back the very instance they were given, changed in place, unlike
        /// CSLA's data portal, which by default works on a clone or a serialized copy and returns a
        /// different object that callers must use from then on.
        /// </summary>
        public static T Execute<T>(T obj) => Update(obj);

        /// <summary>Inserts, updates or deletes an editable object, saves a list, or runs a command.</summary>
        public static T Update<T>(T obj)
        {
            if (obj is Core.BusinessBase business)
            {
                if (business.IsDeleted)
                {
                    if (!business.IsNew)
                        Invoke(obj, "DataPortal_DeleteSelf", new object[0], "Update");
                    business.PortalMarkNew();
                }
                else if (business.IsNew)
                {
                    Invoke(obj, "DataPortal_Insert", new object[0], "Update");
                    business.PortalMarkOld();
                }
                else
                {
                    Invoke(obj, "DataPortal_Update", new object[0], "Update");
                    business.PortalMarkOld();
                }
            }
            else if (obj is ICommandObject)
                Invoke(obj, "DataPortal_Execute", new object[0], "Execute");
            else
                Invoke(obj, "DataPortal_Update", new object[0], "Update");
            return obj;
        }

        public static T CreateChild<T>(params object[] parameters)
        {
            var obj = NewObject(typeof(T));
            MarkAsChild(obj);
            (obj as Core.BusinessBase)?.PortalMarkNew();
            CallChild(obj, "Child_Create", parameters);
            return (T)obj;
        }

        public static T FetchChild<T>(params object[] parameters)
        {
            var obj = NewObject(typeof(T));
            MarkAsChild(obj);
            (obj as Core.BusinessBase)?.PortalMarkOld();
            try
            {
                CallChild(obj, "Child_Fetch", parameters);
            }
            catch (Exception ex) when (!(ex is DataPortalException))
            {
                // As CSLA's child data portal: a failed child fetch comes back as DataPortalException.
                throw new DataPortalException("ChildDataPortal.Fetch failed (" + ex.Message + ")", ex, obj);
            }
            return (T)obj;
        }

        /// <summary>Saves a child: Child_Insert, Child_Update or Child_DeleteSelf on an object as its state asks, Child_Update on a list.</summary>
        public static void UpdateChild(object child, params object[] parameters)
        {
            if (child is Core.BusinessBase business)
            {
                if (!business.IsDirty)
                    return;
                if (business.IsDeleted)
                {
                    if (!business.IsNew)
                        CallChild(child, "Child_DeleteSelf", parameters);
                    business.PortalMarkNew();
                }
                else if (business.IsNew)
                {
                    CallChild(child, "Child_Insert", parameters);
                    business.PortalMarkOld();
                }
                else
                {
                    CallChild(child, "Child_Update", parameters);
                    business.PortalMarkOld();
                }
            }
            else if (child != null)
                CallChild(child, "Child_Update", parameters);
        }

        public static void BeginFetch<T>(EventHandler<DataPortalResult<T>> callback) => Begin(() => Fetch<T>(), callback);

        public static void BeginFetch<T>(object criteria, EventHandler<DataPortalResult<T>> callback) => Begin(() => Fetch<T>(criteria), callback);

        public static void BeginExecute<T>(T obj, EventHandler<DataPortalResult<T>> callback) => Begin(() => Execute(obj), callback);

        /// <summary>Runs the call on a pool thread and hands the result to the caller's synchronization context.</summary>
        private static void Begin<T>(Func<T> call, EventHandler<DataPortalResult<T>> callback)
        {
            var context = SynchronizationContext.Current;
            var user = ApplicationContext.User;
            ThreadPool.QueueUserWorkItem(state =>
            {
                ApplicationContext.User = user;
                DataPortalResult<T> result;
                try
                {
                    result = new DataPortalResult<T>(call(), null);
                }
                catch (Exception ex)
                {
                    result = new DataPortalResult<T>(default(T), ex);
                }
                if (context != null)
                    context.Post(s => callback?.Invoke(null, result), null);
                else
                    callback?.Invoke(null, result);
            });
        }

        private static object NewObject(Type type) => Activator.CreateInstance(type, true);

        private static void MarkAsChild(object obj) => (obj as IPortalChild)?.PortalMarkAsChild();

        /// <summary>Calls a root DataPortal_XYZ method; failures come back as DataPortalException.</summary>
        private static void Invoke(object obj, string methodName, object[] args, string operation)
        {
            // Only the DataPortal_OnDataPortalException hook is called here, unlike CSLA, which
            // also calls DataPortal_OnDataPortalInvoke before the method and
            // DataPortal_OnDataPortalInvokeComplete after it.
            var location = ApplicationContext.LogicalExecutionLocation;
            ApplicationContext.LogicalExecutionLocation = ApplicationContext.LogicalExecutionLocations.Server;
            try
            {
                var method = MethodCaller.FindMethod(obj.GetType(), methodName, ref args);
                if (method == null)
                    throw new NotSupportedException(MissingMessage(obj, methodName, args));
                var transactional = method.GetCustomAttribute<TransactionalAttribute>();
                if (transactional != null && transactional.TransactionType == TransactionalTypes.TransactionScope)
                {
                    var options = new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted };
                    using (var scope = new TransactionScope(TransactionScopeOption.Required, options))
                    {
                        MethodCaller.CallMethod(obj, method, args);
                        scope.Complete();
                    }
                }
                else
                    MethodCaller.CallMethod(obj, method, args);
            }
            catch (Exception ex)
            {
                var handlerArgs = new object[] { new DataPortalEventArgs(obj.GetType()), ex };
                var handler = MethodCaller.FindMethod(obj.GetType(), "DataPortal_OnDataPortalException", ref handlerArgs);
                try
                {
                    handler?.Invoke(obj, handlerArgs);
                }
                catch (Exception)
                {
                    // The handler only observes the failure; the portal reports the original one.
                }
                throw new DataPortalException("DataPortal." + operation + " failed (" + ex.Message + ")", ex, obj);
            }
            finally
            {
                ApplicationContext.LogicalExecutionLocation = location;
            }
        }

        /// <summary>Calls a Child_XYZ method; only a parameterless Child_Create may be missing.</summary>
        private static void CallChild(object obj, string methodName, object[] args)
        {
            args = args ?? new object[0];
            var method = MethodCaller.FindMethod(obj.GetType(), methodName, ref args);
            if (method == null && args.Length > 0)
            {
                // As in CSLA, a child method declared without parameters is called when none takes the arguments.
                var none = new object[0];
                method = MethodCaller.FindMethod(obj.GetType(), methodName, ref none);
                if (method != null)
                    args = none;
            }
            if (method == null)
            {
                if (args.Length == 0 && methodName == "Child_Create")
                    return;
                throw new MissingMethodException(MissingMessage(obj, methodName, args));
            }
            MethodCaller.CallMethod(obj, method, args);
        }

        private static string MissingMessage(object obj, string methodName, object[] args) =>
            obj.GetType() + "." + methodName + "(" + string.Join(", ", args.Select(a => a?.GetType().Name ?? "null")) + ") not found";
    }
}
