/*
 * Supplies untyped sample data for the given report type.
 */
namespace Beldelin.PromotionalOffice.Module.Report
{
    public interface IReportSampleDataProvider
    {
        object GetSampleData(ReportType reportType);
    }
}
