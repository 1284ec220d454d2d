using System;

namespace Beldelin.PromotionalOffice.Module.Report
{
    public class ReportExportResult
    {
        public ReportExportResult(Boolean error)
        {
            Error = error;
        }

        public ReportExportResult(Boolean error, String pathToFile)
        {
            Error = error;
            PathToFile = pathToFile;
        }

        public Boolean Error{ get; set; }
        public String PathToFile{ get; set; }
    }
}
