/*
 * Each helper goes through a MemoryStream. One saves a document to bytes, one loads a document
 * from bytes, and one loads a document from a licence's serialized form. Both Load overloads
 * replace whatever content the document held before.
 */
namespace Beldelin.PromotionalOffice.Library.Licensing
{
    using System.IO;
    using System.Xml;

    /// <summary>
    /// Moves licence documents between XmlDocument, the serialized licence and the bytes stored in
    /// the PromotionalOfficeLicense table.
    /// </summary>
    internal static class XmlDocumentExtensions
    {
        internal static byte[] ConvertToByteArray(this XmlDocument document)
        {
            using (var memoryStream = new MemoryStream())
            {
                document.Save(memoryStream);
                // ToArray copies the whole written buffer whatever the stream position is, so no
                // rewind is needed here.
                return memoryStream.ToArray();
            }
        }

        internal static void Load(this XmlDocument document, byte[] data)
        {
            using (var memoryStream = new MemoryStream(data))
            {
                document.Load(memoryStream);
            }
        }

        internal static void Load(this XmlDocument document, PromotionalOfficeLicense license)
        {
            using (var memoryStream = new MemoryStream())
            {
                license.Save(memoryStream);
                // After Save the stream sits at its end, so without this rewind Load would find no
                // content to read.
                memoryStream.Position = 0;
                document.Load(memoryStream);
            }
        }
    }
}
