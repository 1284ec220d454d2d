// Replacement for DevExpress written for this project: the export options GridControl's exports
// take (DevExpress.XtraPrinting).
using System.Text;

namespace DevExpress.XtraPrinting
{
    public enum TextExportMode { Value, Text }

    public class XlsExportOptions
    {
        public TextExportMode TextExportMode { get; set; } = TextExportMode.Text;
    }

    public class XlsxExportOptions
    {
        public TextExportMode TextExportMode { get; set; } = TextExportMode.Text;
    }

    public class TextExportOptions
    {
        public TextExportOptions(string separator, Encoding encoding)
        {
            Separator = separator;
            Encoding = encoding;
        }

        /// <summary>
        /// Separator and Encoding are fixed at construction here; DevExpress lets code set them
        /// afterwards.
        /// </summary>
        public string Separator { get; }

        public Encoding Encoding { get; }
    }
}
