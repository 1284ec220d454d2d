/*
 * Exposes a local import and export path and a server-side XSLT transformation of objects into CSV
 * text. It also returns the invoice and customer export formats.
 */
using System;

namespace Beldelin.PromotionalOffice.Module.XsltImportExport
{
    public interface IPromoImportExportWithXSLTService
    {
        String LocalImportExportPathString { get; }
        String TransformToCSVOnServerSide(String xsltFilename, object objectsThatMustBeExported);
        String GetInvoiceExportFormat();
        String GetCustomerExportFormat();
    }
}
