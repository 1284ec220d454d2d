using System.Security.Cryptography;

namespace Beldelin.PromotionalOffice.Common.Licensing
{
    /// <summary>
    /// Denotes a source for a private or a public cryptographic key.
    /// </summary>
    public interface ICertificateSource
    {
        /// <summary>
        /// The public part of the RSA keypair
        /// </summary>
        RSACryptoServiceProvider PublicKey { get; }

        /// <summary>
        /// Gets the private key.
        /// </summary>
        /// <value>
        /// The private key.
        /// </value>
        RSACryptoServiceProvider PrivateKey { get; }
    }
}
