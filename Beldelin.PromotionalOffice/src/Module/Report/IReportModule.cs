/*
 * Report operations: design a report, and show, preview or export one described by
 * ShowReportOption and ConverterOptions. It also sets up report packs and selects a template for a
 * report type list.
 */
using System;

namespace Beldelin.PromotionalOffice.Module.Report
{
    public interface IReportModule
    {
        void DesignReport();
        /// <summary>
        /// Export is the only one of the three report operations that returns a result; show and
        /// preview return nothing.
        /// </summary>
        ReportExportResult ExportReport(ShowReportOption showReportOption, ConverterOptions converterOptions);
        void ShowReport(ShowReportOption showReportOption, ConverterOptions converterOptions);
        void ShowReportPreview(ShowReportOption showReportOption, ConverterOptions converterOptions);
        void SetupReportPacks();
        Guid? SelectReportTemplate(ReportTypeList reportTypeList);
    }
}
