/*
 * Exposes a report's language as a string rather than as the Language type.
 */
namespace Beldelin.PromotionalOffice.Module.Report
{
    public interface IReport
    {
        string ReportLanguage { get; }
    }
}
