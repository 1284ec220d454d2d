/*
 * Abstract base for the application context, which gives subclasses and callers access to services
 * through a repository each instance creates for itself in its constructor. Both GetService
 * overloads and TryGetService resolve through the ServiceRepository property. ProgramVersion can
 * be set only by subclasses, and the virtual Dispose(bool) is left empty for them to fill.
 */
using System;
using Microsoft.Practices.Unity;

namespace Beldelin.PromotionalOffice.Common
{
    /// <summary>
    /// Provides information about the current application state.
    /// </summary>
    public abstract class PromotionalOfficeApplicationContext : IPromotionalOfficeApplicationContext, IDisposable
    {
        /// <summary>
        /// Assigned once in the constructor and never replaced, since the field is readonly, so
        /// each context holds its own repository.
        /// </summary>
        private readonly ISystemServiceRepository _systemServiceRepository;

        protected PromotionalOfficeApplicationContext()
        {
            _systemServiceRepository = new SystemServiceRepository();
        }

        /// <summary>
        /// Gets the service repository.
        /// </summary>
        protected ISystemServiceRepository ServiceRepository
        {
            get
            {
                if (_systemServiceRepository == null)
                {
                    throw new InvalidOperationException("Service Repository not initialized.");
                }
                return _systemServiceRepository;
            }
        }

        #region IPromotionalOfficeApplicationContext Members

        /// <summary>
        /// information about the current program version
        /// </summary>
        public string ProgramVersion { get; protected set; }

        /// <summary>
        /// gets the service.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetService<T>() where T : class
        {
            return this.ServiceRepository.Resolve<T>();
        }

        public bool TryGetService<T>(out T service) where T : class
        {
            // Only a ResolutionFailedException turns into a false result with service set to null;
            // any other exception from Resolve reaches the caller.
            try
            {
                service = this.ServiceRepository.Resolve<T>();
                return true;
            }
            catch (ResolutionFailedException)
            {
                service = null;
                return false;
            }
        }

        /// <summary>
        /// gets the service.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="moduleName">Name of the module.</param>
        /// <returns></returns>
        public T GetService<T>(string moduleName) where T : class
        {
            // The name goes to Resolve as given; unlike POServiceProvider.GetService, a null or
            // empty name is not redirected to the unnamed overload.
            return this.ServiceRepository.Resolve<T>(moduleName);
        }

        #endregion

        public void Dispose()
        {
            this.Dispose(true);
            // SuppressFinalize follows Dispose(true) so that a finalizer declared by a subclass
            // does not run again after explicit disposal.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
