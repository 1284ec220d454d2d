using System;
using System.Diagnostics;
using Microsoft.Practices.Unity;
using Beldelin.PromotionalOffice.Common.Configuration;

namespace Beldelin.PromotionalOffice.Common.Pluginbase
{
    /// <summary>
    /// Defines a generic provider for system wide services.
    /// </summary>
    [Serializable]
    /// <remarks>
    /// Static class for the resolving of framework services.
    /// </remarks>
    public static class POServiceProvider
    {
        /// <summary>
        /// Null until a container is registered or the first lookup creates a default repository.
        /// Once set, it is never replaced.
        /// </summary>
        private static ISystemServiceRepository _instance;

        /// <summary>
        /// Gets the service repository, creating a default one if none is registered.
        /// </summary>
        private static ISystemServiceRepository Instance
        {
            get
            {
                // The default repository is created on first use, after which
                // RegisterDependencyContainer throws.
                if (_instance == null)
                {
                    _instance = new SystemServiceRepository();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Tries the get service.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="result">The result.</param>
        /// <returns>
        /// 	<c>true</c> if [try get service] [the specified result]; otherwise, <c>false</c>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool TryGetService<T>(out T result, string moduleName) where T : class
        {
            // Only ResolutionFailedException is turned into false; any other exception still
            // propagates.
            try
            {
                // Unlike the overload without a name, a resolved null also yields false here.
                result = GetService<T>(moduleName);
                return result != null;
            }
            catch (ResolutionFailedException)
            {
                result = null;
                return false;
            }
        }

        /// <summary>
        /// Tries the get service.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="result">The result.</param>
        /// <returns>
        /// 	<c>true</c> if [try get service] [the specified result]; otherwise, <c>false</c>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool TryGetService<T>(out T result) where T : class
        {
            try
            {
                // Returns true whenever resolution does not throw, without checking the result for
                // null.
                result = GetService<T>();
                return true;
            }
            catch (ResolutionFailedException)
            {
                result = null;
                return false;
            }
        }

        /// <summary>
        /// Gets the service.
        /// </summary>
        /// <param name="serviceType">Type of the service.</param>
        /// <returns>
        /// The service specified by its type.
        /// </returns>
        public static object GetService(Type serviceType)
        {
            return Instance.Resolve(serviceType);
        }

        /// <summary>
        /// Gets the service.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static T GetService<T>() where T : class
        {
            return GetService<T>(null);
        }

        /// <summary>
        /// Gets the service.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="moduleName">Name of the module.</param>
        /// <returns></returns>
        [DebuggerStepThrough]
        public static T GetService<T>(string moduleName) where T : class
        {
            // A null or an empty module name both select the default, unnamed registration.
            if (string.IsNullOrEmpty(moduleName))
            {
                return Instance.Resolve<T>();
            }
            else
            {
                return Instance.Resolve<T>(moduleName);
            }
        }

        /// <summary>
        /// Registers an installed and configured unity container.
        /// </summary>
        /// <param name="dependencyContainer"></param>
        public static void RegisterDependencyContainer(ISystemServiceRepository dependencyContainer)
        {
            Guard.IsNotNull(dependencyContainer, "dependencyContainer");

            // Registration must happen before any lookup. The first lookup fills _instance with a
            // default repository, and a later registration then fails here.
            if (_instance != null)
            {
                throw new InvalidOperationException("Cannot register twice");
            }

            _instance = dependencyContainer;
        }
    }
}
