/*
 * Signs license XML with an enveloped XML-DSig signature, using the private key of the certificate
 * source given at construction. The public overloads turn a license object or a file into an
 * XmlDocument, pass it to the private Sign, and then return the document or write it to a new
 * file.
 */
namespace Beldelin.PromotionalOffice.Library.Licensing
{
    using System.Security.Cryptography.Xml;
    using System.Xml;

    using Beldelin.PromotionalOffice.Common;
    using Beldelin.PromotionalOffice.Common.Licensing;

    public class PromotionalOfficeLicenseSigner
    {
        private readonly ICertificateSource _licenseCertificateStoreName;

        public PromotionalOfficeLicenseSigner(ICertificateSource certificateStoreSource)
        {
            Guard.IsNotNull(certificateStoreSource, "certificateStoreSource");

            this._licenseCertificateStoreName = certificateStoreSource;
        }

        /// <summary>
        /// The empty reference URI covers the whole document, and the enveloped transform leaves
        /// the Signature element itself out of the digest. This lets the signature be appended
        /// inside the root element that it signs.
        /// </summary>
        private void Sign(XmlDocument payloadData)
        {
            Guard.IsNotNull(payloadData, "payloadData");

            var signedXml = new SignedXml(payloadData);
            signedXml.SigningKey = this._licenseCertificateStoreName.PrivateKey;

            var reference = new Reference { Uri = string.Empty };
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signedXml.AddReference(reference);
            signedXml.ComputeSignature();
            var signatureElement = signedXml.GetXml();

            var documentElement = payloadData.DocumentElement;
            documentElement.AppendChild(
             payloadData.ImportNode(signatureElement, true));

            // Canonicalization ignores the XML declaration, so removing it after signing does not
            // break the signature.
            if (payloadData.FirstChild is XmlDeclaration)
            {
                payloadData.RemoveChild(payloadData.FirstChild);
            }
        }

        public XmlDocument Sign(PromotionalOfficeLicense payloadData)
        {
            var xmlDocument = new XmlDocument();
            xmlDocument.Load(payloadData);
            this.Sign(xmlDocument);
            return xmlDocument;
        }

        /// <summary>
        /// Writes to the input name with "_signed" appended, so "license.xml" becomes
        /// "license.xml_signed"; the input file is not changed.
        /// </summary>
        public void Sign(string fileName)
        {
            var xmlDocument = new XmlDocument();
            xmlDocument.Load(fileName);
            this.Sign(xmlDocument);
            xmlDocument.Save(string.Format("{0}_signed", fileName));
        }
    }
}
