/*
 * Classifies a tree node as none, a directory, a generic file, or one of several image and
 * document formats.
 */
namespace Beldelin.PromotionalOffice.Module.Filesystem
{
    public enum FileType
    {
        None,
        Directory,
        GenericFile,
        Image,
        WordDocument,
        ExcelDocument,
        PowerPointDocument,
        PdfDocument,
        PostScript
    }
}
