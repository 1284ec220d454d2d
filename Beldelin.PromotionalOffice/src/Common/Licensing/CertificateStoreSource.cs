/*
 * Loads an RSA key pair for licensing from an X.509 certificate in a Windows certificate store.
 * The store, location, search value and find type are fixed at construction, and the parameterless
 * constructor looks up a certificate by thumbprint in the local machine's personal store. The
 * lookup runs lazily on the first read of PublicKey or PrivateKey and happens at most once per
 * instance. A missing certificate or public key throws PromotionalOfficeLicenseException, while a
 * missing private key is only logged and yields null, so a certificate without one still supplies
 * its public key.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Common.Logging;
using Beldelin.PromotionalOffice.Common.Configuration;

namespace Beldelin.PromotionalOffice.Common.Licensing
{
	public class CertificateStoreSource : ICertificateSource
    {
		private readonly StoreName _licenseCertificateStoreName;

	    private readonly StoreLocation _licenseCertificateStoreLocation;

	    private readonly string _licenseCertificateSearchValue;

	    private readonly X509FindType _licenseCertificateFindType;

        /// <summary>
        /// The logger which writes to the supplied log.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger<CertificateStoreSource>();

        private RSACryptoServiceProvider _publicKey;
	    private RSACryptoServiceProvider _privateKey;
		private bool _isInitialized;

        public CertificateStoreSource(StoreName licenseCertificateStoreName, StoreLocation licenseCertificateStoreLocation, string licenseCertificateSearchValue, X509FindType licenseCertificateFindType)
        {
            _licenseCertificateStoreName = licenseCertificateStoreName;
            _licenseCertificateStoreLocation = licenseCertificateStoreLocation;
            _licenseCertificateSearchValue = licenseCertificateSearchValue;
            _licenseCertificateFindType = licenseCertificateFindType;
        }

        public CertificateStoreSource()
        {
            _licenseCertificateFindType = X509FindType.FindByThumbprint;
            _licenseCertificateStoreName = StoreName.My;
            _licenseCertificateStoreLocation = StoreLocation.LocalMachine;
            _licenseCertificateSearchValue = "05addc81a1f25373499eb442c3291398e39e1f00";
        }

	    public StoreName LicenseCertificateStoreName
	    {
	        get { return _licenseCertificateStoreName; }
	    }

        public StoreLocation LicenseCertificateStoreLocation
        {
            get { return _licenseCertificateStoreLocation; }
        }

        public string LicenseCertificateSearchValue
        {
            get { return _licenseCertificateSearchValue; }
        }

        public X509FindType LicenseCertificateFindType
        {
            get { return _licenseCertificateFindType; }
        }

        private void Initialize()
		{
			if (_isInitialized)
			{
				return;
			}

			// The flag is set before the lookup, so a failed first attempt is not retried. Later
			// calls return at once; PublicKey then throws its not-found exception and PrivateKey
			// returns null.
			_isInitialized = true;

            Logger.InfoFormat("Opening Certificate Store {0} with location {1}", _licenseCertificateStoreName, _licenseCertificateStoreLocation);
            var store = new X509Store(_licenseCertificateStoreName, _licenseCertificateStoreLocation);
			store.Open(OpenFlags.ReadOnly);

			// Passing false for validOnly keeps matches that fail chain or date validation. When
			// several certificates match, the first one is used.
			X509Certificate2Collection certificates = store.Certificates.Find(_licenseCertificateFindType, _licenseCertificateSearchValue, false);
			if (certificates.Count == 0)
			{
				throw new PromotionalOfficeLicenseException(string.Format("Certificate {0} not found.", _licenseCertificateSearchValue));
			}

			X509Certificate2 certificate = certificates[0];
			// The cast throws InvalidCastException if the key is not an RSACryptoServiceProvider.
			_publicKey = Guard.IsNotNull((RSACryptoServiceProvider)certificate.PublicKey.Key);
		    // X509Certificate2.PrivateKey is null when the certificate carries no private key, and
		    // the PrivateKey property reports that case.
		    _privateKey = (RSACryptoServiceProvider) certificate.PrivateKey;
		}

	    public RSACryptoServiceProvider PublicKey
		{
			get
			{
				Initialize();
				if (_publicKey == null)
				{
					throw new PromotionalOfficeLicenseException("Public key not found.");
				}
				return _publicKey;
			}
		}

		/// <summary>
		/// Callers that sign must check for null, because this getter logs a missing key instead of
		/// throwing.
		/// </summary>
		public RSACryptoServiceProvider PrivateKey
		{
			get
			{
				Initialize();
				if (_privateKey == null)
				{
                    Logger.Info("Private key not found. Cannot sign licenses.");
				}
				return _privateKey;
			}
		}
    }
}
