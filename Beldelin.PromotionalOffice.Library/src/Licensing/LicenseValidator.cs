namespace Beldelin.PromotionalOffice.Library.Licensing
{
    using System.Security.Cryptography.Xml;
    using System.Xml;

    using Beldelin.PromotionalOffice.Common;
    using Beldelin.PromotionalOffice.Common.Licensing;

    /// <summary>
    /// Checks the enveloped signature that PromotionalOfficeLicenseSigner appends to a licence
    /// document, against the public key of the certificate source.
    /// </summary>
    public class LicenseValidator
    {
        private readonly ICertificateSource _certificateSource;

        public LicenseValidator(ICertificateSource certificateSource)
        {
            Guard.IsNotNull(certificateSource, "certificateSource");

            this._certificateSource = certificateSource;
        }

        /// <summary>
        /// False when the document carries no signature, more than one, or one that does not match
        /// its content and the public key.
        /// </summary>
        public bool Validate(XmlDocument licenseDocument)
        {
            Guard.IsNotNull(licenseDocument, "licenseDocument");

            var signatures = licenseDocument.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatures.Count != 1)
            {
                return false;
            }

            var signedXml = new SignedXml(licenseDocument);
            signedXml.LoadXml((XmlElement)signatures[0]);
            return signedXml.CheckSignature(this._certificateSource.PublicKey);
        }
    }
}
