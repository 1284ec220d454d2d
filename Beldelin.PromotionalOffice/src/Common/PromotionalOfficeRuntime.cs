/*
 * Holds a single process-wide runtime object that carries the RuntimeConfiguration passed at
 * startup. Startup creates it, and its constructor hands a new CertificateStoreSource to
 * DefaultCertificateStoreSource as the default certificate store; Current returns it until
 * ShutDown clears it. The two calls must alternate: starting twice, or shutting down with no
 * runtime running, throws InvalidOperationException.
 */
using Beldelin.PromotionalOffice.Common.Configuration;
using Beldelin.PromotionalOffice.Common.Licensing;
using System;
using System.Security.Cryptography.X509Certificates;

namespace Beldelin.PromotionalOffice.Common
{
    /// <summary>
    /// Represents the runtime for the Promotional Office
    /// </summary>
    public class PromotionalOfficeRuntime
    {
        #region Fields (2)
        
        private static PromotionalOfficeRuntime _current;
        private readonly RuntimeConfiguration _runtimeConfiguration;

        /// <summary>
        /// Initializes a new instance of runtime.
        /// </summary>
        /// <param name="runtimeConfiguration">The runtime configuration.</param>
        private PromotionalOfficeRuntime(RuntimeConfiguration runtimeConfiguration)
        {
            _runtimeConfiguration = runtimeConfiguration;
            this.InitializeCertificateStore();
        }

        /// <summary>
        /// Reads the license certificate settings from LicenseSettings.Default, then passes a
        /// freshly created CertificateStoreSource to DefaultCertificateStoreSource.SetStore, so
        /// each Startup hands over a new store.
        /// </summary>
        private void InitializeCertificateStore() {
            var name = LicenseSettings.Default.LicenseCertificateStoreName;
            var location = LicenseSettings.Default.LicenseCertificateStoreLocation;
            var searchValue =  LicenseSettings.Default.LicenseCertificateSearchValue;
            var findType = LicenseSettings.Default.LicenseCertificateFindType;
            var store = new CertificateStoreSource();
            DefaultCertificateStoreSource.SetStore(store);
        }

        public RuntimeConfiguration RuntimeConfiguration
        {
            get { return _runtimeConfiguration; }
        }

        /// <summary>
        /// Gets the current runtime.
        /// </summary>
        /// <value>The current.</value>
        public static PromotionalOfficeRuntime Current
        {
            // Null before the first Startup and again after ShutDown.
            get { return _current; }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="runtimeConfiguration">The runtime configuration.</param>
        public static void Startup(RuntimeConfiguration runtimeConfiguration)
        {
            // Startup throws while a runtime is present; calling ShutDown first allows a new
            // Startup with a different configuration.
            if (_current != null)
            {
                throw new InvalidOperationException("Runtime already started.");
            }
            _current = new PromotionalOfficeRuntime(runtimeConfiguration);
        }

        /// <summary>
        /// Shuts the Runtime down.
        /// </summary>
        public static void ShutDown()
        {
            if (_current == null)
            {
                throw new InvalidOperationException("runtime not started.");
            }
            // Only the static reference is cleared; the certificate store set during startup is
            // not touched here.
            _current = null;
        }

        #endregion Methods
    }
}
